/*
 * Keeps a process-wide registry of market categories parsed from INI configuration and announces
 * each load through a PubSub event. Initialize reads from a file and InitializeFromString reads
 * from text. Both parse the requested markets under one lock, record where each market came from
 * and replace its entry in the shared dictionary, then publish after the lock is released. A
 * string reload keeps the replaced entries so publishing can report changed sub-markets and newly
 * added security codes, while a file load has nothing to compare against. Queries go from market
 * to sub-market to a lazily loaded code list per market-time index, and every time and period
 * getter returns null once any step is missing.
 */
using Weldalio.EventAggragetor.Abstraction;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Weldalio.Core;
using Weldalio.MarketData.Events;
using Weldalio.MarketData.Models;
using Weldalio.MarketData.Parsing;

namespace Weldalio.MarketData.Registry
{
    /// <summary>
    /// The private constructor and the Lazy instance give one service per process, created on the
    /// first access to Instance.
    /// </summary>
    public class MarketDataService
    {
        private static readonly Lazy<MarketDataService> _instance = new Lazy<MarketDataService>(() => new MarketDataService());
        /// <summary>
        /// Stays null until the first Initialize or InitializeFromString call, and lookups treat
        /// null as having no markets. Each market id's entry is replaced whole.
        /// </summary>
        private ConcurrentDictionary<string, MarketCategory> _marketCategories;
        /// <summary>
        /// Serialises the two initialisers so parsing, capturing old entries and replacing them are
        /// not interleaved; lookups do not take this lock.
        /// </summary>
        private readonly object _initLock = new object();
        private readonly IEventAggregator _eventAggregator;

        private readonly Lazy<PubSubEvent<MarketInitializedEventArgs>> _marketInitializedEvent;

        private MarketDataService()
        {
            // The service builds its own aggregator, so subscribers reach the event only through
            // MarketInitializedEvent.
            _eventAggregator = new Weldalio.EventAggragetor.EventAggregator();
            // The event object is fetched once, on first use, and ExecutionAndPublication gives
            // concurrent first callers the same instance.
            _marketInitializedEvent = new Lazy<PubSubEvent<MarketInitializedEventArgs>>(() =>
            {
                return _eventAggregator.GetEvent<PubSubEvent<MarketInitializedEventArgs>>();
            }, LazyThreadSafetyMode.ExecutionAndPublication);
        }

        public static MarketDataService Instance => _instance.Value;

        public PubSubEvent<MarketInitializedEventArgs> MarketInitializedEvent => _marketInitializedEvent.Value;

        public void Initialize(string iniFilePath, params string[] marketIds)
        {
            Dictionary<string, MarketCategory> newMarkets;
            // Creating the dictionary inside the lock keeps two first callers from each installing
            // a separate one.
            lock (_initLock)
            {
                if (_marketCategories == null)
                {
                    _marketCategories = new ConcurrentDictionary<string, MarketCategory>();
                }

                var parser = new MarketConfigParser();
                // An empty marketIds loads every market in the file; otherwise only the listed
                // ones are loaded.
                newMarkets = marketIds.Length == 0
                    ? parser.ParseAllMarkets(iniFilePath)
                    : parser.ParseAllMarkets(iniFilePath, marketIds);

                foreach (var market in newMarkets)
                {
                    // Setting the path and clearing IniContent makes later GetCodes calls load
                    // code lists from this file rather than from earlier string content.
                    market.Value.IniFilePath = iniFilePath;
                    market.Value.IniContent = null;
                    // The previous entry is not kept, so the published event has no old markets
                    // and lists every sub-market as changed.
                    _marketCategories[market.Key] = market.Value;
                }
            }

            // Runs outside the lock, and by now the new entries are already visible to lookups.
            PublishMarketInitializedEvent(MarketInitializedEventArgs.InitSourceType.FromFile, iniFilePath, null, newMarkets);
        }

        public void InitializeFromString(string iniContent, MarketInitializedEventArgs.InitSourceType initSourceType = MarketInitializedEventArgs.InitSourceType.FromMarketChanged, params string[] marketIds)
        {
            // Holds the entries about to be overwritten so the publish step can compare them with
            // the new ones.
            var oldMarkets = new Dictionary<string, MarketCategory>();
            Dictionary<string, MarketCategory> newMarkets;
            lock (_initLock)
            {
                if (_marketCategories == null)
                {
                    _marketCategories = new ConcurrentDictionary<string, MarketCategory>();
                }

                var parser = new MarketConfigParser();
                newMarkets = marketIds.Length == 0
                    ? parser.ParseAllMarketsFromString(iniContent)
                    : parser.ParseAllMarketsFromString(iniContent, marketIds);

                foreach (var market in newMarkets)
                {
                    // Clearing the path makes later code-list loads read from this string.
                    market.Value.IniFilePath = null;
                    market.Value.IniContent = iniContent;
                    // The old entry has to be captured before the assignment below overwrites it.
                    if (this._marketCategories?.TryGetValue(market.Key, out var oldMarket) ?? false)
                    {
                        oldMarkets[market.Key] = oldMarket;
                    }
                    _marketCategories[market.Key] = market.Value;
                }
            }
            PublishMarketInitializedEvent(initSourceType, null, iniContent, newMarkets, oldMarkets);
        }

        /// <summary>
        /// Builds one MarketInitInfo per market that has changed sub-markets and publishes a single
        /// event, or nothing at all. A market with an old entry is compared sub-market by
        /// sub-market; one without is reported whole.
        /// </summary>
        private void PublishMarketInitializedEvent(MarketInitializedEventArgs.InitSourceType source, string iniFilePath, string iniContent, Dictionary<string, MarketCategory> newMarkets, Dictionary<string, MarketCategory> oldMarkets = null)
        {
            var marketInfos = new List<MarketInitializedEventArgs.MarketInitInfo>(newMarkets.Count);
            foreach (var pair in newMarkets)
            {
                var marketId = pair.Key;
                // When oldMarkets is null (a file load) or lacks this id, the result is null.
                var oldMarket = oldMarkets?.TryGetValue(marketId, out var om) == true ? om : null;
                var changedIds = new List<Market>();

                var codeDeltas = new Dictionary<Market, MarketInitializedEventArgs.CodeDelta>();

                if (oldMarket != null)
                {
                    foreach (var subMarket in pair.Value.SubMarkets)
                    {
                        Market market;
                        var typeId = subMarket.Key;
                        SubMarket oldSubMarket = null;
                        // A sub-market that is new to this market leaves oldSubMarket null.
                        oldMarket?.SubMarkets.TryGetValue(typeId, out oldSubMarket);

                        // 证券总量是否变化
                        bool totalStockChanged = oldSubMarket?.TotalStock != subMarket.Value.TotalStock;

                        // 市场时间是否变化（按索引对比）
                        bool marketTimeChanged = false;
                        // Only the time indices this sub-market uses are compared, by position and
                        // by Date alone. Index 2 of the new list is checked against index 2 of the
                        // old list, and an index past the end of the old list counts as a change.
                        foreach (var idx in subMarket.Value.ValidMarketTimeIndices)
                        {
                            var newTime = pair.Value.MarketTimes[idx];
                            var oldTime = oldMarket != null && idx < oldMarket.MarketTimes.Count
                                ? oldMarket.MarketTimes[idx]
                                : null;

                            if (oldTime == null || newTime.Date != oldTime.Date)
                            {
                                marketTimeChanged = true;
                                break;
                            }
                        }

                        // Either change starts a code comparison; a sub-market with neither is not
                        // listed and gets no delta.
                        if (totalStockChanged || marketTimeChanged)
                        {
                            changedIds.Add(Market.Parse(typeId));

                            market = Market.Parse(typeId);

                            // Only additions are collected, so codes that disappeared are not
                            // reported.
                            var added = new List<Security>();
                            var delta = new MarketInitializedEventArgs.CodeDelta { Added = added };

                            foreach (var timeIndex in subMarket.Value.ValidMarketTimeIndices)
                            {
                                var newTime = pair.Value.MarketTimes[timeIndex];
                                var oldTime = oldMarket != null && timeIndex < oldMarket.MarketTimes.Count
                                    ? oldMarket.MarketTimes[timeIndex]
                                    : null;

                                if (oldTime == null)
                                {
                                    // 整个市场时间为新增，计入全部证券
                                    added.AddRange(GetCodes(marketId, typeId, timeIndex).Select(c => Security.FromString(market, c)));
                                }
                                else
                                {
                                    // GetCodes reads the registry, which already holds the new
                                    // market, so these are the new codes.
                                    var newCodes = GetCodes(marketId, typeId, timeIndex);
                                    HashSet<string> oldCodesNullable = null;
                                    // Old codes come from the old sub-market's cache if they were
                                    // loaded; otherwise they are loaded now from the old market's
                                    // own string or file.
                                    if (oldSubMarket != null)
                                    {
                                        oldSubMarket.CachedCodesByTimeIndex.TryGetValue(timeIndex, out oldCodesNullable);
                                        if (oldCodesNullable == null)
                                        {
                                            oldCodesNullable = oldSubMarket.GetOrLoadCodes(timeIndex, () =>
                                            {
                                                var parser = new MarketConfigParser();
                                                return oldMarket.IniContent != null
                                                    ? parser.ParseCodeListFromString(oldMarket.IniContent, marketId, typeId, timeIndex)
                                                    : parser.ParseCodeList(oldMarket.IniFilePath, marketId, typeId, timeIndex);
                                            });
                                        }
                                    }

                                    // A sub-market with no old counterpart compares against an
                                    // empty set, so all its codes count as added. For example, new
                                    // codes {X, Y, Z} against old {Y} give added X and Z.
                                    var oldCodes = oldCodesNullable ?? new HashSet<string>();

                                    var addedRaw = newCodes != null ? newCodes.Except(oldCodes).ToList() ?? new List<string>() : new List<string>();

                                    if (addedRaw.Count > 0)
                                    {
                                        added.AddRange(addedRaw.Select(c => Security.FromString(market, c)));
                                    }
                                }
                            }

                            // A sub-market whose time or total changed without gaining codes is
                            // still listed as changed, but it gets no delta entry.
                            if (delta.Added.Count > 0)
                            {
                                codeDeltas[(Market)typeId] = delta;
                            }
                        }

                    }
                }
                else
                {
                    // With no old market there is nothing to compare, so every sub-market is
                    // listed and no deltas are built.
                    changedIds.AddRange(pair.Value.SubMarkets.Values.Select(m => Market.Parse(m.TypeId)));
                }

                // A market is left out of the event when none of its sub-markets changed.
                if (changedIds.Count > 0)
                {
                    marketInfos.Add(new MarketInitializedEventArgs.MarketInitInfo
                    {
                        MarketId = marketId,
                        FullName = pair.Value.FullName,
                        ShortName = pair.Value.ShortName,
                        ChangedSubMarketIds = changedIds,
                        CodeDeltas = codeDeltas
                    });
                }
            }

            // If no market changed, no event is published.
            if (marketInfos.Count > 0)
            {
                var eventArgs = new MarketInitializedEventArgs
                {
                    Source = source,
                    IniFilePath = iniFilePath,
                    IniContent = iniContent,
                    InitializedMarkets = marketInfos
                };
                MarketInitializedEvent.Publish(eventArgs);
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, or null before any initialisation.
        /// </summary>
        public ConcurrentDictionary<string, MarketCategory> GetAllMarkets()
        {
            return _marketCategories;
        }

        public MarketCategory GetMarketCategory(string marketId)
        {
            // Null when nothing has been initialised yet or the id is unknown.
            return _marketCategories?.TryGetValue(marketId, out var cat) ?? false ? cat : null;
        }

        public SubMarket GetSubMarket(string marketId, string typeId)
        {
            return GetMarketCategory(marketId)?.SubMarkets.TryGetValue(typeId, out var sub) ?? false ? sub : null;
        }

        /// <summary>
        /// Null when the market or sub-market is unknown. Otherwise it returns the code list for
        /// that time index, loaded on first request from the category's string content if it has
        /// any, else from its file.
        /// </summary>
        public HashSet<string> GetCodes(string marketId, string typeId, int marketTimeIndex)
        {
            var category = GetMarketCategory(marketId);
            if (category == null) return null;

            var subMarket = category.SubMarkets.TryGetValue(typeId, out var sub) ? sub : null;
            if (subMarket == null) return null;

            // 使用 GetOrLoadCodes，首次访问时从 ini 加载并缓存，后续直接返回缓存
            return subMarket.GetOrLoadCodes(marketTimeIndex, () =>
            {
                var parser = new MarketConfigParser();
                return category.IniContent != null
                    ? parser.ParseCodeListFromString(category.IniContent, marketId, typeId, marketTimeIndex)
                    : parser.ParseCodeList(category.IniFilePath, marketId, typeId, marketTimeIndex);
            });
        }

        /// <summary>
        /// Null for an unknown market, a missing time list, or an index at or past the end.
        /// </summary>
        public MarketTime GetMarketTime(string marketId, int marketTimeIndex = 0)
        {
            var category = GetMarketCategory(marketId);
            if (category == null || category.MarketTimes == null)
            {
                return null;
            }

            if (marketTimeIndex >= category.MarketTimes.Count)
            {
                return null;
            }

            var res = category.MarketTimes[marketTimeIndex];
            return res;
        }

        public MarketTime GetMarketTime(string marketId, string subMarketId, string securityCode)
        {
            // Finds the time slot by searching for the index whose code list contains the code.
            var timeIndex = FindMarketTimeIndex(marketId, subMarketId, securityCode);
            return timeIndex == null ? null : GetMarketTime(marketId, timeIndex.Value);
        }

        public MarketTime GetMarketTime(Weldalio.Core.Security security)
        {
            if (!TryGetMarketIdFromSecurity(security, out var marketId)) return null;

            // The sub-market id comes from the security's own market, while the market id came
            // from its parent market or from a prefix.
            var submarketId = security.Market.OldIdOrNewMarket;
            var code = security.Code;
            return GetMarketTime(marketId, submarketId, code.ToString());
        }

        /// <summary>
        /// Scans indices from 0 upward and returns the first one whose code list contains the code,
        /// so a code listed under two indices resolves to the lower one. Each index checked may
        /// trigger a code-list load.
        /// </summary>
        private int? FindMarketTimeIndex(string marketId, string typeId, string securityCode)
        {
            var category = GetMarketCategory(marketId);
            if (category == null) return null;

            for (int i = 0; i < category.MarketTimes.Count; i++)
            {
                var codes = GetCodes(marketId, typeId, i);
                if (codes?.Contains(securityCode) ?? false)
                {
                    return i;
                }
            }

            return null;
        }

        private bool TryGetMarketIdFromSecurity(Weldalio.Core.Security security, out string marketId)
        {
            marketId = null;
            if (security?.Market?.ParentMarket == null)
            {
                return false;
            }

            // A market whose OldID is 0 takes its market id from the first three characters of its
            // own string form; any other uses the parent market's OldIdOrNewMarket. An empty
            // result counts as failure.
            marketId = security.Market.Info.OldID == 0 ? GetMainMarketFlag(security.Market.ToString()) : security.Market.ParentMarket.OldIdOrNewMarket;
            return !string.IsNullOrEmpty(marketId);
        }

        /// <summary>
        /// Keeps at most three leading characters: "ABCDE" gives "ABC", and "AB" stays "AB".
        /// </summary>
        private static string GetMainMarketFlag(string marketString)
        {
            if (marketString.Length <= 3)
            {
                return marketString;
            }

            return marketString[..3];
        }

        /// <summary>
        /// Each security overload resolves the market, sub-market and time index from the security,
        /// and returns null if any of them is not found.
        /// </summary>
        public StockTimeSection[] GetTradingPeriods(Weldalio.Core.Security security)
        {
            return GetMarketTime(security)?.TradingPeriods;
        }

        /// <summary>
        /// Each id-and-index overload reads the given slot directly, defaulting to the first one.
        /// </summary>
        public StockTimeSection[] GetTradingPeriods(string marketId, int marketTimeIndex = 0)
        {
            return GetMarketTime(marketId, marketTimeIndex)?.TradingPeriods;
        }

        public StockTimeSection[] GetCallAuctionPeriods(Weldalio.Core.Security security)
        {
            return GetMarketTime(security)?.CallAuctionPeriods;
        }

        public StockTimeSection[] GetCallAuctionPeriods(string marketId, int marketTimeIndex = 0)
        {
            return GetMarketTime(marketId, marketTimeIndex)?.CallAuctionPeriods;
        }

        public StockTimeSection[] GetClosingCallAuctionPeriods(Weldalio.Core.Security security)
        {
            return GetMarketTime(security)?.ClosingCallAuctionPeriods;
        }

        public StockTimeSection[] GetClosingCallAuctionPeriods(string marketId, int marketTimeIndex = 0)
        {
            return GetMarketTime(marketId, marketTimeIndex)?.ClosingCallAuctionPeriods;
        }

        public StockTimeSection[] GetAfterHoursPeriods(Weldalio.Core.Security security)
        {
            return GetMarketTime(security)?.AfterHoursPeriods;
        }

        public StockTimeSection[] GetAfterHoursPeriods(string marketId, int marketTimeIndex = 0)
        {
            return GetMarketTime(marketId, marketTimeIndex)?.AfterHoursPeriods;
        }

        /// <summary>
        /// A missing market time comes back as a null DateTime? rather than a default time.
        /// </summary>
        public DateTime? GetOpenTime(Weldalio.Core.Security security)
        {
            return GetMarketTime(security)?.OpenTime;
        }

        public DateTime? GetOpenTime(string marketId, int marketTimeIndex = 0)
        {
            return GetMarketTime(marketId, marketTimeIndex)?.OpenTime;
        }

        public DateTime? GetCloseTime(Weldalio.Core.Security security)
        {
            return GetMarketTime(security)?.CloseTime;
        }

        /// <summary>
        /// Same null rule as GetOpenTime: no market time means no close time.
        /// </summary>
        public DateTime? GetCloseTime(string marketId, int marketTimeIndex = 0)
        {
            return GetMarketTime(marketId, marketTimeIndex)?.CloseTime;
        }
    }
}
