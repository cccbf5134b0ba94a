/*
 * Merges trend-card detail rows into one row per contract and deal number, then sorts them and
 * keeps only buy or sell rows. A null input gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk.Trade
{
    internal sealed class TrendDetailInput
    {
        public string Time { get; set; }
        public string BuyDirection { get; set; }
        public double Price { get; set; }
        public double Volume { get; set; }
        public double DealPrice { get; set; }
        public double DealVolume { get; set; }
        public long DealNumber { get; set; }
        public string ContractNumber { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// 把同一合同下多滴成交在 SDK 边界合并。
    /// </summary>
    internal static class TrendCardDetailGroupingRule
    {
        public static List<TrendDetailInput> BuildRows(IEnumerable<TrendDetailInput> details)
        {
            var source = details?
                .Where(detail => detail != null)
                .ToList() ?? new List<TrendDetailInput>();

            return source
                .GroupBy(detail => string.IsNullOrWhiteSpace(detail.ContractNumber)
                    ? (Guid.NewGuid().ToString("N"), 0L)
                    : (detail.ContractNumber, detail.DealNumber))
                .Select(group =>
                {
                    // The earliest row in the group by Time, then by DealNumber, supplies every
                    // scalar field. Only Volume and DealVolume are summed; for example fills of
                    // 100 and 200 give 300.
                    var ordered = group.OrderBy(detail => detail.Time).ThenBy(detail => detail.DealNumber).ToList();
                    var first = ordered.First();
                    return new TrendDetailInput
                    {
                        Time = first.Time,
                        BuyDirection = first.BuyDirection,
                        Price = first.Price,
                        Volume = ordered.Sum(detail => detail.Volume),
                        DealPrice = first.DealPrice,
                        DealVolume = ordered.Sum(detail => detail.DealVolume),
                        DealNumber = first.DealNumber,
                        ContractNumber = first.ContractNumber,
                        Status = first.Status
                    };
                })
                .OrderBy(detail => detail.Time)
                .ThenBy(detail => detail.ContractNumber)
                .Where(detail => !string.IsNullOrWhiteSpace(detail.BuyDirection) &&
                                 (detail.BuyDirection.Contains("买") || detail.BuyDirection.Contains("卖")))
                .ToList();
        }
    }
}
