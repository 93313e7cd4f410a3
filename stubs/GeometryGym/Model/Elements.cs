// Replacement of the IFC toolkit: elements (building elements, openings, virtual and other elements the plug-in exports). Own code written from the callers in vdIFC; see README.
// Predefined and shape types are not kept: written $ where optional (IFC4), and NOTDEFINED where IFC2X3 requires one.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GeometryGym.Ifc
{
    public abstract partial class IfcElement : IfcProduct
    {
        string mTag;
        internal readonly List<IfcRelVoidsElement> mHasOpenings = new List<IfcRelVoidsElement>();
        protected IfcElement() { }
        protected IfcElement(DatabaseIfc db) : base(db) { }
        /// <summary>Put under host (contained when host is spatial, else aggregated), with its placement and representation.</summary>
        protected IfcElement(IfcProduct host, IfcObjectPlacement placement, IfcProductRepresentation representation) : base(host.Database)
        {
            host.AddElement(this);
            Placement = placement;
            Representation = representation;
        }
        /// <summary>"" when not set.</summary>
        public string Tag
        {
            get { return mTag ?? ""; }
            set { mTag = string.IsNullOrEmpty(value) ? null : value; }
        }
        /// <summary>The openings voiding this element.</summary>
        public ReadOnlyCollection<IfcRelVoidsElement> HasOpenings { get { return mHasOpenings.AsReadOnly(); } }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(base.StepAttributes(release), "mTag"); }
        /// <summary>The names followed by the IFC4 predefined type ($), or in IFC2X3 by ifc2x3 (none when null).</summary>
        internal static string[] Predefined(string[] names, ReleaseVersion release, string ifc2x3)
        {
            return release != ReleaseVersion.IFC2x3 ? Extend(names, "") : ifc2x3 == null ? names : Extend(names, ifc2x3);
        }
    }

    public partial class IfcBeam : IfcElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, null); } }
    public partial class IfcColumn : IfcElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, null); } }
    public partial class IfcCurtainWall : IfcElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, null); } }
    public partial class IfcMember : IfcElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, null); } }
    public partial class IfcPlate : IfcElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, null); } }
    public partial class IfcRampFlight : IfcElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, null); } }
    public partial class IfcWall : IfcElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, null); } }
    public partial class IfcCovering : IfcElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, ""); } }
    public partial class IfcRailing : IfcElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, ""); } }
    public partial class IfcSlab : IfcElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, ""); } }
    public partial class IfcFooting : IfcElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, ".NOTDEFINED."); } }
    public partial class IfcRamp : IfcElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, ".NOTDEFINED."); } }
    public partial class IfcRoof : IfcElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, ".NOTDEFINED."); } }
    public partial class IfcStair : IfcElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, ".NOTDEFINED."); } }
    /// <summary>Predefined type and construction type.</summary>
    public partial class IfcPile : IfcElement
    {
        protected internal override string[] StepAttributes(ReleaseVersion r) { return Extend(Predefined(base.StepAttributes(r), r, ".NOTDEFINED."), ""); }
    }
    /// <summary>Numbers of risers and treads, riser height, tread length (not kept), then the IFC4 predefined type.</summary>
    public partial class IfcStairFlight : IfcElement
    {
        protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(Extend(base.StepAttributes(r), "", "", "", ""), r, null); }
    }
    /// <summary>Composition type (IFC2X3) or predefined type (IFC4), not kept.</summary>
    public partial class IfcBuildingElementProxy : IfcElement
    {
        internal IfcBuildingElementProxy() { }
        public IfcBuildingElementProxy(IfcProduct host, IfcObjectPlacement placement, IfcProductRepresentation representation) : base(host, placement, representation) { }
        protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, ""); }
    }
    /// <summary>
    /// Overall height and width (NaN when not set; the plug-in carries a product's own primitive properties over by reflection),
    /// then IFC4's predefined type, operation type and user-defined operation type.
    /// </summary>
    public partial class IfcDoor : IfcElement
    {
        public double OverallHeight { get; set; } = double.NaN;
        public double OverallWidth { get; set; } = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion r)
        {
            string[] names = Extend(base.StepAttributes(r), "OverallHeight", "OverallWidth");
            return r == ReleaseVersion.IFC2x3 ? names : Extend(names, "", "", "");
        }
    }
    /// <summary>Overall height and width (NaN when not set), then IFC4's predefined type, partitioning type and user-defined partitioning type.</summary>
    public partial class IfcWindow : IfcElement
    {
        public double OverallHeight { get; set; } = double.NaN;
        public double OverallWidth { get; set; } = double.NaN;
        protected internal override string[] StepAttributes(ReleaseVersion r)
        {
            string[] names = Extend(base.StepAttributes(r), "OverallHeight", "OverallWidth");
            return r == ReleaseVersion.IFC2x3 ? names : Extend(names, "", "", "");
        }
    }

    public partial class IfcVirtualElement : IfcElement
    {
        internal IfcVirtualElement() { }
        public IfcVirtualElement(IfcProduct host, IfcObjectPlacement placement, IfcProductRepresentation representation) : base(host, placement, representation) { }
    }

    public partial class IfcDistributionElement : IfcElement { }
    public partial class IfcFurnishingElement : IfcElement { }
    public partial class IfcSystemFurnitureElement : IfcFurnishingElement { protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, null); } }
    public partial class IfcTransportElement : IfcElement
    {
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            return release == ReleaseVersion.IFC2x3 ? Extend(base.StepAttributes(release), "", "", "") : Extend(base.StepAttributes(release), "");
        }
    }
    public partial class IfcElementAssembly : IfcElement
    {
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            return Extend(base.StepAttributes(release), "", release == ReleaseVersion.IFC2x3 ? ".NOTDEFINED." : "");
        }
    }

    /// <summary>IFC4 only: written as a building element proxy in IFC2X3.</summary>
    public partial class IfcCivilElement : IfcElement
    {
        internal override string StepName(ReleaseVersion release) { return release == ReleaseVersion.IFC2x3 ? "IFCBUILDINGELEMENTPROXY" : base.StepName(release); }
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            string[] names = base.StepAttributes(release);
            return release == ReleaseVersion.IFC2x3 ? Extend(names, "") : names;
        }
    }
    /// <summary>IFC4 only: written as a building element proxy in IFC2X3.</summary>
    public partial class IfcGeographicElement : IfcElement
    {
        internal override string StepName(ReleaseVersion release) { return release == ReleaseVersion.IFC2x3 ? "IFCBUILDINGELEMENTPROXY" : base.StepName(release); }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(base.StepAttributes(release), ""); }
    }

    public partial class IfcOpeningElement : IfcElement
    {
        internal readonly List<IfcRelFillsElement> mHasFillings = new List<IfcRelFillsElement>();
        internal IfcOpeningElement() { }
        /// <summary>An opening voiding host.</summary>
        public IfcOpeningElement(IfcElement host, IfcObjectPlacement placement, IfcProductRepresentation representation) : base(host.Database)
        {
            Placement = placement;
            Representation = representation;
            new IfcRelVoidsElement(host, this);
        }
        /// <summary>The elements (doors, windows) filling this opening.</summary>
        public ReadOnlyCollection<IfcRelFillsElement> HasFillings { get { return mHasFillings.AsReadOnly(); } }
        protected internal override string[] StepAttributes(ReleaseVersion r) { return Predefined(base.StepAttributes(r), r, null); }
    }
}
