/*
 * Holds buy and sell price entries keyed by string, plus a MaxValue. Get streams every buy entry
 * first and then every sell entry, reading both dictionaries lazily when enumerated.
 */
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component
{
    public class FullDelegateStatistics
    {
        public Dictionary<string, PriceDelegate> BuyData { get; set; } = new Dictionary<string, PriceDelegate> ();
        public Dictionary<string, PriceDelegate> SellData { get; set; } = new Dictionary<string, PriceDelegate> ();

        public int MaxValue { get; set; }

        public IEnumerable<KeyValuePair<string, PriceDelegate>> Get()
        {
            foreach (var it in BuyData) {
                yield return it;
            }
            foreach (var it in SellData) {
                yield return it;
            }
        }
    }
}
