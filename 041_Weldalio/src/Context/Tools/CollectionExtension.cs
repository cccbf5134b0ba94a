/*
 * A singleton that exposes collection helpers through ICollectionExtension. Its methods forward to
 * static helpers, and the factory method builds a BulkObservableCollection and returns it typed as
 * its interface.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using Weldalio.Context.Tools;
using Weldalio.Util;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class CollectionExtension : Singleton<CollectionExtension>, ICollectionExtension
    {
        /// <summary>
        /// Each member forwards to Weldalio.Util.CollectionExtension, so this singleton exposes
        /// those helpers through ICollectionExtension.
        /// </summary>
        public bool TryAddWithoutDuplicates<T>(ICollection<T> dest, IEnumerable<T> source)
        {
            return Weldalio.Util.CollectionExtension.TryAddWithoutDuplicates(dest, source);
        }

        public bool TryAddWithoutDuplicates<T>(ICollection<T> dest, T source)
        {
            return Weldalio.Util.CollectionExtension.TryAddWithoutDuplicates(dest, source);
        }

        public HashSet<T> TryTakeAll<T>(ConcurrentBag<T> deques)
        {
            // This call goes to Weldalio.Sdk.Util.CollectionsHelper, not to
            // Weldalio.Util.CollectionExtension like the two add overloads.
            return Weldalio.Sdk.Util.CollectionsHelper.TryTakeAll(deques);
        }

        public IBulkObservableCollection<T> CreateBulkObservableCollection<T>()
        {
            // Each call returns a new, empty collection that is not shared with earlier callers.
            return new BulkObservableCollection<T>();
        }
    }
}
