// Stand-in for MAUI's XAML compiler (part of Maui.XamlGenerator): parser for markup extensions
// such as {Binding Path, Mode=TwoWay}, {x:Reference name}, {x:Static Colors.White}, {OnPlatform iOS=1,Android=2}.
using System.Collections.Generic;
using System.Text;

namespace Maui.XamlGenerator
{
    /// <summary>A parsed markup extension: its name (with prefix), positional and named arguments.
    /// An argument value is either a string or a nested <see cref="Markup"/>.</summary>
    internal sealed class Markup
    {
        public string Name = "";
        public readonly List<object> Positional = new List<object>();
        public readonly List<KeyValuePair<string, object>> Named = new List<KeyValuePair<string, object>>();

        public string Prefix => Name.IndexOf(':') >= 0 ? Name.Substring(0, Name.IndexOf(':')) : "";
        public string LocalName => Name.IndexOf(':') >= 0 ? Name.Substring(Name.IndexOf(':') + 1) : Name;

        public object Get(string key)
        {
            foreach (var kv in Named)
                if (kv.Key == key) return kv.Value;
            return null;
        }

        /// <summary>True when the attribute value is a markup extension (and not the "{}" escape).</summary>
        public static bool IsMarkup(string value)
        {
            var v = value.TrimStart();
            return v.StartsWith("{") && !v.StartsWith("{}");
        }

        /// <summary>Removes the "{}" escape prefix from a literal attribute value.</summary>
        public static string Unescape(string value) => value.StartsWith("{}") ? value.Substring(2) : value;

        public static Markup Parse(string text)
        {
            int pos = 0;
            return ParseAt(text, ref pos);
        }

        private static Markup ParseAt(string s, ref int pos)
        {
            SkipWs(s, ref pos);
            if (pos >= s.Length || s[pos] != '{') return null;
            pos++;
            SkipWs(s, ref pos);
            var m = new Markup();
            int start = pos;
            while (pos < s.Length && !char.IsWhiteSpace(s[pos]) && s[pos] != '}' && s[pos] != ',') pos++;
            m.Name = s.Substring(start, pos - start);
            while (true)
            {
                SkipWs(s, ref pos);
                // An unterminated extension such as "{Binding Name" still comes back as the
                // extension parsed so far, with no error; MAUI's own markup expression parser
                // instead throws when the expression does not end with '}'.
                if (pos >= s.Length) return m;
                if (s[pos] == '}') { pos++; return m; }
                if (s[pos] == ',') { pos++; continue; }
                // argument: [Key=]Value
                string key = null;
                int save = pos;
                int k = pos;
                while (k < s.Length && (char.IsLetterOrDigit(s[k]) || s[k] == '_' || s[k] == '.' || s[k] == ':')) k++;
                int k2 = k;
                while (k2 < s.Length && char.IsWhiteSpace(s[k2])) k2++;
                if (k > pos && k2 < s.Length && s[k2] == '=')
                {
                    key = s.Substring(pos, k - pos);
                    pos = k2 + 1;
                    SkipWs(s, ref pos);
                }
                else pos = save;
                object value = ParseValue(s, ref pos);
                if (key == null) m.Positional.Add(value);
                else m.Named.Add(new KeyValuePair<string, object>(key, value));
            }
        }

        private static object ParseValue(string s, ref int pos)
        {
            if (pos < s.Length && s[pos] == '{' && !(pos + 1 < s.Length && s[pos + 1] == '}'))
                return ParseAt(s, ref pos);
            if (pos < s.Length && (s[pos] == '\'' || s[pos] == '"'))
            {
                char q = s[pos++];
                var sb = new StringBuilder();
                while (pos < s.Length && s[pos] != q)
                {
                    if (s[pos] == '\\' && pos + 1 < s.Length) pos++;
                    sb.Append(s[pos++]);
                }
                pos++; // closing quote
                return sb.ToString();
            }
            var b = new StringBuilder();
            int depth = 0;
            while (pos < s.Length)
            {
                char c = s[pos];
                if (depth == 0 && (c == ',' || c == '}')) break;
                if (c == '\\' && pos + 1 < s.Length) { b.Append(s[pos + 1]); pos += 2; continue; }
                if (c == '{') depth++;
                else if (c == '}') depth--;
                b.Append(c);
                pos++;
            }
            return Unescape(b.ToString().Trim());
        }

        private static void SkipWs(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }
    }
}
