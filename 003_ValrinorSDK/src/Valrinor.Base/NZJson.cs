using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Valrinor.Base
{
    /// <summary>
    /// JSON for the broker's messages: objects become Dictionary&lt;string, object&gt;, arrays
    /// List&lt;object&gt;, whole numbers int (long when too big), other numbers double.
    /// </summary>
    public static class NZJson
    {
        public static T JsonToObject<T>(string json)
        {
            int i = 0;
            object value = ParseValue(json, ref i);
            SkipSpace(json, ref i);
            if (i != json.Length)
                throw new FormatException("NZJson : unexpected text at " + i);
            return (T)ConvertTo(value, typeof(T));
        }

        public static string ObjectToJson(object value)
        {
            var sb = new StringBuilder();
            Write(sb, value);
            return sb.ToString();
        }

        /// <summary>
        /// Converts a parsed value to the asked type: arrays, List&lt;X&gt; and
        /// Dictionary&lt;string, X&gt; element by element, simple values through Convert.
        /// </summary>
        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type.IsArray && value is IList arrayItems)
            {
                var array = Array.CreateInstance(type.GetElementType(), arrayItems.Count);
                for (int n = 0; n < arrayItems.Count; n++)
                    array.SetValue(ConvertTo(arrayItems[n], type.GetElementType()), n);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is IList listItems)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in listItems)
                    list.Add(ConvertTo(item, type.GetGenericArguments()[0]));
                return list;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>) && value is IDictionary entries)
            {
                var dict = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in entries)
                    dict[ConvertTo(e.Key, type.GetGenericArguments()[0])] = ConvertTo(e.Value, type.GetGenericArguments()[1]);
                return dict;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        //==============================================================================
        // Reader
        //==============================================================================
        static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        static object ParseValue(string s, ref int i)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length) throw new FormatException("NZJson : unexpected end");
            char c = s[i];
            if (c == '{')
            {
                var dict = new Dictionary<string, object>();
                i++;
                SkipSpace(s, ref i);
                if (s[i] == '}') { i++; return dict; }
                while (true)
                {
                    SkipSpace(s, ref i);
                    string key = ParseString(s, ref i);
                    SkipSpace(s, ref i);
                    Expect(s, ref i, ':');
                    dict[key] = ParseValue(s, ref i);
                    SkipSpace(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    Expect(s, ref i, '}');
                    return dict;
                }
            }
            if (c == '[')
            {
                var list = new List<object>();
                i++;
                SkipSpace(s, ref i);
                if (s[i] == ']') { i++; return list; }
                while (true)
                {
                    list.Add(ParseValue(s, ref i));
                    SkipSpace(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    Expect(s, ref i, ']');
                    return list;
                }
            }
            if (c == '"') return ParseString(s, ref i);
            if (Word(s, ref i, "true")) return true;
            if (Word(s, ref i, "false")) return false;
            if (Word(s, ref i, "null")) return null;
            return ParseNumber(s, ref i);
        }

        static void Expect(string s, ref int i, char c)
        {
            if (i >= s.Length || s[i] != c) throw new FormatException("NZJson : '" + c + "' expected at " + i);
            i++;
        }

        static bool Word(string s, ref int i, string word)
        {
            if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0) return false;
            i += word.Length;
            return true;
        }

        static string ParseString(string s, ref int i)
        {
            Expect(s, ref i, '"');
            var sb = new StringBuilder();
            while (s[i] != '"')
            {
                char c = s[i++];
                if (c != '\\') { sb.Append(c); continue; }
                c = s[i++];
                switch (c)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
                        i += 4;
                        break;
                    default: sb.Append(c); break;
                }
            }
            i++;
            return sb.ToString();
        }

        static object ParseNumber(string s, ref int i)
        {
            int start = i;
            while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
            string text = s.Substring(start, i - start);
            if (text.Length == 0) throw new FormatException("NZJson : value expected at " + start);
            int n;
            long l;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) return n;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        //==============================================================================
        // Writer
        //==============================================================================
        static void Write(StringBuilder sb, object value)
        {
            if (value == null) sb.Append("null");
            else if (value is string str) WriteString(sb, str);
            else if (value is bool b) sb.Append(b ? "true" : "false");
            else if (value is IDictionary dict)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in dict)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteString(sb, Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                    sb.Append(':');
                    Write(sb, e.Value);
                }
                sb.Append('}');
            }
            else if (value is IEnumerable items)
            {
                sb.Append('[');
                bool first = true;
                foreach (var item in items)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, item);
                }
                sb.Append(']');
            }
            else if (value is Enum) WriteString(sb, value.ToString());
            else if (value is IFormattable f && !(value is char)) sb.Append(f.ToString(null, CultureInfo.InvariantCulture));
            else WriteString(sb, value.ToString());
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
