// Replacement of the IFC toolkit: representation items, contexts, representations, mapped items, layers. Own code written from the callers in vdIFC; see README.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GeometryGym.Ifc
{
    /// <summary>Select of IfcRepresentationItem and IfcRepresentation (what a layer can hold).</summary>
    public interface IfcLayeredItem
    {
        List<IfcPresentationLayerAssignment> LayerAssignments { get; }
    }
    /// <summary>Select of IfcCurve, IfcCartesianPoint and IfcSurface.</summary>
    public interface IfcGeometricSetSelect { }

    public abstract partial class IfcRepresentationItem : BaseClassIfc, IfcLayeredItem
    {
        /// <summary>Inverse of IfcStyledItem.Item.</summary>
        public IfcStyledItem StyledByItem { get; internal set; }
        /// <summary>Inverse of IfcPresentationLayerAssignment.AssignedItems.</summary>
        public List<IfcPresentationLayerAssignment> LayerAssignments { get; } = new List<IfcPresentationLayerAssignment>();
        /// <summary>Links this item and the layer both ways (once).</summary>
        public void AssignLayer(IfcPresentationLayerAssignment layer)
        {
            if (!LayerAssignments.Contains(layer))
                LayerAssignments.Add(layer);
            if (!layer.AssignedItems.Contains(this))
                layer.AssignedItems.Add(this);
        }
    }

    public partial class IfcRepresentationContext : BaseClassIfc
    {
        public string ContextType { get; set; }
        /// <summary>Inverse of IfcRepresentation.ContextOfItems (filled on reading).</summary>
        public List<IfcRepresentation> RepresentationsInContext { get; } = new List<IfcRepresentation>();
        /// <summary>
        /// The context identifier is always written empty in this stub, unlike GeometryGym, whose
        /// IfcRepresentationContext keeps a ContextIdentifier and writes it out.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "", "ContextType" }; }
    }

    public partial class IfcGeometricRepresentationContext : IfcRepresentationContext
    {
        internal IfcGeometricRepresentationContext() { }
        /// <summary>
        /// The "Model" context with a world coordinate system at the origin; a dimension of 0 or less means 3.
        /// The first one made in a database is the context of the shape representations made later and is
        /// listed in the project's representation contexts.
        /// </summary>
        public IfcGeometricRepresentationContext(DatabaseIfc db, int dimension, double precision)
        {
            ContextType = "Model";
            CoordinateSpaceDimension = dimension > 0 ? dimension : 3;
            Precision = precision;
            WorldCoordinateSystem = new IfcAxis2Placement3D(new IfcCartesianPoint(db, 0, 0, 0));
            db.appendObject(this);
            if (db.mGeometricContext == null)
                db.mGeometricContext = this;
            db.Project?.RepresentationContexts.Add(this);
        }
        public int CoordinateSpaceDimension { get; set; }
        public double Precision { get; set; } = double.NaN;
        public IfcAxis2Placement WorldCoordinateSystem { get; set; }
        IfcDirection mTrueNorth;
        /// <summary>A direction in the XY plane, so it is written with two ratios.</summary>
        public IfcDirection TrueNorth
        {
            get { return mTrueNorth; }
            set { mTrueNorth = value; if (value != null && value.DirectionRatioZ == 0) value.mDim = 2; }
        }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "", "ContextType", "CoordinateSpaceDimension", "Precision", "WorldCoordinateSystem", "TrueNorth" }; }
    }

    public abstract partial class IfcRepresentation : BaseClassIfc, IfcLayeredItem
    {
        /// <summary>The context of the items (ContextOfItems).</summary>
        internal IfcRepresentationContext mContextOfItems;
        public string RepresentationIdentifier { get; set; }
        public string RepresentationType { get; set; }
        public List<IfcRepresentationItem> Items { get; set; } = new List<IfcRepresentationItem>();
        /// <summary>Inverse of IfcProductRepresentation.Representations.</summary>
        public List<IfcProductRepresentation> mOfProductRepresentation = new List<IfcProductRepresentation>();
        public List<IfcPresentationLayerAssignment> LayerAssignments { get; } = new List<IfcPresentationLayerAssignment>();
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "mContextOfItems", "RepresentationIdentifier", "RepresentationType", "Items" }; }
        protected internal override void Initialize() { mContextOfItems?.RepresentationsInContext.Add(this); }
    }

    public abstract partial class IfcShapeModel : IfcRepresentation { }

    public partial class IfcShapeRepresentation : IfcShapeModel
    {
        internal IfcShapeRepresentation() { }
        /// <summary>A "Body" representation of the items in the database's model context; the type follows the kind of items.</summary>
        public IfcShapeRepresentation(List<IfcRepresentationItem> items)
        {
            DatabaseIfc db = items[0].Database;
            Items = items;
            RepresentationIdentifier = "Body";
            List<string> kinds = items.Select(RepresentationKind).Distinct().ToList();
            RepresentationType = kinds.Count == 1 ? kinds[0] : "SolidModel";
            mContextOfItems = db.mGeometricContext ?? new IfcGeometricRepresentationContext(db, 3, 1e-5);
            db.appendObject(this);
        }
        static string RepresentationKind(IfcRepresentationItem item)
        {
            if (item is IfcMappedItem) return "MappedRepresentation";
            if (item is IfcFacetedBrep) return "Brep";
            if (item is IfcSweptAreaSolid) return "SweptSolid";
            if (item is IfcTessellatedFaceSet) return "Tessellation";
            if (item is IfcCurve) return "Curve3D";
            return "SolidModel";
        }
    }

    public partial class IfcProductRepresentation : BaseClassIfc
    {
        public List<IfcRepresentation> Representations { get; set; } = new List<IfcRepresentation>();
        /// <summary>The items of type T of every representation.</summary>
        public List<T> Extract<T>() where T : IfcRepresentationItem
        {
            return Representations.SelectMany(r => r.Items).OfType<T>().ToList();
        }
        /// <summary>
        /// Name and Description are always written empty in this stub, unlike GeometryGym, whose
        /// IfcProductRepresentation keeps both and writes them.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "", "", "Representations" }; }
        protected internal override void Initialize()
        {
            foreach (IfcRepresentation r in Representations)
                r.mOfProductRepresentation.Add(this);
        }
    }

    public partial class IfcProductDefinitionShape : IfcProductRepresentation
    {
        internal IfcProductDefinitionShape() { }
        public IfcProductDefinitionShape(List<IfcShapeModel> representations)
        {
            Representations.AddRange(representations);
            Initialize();
            representations[0].Database.appendObject(this);
        }
        /// <summary>Inverse of IfcProduct.Representation (filled by the product).</summary>
        public List<IfcProduct> ShapeOfProduct { get; } = new List<IfcProduct>();
    }

    public partial class IfcRepresentationMap : BaseClassIfc
    {
        internal IfcRepresentationMap() { }
        public IfcRepresentationMap(IfcAxis2Placement mappingOrigin, IfcRepresentation mappedRepresentation)
        {
            MappingOrigin = mappingOrigin;
            MappedRepresentation = mappedRepresentation;
            mappedRepresentation.Database.appendObject(this);
        }
        public IfcAxis2Placement MappingOrigin { get; set; }
        public IfcRepresentation MappedRepresentation { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "MappingOrigin", "MappedRepresentation" }; }
    }

    public partial class IfcMappedItem : IfcRepresentationItem
    {
        internal IfcMappedItem() { }
        public IfcMappedItem(IfcRepresentationMap mappingSource, IfcCartesianTransformationOperator mappingTarget)
        {
            MappingSource = mappingSource;
            MappingTarget = mappingTarget;
            mappingSource.Database.appendObject(this);
        }
        public IfcRepresentationMap MappingSource { get; set; }
        public IfcCartesianTransformationOperator MappingTarget { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "MappingSource", "MappingTarget" }; }
    }

    public partial class IfcPresentationLayerAssignment : BaseClassIfc
    {
        public string Name { get; set; }
        public List<IfcLayeredItem> AssignedItems { get; set; } = new List<IfcLayeredItem>();
        /// <summary>The colour of the layer's first surface style; empty when it has none.</summary>
        public virtual Color LayerColour { get { return Color.Empty; } }
        /// <summary>
        /// Description and Identifier are always written empty in this stub, unlike GeometryGym,
        /// whose IfcPresentationLayerAssignment keeps both and writes them.
        /// </summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Name", "", "AssignedItems", "" }; }
        protected internal override void Initialize()
        {
            foreach (IfcLayeredItem item in AssignedItems)
                if (!item.LayerAssignments.Contains(this))
                    item.LayerAssignments.Add(this);
        }
    }

    public partial class IfcPresentationLayerWithStyle : IfcPresentationLayerAssignment
    {
        internal IfcPresentationLayerWithStyle() { }
        public IfcPresentationLayerWithStyle(string name, IfcLayeredItem item, IfcPresentationStyle style) : this(name, new List<IfcLayeredItem> { item }, style) { }
        /// <summary>A visible, unfrozen, unblocked layer of the items with the style; the items get the layer in their LayerAssignments.</summary>
        public IfcPresentationLayerWithStyle(string name, List<IfcLayeredItem> items, IfcPresentationStyle style)
        {
            Name = name;
            AssignedItems = items;
            LayerStyles.Add(style);
            Initialize();
            style.Database.appendObject(this);
        }
        public List<IfcPresentationStyle> LayerStyles { get; set; } = new List<IfcPresentationStyle>();
        public override Color LayerColour
        {
            get
            {
                IfcSurfaceStyleShading shading = LayerStyles.OfType<IfcSurfaceStyle>().SelectMany(s => s.Styles).OfType<IfcSurfaceStyleShading>().FirstOrDefault(s => s.SurfaceColour != null);
                return shading == null ? Color.Empty : shading.SurfaceColour.Colour;
            }
        }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Name", "", "AssignedItems", "", ".T.", ".F.", ".F.", "LayerStyles" }; }
    }

    public partial class IfcBoundingBox : IfcRepresentationItem
    {
        public IfcCartesianPoint Corner { get; set; }
        public double XDim { get; set; }
        public double YDim { get; set; }
        public double ZDim { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Corner", "XDim", "YDim", "ZDim" }; }
    }

    public partial class IfcGeometricCurveSet : IfcRepresentationItem
    {
        public List<IfcGeometricSetSelect> Elements { get; set; } = new List<IfcGeometricSetSelect>();
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "Elements" }; }
    }
}
