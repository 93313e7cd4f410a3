// Replacement of the IFC toolkit: spatial structure (site, building, storey, space). Own code written from the callers in vdIFC; see README.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GeometryGym.Ifc
{
    /// <summary>A spatial element; IFC2X3 requires its composition type (written ELEMENT).</summary>
    public abstract partial class IfcSpatialStructureElement : IfcProduct
    {
        internal readonly List<IfcRelContainedInSpatialStructure> mContainsElements = new List<IfcRelContainedInSpatialStructure>();
        protected IfcSpatialStructureElement() { }
        protected IfcSpatialStructureElement(DatabaseIfc db) : base(db) { }
        /// <summary>Made a part of host (in host's first aggregation).</summary>
        protected IfcSpatialStructureElement(IfcObjectDefinition host, string name) : base(host.Database)
        {
            Name = name;
            host.AddAggregated(this);
        }
        public string LongName { get; set; }
        /// <summary>The relations by which elements are contained in this one.</summary>
        public ReadOnlyCollection<IfcRelContainedInSpatialStructure> ContainsElements { get { return mContainsElements.AsReadOnly(); } }
        internal override IEnumerable<IfcObjectDefinition> Children()
        {
            foreach (IfcObjectDefinition part in base.Children())
                yield return part;
            foreach (IfcRelContainedInSpatialStructure rel in mContainsElements)
            {
                foreach (IfcProduct element in rel.RelatedElements)
                    yield return element;
            }
        }
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            return Extend(base.StepAttributes(release), "LongName", release == ReleaseVersion.IFC2x3 ? ".ELEMENT." : "");
        }
    }

    /// <summary>The elevations here and below are carried over by the plug-in's reflection on a product's own primitive properties.</summary>
    public partial class IfcSite : IfcSpatialStructureElement
    {
        internal IfcSite() { }
        public IfcSite(DatabaseIfc db, string name) : base(db) { Name = name; }
        public IfcCompoundPlaneAngleMeasure RefLatitude { get; set; }
        public IfcCompoundPlaneAngleMeasure RefLongitude { get; set; }
        /// <summary>NaN when not set.</summary>
        public double RefElevation { get; set; } = double.NaN;
        public IfcPostalAddress SiteAddress { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            return Extend(base.StepAttributes(release), "RefLatitude", "RefLongitude", "RefElevation", "", "SiteAddress");
        }
    }

    public partial class IfcBuilding : IfcSpatialStructureElement
    {
        internal IfcBuilding() { }
        public IfcBuilding(IfcObjectDefinition host, string name) : base(host, name) { }
        /// <summary>NaN when not set.</summary>
        public double ElevationOfRefHeight { get; set; } = double.NaN;
        /// <summary>NaN when not set.</summary>
        public double ElevationOfTerrain { get; set; } = double.NaN;
        public IfcPostalAddress BuildingAddress { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            return Extend(base.StepAttributes(release), "ElevationOfRefHeight", "ElevationOfTerrain", "BuildingAddress");
        }
    }

    public partial class IfcBuildingStorey : IfcSpatialStructureElement
    {
        internal IfcBuildingStorey() { }
        public IfcBuildingStorey(IfcObjectDefinition host, string name, double elevation) : base(host, name) { Elevation = elevation; }
        /// <summary>NaN when not set.</summary>
        public double Elevation { get; set; } = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(base.StepAttributes(release), "Elevation"); }
    }

    /// <summary>A space; IFC2X3 requires whether it is interior (written INTERNAL).</summary>
    public partial class IfcSpace : IfcSpatialStructureElement
    {
        internal IfcSpace() { }
        /// <summary>NaN when not set.</summary>
        public double ElevationWithFlooring { get; set; } = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            return Extend(base.StepAttributes(release), release == ReleaseVersion.IFC2x3 ? ".INTERNAL." : "", "ElevationWithFlooring");
        }
    }
}
