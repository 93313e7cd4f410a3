// Stand-in of the CAD host: the serialization contracts, attributes and the type Activator. Not the host itself; see README.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace VectorDraw.Serialize
{
    /// <summary>An object that writes its values to a Serializer and takes them back one field at a time.</summary>
    public interface IVDSerialise
    {
        void Serialize(Serializer serializer);
        /// <summary>False when the field is not one of this object's.</summary>
        bool DeSerialize(DeSerializer deserializer, string fieldname, object value);
    }

    /// <summary>A serializable object that is not a drawing primary (saved through the document's Activator by type name).</summary>
    public interface IvdProxySerializer : IVDSerialise
    {
    }

    /// <summary>A figure type that the host knows only through its type name.</summary>
    public interface IvdProxyFigure
    {
    }

    public interface IvdDeleted
    {
        bool Deleted { get; set; }
    }

    /// <summary>COM-visible marker of cloneable objects.</summary>
    public interface IClonable
    {
    }

    /// <summary>A value saved as one string.</summary>
    public interface IFromString
    {
        void FromString(string str);
        string ToString(Serializer serializer);
    }

    /// <summary>Base of small value objects that the serializer writes through IFromString or IVDSerialise.</summary>
    public abstract partial class BaseObject
    {
    }

    /// <summary>Property grid category.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public partial class GlobalizedCategoryAttribute : CategoryAttribute
    {
        public GlobalizedCategoryAttribute(string category) : base(category)
        {
        }
    }

    /// <summary>Marks a member as written by script serialization (nothing here reads the mark).</summary>
    [AttributeUsage(AttributeTargets.All)]
    public partial class ScriptSerializeAttribute : Attribute
    {
        public ScriptSerializeAttribute()
        {
        }
        public ScriptSerializeAttribute(object defaultValue)
        {
        }
        public bool CanUseHandleRef { get; set; }
    }

    /// <summary>Shows an object's properties expanded in a property grid.</summary>
    public partial class vdBaseObjectExpandableObjectConverter : ExpandableObjectConverter
    {
    }

    /// <summary>
    /// Creates objects by type name. Types added with AddType are found by their full name; any
    /// other type by its assembly-qualified name or in the loaded assemblies.
    /// </summary>
    public partial class Activator
    {
        readonly Dictionary<string, Type> mTypes = new Dictionary<string, Type>();

        public void AddType(Type type)
        {
            if (type != null)
                mTypes[type.FullName] = type;
        }

        /// <summary>The type saved under name (FullName or "FullName, Assembly"), or null.</summary>
        public Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            string full = name.Split(',')[0].Trim();
            Type t;
            if (mTypes.TryGetValue(full, out t))
                return t;
            t = Type.GetType(name, false);
            if (t != null)
                return t;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = a.GetType(full, false);
                if (t != null)
                    return t;
            }
            return null;
        }

        /// <summary>A new instance through the (public or not) parameterless constructor; null when there is none.</summary>
        public object CreateInstance(string name)
        {
            Type t = FindType(name);
            return t == null ? null : CreateInstance(t);
        }
        public static object CreateInstance(Type t)
        {
            ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return c == null || t.IsAbstract ? null : c.Invoke(null);
        }

        /// <summary>Number format used for saved and shown numbers (invariant: '.' decimal separator).</summary>
        public static NumberFormatInfo GetNumberFormat()
        {
            return NumberFormatInfo.InvariantInfo;
        }

        const string IfcChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

        /// <summary>
        /// The 22-character IFC GlobalId of a Guid: its 128 bits (in the Guid's textual byte order),
        /// most significant first, as one 2-bit digit followed by 21 6-bit digits of the alphabet
        /// 0-9A-Za-z_$.
        /// </summary>
        public static string EncodeGuid(Guid guid)
        {
            byte[] b = guid.ToByteArray();
            // ToByteArray stores the first three groups little-endian; put them in textual order.
            byte[] s = { b[3], b[2], b[1], b[0], b[5], b[4], b[7], b[6], b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15] };
            char[] res = new char[22];
            res[0] = IfcChars[s[0] >> 6];
            int bit = 2;
            for (int i = 1; i < 22; i++, bit += 6)
            {
                int v = 0;
                for (int k = 0; k < 6; k++)
                {
                    int p = bit + k;
                    v = (v << 1) | ((s[p >> 3] >> (7 - (p & 7))) & 1);
                }
                res[i] = IfcChars[v];
            }
            return new string(res);
        }
    }
}
