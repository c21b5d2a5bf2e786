using System.Collections.Generic;

namespace Valrinor.Base
{
    /// <summary>
    /// An SDK object read from a dictionary that the native side (or the simulation) sent.
    /// </summary>
    public class NZObject<T0, T1>
    {
        internal readonly Dictionary<T0, T1> dictionary;

        public NZObject(Dictionary<T0, T1> dic)
        {
            this.dictionary = dic ?? new Dictionary<T0, T1>();
        }
    }

    public static class NZObjectExtensions
    {
        /// <summary>
        /// The value under key, converted to TV (a JSON whole number reads as int or long,
        /// whichever is asked); defaultValue when the key is missing or holds null.
        /// </summary>
        public static TV GetValueOrDefault<TK, TV>(this NZObject<TK, object> self, TK key, TV defaultValue)
        {
            object value;
            if (!self.dictionary.TryGetValue(key, out value) || value == null)
                return defaultValue;
            return (TV)NZJson.ConvertTo(value, typeof(TV));
        }
    }
}
