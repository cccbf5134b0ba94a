/*
 * Drains a ConcurrentBag by taking items until TryTake fails and returns them as a HashSet, so
 * duplicates collapse into one and an empty bag yields an empty set.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Weldalio.Sdk.Util
{
    public static class CollectionsHelper
    {
        public static HashSet<T> TryTakeAll<T>(this ConcurrentBag<T> deques)
        {
            HashSet<T> taskIds = new HashSet<T>();
            while (true)
            {
                T upgradeTaskId;
                if (!deques.TryTake(out upgradeTaskId))
                {
                    break;
                }
                taskIds.Add(upgradeTaskId);
            }
            return taskIds;
        }
    }
}
