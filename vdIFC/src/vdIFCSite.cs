/*
 * An IFC site in the spatial tree. It owns a buildings collection, a products collection for items
 * placed directly on the site, a properties group and an address. Whenever its own owner, document
 * or IFC document changes, it passes those links down to the three collections. Most property
 * setters record undo history through AddHistory before storing the new value. Bounding box,
 * elevation, update and entity collection all visit the buildings first and then the products. The
 * global id is created from a new GUID on first need, and is registered with the IFC document when
 * it is set through ISetIFCGlobalId.
 */
using System;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Serialize;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace vdIFC
{
    [ComVisible(true)]
    [Guid("2AF55744-3CC3-4679-8920-7CB0EC86F7D2")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdIFCSite))]
    public sealed class vdIFCSite : vdIFCBaseObject, INamedObject, IvdIFCSite, ISetIFCGlobalId
    {
        public vdIFCSite()
        {
        }

        vdIFCPropertiesGroup mPropertiesGroup = new vdIFCPropertiesGroup();
        public vdIFCPropertiesGroup PropertiesGroup
        {
            get { return mPropertiesGroup; }
        }

        string mGlobalId = "";
        [GlobalizedCategory("IFC")]
        public string IFCGlobalId
        {
            get 
            {
                // The id is generated on the first read while it is empty and then kept, so
                // Serialize always writes a non-empty id.
                if (mGlobalId == string.Empty)
                    mGlobalId = VectorDraw.Serialize.Activator.EncodeGuid(Guid.NewGuid());
                return mGlobalId;
            }
        }
        void ISetIFCGlobalId.SetIFCGlobalId(string globalid)
        {
            // An empty id is replaced by a new one, and the site is entered in the document's
            // global id table only when an IFC document is already attached.
            if (globalid == "")
                globalid = VectorDraw.Serialize.Activator.EncodeGuid(Guid.NewGuid());
            mGlobalId = globalid;
            if (IFCDocument != null) IFCDocument.AddToGlobalIdTable(this);
        }

        /// <summary>
        /// mitems backs Buildings and mproducts backs Products; the serializer tags "mitems" and
        /// "mProducts" are tied to these fields.
        /// </summary>
        vdIFCBuildings mitems = new vdIFCBuildings();
        public vdIFCProducts Products
        {
            get { return mproducts; }
        }

        vdIFCProducts mproducts = new vdIFCProducts();
        public vdIFCBuildings Buildings
        {
            get { return mitems; }
        }

        string mName = "Undefined";
        [Browsable(false)]
        public string Name
        {
            get { return mName; }
            set
            {
                string l_value = value;
                // A blank name becomes the type name followed by the global id, generating that id
                // if needed. When the site belongs to a named table, a refused rename leaves the
                // name and history unchanged.
                if (l_value.Trim() == "")
                    l_value = string.Format("{0} {1}", this.GetType().Name, IFCGlobalId);
                IvdNamedTable<vdIFCSite> namedT = this.Owner as IvdNamedTable<vdIFCSite>;
                if (namedT != null)
                {
                    if (!namedT.Rename(this, l_value)) return;
                }

                AddHistory("Name", l_value);
                mName = l_value;
            }
        }

        vdAddress mAddress = new vdAddress();
        public vdAddress Address
        {
            get { return mAddress; }
            set
            {
                AddHistory("Address", value);
                mAddress = value;
            }

        }

        string mLongName = "";
        public string LongName
        {
            get { return mLongName; }
            set
            {
                AddHistory("LongName", value);
                mLongName = value;
            }
        }

        string mDescription = "";
        public string Description
        {
            get { return mDescription; }
            set
            {
                AddHistory("Description", value);
                mDescription = value;
            }
        }

        #region IvdProxySerializer Members

        public override void Serialize(VectorDraw.Serialize.Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(Name, "Name");
            serializer.Serialize(IFCGlobalId, "IFCGlobalId");
            serializer.Serialize(LongName, "LongName");
            serializer.Serialize(Description, "Description");
            serializer.Serialize(Address, "Address");
            serializer.Serialize(mitems, "mitems");
            serializer.Serialize(mproducts, "mProducts");
            serializer.Serialize(PropertiesGroup, "PropertiesGroup");
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
        }

        /// <summary>
        /// The collections get this site as their owner, or null when the site itself is being
        /// detached.
        /// </summary>
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            vdBaseObject l_owner = (owner == null) ? null : this;
            Buildings.InternalSetOwner(l_owner);
            Products.InternalSetOwner(l_owner);
            PropertiesGroup.InternalSetOwner(l_owner);
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            vdIFCSite l_item = new vdIFCSite();
            l_item.Name = this.Name;
            l_item.LongName = this.LongName;
            l_item.Description = this.Description;
            l_item.Address = Address.Clone() as vdAddress;
            // The collections, properties group and address are cloned, and the same global id is
            // copied, so the clone shares the source's IFC id. The clone has no owner at this
            // point, so setting Name does not go through a table rename.
            l_item.mitems = this.mitems.Clone() as vdIFCBuildings;
            l_item.mproducts = this.mproducts.Clone() as vdIFCProducts;
            l_item.mPropertiesGroup = this.PropertiesGroup.Clone() as vdIFCPropertiesGroup;
            l_item.mGlobalId = this.mGlobalId;
            return l_item;
        }


        /// <summary>
        /// Each collection is given the document first and is registered only when the site itself
        /// is registered.
        /// </summary>
        protected override void OnDocumentSelected(VectorDraw.Professional.vdObjects.vdDocument document)
        {
            base.OnDocumentSelected(document);
            Buildings.SetUnRegisterDocument(document);
            if (IsDocumentRegister)
                Buildings.Register();
            Products.SetUnRegisterDocument(document);
            if (IsDocumentRegister)
                Products.Register();
            PropertiesGroup.SetUnRegisterDocument(document);
            if (IsDocumentRegister)
                PropertiesGroup.Register();
        }

        internal override bool SetIFCDocument(vdIFCDocument ifcdocument)
        {
            // If the base refuses the IFC document, the children are left unchanged.
            if (!base.SetIFCDocument(ifcdocument)) return false;
            this.mitems.SetIFCDocument(ifcdocument);
            this.mproducts.SetIFCDocument(ifcdocument);
            this.PropertiesGroup.SetIFCDocument(ifcdocument);
            return true;
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }

        #region IvdProxySerializer Members

        public override bool DeSerialize(VectorDraw.Serialize.DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "Name":
                    {
                        // The name and id are written straight to their fields, bypassing renaming
                        // and id-table registration. LongName, Description and Address go through
                        // setters, so they call AddHistory during loading.
                        this.mName = (string)value;
                    }
                    break;
                case "IFCGlobalId":
                    mGlobalId = (string)value;
                    break;
                case "LongName":
                    {
                        this.LongName = (string)value;
                    }
                    break;
                case "Description":
                    {
                        this.Description = (string)value;
                    }
                    break;
                case "Address":
                    {
                        this.Address = (vdAddress)value;
                    }
                    break;
                case "mitems":
                    {
                        this.mitems = (vdIFCBuildings)value;
                    }
                    break;
                case "mProducts":
                    mproducts = (vdIFCProducts)value;
                    break;
                case "PropertiesGroup":
                    mPropertiesGroup = (vdIFCPropertiesGroup)value;
                    break;
                default:
                    return false;
            }
            return true;
        }

        #endregion

        public Box GetBoundingBox()
        {
            Box retBox = new Box();
            // A deleted or hidden site gives an empty Box. Buildings are added without checks
            // here, while null and deleted products are skipped.
            if (Deleted || !Visible) return retBox;
            for (int i = 0; i < Buildings.Count; i++)
                retBox.AddBox(Buildings[i].GetBoundingBox());
            for (int i = 0; i < Products.Count; i++)
            {
                vdIFCProduct item = Products[i];
                if (item == null) continue;
                if (item.Deleted) continue;
                retBox.AddBox(item.BoundingBox);
            }
            return retBox;
        }

        public void Update()
        {
            for (int i = 0; i < Buildings.Count; i++)
                Buildings[i].Update();
            for (int i = 0; i < Products.Count; i++)
            {
                vdIFCProduct item = Products[i];
                if (item == null) continue;
                item.Update();
            }
        }

        internal void GetAllEntities(VectorDraw.Professional.vdCollections.vdEntities ents, bool checkVisibility)
        {
            // Deleted and hidden sites are skipped only when checkVisibility is true; the flag is
            // also passed down so that buildings and products apply their own checks.
            if (checkVisibility)
            {
                if (Deleted) return;
                if (!Visible) return;
            }
            for (int i = 0;i<Buildings.Count;i++)
            {
                Buildings[i].GetAllEntities(ents, checkVisibility);
            }
            foreach (vdIFCProduct item in Products)
            {
                if (item != null)
                    item.GetAllEntities(ents,checkVisibility);
            }
        }

        /// <summary>
        /// Fills a new collection through the internal overload and returns it.
        /// </summary>
        public VectorDraw.Professional.vdCollections.vdEntities GetAllEntities(bool checkVisibility)
        {
            VectorDraw.Professional.vdCollections.vdEntities retEnts = new VectorDraw.Professional.vdCollections.vdEntities();
            GetAllEntities(retEnts, checkVisibility);
            return retEnts;
        }


        bool mVisible = true;
        public bool Visible
        {
            get { return mVisible; }
            set
            {
                AddHistory("Visible", value);
                mVisible = value;
            }
        }

        public double Elevation
        {
            get {
                // Recomputes the whole bounding box on every read and returns its lowest z value.
                // For a hidden or deleted site, the result is whatever an empty Box reports.
                return GetBoundingBox().Min.z;
            }
        }

        bool mdeleted;
        [Browsable(false)]
        public bool Deleted
        {
            get
            {
                return mdeleted;
            }
            set
            {
                AddHistory("Deleted", value);
                mdeleted = value;
            }
        }
    }
}
