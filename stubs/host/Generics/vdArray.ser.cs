// Stand-in of the CAD host: how vdArray<T> reads back the items a collection serialized. Not the host itself; see README.
using System;
using VectorDraw.Serialize;

namespace VectorDraw.Generics
{
    public partial class vdArray<T>
    {
        /// <summary>Takes the "_Count" and "_Item" fields a collection writes: each item value is appended. False for other fields.</summary>
        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (fieldname == "_Count")
            {
                if (value is int)
                    Capacity = Math.Max(Capacity, (int)value);
                return true;
            }
            if (fieldname != "_Item")
                return false;
            if (value is T || value == null && default(T) == null)
                Add((T)value);
            return true;
        }
    }
}
