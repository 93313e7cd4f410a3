/*
 * Keeps the document's sites in a named table and tracks one of them as the active site.
 * Serialization, deserialization and lookup by name are handed to the table. This class adds
 * ownership: sites added here are owned by it, and ownership, the IFC document and the drawing
 * document are passed from it to every site. Detaching or disposing the collection detaches every
 * site and empties the table.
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
    /// This class holds a collection of <see cref="vdIFCSite"/> items, in <see cref="vdIFCDocument"/>.
    /// This class cannot be instantiated please use the <see cref="vdIFCDocument.Sites"/> property.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdIFCSites))]
    [System.Runtime.InteropServices.Guid("527A2F93-E062-4C68-8999-D190E11941A1")]
    [TypeConverter(typeof(CollectionTypeConverter))]
    public sealed class vdIFCSites : vdIFCBaseObject, IIFCDocument, IvdProxySerializer, IVDSerialise, IvdNamedTable<vdIFCSite>, System.Collections.IEnumerable, IvdIFCSites
    {
        /// <summary>
        /// Cached active site; the Active getter checks it again against Owner on every read.
        /// </summary>
        private vdIFCSite mActive;
        private vdNamedTable<vdIFCSite> mitems = new vdNamedTable<vdIFCSite>();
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
            vdIFCSites item = new vdIFCSites();
            item.mitems = new vdNamedTable<vdIFCSite>();
            // Deep-copies each site into a new table. The active selection is not copied, so the
            // copy's Active falls back to its last site.
            foreach (vdIFCSite site in mitems)
                item.mitems.Add(site.Clone() as vdIFCSite);
            return item;
        }
        internal override bool SetIFCDocument(vdIFCDocument ifcdocument)
        {
            if (!base.SetIFCDocument(ifcdocument))
                return false;
            foreach (vdIFCSite site in this)
                site.SetIFCDocument(ifcdocument);
            return true;
        }
        public override string ToString()
        {
            return string.Format("{0} items", this.Count);
        }
        public vdIFCSites() : base() { }
        public vdIFCSite this[int index]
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
        /// Ownership is set only when the table accepted the site. Unlike Add(string), this
        /// overload does not make it active.
        /// </summary>
        public bool Add(vdIFCSite obj)
        {
            bool result = mitems.Add(obj);
            if (result)
            {
                obj.InternalSetOwner(this);
                return result;
            }
            return false;
        }
        public vdIFCSite Add(string name)
        {
            // The table creates the site from the name; a null result is returned as is and leaves
            // Active untouched.
            vdIFCSite item = mitems.Add(name);
            if (item != null)
            {
                item.InternalSetOwner(this);
                Active = item;
            }
            return item;
        }
        public vdIFCSite Active
        {
            get
            {
                // Falls back when nothing is cached or the cached site now has another owner. An
                // empty collection first gets a new default site, then the last site is taken;
                // with two sites that is index 1.
                if ((mActive == null) || (mActive.Owner != this))
                {
                    if (this.Count == 0)
                    {
                        Add(new vdIFCSite());
                    }
                    mActive = this[Count - 1];
                }
                // Every read clears the Deleted flag of the returned site, so reading Active can
                // undelete it.
                mActive.Deleted = false;
                return mActive;
            }
            set
            {
                if (value != null)
                {
                    // Null, sites owned elsewhere and deleted sites are ignored silently.
                    if ((value.Owner == this) && (!value.Deleted))
                    {
                        mActive = value;
                    }
                }
            }
        }
        public vdIFCSite FindName(string name)
        {
            return mitems.FindName(name);
        }
        /// <summary>
        /// Reachable only through IvdNamedTable; the table's result tells the caller whether the
        /// rename went ahead.
        /// </summary>
        bool IvdNamedTable<vdIFCSite>.Rename(vdIFCSite obj, string newName)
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
            // Sites point to this collection while it is attached. On detach they get a null owner
            // first, then the active reference and the table are cleared.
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
