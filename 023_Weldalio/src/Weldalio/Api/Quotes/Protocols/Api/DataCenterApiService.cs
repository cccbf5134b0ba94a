/*
 * Maps API identifiers to their configuration and to named sets of distractors, and reports
 * whether a session for a given protocol and tag is online. The constructor first parses the
 * ApiConfig resource and then builds ApiConvertDic with the default trend, tick, realtime, candle,
 * sort and code-status entries. Callers fetch API metadata through GetApiInfo and a distractor by
 * API Guid plus distractor name through GetDistractor, and RegisterApi adds or replaces entries
 * afterwards. One shared instance is exposed through CurrentService and is created on first
 * access.
 */
namespace Weldalio.Api.Quotes.Protocols.Api
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Weldalio.Api.Quotes.Protocols.Api.Define;
    using Weldalio.Api.Quotes.Protocols.Candle;
    using Weldalio.Api.Quotes.Protocols.CodeStatus;
    using Weldalio.Api.Quotes.Protocols.Realtime;
    using Weldalio.Api.Quotes.Protocols.Sort;
    using Weldalio.Api.Quotes.Protocols.Tick;
    using Weldalio.Api.Quotes.Protocols.Trend;
    using Weldalio.Core;
    using Weldalio.Core.Interfaces.Distractor;
    using Weldalio.Core.Internals;
    using Weldalio.Core.Protocols;
    using System.Xml.Serialization;

    public class DataCenterApiService
    {
        /// <summary>
        /// Defaults to the value held in _brisaLioID; callers may overwrite it per instance.
        /// </summary>
        public string PushMsgAppId { get; set; } = _brisaLioID;

        public DataCenterApiService()
        {
            // Configuration is loaded before the distractor table is created, and both steps run
            // once per instance.
            this.InitialApi();
            this.RegisterDistractor();
        }

        private ApiConfig ApiConfig { get; set; }

        /// <summary>
        /// Keyed by API Guid; each ApiDictionary holds that API's distractors, which GetDistractor
        /// and RegisterApi address by a string distractor name.
        /// </summary>
        private Dictionary<Guid, ApiDictionary> ApiConvertDic { get; set; }

        public void InitialApi()
        {
            // The resource text is parsed with XmlSerializer into ApiConfig.
            string text = ResourceHelper.LoadResourceToString("Protocols.Api.ApiConfig.xml");
            var serializer = new XmlSerializer(typeof(ApiConfig));
            using (var reader = new StringReader(text))
            {
                this.ApiConfig = serializer.Deserialize(reader) as ApiConfig;
                // LoadMap runs on the freshly parsed object, before any GetApiInfo call reads
                // ApiConfig.ApiInfoMap.
                this.ApiConfig.LoadMap();
            }
        }

        public void RegisterApi(string apiUID, string distractorName, IDataDistractor dataDistractor)
        {
            // Guid.Parse throws on null or non-Guid text, and nothing is registered in that case.
            var guid = Guid.Parse(apiUID);
            if (!this.ApiConvertDic.TryGetValue(guid, out var dictionaryByApi))
            {
                // An API seen for the first time gets a new ApiDictionary built from a one-item
                // list, and distractorName is not passed in this branch; for a known API the
                // distractor is stored under distractorName, replacing any earlier one with that
                // name.
                this.ApiConvertDic[guid] = new ApiDictionary(new List<IDataDistractor> { dataDistractor });
            }
            else
            {
                dictionaryByApi[distractorName] = dataDistractor;
            }
        }

        /// <summary>
        /// With its default mode, Lazy&lt;T&gt; builds one instance on first read even when several
        /// threads read at once; the public constructor can still create separate instances.
        /// </summary>
        public static DataCenterApiService CurrentService => _currenService.Value;

        public ApiInfo GetApiInfo(Guid uId)
        {
            // An unknown Guid is logged as an error, and value keeps its default, which is then
            // returned, so callers must handle that result.
            if (!this.ApiConfig.ApiInfoMap.TryGetValue(uId, out var value))
            {
                Logger.Error($"please supplement the Api:{uId}", true);
            }
            return value;
        }

        public T GetDistractor<T>(Guid uid, string distractorName) where T : class
        {
            // Returns null when the Guid is unknown, when the name is not registered under it, or
            // when the stored distractor is not a T, because the as cast yields null instead of
            // throwing.
            if (this.ApiConvertDic.TryGetValue(uid, out var dictionaryByApi)
                && dictionaryByApi.TryGetValue(distractorName, out var idataDistractor))
            {
                return idataDistractor as T;
            }
            return null;
        }

        internal bool IsServerExis(DataCenter dataCenter, string server, string tag)
        {
            // Only ProtocolDefine.V4 and ProtocolDefine.V2 are checked; any other server value
            // falls through to false.
            switch (server)
            {
                case ProtocolDefine.V4:
                    // V4 needs the session stored under this exact tag in SessionDispatcherSlots,
                    // and that session must be online.
                    if (dataCenter.SessionDispatcherSlots.SessionDictionary.TryGetValue(tag, out var value) && value.IsOnline)
                    {
                        return true;
                    }
                    break;
                case ProtocolDefine.V2:
                    // For the market tag, any online V2 session whose server group lists at least
                    // one supported market is enough; failing that, any online session whose
                    // TagString is null or empty counts.
                    if (tag == ProtocolDefine.Market)
                    {
                        if (dataCenter.SessionDispatcherV2.SessionDictionary.Any((kv) => kv.Value.IsOnline
                        && kv.Value.CurrentServerGroup.SupportedMarkets.Any()))
                        {
                            return true;
                        }
                        if (dataCenter.SessionDispatcherV2.SessionDictionary.Any((kv) => kv.Value.IsOnline
                        && string.IsNullOrEmpty(kv.Value.TagString)))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // Other tags first try the session stored under the tag and then fall back
                        // to any online untagged session. Example: no session is stored under the
                        // tag, but one untagged session is online, so the result is true.
                        if (dataCenter.SessionDispatcherV2.SessionDictionary.TryGetValue(tag, out var value2) && value2.IsOnline)
                        {
                            return true;
                        }
                        if (dataCenter.SessionDispatcherV2.SessionDictionary.Any((kv) => kv.Value.IsOnline
                        && string.IsNullOrEmpty(kv.Value.TagString)))
                        {
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }

        private void RegisterDistractor()
        {
            // The table is created here, so this must run before RegisterApi or GetDistractor;
            // running it again would drop entries added through RegisterApi.
            this.ApiConvertDic = new Dictionary<Guid, ApiDictionary>();
            this.RegisterDefaultDistractors();
        }

        private void RegisterDefaultDistractors()
        {
            // All defaults share one try block. If reading any distractor list throws, the entries
            // assigned before it remain, the later ones are skipped, and the error is only logged,
            // so construction still completes.
            try
            {
                // Indexer assignment overwrites rather than throws, so a repeated Guid keeps the
                // last list assigned.
                this.ApiConvertDic[ApiUidDefine.IntradayRealtime] = new ApiDictionary(RealtimeExtention.IntradayRealtimeRequestDistractors);

                this.ApiConvertDic[ApiUidDefine.SubscribeStockPersonalMessage] = new ApiDictionary(Subscribe.Personal.PersonalSubscribeExtention.PersonalSubscribeDistractors);

                this.ApiConvertDic[ApiUidDefine.PreMarketRealtime] = new ApiDictionary(RealtimeExtention.PreMarketRealtimeRequestDistractors);

                this.ApiConvertDic[ApiUidDefine.PostMarkeRealtimet] = new ApiDictionary(RealtimeExtention.PostMarketRealtimeRequestDistractors);

                this.ApiConvertDic[ApiUidDefine.IntradayCandle] = new ApiDictionary(CandleExtention.IntradayCandleRequestDistractors);

                this.ApiConvertDic[ApiUidDefine.IntradayTrend] = new ApiDictionary(TrendExtention.IntradayTrendRequestDistractors);

                this.ApiConvertDic[ApiUidDefine.PreMarketTrend] = new ApiDictionary(TrendExtention.PreMarketTrendRequestDistractors);

                this.ApiConvertDic[ApiUidDefine.PostMarketTrend] = new ApiDictionary(TrendExtention.PostMarketTrendRequestDistractors);

                this.ApiConvertDic[ApiUidDefine.IntradayTick] = new ApiDictionary(TickExtention.IntradayTickRequestDistractors);

                this.ApiConvertDic[ApiUidDefine.PreMarketTick] = new ApiDictionary(TickExtention.PreMarketTickRequestDistractors);

                this.ApiConvertDic[ApiUidDefine.PostMarketTick] = new ApiDictionary(TickExtention.PostMarketTickRequestDistractors);

                this.ApiConvertDic[ApiUidDefine.CodeStatus] = new ApiDictionary(CodeStatusExtention.CodeStatusRequestDistractors);

                this.ApiConvertDic[ApiUidDefine.Sort] = new ApiDictionary(SortExtention.IntradaySortRequestDistractors);

                this.ApiConvertDic[ApiUidDefine.SubscribeRealtimeIntraday] = new ApiDictionary(RealtimeExtention.IntradayRealtimeSubscribeDistractors);

                this.ApiConvertDic[ApiUidDefine.SubscribeRealtimePostMarket] = new ApiDictionary(RealtimeExtention.PostMarketRealtimeSubscribeDistractors);

                this.ApiConvertDic[ApiUidDefine.SubscribeRealtimePreMarket] = new ApiDictionary(RealtimeExtention.PreMarketRealtimeSubscribeDistractors);

                this.ApiConvertDic[ApiUidDefine.SubscribePreMarketTick] = new ApiDictionary(TickExtention.PreMarketTickSubscribeDistractors);

                this.ApiConvertDic[ApiUidDefine.SubscribePostMarketTick] = new ApiDictionary(TickExtention.PostMarketTickSubscribeDistractors);

                this.ApiConvertDic[ApiUidDefine.SubscribeIntradayTick] = new ApiDictionary(TickExtention.IntradayTickSubscribeDistractors);

                this.ApiConvertDic[ApiUidDefine.SubscribePreMarketTrend] = new ApiDictionary(TrendExtention.PreMarketTrendSubscribeDistractors);

                this.ApiConvertDic[ApiUidDefine.SubscribePostMarketTrend] = new ApiDictionary(TrendExtention.PostMarketTrendSubscribeDistractors);

                this.ApiConvertDic[ApiUidDefine.SubscribeIntradayTrend] = new ApiDictionary(TrendExtention.IntradayTrendSubscribeDistractors);
            }
            catch (Exception ex)
            {
                Logger.Error("RegisterDefaultDistractors error:" + ex.Message, true);
            }
        }

        private static readonly Lazy<DataCenterApiService> _currenService = new Lazy<DataCenterApiService>(() => new DataCenterApiService());
        /// <summary>
        /// This field is declared after _currenService, but Lazy calls the constructor only when
        /// CurrentService is first read, and by then the type's static fields are initialized.
        /// </summary>
        private static string _brisaLioID = "33";
    }
}
