// Replacement of the IFC toolkit: reading an ISO 10303-21 (STEP) IFC file into entities by reflection on their STEP attributes. Own code written from the callers in vdIFC; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace GeometryGym.Ifc
{
    public partial class DatabaseIfc
    {
        sealed class StepRef { public int Id; }
        sealed class StepEnum { public string Name; public override string ToString() { return Name; } }
        sealed class StepTyped { public string Name; public object Value; }
        static readonly object Derived = new object();

        /// <summary>
        /// Reads the file: the header's schema gives the release; every entity whose name has a class is created
        /// and given its attributes, references are resolved, then each entity initializes its inverse relations.
        /// </summary>
        public bool ReadIFCFile(string filename, object document)
        {
            string text = File.ReadAllText(filename);
            Match schema = Regex.Match(text, @"FILE_SCHEMA\s*\(\s*\(\s*'([^']*)'", RegexOptions.IgnoreCase);
            mFILE_SCHEMA = schema.Success ? schema.Groups[1].Value.Trim() : "";
            // Every schema that does not start with IFC2X, IFC4X3 included, is read here as IFC4.
            // GeometryGym itself keeps later releases such as IFC4X1 and IFC4X3 apart.
            Release = mFILE_SCHEMA.ToUpperInvariant().StartsWith("IFC2X") ? BaseClassIfc.ReleaseVersion.IFC2x3 : BaseClassIfc.ReleaseVersion.IFC4;

            int header = text.IndexOf("ENDSEC", StringComparison.OrdinalIgnoreCase);
            Match data = new Regex(@"\bDATA\s*;").Match(text, Math.Max(header, 0));
            if (!data.Success)
                return false;
            Dictionary<BaseClassIfc, List<object>> attributes = new Dictionary<BaseClassIfc, List<object>>();
            StepParser parser = new StepParser(text, data.Index + data.Length);
            int id;
            string name;
            List<object> args;
            while (parser.NextInstance(out id, out name, out args))
            {
                BaseClassIfc entity = Create(name);
                if (entity == null)
                    continue;
                entity.Index = id;
                entity.Database = this;
                mEntities[id] = entity;
                attributes[entity] = args;
                mNextIndex = Math.Max(mNextIndex, id + 1);
            }
            mOrder.AddRange(mEntities.Values.OrderBy(e => e.Index));
            foreach (BaseClassIfc entity in mOrder)
            {
                List<object> values = attributes[entity];
                StepMember[] members = Members(entity);
                for (int i = 0; i < members.Length && i < values.Count; i++)
                {
                    if (members[i] == null || !members[i].CanSet)
                        continue;
                    object value = Convert(values[i], members[i].Type);
                    if (value != null)
                        members[i].Set(entity, value);
                }
            }
            foreach (BaseClassIfc entity in mOrder)
                entity.Initialize();
            Project = mOrder.OfType<IfcProject>().FirstOrDefault();
            Factory.ReadFrom(Project != null && Project.OwnerHistory != null ? Project.OwnerHistory : mOrder.OfType<IfcOwnerHistory>().FirstOrDefault());
            ReadUnits();
            return true;
        }

        static Dictionary<string, Type> mEntityTypes, mValueTypes;
        static void FindTypes()
        {
            if (mEntityTypes != null)
                return;
            Dictionary<string, Type> entities = new Dictionary<string, Type>(), values = new Dictionary<string, Type>();
            foreach (Type t in typeof(DatabaseIfc).Assembly.GetTypes())
            {
                if (t.Namespace != "GeometryGym.Ifc" || t.IsAbstract || t.IsInterface)
                    continue;
                if (t.IsSubclassOf(typeof(BaseClassIfc)))
                    entities[t.Name.ToUpperInvariant()] = t;
                else if (typeof(IfcValue).IsAssignableFrom(t))
                    values[t.Name.ToUpperInvariant()] = t;
            }
            mValueTypes = values;
            mEntityTypes = entities;
        }

        /// <summary>
        /// The entity for a STEP name, or null when no class has it. Subtypes that add no attribute
        /// (...STANDARDCASE, ...ELEMENTEDCASE) are read as their supertype, and type objects without a class
        /// (...TYPE but not a relation, IFCDOORSTYLE, IFCWINDOWSTYLE) as IfcTypeProduct, whose attributes lead theirs.
        /// </summary>
        static BaseClassIfc Create(string name)
        {
            FindTypes();
            Type type;
            if (!mEntityTypes.TryGetValue(name, out type))
            {
                string baseName = Regex.Replace(name, "(STANDARDCASE|ELEMENTEDCASE)$", "");
                if (!mEntityTypes.TryGetValue(baseName, out type) && (name.EndsWith("TYPE") && !name.StartsWith("IFCREL") || name == "IFCDOORSTYLE" || name == "IFCWINDOWSTYLE"))
                    type = typeof(IfcTypeProduct);
            }
            return type == null ? null : (BaseClassIfc)System.Activator.CreateInstance(type, true);
        }

        /// <summary>A field or property named by StepAttributes; Literal holds a fixed value ("*" or an enumeration) that is written as is.</summary>
        internal sealed class StepMember
        {
            public FieldInfo Field;
            public PropertyInfo Property;
            public Type Type;
            public string Literal;
            public bool CanSet { get { return Field != null || (Property != null && Property.GetSetMethod(true) != null); } }
            public object Get(object o) { return Field != null ? Field.GetValue(o) : Property.GetValue(o, null); }
            public void Set(object o, object v)
            {
                if (Field != null)
                    Field.SetValue(o, v);
                else
                    Property.SetValue(o, v, null);
            }
        }
        static readonly Dictionary<Type, StepMember[]>[] mMembers = { new Dictionary<Type, StepMember[]>(), new Dictionary<Type, StepMember[]>() };

        /// <summary>The members of the entity's STEP attributes for this database's release (null for an attribute not kept).</summary>
        internal StepMember[] Members(BaseClassIfc entity)
        {
            Dictionary<Type, StepMember[]> cache = mMembers[(int)Release];
            Type type = entity.GetType();
            StepMember[] result;
            if (cache.TryGetValue(type, out result))
                return result;
            string[] names = entity.StepAttributes(Release) ?? new string[0];
            result = new StepMember[names.Length];
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (int i = 0; i < names.Length; i++)
            {
                string n = names[i];
                if (string.IsNullOrEmpty(n))
                    continue;
                if (n == "*" || n.StartsWith("."))
                {
                    result[i] = new StepMember { Literal = n };
                    continue;
                }
                for (Type t = type; t != null && result[i] == null; t = t.BaseType)
                {
                    FieldInfo f = t.GetField(n, flags);
                    PropertyInfo p = f == null ? t.GetProperty(n, flags) : null;
                    if (f != null)
                        result[i] = new StepMember { Field = f, Type = f.FieldType };
                    else if (p != null)
                        result[i] = new StepMember { Property = p, Type = p.PropertyType };
                }
                if (result[i] == null)
                    throw new MissingMemberException(type.Name, n);
            }
            cache[type] = result;
            return result;
        }

        static Type ListItemType(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        /// <summary>Converts a parsed STEP value to the member type; null when it does not fit.</summary>
        object Convert(object value, Type t)
        {
            if (value == null || value == Derived)
                return null;
            t = Nullable.GetUnderlyingType(t) ?? t;
            bool valueType = typeof(IfcValue).IsAssignableFrom(t) || t == typeof(object);
            StepTyped typed = value as StepTyped;
            if (typed != null)
            {
                if (!valueType)
                    return Convert(typed.Value, t);
                object v = CreateValue(typed.Name, typed.Value);
                return v != null && t.IsInstanceOfType(v) ? v : null;
            }
            StepEnum e = value as StepEnum;
            if (t == typeof(string))
                return value as string;
            if (t == typeof(byte[]))
                return value is string ? IfcSurfaceTexture.FromBinary((string)value) : null;
            if (t == typeof(double))
                return value is double || value is int ? (object)System.Convert.ToDouble(value) : null;
            if (t == typeof(int))
                return value is int ? value : value is double ? (object)(int)Math.Round((double)value) : null;
            if (t == typeof(bool))
                return e != null && (e.Name == "T" || e.Name == "F") ? (object)(e.Name == "T") : null;
            if (t.IsEnum)
            {
                if (e == null)
                    return null;
                try
                {
                    return Enum.Parse(t, e.Name, true);
                }
                catch (ArgumentException)
                {
                    return System.Activator.CreateInstance(t);
                }
            }
            List<object> list = value as List<object>;
            Type itemType = ListItemType(t);
            if (itemType != null)
            {
                if (list == null)
                    return null;
                IList result = (IList)System.Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    object v = Convert(item, itemType);
                    if (v != null)
                        result.Add(v);
                }
                return result;
            }
            StepRef r = value as StepRef;
            if (r != null)
            {
                BaseClassIfc entity = this[r.Id];
                return t.IsInstanceOfType(entity) ? entity : null;
            }
            if (valueType && !t.IsAbstract && !t.IsInterface)
                return CreateValue(t, value);
            return null;
        }

        /// <summary>A value of the class named (IFCLABEL -> IfcLabel); one of no class keeps its raw value.</summary>
        IfcValue CreateValue(string name, object value)
        {
            FindTypes();
            Type type;
            if (mValueTypes.TryGetValue(name, out type))
                return CreateValue(type, value);
            StepEnum e = value as StepEnum;
            if (e != null && (e.Name == "T" || e.Name == "F"))
                value = e.Name == "T";
            return new IfcOtherValue(value);
        }
        /// <summary>A value of the class through its one-parameter constructor that accepts the value.</summary>
        IfcValue CreateValue(Type type, object value)
        {
            foreach (ConstructorInfo ctor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] parameters = ctor.GetParameters();
                if (parameters.Length != 1)
                    continue;
                object arg = Convert(value, parameters[0].ParameterType);
                if (arg != null)
                    return ctor.Invoke(new object[] { arg }) as IfcValue;
            }
            return null;
        }

        /// <summary>Splits the DATA section into instances and their parameters.</summary>
        sealed class StepParser
        {
            readonly string s;
            int p;
            public StepParser(string text, int start) { s = text; p = start; }

            void Skip()
            {
                while (p < s.Length)
                {
                    if (char.IsWhiteSpace(s[p]))
                        p++;
                    else if (s[p] == '/' && p + 1 < s.Length && s[p + 1] == '*')
                    {
                        int end = s.IndexOf("*/", p + 2, StringComparison.Ordinal);
                        p = end < 0 ? s.Length : end + 2;
                    }
                    else
                        break;
                }
            }
            string Word()
            {
                int start = p;
                while (p < s.Length && (char.IsLetterOrDigit(s[p]) || s[p] == '_'))
                    p++;
                return s.Substring(start, p - start).ToUpperInvariant();
            }

            /// <summary>The next "#id=NAME(...);" (instances of other forms are passed over); false at ENDSEC or the end.</summary>
            public bool NextInstance(out int id, out string name, out List<object> args)
            {
                while (true)
                {
                    id = 0;
                    name = null;
                    args = null;
                    Skip();
                    if (p >= s.Length || s[p] != '#')
                        return false;
                    p++;
                    id = int.Parse(Word(), CultureInfo.InvariantCulture);
                    Skip();
                    p++; // '='
                    Skip();
                    if (s[p] != '(')
                    {
                        name = Word();
                        Skip();
                        args = Value() as List<object>;
                    }
                    else
                        Value();
                    Skip();
                    if (p < s.Length && s[p] == ';')
                        p++;
                    if (name != null && args != null)
                        return true;
                }
            }

            object Value()
            {
                Skip();
                char c = s[p];
                switch (c)
                {
                    case '$':
                        p++;
                        return null;
                    case '*':
                        p++;
                        return Derived;
                    case '#':
                        p++;
                        return new StepRef { Id = int.Parse(Word(), CultureInfo.InvariantCulture) };
                    case '.':
                        {
                            int end = s.IndexOf('.', p + 1);
                            string n = s.Substring(p + 1, end - p - 1).Trim().ToUpperInvariant();
                            p = end + 1;
                            return new StepEnum { Name = n };
                        }
                    case '\'':
                        {
                            int start = ++p;
                            while (true)
                            {
                                int q = s.IndexOf('\'', p);
                                if (q < 0)
                                    throw new FormatException("Unterminated string");
                                if (q + 1 < s.Length && s[q + 1] == '\'')
                                    p = q + 2;
                                else
                                {
                                    p = q + 1;
                                    return GeometryGym.STEP.ItfStringDecoder.DecodeItfString(s.Substring(start, q - start), false);
                                }
                            }
                        }
                    case '"':
                        {
                            int end = s.IndexOf('"', p + 1);
                            string binary = s.Substring(p + 1, end - p - 1);
                            p = end + 1;
                            return binary;
                        }
                    case '(':
                        {
                            p++;
                            List<object> list = new List<object>();
                            Skip();
                            if (s[p] == ')')
                            {
                                p++;
                                return list;
                            }
                            while (true)
                            {
                                list.Add(Value());
                                Skip();
                                if (s[p++] == ')')
                                    return list;
                            }
                        }
                }
                if (char.IsLetter(c))
                {
                    string n = Word();
                    List<object> inner = Value() as List<object>;
                    return new StepTyped { Name = n, Value = inner != null && inner.Count == 1 ? inner[0] : inner };
                }
                int begin = p;
                while (p < s.Length && "+-.0123456789eE".IndexOf(s[p]) >= 0)
                    p++;
                string number = s.Substring(begin, p - begin);
                if (number.IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
                {
                    int i;
                    if (int.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                        return i;
                }
                return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }
    }
}
