// Stand-in of the CAD host: the object model base classes (vdBaseObject, vdObject, vdPrimary), vdColor, vdFileProperties, LicManager. Not the host itself; see README.
using System;
using System.Drawing;
using System.Threading;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Serialize;

namespace VectorDraw.Professional.vdObjects
{
    /// <summary>
    /// Root of the object model: an owner link and a document link. InternalSetOwner sets the owner
    /// and calls OnOwnerChanged; SetUnRegisterDocument sets the document (without a handle) and
    /// calls OnDocumentSelected, where objects pass the document on to their children; Register
    /// gives the object a handle in its document, marks it registered and calls
    /// OnDocumentSelected once more so children get registered too. Document falls back to the
    /// owner's document.
    /// </summary>
    public abstract partial class vdBaseObject
    {
        static int sNextId;
        readonly int mId = Interlocked.Increment(ref sNextId);
        vdBaseObject mOwner;
        vdDocument mDocument;
        bool mRegistered;

        /// <summary>A number unique to this instance in the process.</summary>
        public int Id
        {
            get { return mId; }
        }
        public vdBaseObject Owner
        {
            get { return mOwner; }
        }
        public virtual vdDocument Document
        {
            get { return mDocument ?? (mOwner == null ? null : mOwner.Document); }
        }
        public bool IsDocumentRegister
        {
            get { return mRegistered; }
        }

        public virtual void InternalSetOwner(vdBaseObject owner)
        {
            mOwner = owner;
            OnOwnerChanged();
        }
        protected virtual void OnOwnerChanged()
        {
        }
        /// <summary>Sets the document without registering; a different document drops the registration.</summary>
        public void SetUnRegisterDocument(vdDocument document)
        {
            if (document != mDocument)
            {
                mRegistered = false;
                if (this is vdObject)
                    ((vdObject)this).Handle.InternalSetValue(0);
            }
            mDocument = document;
            OnDocumentSelected(document);
        }
        protected virtual void OnDocumentSelected(vdDocument document)
        {
        }
        /// <summary>Gives the object a handle of its document; nothing without a document.</summary>
        public void Register()
        {
            vdDocument doc = Document;
            if (doc == null || (mRegistered && doc == mDocument))
                return;
            mDocument = doc;
            mRegistered = true;
            if (this is vdObject && ((vdObject)this).Handle.Value == 0)
                ((vdObject)this).Handle.InternalSetValue(doc.NextHandle());
            OnDocumentSelected(doc);
        }

        /// <summary>Undo record of a property change (plain: the history keeps no entries).</summary>
        public void AddHistory(string propName, object value)
        {
        }
        public void AddHistoryEx(string propName, object value)
        {
        }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>A document handle.</summary>
    public partial class vdHandle
    {
        public ulong Value { get; private set; }
        public void InternalSetValue(ulong value)
        {
            Value = value;
        }
        public override string ToString()
        {
            return Value.ToString("X");
        }
    }

    /// <summary>A serializable object with a handle.</summary>
    public abstract partial class vdObject : vdBaseObject, IVDSerialise
    {
        readonly vdHandle mHandle = new vdHandle();

        public vdHandle Handle
        {
            get { return mHandle; }
        }
        public virtual void Serialize(Serializer serializer)
        {
        }
        public virtual bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            return false;
        }
    }

    /// <summary>An object with extended properties, a deleted flag, and cloning through MatchProperties.</summary>
    public abstract partial class vdPrimary : vdObject, IvdDeleted
    {
        bool mDeleted;
        vdXProperties mXProperties;

        public virtual bool Deleted
        {
            get { return mDeleted; }
            set
            {
                AddHistory("Deleted", value);
                mDeleted = value;
            }
        }
        public vdXProperties XProperties
        {
            get
            {
                if (mXProperties == null)
                {
                    mXProperties = new vdXProperties();
                    mXProperties.InternalSetOwner(this);
                }
                return mXProperties;
            }
        }
        /// <summary>Copies the values of _from (of the same or a base type) into this object.</summary>
        public virtual void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            if (_from == null || _from == this)
                return;
            mDeleted = _from.mDeleted;
            XProperties.RemoveAll();
            if (_from.mXProperties != null)
                foreach (vdXProperty p in _from.mXProperties)
                    XProperties.AddItem(p.Clone());
        }
        /// <summary>A new object of the same type, in document (or in this object's document when null), matching this one.</summary>
        public virtual vdPrimary Clone(vdDocument document)
        {
            vdPrimary ret = (vdPrimary)VectorDraw.Serialize.Activator.CreateInstance(GetType());
            vdDocument doc = document ?? Document;
            if (doc != null)
                ret.SetUnRegisterDocument(doc);
            ret.MatchProperties(this, doc);
            return ret;
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            if (mDeleted)
                serializer.Serialize(mDeleted, "Deleted");
            if (mXProperties != null && mXProperties.Count > 0)
                serializer.Serialize(mXProperties, "XProperties");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "Deleted")
                mDeleted = (bool)value;
            else if (fieldname == "XProperties")
            {
                mXProperties = (vdXProperties)value;
                mXProperties.InternalSetOwner(this);
            }
            else
                return false;
            return true;
        }
    }

    /// <summary>
    /// A pen color: explicit (SystemColor with AlphaBlending), by layer (also Color256Flag) or by
    /// block, with an optional material image and its matrix.
    /// </summary>
    public partial class vdColor : IVDSerialise
    {
        public enum ColorType
        {
            VdColor = 0,
            VdByLayer = 1,
            VdByBlock = 2,
            Color256Flag = 3,
        }

        Color mColor = Color.White;
        Matrix mMaterialMatrix;

        public vdColor()
        {
            ColorFlag = ColorType.VdByLayer;
            AlphaBlending = 255;
        }
        public vdColor(ColorType flag) : this()
        {
            ColorFlag = flag;
        }
        public vdColor(Color color) : this(color, color.A)
        {
        }
        public vdColor(Color color, byte alpha) : this()
        {
            SystemColor = color;
            AlphaBlending = alpha;
        }

        public ColorType ColorFlag { get; set; }
        public byte AlphaBlending { get; set; }
        public vdImageDef MaterialImage { get; set; }
        public Matrix MaterialMatrix
        {
            get { return mMaterialMatrix ?? (mMaterialMatrix = new Matrix()); }
            set { mMaterialMatrix = value; }
        }
        /// <summary>The explicit color; setting it makes the color explicit.</summary>
        public Color SystemColor
        {
            get { return mColor; }
            set
            {
                mColor = Color.FromArgb(255, value);
                ColorFlag = ColorType.VdColor;
            }
        }
        public bool ByBlock
        {
            get { return ColorFlag == ColorType.VdByBlock; }
            set
            {
                if (value)
                    ColorFlag = ColorType.VdByBlock;
                else if (ColorFlag == ColorType.VdByBlock)
                    ColorFlag = ColorType.VdColor;
            }
        }
        public bool ByLayer
        {
            get { return ColorFlag == ColorType.VdByLayer || ColorFlag == ColorType.Color256Flag; }
        }

        public object Clone()
        {
            vdColor c = (vdColor)MemberwiseClone();
            if (mMaterialMatrix != null)
                c.mMaterialMatrix = new Matrix(mMaterialMatrix);
            return c;
        }
        public override bool Equals(object obj)
        {
            vdColor c = obj as vdColor;
            return c != null && c.ColorFlag == ColorFlag && c.AlphaBlending == AlphaBlending && c.MaterialImage == MaterialImage
                && (ColorFlag != ColorType.VdColor || c.mColor.ToArgb() == mColor.ToArgb());
        }
        public override int GetHashCode()
        {
            return (int)ColorFlag ^ (AlphaBlending << 8) ^ (ColorFlag == ColorType.VdColor ? mColor.ToArgb() : 0);
        }
        public override string ToString()
        {
            return ColorFlag == ColorType.VdColor ? string.Format("{0},{1},{2}", mColor.R, mColor.G, mColor.B) : ColorFlag.ToString();
        }

        public void Serialize(Serializer serializer)
        {
            serializer.Serialize(ColorFlag, "ColorFlag");
            serializer.Serialize(mColor, "SystemColor");
            serializer.Serialize((int)AlphaBlending, "AlphaBlending");
            if (MaterialImage != null)
                serializer.Serialize(MaterialImage.Name, "MaterialImage");
            if (mMaterialMatrix != null)
                serializer.Serialize(mMaterialMatrix, "MaterialMatrix");
        }
        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            switch (fieldname)
            {
                case "ColorFlag":
                    ColorFlag = (ColorType)value;
                    break;
                case "SystemColor":
                    mColor = (Color)value;
                    break;
                case "AlphaBlending":
                    AlphaBlending = (byte)(int)value;
                    break;
                case "MaterialImage":
                    if (deserializer.Document != null)
                        deserializer.AddFixup(() => MaterialImage = deserializer.Document.Images.FindName((string)value));
                    break;
                case "MaterialMatrix":
                    mMaterialMatrix = (Matrix)value;
                    break;
                default:
                    return false;
            }
            return true;
        }
    }

    /// <summary>Document-wide file settings, with the flags the IFC import reads.</summary>
    public partial class vdFileProperties : IVDSerialise
    {
        [Flags]
        public enum IFCImportPropertiesFlags
        {
            None = 0,
            /// <summary>Openings are kept apart: their solids are not subtracted from their hosts.</summary>
            DecomposeOpenings = 1,
        }

        public IFCImportPropertiesFlags IFCImportProperties { get; set; }

        public void CopyFrom(vdFileProperties other)
        {
            if (other != null)
                IFCImportProperties = other.IFCImportProperties;
        }
        public void Serialize(Serializer serializer)
        {
            serializer.Serialize(IFCImportProperties, "IFCImportProperties");
        }
        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (fieldname != "IFCImportProperties")
                return false;
            IFCImportProperties = (IFCImportPropertiesFlags)value;
            return true;
        }
    }

    /// <summary>Linear unit display settings.</summary>
    public partial class vdLinearUnits
    {
        /// <summary>Decimal places shown.</summary>
        public short Precision { get; } = 4;
    }

    /// <summary>Kinds of units, named as the IFC unit kinds (units are matched to them by name).</summary>
    public enum UnitTypeEnum
    {
        USERDEFINED,
        ABSORBEDDOSEUNIT, AMOUNTOFSUBSTANCEUNIT, AREAUNIT, DOSEEQUIVALENTUNIT, ELECTRICCAPACITANCEUNIT, ELECTRICCHARGEUNIT,
        ELECTRICCONDUCTANCEUNIT, ELECTRICCURRENTUNIT, ELECTRICRESISTANCEUNIT, ELECTRICVOLTAGEUNIT, ENERGYUNIT, FORCEUNIT,
        FREQUENCYUNIT, ILLUMINANCEUNIT, INDUCTANCEUNIT, LENGTHUNIT, LUMINOUSFLUXUNIT, LUMINOUSINTENSITYUNIT,
        MAGNETICFLUXDENSITYUNIT, MAGNETICFLUXUNIT, MASSUNIT, PLANEANGLEUNIT, POWERUNIT, PRESSUREUNIT, RADIOACTIVITYUNIT,
        SOLIDANGLEUNIT, THERMODYNAMICTEMPERATUREUNIT, TIMEUNIT, VOLUMEUNIT,
    }

    /// <summary>The licence check. This stand-in grants no licence, so every check stays in force.</summary>
    public static partial class LicManager
    {
        public static bool IsLicensed(Type component)
        {
            return false;
        }
    }
}
