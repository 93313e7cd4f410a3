// Replacement of the IFC toolkit: property sets, properties, element quantities and quantities. Own code written from the callers in vdIFC; see README.
using System.Collections.Generic;
using System.Linq;

namespace GeometryGym.Ifc
{
    public abstract partial class IfcPropertySetDefinition : IfcRoot
    {
        protected IfcPropertySetDefinition() { }
        protected IfcPropertySetDefinition(DatabaseIfc db) : base(db) { }
    }

    public partial class IfcPropertySet : IfcPropertySetDefinition
    {
        List<IfcProperty> mHasProperties = new List<IfcProperty>();
        internal IfcPropertySet() { }
        /// <summary>A set of the properties, in their database.</summary>
        public IfcPropertySet(string name, List<IfcProperty> properties) : base(properties.Select(p => p.Database).FirstOrDefault(d => d != null))
        {
            Name = name;
            mHasProperties.AddRange(properties);
        }
        /// <summary>The properties by name (the first of a repeated name).</summary>
        public Dictionary<string, IfcProperty> HasProperties
        {
            get
            {
                Dictionary<string, IfcProperty> result = new Dictionary<string, IfcProperty>();
                foreach (IfcProperty p in mHasProperties)
                {
                    if (p.Name != null && !result.ContainsKey(p.Name))
                        result.Add(p.Name, p);
                }
                return result;
            }
        }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(base.StepAttributes(release), "mHasProperties"); }
    }

    public abstract partial class IfcProperty : BaseClassIfc
    {
        protected IfcProperty() { }
        protected IfcProperty(DatabaseIfc db, string name) : base(db) { Name = name; }
        public string Name { get; set; }
        /// <summary>
        /// The description of the IFC property is not kept and is written empty.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Name", "" }; }
    }

    public partial class IfcPropertySingleValue : IfcProperty
    {
        internal IfcPropertySingleValue() { }
        public IfcPropertySingleValue(DatabaseIfc db, string name, IfcValue value) : base(db, name) { NominalValue = value; }
        public IfcValue NominalValue { get; set; }
        /// <summary>
        /// The unit of the IFC property is not kept and is written empty, even though the IFC
        /// entity can carry one.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(base.StepAttributes(release), "NominalValue", ""); }
    }

    /// <summary>A property holding a list of values (its STEP attribute ListValues).</summary>
    public partial class IfcPropertyListValue : IfcProperty
    {
        internal IfcPropertyListValue() { }
        public List<IfcValue> NominalValue { get; private set; } = new List<IfcValue>();
        /// <summary>
        /// The unit of the IFC entity is not kept here either and is written empty.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(base.StepAttributes(release), "NominalValue", ""); }
    }

    public partial class IfcElementQuantity : IfcPropertySetDefinition
    {
        internal IfcElementQuantity() { }
        public List<IfcPhysicalQuantity> Quantities { get; private set; } = new List<IfcPhysicalQuantity>();
        /// <summary>
        /// The method of measurement of the IFC entity is not kept and is written empty.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(base.StepAttributes(release), "", "Quantities"); }
    }

    public abstract partial class IfcPhysicalQuantity : BaseClassIfc
    {
        protected IfcPhysicalQuantity() { }
        public string Name { get; set; }
        /// <summary>
        /// The description of the IFC quantity is not kept and is written empty.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Name", "" }; }
    }

    /// <summary>A quantity with one value: unit (not kept), value, and in IFC4 a formula (not kept).</summary>
    public abstract partial class IfcPhysicalSimpleQuantity : IfcPhysicalQuantity
    {
        /// <summary>The names followed by the unit, the value member and, in IFC4, the formula.</summary>
        internal string[] WithValue(ReleaseVersion release, string value)
        {
            string[] names = Extend(base.StepAttributes(release), "", value);
            return release == ReleaseVersion.IFC2x3 ? names : Extend(names, "");
        }
    }
    public partial class IfcQuantityLength : IfcPhysicalSimpleQuantity
    {
        public double LengthValue { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return WithValue(release, "LengthValue"); }
    }
    public partial class IfcQuantityArea : IfcPhysicalSimpleQuantity
    {
        public double AreaValue { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return WithValue(release, "AreaValue"); }
    }
    public partial class IfcQuantityVolume : IfcPhysicalSimpleQuantity
    {
        public double VolumeValue { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return WithValue(release, "VolumeValue"); }
    }
    public partial class IfcQuantityCount : IfcPhysicalSimpleQuantity
    {
        public double CountValue { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return WithValue(release, "CountValue"); }
    }
    public partial class IfcQuantityWeight : IfcPhysicalSimpleQuantity
    {
        public double WeightValue { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return WithValue(release, "WeightValue"); }
    }
    public partial class IfcQuantityTime : IfcPhysicalSimpleQuantity
    {
        public double TimeValue { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return WithValue(release, "TimeValue"); }
    }
}
