/*
 * Models IFC quantities stored as extended properties that carry a unit type, the project's unit
 * table they are measured in, and the conversion of a unit to a GeometryGym IFC unit entity. A
 * vdXPropertyIFCQuantity finds its unit by following owner links up to the vdIFCProperties, then
 * to its IFC document and project, and indexing the project's Units by unit type. The internal
 * Quantity helper then formats the value using that unit's scale and a precision taken from the
 * property's lunits. vdIFCUnits stores each unit both in a list, for index order, and in a
 * dictionary keyed by the upper-case type name. As a result each type appears at most once, and
 * adding a type that already exists overwrites the stored entry in place.
 */
using System;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Serialize;
using GeometryGym.Ifc;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace vdIFC
{
    /// <summary>
    /// Short-lived formatting helper. Owner must be set before ToString is called, because ToString
    /// reads Owner.UnitScale with no null check.
    /// </summary>
    internal class Quantity
    {
        double mvalue;
        public double Value
        {
            get { return mvalue; }
            set { mvalue = value; }
        }

        public Quantity()
        {
        }

        internal Quantity(double value)
        {
            mvalue = value;
        }

        vdXPropertyIFCQuantity mowner;
        internal vdXPropertyIFCQuantity Owner
        {
            get { return mowner; }
            set { mowner = value; }
        }

        public override string ToString()
        {
            // A scale of 0 is what UnitScale returns when no unit can be reached through the owner
            // chain; in that case the raw value is printed with no rounding and no suffix.
            double scale = Owner.UnitScale;
            if (scale == 0.0) return Value.ToString();
            // Builds a fixed-decimals pattern from the precision. For example, a precision of 3
            // gives "0.000", so 2.5 is first printed as "2.500".
            string format = string.Format("0.{0}", new string('0', (int)Owner.lunits.Precision));
            string text = Value.ToString(format, VectorDraw.Serialize.Activator.GetNumberFormat());
            // Trailing zeros and then a bare point are stripped only when a point is present, so
            // "2.500" becomes "2.5" and "3.000" becomes "3", while an integer text such as "300"
            // keeps its zeros.
            if (text.Contains("."))
            {
                text = text.TrimEnd(new char[] { '0' });
                text = text.TrimEnd(new char[] { '.' });
            }
            if (Owner.UnitType == UnitTypeEnum.LENGTHUNIT || Owner.UnitType == UnitTypeEnum.AREAUNIT || Owner.UnitType == UnitTypeEnum.VOLUMEUNIT)
            {
                // The suffix is chosen by exact equality with known scales. From the inch and feet
                // cases, these are metres per unit; any other length, area or volume scale prints
                // "du".
                if (scale == 1.0)
                    text += " m";
                else if (scale == 0.01)
                    text += " cm";
                else if (scale == 0.001)
                    text += " mm";
                else if (scale == IfcUnitAssignment.FeetToMetre)
                    text += " feet";
                else if (scale == 0.0254)
                    text += " inch";
                else if (scale == 1000.0)
                    text += " km";
                else
                    text += " du";

                // Area and volume append the power after the length suffix, e.g. "12.5 m ²" for an
                // area in metres.
                if (Owner.UnitType == UnitTypeEnum.AREAUNIT)
                    text += " ²";
                else if (Owner.UnitType == UnitTypeEnum.VOLUMEUNIT)
                    text += " ³";
            }
            else if (Owner.UnitType == UnitTypeEnum.MASSUNIT)
            {
                // For mass, a scale of 1 gives gr, 1000 gives kg and 1e+06 gives t. Any other mass
                // scale, and any unit type other than length, area, volume or mass, gets no
                // suffix.
                if (scale == 1.0)
                    text += " gr";
                else if (scale == 1000.0)
                    text += " kg";
                else if (scale == 1e+06)
                    text += " t";
            }
            return text;
        }
    }

    [ComVisible(true)]
    [Guid("ED91408B-785A-4350-92BD-37B22B30886B")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdXPropertyIFCQuantity))]
    public class vdXPropertyIFCQuantity : vdXProperty,IvdXPropertyIFCQuantity
    {
        public vdXPropertyIFCQuantity()
        {
        }

        /// <summary>
        /// UnitType has no public setter, so it is fixed here or restored by DeSerialize.
        /// </summary>
        public vdXPropertyIFCQuantity(string name, double value, UnitTypeEnum unittype)
        {
            base.Name = name;
            base.PropValue = value;
            mUnitType = unittype;
        }

        UnitTypeEnum mUnitType = UnitTypeEnum.USERDEFINED;
        public UnitTypeEnum UnitType
        {
            get { return mUnitType; }
        }

        /// <summary>
        /// Returns null when this property is not inside a vdXProperties, when that collection's
        /// owner is not a vdIFCProperties, or when no IFC document is attached. The unit, and
        /// therefore the formatting, depends on where the property currently sits.
        /// </summary>
        public vdIFCUnit ReferenceUnit
        {
            get
            {
                vdXProperties owner = this.Owner as vdXProperties;
                if (owner == null)
                    return null;
                vdIFCProperties ifcowner = owner.Owner as vdIFCProperties;
                if (ifcowner == null || ifcowner.IFCDocument == null)
                    return null;
                // The unit table's type indexer returns null when it has no entry for the type, so
                // null can also come from here.
                return ifcowner.IFCDocument.Project.Units[UnitType];
            }
        }

        /// <summary>
        /// 0 stands for "no unit"; Quantity.ToString treats it as a request for unformatted output.
        /// </summary>
        public double UnitScale
        {
            get{
                vdIFCUnit unit = ReferenceUnit;
                if (unit == null) return 0;
                return unit.UnitScale;
            }
        }

        public override string ToString()
        {
            // PropValue is cast to double, so a non-double value throws here. For example,
            // "Height" holding 2.5 in a length unit with scale 1 and precision 2 formats as
            // "2.50", is trimmed to "2.5", and gives "Height=(2.5 m)".
            return Name.ToString() + "=(" + new Quantity((double)PropValue) { Owner = this }.ToString() + ")";
        }


        #region IvdProxySerializer Members

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mUnitType, "UnitType");
        }

        /// <summary>
        /// The base class gets the first chance at every name, so this class's "UnitType" tag is
        /// only reached if the base does not claim it.
        /// </summary>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "UnitType":
                    mUnitType = (UnitTypeEnum)value;break;
                default:
                    return false;
            }
            return true;
        }

        #endregion
    }

    [ComVisible(true)]
    [Guid("79ECA4D5-8DC6-4FD7-BA22-AE9F3F288CD9")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdIFCUnit))]
    [TypeConverter(typeof(VectorDraw.Serialize.vdBaseObjectExpandableObjectConverter))]
    public class vdIFCUnit : BaseObject, IvdIFCUnit, IFromString
    {
        public vdIFCUnit()
        {
        }

        UnitTypeEnum mUnitType = UnitTypeEnum.USERDEFINED;
        public UnitTypeEnum UnitType
        {
            get { return mUnitType; }
            internal set { mUnitType = value; }
        }

        string mBaseUnitName = "";
        public string BaseUnitName
        {
            get { return mBaseUnitName; }
            set { mBaseUnitName = value; }
        }

        double mUnitScale = 1.0;
        public double UnitScale
        {
            get { return mUnitScale; }
            set { mUnitScale = value; }
        }

        /// <summary>
        /// The unit type's name is parsed into IfcUnitEnum, so every UnitTypeEnum name used here
        /// must also exist there, or Enum.Parse throws.
        /// </summary>
        internal IfcUnit ToIFCUNIT(GeometryGym.Ifc.DatabaseIfc dbifc)
        {
            IfcUnitEnum ifcunitemun = (IfcUnitEnum)Enum.Parse(typeof(IfcUnitEnum),mUnitType.ToString());
            IfcSIUnitName ifcname = IfcSIUnitName.METRE;
            bool isvalidunit = true;
            bool isvalidfactor = false;
            try
            {
                // If the base name is not an SI unit name, length, area and volume fall back to
                // metre, square metre and cubic metre. Any other type also falls back to metre but
                // is marked invalid.
                ifcname = (IfcSIUnitName)Enum.Parse(typeof(IfcSIUnitName), mBaseUnitName);
            }
            catch 
            {
                if (ifcunitemun == IfcUnitEnum.LENGTHUNIT)
                    ifcname = IfcSIUnitName.METRE;
                else if (ifcunitemun == IfcUnitEnum.AREAUNIT)
                    ifcname = IfcSIUnitName.SQUARE_METRE;
                else if (ifcunitemun == IfcUnitEnum.VOLUMEUNIT)
                    ifcname = IfcSIUnitName.CUBIC_METRE;
                else
                {
                    ifcname = IfcSIUnitName.METRE;
                    isvalidunit = false;
                }
            }

            IfcSIPrefix ifcprefixenum = IfcSIPrefix.NONE;
            // Searches for the scale by exact equality in IfcSIUnit.mFactors and casts the
            // matching index straight to IfcSIPrefix, so the position in that table is taken as
            // the prefix value.
            for (int i = 0; i < IfcSIUnit.mFactors.Length; i++)
            {
                if (mUnitScale == IfcSIUnit.mFactors[i])
                {
                    ifcprefixenum = (IfcSIPrefix)i;
                    isvalidfactor = true;
                    break;
                }
            }

            
            IfcSIUnit ifcunit = new IfcSIUnit(dbifc, ifcunitemun, ifcprefixenum, ifcname);
            // A prefixed SI unit is returned only when both the name and the scale are recognised.
            // Otherwise that SI unit becomes the base of a conversion-based unit that carries
            // BaseUnitName and the raw scale as its conversion factor.
            if (isvalidunit && isvalidfactor)
                return ifcunit;

            IfcMeasureWithUnit measurewithunit = new IfcMeasureWithUnit(new IfcNumericMeasure(mUnitScale), ifcunit);
            return new IfcConversionBasedUnit(ifcunitemun, mBaseUnitName, measurewithunit);
        }

        public override string ToString()
        {
            // The scale is written with the serializer's number format, so that the comma between
            // fields is never a decimal comma and FromString reads it back in any culture.
            return string.Format("{0},{1},{2}", UnitType.ToString(), BaseUnitName, UnitScale.ToString(VectorDraw.Serialize.Activator.GetNumberFormat()));
        }

        /// <summary>
        /// Splits on commas and fills the type, base name and scale from left to right, e.g.
        /// "LENGTHUNIT,METRE,0.001". Fields missing from the text keep their current values. A type
        /// or scale that fails to parse is set to the enum default or 0 by TryParse. A base name
        /// that contains a comma shifts the fields that follow it.
        /// </summary>
        public void FromString(string str)
        {
            if (str == null) return;
            string[] values = str.Split(new char[] { ',' });
            if (values.Length >= 1)
            {
                Enum.TryParse(values[0], out mUnitType);
            }
            if (values.Length >= 2)
                mBaseUnitName = values[1];
            if (values.Length >= 3)
            {
                double.TryParse(values[2], System.Globalization.NumberStyles.Float, VectorDraw.Serialize.Activator.GetNumberFormat(), out mUnitScale);
            }
        }

        public string ToString(Serializer serializer)
        {
            return ToString();
        }
    }

    [ComVisible(true)]
    [Guid("39383396-6B34-4683-9C6B-393253287A66")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdIFCUnits))]
    [TypeConverter(typeof(CollectionTypeConverter))]
    public class vdIFCUnits : BaseObject, IvdProxySerializer, IVDSerialise, IvdIFCUnits ,ICloneable,System.Collections.IEnumerable
    {
        /// <summary>
        /// Two views of the same unit objects: the dictionary, keyed by the upper-case type name,
        /// is used for lookup, and the list gives index order and enumeration. AddItem keeps the
        /// two in step, and RemoveAll clears both.
        /// </summary>
        System.Collections.Generic.Dictionary<string, vdIFCUnit> munits = new System.Collections.Generic.Dictionary<string, vdIFCUnit>();
        VectorDraw.Generics.vdArray<vdIFCUnit> mlist = new VectorDraw.Generics.vdArray<vdIFCUnit>();
        /// <summary>
        /// Seeds four default units, each with scale 1. A new collection therefore always starts
        /// with these entries, and loaded "_Item" values update them in place rather than adding
        /// duplicates.
        /// </summary>
        public vdIFCUnits()
        {
            AddItem(UnitTypeEnum.LENGTHUNIT, IfcSIUnitName.METRE.ToString(), 1);
            AddItem(UnitTypeEnum.AREAUNIT, IfcSIUnitName.SQUARE_METRE.ToString(), 1);
            AddItem(UnitTypeEnum.VOLUMEUNIT, IfcSIUnitName.CUBIC_METRE.ToString(), 1);
            AddItem(UnitTypeEnum.MASSUNIT, IfcSIUnitName.GRAM.ToString(), 1);
        }

        private bool IsValidIndex(int index)
        {
            return (index >= 0 && index < mlist.Count);
        }

        public vdIFCUnit this[int index]
        {
            get
            {
                if (!IsValidIndex(index)) throw new ArgumentOutOfRangeException("vdIFCUnits:(index < 0 || index >= Count)");
                return mlist[index];
            }
        }

        public vdIFCUnit this[UnitTypeEnum item]
        {
            get
            {
                // A type that has no entry returns null rather than throwing; UnitTypeScale turns
                // that null into a scale of 1.0.
                string unittypestr = item.ToString().ToUpper();
                if (munits.ContainsKey(unittypestr))
                    return munits[unittypestr];
                return null;
            }
        }

        internal double UnitTypeScale(UnitTypeEnum item)
        {
            vdIFCUnit unit = this[item];
            if (unit == null) return 1.0;
            return unit.UnitScale;
        }
        public int Count
        {
            get { return mlist.Count; }
        }

        /// <summary>
        /// When the type already exists, the stored instance takes the argument's values and the
        /// argument itself is not kept, so existing references to the stored unit stay valid. This
        /// method always returns true.
        /// </summary>
        private bool AddItem(vdIFCUnit value)
        {
            string unittypestr = value.UnitType.ToString().ToUpper();
            if (munits.ContainsKey(unittypestr))
            {
                vdIFCUnit actunit = munits[unittypestr];
                actunit.UnitType = value.UnitType;
                actunit.BaseUnitName = value.BaseUnitName;
                actunit.UnitScale = value.UnitScale;
                return true;
            }

            mlist.AddItem( value);
            munits.Add(unittypestr, value);
            return true;
        }

        public vdIFCUnit AddItem(UnitTypeEnum unitType, string baseUnitName, double unitScale)
        {
            string unittypestr = unitType.ToString().ToUpper();
            if (munits.ContainsKey(unittypestr))
            {
                vdIFCUnit actunit = munits[unittypestr];
                actunit.UnitType = unitType;
                actunit.BaseUnitName = baseUnitName;
                actunit.UnitScale = unitScale;
                return actunit;
            }

            vdIFCUnit unit = new vdIFCUnit() { UnitType = unitType, BaseUnitName = baseUnitName, UnitScale = unitScale };
            AddItem(unit);
            return unit;
        }

        internal vdIFCUnit AddItem(IfcNamedUnit unit)
        {
            if (unit == null)
            {
                return null;
            }
            // The IFC unit type name is parsed into UnitTypeEnum ignoring case, and this throws if
            // no matching name exists.
            UnitTypeEnum unittypenum = (UnitTypeEnum)Enum.Parse(typeof(UnitTypeEnum), unit.UnitType.ToString(), true);
            string baseUnitName = "";
            double ifcscale = 1.0;

            
            if (unit is IfcSIUnit)
            {
                baseUnitName = ((IfcSIUnit)unit).Name.ToString();
                ifcscale = ((IfcSIUnit)unit).getSIFactor();
            }
            else if (unit is IfcConversionBasedUnit)
            {
                // A conversion-based unit is named after its SI base unit when that base is an
                // IfcSIUnit; otherwise it uses its own name. Its scale is its SI factor.
                if (((IfcConversionBasedUnit)unit).ConversionFactor != null)
                {
                    IfcSIUnit siunit = ((IfcConversionBasedUnit)unit).ConversionFactor.UnitComponent as IfcSIUnit;
                    if (siunit != null)
                        baseUnitName = siunit.Name.ToString();
                }
                if (baseUnitName == "")
                    baseUnitName = ((IfcConversionBasedUnit)unit).Name.ToString();

                ifcscale = ((IfcConversionBasedUnit)unit).getSIFactor();
            }
            return AddItem(unittypenum, baseUnitName, ifcscale);
        }

        internal void InitLengthUnits(LengthUnits unit)
        {
            AddItem(UnitTypeEnum.LENGTHUNIT, IfcSIUnitName.METRE.ToString(), vdIFCDocument.UnitScale(unit));
        }

        internal LengthUnits LUnits
        {
            get
            {
                vdIFCUnit ifcunit = this[UnitTypeEnum.LENGTHUNIT];
                // Expects a length entry to exist, as the constructor adds one. Matching is exact,
                // and any other scale, such as 1000, reports Metre.
                if (ifcunit.UnitScale == 1.0 / 1000) return LengthUnits.Millimetre;
                if (ifcunit.UnitScale == 1.0 / 100) return LengthUnits.Centimetre;
                if (ifcunit.UnitScale == 0.0254) return LengthUnits.Inch;
                if (ifcunit.UnitScale == IfcUnitAssignment.FeetToMetre) return LengthUnits.Foot;
                return LengthUnits.Metre;
            }
        }

        public void RemoveAll()
        {
            mlist.RemoveAll();
            munits.Clear();
        }

        #region IvdProxySerializer Members

        /// <summary>
        /// Writes the count and then each unit. DeSerialize does not consume "_Count" and merges
        /// each "_Item" into the defaults through AddItem.
        /// </summary>
        public void Serialize(Serializer serializer)
        {
            serializer.Serialize(Count, "_Count");
            for (int i = 0;i<Count;i++)
                serializer.Serialize(this[i], "_Item");
        }

        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            switch (fieldname)
            {
                case "_Item":
                    if (value == null) return false;
                    AddItem(value as vdIFCUnit);break;
                default:
                    return false;
            }
            return true;
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // The copy starts from the four defaults and then overwrites or appends by type, so
            // its index order can differ from the source's order when the source no longer begins
            // with the defaults.
            vdIFCUnits retUnits = new vdIFCUnits();
            for (int i = 0; i < Count; i++)
            {
                vdIFCUnit l_item = this[i];
                retUnits.AddItem(l_item.UnitType, l_item.BaseUnitName, l_item.UnitScale);
            }
            return retUnits;
        }

        #endregion
        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return mlist.GetEnumerator();
        }

        #endregion
    }

  
}
