// Stand-in of the CAD host: Serializer and DeSerializer, a plain XML form of IVDSerialise objects and their values. Not the host itself; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdObjects;

namespace VectorDraw.Serialize
{
    /// <summary>
    /// Writes values as &lt;f n="name" k="kind" t="type"&gt; elements. Kinds: null, s string, b bool,
    /// i int, d double, p other primitive, e enum, c Color, vx Vertex, pt gPoint, vec Vector, m Matrix,
    /// fs IFromString, str a type with FromString, list a collection with Add/AddItem, o an
    /// IVDSerialise object (its fields as children; the first time with an id), ref a repeated
    /// object.
    /// </summary>
    public partial class Serializer
    {
        XElement mCurrent;
        readonly Dictionary<object, int> mIds = new Dictionary<object, int>(RefComparer.Instance);

        internal Serializer(XElement root)
        {
            mCurrent = root;
        }

        /// <summary>Writes one field of the current object.</summary>
        public void Serialize(object value, string name)
        {
            mCurrent.Add(Write(value, name));
        }

        static string Nums(params double[] d)
        {
            return string.Join(",", Array.ConvertAll(d, x => x.ToString("R", CultureInfo.InvariantCulture)));
        }
        static string TypeName(Type t)
        {
            return t.FullName + ", " + t.Assembly.GetName().Name;
        }

        XElement Write(object v, string name)
        {
            XElement e = new XElement("f", new XAttribute("n", name ?? ""));
            string kind;
            if (v == null)
                kind = "null";
            else if (v is string)
            {
                kind = "s";
                e.Value = (string)v;
            }
            else if (v is bool)
            {
                kind = "b";
                e.Value = (bool)v ? "1" : "0";
            }
            else if (v is int)
            {
                kind = "i";
                e.Value = ((int)v).ToString(CultureInfo.InvariantCulture);
            }
            else if (v is double)
            {
                kind = "d";
                e.Value = Nums((double)v);
            }
            else if (v is Enum)
            {
                kind = "e";
                e.Add(new XAttribute("t", TypeName(v.GetType())));
                e.Value = Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
            else if (v.GetType().IsPrimitive || v is decimal || v is DateTime)
            {
                kind = "p";
                e.Add(new XAttribute("t", v.GetType().FullName));
                e.Value = v is DateTime ? ((DateTime)v).Ticks.ToString(CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            else if (v is Color)
            {
                kind = "c";
                Color c = (Color)v;
                e.Value = c.IsEmpty ? "empty" : c.ToArgb().ToString(CultureInfo.InvariantCulture);
            }
            else if (v is Vertex)
            {
                kind = "vx";
                Vertex p = (Vertex)v;
                e.Value = Nums(p.x, p.y, p.z, p.Bulge);
            }
            else if (v is Vector)
            {
                kind = "vec";
                Vector p = (Vector)v;
                e.Value = Nums(p.x, p.y, p.z);
            }
            else if (v is gPoint)
            {
                kind = "pt";
                gPoint p = (gPoint)v;
                e.Value = Nums(p.x, p.y, p.z);
            }
            else if (v is Matrix)
            {
                kind = "m";
                Matrix m = (Matrix)v;
                Vector x = m.Xdir, y = m.Ydir, z = m.Zdir;
                gPoint o = m.Offset;
                e.Value = Nums(x.x, x.y, x.z, y.x, y.y, y.z, z.x, z.y, z.z, o.x, o.y, o.z);
            }
            else if (v is IFromString)
            {
                kind = "fs";
                e.Add(new XAttribute("t", TypeName(v.GetType())));
                e.Value = ((IFromString)v).ToString(this) ?? "";
            }
            else if (v is IVDSerialise)
            {
                int id;
                if (mIds.TryGetValue(v, out id))
                {
                    kind = "ref";
                    e.Add(new XAttribute("id", id));
                }
                else
                {
                    kind = "o";
                    id = mIds.Count + 1;
                    mIds.Add(v, id);
                    e.Add(new XAttribute("t", TypeName(v.GetType())), new XAttribute("id", id));
                    XElement saved = mCurrent;
                    mCurrent = e;
                    ((IVDSerialise)v).Serialize(this);
                    mCurrent = saved;
                }
            }
            else if (v.GetType().GetMethod("FromString", new Type[] { typeof(string) }) != null)
            {
                kind = "str";
                e.Add(new XAttribute("t", TypeName(v.GetType())));
                e.Value = v.ToString();
            }
            else if (v is IEnumerable && DeSerializer.AddMethod(v.GetType()) != null)
            {
                kind = "list";
                e.Add(new XAttribute("t", TypeName(v.GetType())));
                foreach (object item in (IEnumerable)v)
                    e.Add(Write(item, ""));
            }
            else
                kind = "null";
            e.Add(new XAttribute("k", kind));
            return e;
        }

        sealed class RefComparer : IEqualityComparer<object>
        {
            internal static readonly RefComparer Instance = new RefComparer();
            public new bool Equals(object a, object b)
            {
                return ReferenceEquals(a, b);
            }
            public int GetHashCode(object o)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
            }
        }
    }

    /// <summary>
    /// Reads what Serializer wrote: creates each object through the document's Activator by type
    /// name and hands it its fields in the saved order. Actions added with AddFixup run once the
    /// whole tree is read (to resolve names against the document's tables).
    /// </summary>
    public partial class DeSerializer
    {
        readonly Dictionary<int, object> mObjects = new Dictionary<int, object>();
        readonly List<Action> mFixups = new List<Action>();

        internal DeSerializer(vdDocument document)
        {
            Document = document;
        }
        /// <summary>The document being read, or null.</summary>
        public vdDocument Document { get; private set; }

        public void AddFixup(Action action)
        {
            mFixups.Add(action);
        }
        internal void RunFixups()
        {
            foreach (Action a in mFixups)
                a();
            mFixups.Clear();
        }

        /// <summary>A new object holding what src saves: written and read back.</summary>
        internal static IVDSerialise Copy(IVDSerialise src, vdDocument document)
        {
            XElement e = new XElement("f");
            new Serializer(e).Serialize(src, "");
            DeSerializer d = new DeSerializer(document);
            object ret = d.Read(e.Element("f"));
            d.RunFixups();
            return (IVDSerialise)ret;
        }

        Activator Activator
        {
            get { return Document != null ? Document.Activator : sDefault; }
        }
        static readonly Activator sDefault = new Activator();

        /// <summary>Hands every field element under parent to obj.</summary>
        internal void ReadFields(IVDSerialise obj, XElement parent)
        {
            foreach (XElement f in parent.Elements("f"))
                obj.DeSerialize(this, (string)f.Attribute("n"), Read(f));
        }

        internal static MethodInfo AddMethod(Type t)
        {
            foreach (string n in new[] { "AddItem", "Add" })
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                    if (mi.Name == n && mi.GetParameters().Length == 1)
                        return mi;
            return null;
        }
        static double[] Nums(string s)
        {
            string[] parts = s.Split(',');
            double[] r = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                r[i] = double.Parse(parts[i], CultureInfo.InvariantCulture);
            return r;
        }

        internal object Read(XElement e)
        {
            string k = (string)e.Attribute("k");
            string s = e.Value;
            string t = (string)e.Attribute("t");
            switch (k)
            {
                case "s":
                    return s;
                case "b":
                    return s == "1";
                case "i":
                    return int.Parse(s, CultureInfo.InvariantCulture);
                case "d":
                    return double.Parse(s, CultureInfo.InvariantCulture);
                case "p":
                    {
                        Type pt = Type.GetType(t);
                        return pt == typeof(DateTime) ? (object)new DateTime(long.Parse(s, CultureInfo.InvariantCulture)) : Convert.ChangeType(s, pt, CultureInfo.InvariantCulture);
                    }
                case "e":
                    {
                        Type et = Activator.FindType(t);
                        long l = long.Parse(s, CultureInfo.InvariantCulture);
                        return et == null ? (object)(int)l : Enum.ToObject(et, l);
                    }
                case "c":
                    return s == "empty" ? Color.Empty : Color.FromArgb(int.Parse(s, CultureInfo.InvariantCulture));
                case "pt":
                    {
                        double[] d = Nums(s);
                        return new gPoint(d[0], d[1], d[2]);
                    }
                case "vx":
                    {
                        double[] d = Nums(s);
                        return new Vertex(d[0], d[1], d[2], d[3]);
                    }
                case "vec":
                    {
                        double[] d = Nums(s);
                        return new Vector(d[0], d[1], d[2]);
                    }
                case "m":
                    {
                        double[] d = Nums(s);
                        Matrix m = new Matrix();
                        m.Xdir = new Vector(d[0], d[1], d[2]);
                        m.Ydir = new Vector(d[3], d[4], d[5]);
                        m.Zdir = new Vector(d[6], d[7], d[8]);
                        m.Offset = new gPoint(d[9], d[10], d[11]);
                        return m;
                    }
                case "fs":
                    {
                        IFromString o = Activator.CreateInstance(t) as IFromString;
                        if (o != null)
                            o.FromString(s);
                        return o;
                    }
                case "str":
                    {
                        object o = Activator.CreateInstance(t);
                        if (o != null)
                            o.GetType().GetMethod("FromString", new Type[] { typeof(string) }).Invoke(o, new object[] { s });
                        return o;
                    }
                case "list":
                    {
                        object o = Activator.CreateInstance(t);
                        MethodInfo add = o == null ? null : AddMethod(o.GetType());
                        if (add == null)
                            return null;
                        foreach (XElement item in e.Elements("f"))
                            add.Invoke(o, new object[] { Read(item) });
                        return o;
                    }
                case "ref":
                    {
                        object o;
                        mObjects.TryGetValue((int)e.Attribute("id"), out o);
                        return o;
                    }
                case "o":
                    {
                        IVDSerialise o = Activator.CreateInstance(t) as IVDSerialise;
                        if (o == null)
                            return null;
                        mObjects[(int)e.Attribute("id")] = o;
                        ReadFields(o, e);
                        return o;
                    }
                default:
                    return null;
            }
        }
    }
}
