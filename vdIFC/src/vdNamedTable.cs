/*
 * Keeps objects in insertion order alongside a case-insensitive name index, so each can be reached
 * by position or by name. Add, Rename and Clear keep the list and the index in step, and Add
 * refuses unnamed objects, objects that already have an owner, and duplicate names. Serialization
 * writes only the entries that are not flagged deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VectorDraw.Serialize;
using VectorDraw.Generics;
using VectorDraw.Professional.vdObjects;

namespace vdIFC
{
    class vdStringEqualityComparer : IEqualityComparer<string>
    {
        /// <summary>
        /// Compares names ignoring letter case. GetHashCode lower-cases first so that names equal
        /// under Equals, such as "Wall" and "WALL", hash alike.
        /// </summary>
        public bool Equals(string x, string y) { return String.Compare(x, y, true) == 0; }
        public int GetHashCode(string obj) { return obj.ToLower().GetHashCode(); }
    }

    class vdNamedTable<T> : IVDSerialise, IvdNamedTable<T>, IEnumerable
    {
        /// <summary>
        /// The list and the dictionary hold the same objects: the list gives order and indexing,
        /// and the dictionary gives name lookup.
        /// </summary>
        vdArray<T> mList = new vdArray<T>();
        Dictionary<string, T> mdictionary = new Dictionary<string, T>(new vdStringEqualityComparer());

        public vdNamedTable() { }

        public int Count { get { return mList.Count; } }

        public IEnumerator GetEnumerator() { return mList.GetEnumerator(); }

        public T this[int index] { get { return mList[index]; } }

        public T FindName(string name)
        {
            if (mdictionary.ContainsKey(name))
                return mdictionary[name];
            // A missing name gives default(T), which is null for a reference type.
            return default(T);
        }

        public void Serialize(Serializer serializer)
        {
            // The count is written first and must match the number of _Item records that follow,
            // so both passes skip deleted entries in the same way.
            int cnt = 0;
            for (int i = 0; i < Count; i++)
            {
                IvdDeleted del = this[i] as IvdDeleted;
                if (del == null || !del.Deleted)
                    cnt++;
            }
            serializer.Serialize(cnt, "_Count");
            for (int i = 0; i < Count; i++)
            {
                IvdDeleted del = this[i] as IvdDeleted;
                if (del == null || !del.Deleted)
                    serializer.Serialize(this[i], "_Item");
            }
        }

        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (fieldname == "_Item" && value != null)
            {
                // Items read back go through Add, which rebuilds the name index and refuses
                // duplicates and objects that already have an owner. Other fields are left to the
                // list.
                Add((T)value);
                return true;
            }
            return mList.DeSerialize(deserializer, fieldname, value);
        }


        public bool Rename(T obj, string newName)
        {
            INamedObject namedobj = obj as INamedObject;
            if (namedobj == null)
                return false;
            // The object must still be indexed under its current Name. vdIFCProperties.Name
            // therefore asks for the rename before it changes its field.
            if (!mdictionary.ContainsKey(namedobj.Name))
                return false;
            // A name that already belongs to another entry is refused before the old key goes.
            T other;
            if (mdictionary.TryGetValue(newName, out other) && !ReferenceEquals(other, obj))
                return false;
            // Only the index changes, and the list position stays the same. A change of letter
            // case only, such as "Wall" to "WALL", passes the check above because the lookup finds
            // obj itself.
            mdictionary.Remove(namedobj.Name);
            mdictionary.Add(newName, obj);
            return true;
        }

        public bool Add(T obj)
        {
            if (obj == null)
                return false;
            INamedObject namedobj = obj as INamedObject;
            if (namedobj == null)
                return false;
            vdBaseObject baseObj = obj as vdBaseObject;
            if (baseObj != null)
            {
                // An object that already has an owner is refused. The caller sets ownership after
                // a successful add.
                if (baseObj.Owner != null)
                    return false;
            }
            // The check ignores letter case: with "Pset_A" present, adding "PSET_A" returns false.
            if (mdictionary.ContainsKey(namedobj.Name))
                return false;
            if (!mList.AddItem(obj))
                return false;
            mdictionary.Add(namedobj.Name, obj);
            return true;
        }
        public T Add(String name)
        {
            T res = FindName(name);
            if (res != null)
                return res;
            // T needs a public parameterless constructor.
            res = (T)typeof(T).GetConstructor(new Type[0]).Invoke(null);
            if (res != null)
            {
                INamedObject namedobj = res as INamedObject;
                if (namedobj != null)
                {
                    namedobj.Name = name;
                    // The Name setter can replace the requested name, for example a blank one with
                    // a generated name, so the name actually set is looked up again.
                    T tempObj = FindName(namedobj.Name);
                    if (tempObj != null)
                        return tempObj;
                    if (!Add(res))
                        return default(T);
                }
            }
            return res;
        }
        public void Clear()
        {
            // Each entry is detached from its owner before the list and the index are emptied.
            foreach (object obj in mList)
            {
                vdBaseObject baseObj = (T)obj as vdBaseObject;
                if (baseObj != null)
                    baseObj.InternalSetOwner(null);
            }
            mdictionary.Clear();
            mList.RemoveAll();
        }
    }

}
