/*
 * Lazy per-item side effect: action runs on each item only as the result is enumerated, and runs
 * again on every re-enumeration.
 */
using System;
using System.Collections.Generic;

namespace NorleZo.Common
{
    public static class ExtensionIEnumerable
    {
        public static IEnumerable<T> ForAll<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T item in enumeration)
            {
                action(item);
                yield return item;
            }
        }
    }
}
