// Stand-in of the CAD host: the generic list vdArray<T> and IItemTypeCollection. Not the host itself; see README.
using System;
using System.Collections.Generic;

namespace VectorDraw.Generics
{
    /// <summary>A List&lt;T&gt; with the host's collection method names.</summary>
    public partial class vdArray<T> : List<T>
    {
        public vdArray()
        {
        }
        public vdArray(IEnumerable<T> items) : base(items)
        {
        }
        public bool AddItem(T item)
        {
            Add(item);
            return true;
        }
        public bool RemoveItem(T item)
        {
            return Remove(item);
        }
        public void RemoveAll()
        {
            Clear();
        }
        public void InsertAt(int index, T item)
        {
            Insert(index, item);
        }
        /// <summary>The last item, or default when empty.</summary>
        public T last()
        {
            return Count == 0 ? default(T) : this[Count - 1];
        }
        public int GetObjectRealPosition(T item)
        {
            return IndexOf(item);
        }
        public bool IsValidInsertIndex(int index)
        {
            return index >= 0 && index <= Count;
        }
        public bool IsValidRemoveIndex(int index)
        {
            return index >= 0 && index < Count;
        }
        /// <summary>Plain: lookups always scan the list, so there is no index to build or clear.</summary>
        public void MakeIndexDictionary()
        {
        }
        public void ClearIndexDictionary()
        {
        }
    }

    /// <summary>A collection that tells the type of its items.</summary>
    public interface IItemTypeCollection
    {
        Type ItemType { get; }
    }
}
