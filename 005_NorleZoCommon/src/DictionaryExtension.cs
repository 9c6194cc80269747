/*
 * Dictionary helpers for upsert, add-if-missing and lookup with a default.
 */
using System.Collections;
using System.Collections.Generic;

namespace NorleZo.Common
{
    public static class DictionaryExtension
    {
        public static void AddOrUpdate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value, bool addNullValue = true)
        {
            // A null dictionary is ignored. With addNullValue false a null value is skipped, and
            // any existing entry is left as it was.
            if (dictionary == null) return;
            if (!addNullValue && value == null) return;

            if (dictionary.ContainsKey(key)) { dictionary[key] = value; }
            else { dictionary.Add(key, value); }
        }

        public static TValue AddOnlyNew<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            // An existing value wins and is returned unchanged; otherwise the given value is
            // stored and returned.
            if (dictionary.ContainsKey(key)) { return dictionary[key]; }
            else { dictionary.Add(key, value); }
            return dictionary[key];
        }

        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            // A missing key gives default(TValue) instead of a KeyNotFoundException.
            if (dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }
            return default;
        }
    }
}
