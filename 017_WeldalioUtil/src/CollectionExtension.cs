using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Weldalio.Util
{
    /// <summary>
    /// Collection helpers that the context's ICollectionExtension hands on to.
    /// </summary>
    public static class CollectionExtension
    {
        /// <summary>
        /// Adds each item of source that dest does not hold yet (nor an earlier item of source);
        /// true when something was added.
        /// </summary>
        public static bool TryAddWithoutDuplicates<T>(this ICollection<T> dest, IEnumerable<T> source)
        {
            bool added = false;
            foreach (var item in source)
            {
                added |= TryAddWithoutDuplicates(dest, item);
            }
            return added;
        }

        /// <summary>
        /// Adds source when dest does not hold it yet; true when it was added.
        /// </summary>
        public static bool TryAddWithoutDuplicates<T>(this ICollection<T> dest, T source)
        {
            if (dest.Contains(source))
            {
                return false;
            }
            dest.Add(source);
            return true;
        }

        /// <summary>
        /// Empties the bag into a set.
        /// </summary>
        public static HashSet<T> TryTakeAll<T>(this ConcurrentBag<T> deques)
        {
            var all = new HashSet<T>();
            while (deques.TryTake(out var item))
            {
                all.Add(item);
            }
            return all;
        }
    }
}
