// Replacement of the IFC toolkit: rooted objects (root, object definition, object, context, project, types, product). Own code written from the callers in vdIFC; see README.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GeometryGym.Ifc
{
    public abstract partial class IfcRoot : BaseClassIfc
    {
        protected IfcRoot() { }
        protected IfcRoot(DatabaseIfc db) : base(db) { }
        /// <summary>The 22-character global id (a new one is given on registration when none is set).</summary>
        public string GlobalId { get; set; }
        public IfcOwnerHistory OwnerHistory { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return new[] { "GlobalId", "OwnerHistory", "Name", "Description" }; }
    }

    public abstract partial class IfcObjectDefinition : IfcRoot
    {
        internal readonly List<IfcRelAggregates> mIsDecomposedBy = new List<IfcRelAggregates>();
        internal readonly List<IfcRelDefinesByProperties> mIsDefinedBy = new List<IfcRelDefinesByProperties>();
        protected IfcObjectDefinition() { }
        protected IfcObjectDefinition(DatabaseIfc db) : base(db) { }
        /// <summary>The aggregations whose whole this is.</summary>
        public ReadOnlyCollection<IfcRelAggregates> IsDecomposedBy { get { return mIsDecomposedBy.AsReadOnly(); } }

        /// <summary>Makes the object a part of this one, in this one's first aggregation (created when there is none).</summary>
        internal void AddAggregated(IfcObjectDefinition part)
        {
            if (mIsDecomposedBy.Count == 0)
                new IfcRelAggregates(this, part);
            else
                mIsDecomposedBy[0].RelatedObjects.Add(part);
        }

        /// <summary>The objects directly under this one: its parts, and for a spatial element what it contains.</summary>
        internal virtual IEnumerable<IfcObjectDefinition> Children()
        {
            foreach (IfcRelAggregates rel in mIsDecomposedBy)
            {
                foreach (IfcObjectDefinition part in rel.RelatedObjects)
                    yield return part;
            }
        }

        /// <summary>Every object of type T under this one through aggregation and spatial containment, at any depth, each once, a whole before its parts.</summary>
        public List<T> Extract<T>() where T : IfcObjectDefinition
        {
            List<T> result = new List<T>();
            Collect(result, new HashSet<IfcObjectDefinition> { this });
            return result;
        }
        void Collect<T>(List<T> result, HashSet<IfcObjectDefinition> seen) where T : IfcObjectDefinition
        {
            foreach (IfcObjectDefinition child in Children())
            {
                if (child == null || !seen.Add(child))
                    continue;
                if (child is T)
                    result.Add((T)child);
                child.Collect(result, seen);
            }
        }
    }

    public abstract partial class IfcObject : IfcObjectDefinition
    {
        string mObjectType;
        protected IfcObject() { }
        protected IfcObject(DatabaseIfc db) : base(db) { }
        /// <summary>"" when not set.</summary>
        public string ObjectType
        {
            get { return mObjectType ?? ""; }
            set { mObjectType = string.IsNullOrEmpty(value) ? null : value; }
        }
        /// <summary>The property sets and quantities related to this object.</summary>
        public ReadOnlyCollection<IfcRelDefinesByProperties> IsDefinedBy { get { return mIsDefinedBy.AsReadOnly(); } }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(base.StepAttributes(release), "mObjectType"); }
    }

    /// <summary>The context of a project (IfcProject in both releases; IFC2X3 derives it from IfcObject with the same attributes).</summary>
    public abstract partial class IfcContext : IfcObjectDefinition
    {
        internal readonly List<IfcRelDeclares> mDeclares = new List<IfcRelDeclares>();
        protected IfcContext() { }
        protected IfcContext(DatabaseIfc db) : base(db) { }
        public string LongName { get; set; }
        public string Phase { get; set; }
        public List<IfcRepresentationContext> RepresentationContexts { get; private set; } = new List<IfcRepresentationContext>();
        public IfcUnitAssignment UnitsInContext { get; set; }
        public ReadOnlyCollection<IfcRelDefinesByProperties> IsDefinedBy { get { return mIsDefinedBy.AsReadOnly(); } }
        /// <summary>The declarations of the types (and other definitions) used in this context.</summary>
        public ReadOnlyCollection<IfcRelDeclares> Declares { get { return mDeclares.AsReadOnly(); } }
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            return Extend(base.StepAttributes(release), "", "LongName", "Phase", "RepresentationContexts", "UnitsInContext");
        }
    }

    public partial class IfcProject : IfcContext
    {
        internal IfcProject() { }
        /// <summary>A project named so; the database's project when it has none yet.</summary>
        public IfcProject(DatabaseIfc db, string name) : base(db) { Name = name; }
    }

    /// <summary>A type of product, whose representation maps its occurrences share (also what a type object of no own class is read as).</summary>
    public partial class IfcTypeProduct : IfcObjectDefinition
    {
        internal IfcTypeProduct() { }
        public List<IfcRepresentationMap> RepresentationMaps { get; private set; } = new List<IfcRepresentationMap>();
        /// <summary>The type object's applicable occurrence and property sets (not kept), then the maps and the tag (not kept).</summary>
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(base.StepAttributes(release), "", "", "RepresentationMaps", ""); }
    }

    public abstract partial class IfcProduct : IfcObject
    {
        protected IfcProduct() { }
        protected IfcProduct(DatabaseIfc db) : base(db) { }
        public IfcObjectPlacement Placement { get; set; }
        public IfcProductRepresentation Representation { get; set; }

        /// <summary>
        /// Puts the product under this one: a spatial element contains an element (in its first containment relation),
        /// anything else is aggregated.
        /// </summary>
        public void AddElement(IfcProduct product)
        {
            IfcSpatialStructureElement spatial = this as IfcSpatialStructureElement;
            if (spatial == null || product is IfcSpatialStructureElement)
                AddAggregated(product);
            else if (spatial.mContainsElements.Count == 0)
                new IfcRelContainedInSpatialStructure(spatial, product);
            else
                spatial.mContainsElements[0].RelatedElements.Add(product);
        }
        /// <summary>Lists this product as a shape of its representation.</summary>
        protected internal override void Initialize()
        {
            IfcProductDefinitionShape shape = Representation as IfcProductDefinitionShape;
            if (shape != null)
                shape.ShapeOfProduct.Add(this);
        }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(base.StepAttributes(release), "Placement", "Representation"); }
    }
}
