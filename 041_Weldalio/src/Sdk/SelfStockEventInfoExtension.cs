using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    public static class SelfStockEventInfoExtension
    {
        /// <summary>
        /// Replays the queued edits, in their order, over a copy of the list: Add and Move take the
        /// securities out and put them, in their order, at Pos (0 the head, -1 or past the end the
        /// end); Delete takes them out.
        /// </summary>
        public static List<Security> MergeBehavors(this List<Security> list, IEnumerable<SelfStockEventInfo> behaviours)
        {
            var merged = new List<Security>(list);
            foreach (var behaviour in behaviours)
            {
                var securities = behaviour.securities.Distinct().ToList();
                merged.RemoveAll(securities.Contains);
                if (behaviour.Behave == SelfBehaveType.Delete)
                {
                    continue;
                }
                var pos = behaviour.Pos < 0 || behaviour.Pos > merged.Count ? merged.Count : behaviour.Pos;
                merged.InsertRange(pos, securities);
            }
            return merged;
        }
    }
}
