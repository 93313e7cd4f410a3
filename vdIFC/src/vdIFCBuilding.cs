/*
 * Models one building of an IFC document as a container of storeys, with its own name fields,
 * address and property group. Geometry queries and edits (bounding box, elevation, update,
 * transform, entity gathering) walk the storeys in order and delegate to each one. Whenever
 * ownership, the IFC document or the drawing document change here, they are pushed down to the
 * storey collection and the property group, so those children follow this building. Property
 * setters record undo history through AddHistory before storing the value, while deserialization
 * writes several fields directly into their backing fields.
 */
using System;
using System.ComponentModel;
using VectorDraw.Geometry;
using VectorDraw.Serialize;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdPrimaries;

#pragma warning disable 1591

namespace vdIFC
{
    /// <summary>
    /// Represents a building in <see cref="vdIFCDocument"/>, holding a collection of <see cref="vdIFCBuildingStorey"/> items.
    /// The storeys are available through the <see cref="vdIFCBuilding.BuildingStoreys"/> property.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdIFCBuilding))]
    [System.Runtime.InteropServices.Guid("47F64CFC-6B91-4726-9821-7D4A432E601B")]
    public sealed class vdIFCBuilding : vdIFCBaseObject, IIFCDocument, IvdProxySerializer, IVDSerialise, IvdDeleted, INamedObject, IvdIFCBuilding, VectorDraw.Professional.UndoRedo.IUpdate, IIFCGlobalId, ISetIFCGlobalId
    {
        private vdIFCPropertiesGroup mPropertiesGroup = new vdIFCPropertiesGroup();
        /// <summary>
        /// Empty means no identifier yet. The IFCGlobalId getter fills it on first read, and
        /// Serialize reads through that getter, so a saved building always carries an identifier.
        /// </summary>
        private string mGlobalId = "";
        private vdAddress mAddress = new vdAddress();
        private vdIFCBuildingStoreys mitems = new vdIFCBuildingStoreys();
        private string mName = "Undefined";
        private string mLongName = "";
        private string mDescription = "";
        /// <summary>
        /// A deleted building yields an empty bounding box, and it yields no entities when
        /// visibility is checked.
        /// </summary>
        private bool mdeleted;
        private bool mVisible = true;
        /// <summary>
        /// Returns the PropertiesGroup of the IFC object.
        /// </summary>
        public vdIFCPropertiesGroup PropertiesGroup
        {
            get
            {
                return mPropertiesGroup;
            }
        }

        /// <summary>
        /// Is the Unique Global Identifier of this object. This identifier is compatible 
        /// with the IFC file format. 
        /// If no identifier has been assigned yet, a new one is generated.
        /// </summary>
        [VectorDraw.Serialize.GlobalizedCategory("IFC")]
        public string IFCGlobalId
        {
            get
            {
                // The identifier is created on first read and kept, so later reads return the same
                // value; reading this property can therefore change state.
                if (mGlobalId == string.Empty)
                    mGlobalId = VectorDraw.Serialize.Activator.EncodeGuid(Guid.NewGuid());
                return mGlobalId;
            }
        }
        /// <summary>
        /// Reachable only through ISetIFCGlobalId. An empty string is replaced by a fresh encoded
        /// Guid, and the value is registered in the global-id table only when the building is
        /// already attached to an IFC document.
        /// </summary>
        void ISetIFCGlobalId.SetIFCGlobalId(string globalid)
        {
            if (globalid == "")
                globalid = VectorDraw.Serialize.Activator.EncodeGuid(Guid.NewGuid());
            mGlobalId = globalid;
            if (this.IFCDocument != null)
                IFCDocument.AddToGlobalIdTable(this);
        }
        public override void Serialize(Serializer serializer)
        {
            // Base fields are written first. The field names written here are the keys DeSerialize
            // matches, so renaming one breaks loading of data saved under the old key.
            base.Serialize(serializer);
            serializer.Serialize(Name, "Name");
            serializer.Serialize(IFCGlobalId, "IFCGlobalId");
            serializer.Serialize(LongName, "LongName");
            serializer.Serialize(Description, "Description");
            serializer.Serialize(Address, "Address");
            serializer.Serialize(PropertiesGroup, "PropertiesGroup");
            serializer.Serialize(mitems, "mitems");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // The base class gets the first chance at every field; an unknown name returns false
            // to report that it was not consumed.
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "mitems")
                this.mitems = (vdIFCBuildingStoreys)value;
            else if (fieldname == "Name")
                this.mName = (string)value;
            else if (fieldname == "IFCGlobalId")
                this.mGlobalId = (string)value;
            else if (fieldname == "LongName")
                this.LongName = (string)value;
            else if (fieldname == "Description")
                this.Description = (string)value;
            else if (fieldname == "Address")
                this.Address = (vdAddress)value;
            else if (fieldname == "PropertiesGroup")
                this.mPropertiesGroup = (vdIFCPropertiesGroup)value;
            else
                return false;
            return true;
        }
        public override object Clone()
        {
            // The copy gets deep clones of the storeys, address and property group, but the same
            // global identifier as this building. Name goes through the setter, which for a new
            // object without an owner skips the table rename and only records history.
            vdIFCBuilding item = new vdIFCBuilding()
            {
                Name = this.Name,
                mitems = this.mitems.Clone() as vdIFCBuildingStoreys,
                LongName = this.LongName,
                Description = this.Description,
                Address = this.Address.Clone() as vdAddress,
                mPropertiesGroup = this.PropertiesGroup.Clone() as vdIFCPropertiesGroup,
                mGlobalId = this.mGlobalId
            };
            return item;
        }
        /// <summary>
        /// Propagation stops when the base refuses the document; otherwise the storeys and the
        /// property group receive the same IFC document.
        /// </summary>
        internal override bool SetIFCDocument(vdIFCDocument ifcdocument)
        {
            if (!base.SetIFCDocument(ifcdocument))
                return false;
            mitems.SetIFCDocument(ifcdocument);
            this.PropertiesGroup.SetIFCDocument(ifcdocument);
            return true;
        }
        public override string ToString()
        {
            // Shows the description rather than the name, so a building with an empty description
            // displays as an empty string.
            return this.Description;
        }
        public vdIFCBuilding() : base() { }

        /// <summary>
        /// Get all BuildingStoreys in this building.
        /// </summary>
        public vdIFCBuildingStoreys BuildingStoreys
        {
            get
            {
                return mitems;
            }
        }

        /// <summary>
        /// Gets or sets the name of this object. If set to empty string then it will be the
        /// class name plus the IFC unique Id.
        /// </summary>
        [Browsable(false)]
        public string Name
        {
            get
            {
                return mName;
            }
            set
            {
                string n = value;
                // A blank or whitespace-only name is replaced by the type name, a space and the
                // global identifier, for example "vdIFCBuilding " followed by the encoded id.
                // Reading the identifier here may itself create it.
                if (n.Trim() == "")
                    n = String.Format("{0} {1}", this.GetType().Name, this.IFCGlobalId);
                IvdNamedTable<vdIFCBuilding> nm = this.Owner as IvdNamedTable<vdIFCBuilding>;
                if (nm != null)
                {
                    // When the owner is a named table, the table must accept the rename; if it
                    // refuses, the setter returns silently with the name and history unchanged.
                    if (!nm.Rename(this, n))
                        return;
                }
                this.AddHistory("Name", n);
                mName = n;
            }
        }
        /// <summary>
        /// Is the name internally used for the building.
        /// </summary>
        public string LongName
        {
            get
            {
                return mLongName;
            }
            set
            {
                this.AddHistory("LongName", value);
                mLongName = value;
            }
        }
        /// <summary>
        /// Is a description of this building.
        /// </summary>
        public string Description
        {
            get
            {
                return mDescription;
            }
            set
            {
                this.AddHistory("Description", value);
                mDescription = value;
            }
        }
        /// <summary>
        /// Gets the <see cref="vdAddress"/>
        /// </summary>
        public vdAddress Address
        {
            get
            {
                return mAddress;
            }
            set
            {
                this.AddHistory("Address", value);
                mAddress = value;
            }
        }
        /// <summary>
        /// Was this object deleted
        /// </summary>
        [Browsable(false)]
        public bool Deleted
        {
            get
            {
                return mdeleted;
            }
            set
            {
                this.AddHistory("Deleted", value);
                mdeleted = value;
            }
        }
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
        }
        public override void InternalSetOwner(VectorDraw.Professional.vdObjects.vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // Children point to this building while it has an owner, and are given a null owner
            // when the building itself is detached.
            VectorDraw.Professional.vdObjects.vdBaseObject localowner = owner == null ? null : this;
            if (this.BuildingStoreys != null)
                this.BuildingStoreys.InternalSetOwner(localowner);
            this.PropertiesGroup.InternalSetOwner(localowner);
        }
        protected override void OnDocumentSelected(VectorDraw.Professional.vdObjects.vdDocument document)
        {
            base.OnDocumentSelected(document);
            // Each child first receives the document through SetUnRegisterDocument, and is
            // registered only when this building is registered with its document.
            this.BuildingStoreys.SetUnRegisterDocument(document);
            if (this.IsDocumentRegister)
                this.BuildingStoreys.Register();
            this.PropertiesGroup.SetUnRegisterDocument(document);
            if (this.IsDocumentRegister)
                this.PropertiesGroup.Register();
        }
        /// <summary>
        /// Returns the bounding box.
        /// </summary>
        /// <returns></returns>
        public Box GetBoundingBox()
        {
            Box b = new Box();
            // A deleted or hidden building contributes nothing and returns a fresh, unfilled Box.
            if (this.Deleted || (!this.Visible))
                return b;
            // Grows the box by each storey's bounding box in turn.
            for (int i = 0; i < this.BuildingStoreys.Count; i++)
                b.AddBox(this.BuildingStoreys[i].GetBoundingBox());
            return b;
        }
        /// <summary>
        /// Updates entities
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < this.BuildingStoreys.Count; i++)
                this.BuildingStoreys[i].Update();
        }
        /// <summary>
        /// Transforms this IFC object using a matrix.
        /// </summary>
        /// <param name="mat">The matrix to use.</param>
        public void Transformby(Matrix mat)
        {
            for (int i = 0; i < this.BuildingStoreys.Count; i++)
                this.BuildingStoreys[i].Transformby(mat);
        }

        /// <summary>
        /// Appends to the caller's collection instead of creating one, so results from several
        /// calls accumulate. With checkVisibility false, even a deleted or hidden building passes
        /// its storeys through.
        /// </summary>
        internal void GetAllEntities(VectorDraw.Professional.vdCollections.vdEntities ents, bool checkVisibility)
        {
            if (checkVisibility)
            {
                if (this.Deleted || (!this.Visible))
                    return;
            }
            for (int i = 0; i < this.BuildingStoreys.Count; i++)
            {
                this.BuildingStoreys[i].GetAllEntities(ents, checkVisibility);
            }
        }
        /// <summary>
        /// Gets entities of this building.
        /// </summary>
        /// <param name="checkVisibility">If true than only the visible entities will be returned.</param>
        /// <returns></returns>
        public VectorDraw.Professional.vdCollections.vdEntities GetAllEntities(bool checkVisibility)
        {
            // Starts from an empty collection and fills it through the internal overload.
            VectorDraw.Professional.vdCollections.vdEntities ret = new VectorDraw.Professional.vdCollections.vdEntities();
            GetAllEntities(ret, checkVisibility);
            return ret;
        }

        /// <summary>
        /// Gets/Sets the visibility of this IFC object.
        /// </summary>
        public bool Visible
        {
            get
            {
                return mVisible;
            }
            set
            {
                this.AddHistory("Visible", value);
                mVisible = value;
            }
        }
        /// <summary>
        /// Gets the elevation of this building.
        /// It is the minimum elevation of the bounding box of the stored storeys.
        /// </summary>
        public double Elevation
        {
            get
            {
                // Lowest z of the combined storey bounds. It is recomputed on every read from
                // GetBoundingBox, so it follows the deleted and visible rules of that method.
                return GetBoundingBox().Min.z;
            }
        }
    }
}
