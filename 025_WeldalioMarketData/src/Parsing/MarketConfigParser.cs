using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Weldalio.MarketData.Models;

namespace Weldalio.MarketData.Parsing
{
    /// <summary>
    /// Reads the market configuration, INI text laid out as
    /// <code>
    /// [Market_USHJ]                        ; one section a market
    /// FullName=...  ShortName=...  New_Minute=1
    /// SubMarkets=USHA,USHD                 ; its sub-markets' type ids
    /// TimeCount=1                          ; its trading-time tables, each:
    /// Time0_Date=20261214                  ; trade date, yyyyMMdd
    /// Time0_Trading=0930-1130,1300-1500    ; sessions HHmm-HHmm (an end before its start is on the next day)
    /// Time0_CallAuction=...  Time0_ClosingCallAuction=...  Time0_AfterHours=...
    /// [Market_USHJ_USHA]                   ; one section a sub-market
    /// TotalStock=2
    /// TimeIndex=0                          ; the time tables that apply to it
    /// Codes0=600000,600004                 ; its codes under time table 0
    /// </code>
    /// </summary>
    public class MarketConfigParser
    {
        private const string MarketSectionPrefix = "Market_";

        private readonly IniParser _iniParser = new IniParser();

        public Dictionary<string, MarketCategory> ParseAllMarkets(string iniFilePath, params string[] marketIds)
        {
            return BuildMarkets(_iniParser.Parse(iniFilePath), marketIds);
        }

        public Dictionary<string, MarketCategory> ParseAllMarketsFromString(string iniContent, params string[] marketIds)
        {
            return BuildMarkets(_iniParser.ParseFromString(iniContent), marketIds);
        }

        public HashSet<string> ParseCodeList(string iniFilePath, string marketId, string typeId, int marketTimeIndex)
        {
            return ReadCodes(_iniParser.Parse(iniFilePath), marketId, typeId, marketTimeIndex);
        }

        public HashSet<string> ParseCodeListFromString(string iniContent, string marketId, string typeId, int marketTimeIndex)
        {
            return ReadCodes(_iniParser.ParseFromString(iniContent), marketId, typeId, marketTimeIndex);
        }

        private static Dictionary<string, MarketCategory> BuildMarkets(Dictionary<string, Dictionary<string, string>> sections, string[] marketIds)
        {
            var markets = new Dictionary<string, MarketCategory>();
            foreach (var section in sections)
            {
                if (!section.Key.StartsWith(MarketSectionPrefix, StringComparison.Ordinal))
                    continue;
                var marketId = section.Key.Substring(MarketSectionPrefix.Length);
                if (marketId.Length == 0 || marketId.Contains('_') || (marketIds.Length > 0 && !marketIds.Contains(marketId)))
                    continue;

                var keys = section.Value;
                var market = new MarketCategory
                {
                    MarketId = marketId,
                    FullName = Value(keys, "FullName"),
                    ShortName = Value(keys, "ShortName"),
                    NewMinute = Value(keys, "New_Minute"),
                };
                int.TryParse(Value(keys, "TimeCount"), out var timeCount);
                for (int i = 0; i < timeCount; i++)
                {
                    DateTime.TryParseExact(Value(keys, $"Time{i}_Date"), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date);
                    market.MarketTimes.Add(new MarketTime
                    {
                        Date = date,
                        TradingPeriods = Periods(date, Value(keys, $"Time{i}_Trading")),
                        CallAuctionPeriods = Periods(date, Value(keys, $"Time{i}_CallAuction")),
                        ClosingCallAuctionPeriods = Periods(date, Value(keys, $"Time{i}_ClosingCallAuction")),
                        AfterHoursPeriods = Periods(date, Value(keys, $"Time{i}_AfterHours")),
                    });
                }
                foreach (var typeId in List(Value(keys, "SubMarkets")))
                {
                    sections.TryGetValue(SubMarketSection(marketId, typeId), out var subKeys);
                    subKeys = subKeys ?? new Dictionary<string, string>();
                    int.TryParse(Value(subKeys, "TotalStock"), out var totalStock);
                    market.SubMarkets[typeId] = new SubMarket
                    {
                        TypeId = typeId,
                        TotalStock = totalStock,
                        ValidMarketTimeIndices = List(Value(subKeys, "TimeIndex")).Select(int.Parse).Where(i => i < market.MarketTimes.Count).ToList(),
                    };
                }
                markets[marketId] = market;
            }
            return markets;
        }

        private static HashSet<string> ReadCodes(Dictionary<string, Dictionary<string, string>> sections, string marketId, string typeId, int marketTimeIndex)
        {
            if (!sections.TryGetValue(SubMarketSection(marketId, typeId), out var keys))
                return new HashSet<string>();
            return new HashSet<string>(List(Value(keys, $"Codes{marketTimeIndex}")));
        }

        private static string SubMarketSection(string marketId, string typeId) => MarketSectionPrefix + marketId + "_" + typeId;

        private static string Value(Dictionary<string, string> keys, string key)
        {
            return keys.TryGetValue(key, out var value) ? value.Trim() : null;
        }

        private static IEnumerable<string> List(string value)
        {
            return (value ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).Where(v => v.Length > 0);
        }

        private static StockTimeSection[] Periods(DateTime date, string value)
        {
            return List(value).Select(period =>
            {
                var ends = period.Split('-');
                var start = date + TimeSpan.ParseExact(ends[0].Trim(), "hhmm", CultureInfo.InvariantCulture);
                var end = date + TimeSpan.ParseExact(ends[1].Trim(), "hhmm", CultureInfo.InvariantCulture);
                return new StockTimeSection { Start = start, End = end < start ? end.AddDays(1) : end };
            }).ToArray();
        }
    }
}
