using System.Collections.Generic;

namespace Weldalio.Util
{
    /// <summary>
    /// Adds to a collection only what it does not hold yet.
    /// </summary>
    public static class CollectionExtension
    {
        /// <summary>
        /// True when at least one item of source was added.
        /// </summary>
        public static bool TryAddWithoutDuplicates<T>(this ICollection<T> dest, IEnumerable<T> source)
        {
            bool added = false;
            if (dest == null || source == null)
            {
                return false;
            }
            foreach (T item in source)
            {
                added |= TryAddWithoutDuplicates(dest, item);
            }
            return added;
        }

        /// <summary>
        /// True when source was not in dest and was added.
        /// </summary>
        public static bool TryAddWithoutDuplicates<T>(this ICollection<T> dest, T source)
        {
            if (dest == null || dest.Contains(source))
            {
                return false;
            }
            dest.Add(source);
            return true;
        }

        /// <summary>
        /// True when key was not in dest and was added with value (the dictionary's own TryAdd,
        /// which .NET Framework lacks).
        /// </summary>
        public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dest, TKey key, TValue value)
        {
            if (dest.ContainsKey(key))
            {
                return false;
            }
            dest.Add(key, value);
            return true;
        }
    }
}
