/*
 * Works out which securities are new and which are dropped between the snapshot set and the
 * current streaming set, using lazy Except set differences.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Snapshots
{
    static class SecuritySetDiff
    {
        public static (IEnumerable<Security> added, IEnumerable<Security> removed) SplitSecurityChanges(IEnumerable<Security> snapshotSecurities, IEnumerable<Security> streamingSecurities)
        {
            IEnumerable<Security> added = null;
            IEnumerable<Security> removed = new List<Security>();
            // With no streaming set, every snapshot security counts as added and the removed list
            // is empty; otherwise {A, B} against {B, C} gives added {A} and removed {C}, with
            // duplicates dropped.
            if (streamingSecurities != null)
            {
                added = snapshotSecurities.Except(streamingSecurities);
                removed = streamingSecurities.Except(snapshotSecurities);
            }
            if (added == null)
            {
                added = snapshotSecurities;
            }
            return (added, removed);
        }
    }
}
