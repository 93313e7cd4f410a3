using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.UndoRedo;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Serialize;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.Utilities;
using VectorDraw.Professional.ComponentModel;
using vdSerializeActivator = VectorDraw.Serialize.Activator;

namespace vdIFC
{
    #region vdIFCProject
    /// <summary>
    /// <para>An IFC Project defines the project context for all building elements to follow.
    /// All IFC data shall have or refer to at least one IfcProject instance.</para>
    /// <para> IfcProject is a derived class of IfcContext, needed to separate to provide similar structure and use in same spatial hierarchy.
    ///  In the case of IfcContext, IfcProject consists additional information, as ruled by ISO 15926-4 Part 4.13 Relationship between an Engineering Requirement and related Engineering Data, related Contractor Requirement and related Contractor Data implemented as  "Planning" which provides subtype of the "Plan" to separate actual "as built" designed objects from planned objects.</para>
    /// <para>  This is different from IfcProduct, which  normally appear in an IfcContext and could not take place on an IfcProject.</para>
    /// </summary>
    [Guid("06D8A0F0-22F6-40C5-95B7-72892588FC45")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdIFCProject))]
    [ComVisible(true)]
    public sealed class vdIFCProject : vdIFCBaseObject, IIFCDocument, VectorDraw.Serialize.IvdProxySerializer, VectorDraw.Serialize.IVDSerialise, VectorDraw.Professional.ComponentModel.INamedObject, IvdIFCProject, ISetIFCGlobalId
    {
        #region IIFCDocument Members

        public vdIFCPropertiesGroup PropertiesGroup
        {
            get { return mPropertiesGroup; }
        }


        private vdIFCPropertiesGroup mPropertiesGroup = new vdIFCPropertiesGroup();

        private string mGlobalId = "";
        /// <summary>
        /// Gets a unique identification That might be used by external systems, which is also globally unique.
        /// </summary>
        [GlobalizedCategory("IFC")]
        public string IFCGlobalId
        {
            get
            {
                if (mGlobalId == string.Empty)
                {
                    mGlobalId = vdSerializeActivator.EncodeGuid(Guid.NewGuid());
                }
                return mGlobalId;
            }
        }

        /// <summary>
        /// An empty id gets a new GUID. The project is then added to the document's table again
        /// under the new id.
        /// </summary>
        void ISetIFCGlobalId.SetIFCGlobalId(string globalid)
        {
            if (globalid == "")
                globalid = vdSerializeActivator.EncodeGuid(System.Guid.NewGuid());
            mGlobalId = globalid;
            if (IFCDocument != null)
                IFCDocument.AddToGlobalIdTable(this);
        }

        /// <summary>
        /// Writes the values of this object to the given serializer.
        /// </summary>
        /// <param name="serializer">An object that supports serialization.</param>
        public override void Serialize(VectorDraw.Serialize.Serializer serializer)
        {
            // The order of fields is free, but each name must match a branch in DeSerialize.
            base							.Serialize (serializer);
            serializer						.Serialize(Name, "Name");
            serializer						.Serialize(IFCGlobalId, "IFCGlobalId");
            serializer						.Serialize(LongName, "LongName");
            serializer						.Serialize(Description, "Description");
            serializer						.Serialize(Phase, "Phase");
            serializer						.Serialize(ApplicationName, "ApplicationName");
            serializer						.Serialize(OrganizationName, "OrganizationName");
            serializer						.Serialize(PersonName, "PersonName");
            serializer						.Serialize(Units, "Units");
            serializer						.Serialize(TrueNorth, "TrueNorth");
            serializer						.Serialize(PropertiesGroup, "PropertiesGroup");
            serializer						.Serialize(mitems, "mitems");
            // The active site is also written as "Site". On read, it is appended to mitems again.
            serializer						.Serialize(Site, "Site");
        }

        /// <summary>
        /// Reads a saved field value into this object.
        /// Implement this to support serialization.
        /// </summary>
        /// <param name="deserializer">An object that supports deserialization.</param>
        /// <returns>True if the field was recognized.</returns>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value) == true)
                return true;
            // A "Site" field adds to the current collection. It relies on "mitems" being read
            // first, because reading "mitems" replaces the whole collection.
            if (fieldname == "Site")
                mitems.Add((vdIFCSite)value);
            else if (fieldname == "mitems")
                mitems							= (vdIFCSites)value;
            else if (fieldname == "Name")
                mName							= (string)value;
            else if (fieldname == "IFCGlobalId")
                mGlobalId            = (string)value;
            else if (fieldname == "LongName")
                LongName						= (string)value;
            else if (fieldname == "Description")
                Description						= (string)value;
            else if (fieldname == "Phase")
                Phase							= (string)value;
            else if (fieldname == "ApplicationName")
                ApplicationName					= (string)value;
            else if (fieldname == "OrganizationName")
                OrganizationName				= (string)value;
            else if (fieldname == "PersonName")
                PersonName						= (string)value;
            else if (fieldname == "Units")
                mUnits							= (vdIFCUnits)value;
            else if (fieldname == "TrueNorth")
                TrueNorth						= (Vector)value;
            else if (fieldname == "PropertiesGroup")
                mPropertiesGroup                = (vdIFCPropertiesGroup)value;
            else
                return false;
            return true;
        }
        /// <summary>
        /// Implements clone method and returns the ifc project object.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The new project's constructor already adds a default site. That collection is then
            // replaced by the clone of mitems, so the default site is dropped.
            vdIFCProject newObj				= new vdIFCProject();
            newObj							.Name				= Name;
            newObj							.LongName			= LongName;
            newObj							.Description		= Description;
            newObj							.Phase				= Phase;
            newObj							.ApplicationName	= ApplicationName;
            newObj							.OrganizationName	= OrganizationName;
            newObj							.PersonName			= PersonName;
            // Units and TrueNorth are cloned so the copy does not share mutable objects with this
            // project. Both must be non-null here.
            newObj							.mUnits				= (Units		as ICloneable).Clone() as vdIFCUnits;
            newObj							.TrueNorth			= (TrueNorth	as ICloneable).Clone() as Vector;
            newObj							.mPropertiesGroup	= PropertiesGroup.Clone() as vdIFCPropertiesGroup;
            newObj							.mitems				= mitems.Clone() as vdIFCSites;
            // The clone keeps the same global id. If both objects are registered in one document,
            // they share that id.
            newObj							.mGlobalId          = mGlobalId;
            return newObj;
        }
        /// <summary>
        /// Used internally from VectorDraw on Document-Append  and on figure set owner methods.
        /// Override this method to set some properties that depend on the owner.
        /// If you want to override this method on your class you should first call the base class behavior.
        /// </summary>
        /// <param name="ifcdocument"></param>
        internal override bool SetIFCDocument(vdIFCDocument ifcdocument)
        {
            // When the base refuses a different document, the sites and properties group are left
            // unchanged.
            if (!base.SetIFCDocument(ifcdocument))
                return false;
            mitems.SetIFCDocument(ifcdocument);
            PropertiesGroup.SetIFCDocument(ifcdocument);
            return true;
        }

        /// <summary>
        /// Used internally from VectorDraw when the object is deleted.
        /// Implements to release resources before object is "destroied".
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Clearing the owner also detaches the sites and the properties group.
            InternalSetOwner(null);
        }

        #endregion

        #region Constructores

        /// <summary>
        /// Constructs an ifcproject.
        /// </summary>
        public vdIFCProject() : base()
        {
            // Every new project starts with one site, so Site is not null until the collection is
            // replaced.
            mitems.Add(new vdIFCSite());
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Project North direction, which defines the global x-axis direction in the two dimensions of the plane.
        /// It is the supplement angle east from the concept of "north" as a compass direction and is a counter-clockwise measure from the positive Y axis.
        /// Example: A value of 90 degrees indicates the 'global North' is pointing Easterly.
        /// </summary>
        public Vector TrueNorth
        {
            get { return mTrueNorth; }
            set { AddHistory("TrueNorth", value); mTrueNorth = value; }
        }
        /// <summary>
        /// Gets or sets the application who macke the IFC file.
        /// </summary>
        public string ApplicationName
        {
            get { return mApplicationName; }
            set { AddHistory("ApplicationName", value); mApplicationName = value; }
        }
        /// <summary>
        /// Gets or sets the organization that this file belong.
        /// </summary>
        public string OrganizationName
        {
            get { return mOrganization; }
            set { AddHistory("OrganizationName", value); mOrganization = value; }
        }
        /// <summary>
        /// Gets or sets the person that this file belong.
        /// </summary>
        public string PersonName
        {
            get { return mPerson; }
            set { AddHistory("PersonName", value); mPerson = value; }
        }
        public vdIFCUnits Units
        {
            get { return mUnits; }
        }
        /// <summary>
        /// Gets or sets an optional text to describe this project
        /// </summary>
        public string Description
        {
            get { return mDescription; }
            set { AddHistory("Description", value); mDescription = value; }
        }
        /// <summary>
        /// Gets or sets a supplemented name to the project
        /// </summary>
        public string LongName
        {
            get { return mLongName; }
            set { AddHistory("LongName", value); mLongName = value; }
        }
        /// <summary>
        /// Gets or sets an optional attribute with the current stage of the project. 
        /// </summary>
        public string Phase
        {
            get { return mPhase; }
            set { AddHistory("Phase", value); mPhase = value; }
        }
        /// <summary>
        /// Gets the active <see cref="vdIFCSite"/>
        /// </summary>
        [Browsable(false)]
        public vdIFCSite Site
        {
            get { return mitems.Active; }
        }
        /// <summary>
        /// Gets the <see cref="vdIFCSite"/>items of this project.
        /// </summary>
        public vdIFCSites Sites
        {
            get { return mitems; }
        }

        /// <summary>
        /// Gets or sets a name that the project has. 
        /// </summary>
        [Browsable(false)]
        public string Name
        {
            get { return mName; }
            set { AddHistory("Name", value); mName = value; }
        }

        #endregion

        #region Members

        /// <summary>
        /// The default north is the positive Y axis, meaning a rotation of 0 degrees.
        /// </summary>
        private Vector mTrueNorth = new Vector(0, 1, 0);
        private string mName = "Undefined";
        private string mDescription = "";
        private string mApplicationName = "";
        private string mOrganization = "";
        private string mPerson = "";
        private vdIFCUnits mUnits = new vdIFCUnits();
        private string mLongName = "";
        private string mPhase = "";
        private vdIFCSites mitems = new vdIFCSites();
        #endregion

        #region vdDraw related
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
        }

        /// <summary>
        /// Used internally from VectorDraw
        /// </summary>
        /// <param name="owner"></param>
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // Children are owned by the project while it has an owner, and they are detached
            // together with it.
            vdBaseObject obj = (owner == null) ? null : this;
            Sites.InternalSetOwner(obj);
            PropertiesGroup.InternalSetOwner(obj);
        }

        /// <summary>
        ///  Used internally from VectorDraw on Document- Append  and on figure set owner methods.
        /// </summary>
        /// <param name="document"></param>
        protected override void OnDocumentSelected(vdDocument document)
        {
            base.OnDocumentSelected(document);
            Sites.SetUnRegisterDocument(document);
            // Sites and the properties group are registered only when the document allows
            // registration.
            if (IsDocumentRegister == true)
                Sites.Register();
            PropertiesGroup.SetUnRegisterDocument(document);
            if (IsDocumentRegister == true)
                PropertiesGroup.Register();
        }
        #endregion

        #region vdDraw Functions
        /// <summary>
        /// This method is used from VectorDraw to recalculate cached values.
        /// </summary>
        public void Update()
        {
            foreach (vdIFCSite site in Sites)
                site.Update();
        }
        /// <summary>
        /// Gets the  boundingbox of the ifcproject
        /// </summary>
        /// <returns></returns>
        public Box GetBoundingBox()
        {
            // This is the union of the boxes of all sites. With no sites it stays an empty box.
            Box rbox = new Box();
            foreach (vdIFCSite site in Sites)
                rbox.AddBox(site.GetBoundingBox());
            return rbox;
        }
        /// <summary>
        /// <para>Call this method to get all entities in a collection, breaking any inserts.
        /// It is useful if you want to brake inserts in all entities or for any other reason to move all document entities in a collection.</para>
        /// </summary>
        /// <param name="ents">The out put vdEntites object to add entities to.</param>
        public void GetAllEntities(vdEntities ents, bool checkVisibility)
        {
            // The Visible getter always returns true here, so the check has no effect. Filtering
            // is done per site.
            if(checkVisibility)
                if (Visible == false)
                    return;
            foreach(vdIFCSite site in Sites)
                site.GetAllEntities(ents, checkVisibility);
        }
        public vdEntities GetAllEntities(bool checkVisibility)
        {
            vdEntities ents = new vdEntities();
            GetAllEntities(ents, checkVisibility);
            return ents;
        }

        #endregion
        [Browsable(false)]
        public bool Visible
        {
            get
            {
                // A project is always reported as visible, and setting the value is ignored.
                return true;
            }
            set
            {
            }
        }

        public double Elevation
        {
            get
            {
                // Elevation is the lowest z of all sites' extents. It is computed on every read.
                return GetBoundingBox().Min.z;
            }
        }
        /// <summary>
        /// returns the project name
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }
    }
    #endregion
}
