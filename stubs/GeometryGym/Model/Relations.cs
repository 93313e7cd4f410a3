// Replacement of the IFC toolkit: relations (aggregation, containment, voids, fills, property definitions, declarations); each fills the inverse lists of what it relates. Own code written from the callers in vdIFC; see README.
using System.Collections.Generic;

namespace GeometryGym.Ifc
{
    public partial class IfcRelAggregates : IfcRoot
    {
        internal IfcRelAggregates() { }
        internal IfcRelAggregates(IfcObjectDefinition relating, IfcObjectDefinition related) : this(relating.Database, null, null, relating, related) { }
        public IfcRelAggregates(DatabaseIfc db, string name, string description, IfcObjectDefinition relating, IfcObjectDefinition related) : base(db)
        {
            Name = name;
            Description = description;
            RelatingObject = relating;
            RelatedObjects.Add(related);
            Initialize();
        }
        public IfcObjectDefinition RelatingObject { get; set; }
        public List<IfcObjectDefinition> RelatedObjects { get; private set; } = new List<IfcObjectDefinition>();
        /// <summary>
        /// Only the relating object's inverse list gets this relation, and only when Initialize
        /// runs. In this stub the related objects get no link back to it, and later changes to
        /// RelatingObject or RelatedObjects update nothing. GeometryGym keeps both sides in step as
        /// the relation is edited.
        /// </summary>
        protected internal override void Initialize()
        {
            if (RelatingObject != null)
                RelatingObject.mIsDecomposedBy.Add(this);
        }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(base.StepAttributes(release), "RelatingObject", "RelatedObjects"); }
    }

    public partial class IfcRelContainedInSpatialStructure : IfcRoot
    {
        internal IfcRelContainedInSpatialStructure() { }
        internal IfcRelContainedInSpatialStructure(IfcSpatialStructureElement structure, IfcProduct element) : base(structure.Database)
        {
            RelatingStructure = structure;
            RelatedElements.Add(element);
            Initialize();
        }
        public List<IfcProduct> RelatedElements { get; private set; } = new List<IfcProduct>();
        public IfcSpatialStructureElement RelatingStructure { get; set; }
        /// <summary>
        /// As with the aggregation, the contained elements get no link back to this relation in
        /// this stub. GeometryGym records the containing relation on each element.
        /// </summary>
        protected internal override void Initialize()
        {
            if (RelatingStructure != null)
                RelatingStructure.mContainsElements.Add(this);
        }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(base.StepAttributes(release), "RelatedElements", "RelatingStructure"); }
    }

    public partial class IfcRelVoidsElement : IfcRoot
    {
        internal IfcRelVoidsElement() { }
        internal IfcRelVoidsElement(IfcElement host, IfcOpeningElement opening) : base(host.Database)
        {
            RelatingBuildingElement = host;
            RelatedOpeningElement = opening;
            Initialize();
        }
        public IfcElement RelatingBuildingElement { get; set; }
        public IfcOpeningElement RelatedOpeningElement { get; set; }
        protected internal override void Initialize()
        {
            if (RelatingBuildingElement != null)
                RelatingBuildingElement.mHasOpenings.Add(this);
        }
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            return Extend(base.StepAttributes(release), "RelatingBuildingElement", "RelatedOpeningElement");
        }
    }

    /// <summary>An element filling an opening. Created, it links the element only; the caller adds it to the opening's fillings.</summary>
    public partial class IfcRelFillsElement : IfcRoot
    {
        internal IfcRelFillsElement() { }
        public IfcRelFillsElement(IfcOpeningElement opening, IfcElement element) : base(opening.Database)
        {
            RelatingOpeningElement = opening;
            RelatedBuildingElement = element;
        }
        public IfcOpeningElement RelatingOpeningElement { get; set; }
        public IfcElement RelatedBuildingElement { get; set; }
        protected internal override void Initialize()
        {
            if (RelatingOpeningElement != null)
                RelatingOpeningElement.mHasFillings.Add(this);
        }
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            return Extend(base.StepAttributes(release), "RelatingOpeningElement", "RelatedBuildingElement");
        }
    }

    public partial class IfcRelDefinesByProperties : IfcRoot
    {
        internal IfcRelDefinesByProperties() { }
        public IfcRelDefinesByProperties(IfcObjectDefinition related, IfcPropertySetDefinition definition) : base(related.Database)
        {
            RelatedObjects.Add(related);
            RelatingPropertyDefinition = definition;
            Initialize();
        }
        public List<IfcObjectDefinition> RelatedObjects { get; private set; } = new List<IfcObjectDefinition>();
        public IfcPropertySetDefinition RelatingPropertyDefinition { get; set; }
        protected internal override void Initialize()
        {
            foreach (IfcObjectDefinition o in RelatedObjects)
                o.mIsDefinedBy.Add(this);
        }
        protected internal override string[] StepAttributes(ReleaseVersion release)
        {
            return Extend(base.StepAttributes(release), "RelatedObjects", "RelatingPropertyDefinition");
        }
    }

    /// <summary>IFC4: the definitions (types...) declared in a context.</summary>
    public partial class IfcRelDeclares : IfcRoot
    {
        internal IfcRelDeclares() { }
        public IfcContext RelatingContext { get; set; }
        public List<IfcRoot> RelatedDefinitions { get; private set; } = new List<IfcRoot>();
        protected internal override void Initialize()
        {
            if (RelatingContext != null)
                RelatingContext.mDeclares.Add(this);
        }
        protected internal override string[] StepAttributes(ReleaseVersion release) { return Extend(base.StepAttributes(release), "RelatingContext", "RelatedDefinitions"); }
    }
}
