/*
 * Merges, filters and date-selects cached rows of today's trades before they are written or
 * loaded. MergeForWrite works like an upsert: a row is only compared with rows that share its
 * Code, Market and TradeDate. Within that set, a row judged the same trade replaces the old one,
 * an exact copy is dropped, and anything else is appended. ReadForDate and SelectFallbackForLoad
 * only filter by trade date. Both duplicate checks read deal numbers through NormalizeDealNumber,
 * so blank and non-positive deal numbers count as one value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk.Trade;

/// <summary>
/// 今日成交落地缓存的合并规则。
/// </summary>
public static class TodayBsCachePolicy
{
    /// <summary>
    /// Existing rows keep their order and nulls are dropped. Rows added from incoming join the list
    /// being scanned, so a later incoming row can replace or match an earlier incoming row too.
    /// Null arguments act as empty sequences.
    /// </summary>
    public static List<TodayBsCacheRow> MergeForWrite(
        IEnumerable<TodayBsCacheRow> existing,
        IEnumerable<TodayBsCacheRow> incoming)
    {
        var result = new List<TodayBsCacheRow>();
        if (existing != null)
        {
            result.AddRange(existing.Where(row => row != null));
        }

        foreach (var next in incoming ?? Enumerable.Empty<TodayBsCacheRow>())
        {
            if (next == null)
            {
                continue;
            }

            var replaced = false;
            var identical = false;
            for (var i = 0; i < result.Count; i++)
            {
                var current = result[i];
                if (current.Code != next.Code ||
                    current.Market != next.Market ||
                    current.TradeDate != next.TradeDate)
                {
                    continue;
                }

                // The SureSame check runs before the exact-copy check, so a pair that passes both
                // is replaced by the newer row rather than skipped. The first matching row ends
                // the scan.
                if (IsSureSame(current, next))
                {
                    result[i] = next;
                    replaced = true;
                    break;
                }

                if (IsFullyIdentical(current, next))
                {
                    identical = true;
                    break;
                }
            }

            if (!replaced && !identical)
            {
                result.Add(next);
            }
        }

        return result;
    }

    /// <summary>
    /// Blank input, or input that parses as a long of zero or less, becomes empty. For example "0"
    /// and "-3" both give "". Any other input, including non-numeric text, is returned untrimmed,
    /// so " 12 " stays " 12 ".
    /// </summary>
    private static string NormalizeDealNumber(string dealNumber)
    {
        if (string.IsNullOrWhiteSpace(dealNumber))
        {
            return string.Empty;
        }

        return long.TryParse(dealNumber.Trim(), out var value) && value <= 0
            ? string.Empty
            : dealNumber;
    }

    private static bool IsFullyIdentical(TodayBsCacheRow left, TodayBsCacheRow right)
    {
        // Contract treats null and empty as equal. Deal numbers are compared only after
        // normalising, so "0" and null match.
        return left.TradeTime == right.TradeTime &&
               left.Operate == right.Operate &&
               left.Price == right.Price &&
               left.Amount == right.Amount &&
               string.Equals(
                   NormalizeDealNumber(left.DealNumber),
                   NormalizeDealNumber(right.DealNumber),
                   StringComparison.Ordinal) &&
               string.Equals(
                   left.Contract ?? string.Empty,
                   right.Contract ?? string.Empty,
                   StringComparison.Ordinal);
    }

    public static List<TodayBsCacheRow> ReadForDate(
        IEnumerable<TodayBsCacheRow> rows, long tradeDate)
    {
        // A null source gives an empty list rather than throwing.
        return rows == null
            ? new List<TodayBsCacheRow>()
            : rows.Where(row => row != null && row.TradeDate == tradeDate).ToList();
    }

    public static List<TodayBsCacheRow> SelectFallbackForLoad(
        IEnumerable<TodayBsCacheRow> cacheRows,
        IEnumerable<long> authoritativeCoveredTradeDates)
    {
        // Trade dates in this set already have authoritative data, so cached rows for them are
        // left out. A null set excludes nothing, and every non-null cache row is returned.
        var covered = new HashSet<long>(authoritativeCoveredTradeDates ?? Enumerable.Empty<long>());
        return (cacheRows ?? Enumerable.Empty<TodayBsCacheRow>())
            .Where(row => row != null && !covered.Contains(row.TradeDate))
            .ToList();
    }

    private static bool IsSureSame(TodayBsCacheRow left, TodayBsCacheRow right)
    {
        if (left == null || right == null)
        {
            return false;
        }

        // Only the SureSame verdict counts as a duplicate. Any other classification lets the row
        // through to the exact-copy check.
        return CandleTradePointDuplicateRule.Classify(ToIdentity(left), ToIdentity(right))
               == TradePointDuplicateConfidence.SureSame;
    }

    private static TradePointIdentity ToIdentity(TodayBsCacheRow row)
    {
        // The deal number is normalised here as well, so the classifier sees the same form as
        // IsFullyIdentical.
        return new TradePointIdentity
        {
            Code = row.Code,
            Market = row.Market,
            TradeTime = row.TradeTime,
            DealNumber = NormalizeDealNumber(row.DealNumber),
            ContractNumber = row.Contract,
            Price = row.Price,
            Amount = row.Amount,
            Operate = row.Operate
        };
    }
}
