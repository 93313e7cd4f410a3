/*
 * Models one building storey as a serializable, clonable object that owns a product collection and
 * a property group, and passes document, owner and registration changes down to both. The storey's
 * global id is created lazily from a new Guid when first read. It can be replaced through
 * ISetIFCGlobalId, which also records the storey in the IFC document's id table when a document is
 * attached. The Name, LongName, Description, Deleted and Visible setters record history before
 * storing. Bounding box, elevation, entity gathering, Update and Transformby all walk the products
 * and skip null entries.
 */
using System;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Serialize;
using VectorDraw.Geometry;
using System.Runtime.InteropServices;

namespace vdIFC
{
    /// <summary>
    /// <para>Represents an IfcBuildingStorey. (not fully supported at the current version)</para>
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdIFCBuildingStorey))]
    [Guid("B5DFD2B7-0F0A-4F5A-BF0C-3F866612D781")]
    public sealed class vdIFCBuildingStorey : vdIFCBaseObject, IIFCDocument, IvdIFCBuildingStorey, IIFCGlobalId, ISetIFCGlobalId
    {
        /// <summary>
        /// Backing flag for Deleted; a deleted storey yields an empty box from GetBoundingBox and,
        /// when visibility is checked, no entities from GetAllEntities.
        /// </summary>
        bool mdeleted = false;
        private vdIFCPropertiesGroup mPropertiesGroup = new vdIFCPropertiesGroup();

        public vdIFCPropertiesGroup PropertiesGroup { get { return mPropertiesGroup; } }


        private string mGlobalId = "";
        [GlobalizedCategory("IFC")]
        public new string IFCGlobalId
        {
            // Reading has a side effect: an empty id, whether from a new object or deserialized as
            // empty, is replaced by a freshly encoded Guid on first access.
            get { if (mGlobalId == string.Empty) { mGlobalId = VectorDraw.Serialize.Activator.EncodeGuid(Guid.NewGuid()); } return mGlobalId; }
        }

        void ISetIFCGlobalId.SetIFCGlobalId(string globalid)
        {
            // Empty input is replaced with a new encoded Guid, so the stored id is never empty
            // after this call.
            if (globalid == "")
            {
                globalid = VectorDraw.Serialize.Activator.EncodeGuid(Guid.NewGuid());
            }

            mGlobalId = globalid;

            // Registration in the id table happens only while a document is attached.
            if (IFCDocument != null)
            {
                IFCDocument.AddToGlobalIdTable(this);
            }
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);

            serializer.Serialize(Name, "Name");
            // Serializing through the getter means a storey that never had an id gets one
            // generated at save time.
            serializer.Serialize(IFCGlobalId, "IFCGlobalId");
            serializer.Serialize(LongName, "LongName");
            serializer.Serialize(Description, "Description");
            serializer.Serialize(PropertiesGroup, "PropertiesGroup");
            serializer.Serialize(mitems, "mitems");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {

            // Base fields are tried first; a true result means the field was consumed.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;

            // Name and IFCGlobalId are written to their backing fields, bypassing the Name
            // setter's table rename and history and any id table registration. LongName and
            // Description go through their setters and therefore add history.
            if (fieldname == "mitems") mitems = (vdIFCProducts)value;
            else if (fieldname == "Name") mName = (string)value;
            else if (fieldname == "IFCGlobalId") mGlobalId = (string)value;
            else if (fieldname == "LongName") LongName = (string)value;
            else if (fieldname == "Description") Description = (string)value;
            else if (fieldname == "PropertiesGroup")  mPropertiesGroup = (vdIFCPropertiesGroup)value;
            else
                return false;

            return true;
        }

        public override object Clone()
        {
            vdIFCBuildingStorey newobj = new vdIFCBuildingStorey();
            newobj.Name = Name;
            newobj.LongName = LongName;
            newobj.Description = Description;
            newobj.mitems = (Products.Clone() as vdIFCProducts);
            newobj.mPropertiesGroup = (PropertiesGroup.Clone() as vdIFCPropertiesGroup);
            // This copies the raw field, not IFCGlobalId, so a still-empty id stays empty in the
            // clone and each copy later generates its own different id.
            newobj.mGlobalId = mGlobalId;

            return newobj;
        }

        internal override bool SetIFCDocument(vdIFCDocument ifcdocument)
        {
            // Propagation stops if the base refuses the document; otherwise products and
            // properties receive the same document.
            if (!base.SetIFCDocument(ifcdocument)) return false;
            mitems.SetIFCDocument(ifcdocument);
            PropertiesGroup.SetIFCDocument(ifcdocument);
            return true;
        }
        public override string ToString()
        {
            return Description;
        }

        /// <summary>
        /// Products collection, replaced wholesale by DeSerialize and Clone.
        /// </summary>
        private vdIFCProducts mitems = new vdIFCProducts();

        /// <summary>
        /// <para>Constructor.</para>
        /// </summary>
        public vdIFCBuildingStorey()
        {

        }

        /// <summary>
        /// <para>Gets the storey's Products.</para>
        /// </summary>
        public vdIFCProducts Products
        {
            get { return mitems; }
        }

        string mName = "Undefined";
        /// <summary>
        /// <para>Gets or sets the Name of the storey.</para>
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Name
        {
            get
            {
                return mName;
            }
            set
            {
                string newname = value;
                // A blank or whitespace name becomes the type name plus the global id, e.g.
                // "vdIFCBuildingStorey " followed by the id. If an owning named table refuses the
                // rename, the setter returns with no history and the old name kept.
                if (newname.Trim() == "") newname = string.Format("{0} {1}", GetType().Name, IFCGlobalId);
                var table = Owner as IvdNamedTable<vdIFCBuildingStorey>;
                if (table != null)
                    if (!table.Rename(this, newname))
                        return;
                base.AddHistory("Name", newname);
                mName = newname;
            }
        }

        private string mLongName = "";

        /// <summary>
        /// <para>Gets or sets the LongName of the storey.</para>
        /// </summary>
        public string LongName
        {
            get
            {
                return mLongName;
            }

            set
            {
                base.AddHistory("LongName", value);
                mLongName = value;
            }
        }

        private string mDescription = "";

        /// <summary>
        /// <para>Gets or sets the Description of the storey.</para>
        /// </summary>
        public string Description
        {
            get
            {
                return mDescription;
            }

            set
            {
                base.AddHistory("Description", value);
                mDescription = value;
            }
        }


        [System.ComponentModel.Browsable(false)]
        public bool Deleted
        {
            get
            {
                return mdeleted;
            }
            set
            {
                base.AddHistory("Deleted", value);
                mdeleted = value;
            }
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
        }

        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // Children are owned by this storey, or get a null owner when the storey itself is
            // detached.
            vdBaseObject newowner = owner==null? null : this;
            if (Products != null) Products.InternalSetOwner(newowner);
            PropertiesGroup.InternalSetOwner(newowner);
        }

        protected override void OnDocumentSelected(vdDocument document)
        {
            base.OnDocumentSelected(document);
            // Each child gets the document, and is registered only when the storey's document is
            // registered.
            Products.SetUnRegisterDocument(document);
            if (IsDocumentRegister) Products.Register();

            PropertiesGroup.SetUnRegisterDocument(document);
            if (IsDocumentRegister) PropertiesGroup.Register();
        }
        public VectorDraw.Geometry.Box GetBoundingBox()
        {
            Box newBox = new Box();
            // A deleted or hidden storey returns an empty Box; deleted products are skipped when
            // adding boxes.
            if (this.Deleted || !Visible) return newBox;
            for (int i = 0; i < Products.Count; i++)
            {
                if (Products[i] != null && Products[i].Deleted == false)
                    newBox.AddBox(Products[i].BoundingBox);
            }

            return newBox;
        }
        public void Update()
        {
            for (int i = 0; i < Products.Count; i++)
            {
                if (Products[i] != null) Products[i].Update();
            }
        }

        public void Transformby(Matrix mat)
        {
            for (int i = 0; i < Products.Count; i++)
            {
                if (Products[i] != null) Products[i].Transformby(mat);
            }
        }
        internal void GetAllEntities(VectorDraw.Professional.vdCollections.vdEntities ents, Boolean checkVisibility)
        {
            // The storey-level check runs only when requested; with false, deleted or hidden
            // storeys still contribute, and products receive the same flag.
            if (checkVisibility)
                if (Deleted || !Visible) return;
            foreach (vdIFCProduct pr in Products)
                if (pr != null) pr.GetAllEntities(ents, checkVisibility);
        }
        /// <summary>
        /// <para>Retrieves all entities under BuildingStorey.</para>
        /// </summary>
        /// <param name="checkVisibility">
        /// <para>CheckVisibility [true] checks the current visibility flag of the building storey, [false] ignores this check.</para></param>
        /// <returns></returns>
        public VectorDraw.Professional.vdCollections.vdEntities GetAllEntities(Boolean checkVisibility)
        {
            // A new collection is built on each call and filled by the internal overload.
            VectorDraw.Professional.vdCollections.vdEntities newents = new VectorDraw.Professional.vdCollections.vdEntities();
            GetAllEntities(newents, checkVisibility);
            return newents;
        }
        private bool mVisible = true;
        /// <summary>
        /// <para>Gets or sets the visiblity of the storey and all the products under this storey. </para>
        /// </summary>
        public bool Visible { get { return mVisible; } set {
                // Only the storey-level flag changes; the products' own flags are not touched.
                AddHistory("Visible", value);
                mVisible = value; 
            } }

        /// <summary>
        /// Recomputed on every read as the lowest z of the bounding box over undeleted products. A
        /// deleted or hidden storey gives the Min of an empty Box.
        /// </summary>
        public double Elevation { get { return GetBoundingBox().Min.z; } }
    }
}
