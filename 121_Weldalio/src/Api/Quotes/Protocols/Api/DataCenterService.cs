/*
 * Central registry for the quotes API. On first use of Current it loads the API configuration from
 * an embedded XML resource, fills a table that maps each API Guid to its named dispatchers, and
 * queues default service registrations on an Autofac builder. Callers may add registrations, but
 * must call Build before Resolve or DataAccessor, because both read the container that Build
 * creates. The static GetDispatcher joins the configured protocol list of an API with the
 * dispatcher table and can filter by which sessions are online. Business URLs sit in a separate
 * table that callers can read and overwrite.
 */
using Autofac;
using Weldalio.Api.Quotes.DataModel.Protocols.V4;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api.AspectProxy;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Api.Quotes.Protocols.Api.Request.Realtime;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Personal;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;
using Weldalio.Api.Quotes.Protocols.Candle;
using Weldalio.Api.Quotes.Protocols.CodeStatus;
using Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;
using Weldalio.Api.Quotes.Protocols.Factory;
using Weldalio.Api.Quotes.Protocols.Telsatix;
using Weldalio.Api.Quotes.Protocols.Realtime;
using Weldalio.Api.Quotes.Protocols.Sort;
using Weldalio.Api.Quotes.Protocols.StockWatch;
using Weldalio.Api.Quotes.Protocols.Tick;
using Weldalio.Api.Quotes.Protocols.Trend;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Internals;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.V3;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    public class DataCenterService
    {
        private readonly object _async = new object();
        /// <summary>
        /// Wraps the data accessor registered in InjectDefaultImplemention, so Resolve of
        /// IDataAccessor returns the proxy rather than the plain object.
        /// </summary>
        private readonly AspectProxy<IDataAccessor> _aspectProxy = new AspectProxy<IDataAccessor>();

        private static string _brisaLioID = "33";

        /// <summary>
        /// Lazy with no mode argument uses thread-safe creation, so concurrent first reads of
        /// Current build one instance.
        /// </summary>
        private static readonly Lazy<DataCenterService> _currenService =
           new Lazy<DataCenterService>(() =>
           {
               return new DataCenterService();
           });

        /// <summary>
        /// Starts with a single entry for Telsatix; SetBusinessUrl adds or replaces entries at run
        /// time.
        /// </summary>
        private Dictionary<ApiBusinessType, string> _businessUrls = new Dictionary<ApiBusinessType, string>()
        {
            {  ApiBusinessType.Telsatix, "http://dataquery.example/header/v1/dataquery" }
        };

        /// <summary>
        /// Collects registrations until Build; registrations made after Build are not in
        /// _container.
        /// </summary>
        internal ContainerBuilder _builder = new ContainerBuilder();

        /// <summary>
        /// Stays null until Build runs.
        /// </summary>
        internal IContainer _container;

        private IDataAccessor _dataAccessor;

        /// <summary>
        /// InitialApi runs first so ApiConfig is set before any lookup; RegisterDispatcher then
        /// fills ApiConvertDic and queues the default registrations.
        /// </summary>
        public DataCenterService()
        {
            InitialApi();
            RegisterDispatcher();
        }

        private ApiConfig ApiConfig { get; set; }

        private Dictionary<Guid, ApiDictionary> ApiConvertDic { get; set; }

        public static DataCenterService Current => _currenService.Value;

        /// <summary>
        /// Resolves the accessor once under a double-checked lock and caches it, so later reads
        /// return the same object even if the container changes.
        /// </summary>
        public IDataAccessor DataAccessor
        {
            get
            {
                if (_dataAccessor == null)
                {
                    lock (_async)
                    {
                        if (_dataAccessor == null)
                        {
                            _dataAccessor = Resolve<IDataAccessor>();
                        }
                    }
                }

                return _dataAccessor;
            }
        }

        /// <summary>
        /// Only queues the registration on _builder and always returns true; without isSingle each
        /// resolve creates a new instance.
        /// </summary>
        public bool RegisterType<TType, TInterface>(bool isSingle = false) where TType : TInterface
        {
            var builder = _builder.RegisterType<TType>().As<TInterface>();
            if (isSingle)
            {
                builder.SingleInstance();
            }

            return true;
        }

        /// <summary>
        /// The given object is handed out for every resolve of TInterface.
        /// </summary>
        public bool RegisterInstance<TType, TInterface>(TType value) where TType : class
        {
            _builder.RegisterInstance(value).As<TInterface>();
            return true;
        }

        public bool RegisterSingleInstance<TType, TInterface>() where TType : TInterface
        {
            return RegisterType<TType, TInterface>(true);
        }

        /// <summary>
        ///     推送业务AppID
        /// </summary>
        public string PushMsgAppId { get; set; } = _brisaLioID;

        /// <summary>
        /// Throws if Build has not run, since _container is still null.
        /// </summary>
        public TInterface Resolve<TInterface>()
        {
            using (var scope = _container.BeginLifetimeScope())
            {
                return scope.Resolve<TInterface>();
            }
        }

        /// <summary>
        ///     初始化ApiInfoMap
        /// </summary>
        public void InitialApi()
        {
            // The XML is an embedded resource, so changing the API map means rebuilding the
            // assembly.
            var apiConfigString = ResourceHelper.LoadResourceToString("Protocols.Api.ApiConfig.xml");
            var serializer = new XmlSerializer(typeof(ApiConfig));
            using (var sr = new StringReader(apiConfigString))
            {
                ApiConfig = serializer.Deserialize(sr) as ApiConfig;
                // Runs right after deserializing, before anything reads ApiConfig.ApiInfoMap in
                // GetApiInfo.
                ApiConfig.LoadMap();
            }
        }

        /// <summary>
        ///     通过API获取实际分发器
        /// </summary>
        public static IReadOnlyCollection<T> GetDispatcher<T>(Guid apiId, bool isCheckService = false) where T : class
        {
            // Returned empty when the API is unknown or no protocol node maps to a dispatcher of
            // type T.
            var dispatcherList = new List<T>();

            var apiInfo = Current.GetApiInfo(apiId);

            if (apiInfo == null)
            {
                Logger.Error($"GetDispatcher:can not find the {apiId}", true);
                return dispatcherList;
            }

            // Each node's Convertor names an entry in ApiConvertDic for this API; nodes with no
            // entry, or whose entry is not a T, are skipped. A convertor listed twice adds its
            // dispatcher twice.
            foreach (var node in apiInfo.ProtocolList)
            {
                var filter = Current.GetDispatcher<T>(apiId, node.Convertor);
                if (filter == null)
                {
                    continue;
                }

                // With isCheckService, a dispatcher is kept only while a session for the node's
                // Service and Tag is online in DataCenter.Current.
                if (isCheckService)
                {
                    if (IsServerExist(DataCenter.Current, node.Service, node.Tag))
                    {
                        dispatcherList.Add(filter);
                    }
                }
                else
                {
                    dispatcherList.Add(filter);
                }
            }

            return dispatcherList;
        }

        /// <summary>
        ///     获取Api信息
        /// </summary>
        public ApiInfo GetApiInfo(Guid uId)
        {
            // On a miss the error is logged and apiInfo keeps its default of null, which callers
            // must check.
            if(!ApiConfig.ApiInfoMap.TryGetValue(uId, out var apiInfo))
            {
                Logger.Error($"please supplement the Api:{uId} in ApiConfig.xml", true);
            }

            return apiInfo;
        }

        /// <summary>
        ///     获取能力
        /// </summary>
        public T GetDispatcher<T>(Guid uid, string distractorName) where T : class
        {
            // Both lookups must hit; a missing Guid, a missing name or an entry of another type
            // all give null.
            if (ApiConvertDic.TryGetValue(uid, out var dic) && dic.TryGetValue(distractorName, out var dispatcher))
            {
                return dispatcher as T;
            }
            return default(T);
        }
        
        /// <summary>
        ///     获取业务服务URL
        /// </summary>
        public string GetBusinessUrl(ApiBusinessType businessType)
        {
            if(_businessUrls.TryGetValue(businessType,out var url))
                return url;
            // Unknown business types give an empty string, not null.
            return string.Empty;
        }

        /// <summary>
        ///     设置固定容器：所有组件初始化好以后必须调用，成员注入才会生效
        /// </summary>
        public void Build()
        {
            // Must run after every registration, including the defaults queued by the constructor,
            // or Resolve and DataAccessor fail.
            _container = _builder.Build();
        }

        /// <summary>
        ///     设置业务服务URL
        /// </summary>
        public void SetBusinessUrl(ApiBusinessType businessType, string url)
        {
            _businessUrls[businessType] = url;
        }

        internal static bool IsServerExist(DataCenter dataCenter, string server, string tag)
        {
            // V4 is true when any online session's current server group lists the tag; a group
            // with no tag list counts as not matching.
            if(server == ProtocolDefine.V4)
            {
                if(dataCenter.SessionDispatcherSlots.SessionDictionary.Any(kv =>
                {
                    if (kv.Value.IsOnline)
                    {
                        var tags = kv.Value.CurrentServerGroup.ServiceTags;
                        return tags?.Contains(tag) ?? false;
                    }
                    return false;
                }))
                {
                    return true;
                }
            }
            else if (server == ProtocolDefine.V2 && tag == ProtocolDefine.Market)
            {
                // For the market tag, any online session that supports at least one market is
                // enough.
                if (dataCenter.SessionDispatcherV2.SessionDictionary.Any(kv => kv.Value.IsOnline && kv.Value.CurrentServerGroup.SupportedMarkets.Any()))
                {
                    return true;
                }
                else if (dataCenter.SessionDispatcherV2.SessionDictionary.Any(kv => kv.Value.IsOnline && string.IsNullOrEmpty(kv.Value.TagString)))
                {
                    return true;
                }
            }
            else if (server == ProtocolDefine.V2)
            {
                // V2 sessions are keyed by tag. For example, tag "X" with no "X" key but one
                // online untagged session still returns true through the next check.
                if (dataCenter.SessionDispatcherV2.SessionDictionary.TryGetValue(tag, out var session) && session.IsOnline)
                {
                    return true;
                }
                else if (dataCenter.SessionDispatcherV2.SessionDictionary.Any(kv=>kv.Value.IsOnline && string.IsNullOrEmpty(kv.Value.TagString)))
                {
                    return true;
                }
            }
            else if (server == ProtocolDefine.V3)
            {
                // V3 finds its session by tag; a missing session counts as offline.
                var session = dataCenter.SessionDispatcherV3.GetSessionFromTag(tag);
                if (session != null && session.IsOnline)
                {
                    return true;
                }
            }

            // Any other server value, or no online match, means the service is not there.
            return false;
        }

        private void RegisterDispatcher()
        {
            // Created before the two steps below, which fill it and read nothing from it.
            ApiConvertDic = new Dictionary<Guid, ApiDictionary>();
            RegisterDefaultDispatchers();
            InjectDefaultImplemention();
        }

        private void InjectDefaultImplemention()
        {
            // One factory instance serves both as the registered IDataParameterFactory and as the
            // accessor's constructor argument, so both share it.
            var dataParameterFactory = new WeldalioDataParameterFactory();
            var dataProvider = new WeldalioDataProviders();

            RegisterInstance<WeldalioDataParameterFactory, IDataParameterFactory>(dataParameterFactory);
            RegisterInstance<IDataAccessor, IDataAccessor>(
                _aspectProxy.Create(new WeldalioDataAccessor(dataParameterFactory, dataProvider)));

            RegisterSingleInstance<RealtimeV2ParserOperation, IRealtimeV2ParseOperation>();
            RegisterSingleInstance<RealtimeV4ParserOperation, IRealtimeV4ParserOperation>();

            // Parameter objects are registered per resolve, while the operations that use them are
            // single instances.
            RegisterType<RealtimeCalcSubscribeParametersV4, IRealtimeCalcSubscribeParametersV4>();
            RegisterSingleInstance<RealtimeCalcSubscribeV4Operation, IRealtimeCalcFieldsSubscribeV4Operation>();

            RegisterSingleInstance<RealtimeCalculator, IRealtimeCalculator>();

            RegisterType<RealtimeSubscribeParametersV4, IRealtimeSubscribeParametersV4>();
            RegisterSingleInstance<SubscribeRealtimeV4Operation, ISubscribeRealtimeV4Operation>();
        }

        private void RegisterDefaultDispatchers()
        {
            // Later assignments replace earlier ones with the same Guid.
            try
            {
                ApiConvertDic[ApiGuids.IntradayRealtime] = new ApiDictionary(RealtimeExtention.IntradayRealtimeRequestDispatchers);
                ApiConvertDic[ApiGuids.SubscribeStockPersonalMessage] = new ApiDictionary(PersonalSubscribeExtention.PersonalSubscribeDispatchers);
                ApiConvertDic[ApiGuids.PreMarketRealtime] = new ApiDictionary(RealtimeExtention.PreMarketRealtimeRequestDispatchers);
                ApiConvertDic[ApiGuids.PostMarkeRealtimet] = new ApiDictionary(RealtimeExtention.PostMarketRealtimeRequestDispatchers);
                ApiConvertDic[ApiGuids.IntradayCandle] = new ApiDictionary(Candle.CandleExtention.IntradayCandleRequestDispatchers);
                ApiConvertDic[ApiGuids.IntradayTrend] = new ApiDictionary(TrendExtention.IntradayTrendRequestDispatchers);
                ApiConvertDic[ApiGuids.PreMarketTrend] = new ApiDictionary(TrendExtention.PreMarketTrendRequestDispatchers);
                ApiConvertDic[ApiGuids.PostMarketTrend] = new ApiDictionary(TrendExtention.PostMarketTrendRequestDispatchers);
                ApiConvertDic[ApiGuids.IntradayTick] = new ApiDictionary(Tick.TickExtention.IntradayTickRequestDispatchers);
                ApiConvertDic[ApiGuids.PreMarketTick] = new ApiDictionary(Tick.TickExtention.PreMarketTickRequestDispatchers);
                ApiConvertDic[ApiGuids.PostMarketTick] = new ApiDictionary(Tick.TickExtention.PostMarketTickRequestDispatchers);
                ApiConvertDic[ApiGuids.CodeStatus] = new ApiDictionary(CodeStatusExtention.CodeStatusRequestDispatchers);
                ApiConvertDic[ApiGuids.Sort] = new ApiDictionary(SortExtention.IntradaySortRequestDispatchers);
                ApiConvertDic[ApiGuids.Telsatix] = new ApiDictionary(TelsatixExtention.TelsatixRequestDispatchers);

                ApiConvertDic[ApiGuids.SubscribeCodeStatus] = new ApiDictionary(CodeStatusExtention.CodeStatusSubscribeDispatchers);
                ApiConvertDic[ApiGuids.SubscribeRealtime] = new ApiDictionary(RealtimeExtention.IntradayRealtimeSubscribeDispatchers);
                ApiConvertDic[ApiGuids.SubscribeIntradayTick] = new ApiDictionary(TickExtention.IntradayTickSubscribeDispatchers);
                ApiConvertDic[ApiGuids.SubscribePostMarketTick] = new ApiDictionary(TickExtention.PostMarketTickSubscribeDispatchers);
                ApiConvertDic[ApiGuids.SubscribePreMarketTick] = new ApiDictionary(TickExtention.PreMarketTickSubscribeDispatchers);
                ApiConvertDic[ApiGuids.SubscribeIntradayTrend] = new ApiDictionary(TrendExtention.IntradayTrendSubscribeDispatchers);
                ApiConvertDic[ApiGuids.SubscribePostMarketTrend] = new ApiDictionary(TrendExtention.PostMarketTrendSubscribeDispatchers);
                ApiConvertDic[ApiGuids.SubscribePreMarketTrend] = new ApiDictionary(TrendExtention.PreMarketTrendSubscribeDispatchers);
                ApiConvertDic[ApiGuids.SubscribeStockWatch] = new ApiDictionary(StockWatchExtention.StockWatchSubscribeDispatchers);
                ApiConvertDic[ApiGuids.SubscribeIntradayCandle] = new ApiDictionary(CandleExtention.IntradayCandleSubscribeDispatchers);
                ApiConvertDic[ApiGuids.SubscribeOptionBlock] = new ApiDictionary(OptionBlockExtention.OptionBlockSubscribeDispatchers);
            }
            catch (Exception ex)
            {
                // If one dispatcher source throws, the entries set before it stay and the rest are
                // missing; the error is only logged, so the constructor still completes.
                Logger.Error($"RegisterDefaultDispatchers error:{ex.Message}", true);
            }
        }
    }
}
