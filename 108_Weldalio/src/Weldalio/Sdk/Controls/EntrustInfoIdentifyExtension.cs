using System;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// Identifies a user's order in the order queue: same volume, placed within the search window.
    /// </summary>
    public static class EntrustInfoIdentifyExtension
    {
        public static (IOrderLevelItem Record, long Offset)? FirstOrDefault(this IDelegateIndex index, EntrustSimpleItem item)
        {
            return index.FirstOrDefault(item.WTAmount, item.WTTime);
        }

        /// <summary>
        /// The order's time lies from <paramref name="from"/> to <paramref name="window_seconds"/>
        /// seconds later, both ends included (DelegateIndex's rule); MatchAny accepts any time.
        /// </summary>
        public static bool IsTimeMatch(this IOrderLevelItem record, DateTime from, int window_seconds)
        {
            if (from == DelegateSearchIndexConst.MatchAny)
            {
                return true;
            }
            return record.Time >= from && record.Time <= from.AddSeconds(window_seconds);
        }
    }
}
