/*
 * Holds a postal address and a GPS position as plain fields, and moves them through the VectorDraw
 * serializer and through copies. Serialize writes each field under a tag name. DeSerialize matches
 * those same names to restore a field and returns false for any name it does not own, so the
 * caller knows the field was not consumed. Both loading and Clone assign through the property
 * setters, so the AddressLines setter's null and copy handling applies to them as well.
 */
using System;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Geometry.GPS;
using VectorDraw.Serialize;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace vdIFC
{
    [ComVisible(true)]
    [Guid("6310C4D0-A884-44D7-8619-A5B2EE1E56EA")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdAddress))]
    [TypeConverter(typeof(VectorDraw.Serialize.vdBaseObjectExpandableObjectConverter))] 
    public sealed class vdAddress : IvdProxySerializer, ICloneable, IvdAddress
    {
        public vdAddress()
        {
        }

        string mInternalLocation = "";
        public string InternalLocation
        {
            get { return mInternalLocation; }
            set { mInternalLocation = value; }
        }

        StringArray mAddressLines = new StringArray();
        public VectorDraw.Professional.vdCollections.StringArray AddressLines
        {
            get { return mAddressLines; }
            set
            {
                // A null array is replaced by a fresh empty one, so AddressLines never returns
                // null and Clone can call AddressLines.Clone() without a check.
                if (value == null)
                {
                    mAddressLines = new StringArray();
                    return;
                }
                // The field keeps the result of value.Clone() rather than the passed instance, so
                // it is not the same object the caller holds.
                mAddressLines = value.Clone() as VectorDraw.Professional.vdCollections.StringArray;
            }
        }

        string mPostalBox = "";
        public string PostalBox
        {
            get { return mPostalBox; }
            set { mPostalBox = value; }
        }

        string mTown = "";
        public string Town
        {
            get { return mTown; }
            set { mTown = value; }
        }

        string mRegion = "";
        public string Region
        {
            get { return mRegion; }
            set { mRegion = value; }
        }

        string mPostalCode = "";
        public string PostalCode
        {
            get { return mPostalCode; }
            set { mPostalCode = value; }
        }

        string mCountry = "";
        public string Country
        {
            get { return mCountry; }
            set { mCountry = value; }
        }

        GPS_POSITION mGPSLocation = new GPS_POSITION();
        public GPS_POSITION GPSLocation 
        {
            get { return mGPSLocation; }
            set { mGPSLocation = value; }
        }
        #region IvdProxySerializer Members

        /// <summary>
        /// These tag strings must match the case labels in DeSerialize; if a name changes on only
        /// one side, that field is silently skipped when loading.
        /// </summary>
        public void Serialize(VectorDraw.Serialize.Serializer serializer)
        {
            serializer.Serialize(InternalLocation, "InternalLocation");
            serializer.Serialize(AddressLines, "AddressLines");
            serializer.Serialize(PostalBox, "PostalBox");
            serializer.Serialize(Town, "Town");
            serializer.Serialize(Region, "Region");
            serializer.Serialize(PostalCode, "PostalCode");
            serializer.Serialize(Country, "Country");
            serializer.Serialize(GPSLocation, "GPSLocation");
        }

        public bool DeSerialize(VectorDraw.Serialize.DeSerializer deserializer, string fieldname, object value)
        {
            switch (fieldname)
            {
                case "InternalLocation":
                    // Each case assigns through its property, so a loaded AddressLines is cloned
                    // again and a null one becomes an empty array.
                    InternalLocation = (string)value;break;
                case "AddressLines":
                    AddressLines = (StringArray)value;break;
                case "PostalBox":
                    PostalBox = (string)value;break;
                case "Town":
                    Town = (string)value;break;
                case "Region":
                    Region = (string)value;break;
                case "PostalCode":
                    PostalCode = (string)value;break;
                case "Country":
                    Country = (string)value;break;
                case "GPSLocation":
                    GPSLocation = (GPS_POSITION)value;break;
                default:
                    // Unknown names return false so the deserializer can route them elsewhere; a
                    // known name always returns true.
                    return false;

            }
            return true;
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            vdAddress l_address = new vdAddress();
            l_address.InternalLocation = InternalLocation;
            // The setter clones once more, so the new address ends up holding a clone of a clone.
            l_address.AddressLines = AddressLines.Clone() as StringArray;
            l_address.PostalBox = PostalBox;
            l_address.Town = Town;
            l_address.Region = Region;
            l_address.PostalCode = PostalCode;
            l_address.Country = Country;
            // The position is not assigned but written to text and parsed into the new instance's
            // own GPSLocation, so the copy holds whatever survives the ToString/FromString round
            // trip.
            l_address.GPSLocation.FromString(GPSLocation.ToString()) ;
            return l_address;
        }

        #endregion
    }
}
