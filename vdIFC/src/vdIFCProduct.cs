using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using VectorDraw.Serialize;
using VectorDraw.Render;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.ComponentModel;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.Utilities;
using vdSerializeActivator = VectorDraw.Serialize.Activator;

namespace vdIFC
{
    #region vdIFCProduct
    /// <summary>
    /// This class describe an IFC product.
    /// Everything in IFC Building is an instance of IfcRoot, which is a complex entity defining the root entity in any IFC implementation.
    /// It acts as the placeholder for the establishment of unique identifications, ownership history, allows the distribution of information on property or object addition, change and termination.
    /// There are twp types of elements <see cref="vdIFCBuilding"/> and <see cref="vdIFCBuildingProduct"/>.
    /// Examples are building elements (like IFC Wall, IFC Pile), groups or assemblies or apparatus and equipment. 
    /// </summary>
    [Guid("86CC1340-AF0A-4613-B649-308D97252E4E")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdIFCProduct))]
    [ComVisible(true)]
    public sealed class vdIFCProduct : vdProductGroup, IIFCDocument, VectorDraw.Professional.vdCollections.IExplodedCollection, IvdIFCProduct, ISetIFCGlobalId, VectorDraw.Professional.vdCollections.ISupportResolveReferenceObjects
    {

        /// <summary>
        /// ifc object types.
        /// </summary>
        [ComVisible(true)]
        public enum IfcElementTypeName
        {
            Default = 0,
            IfcBuildingElementProxy = 1,
            IfcBeam = 2,
            IfcColumn = 3,
            IfcCovering = 4,
            IfcCurtainWall = 5,
            IfcDoor = 6,
            IfcFooting = 7,
            IfcMember = 8,
            IfcPile = 9,
            IfcPlate = 10,
            IfcRailing = 11,
            IfcRamp = 12,
            IfcRampFlight = 13,
            IfcRoof = 14,
            IfcSlab = 15,
            IfcStair = 16,
            IfcStairFlight = 17,
            IfcWall = 18,
            IfcWindow = 19,
            IfcVirtualElement = 20,
            IfcCivilElement = 21,
            IfcDistributionElement = 22,
            IfcElementAssembly = 23,
            IfcSystemFurnitureElement = 24,
            IfcGeographicElement = 25,
            IfcTransportElement = 26,
            IfcSpace = 27,
        }

        #region IIFCDocument Members

        private vdIFCPropertiesGroup mPropertiesGroup = new vdIFCPropertiesGroup();
        private vdIFCDocument mIfcDocument;

        private StringArray m_connectionelements;
        private vdIFCProducts tmp_connectionelements;
        internal void setConnections(string[] connectionelements)
        {
            m_connectionelements = new StringArray(connectionelements);
        }

        /// <summary>
        /// The connection list is resolved lazily, once, on first read of Connections or
        /// ConnectionsOwner. Once tmp_connectionelements is set it is never rebuilt, so ids added
        /// later through setConnections or deserialization are not picked up by this object.
        /// </summary>
        private void ResolveConnections()
        {
            if (tmp_connectionelements != null)
                return;
            if (m_connectionelements == null)
                return;
            if (m_connectionelements.Count == 0)
                return;
            // Global ids can only be turned into objects through the ifc document's id table. If
            // the owner is not yet set, nothing is cached, so a later call can still resolve.
            if (IFCDocument == null)
                return;

            tmp_connectionelements = new vdIFCProducts();
            foreach(string globalid in m_connectionelements)
            {
                // An id with no matching object, or one that is not a vdIFCProduct, is skipped
                // without error, so Connections may hold fewer items than the stored id list.
                vdIFCProduct ifcobj = IFCDocument.GetObjectFromGlobalId(globalid) as vdIFCProduct;
                if (ifcobj != null)
                {
                    tmp_connectionelements.PureAdd(ifcobj);
                    // Resolving also sets the back link on each filling element, so an element's
                    // ConnectionsOwner is only known after its owner's connections have been
                    // resolved.
                    ifcobj.m_ConnectedOwner = this;
                }
            }
        }

        vdIFCProduct m_ConnectedOwner = null;

        [GlobalizedCategory("IFC")]
        [TypeConverter(typeof(CollectionTypeConverter))]
        public vdIFCProduct ConnectionsOwner
        {
            get
            {
                ResolveConnections();
                return m_ConnectedOwner;
            }
        }
        /// <summary>
        /// get all connection elements
        /// </summary>
        [GlobalizedCategory("IFC")]
        [TypeConverter(typeof(CollectionTypeConverter))]
        public vdIFCProducts Connections
        {
            get
            {
                ResolveConnections();
                return tmp_connectionelements;
            }
        }
        #region ISupportResolveReferenceObjects

        /// <summary>
        /// This copies the source figure's connections as ids of the reference copies made by
        /// referenceObjects, so a duplicated element links to the duplicated fillings and not to
        /// the originals. An empty result is stored as null, which matches what ResolveConnections
        /// expects.
        /// </summary>
        void VectorDraw.Professional.vdCollections.ISupportResolveReferenceObjects.ResolveReferences(VectorDraw.Professional.vdPrimaries.vdFigure sourcefigure, ResolveReferenceObjects referenceObjects)
        {
            vdIFCProduct mSourceFigure = sourcefigure as vdIFCProduct;
            // This assumes sourcefigure is a vdIFCProduct, because the cast result is used without
            // a null check.
            if (mSourceFigure.Connections != null)
            {
                m_connectionelements = new StringArray();
                foreach (vdIFCProduct s in mSourceFigure.Connections)
                {
                    var reference = referenceObjects.AddReference(s) as vdIFCProduct;
                    if(reference!=null)
                        m_connectionelements.AddItem(reference.IFCGlobalId);
                }
                if(m_connectionelements.Count==0)
                    m_connectionelements = null;
            }
        }
        void VectorDraw.Professional.vdCollections.ISupportResolveReferenceObjects.OnAddToSameSelection(vdSelection selset)
        {

        }
        #endregion

        [GlobalizedCategory("IFC")]
        [ScriptSerialize(CanUseHandleRef = false)]
        public vdIFCPropertiesGroup PropertiesGroup
        {
            get { return mPropertiesGroup; }
        }
        private void FillIFCXproperties(GeometryGym.Ifc.IfcProduct elem)
        {
            PropertiesGroup.FillIFCXproperties(elem);
        }

        GeometryGym.Ifc.IfcElement m_ifcSavedObject = null;
        

        /// <summary>
        /// This creates the GeometryGym entity whose class name matches IFCType, ignoring case.
        /// Example: "IfcWall" gives GeometryGym.Ifc.IfcWall. It returns null when the type is
        /// unknown, is not an IfcProduct, has no parameterless constructor, or its constructor does
        /// not yield an IfcProduct.
        /// </summary>
        internal GeometryGym.Ifc.IfcProduct AsIFCElement(GeometryGym.Ifc.DatabaseIfc db, GeometryGym.Ifc.IfcProduct ifcowner, GeometryGym.Ifc.IfcObjectPlacement placement, GeometryGym.Ifc.IfcProductRepresentation rep)
        {
            GeometryGym.Ifc.IfcProduct ifcelement = null;
            Type ifcelementtype = Type.GetType("GeometryGym.Ifc." + IFCType, false, true);
            if (ifcelementtype == null || ifcelementtype.IsSubclassOf(typeof(GeometryGym.Ifc.IfcProduct))==false)
                return null;

            System.Reflection.ConstructorInfo ctor = ifcelementtype.GetConstructor(
                  System.Reflection.BindingFlags.Instance |
                  System.Reflection.BindingFlags.Public |
                  System.Reflection.BindingFlags.NonPublic,
                  null, new Type[] { }, null);

            if (ctor == null)
                return null;

            ifcelement = ctor.Invoke(null) as GeometryGym.Ifc.IfcProduct;
            if (ifcelement == null)
                return null;

            db.appendObject(ifcelement);
            ifcowner.AddElement(ifcelement);
            ifcelement.Representation = rep;
            ifcelement.Placement = placement;
            ifcelement.Name = this.Name;
            ifcelement.GlobalId = this.IFCGlobalId;
            ifcelement.Description = this.Description;
            FillIFCXproperties(ifcelement);
            // The saved element is kept so that elements exported later can build opening and
            // filling relations to it. It is null when the created product is not an IfcElement.
            m_ifcSavedObject = ifcelement as GeometryGym.Ifc.IfcElement;
            // A filling relation is only written when both sides have already been exported.
            // Whichever of the host or the filling is exported second creates the
            // IfcOpeningElement, so the relation does not depend on export order.
            if (Connections != null)
            {//the explicit building elements of this is connected with the explicit building elements of the "tmp_connectionelements" object.
                foreach (vdIFCProduct ifcobj in Connections)
                {
                    // Fillings that are not yet exported to this database (an element kept
                    // from an earlier save belongs to another one) are skipped here. They create
                    // the relation themselves through m_ConnectedOwner when they are exported.
                    if (ifcobj.m_ifcSavedObject != null && ifcobj.m_ifcSavedObject.Database == db)
                    {
                        GeometryGym.Ifc.IfcOpeningElement opening = new 
                            GeometryGym.Ifc.IfcOpeningElement(m_ifcSavedObject, null, null);

                       GeometryGym.Ifc.IfcRelFillsElement ifcRelFillElemnt = 
                           new GeometryGym.Ifc.IfcRelFillsElement(opening, ifcobj.m_ifcSavedObject);
                       opening.mHasFillings.Add(ifcRelFillElemnt);
                    }               
                }               
            }
            else if (m_ConnectedOwner != null && m_ConnectedOwner.m_ifcSavedObject!=null && m_ifcSavedObject!=null)
            {
                //the explicit building elements of the "m_ConnectedOwner" is connected with the explicit building elements of this object.
                GeometryGym.Ifc.IfcOpeningElement opening = new
                            GeometryGym.Ifc.IfcOpeningElement(m_ConnectedOwner.m_ifcSavedObject, null, null);

                GeometryGym.Ifc.IfcRelFillsElement ifcRelFillElemnt =
                    new GeometryGym.Ifc.IfcRelFillsElement(opening, m_ifcSavedObject);
                opening.mHasFillings.Add(ifcRelFillElemnt);
            }

            return ifcelement;
        }
        /// <summary>
        /// Writes the values of this object to the given serializer.
        /// </summary>
        /// <param name="serializer">An object that supports serialization.</param>
        public override void Serialize(Serializer serializer)
        {
            // The field names written here must match the names read in DeSerialize. Connections
            // are written as the stored id list, not as the resolved objects.
            base.Serialize(serializer);
            serializer.Serialize(Name, "Name");
            serializer.Serialize(IFCGlobalId, "IFCGlobalId");
            serializer.Serialize(Description, "Description");
            serializer.Serialize(IFCType, "IFCType");
            serializer.Serialize(PropertiesGroup, "PropertiesGroup");
            serializer.Serialize(m_connectionelements, "Connections");
        }
        /// <summary>
        /// Reads a saved field value into this object.
        /// Implement this to support serialization.
        /// </summary>
        /// <param name="deserializer">An object that supports deserialization.</param>
        /// <returns>True if the field was recognized.</returns>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // Fields are assigned directly rather than through the property setters, so loading
            // does not add undo history.
            if (base.DeSerialize(deserializer, fieldname, value) == true)
                return true;
            if (fieldname == "Name")
                mName = (string)value;
            else if (fieldname == "IFCGlobalId")
                mGlobalId = (string)value;
            else if (fieldname == "Description")
                mDescription = (string)value;
            else if (fieldname == "IFCType")
                mIFCType = (string)value;
            else if (fieldname == "PropertiesGroup")
                mPropertiesGroup = (vdIFCPropertiesGroup)value;
            else if (fieldname == "Connections")
                m_connectionelements = (StringArray)value;
            else
                return false;
            return true;
        }

        /// <summary>
        /// Implements to copy internal values from the given source to this object, occures when an open document has already
        /// these primaries and parses same primaries from another document.
        /// </summary>
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            // MatchProperties does not copy connections. The properties group is cloned, so the
            // two objects do not share one group.
            if (this == _from)
                return;
            base.MatchProperties(_from, thisdocument);
            vdIFCProduct obj = _from as vdIFCProduct;
            if (obj == null)
                return;
            Name = obj.Name;
            Description = obj.Description;
            mIFCType = obj.mIFCType;
            mPropertiesGroup = obj.PropertiesGroup.Clone() as vdIFCPropertiesGroup;
            mGlobalId = obj.mGlobalId;
        }

        /// <summary>
        /// Get an object provides a link to ifc document.
        /// </summary>
        [Browsable(false)]
        public vdIFCDocument IFCDocument
        {
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2119:SealMethodsThatSatisfyPrivateInterfaces")]
            get { return mIfcDocument; }
        }
        /// <summary>
        /// <para>Used internally from VectorDraw on Document-Append  and on figure set owner methods.</para>
        /// <para>Override this method to set some properties that depend on the owner.
        /// If you want to override this method on your class you should first call the base class behavior.</para> 
        /// </summary>
        /// <param name="ifcdocument"></param>
        internal bool SetIFCDocument(vdIFCDocument ifcdocument)
        {
            // An object already bound to one ifc document refuses binding to a different one and
            // returns false. Passing null always succeeds and first removes the object from the
            // old document's global id table.
            if (mIfcDocument != null && ifcdocument != null)
            {
                if (mIfcDocument != ifcdocument)
                    return false;
            }

            if (ifcdocument == null && mIfcDocument != null)
                mIfcDocument.RemoveGlobalIdTable(this);

            // The properties group follows the same document. Registering in the id table happens
            // after the field is set.
            PropertiesGroup.SetIFCDocument(ifcdocument);
            mIfcDocument = ifcdocument;
            if (mIfcDocument != null)
                mIfcDocument.AddToGlobalIdTable(this);
            return true;
        }
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            if (Owner != null)
            {
                if (Owner is IIFCDocument)
                {
                    SetIFCDocument((Owner as IIFCDocument).IFCDocument);
                }
                // The figure is attached to the owner's drawing document without registering, so
                // handles are assigned later in OnDocumentSelected.
                if (Document != null)
                    base.SetUnRegisterDocument(Document);
                PropertiesGroup.InternalSetOwner(this);
            }
            else
            {
                SetIFCDocument(null);
                PropertiesGroup.InternalSetOwner(null);
            }
        }
        /// <summary>
        /// Used internally from VectorDraw when the object is deleted.
        /// Implements to release resources before object is "destroied".
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Releasing the document binding after the base dispose takes this object's global id
            // out of the document's table.
            SetIFCDocument(null);
        }

        /// <summary>
        /// Used internally from VectorDraw
        /// </summary>
        /// <param name="owner"></param>
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            if (Owner is IIFCDocument)
            {
                SetIFCDocument((Owner as IIFCDocument).IFCDocument);
            }
        }

        /// <summary>
        ///  Used internally from VectorDraw on Document- Append  and on figure set owner methods.
        /// </summary>
        /// <param name="document"></param>
        protected override void OnDocumentSelected(vdDocument document)
        {
            base.OnDocumentSelected(document);
            UtilsForOpen.EnsureFigureDocumentDefaults(this);
            // The figure and its properties group are registered only when the document allows
            // registration.
            if (IsDocumentRegister == true)
                base.Register();
            PropertiesGroup.SetUnRegisterDocument(document);
            if (IsDocumentRegister == true)
                PropertiesGroup.Register();
        }
        public override string ToString()
        {
            return string.Format("vdIFCProduct({0}) - {1} - {2}",IFCType, Name, Handle.ToString());
        }

        #endregion

        #region Constructores

        private string mDescription = "";
        private string mIFCType = "";
        private string mGlobalId = "";
        private string mName = "Anonymous";

        /// <summary>
        /// Constructs a vdIFCProduct object.
        /// </summary>
        public vdIFCProduct()
            : base()
        {
        }
        /// <summary>
        /// constructs an ifc product based on the IFC Specifications
        /// </summary>
        /// <param name="doc">the <see cref="vdIFCDocument"/>object.</param>
        public vdIFCProduct(vdDocument doc, string name, string description, IfcElementTypeName ifctype, vdFigure representation)
            : this(doc, name, description, ifctype, new vdEntities(new vdFigure[1] { representation }))
        {

        }
        /// <summary>
        /// constructs an ifc product based on the IFC Specifications
        /// </summary>
        /// <param name="doc">the <see cref="vdIFCDocument"/>object.</param>
        public vdIFCProduct(vdDocument doc, string name, string description, IfcElementTypeName ifctype, vdEntities representation)
            : this(doc, name, description, "", ifctype.ToString())
        {
            // A null representation gives a product with no entities.
            if (representation != null)
            {
                foreach (vdFigure fig in representation)
                    Entities.AddItem(fig);
            }

        }

        /// <summary>
        /// Null arguments become defaults: the name becomes "Anonymous", and the description and
        /// global id become empty. An empty global id is replaced by a new encoded GUID the first
        /// time IFCGlobalId is read.
        /// </summary>
        internal vdIFCProduct(vdDocument doc, string name, string description, string globalid, string ifctype)
            : base()
        {
            SetUnRegisterDocument(doc);
            setDocumentDefaults();

            if (name == null)
                name = "Anonymous";
            if (description == null)
                description = "";
            if (globalid == null)
                globalid = "";

            mName = name;
            mDescription = description;
            // Surrounding whitespace is removed from the global id, so lookups by id are not
            // spoiled by padding.
            globalid = globalid.Trim();
            mGlobalId = globalid;

            this.mIFCType = ifctype;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the element description.
        /// </summary>
        [GlobalizedCategory("IFC")]
        [ScriptSerialize("")]
        public string Description
        {
            get { return mDescription; }
            set { AddHistory("Description", value); mDescription = value; }
        }
        /// <summary>
        /// Gets or sets the element type.
        /// </summary>
        [GlobalizedCategory("IFC")]
        [ScriptSerialize]
        public string IFCType
        {
            get { return mIFCType; }
            // A change of type is not recorded in undo history. The value must match a GeometryGym
            // class name for export to succeed.
            set { mIFCType = value; }
        }
        /// <summary>
        /// Gets a unique identification That might be used by external systems, which is also globally unique.
        /// </summary>
        [GlobalizedCategory("IFC")]
        [ScriptSerialize]
        public string IFCGlobalId
        {
            get
            {
                // A global id is created lazily. Reading this property can therefore change the
                // object's state, and the id is kept from then on, including across saves.
                if (mGlobalId == string.Empty)
                {
                    mGlobalId = vdSerializeActivator.EncodeGuid(Guid.NewGuid());
                }
                return mGlobalId;
            }
        }

        /// <summary>
        /// An empty id gets a new GUID. The object is then added to the document's table again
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
        /// Gets or sets a name that the element has. The name to be assigned to the <see cref="vdIFCProduct"/>.
        /// </summary>
        [GlobalizedCategory("IFC")]
        [ScriptSerialize]
        public string Name
        {
            get { return mName; }
            set { AddHistory("Name", value); mName = value; }
        }

        #endregion

        #region IExplodedCollection Members

        /// <summary>
        /// Gets the ifc document if owner is the ifc document else 
        /// the owner should implement <see cref="VectorDraw.Professional.vdCollections.IvdObjectCollection"/>interface.
        /// </summary>
        VectorDraw.Professional.vdCollections.IvdObjectCollection IExplodedCollection.ExplodedCollection
        {
            get
            {
                // When the product belongs to an ifc document, exploding it puts its parts in the
                // collection that owns the document, not in the immediate owner.
                if (this.IFCDocument != null) return this.IFCDocument.Owner as IvdObjectCollection;
                return this.Owner as IvdObjectCollection;
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets wether the element is visible or not.
        /// </summary>
        public bool Visible
        {
            get
            {
                return this.visibility == vdFigure.VisibilityEnum.Visible;
            }
            set
            {
                this.visibility = (value == true) ? vdFigure.VisibilityEnum.Visible : vdFigure.VisibilityEnum.Invisible;
            }
        }

        #region vdDraw  functions

        /// <summary>
        /// Used internally from VectorDraw 
        /// Call this method to invalidate area that changed but not updated yet.
        /// This will cause refresh for updated area only.
        /// </summary>
        public override void Invalidate()
        {
            // When there is no ifc document, the base invalidation is used. Otherwise only the
            // bounding box is redrawn, at the active render's pixel size. Nothing happens when
            // there is no active render or the product is hidden.
            if (IFCDocument == null)
            {
                base.Invalidate();
                return;
            }
            if (Document == null)
                return;
            if (Document.ActiveActionRender == null)
                return;
            if (IsVisible() == false)
                return;

            VectorDraw.Geometry.Box bb = new VectorDraw.Geometry.Box(this.BoundingBox);

            double precipxl = Document.ActiveActionRender.PixelSize;
            Document.Invalidate(bb, precipxl);            
        }
        /// <summary>
        /// This method is used from VectorDraw to recalculate cache values and bounding box.
        /// Many times in runtime situation it is needed to regenerate objects in runtime.
        /// Also this method could be used in development time when some properties changed but you need 
        /// object to regenerate before you make your next calculations.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // After an update, the document's bounding box is recalculated, because this product's
            // extents may have changed.
            if (IFCDocument != null)
                IFCDocument.UpdateBoundingBox();
        }
        /// <summary>
        /// This method is used from VectorDraw.Calculation server to draw ifc elements.
        /// </summary>
        /// <param name="render"></param>
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            vdGdiPenStyle penStyle = null;
            bool isspace = false;
            if (IFCDocument != null)
            {
                // Window colour is used only when the pen colour is ByBlock. The type test is a
                // case-insensitive suffix match, so "IfcWindow" matches.
                if (PenColor.ByBlock == true && IFCDocument.RenderProperties.IFCWindowColor != Color.Empty && (this.IFCType.EndsWith("IFCWINDOW", true, System.Globalization.CultureInfo.InvariantCulture)))
                {
                    Color col = IFCDocument.RenderProperties.IFCWindowColor;
                    // Pure black is replaced by the palette foreground, so elements stay visible
                    // on a dark background. The alpha still comes from the configured colour.
                    if ((col.R == 0 && col.G == 0 && col.B == 0))
                        col = render.Palette.Forground;
                    penStyle = new vdGdiPenStyle(col, IFCDocument.RenderProperties.IFCWindowColor.A);
                }
                else if (IFCDocument.RenderProperties.IFCSpaceColor != Color.Empty && (this.IFCType.EndsWith("IFCSPACE", true, System.Globalization.CultureInfo.InvariantCulture)))
                {
                    Color col = IFCDocument.RenderProperties.IFCSpaceColor;
                    // For a space, an explicit pen colour replaces the configured space colour,
                    // and only the configured alpha is kept.
                    if (PenColor.ByBlock == false)
                        col = PenColor.SystemColor;
                    if ((col.R == 0 && col.G == 0 && col.B == 0))
                        col = render.Palette.Forground;
                    penStyle = new vdGdiPenStyle(col, IFCDocument.RenderProperties.IFCSpaceColor.A);
                    isspace = true;
                }
            }
            if (penStyle != null)
            {
                // A space locks the pen style so that child entities cannot override it. A window
                // pushes the style, so it must be popped after drawing. The lock is cleared after
                // drawing instead of popped.
                if (isspace)
                    render.LockPenStyle = penStyle;
                else
                    render.PushPenstyle(penStyle);
            }

            VectorDraw.Render.vdRender.DrawStatus rval = base.Draw(render);

            if (penStyle != null)
            {
                if (isspace)
                {
                    render.LockPenStyle = null;
                    return rval;
                }
                render.PopPenstyle();
            }
            return rval;
        }
        internal void GetAllEntities(vdEntities ents, bool checkVisibility)
        {
            if (checkVisibility == true)
            {
                // With the visibility check on, deleted or hidden products are left out. The
                // product is added as one entity and its children are not added separately.
                if (this.Deleted == true)
                    return;
                if (this.Visible == false)
                    return;
            }
            ents.AddItem(this);
        }
        public vdEntities GetAllEntities(bool checkVisibility)
        {
            vdEntities ents = new vdEntities();

            GetAllEntities(ents, checkVisibility);

            return ents;
        }
        #endregion
    }
    #endregion
}
