/*
 * Holds the products of an IFC document in an ordered array plus a dictionary keyed by product Id.
 * The dictionary decides membership: adding rejects a product whose Id is already indexed, and
 * FindItem, RemoveItem and InsertAt all test by Id rather than by reference, so both structures
 * are changed together. Products added here become owned by this collection, and ownership, the
 * IFC document and the drawing document are passed to each non-null product. Serialization skips
 * products flagged deleted, ClearEraseItems removes them for good, and the generic collection
 * interfaces let editors insert, remove and enumerate items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using System.ComponentModel;
using VectorDraw.Geometry;
using VectorDraw.Serialize;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Generics;
using VectorDraw.Professional.Threading;
using VectorDraw.Professional.Constants;

#pragma warning disable 1591

namespace vdIFC
{
    /// <summary>
    /// This class holds a collection of <see cref="vdIFCProduct"/> items, in <see cref="vdIFCDocument"/>.
    /// This class cannot be instantiated please use the <see cref="vdIFCDocument.Products"/> property.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdIFCProducts))]
    [System.Runtime.InteropServices.Guid("8A89B3AC-A637-46D6-A823-4DE462B6726A")]
    [TypeConverter]
    [Editor(typeof(vdCollectionDialogEditorNOSorted), typeof(UITypeEditor))]
    public sealed class vdIFCProducts : vdIFCBaseObject, IIFCDocument, IvdProxySerializer, IVDSerialise, IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection, IvdClearEraseItems, IvdIFCProducts
    {
        /// <summary>
        /// Products in stored order; loops here check each entry for null before using it.
        /// </summary>
        private vdArray<vdIFCProduct> mitems = new vdArray<vdIFCProduct>();
        /// <summary>
        /// Maps product Id to product for duplicate and membership checks. Every add and remove
        /// here updates it together with mitems.
        /// </summary>
        private Dictionary<int, object> mdictionary = new Dictionary<int, object>();
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // Uses two passes: the first counts what will be written, so _Count matches the number
            // of _Item entries that follow. Null entries count as kept. Five products with two
            // deleted give _Count 3 and three _Item entries.
            int count = 0;
            for (int i = 0; i < this.Count; i++)//remove the deleted object
            {
                IvdDeleted del = mitems[i];
                if ((del == null) || (!del.Deleted))
                    count++;
            }
            serializer.Serialize(count, "_Count");
            for (int i = 0; i < this.Count; i++)//remove the deleted object
            {
                IvdDeleted del = mitems[i];
                if ((del == null) || (!del.Deleted))
                    serializer.Serialize(this[i], "_Item");
            }
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            // Loaded items go straight into mitems and into the Id index, so FindItem sees them.
            if (fieldname == "_Item" && value is vdIFCProduct)
                mdictionary[((vdIFCProduct)value).Id] = value;
            // Any field the base does not consume goes to the array. The dictionary indexer above
            // overwrites instead of throwing on a repeated Id, so the last loaded product with
            // that Id is the one indexed.
            return mitems.DeSerialize(deserializer, fieldname, value);
        }
        public override object Clone()
        {
            vdIFCProducts item = new vdIFCProducts();
            item.mitems = new vdArray<vdIFCProduct>();
            // Each product is cloned against this collection's drawing document, and the copies
            // get no owner here. The index is rebuilt afterwards with Dictionary.Add, which throws
            // if two clones share an Id.
            foreach (vdIFCProduct product in this.mitems)
                item.mitems.AddItem(product.Clone(this.Document) as vdIFCProduct);
            foreach (vdIFCProduct product in item.mitems)
                item.mdictionary.Add(product.Id, product);
            return item;
        }
        internal override bool SetIFCDocument(vdIFCDocument ifcdocument)
        {
            if (!base.SetIFCDocument(ifcdocument))
                return false;
            foreach (vdIFCProduct item in this)
            {
                if (item != null)
                    item.SetIFCDocument(ifcdocument);
            }
            return true;
        }
        /// <summary>
        /// Builds a new array of the non-null products typed as vdFigure; changing that array does
        /// not change this collection.
        /// </summary>
        internal vdArray<vdFigure> GetArrayItems()
        {
            vdArray<vdFigure> arr = new vdArray<vdFigure>();
            for (int i = 0; i < this.Count; i++)
            {
                vdIFCProduct item = this[i];
                if (item != null)
                    arr.AddItem(item);
            }
            return arr;
        }
        public override void Dispose()
        {
            base.Dispose();
            InternalSetOwner(null);
        }
        public override string ToString()
        {
            return string.Format("{0} items", this.Count);
        }
        public vdIFCProducts() : base() { }

        public vdIFCProduct this[int index]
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
        internal bool PureAdd(vdIFCProduct obj)
        {
            // Rejects null and any product whose Id is already indexed, then appends to the array
            // only. It neither indexes the Id nor sets the owner; Add does both next.
            if (obj == null)
                return false;
            if (mdictionary.ContainsKey(obj.Id))
                return false;
            return mitems.AddItem(obj);
        }
        public bool Add(vdIFCProduct obj)
        {
            if (PureAdd(obj))
            {
                mdictionary.Add(obj.Id, obj);
                obj.InternalSetOwner(this);
                // Records Deleted as true in the product's history, so undoing the addition marks
                // the product deleted.
                obj.AddHistoryEx("Deleted", true);
                return true;
            }
            return false;
        }
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
        }
        public override void InternalSetOwner(VectorDraw.Professional.vdObjects.vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // On detach, the products are first given a null owner by the loop below, then
            // released again and the array and the Id index are emptied.
            VectorDraw.Professional.vdObjects.vdBaseObject localowner = owner == null ? null : this;
            for (int i = 0; i < Count; i++)
            {
                vdIFCProduct item = this[i];
                if (item != null)
                    item.InternalSetOwner(localowner);
            }
            if (owner == null)
            {
                foreach (var item in mitems)
                {
                    if (item != null)
                        item.InternalSetOwner(null);
                }
                mdictionary.Clear();
                mitems.RemoveAll();
            }
        }
        protected override void OnDocumentSelected(VectorDraw.Professional.vdObjects.vdDocument document)
        {
            base.OnDocumentSelected(document);
            // Null entries are skipped. Each product receives the document and is registered only
            // if this collection is registered.
            for (int i = 0; i < Count; i++)
            {
                vdIFCProduct item = this[i];
                if (item != null)
                {
                    item.SetUnRegisterDocument(document);
                    if (this.IsDocumentRegister)
                        item.Register();
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mitems.GetEnumerator();
        }

        Type IItemTypeCollection.ItemType
        {
            get { return typeof(vdIFCProduct); }
        }

        bool IvdObjectCollection.RemoveItem(object item)
        {
            // Membership is checked by Id through FindItem. The index entry is removed first, then
            // the array entry, and the owner is cleared only when this collection still owns the
            // product.
            vdIFCProduct prod = item as vdIFCProduct;
            if (prod == null)
                return false;
            if (!((IvdObjectCollection)this).FindItem(prod))
                return false;
            mdictionary.Remove(prod.Id);
            bool retval = mitems.RemoveItem(prod);
            if (retval && (prod.Owner == this))
                prod.InternalSetOwner(null);
            return retval;
        }
        bool IvdObjectCollection.FindItem(object item)
        {
            vdIFCProduct prod = item as vdIFCProduct;
            if (prod == null)
                return false;
            // Matches by Id, not by reference, so a different object that shares an indexed Id
            // counts as present.
            return mdictionary.ContainsKey(prod.Id);
        }
        public void RemoveAll()
        {
            // Only products owned here are detached and have their handle reset to 0; both the
            // array and the index are then emptied.
            foreach (vdIFCProduct item in this)
            {
                if ((item != null) && (item.Owner == this))
                {
                    item.InternalSetOwner(null);
                    item.Handle.InternalSetValue(0);
                }
            }
            mdictionary.Clear();
            mitems.RemoveAll();
        }
        object IvdObjectCollection.Item(int Index)
        {
            return this[Index];
        }
        int IvdObjectCollection.GetObjectRealPosition(object item)
        {
            return mitems.GetObjectRealPosition(item as vdIFCProduct);
        }
        void IvdObjectCollection.InsertAt(int Index, object item)
        {
            vdIFCProduct prod = item as vdIFCProduct;
            if (prod == null)
                return;
            // The index is validated before the duplicate check, so a bad index throws even for a
            // product already present. Valid positions run from 0 to Count inclusive.
            if (!mitems.IsValidInsertIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");
            if (((IvdObjectCollection)this).FindItem(prod))
                return;
            mdictionary.Add(prod.Id, prod);
            mitems.InsertAt(Index, prod);
            // Unlike Add, ownership is set only when this collection itself has an owner, and no
            // history entry is recorded.
            if (this.Owner != null)
                prod.InternalSetOwner(this);
        }
        void IvdObjectCollection.RemoveAt(int Index)
        {
            // Valid positions run from 0 to Count - 1. The index entry and ownership are handled
            // before the array slot is removed.
            if (!mitems.IsValidRemoveIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
            vdIFCProduct prod = this[Index];
            if (prod == null)
                return;
            mdictionary.Remove(prod.Id);
            if (prod.Owner == this)
                prod.InternalSetOwner(null);
            mitems.RemoveAt(Index);
        }
        /// <summary>
        /// These build and drop the array's own position index, which is separate from the Id
        /// dictionary.
        /// </summary>
        void IvdObjectCollection.MakeIndexDictionary()
        {
            mitems.MakeIndexDictionary();
        }
        void IvdObjectCollection.ClearIndexDictionary()
        {
            mitems.ClearIndexDictionary();
        }
        void IvdObjectCollectionAddItem.AddItem(object value)
        {
            // A value that is not a vdIFCProduct becomes null and is rejected by PureAdd, so
            // nothing is added and no error is raised.
            this.Add(value as vdIFCProduct);
        }
        void IvdClearEraseItems.ClearEraseItems()
        {
            // Products that survive are gathered first. The collection is then rebuilt through
            // Add, which rebuilds the Id index and sets the owner; undo recording is off meanwhile,
            // so undoing does not mark the survivors deleted.
            vdArray<vdIFCProduct> arr = new vdArray<vdIFCProduct>();
            foreach (vdIFCProduct prod in this)
            {
                if (prod != null)
                {
                    // Deleted products are detached only if this collection owns them, and null
                    // entries are dropped from the rebuilt collection.
                    if (prod.Deleted)
                    {
                        if (prod.Owner == this)
                            prod.InternalSetOwner(null);
                    }
                    else
                    {
                        arr.AddItem(prod);
                    }
                }
            }
            mdictionary.Clear();
            mitems.RemoveAll();
            if (Document != null)
                Document.UndoHistory.PushEnable(false);
            foreach (var el in arr)
            {
                this.Add(el);
            }
            if (Document != null)
                Document.UndoHistory.PopEnable();
        }
    }
}
