/*
 * Keeps a building's storeys in a named table and tracks one of them as the active storey.
 * Serialization, deserialization and lookup by name are handed to the table. This class adds
 * ownership: storeys added here are owned by it, and ownership, the IFC document and the drawing
 * document are passed from it to every storey. Detaching or disposing the collection detaches
 * every storey and empties the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using VectorDraw.Geometry;
using VectorDraw.Serialize;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.vdCollections;

#pragma warning disable 1591

namespace vdIFC
{
    /// <summary>
    /// This class holds a collection of <see cref="vdIFCBuildingStorey"/> items, in <see cref="vdIFCBuilding"/>.
    /// This class cannot be instantiated please use the <see cref="vdIFCBuilding.BuildingStoreys"/> property.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdIFCBuildingStoreys))]
    [System.Runtime.InteropServices.Guid("81B1D82A-46CD-499D-AD68-5576102623B1")]
    [TypeConverter(typeof(CollectionTypeConverter))]
    public sealed class vdIFCBuildingStoreys : vdIFCBaseObject, IIFCDocument, IvdProxySerializer, IVDSerialise, IvdNamedTable<vdIFCBuildingStorey>, System.Collections.IEnumerable, IvdIFCBuildingStoreys
    {
        /// <summary>
        /// Cached active storey; the Active getter checks it again against Owner on every read.
        /// </summary>
        private vdIFCBuildingStorey mActive;
        private vdNamedTable<vdIFCBuildingStorey> mitems = new vdNamedTable<vdIFCBuildingStorey>();
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            mitems.Serialize(serializer);
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (mitems.DeSerialize(deserializer, fieldname, value))
                return true;
            return false;
        }
        public override object Clone()
        {
            vdIFCBuildingStoreys item = new vdIFCBuildingStoreys();
            item.mitems = new vdNamedTable<vdIFCBuildingStorey>();
            // Deep-copies each storey into a new table. The active selection is not carried over,
            // so the copy's Active falls back to its last storey.
            foreach (vdIFCBuildingStorey storey in mitems)
                item.mitems.Add(storey.Clone() as vdIFCBuildingStorey);
            return item;
        }
        internal override bool SetIFCDocument(vdIFCDocument ifcdocument)
        {
            if (!base.SetIFCDocument(ifcdocument))
                return false;
            foreach (vdIFCBuildingStorey storey in this)
                storey.SetIFCDocument(ifcdocument);
            return true;
        }
        public override string ToString()
        {
            return string.Format("{0} items", this.Count);
        }
        public vdIFCBuildingStoreys() : base() { }
        public vdIFCBuildingStorey this[int index]
        {
            get
            {
                return mitems[index];
            }
        }
        public int Count
        {
            get
            {
                return mitems.Count;
            }
        }
        /// <summary>
        /// Ownership is set only when the table accepted the storey. Unlike Add(string), this
        /// overload leaves the active storey unchanged.
        /// </summary>
        public bool Add(vdIFCBuildingStorey obj)
        {
            bool result = mitems.Add(obj);
            if (result)
            {
                obj.InternalSetOwner(this);
                return result;
            }
            return false;
        }
        public vdIFCBuildingStorey Add(string name)
        {
            // The table creates the storey from the name; a null result is returned as is and
            // leaves Active untouched.
            vdIFCBuildingStorey item = mitems.Add(name);
            if (item != null)
            {
                item.InternalSetOwner(this);
                Active = item;
            }
            return item;
        }
        public vdIFCBuildingStorey Active
        {
            get
            {
                // Falls back when nothing is cached or the cached storey now has another owner. An
                // empty collection first gets a new default storey, then the last storey is
                // chosen; with three storeys that is index 2.
                if ((mActive == null) || (mActive.Owner != this))
                {
                    if (this.Count == 0)
                    {
                        Add(new vdIFCBuildingStorey());
                    }
                    mActive = this[Count - 1];
                }
                // Every read clears the Deleted flag of the returned storey, so reading Active can
                // undelete it.
                mActive.Deleted = false;
                return mActive;
            }
            set
            {
                if (value != null)
                {
                    // Null, storeys owned elsewhere and deleted storeys are ignored silently.
                    if ((value.Owner == this) && (!value.Deleted))
                    {
                        mActive = value;
                    }
                }
            }
        }
        public vdIFCBuildingStorey FindName(string name)
        {
            return mitems.FindName(name);
        }
        /// <summary>
        /// Reachable only through IvdNamedTable; the table's result tells the caller whether the
        /// rename went ahead.
        /// </summary>
        bool IvdNamedTable<vdIFCBuildingStorey>.Rename(vdIFCBuildingStorey obj, string newName)
        {
            return mitems.Rename(obj, newName);
        }
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
        }
        public override void InternalSetOwner(VectorDraw.Professional.vdObjects.vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // Storeys point to this collection while it is attached. On detach they get a null
            // owner first, then the active reference and the table are cleared.
            VectorDraw.Professional.vdObjects.vdBaseObject localowner = owner == null ? null : this;
            for (int i = 0; i < Count; i++)
                this[i].InternalSetOwner(localowner);
            if (owner == null)
            {
                mActive = null;
                mitems.Clear();
            }
        }
        protected override void OnDocumentSelected(VectorDraw.Professional.vdObjects.vdDocument document)
        {
            base.OnDocumentSelected(document);
            for (int i = 0; i < Count; i++)
            {
                // Registration follows this collection's own IsDocumentRegister state.
                this[i].SetUnRegisterDocument(document);
                if (this.IsDocumentRegister)
                    this[i].Register();
            }
        }
        new public System.Collections.IEnumerator GetEnumerator()
        {
            return mitems.GetEnumerator();
        }
        public override void Dispose()
        {
            base.Dispose();
            // Disposing detaches and clears, so the collection is empty afterwards.
            InternalSetOwner(null);
        }
        public void RemoveAll()
        {
            mitems.Clear();
        }
    }
}
