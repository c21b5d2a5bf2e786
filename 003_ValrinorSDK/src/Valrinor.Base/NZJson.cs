/*
 * Turns JSON text into plain CLR values and back, with LitJson doing the parsing and writing.
 * Reading takes two passes: ToNative walks LitJson's JsonData tree into nested dictionaries, lists
 * and primitives, then ConvertTo reshapes that tree into the asked type and hands the leaf values
 * to Convert.ChangeType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LitJson;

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
            // For JsonToObject<long[]>("[1,2]"), ToNative yields a List<object> of two ints, which
            // ConvertTo copies into a new long[] by converting each int.
            return (T)ConvertTo(ToNative(JsonMapper.ToObject(json)), typeof(T));
        }

        public static string ObjectToJson(object value)
        {
            return JsonMapper.ToJson(value);
        }

        /// <summary>
        /// Converts a parsed value to the asked type: arrays, List&lt;X&gt; and
        /// Dictionary&lt;string, X&gt; element by element, simple values through Convert.
        /// </summary>
        internal static object ConvertTo(object value, Type type)
        {
            // A value that already fits the asked type is returned as it is, so asking for object
            // or List<object> keeps the parsed tree without copying it; null passes through
            // unconverted.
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
            // A leaf such as int 3 asked as long, or double 1.5 asked as float, goes through
            // ChangeType with the invariant culture; a value that is not IConvertible throws
            // InvalidCastException.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        //==============================================================================
        // Reader
        //==============================================================================
        static object ToNative(JsonData data)
        {
            if (data == null) return null;
            if (data.IsObject)
            {
                var dict = new Dictionary<string, object>();
                foreach (string key in data.Keys)
                    dict[key] = ToNative(data[key]);
                return dict;
            }
            if (data.IsArray)
            {
                var list = new List<object>();
                for (int n = 0; n < data.Count; n++)
                    list.Add(ToNative(data[n]));
                return list;
            }
            if (data.IsString) return (string)data;
            if (data.IsBoolean) return (bool)data;
            // int is tested before long, so a whole number that fits in int comes back as int;
            // anything that reaches the end is read as double.
            if (data.IsInt) return (int)data;
            if (data.IsLong) return (long)data;
            return (double)data;
        }
    }
}
