// Replacement of the IFC toolkit: units (SI, conversion based, measure with unit, assignment) and their enumerations. Own code written from the callers in vdIFC; see README.
using System.Collections.Generic;

namespace GeometryGym.Ifc
{
    public enum IfcUnitEnum
    {
        ABSORBEDDOSEUNIT, AMOUNTOFSUBSTANCEUNIT, AREAUNIT, DOSEEQUIVALENTUNIT, ELECTRICCAPACITANCEUNIT, ELECTRICCHARGEUNIT,
        ELECTRICCONDUCTANCEUNIT, ELECTRICCURRENTUNIT, ELECTRICRESISTANCEUNIT, ELECTRICVOLTAGEUNIT, ENERGYUNIT, FORCEUNIT,
        FREQUENCYUNIT, ILLUMINANCEUNIT, INDUCTANCEUNIT, LENGTHUNIT, LUMINOUSFLUXUNIT, LUMINOUSINTENSITYUNIT,
        MAGNETICFLUXDENSITYUNIT, MAGNETICFLUXUNIT, MASSUNIT, PLANEANGLEUNIT, POWERUNIT, PRESSUREUNIT, RADIOACTIVITYUNIT,
        SOLIDANGLEUNIT, THERMODYNAMICTEMPERATUREUNIT, TIMEUNIT, VOLUMEUNIT, USERDEFINED
    }
    /// <summary>NONE (no prefix, written $) first; the order matches IfcSIUnit.mFactors.</summary>
    public enum IfcSIPrefix { NONE, EXA, PETA, TERA, GIGA, MEGA, KILO, HECTO, DECA, DECI, CENTI, MILLI, MICRO, NANO, PICO, FEMTO, ATTO }
    public enum IfcSIUnitName
    {
        AMPERE, BECQUEREL, CANDELA, COULOMB, CUBIC_METRE, DEGREE_CELSIUS, FARAD, GRAM, GRAY, HENRY, HERTZ, JOULE, KELVIN,
        LUMEN, LUX, METRE, MOLE, NEWTON, OHM, PASCAL, RADIAN, SECOND, SIEMENS, SIEVERT, SQUARE_METRE, STERADIAN, TESLA,
        VOLT, WATT, WEBER
    }

    /// <summary>A unit of any kind (named, derived...).</summary>
    public interface IfcUnit { }

    public partial class IfcDimensionalExponents : BaseClassIfc
    {
        internal int LengthExponent, MassExponent, TimeExponent, ElectricCurrentExponent, ThermodynamicTemperatureExponent, AmountOfSubstanceExponent, LuminousIntensityExponent;
        internal IfcDimensionalExponents() { }
        /// <summary>The exponents of the base units for the unit type (length 1, area 2, volume 3, mass, time; 0 for the others).</summary>
        internal IfcDimensionalExponents(DatabaseIfc db, IfcUnitEnum type) : base(db)
        {
            LengthExponent = type == IfcUnitEnum.LENGTHUNIT ? 1 : type == IfcUnitEnum.AREAUNIT ? 2 : type == IfcUnitEnum.VOLUMEUNIT ? 3 : 0;
            MassExponent = type == IfcUnitEnum.MASSUNIT ? 1 : 0;
            TimeExponent = type == IfcUnitEnum.TIMEUNIT ? 1 : 0;
        }
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            return new[] { "LengthExponent", "MassExponent", "TimeExponent", "ElectricCurrentExponent", "ThermodynamicTemperatureExponent", "AmountOfSubstanceExponent", "LuminousIntensityExponent" };
        }
    }

    public abstract partial class IfcNamedUnit : BaseClassIfc, IfcUnit
    {
        protected IfcNamedUnit() { }
        protected IfcNamedUnit(DatabaseIfc db, IfcUnitEnum type) : base(db) { UnitType = type; }
        public IfcDimensionalExponents Dimensions { get; set; }
        public IfcUnitEnum UnitType { get; set; }
        /// <summary>Metres (or the SI base) per unit: the prefix factor of an SI unit, the converted factor of another.</summary>
        public abstract double getSIFactor();
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Dimensions", "UnitType" }; }
    }

    public partial class IfcSIUnit : IfcNamedUnit
    {
        /// <summary>The factor of each IfcSIPrefix, indexed by its value.</summary>
        internal static readonly double[] mFactors = { 1, 1e18, 1e15, 1e12, 1e9, 1e6, 1e3, 1e2, 1e1, 1e-1, 1e-2, 1e-3, 1e-6, 1e-9, 1e-12, 1e-15, 1e-18 };
        internal IfcSIUnit() { }
        public IfcSIUnit(DatabaseIfc db, IfcUnitEnum type, IfcSIPrefix prefix, IfcSIUnitName name) : base(db, type)
        {
            Prefix = prefix;
            Name = name;
        }
        public IfcSIPrefix Prefix { get; set; }
        public IfcSIUnitName Name { get; set; }
        IfcSIPrefix? StepPrefix
        {
            get { return Prefix == IfcSIPrefix.NONE ? (IfcSIPrefix?)null : Prefix; }
            set { Prefix = value ?? IfcSIPrefix.NONE; }
        }
        public override double getSIFactor() { return mFactors[(int)Prefix]; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "*", "UnitType", "StepPrefix", "Name" }; }
    }

    public partial class IfcConversionBasedUnit : IfcNamedUnit
    {
        internal IfcConversionBasedUnit() { }
        public IfcConversionBasedUnit(IfcUnitEnum type, string name, IfcMeasureWithUnit conversionFactor) : base(conversionFactor.Database, type)
        {
            Name = name;
            ConversionFactor = conversionFactor;
            Dimensions = new IfcDimensionalExponents(conversionFactor.Database, type);
        }
        public string Name { get; set; }
        public IfcMeasureWithUnit ConversionFactor { get; set; }
        /// <summary>The conversion factor's value times the factor of its unit, e.g. 0.3048 for a foot over metres.</summary>
        public override double getSIFactor()
        {
            if (ConversionFactor == null)
                return 1;
            IfcValue value = ConversionFactor.ValueComponent;
            double factor = value != null && (value.Value is double || value.Value is int) ? System.Convert.ToDouble(value.Value) : 1;
            IfcNamedUnit unit = ConversionFactor.UnitComponent as IfcNamedUnit;
            return unit == null || unit == this ? factor : factor * unit.getSIFactor();
        }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(base.StepAttributes(release), "Name", "ConversionFactor"); }
    }

    public partial class IfcMeasureWithUnit : BaseClassIfc
    {
        internal IfcMeasureWithUnit() { }
        public IfcMeasureWithUnit(IfcValue valueComponent, IfcUnit unitComponent) : base((unitComponent as BaseClassIfc)?.Database)
        {
            ValueComponent = valueComponent;
            UnitComponent = unitComponent;
        }
        public IfcValue ValueComponent { get; set; }
        public IfcUnit UnitComponent { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "ValueComponent", "UnitComponent" }; }
    }

    public partial class IfcUnitAssignment : BaseClassIfc
    {
        /// <summary>Metres per international foot.</summary>
        public const double FeetToMetre = 0.3048;
        internal IfcUnitAssignment() { }
        public IfcUnitAssignment(DatabaseIfc db) : base(db) { }
        public List<IfcUnit> Units { get; private set; } = new List<IfcUnit>();
        /// <summary>Adds the unit, replacing a named unit of the same type.</summary>
        public void AddUnit(IfcUnit unit)
        {
            IfcNamedUnit named = unit as IfcNamedUnit;
            if (named != null)
                Units.RemoveAll(u => u is IfcNamedUnit && ((IfcNamedUnit)u).UnitType == named.UnitType);
            Units.Add(unit);
        }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Units" }; }
    }
}
