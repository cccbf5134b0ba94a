/*
 * Turns raw candle detail inputs into the ordered, de-duplicated list that is shown.
 * CandleDetailInput is the plain carrier of one fill's time, side, price, volume, deal number,
 * contract and status.
 */
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk.Trade
{
    internal static class CandleTradeDetailDisplayRule
    {
        public static List<CandleDetailInput> BuildRows(IEnumerable<CandleDetailInput> details)
        {
            // A null sequence yields an empty list. Null entries and rows with zero or negative
            // volume are dropped before sorting.
            List<CandleDetailInput> visibleDetails = details?.Where(detail => detail != null && detail.DealVolume > 0).ToList()
                ?? new List<CandleDetailInput>();
            List<CandleDetailInput> result = new List<CandleDetailInput>();
            HashSet<(string, bool, double, double, long, string, string)> seen = new HashSet<(string, bool, double, double, long, string, string)>();

            // Sorting is by the Time string, then by deal number. For each key, the first row in
            // that order is the one kept.
            foreach (CandleDetailInput detail in visibleDetails.OrderBy(detail => detail.Time).ThenBy(detail => detail.DealNumber))
            {
                // Rows count as one only when all seven fields are equal, so a row that differs
                // only in Status survives.
                var key = (detail.Time, detail.IsBuy, detail.DealPrice, detail.DealVolume, detail.DealNumber, detail.ContractNumber, detail.Status);
                if (seen.Add(key))
                {
                    result.Add(detail);
                }
            }

            return result;
        }
    }

    internal sealed class CandleDetailInput
    {
        public string Time { get; set; }

        public bool IsBuy { get; set; }

        public double DealPrice { get; set; }

        public double DealVolume { get; set; }

        public long DealNumber { get; set; }

        public string ContractNumber { get; set; }

        public string Status { get; set; }
    }
}
