/*
 * Searches a dictionary by value to find its key, comparing values with Comparer<TValue>.Default
 * and taking either the first match or the match at zero-based position n. Matches are counted in
 * the dictionary's enumeration order, which a plain Dictionary does not promise. When nothing
 * matches, key is set to default and false is returned.
 */
using System;
using System.Collections.Generic;

namespace Selvedex.Core
{
    public static class DictionaryExtensions
    {
        public static bool TryFindKey<TKey, TValue>(this IDictionary<TKey, TValue> dict, TValue value, out TKey key) where TValue : IComparable
        {
            Comparer<TValue> valueComparer = Comparer<TValue>.Default;
            foreach (KeyValuePair<TKey, TValue> pair in dict)
            {
                if (valueComparer.Compare(pair.Value, value) == 0)
                {
                    key = pair.Key;
                    return true;
                }
            }

            key = default;
            return false;
        }

        /// <summary>
        /// Example: with values {a:1, b:2, c:1} enumerated in that order and value 1, n = 0 gives a
        /// and n = 1 gives c, while n = 2 or a negative n finds nothing.
        /// </summary>
        public static bool TryFindKey<TKey, TValue>(this IDictionary<TKey, TValue> dict, TValue value, int n, out TKey key) where TValue : IComparable
        {
            Comparer<TValue> valueComparer = Comparer<TValue>.Default;
            int nCount = 0;
            foreach (KeyValuePair<TKey, TValue> pair in dict)
            {
                if (valueComparer.Compare(pair.Value, value) == 0)
                {
                    if (n == nCount)
                    {
                        key = pair.Key;
                        return true;
                    }

                    nCount++;
                }
            }

            key = default;
            return false;
        }
    }
}
