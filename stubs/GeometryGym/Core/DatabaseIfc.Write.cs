// Replacement of the IFC toolkit: writing the registered entities as an ISO 10303-21 (STEP) IFC file. Own code written from the callers in vdIFC; see README.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

namespace GeometryGym.Ifc
{
    public partial class DatabaseIfc
    {
        /// <summary>
        /// Writes the header and every registered entity, in index order, with the attributes of this database's release.
        /// An entity referred to but not registered in any database is registered (and written) then; one of another
        /// database is written $. False when the file cannot be written.
        /// </summary>
        public bool WriteIFCFile(string filename, object document)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                string view = Release == BaseClassIfc.ReleaseVersion.IFC2x3 ? "CoordinationView_V2.0" : "ReferenceView_V1.2";
                string person = Factory.Person.Name, organization = Factory.Organization.Name ?? "";
                sb.Append("ISO-10303-21;\r\nHEADER;\r\n");
                sb.Append("FILE_DESCRIPTION(('ViewDefinition [").Append(view).Append("]'),'2;1');\r\n");
                sb.Append("FILE_NAME(").Append(Text(Path.GetFileName(filename))).Append(',').Append(Text(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)));
                sb.Append(",(").Append(Text(person)).Append("),(").Append(Text(organization)).Append("),").Append(Text(vdIFC.ConstIFCValues.ToolkitName));
                sb.Append(',').Append(Text(Factory.ApplicationFullName ?? "")).Append(",'');\r\n");
                sb.Append("FILE_SCHEMA(('").Append(Release == BaseClassIfc.ReleaseVersion.IFC2x3 ? "IFC2X3" : "IFC4").Append("'));\r\nENDSEC;\r\n\r\nDATA;\r\n");
                for (int i = 0; i < mOrder.Count; i++)
                {
                    BaseClassIfc entity = mOrder[i];
                    sb.Append('#').Append(entity.Index).Append('=').Append(entity.StepName(Release)).Append('(');
                    StepMember[] members = Members(entity);
                    for (int j = 0; j < members.Length; j++)
                    {
                        if (j > 0)
                            sb.Append(',');
                        StepMember m = members[j];
                        if (m == null)
                            sb.Append('$');
                        else if (m.Literal != null)
                            sb.Append(m.Literal);
                        else
                            Write(sb, m.Get(entity), m.Type, true);
                    }
                    sb.Append(");\r\n");
                }
                sb.Append("ENDSEC;\r\n\r\nEND-ISO-10303-21;\r\n");
                File.WriteAllText(filename, sb.ToString(), Encoding.ASCII);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        static string Text(string s)
        {
            return "'" + GeometryGym.STEP.ItfStringDecoder.Encode(s) + "'";
        }

        /// <summary>A real in STEP form: always with a decimal point (1., 0.5, 1.E-05).</summary>
        internal static string Real(double d)
        {
            string s = d.ToString("R", CultureInfo.InvariantCulture);
            int e = s.IndexOf('E');
            string mantissa = e < 0 ? s : s.Substring(0, e);
            if (mantissa.IndexOf('.') < 0)
                mantissa += ".";
            return e < 0 ? mantissa : mantissa + s.Substring(e);
        }

        /// <summary>
        /// Writes one value. A value of a defined type is written with its type name (IFCLABEL('x')) where the
        /// member's declared type is a select (interface or base) rather than the value's own class.
        /// </summary>
        void Write(StringBuilder sb, object value, Type declared, bool attribute)
        {
            if (value == null)
                sb.Append('$');
            else if (value is string)
                sb.Append(Text((string)value));
            else if (value is double)
            {
                double d = (double)value;
                sb.Append(double.IsNaN(d) || double.IsInfinity(d) ? "$" : Real(d));
            }
            else if (value is int)
                sb.Append((int)value);
            else if (value is bool)
                sb.Append((bool)value ? ".T." : ".F.");
            else if (value is Enum)
                sb.Append('.').Append(value.ToString()).Append('.');
            else if (value is BaseClassIfc)
            {
                BaseClassIfc entity = (BaseClassIfc)value;
                if (entity.Database == null)
                    appendObject(entity);
                if (entity.Database == this)
                    sb.Append('#').Append(entity.Index);
                else
                    sb.Append('$');
            }
            else if (value is IfcValue)
            {
                object inner = ((IfcValue)value).Value;
                if (inner is double && (double.IsNaN((double)inner) || double.IsInfinity((double)inner)))
                    sb.Append('$');
                else if (declared == value.GetType())
                    Write(sb, inner, inner == null ? null : inner.GetType(), false);
                else
                {
                    string name = value.GetType().Name.ToUpperInvariant();
                    if (Release == BaseClassIfc.ReleaseVersion.IFC2x3 && value is IfcDateTime)
                        name = "IFCLABEL";
                    sb.Append(name).Append('(');
                    Write(sb, inner, inner == null ? null : inner.GetType(), false);
                    sb.Append(')');
                }
            }
            else if (value is byte[])
                sb.Append('"').Append(IfcSurfaceTexture.ToBinary((byte[])value)).Append('"');
            else if (value is IList)
            {
                IList list = (IList)value;
                if (list.Count == 0 && attribute)
                {
                    sb.Append('$');
                    return;
                }
                Type item = declared == null ? null : ListItemType(declared);
                sb.Append('(');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                        sb.Append(',');
                    Write(sb, list[i], item, false);
                }
                sb.Append(')');
            }
            else
                sb.Append('$');
        }
    }
}
