namespace System.Collections.Generic
{
    /// <summary>
    /// The dictionary look-up with a fallback that .NET Framework lacks.
    /// </summary>
    internal static class CollectionExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
        {
            return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// Empties the bag, as .NET Framework's ConcurrentBag has no Clear.
        /// </summary>
        public static void Clear<T>(this System.Collections.Concurrent.ConcurrentBag<T> bag)
        {
            while (bag.TryTake(out _))
            {
                continue;
            }
        }

        /// <summary>
        /// Empties the queue, as .NET Framework's ConcurrentQueue has no Clear.
        /// </summary>
        public static void Clear<T>(this System.Collections.Concurrent.ConcurrentQueue<T> queue)
        {
            while (queue.TryDequeue(out _))
            {
                continue;
            }
        }
    }
}
