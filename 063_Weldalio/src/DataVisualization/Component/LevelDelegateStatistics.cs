/*
 * Maps fields to price entries, plus a MaxValue. Copy builds a new dictionary of PriceDelegate
 * clones, which are shallow, so lists such as OrderAmounts remain shared.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Component
{
    public class LevelDelegateStatistics
    {
        public Dictionary<Field, PriceDelegate> Data { get; set; } = new Dictionary<Field, PriceDelegate> ();

        public int MaxValue { get; set; }

        public LevelDelegateStatistics Copy()
        {
            return new LevelDelegateStatistics () {
                Data = Data.ToDictionary (it => it.Key, it => it.Value.Clone () as PriceDelegate),
                MaxValue = MaxValue,
            };
        }
    }
}
