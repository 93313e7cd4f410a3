// Replacement of the IFC toolkit: STEP string escapes (decoding and encoding). Own code written from the callers in vdIFC; see README.
using System.Globalization;
using System.Text;

namespace GeometryGym.STEP
{
    public static partial class ItfStringDecoder
    {
        /// <summary>
        /// Decodes a STEP string: '' (quote), \\, \X\hh, \S\c, \X2\hhhh..\X0\, \X4\hhhhhhhh..\X0\; \P?\ code page marks are dropped.
        /// When quoted is true the text still has its surrounding quotes, which are removed.
        /// </summary>
        public static string DecodeItfString(string text, bool quoted)
        {
            if (text == null)
                return null;
            if (quoted && text.Length >= 2 && text[0] == '\'' && text[text.Length - 1] == '\'')
                text = text.Substring(1, text.Length - 2);
            if (text.IndexOf('\\') < 0 && text.IndexOf('\'') < 0)
                return text;
            StringBuilder sb = new StringBuilder(text.Length);
            int n = text.Length;
            for (int i = 0; i < n; i++)
            {
                char c = text[i];
                if (c == '\'' && i + 1 < n && text[i + 1] == '\'')
                {
                    sb.Append('\'');
                    i++;
                }
                else if (c != '\\' || i + 1 >= n)
                    sb.Append(c);
                else if (text[i + 1] == '\\')
                {
                    sb.Append('\\');
                    i++;
                }
                else if (Starts(text, i, "\\X2\\") || Starts(text, i, "\\X4\\"))
                {
                    int width = text[i + 2] == '2' ? 4 : 8;
                    int j = i + 4;
                    while (j + width <= n && text[j] != '\\')
                    {
                        int code = int.Parse(text.Substring(j, width), NumberStyles.HexNumber);
                        sb.Append(width == 4 ? ((char)code).ToString() : char.ConvertFromUtf32(code));
                        j += width;
                    }
                    i = Starts(text, j, "\\X0\\") ? j + 3 : j - 1;
                }
                else if (Starts(text, i, "\\X\\") && i + 4 < n)
                {
                    sb.Append((char)int.Parse(text.Substring(i + 3, 2), NumberStyles.HexNumber));
                    i += 4;
                }
                else if (Starts(text, i, "\\S\\") && i + 3 < n)
                {
                    sb.Append((char)(text[i + 3] + 128));
                    i += 3;
                }
                else if (text[i + 1] == 'P' && i + 3 < n && text[i + 3] == '\\')
                    i += 3;
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
        static bool Starts(string text, int at, string what)
        {
            return string.CompareOrdinal(text, at, what, 0, what.Length) == 0;
        }
        /// <summary>Encodes text as the inside of a STEP string: quotes doubled, backslashes doubled, other than printable ASCII as \X2\hhhh..\X0\.</summary>
        internal static string Encode(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length + 8);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c >= 32 && c < 127)
                {
                    if (c == '\'' || c == '\\')
                        sb.Append(c);
                    sb.Append(c);
                    continue;
                }
                sb.Append("\\X2\\");
                for (; i < text.Length && (text[i] < 32 || text[i] >= 127); i++)
                    sb.Append(((int)text[i]).ToString("X4"));
                sb.Append("\\X0\\");
                i--;
            }
            return sb.ToString();
        }
    }
}
