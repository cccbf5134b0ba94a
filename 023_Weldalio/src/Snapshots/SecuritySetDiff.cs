using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Snapshots
{
    static class SecuritySetDiff
    {
        /// <summary>
        /// Returns securities only in the snapshot set and securities only in the streaming set.
        /// With null streaming input, the first list is the whole snapshot set and the second is
        /// empty.
        /// </summary>
        public static (IEnumerable<Security> list1, IEnumerable<Security> list2) SplitSecurityChanges(IEnumerable<Security> snapshotSecurities, IEnumerable<Security> streamingSecurities)
        {
            IEnumerable<Security> list1 = null;
            IEnumerable<Security> list2 = new List<Security>();
            if (streamingSecurities != null)
            {
                list1 = snapshotSecurities.Except(streamingSecurities);
                list2 = streamingSecurities.Except(snapshotSecurities);
            }
            if (list1 == null)
            {
                list1 = snapshotSecurities;
            }
            return (list1, list2);
        }
    }
}
