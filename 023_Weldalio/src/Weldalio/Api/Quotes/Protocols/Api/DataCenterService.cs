/*
 * Holds one process-wide service that reads an XML API configuration from an embedded resource,
 * maps each API id to a set of named protocol dispatchers, and keeps an Autofac container builder
 * for the quote components. The constructor runs its steps in a fixed order: it sets the plugin
 * signature verifier, deserializes the configuration, fills the dispatcher map, and then registers
 * types and instances on the builder. Container stays null until Build is called, so Resolve and
 * the DataAccessor property work only after that call. Callers get dispatchers through the static
 * GetDispatcher, which walks an API's configured protocol list and can keep only those whose
 * server side has an online session. ApiConfig and ApiInfo are the shapes the XML deserializes
 * into.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autofac;
using Autofac.Builder;

using System.Xml.Serialization;

using App.Text;
using Api.Quotes.OrdersLevel;
using CodeStatus;
using Dispatching;
using QuoteDispatchers;
using RealtimeCalcFields;
using RealtimeSubscriptions;
using Snapshots;
using Weldalio.Api.Quotes.Protocols.Api.AspectProxy;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Api.Quotes.Protocols.Api.Request.Realtime;
using Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Hq;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Personal;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;
using Weldalio.Api.Quotes.Protocols.Candle;
using Weldalio.Api.Quotes.Protocols.CodeStatus;
using Weldalio.Api.Quotes.Protocols.Telsatix;
using Weldalio.Api.Quotes.Protocols.Realtime;
using Weldalio.Api.Quotes.Protocols.Sort;
using Weldalio.Api.Quotes.Protocols.StockWatch;
using Weldalio.Api.Quotes.Protocols.Tick;
using Weldalio.Api.Quotes.Protocols.Trend;
using Weldalio.Api.Quotes.Verification;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Plugin;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Internals;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;
using Weldalio.Api.Quotes.DataModel.Protocols.V2.Realtime;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.OptionBlock;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    public class DataCenterService
    {
        /// <summary>
        /// Lazy&lt;T&gt; with the default mode runs the factory once, on the first read of Current,
        /// even when several threads race for it. After that, every caller shares the same
        /// instance.
        /// </summary>
        private static readonly Lazy<DataCenterService> Lazy = new Lazy<DataCenterService>(() => new DataCenterService());
        public static DataCenterService Current => Lazy.Value;

        #region 数据

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ApiConfig _apiConfig;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<Guid, DispatcherDictionary> _dispatcherMap;

        /// <summary>
        /// Starts as null and is filled once, by the DataAccessor getter, while
        /// _dataAccessorLockObject is held.
        /// </summary>
        private IDataAccessor _dataAccessor;

        /// <summary>
        /// Stays null until Build runs. Resolve dereferences it directly.
        /// </summary>
        internal IContainer Container;

        /// <summary>
        /// 框架用来执行注册对象的对象。
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ContainerBuilder _builder = new ContainerBuilder();

        /// <summary>
        /// Maps a business type to a URL. It starts with one entry. SetBusinessUrl adds or
        /// overwrites entries, and GetBusinessUrl falls back to an empty string.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<ApiBusinessType,string> _apiBusinessTypeMap = new Dictionary<ApiBusinessType, string>()
        {
            {ApiBusinessType.Telsatix, StringTable.Text138()}
        };

        private object _dataAccessorLockObject = new object();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _appId = AppId;
        #endregion

        /// <summary>
        /// Static initializers run in the order they appear, so this runs after Lazy is created.
        /// That is harmless, because the Lazy factory, and so the read of AppId by _appId, only
        /// runs after type initialization has finished.
        /// </summary>
        private static string AppId = StringTable.Text144();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _sourceId = StringTable.Text139();

        /// <summary>
        /// 验签插件代理
        /// </summary>
        private AspectProxy<IDataAccessor> _indicatorProviderDataAccessorProxy = new AspectProxy<IDataAccessor>();
        
        #region 构造

        /// <summary>
        /// After construction the builder holds every registration, but no container exists yet.
        /// Build has to be called before anything is resolved.
        /// </summary>
        public DataCenterService()
        {
            InitVerifier();
            InitialApi();
            InitialComponent();
        }
        /// <summary>
        /// Goes through a static facade, so each new instance of this class sets the process-wide
        /// verifier again.
        /// </summary>
        private void InitVerifier()
        {
            PluginVerifierFacade.Set(new PluginSignatureVerifier());
        }
        #endregion

        #region 服务器间协议

        /// <summary>
        /// API 配置
        /// </summary>
        private ApiConfig ApiConfig => _apiConfig;

        /// <summary>
        /// 服务分发器
        /// </summary>
        private Dictionary<Guid, DispatcherDictionary> DispatcherMap => _dispatcherMap;

        #endregion

        #region 依赖注入

        #region 对象

        /// <summary>
        /// 框架用来执行注册对象的对象。
        /// </summary>
        internal ContainerBuilder GetContainerBuilder()
        {
            return _builder;
        }

        /// <summary>
        /// Build and every Register method use whatever builder is current. Registrations already
        /// made on the old builder, including those made by the constructor, do not carry over to
        /// the new one.
        /// </summary>
        internal void SetContainerBuilder(ContainerBuilder builder)
        {
            _builder = builder;
        }
        #endregion

        #region 方法

        /// <summary>
        /// 注册一个接口和类型的关系。
        /// </summary>
        /// <typeparam name="TType">类型。</typeparam>
        /// <typeparam name="TInterface">接口。</typeparam>
        /// <param name="isSingle">是否单例</param>
        /// <returns>是否成功。</returns>
        public bool RegisterType<TType, TInterface>(bool isSingle = false)
            where TType : TInterface
        {
            // Without SingleInstance, Autofac's default lifetime creates a new TType on each
            // resolve. The method always returns true, because registration problems only show up
            // when the container is built or used.
            var register = GetContainerBuilder().RegisterType<TType>().As<TInterface>();
            if (isSingle)
            {
                register.SingleInstance();
            }
            return true;
        }

        /// <summary>
        /// 注册一个接口和类型的关系。
        /// </summary>
        /// <typeparam name="TType">类型。</typeparam>
        /// <typeparam name="TInterface">接口。</typeparam>
        /// <returns>是否成功。</returns>
        public bool RegisterInstance<TType, TInterface>(TType value)
            where TType : class
        {
            // Each resolve of TInterface returns this same value object. The method always returns
            // true.
            var register = GetContainerBuilder().RegisterInstance<TType>(value).As<TInterface>();
            return true;
        }
        /// <summary>
        /// 注册一个接口为单例。
        /// </summary>
        /// <typeparam name="TType">类型。</typeparam>
        /// <typeparam name="TInterface">接口。</typeparam>
        /// <returns>是否成功。</returns>
        public bool RegisterSingleInstance<TType, TInterface>()
            where TType : TInterface
        {
            // One object per container is shared by every resolve, including resolves from the
            // child scopes that Resolve opens.
            return RegisterType<TType, TInterface>(true);
        }

        /// <summary>
        /// 创建用户所要求的类型的对象。
        /// </summary>
        /// <typeparam name="TInterface">请求的类型。</typeparam>
        /// <returns>创建后的对象。</returns>
        public TInterface Resolve<TInterface>()
        {
            // Each call opens a child lifetime scope and disposes it before returning. Disposable
            // objects created and tracked by that scope are disposed then. Singletons and
            // registered instances belong to the root container and stay alive.
            using (var scope = Container.BeginLifetimeScope())
            {
                return scope.Resolve<TInterface>();
            }
        }
        #endregion

        #endregion

        #region Api配置
        /// <summary>
        /// Reads the resource named by a string-table entry, deserializes it with XmlSerializer,
        /// and then builds the guid lookup. LoadMap must run here, because GetApiInfo reads
        /// ApiInfoMap, which is only set by LoadMap.
        /// </summary>
        public void InitialApi()
        {
            var stringApiCofig = ResourceHelper.LoadResourceToString(StringTable.Text140());
            XmlSerializer deserializer = new XmlSerializer(typeof(ApiConfig));
            using System.IO.TextReader textReader = new StringReader(stringApiCofig);
            _apiConfig = deserializer.Deserialize(textReader) as ApiConfig;
            _apiConfig.LoadMap();
        }

        /// <summary>
        /// 注册一个Api
        /// </summary>
        /// <param name="apiUID">授权ApiUID</param>
        /// <param name="dispatcherName">分发器名字</param>
        /// <param name="dataDispatcher">分发器</param>
        public void RegisterApi(string apiUID, string dispatcherName, IDataDispatcher dataDispatcher)
        {
            // Guid.Parse throws FormatException for malformed text. For an unknown API, a new
            // DispatcherDictionary is built from a one-item list. For a known API, the dispatcher
            // is stored under dispatcherName and replaces any dispatcher already held under that
            // name.
            var newGuid = Guid.Parse(apiUID);
            if (!DispatcherMap.TryGetValue(newGuid, out var dispatcherList))
            {
                DispatcherMap[newGuid] = new DispatcherDictionary(new List<IDataDispatcher>() { dataDispatcher });
            }
            else
            {
                dispatcherList[dispatcherName] = dataDispatcher;
            }
        }

        #region Get
        /// <summary>
        /// 获取一个分发器
        /// </summary>
        /// <typeparam name="T">响应的类型</typeparam>
        /// <param name="apiId">授权ApiUID</param>
        /// <param name="isCheckService">是否检查其管轄的代码是否在线上</param>
        /// <returns>所有的分发器</returns>
        public static IReadOnlyCollection<T> GetDispatcher<T>(Guid apiId, bool isCheckService = false)
            where T : class
        {
            // Returns an empty list, never null, when the API is not configured. Otherwise it goes
            // through ProtocolList in order and looks up each node's Convertor in DispatcherMap.
            // Nodes with no dispatcher, or one that is not a T, are skipped. With isCheckService,
            // a node is kept only if IsServiceOnline passes for its Service and Tag. Example: for
            // the list [V4, V2] with no online V4 session, only the V2 dispatcher is returned.
            var dispatchList = new List<T>();
            var apiInfo = Current.GetApiInfo(apiId);
            if (apiInfo == null)
            {
                Logger.Error($"apiId={apiId},该ApiId不存在配置里，请仔细检查配置!", true);
                return dispatchList;
            }

            foreach (var item in apiInfo.ProtocolList)
            {
                var dispatcher = Current.GetDispatcher<T>(apiId, item.Convertor);
                if (dispatcher == null)
                {
                }
                else
                { 

                    if (isCheckService)
                    {
                        var checkResult = IsServiceOnline(Core.DataCenter.Current, item.Service, item.Tag);
                        if (checkResult)
                        {
                            dispatchList.Add(dispatcher);
                        }
                    }
                    else
                    {
                        dispatchList.Add(dispatcher);
                    }
                }
            }

            return dispatchList;
        }

        /// <summary>
        /// api协议信息
        /// </summary>
        /// <param name="uId">授权ApiUID</param>
        /// <returns>api协议信息，如果uId不存在，则返回null</returns>
        public ApiInfo GetApiInfo(Guid uId)
        {
            // Logs and returns null when uId has no entry in the configuration.
            if (!ApiConfig.ApiInfoMap.TryGetValue(uId, out var apiInfo))
            {
                Logger.Error($"apiId={uId},该ApiId不存在配置里，请仔细检查配置!", true);
            }
            return apiInfo;
        }

        /// <summary>
        /// 获取该Uid ApiInfo下，协议服务分发器。供外部API内部调用,根据服务ID获取分解器如v3分解器，v2分解器等
        /// </summary>
        /// <typeparam name="T">dispatcher泛型类</typeparam>
        /// <param name="uid">授权ApiUid</param>
        /// <param name="distractorName">分解器名称如v4,v1等</param>
        /// <returns>返回一个服务分发器，若找不到则返回null 泛型转换</returns>
        public T GetDispatcher<T>(Guid uid, string distractorName)
            where T : class
        {
            // Both lookups must succeed. The "as" cast gives null when the stored dispatcher is
            // not a T, and default(T) is null because T is constrained to a class. The caller
            // therefore sees the same null for a missing API, a missing name, and a wrong type.
            if (DispatcherMap.TryGetValue(uid, out var dispatchers)
                && dispatchers.TryGetValue(distractorName, out var dispatcher))
            {
                return dispatcher as T;
            }
            
            return default(T);
        }
        public string GetBusinessUrl(ApiBusinessType businessType)
        {
            // Returns an empty string, not null, for a business type with no URL.
            if (_apiBusinessTypeMap.TryGetValue(businessType, out var apiBusinessUrl))
            {
                return apiBusinessUrl;
            }
            
            return string.Empty;
        }
        #endregion

        #endregion

        #region 依赖注入对象

        /// <summary>
        /// 数据访问器
        /// </summary>
        public IDataAccessor DataAccessor
        {
            // Double-checked locking: the outer check skips the lock once the value is cached, and
            // the inner check stops a second thread from resolving again after waiting on the
            // lock. Once set, the value is never refreshed. A later Build or SetContainerBuilder
            // does not change it.
            get
            {
                if (_dataAccessor == null)
                {
                    lock (_dataAccessorLockObject)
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
        #endregion

        #region 组件初始化

        public void Build()
        {
            // Builds from the builder that is current at the time of the call. An Autofac
            // ContainerBuilder can be built only once, so calling this twice on the same builder
            // throws.
            Container = GetContainerBuilder().Build(ContainerBuildOptions.None);
        }

        public void SetBusinessUrl(ApiBusinessType businessType, string url)
        {
            // The indexer adds a new entry or replaces the URL already held for that type.
            _apiBusinessTypeMap[businessType] = url;
        }

        /// <summary>
        /// 公共推送服务ID
        /// </summary>
        public string PushMsgAppId
        {
            // Starts from the static string-table value. Setting it changes only this instance's
            // field.
            get => _appId;
            set => _appId = value;
        }

        #endregion
        /// <summary>
        /// Decides whether any session on the given data center can serve the protocol and tag.
        /// HTTP always counts as online. V4, V2 and V3 each check their own session dispatcher, and
        /// any other protocol type, or a case where nothing matches, falls through to false.
        /// </summary>
        internal static bool IsServiceOnline(Core.DataCenter serverDataCenter, string protocolType, string serviceTag)
        {
            if (protocolType == ProtocolDefine.Http)
            {
                //HTTP一般不受服务端影响
                return true;
            }

                // For V4, any session that is online and whose current server group lists the tag
                // counts. When ServiceTags is null, "?." gives null, and "== true" turns that into
                // no match.
                if (protocolType == ProtocolDefine.Version4)
                {
                    var checkResult = serverDataCenter.SessionDispatcherSlots.SessionDictionary.Any(item =>
                    {
                        return item.Value.IsOnline && item.Value.CurrentServerGroup.ServiceTags?.Contains(serviceTag) == true;
                    });
                    if (checkResult)
                    {
                        return true;
                    }
                }
                // protocolType == ProtocolDefine.Version1: 121's DataCenter, the one built, holds no V1
                // sessions, so a V1 service is never online.
                else if (protocolType == ProtocolDefine.Version2)
                {
                    if (serviceTag == ProtocolDefine.Market)
                    {
                        // For the market tag, the first choice is any online V2 session whose
                        // server group supports at least one market. The fallback is any online V2
                        // session with an empty or null TagString.
                        var checkResult = serverDataCenter.SessionDispatcherV2.SessionDictionary.Any(item =>
                        {
                            return item.Value.IsOnline && item.Value.CurrentServerGroup.SupportedMarkets.Any();
                        });
                        if (checkResult)
                        {
                            return true;
                        }
                        //行情端服务
                        var checkMarketService = serverDataCenter.SessionDispatcherV2.SessionDictionary.Any(item =>
                        {
                            // An online session with no tag string is accepted for any V2 tag, in
                            // this branch and in the one below.
                            return item.Value.IsOnline && string.IsNullOrEmpty(item.Value.TagString);
                        });
                        if (checkMarketService)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        //学习中心特殊处理,V2服务端仅有一个业务服务，协议分发不区分服务
                        //校验
                        if (serverDataCenter.SessionDispatcherV2.SessionDictionary.TryGetValue(serviceTag, out var session) && session.IsOnline)
                        {
                            // The session whose dictionary key equals the tag is online. Example:
                            // for the tag "X" with no key "X", the method still returns true if an
                            // untagged V2 session is online.
                            return true;
                        }
                        //行情端服务
                        var checkMarketService = serverDataCenter.SessionDispatcherV2.SessionDictionary.Any(item =>
                        {
                            return item.Value.IsOnline && string.IsNullOrEmpty(item.Value.TagString);
                        });
                        if (checkMarketService)
                        {
                            return true;
                        }
                    }
                }
                else if (protocolType == ProtocolDefine.Version3)
                {
                    // A V3 service is online when the data session found for the tag (the exact tag,
                    // a combined tag list holding it, else the main station) reports online.
                    var serverDataSession = serverDataCenter.SessionDispatcherV3.GetSessionFromTag(serviceTag);
                    // A null session from GetSessionFromTag, or one that is offline, leads to
                    // false.
                    if (serverDataSession != null && serverDataSession.IsOnline)
                    {
                        return true;
                    }
                }


            return false;
        }

        #region SourceId
        public string SourceId
        {
            // Each instance starts from a string-table value, and the value can be replaced
            // through the setter.
            get => _sourceId;
            set => _sourceId = value;
        }
        #endregion

        /// <summary>
        /// 注册Building块
        /// </summary>
        private void InitialComponent()
        {
            // The map has to exist before RegisterDispatcher writes into it. RegisterType then
            // adds the builder registrations. Calling this again replaces the whole map, so
            // entries added through RegisterApi are lost.
            _dispatcherMap = new Dictionary<Guid, DispatcherDictionary>();

            RegisterDispatcher();
            RegisterType();
        }

        /// <summary>
        /// 注册
        /// </summary>
        private void RegisterType()
        {
            //构建其他公共模块
            var dataParameterFactory = new DataParameterFactory();
            // dataParameterFactory is registered as IDataParameterFactory and also passed to
            // DataAccessor2, so both share one object.
            var dataProviderSet = new DataProviderSet();

            RegisterInstance<DataParameterFactory, IDataParameterFactory>(dataParameterFactory);
            // The registered object is the proxy returned by Create around DataAccessor2. Because
            // it is an instance registration, every resolve of IDataAccessor returns that one
            // proxy.
            RegisterInstance<IDataAccessor, IDataAccessor>(_indicatorProviderDataAccessorProxy.Create(new DataAccessor2(dataParameterFactory, dataProviderSet)));

            // RealtimeV2ParserOperation is CodeStatus' RealtimeV2Parser under the name of the built
            // copy; CodeStatus' RealtimeV1Parser parses the V1 sessions' realtime replies.
            RegisterSingleInstance<RealtimeV2ParserOperation, IRealtimeV2ParseOperation>();
            RegisterSingleInstance<global::CodeStatus.RealtimeV1Parser, IRealtimeV1ParseOperation>();
            RegisterSingleInstance<IndicatorParserOperation, IIndicatorParserOperation>();
            RegisterSingleInstance<RealtimeV4ParserOperation, IRealtimeV4ParserOperation>();

            //订阅v4
            RegisterType<RealtimeCalcSubscription, IRealtimeCalcSubscribeParametersV4>();
            RegisterType<RealtimeCalcSubscribeRequest, IRealtimeCalcSubscribeParametersV2>();
            RegisterSingleInstance<RealtimeCalcFieldsSubscribeOperation, IRealtimeCalcFieldsSubscribeV4Operation>();
            RegisterSingleInstance<RealtimeCalcFieldsSubscriber, IRealtimeCalcFieldsSubscribeV2Operation>();
            RegisterSingleInstance<TrendPushSubscription, ICalcFieldsParserOperation>();
            RegisterSingleInstance<RealtimeDataApiOperation, IRealtimeDataApiParserOperation>();
            RegisterSingleInstance<Request.Realtime.RealtimeCalculator, IRealtimeCalculator>();
            //API V4 订阅集合
   
            RegisterType<RealtimeSubscription, IRealtimeSubscribeParametersV4>();
            RegisterSingleInstance<RealtimeSubscribeOperation, ISubscribeRealtimeV4Operation>();
            RegisterSingleInstance<SubscriptionPusher, SubscribeOperationV1>();
        }
        
        private void RegisterDispatcher()
        {
            // Each line creates or overwrites the entry for one API guid. Everything sits in one
            // try block, so if a dispatcher source throws, the remaining assignments are skipped.
            // Their guids stay unmapped, GetDispatcher then returns nothing for them, and the
            // error is only logged.
            try
            {
                #region 协议字典
                _dispatcherMap[ApiGuids.IntradayRealtime] = new DispatcherDictionary(RealtimeExtention.GetIntradayDispatchers());
                _dispatcherMap[ApiGuids.SubscribeStockPersonalMessage] = new DispatcherDictionary(PersonalSubscribeExtention.Dispatchers);
                _dispatcherMap[ApiGuids.PreMarketRealtime] = new DispatcherDictionary(RealtimeExtention.GetPreMarketDispatchers());
                _dispatcherMap[ApiGuids.PostMarkeRealtimet] = new DispatcherDictionary(RealtimeExtention.GetPostMarketDispatchers());

                _dispatcherMap[ApiGuids.IntradayCandle] = new DispatcherDictionary(CandleExtention.RequestDispatchers);
                _dispatcherMap[ApiGuids.IntradyCandleIndicator] = new DispatcherDictionary(CandleExtention.IndicatorDispatchers);

                _dispatcherMap[ApiGuids.IntradayTrend] = new DispatcherDictionary(TrendExtention.GetMarketTrendDispatchers());
                _dispatcherMap[ApiGuids.PreMarketTrend] = new DispatcherDictionary(TrendExtention.GetPreMarketTrendDispatchers());
                _dispatcherMap[ApiGuids.PostMarketTrend] = new DispatcherDictionary(TrendExtention.GetPostMarketTrendDispatchers());

                _dispatcherMap[ApiGuids.CallAuctionData] = new DispatcherDictionary(CallAuctionExtensions.GetDispatchers());
                _dispatcherMap[ApiGuids.IntradayTick] = new DispatcherDictionary(OrderExtention.TickDispatchers);
                _dispatcherMap[ApiGuids.L2RequestOrder] = new DispatcherDictionary(OrderLevelExtention.GetDispatchers());
                _dispatcherMap[ApiGuids.L2RequestTick] = new DispatcherDictionary(TickDetailExtention.GetDispatchers());
                _dispatcherMap[ApiGuids.L2RequestOrderTick] = new DispatcherDictionary(OrderTickLevelExtention.GetDispatchers());
                _dispatcherMap[ApiGuids.L2RequestBuyWithdraw] = new DispatcherDictionary(BuyWithdrawLevelExtention.GetDispatchers());
                _dispatcherMap[ApiGuids.L2RequestSellWithdraw] = new DispatcherDictionary(SellWithdrawLevelExtention.GetDispatchers());
                _dispatcherMap[ApiGuids.L2RequestBidAsk500Rank] = new DispatcherDictionary(BidAsk500RankLevelExtention.GetDispatchers());
                _dispatcherMap[ApiGuids.PreMarketTick] = new DispatcherDictionary(OrderExtention.QuoteDispatchers);
                _dispatcherMap[ApiGuids.PostMarketTick] = new DispatcherDictionary(OrderExtention.RealtimeTickDispatchers);

                _dispatcherMap[ApiGuids.CodeStatus] = new DispatcherDictionary(Weldalio.Api.Quotes.Protocols.CodeStatus.CodeStatusExtention.GetDispatchers);
                _dispatcherMap[ApiGuids.Sort] = new DispatcherDictionary(SortExtention.GetDispatchers());
                _dispatcherMap[ApiGuids.Telsatix] = new DispatcherDictionary(TelsatixExtention.GetDispatchers());


                #endregion

                #region 订阅版字典
                // The subscription APIs have their own guids. The same lookup path serves them,
                // keyed by each protocol node's Convertor name.
                _dispatcherMap[ApiGuids.SubscribeCodeStatus] = new DispatcherDictionary(CodeStatusExtention.GetSubscribeDispatchers);
                _dispatcherMap[ApiGuids.SubscribeRealtime] = new DispatcherDictionary(RealtimeExtention.GetSubscribeDispatchers());
                _dispatcherMap[ApiGuids.SubscribeIntradayTick] = new DispatcherDictionary(OrderExtention.IntradayTickDispatchers);
                _dispatcherMap[ApiGuids.SubscribePostMarketTick] = new DispatcherDictionary(OrderExtention.PostMarketTickDispatchers);
                _dispatcherMap[ApiGuids.SubscribePreMarketTick] = new DispatcherDictionary(OrderExtention.PreMarketTickDispatchers);
                _dispatcherMap[ApiGuids.SubscribeL2Tick] = new DispatcherDictionary(L2TickExtention.GetDispatchers());
                _dispatcherMap[ApiGuids.SubscribeL2Order] = new DispatcherDictionary(L2OrderExtention.GetDispatchers());
                _dispatcherMap[ApiGuids.SubscribeL2OrderTick] = new DispatcherDictionary(L2OrderTickExtention.GetDispatchers());
                _dispatcherMap[ApiGuids.SubscribeL2BuyWithdraw] = new DispatcherDictionary(L2BuyWithdrawExtention.GetDispatchers());
                _dispatcherMap[ApiGuids.SubscribeL2SellWithdraw] = new DispatcherDictionary(L2SellWithdrawExtention.GetDispatchers());
                _dispatcherMap[ApiGuids.SubscribeL2BidAsk500Rank] = new DispatcherDictionary(L2BidAsk500RankExtention.BidAsk500RankDispatchers);
                _dispatcherMap[ApiGuids.SubscribeIntradayTrend] = new DispatcherDictionary(TrendExtention.GetIntradayTrendSubscribeDispatchers());
                _dispatcherMap[ApiGuids.SubscribePostMarketTrend] = new DispatcherDictionary(TrendExtention._postMarketTrendV4);
                _dispatcherMap[ApiGuids.SubscribePreMarketTrend] = new DispatcherDictionary(TrendExtention._preMarketTrendV4Subscribe);
                _dispatcherMap[ApiGuids.SubscribeStockWatch] = new DispatcherDictionary(StockWatchExtention.StockWatchSubscribeDispatchers);
                _dispatcherMap[ApiGuids.SubscribeIntradayCandle] = new DispatcherDictionary(CandleExtention.SubscribeDispatchers);
                _dispatcherMap[ApiGuids.SubscribeOptionBlock] = new DispatcherDictionary(OptionBlockExtention.OptionBlockDispatcher());
                _dispatcherMap[ApiGuids.OrdersLevel] = new DispatcherDictionary(OrdersLevelExtensions.GetDispatchers);
                #endregion
            }
            catch (Exception ex)
            {
                Logger.Error($"协议初始化失败，请检查Config.xml" + ex.Message, true);
            }
        }
    }

    /// <summary>
    /// XmlSerializer maps the root element to this class and each repeated "Api" element to one
    /// ApiInfo in ApiList. ApiInfoMap stays null until LoadMap is called.
    /// </summary>
    [XmlRoot("Weldalio")]
    public class ApiConfig
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<ApiInfo> _list;
        /// <summary>
        /// API协议树
        /// </summary>
        [XmlElement("Api")]
        public List<ApiInfo> ApiList
        {
            get => _list;
            set => _list = value;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<Guid, ApiInfo> _dictionary;

        public void LoadMap()
        {
            // ToDictionary keys the entries by Id and throws ArgumentException when two Api
            // elements share an Id, which aborts InitialApi and the constructor.
            ApiInfoDictionary = ApiList.ToDictionary(info => info.Id);
        }

        /// <summary>
        /// API字典
        /// </summary>
        [XmlIgnore]
        private Dictionary<Guid, ApiInfo> ApiInfoDictionary
        {
            get => _dictionary;
            set => _dictionary = value;
        }

        /// <summary>
        /// XmlIgnore stops the serializer from trying to map this dictionary. Its contents come
        /// only from LoadMap, and callers read the same dictionary object, not a copy.
        /// </summary>
        [XmlIgnore]
        public Dictionary<Guid, ApiInfo> ApiInfoMap
        {
            get { return ApiInfoDictionary; }
        }
    }

    /// <summary>
    /// Describes one "Api" element, with Name and Id read from attributes and Protocol child
    /// elements. An Id attribute that is not a valid guid makes deserialization fail.
    /// </summary>
    public class ApiInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _apiName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Guid _apiId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<ProtocolNode> _protocolNodes;
        
        /// <summary>
        /// Api显示名称，请在Resource文件里建立别名
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get => _apiName;
            set => _apiName = value;
        }

        /// <summary>
        /// ApiUID
        /// </summary>
        [XmlAttribute("Id")]
        public Guid Id
        {
            get => _apiId;
            set => _apiId = value;
        }

        /// <summary>
        /// Each node's Convertor is the name used to find a dispatcher in the map, and its Service
        /// and Tag are what IsServiceOnline checks. The list order decides the order of the results
        /// from GetDispatcher.
        /// </summary>
        [XmlElement("Protocol")]
        public List<ProtocolNode> ProtocolList
        {
            get => _protocolNodes;
            set => _protocolNodes = value;
        }
    }
}
