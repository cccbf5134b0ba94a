/*
 * Coordinates quote data sessions across several routers (V1, V2, V3, a vice group list and a
 * slot-based V4 router) behind one process-wide instance. The constructor connects the V1, V2, V3
 * and slot routers' callbacks to shared public events and then applies the XML configuration. This
 * lets server lists be overwritten before TryStartAsync logs each router in with UserToken.
 * StartSessionMonitor then runs two long-lived loops that reconnect offline sessions, send
 * periodic heartbeats and refresh an expired passport under one semaphore. Request and subscribe
 * methods wrap strings or subscription objects into RequestInfo for the matching router, and V2
 * responses can feed a batched C8 timing report that is packed into a binary buffer and pushed
 * out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using App.Parsing;
using App.Text;
using DataProtocolHandlers;
using Snapshots;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Model;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.V3;
using Weldalio.DataModel.Business;
using Weldalio.Serialization;

namespace Weldalio.Core
{
    /// <summary>
    /// Reached through the static Current property, because the constructor is private. It
    /// implements IConfigable through ImportConfig, while ExportConfig throws.
    /// </summary>
    public class DataCenter : IConfigable, IDataCenter
    {
        /// <summary>
        /// NoopHeatbeatV1 sends heartbeats only once at least this many seconds have passed since
        /// noopLast.
        /// </summary>
        private const int _noopPeriod = 30; //seconds
        /// <summary>
        /// Starts at construction time, so the first heartbeat round happens no earlier than
        /// _noopPeriod seconds after the instance is built. It is reset after each round.
        /// </summary>
        private DateTime noopLast = DateTime.Now;

        /// <summary>
        /// Admits one holder at a time. CheckPassportAsync waits on it, so the watchdog loop and
        /// ManuSwitchSession cannot refresh the passport at the same moment.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _asyncLock = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Raised by TryStartAsync when the main V2 session is online, and by
        /// ConnectV2SessionsAsync when no V2 session is left offline. The watchdog also raises it
        /// after a manual switch once no V1, V2 or V3 session is offline.
        /// </summary>
        public event OnlinedEventHandler Onlined;
        public event V3OnlinedEventHandler OnlinedV3;
        public event OnlinedEventHandler OnlinedV1;
        /// <summary>
        /// Raised by the watchdog just before it reconnects offline V2 sessions; offline V1 or V3
        /// sessions do not raise it.
        /// </summary>
        public event OfflinedEventHandler Offlined;
        /// <summary>
        /// Requesting through Pushed receive callbacks from the V1, V2, V3 and slot routers alike.
        /// The handlers below forward them unchanged, so a subscriber cannot tell which router
        /// fired.
        /// </summary>
        public event Weldalio.Core.Protocols.RequestingEventHandler Requesting;
        public event Weldalio.Core.Protocols.RequestedEventHandler Requested;
        public event Weldalio.Core.Protocols.ResponsedEventHandler Responsed;
        public event Weldalio.Core.Protocols.ResponsedEventHandler Pushed;
        public event Weldalio.Core.Protocols.ResponsedEventHandler MarketInitial;
        public event Weldalio.Core.Protocols.ResponsedWithSessionEventHandler KickUsers;
        public event Weldalio.Core.Protocols.LoginSuccessResult LoginSuccessed;
        /// <summary>
        /// Fed by the slot router's connect-failure callback in the shown wiring.
        /// </summary>
        public event Weldalio.Core.Protocols.ConnectFailedResult ConnectFailed;
        /// <summary>
        /// Carries the markets of V2 sessions being switched or reconnected. initMarket subscribes
        /// RemoveDataPool to it, so each raise also clears those markets from the data pool.
        /// </summary>
        public event OfflinedSessionEventHandler OfflinedSession;

        public event ElkAddLogEventHandler ElkAddLog;
        public event Weldalio.Core.Protocols.ResponsedEventHandler PersonalizedMessaged;

        /// <summary>
        /// Resolved from the current DataCenterService on every read rather than stored here.
        /// </summary>
        public static IDataAccessor DataAccessor
        {
            get
            {
                return Weldalio.Api.Quotes.Protocols.Api.DataCenterService.Current.DataAccessor;
            }
        }

        /// <summary>
        ///  unique instance
        /// </summary>
        static readonly DataCenter _current = new DataCenter();

        /// <summary>
        /// Each router is created once in the constructor and returned by the SessionsV1 to
        /// SlotSessions accessors. _sessionsVice gets no callbacks; InitV3Session appends its
        /// server groups to the V3 list.
        /// </summary>
        private readonly DataSessionRouter _sessionsV1;
        private readonly SessionRouter _sessionsV2;
        private readonly DataSessionRouter2 _sessionsV3;
        private readonly DataSessionRouter2 _sessionsVice;
        private readonly SlotSessionRouter _slotSessions;

        /// <summary>
        /// Pending C8 records, guarded by c8Lock. They are flushed into one packet when the count
        /// exceeds c8EvenNums.
        /// </summary>
        private List<C8Record> c8ReplyQueue;
        /// <summary>
        /// False until EnableC8 is called; AddToC8 returns at once while it is false.
        /// </summary>
        private bool isEnableC8;
        /// <summary>
        /// Parsed as a decimal UInt64 into the packet header's LoginId when a batch is flushed.
        /// EnableC8 replaces it.
        /// </summary>
        private string userId;
        private string emAMajor;
        private string emAVersion;
        /// <summary>
        /// Copied, cast to ushort, into the Ping field of every record created after it is set.
        /// </summary>
        private long c8Ping;
        private object c8Lock;
        /// <summary>
        /// Flush threshold. A batch is sent when the queue holds more than this many records, so
        /// with 150 the 151st record triggers it.
        /// </summary>
        private int c8EvenNums;
        /// <summary>
        /// Set while AddC8ReplyContextAsync builds and queues a record. A record that arrives in
        /// that window is dropped rather than waiting.
        /// </summary>
        private bool isC8Busy;

        private DataCenter()
        {
            _sessionsV1 = new DataSessionRouter();
            _sessionsV2 = new SessionRouter();
            _sessionsV3 = new DataSessionRouter2();
            _sessionsVice = new DataSessionRouter2();
            // The slot router gets an HdpSessionOperation here. ImportV2AndV3ServerGroupNodes and
            // MergeSlotsDataSessionGroups cast GetSessionOperation() to that type with as, so a
            // different operation type would give them null.
            var slotRouter = new SlotSessionRouter();
            slotRouter.SetSessionOperation(new HdpSessionOperation());
            _slotSessions = slotRouter;

            c8ReplyQueue = new List<C8Record>();
            isEnableC8 = false;
            userId = StringTable.Text64();
            emAMajor = StringTable.Text64();
            emAVersion = StringTable.Text64();
            c8Ping = 0;
            c8Lock = new object();
            c8EvenNums = 150;
            isC8Busy = false;

            // Callbacks are wired before ImportConfig runs, and both run while the static _current
            // field is initialized. An exception here, such as an unreadable config file,
            // therefore surfaces as a TypeInitializationException on first use of DataCenter.
            this.initSession();
            ImportConfig(ConfigXml);
        }

        /// <summary>
        /// Only subscribes handlers and hooks up language and market events; the capitalized
        /// Init…Session methods perform the actual logins.
        /// </summary>
        private void initSession()
        {
            this.initV1Session();
            this.initV2Session();
            this.initV3Session();
            this.initSlotsV4Session();
            this.initMarket();

            // A static event subscription, so WeldalioCoreLanguage keeps this instance referenced
            // for the life of the process.
            WeldalioCoreLanguage.LanguageChanged += WeldalioCoreLanguage_LanguageChanged;
        }

        private void WeldalioCoreLanguage_LanguageChanged(object sender, EventArgs e)
        {
            // Copies the description of the newly selected language into the serializer's Language
            // setting.
            WeldalioSerialization.Language = WeldalioCoreLanguage.Current.GetDescription();
        }

        private static int _initMarketDataService = 0;
        /// <summary>
        /// Reads a market data file from the application base directory and initializes
        /// MarketDataService from its text.
        /// </summary>
        public void InitMarketDataService()
        {
            // Interlocked.Exchange lets only the first call proceed. The flag is set before the
            // file is checked, so a missing file or a failed parse is not retried by later calls.
            if (Interlocked.Exchange(ref _initMarketDataService, 1) == 1)
            {
                return;
            }

            string marketDataContent = string.Empty;
            try
            {
                var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringTable.Text313());
                // A missing file is not treated as an error; the method returns without logging.
                if (!System.IO.File.Exists(path))
                {
                    return;
                }

                marketDataContent = System.IO.File.ReadAllText(path);

                Weldalio.MarketData.Registry.MarketDataService.Instance.InitializeFromString(marketDataContent);
            }
            catch (Exception e)
            {
                // Only the message is logged, and the exception does not propagate to the caller.
                Protocols.Logger.Error(StringTable.Text314() + e.Message, true);
            }
        }


        /// <summary>
        ///  singleton
        /// </summary>
        public static DataCenter Current
        {
            get =>_current;
        }

        private XElement _configXml = null;
        /// <summary>
        /// Loaded on first read from a fixed relative path under the entry assembly's directory,
        /// then cached. XElement.Load throws when the file is absent or malformed, and nothing here
        /// catches it.
        /// </summary>
        public XElement ConfigXml
        {
            get
            {
                if (null == _configXml)
                {
                    string localPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                    string configPath = System.IO.Path.Combine(localPath, StringTable.Text315(), StringTable.Text316());
                    var xe = XElement.Load(configPath);
                    _configXml = xe;
                }
                return _configXml;
            }
        }

        /// <summary>
        /// Set by ImportConfig when the matching config node is enabled and has replaced that
        /// router's server list.
        /// </summary>
        private bool _isV1Overwritten = false;
        private bool _isV2Overwritten = false;

        private bool _isV3Overwritten = false;

        public bool IsV1Overwritten
        {
            get => _isV1Overwritten;
            set => _isV1Overwritten = value;
        }

        public bool IsV2Overwritten
        {
            get => _isV2Overwritten;
            set => _isV2Overwritten = value;
        }

        public bool IsV3Overwritten
        {
            get => _isV3Overwritten;
            set => _isV3Overwritten = value;
        }


        /// <summary>
        /// is online
        /// </summary>
        private bool _isOnline = false;

        /// <summary>
        /// True after a successful start or a full reconnect. The watchdog sets it false as soon as
        /// it finds any V1, V2 or V3 session offline.
        /// </summary>
        public bool IsOnline
        {
            get => _isOnline;
            internal set => _isOnline = value;
        }

        /// <summary>
        /// Defaults to true, so InitV1Session keeps only the passport V1 groups that support at
        /// least one Hongkong market.
        /// </summary>
        private bool _isV1HongkongOnly = true;

        public bool IsV1HongkongOnly
        {
            get => _isV1HongkongOnly;
            internal set => _isV1HongkongOnly = value;
        }

        /// <summary>
        /// When set before InitV3Session runs, that method appends an extra fixed V3 server group.
        /// </summary>
        private bool _isWencaiTest = false;
        public bool IsWencaiTest
        {
            get => _isWencaiTest;
            set => _isWencaiTest = value;
        }

        /// <summary>
        ///  Auth Token
        /// </summary>
        private IAuthToken _useToken = null;

        /// <summary>
        /// Has to be set before TryStartAsync. Each Init…Session method reads its AuthPassport and
        /// passes it to the router login, and the watchdogs reuse it for reconnects.
        /// </summary>
        public IAuthToken UserToken
        {
            get => _useToken;
            set => _useToken = value;
        }


        /// <summary>
        /// is main hq login sucecss
        /// </summary>
        /// <returns></returns>
        public async Task<bool> TryStartAsync()
        {
            // All four logins start in parallel, but only V1 and V2 are awaited. The V3 and slot
            // tasks keep running after this method returns, and their results are not inspected
            // here.
            var v2Task = Task.Run(InitV2Session);
            var v1Task = Task.Run(InitV1Session);
            var v3Task = Task.Run(InitV3Session);
            var slotsTask = Task.Run(InitSlotsV4Session);
            await Task.WhenAll(v1Task, v2Task);

            // Success depends only on the session behind the first V2 server group; V1 results do
            // not affect the return value.
            if (IsM_hqMainOnlined)
            {
                IsOnline = true;
                Onlined?.Invoke();
            }
            return IsM_hqMainOnlined;
        }

        #region --data center config--

        /// <summary>
        /// Reads enabled server entries from the V1 node of the server section and merges each into
        /// the V1 list by tag set. It uses First, so the section needs a matching node or
        /// InvalidOperationException is thrown. V1 tags are split on ';', while the V3 and slot
        /// importers split on ','.
        /// </summary>
        private void ImportV1ServerGroupNodes()
        {
            XElement xe = ConfigXml.Element(StringTable.Text317());
            var groups = xe?.Elements(StringTable.Text318()).First(f => f.Attribute(StringTable.CachedString872())?.Value == StringTable.CachedString873())?.Elements(StringTable.Text319())?.Where(w => w.Attribute(StringTable.Text326())?.Value == StringTable.Text327()).Select(touristXml => new DataServerGroup
            {
                HostOrIp = touristXml.Attribute(StringTable.CachedString874()).Value,
                Port = Convert.ToUInt16(touristXml.Attribute(StringTable.CachedString875()).Value),
                ServiceTags = touristXml.Attribute(StringTable.CachedString876()).Value.Split(';'),
            }).ToList();
            // When no enabled entries are found the V1 list is left as it is.
            if (groups?.Count > 0)
            {
                groups.ForEach(sg => OverWriteSignleServerGroupV1(sg));
            }
        }


        /// <summary>
        /// Works like the V1 importer but on the V3 node, and FirstOrDefault lets a missing node
        /// mean no change. InitV3Session calls it after appending vice and test groups, so a config
        /// entry with identical tags replaces those groups.
        /// </summary>
        private void ImportV3ServerGroupNodes()
        {
            XElement xe = ConfigXml.Element(StringTable.Text317());
            var groups = xe?.Elements(StringTable.Text318()).FirstOrDefault(f => f.Attribute(StringTable.CachedString872())?.Value == StringTable.CachedString877())?.Elements(StringTable.Text319())?.Where(w => w.Attribute(StringTable.Text326())?.Value == StringTable.Text327()).Select(touristXml => new DataServerGroup
            {
                HostOrIp = touristXml.Attribute(StringTable.CachedString874()).Value,
                Port = Convert.ToUInt16(touristXml.Attribute(StringTable.CachedString875()).Value),
                ServiceTags = touristXml.Attribute(StringTable.CachedString876()).Value.Split(','),
            }).ToList();
            if (groups?.Count > 0)
            {
                groups.ForEach(sg => OverWriteSignleServerGroupV3(sg));
            }
        }

        /// <summary>
        /// Builds the slot router's server list from the config node matched by CachedString878 and
        /// hands it over wholesale through SetServerGroups.
        /// </summary>
        private void ImportV2AndV3ServerGroupNodes()
        {
            XElement xe = ConfigXml.Element(StringTable.Text317());

            var groups = xe?.Elements(StringTable.Text318()).FirstOrDefault(f => f.Attribute(StringTable.CachedString872())?.Value == StringTable.CachedString878())?.Elements(StringTable.Text319())?.Where(w => w.Attribute(StringTable.Text326())?.Value == StringTable.Text327()).Select(touristXml => new DataServerGroup
            {
                HostOrIp = touristXml.Attribute(StringTable.CachedString874()).Value,
                Port = Convert.ToUInt16(touristXml.Attribute(StringTable.CachedString875()).Value),
                ServiceTags = touristXml.Attribute(StringTable.CachedString876()).Value.Split(','),
            }).ToList();

            // A missing node leaves the slot router's list untouched. A node that exists but has
            // no enabled entries still gives an empty list, and that empty list is set.
            if (groups != null)
            {
                // When any group carries the Text320 tag, a PushHandlerPreprocessor is registered
                // under that tag on the slot router's HdpSessionOperation before the groups are
                // set.
                if (groups.Any(a => a.ServiceTags.Contains(StringTable.Text320())))
                {
                    (((SessionManagerBase<DataRequestSlot, DataResponseSlot, DataSubscriptionSlot, DataPushJob, DataSessionSlot>)SlotSessions()).GetSessionOperation() as HdpSessionOperation).PreOperations[StringTable.Text320()] = new PushHandlerPreprocessor();
                }

                SlotSessions().SetServerGroups(groups);
            }
        }

        #endregion

        /// <summary>
        /// Bundles the request text, trace info, protocol and optional extra parameters. Callers
        /// set Key or replace ExtraParams afterwards where they need to.
        /// </summary>
        private RequestInfo CreateQuery(string request_string, Weldalio.Core.DataModel.Statistic.HqStatisticTraceInfo traceInfo, ProtocolType proto_type, Dictionary<string, object> extraParams = null)
        {
            return new RequestInfo() { RequestString = request_string, TraceInfo = traceInfo, RequestType = proto_type, ExtraParams = extraParams };
        }

        /// <summary>
        /// initialize the dc
        /// </summary>
        public void Initialize(Weldalio.Api.Quotes.DataCenterSettings settings)
        {
            // Stores the settings' ApplicationAbility globally before building the
            // DataCenterService registrations.
            Weldalio.Core.Interfaces.AppAbilityControler.ApplicationAbility = settings.ApplicationAbility;
            //iocs
            Weldalio.Api.Quotes.Protocols.Api.DataCenterService.Current.Build();
        }

        /// <summary>
        ///  主站session服务器时间（V2Current）
        /// </summary>
        ///
        public DateTime ServerTimeV2
        {
            get
            {
                try
                {
                    // Uses the first entry of the V2 session map. An empty map or a missing login
                    // result throws, and the local clock is returned instead.
                    var item = SessionsV2().GetSessionMap().First();
                    return item.Value.CurrentLoginResult.ServerTime;
                }
                catch (Exception)
                {
                    return DateTime.Now;
                }
            }
        }

        public DateTime ServerTimeV3
        {
            get
            {
                try
                {
                    // Same fallback as ServerTimeV2, but read from the first V3 session.
                    var itemV3 = SessionsV3().GetSessionMap().First();
                    return itemV3.Value.CurrentLoginResult.ServerTime;
                }
                catch (Exception)
                {
                    return DateTime.Now;
                }
            }
        }

        public bool BratenorEnabled
        {
            get
            {
                // An empty V2 session map makes First throw, which is caught and reported as
                // false.
                try
                {
                    var session = SessionsV2().GetSessionMap().First();
                    if (session.Value.CurrentLoginResult != null)
                    {
                        // True only when the first V2 session's login result lists the BRATENOR
                        // channel.
                        return session.Value.CurrentLoginResult.BratenorChannels?.Any() == true && session.Value.CurrentLoginResult.BratenorChannels.Contains(StringTable.Text321());
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                return false;
            }
        }

        /// <summary>
        /// 请求协议V2
        /// </summary>
        /// <param name="request_string"></param>
        /// <returns></returns>
        public async Task<DataResponseV2> RequestDataV2Async(string request_string, Weldalio.Core.DataModel.Statistic.HqStatisticTraceInfo traceInfo)
        {
            // This V2 request path is the one that feeds AddToC8, and AddToC8 does nothing until
            // EnableC8 has been called.
            var response = await SessionsV2().RequestDataAsync(CreateQuery(request_string, traceInfo, ProtocolType.Hdp));
            AddToC8(request_string, response);
            return response;
        }

        public DataPushJob SubscribeDataV2Async(string request_string)
        {
            // String-based V2 subscriptions carry no trace info and no routing key.
            var job = SessionsV2().SubscribeToData(CreateQuery(request_string, null, ProtocolType.Hdp));
            return job;
        }

        public DataPushJob SubscribeDataV1Async(string request_string, Dictionary<string, object> extraParams = null)
        {
            // extraParams is passed through unchanged. The ISubscribeV1 overload uses the same
            // slot to carry an UltiDataHead under the Text322 key.
            var req = CreateQuery(request_string, null, ProtocolType.HdpC3Unicast, extraParams);

            var job = SessionsV1().SubscribeToData(req);
            return job;
        }

        public DataPushJob SubscribeDataV4Async(ServiceTypeV4 requestId, string requesString, ProtocolType protocol)
        {
            var req = new RequestInfo() { RequestString = requesString, RequestType = protocol };
            // Here the request ID is stored as the ServiceTypeV4 value itself, whereas
            // RequestDataV4Async stores it cast to ushort. No Key is set, unlike in the
            // ISubscribeV4 overload.
            req.ExtraParams = new Dictionary<string, object> { { Weldalio.Api.Quotes.Protocols.Api.ProtocolDefine.RequestID, requestId } };
            var job = SlotSessions().SubscribeToData(req);
            return job;
        }

        /// <summary>
        /// 订阅数据V4
        /// </summary>
        /// <param name="subscribeData"></param>
        /// <returns></returns>
        public DataPushJob SubscribeDataV4Async(Weldalio.Api.Quotes.Protocols.Api.ISubscribeV4 subscribeData)
        {
            var req = new RequestInfo() { Subscribe = subscribeData, RequestType = ProtocolType.HdpC9Unicast };
            req.ExtraParams = new Dictionary<string, object> { { Weldalio.Api.Quotes.Protocols.Api.ProtocolDefine.RequestID, subscribeData.ServiceType } };
            // ServerTag becomes the routing Key, and the subscription object travels in Subscribe
            // instead of a request string.
            req.Key = subscribeData.ServerTag;
            var job = SlotSessions().SubscribeToData(req);
            return job;
        }

        public DataPushJob SubscribeDataV2Async(Weldalio.Api.Quotes.Protocols.Api.ISubscribeV2 subscribeData)
        {
            // Mirrors the ISubscribeV4 overload but goes to the V2 router with the Hdp protocol.
            var req = new RequestInfo() { Subscribe = subscribeData, RequestType = ProtocolType.Hdp, Key = subscribeData.ServerTag, ExtraParams = new Dictionary<string, object> { { Weldalio.Api.Quotes.Protocols.Api.ProtocolDefine.RequestID, subscribeData.ServiceType } } };
            var job = SessionsV2().SubscribeToData(req);
            return job;
        }

        public DataPushJob SubscribeDataV1Async(Weldalio.Api.Quotes.Protocols.Api.ISubscribeV1 subscribeData)
        {
            // The UltiDataHead is built from fixed arguments and stored under the same Text322 key
            // that RequestDataV1Async uses for a caller-supplied head.
            var ulti = new UltiDataHead(0, 2, 0, 8192, 0);
            var req = new RequestInfo() { Subscribe = subscribeData, RequestType = ProtocolType.HdpC3Unicast, Key = subscribeData.ServerTag, ExtraParams = new Dictionary<string, object> { { StringTable.Text322(), ulti } } };
            var job = SessionsV1().SubscribeToData(req);
            return job;
        }

        /// <summary>
        ///  get v2 session state
        /// </summary>
        /// <returns></returns>
        public string GetSesstionState()
        {
            // Concatenates the state text of every V2 session operation in router order, giving an
            // empty string when there are none.
            var sessions = SessionsV2().GetSessionOperation();
            string stateInfo = string.Empty;
            foreach (var item in sessions)
            {
                stateInfo += item.GetSessionState();
            }
            return stateInfo;
        }

        /// <summary>
        /// 获取统计对象的服务器包接收数量及其每个服务器的Ip地址端口号
        /// </summary>
        /// <returns></returns>
        public List<(string, int)> PopTraceTotalCountInfo(out string userIp)
        {
            userIp = string.Empty;
            List<(string, int)> result = new List<(string, int)> ();
            // Reads and then zeroes each session's packet counter, so a second call reports only
            // packets received since the first. Sessions with a zero count add no entry.
            var sessions = CurrentV2Sessions;
            foreach (var session in sessions)
            {
                if (session.TraceStatisticPackTotalCount > 0)
                {
                    // Each entry pairs the endpoint, formatted through Text71, with the count. A
                    // missing endpoint formats its address and port as empty text.
                    result.Add((string.Format(StringTable.Text71(), session.ConnectedEndPoint?.Address?.ToString(), session.ConnectedEndPoint?.Port), session.TraceStatisticPackTotalCount));
                    session.TraceStatisticPackTotalCount = 0;
                }
                // userIp comes from the first V2 session with a non-empty UserRealIp. V3 and V1
                // sessions are not consulted for it, and it stays empty when none has one.
                if (string.IsNullOrEmpty(userIp) && !string.IsNullOrEmpty(session.UserRealIp))
                {
                    userIp = session.UserRealIp;
                }
            }

            var sessionsv3 = CurrentV3Sessions;
            foreach (var session in sessionsv3)
            {
                if (session.TraceStatisticPackTotalCount > 0)
                {
                    result.Add((string.Format(StringTable.Text71(), session.ConnectedEndPoint?.Address?.ToString(), session.ConnectedEndPoint?.Port), session.TraceStatisticPackTotalCount));
                    session.TraceStatisticPackTotalCount = 0;
                }
            }

            var sessionsv1 = CurrentV1Sessions;
            foreach (var session in sessionsv1)
            {
                if (session.TraceStatisticPackTotalCount > 0)
                {
                    result.Add((string.Format(StringTable.Text71(), session.ConnectedEndPoint?.Address?.ToString(), session.ConnectedEndPoint?.Port), session.TraceStatisticPackTotalCount));
                    session.TraceStatisticPackTotalCount = 0;
                }
            }
            return result;
        }

        public double GetSesstionStateList(ref int total_count)
        {
            // Returns the state list of the first V2 operation whose group is the main HQ group or
            // has Main priority, passing total_count through by ref. When none matches it returns
            // 0 and leaves total_count untouched.
            var sessions = SessionsV2().GetSessionOperation();
            foreach (var item in sessions)
            {
                if (item.CurrentServerGroup.IsMainHqServerGroup || item.CurrentServerGroup.Priority == DataServerGroupPriority.Main)
                {
                    var r = item.GetSessionStateList(ref total_count);
                    return r;
                }
            }
            return 0;
        }

        /// <summary>
        /// 当前推送信息
        /// </summary>
        /// <returns></returns>
        public string GetPushJobInfo()
        {
            // Concatenates the push job details of every V2 session operation, in router order.
            var sessions = SessionsV2().GetSessionOperation();
            string pushJobInfo = string.Empty;
            foreach (var item in sessions)
            {
                pushJobInfo += item.BuildPushJobDetails();
            }
            return pushJobInfo;
        }

        /// <summary>
        ///  请求协议V1
        /// </summary>
        /// <param name="request_string"></param>
        /// <returns></returns>
        public async Task<DataResponseV1> RequestDataV1Async(string request_string, Weldalio.Core.DataModel.Statistic.HqStatisticTraceInfo traceInfo)
        {
            // V1 requests use the HdpC5Unicast protocol and carry no extra parameters in this
            // overload.
            return await SessionsV1().RequestDataAsync(CreateQuery(request_string, traceInfo, ProtocolType.HdpC5Unicast, null));
        }

        /// <summary>
        ///  请求协议V1
        /// </summary>
        /// <param name="request_string"></param>
        /// <returns></returns>
        public  async Task<DataResponseV1> RequestDataV1Async(string request_string, UltiDataHead ultiHead, Weldalio.Core.DataModel.Statistic.HqStatisticTraceInfo traceInfo)
        {
            var request = CreateQuery(request_string, traceInfo, ProtocolType.HdpC5Unicast, null);
            // The caller's UltiDataHead becomes the only extra parameter, stored under the Text322
            // key.
            request.ExtraParams = new Dictionary<string, object> { { StringTable.Text322(), ultiHead } };
            return await SessionsV1().RequestDataAsync(request);
        }

        #region v3

        /// <summary>
        /// 获取数据v3
        /// </summary>
        /// <param name="request_string"></param>
        /// <returns></returns>
        public async Task<DataResponseV3> RequestDataV3Async(string request_string, Weldalio.Core.DataModel.Statistic.HqStatisticTraceInfo traceInfo)
        {
            // Sent through the V3 router with HdpC5Unicast and no extra parameters.
            return await this.SessionsV3().RequestDataAsync(CreateQuery(request_string, traceInfo, ProtocolType.HdpC5Unicast, null));
        }

        /// <summary>
        /// 获取数据v3
        /// </summary>
        /// <param name="request_string"></param>
        /// <param name="jsonString">Json加密串</param>
        /// <returns></returns>
        public async Task<DataResponseV3> RequestDataV3Async(string requestString, string jsonString, Weldalio.Core.DataModel.Statistic.HqStatisticTraceInfo traceInfo)
        {

            var request = CreateQuery(requestString, traceInfo, ProtocolType.HdpC5Unicast, null);
            // The JSON string is passed on as an extra parameter under CachedString885; nothing is
            // done to it here.
            request.ExtraParams = new Dictionary<string, object>{{ StringTable.CachedString885(), jsonString}};
            return await SessionsV3().RequestDataAsync(request);
        }

        #endregion

        #region V4Slots
        ///Slots V4
        public async Task<DataResponseSlot> RequestDataV4Async(ServiceTypeV4 requestId, string requestString, ProtocolType protocol)
        {
            // A fresh trace info is created per call, and SendRequestStartTime is stamped just
            // before sending, so callers cannot supply their own trace.
            Weldalio.Core.DataModel.Statistic.HqStatisticTraceInfo traceInfo = new Weldalio.Core.DataModel.Statistic.HqStatisticTraceInfo();
            var request = CreateQuery(requestString, traceInfo, protocol);
            traceInfo.TraceTime = new Core.DataModel.Statistic.ElkTraceTime();
            traceInfo.TraceTime.SendRequestStartTime = DateTime.Now;
            // Without an explicit key the request is routed under the fixed CachedString886 key;
            // the next overload takes the key from the caller instead.
            request.Key = StringTable.CachedString886();
            request.RequestType = protocol;
            // The request ID is stored cast to ushort.
            request.ExtraParams = new Dictionary<string, object> { { Weldalio.Api.Quotes.Protocols.Api.ProtocolDefine.RequestID, (ushort)requestId } };
            var m = await SlotSessions().RequestDataAsync(request);
            return m;
        }


        public async Task<DataResponseSlot> RequestDataV4Async(string key, ServiceTypeV4 requestId, string requestString, ProtocolType protocol)
        {
            Weldalio.Core.DataModel.Statistic.HqStatisticTraceInfo traceInfo = new Weldalio.Core.DataModel.Statistic.HqStatisticTraceInfo();
            var request = CreateQuery(requestString, traceInfo, protocol);
            traceInfo.TraceTime = new Core.DataModel.Statistic.ElkTraceTime();
            traceInfo.TraceTime.SendRequestStartTime = DateTime.Now;
            request.RequestType = protocol;
            request.ExtraParams = new Dictionary<string, object> { { Weldalio.Api.Quotes.Protocols.Api.ProtocolDefine.RequestID, (ushort)requestId } };
            request.Key = key;
            var m = await SlotSessions().RequestDataAsync(request);
            return m;
        }

        public async Task<IResponseMessage> RequestDataV4Async(string Key, ServiceTypeV4 requestId, string requestString)
        {
            // Sends through the keyed overload with HdpC9Unicast and wraps the single slot
            // response in a new ResponseMessage body.
            var retResp = new Weldalio.Api.Quotes.Protocols.Api.ResponseMessage();

            var resp = await RequestDataV4Async(Key, requestId, requestString, ProtocolType.HdpC9Unicast);

            retResp.Body.DataResponses.Add(resp);

            return retResp;
        }

        #endregion

        public DataPushJob SubscribeDataV3Async(string requesString)
        {
            // String-based V3 subscriptions use HdpC5Unicast with no trace info or key.
            var job = SessionsV3().SubscribeToData(CreateQuery(requesString, null, ProtocolType.HdpC5Unicast));
            return job;
        }

        public DataPushJob SubscribeDataSlotAsync(RequestInfo requestInfo)
        {
            // The caller-built RequestInfo goes to the slot router as it is; nothing is added
            // here.
            var job = SlotSessions().SubscribeToData(requestInfo);
            return job;
        }

        /// <summary>
        /// 获取订阅信息
        /// </summary>
        /// <returns></returns>
        public string GetSubscriptionStatus()
        {
            // v1Info holds the V2 router description and v2Info the V3 one. The two are placed
            // between three StringTable fragments.
            var v1Info = SessionsV2().DescribeSessions();
            var v2Info = SessionsV3().DescribeSessions();
            return StringTable.Text323() + v1Info + StringTable.Text324() + v2Info + StringTable.Text325();
        }

        #region servers

        public bool OverwriteServersGroups(XElement session_node, List<DataServerGroup> serversSrc)
        {
            // Acts only when the node exists and its Text326 attribute equals the Text327 value. A
            // node without that attribute throws NullReferenceException. On success serversSrc is
            // cleared and refilled in place.
            if (session_node != null && session_node.Attribute(StringTable.Text326()).Value == StringTable.Text327())
            {
                // Select is deferred, so ports and tags are parsed during AddRange, after Clear. A
                // malformed port therefore throws with serversSrc already emptied. Tags are split
                // on ','.
                var serversGroup = session_node.Elements(StringTable.Text319()).Select(touristXml => new DataServerGroup
                {
                    HostOrIp = touristXml.Attribute(StringTable.CachedString874()).Value,
                    Port = Convert.ToUInt16(touristXml.Attribute(StringTable.CachedString875()).Value),
                    ServiceTags = touristXml.Attribute(StringTable.CachedString876()).Value.Split(','),
                });
                serversSrc.Clear();
                if (serversGroup != null)
                {
                    serversSrc.AddRange(serversGroup);
                    // Returns true even when the node has no server children, leaving serversSrc
                    // empty.
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Removes V1 groups whose tags, joined with commas in their stored order, equal the new
        /// group's, then appends the new group at the end. For example, existing tags [a, b] match
        /// a new [a, b] but not [b, a]. The incoming tags and the list before and after are logged.
        /// </summary>
        public void OverWriteSignleServerGroupV1(DataServerGroup servers_groups_v1)
        {

            Protocols.Logger.Info(StringTable.Text328() + Newtonsoft.Json.JsonConvert.SerializeObject(servers_groups_v1.ServiceTags), true);
            Protocols.Logger.Info(StringTable.Text329() + Newtonsoft.Json.JsonConvert.SerializeObject(SessionsV1().GetServerGroups().Select(a => a.ServiceTags).ToList()), true);
            // ToList materializes the matches before Remove runs, so the list is not being
            // enumerated while it changes.
            var existed = SessionsV1().GetServerGroups().Where(a => string.Join(",", a.ServiceTags) == string.Join(",", servers_groups_v1.ServiceTags))?.ToList();
            if (existed?.Count > 0)
            {
                existed.ForEach(a =>
                {
                    Protocols.Logger.Info(StringTable.CachedString881() + Newtonsoft.Json.JsonConvert.SerializeObject(a.ServiceTags), true);
                    SessionsV1().GetServerGroups().Remove(a);
                });
            }
            SessionsV1().GetServerGroups().Add(servers_groups_v1);
            Protocols.Logger.Info(StringTable.Text330() + Newtonsoft.Json.JsonConvert.SerializeObject(SessionsV1().GetServerGroups().Select(a => a.ServiceTags).ToList()), true);
        }

        /// <summary>
        /// Same remove-then-append replacement as OverWriteSignleServerGroupV1, applied to the V3
        /// list.
        /// </summary>
        public void OverWriteSignleServerGroupV3(DataServerGroup servers_groups_v3)
        {
            Protocols.Logger.Info(StringTable.Text328() + Newtonsoft.Json.JsonConvert.SerializeObject(servers_groups_v3.ServiceTags), true);
            Protocols.Logger.Info(StringTable.Text329() + Newtonsoft.Json.JsonConvert.SerializeObject(SessionsV3().GetServerGroups().Select(a => a.ServiceTags).ToList()), true);
            var existed = SessionsV3().GetServerGroups().Where(a => string.Join(",", a.ServiceTags) == string.Join(",", servers_groups_v3.ServiceTags))?.ToList();
            if (existed?.Count > 0)
            {
                existed.ForEach(a =>
                {
                    Protocols.Logger.Info(StringTable.CachedString881() + Newtonsoft.Json.JsonConvert.SerializeObject(a.ServiceTags), true);
                    SessionsV3().GetServerGroups().Remove(a);
                });
            }
            SessionsV3().GetServerGroups().Add(servers_groups_v3);
            Protocols.Logger.Info(StringTable.Text330() + Newtonsoft.Json.JsonConvert.SerializeObject(SessionsV3().GetServerGroups().Select(a => a.ServiceTags).ToList()), true);
        }

        /// <summary>
        /// used for vice hq
        /// </summary>
        /// <param name="servers_groups_v3"></param>
        public void OverwriteServerGroupsVice(IList<DataServerGroup> servers_groups_v3)
        {
            // Clearing happens first, so passing null leaves the vice list empty.
            SessionsVice().GetServerGroups().Clear();
            if (servers_groups_v3 != null)
            {
                SessionsVice().GetServerGroups().AddRange(servers_groups_v3);
            }
        }


        /// <summary>
        /// Sets DisplayName on V1, V2 or V3 groups whose ServiceTags is null or holds only empty
        /// strings; any other SessionType changes nothing. All returns true for an empty array, so
        /// a group with no tags at all also qualifies.
        /// </summary>
        public void SetOverwriteGroupsDisplayName(SessionType type, string displayName)
        {
            List<DataServerGroup> groups = null;
            if (type == SessionType.V2)
            {
                groups = SessionsV2().GetServerGroups();
            }
            else if (type == SessionType.V1)
            {
                groups = SessionsV1().GetServerGroups();
            }
            else if (type == SessionType.V3)
            {
                groups = SessionsV3().GetServerGroups();
            }

            if (groups != null)
            {
                foreach (var group in groups)
                {
                    if (group.ServiceTags == null || group.ServiceTags.All(a => string.IsNullOrEmpty(a)))
                    {
                        group.DisplayName = displayName;
                    }
                }
            }
        }

        #endregion



        #region Configable

        public XElement ExportConfig()
        {
            // Configuration can only be imported; exporting throws.
            throw new NotSupportedException();
        }

        private bool _isHqSupportV1 = false;

        public bool IsHqSupportV1
        {
            get => _isHqSupportV1;
            set => _isHqSupportV1 = value;
        }

        private bool _isSupportHdp = false;

        public bool IsSupportHdp
        {
            get => _isSupportHdp;
            set => _isSupportHdp = value;
        }

        /// <summary>
        /// True only when V1 support is enabled and every security is in a Hongkong market. A null
        /// list gives false, while an empty list gives true because Any finds no non-Hongkong
        /// entry.
        /// </summary>
        public static bool IsHqSupportV1Dispather(IEnumerable<Security> securities)
        {
            if (!Current.IsHqSupportV1)
            {
                return false;
            }
            else if (securities == null || securities.Any(a => !a.Market.IsOneOfHongkong()))
            {
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// import xml
        /// </summary>
        /// <param name="xe"></param>
        public void ImportConfig(XElement xe)
        {
            var serviceSettingsNode = xe.Element(StringTable.Text331());
            if (serviceSettingsNode != null)
            {
                // When the settings node exists, its Text332 child and that child's Text333 and
                // Text334 attributes are required; a missing one throws NullReferenceException.
                Protocols.Logger.EnableDebugLog = serviceSettingsNode.Element(StringTable.Text332()).Attribute(StringTable.Text333()).Value == StringTable.Text327();
                // An unparsable level leaves logLevel at 0, and that 0 is still applied.
                int.TryParse(serviceSettingsNode.Element(StringTable.Text332()).Attribute(StringTable.Text334()).Value, out var logLevel);
                Protocols.Logger.DebugLogLevel = logLevel;
                var requestLogNode = serviceSettingsNode.Element(StringTable.Text335());
                if (requestLogNode != null)
                {
                    Protocols.Logger.EnableRequestLog = requestLogNode.Attribute(StringTable.Text332()).Value == StringTable.Text327();
                }

                // A missing element or attribute makes IsHqSupportV1 false through the
                // null-conditional chain.
                IsHqSupportV1 = serviceSettingsNode.Element(StringTable.Text336())?.Attribute(StringTable.Text333())?.Value == StringTable.Text327();
            }

            var serverratorNode = xe.Element(StringTable.Text317());
            if (serverratorNode != null)
            {
                var serverNodes = serverratorNode.Elements(StringTable.Text318());
                // Every server node needs the CachedString872 attribute, because the predicate
                // reads .Value without a null check and throws on the first node that lacks it.
                var v1Servers = serverNodes.FirstOrDefault(p => p.Attribute(StringTable.CachedString872()).Value == StringTable.CachedString873());
                // A list refilled here with entries is non-empty by the time InitV1Session or
                // InitV3Session runs, so those methods keep it instead of taking passport groups.
                if (OverwriteServersGroups(v1Servers, SessionsV1().GetServerGroups()))
                {
                    IsV1Overwritten = true;
                }

                // The V2 list is matched by CachedString879, which is a different key from the
                // CachedString878 node that ImportV2AndV3ServerGroupNodes feeds to the slot
                // router.
                var v2Sessions = serverNodes.FirstOrDefault(p => p.Attribute(StringTable.CachedString872()).Value == StringTable.CachedString879());
                if (OverwriteServersGroups(v2Sessions, SessionsV2().GetServerGroups()))
                {
                    IsV2Overwritten = true;
                }

                var v3Sessions = serverNodes.FirstOrDefault(p => p.Attribute(StringTable.CachedString872()).Value == StringTable.CachedString877());
                if (OverwriteServersGroups(v3Sessions, SessionsV3().GetServerGroups()))
                {
                    IsV3Overwritten = true;
                }

                //ViceSessions
                try
                {
                    // The vice import is the only one wrapped in try. Its errors are logged and
                    // construction continues, while V1, V2 and V3 import errors propagate.
                    var viceSessions = serverNodes.FirstOrDefault(p => p.Attribute(StringTable.CachedString872()).Value == StringTable.CachedString880());
                    OverwriteServersGroups(viceSessions, SessionsVice().GetServerGroups());
                }
                catch (Exception err)
                {
                    Protocols.Logger.Error(string.Format(StringTable.CachedString866(), err.GetType(), err.Message, err.StackTrace), true);
                }
            }
        }

        #endregion

        #region event public

        private void initV1Session()
        {
            // Binds each V1 router callback to a forwarding handler. MarketInitial is fed from the
            // router's ResponseFailed hook.
            SessionsV1().AddRequesting(RequestHandler);
            SessionsV1().AddRequested(RequestedHandler);
            SessionsV1().AddResponseReceived(ResponseHandler);
            SessionsV1().AddResponseProcessed(PushedHandler);
            SessionsV1().AddResponseFailed(MarketInitialHandler);
            SessionsV1().AddResponseWithSession(KickUsersHandler);
            SessionsV1().AddLoginSucceeded(LoginSuccessHandler);
        }

        private void initV2Session()
        {
            SessionsV2().AddRequesting(RequestingHandlerV2);
            SessionsV2().AddRequested(RequestedHandlerV2);
            SessionsV2().AddResponseReceived(ResponseHandlerV2);
            SessionsV2().AddResponseProcessed(PushedHandlerV2);
            SessionsV2().AddResponseFailed(MarketInitialHandlerV2);
            SessionsV2().AddResponseWithSession(KickUsersHandlerV2);
            SessionsV2().AddLoginSucceeded(LoginSuccessHandlerV2);
        }

        /// <summary>
        /// V3 also wires personalized messages through AddResponseDelivered but registers no
        /// KickUsers hook.
        /// </summary>
        private void initV3Session()
        {
            SessionsV3().AddRequesting(RequestingHandlerV3);
            SessionsV3().AddRequested(RequestedHandlerV3);
            SessionsV3().AddResponseReceived(ResponseHandlerV3);
            SessionsV3().AddResponseProcessed(PushedHandlerV3);
            SessionsV3().AddResponseFailed(MarketInitialHandlerV3);
            SessionsV3().AddLoginSucceeded(LoginSuccessHandlerV3);
            SessionsV3().AddResponseDelivered(PersonalizedMessageHandlerV3);
        }

        /// <summary>
        /// Slots add ConnectFailed and personalized-message hooks but register no ResponseFailed or
        /// KickUsers hook.
        /// </summary>
        private void initSlotsV4Session()
        {
            SlotSessions().AddRequesting(RequestingHandlerSlotsV4);
            SlotSessions().AddRequested(RequestedHandlerSlotsV4);
            SlotSessions().AddResponseReceived(ResponseHandlerSlotsV4);
            SlotSessions().AddResponseProcessed(PushedHandlerSlotsV4);
            SlotSessions().AddLoginSucceeded(LoginSuccessHandlerV4Slots);
            SlotSessions().AddConnectFailed(ConnectFailedHandlerV4Slots);
            SlotSessions().AddResponseDelivered(PersonalizedMessageSlotsV4);
        }

        #endregion

        /// <summary>
        /// Exposes whatever GetServerGroups returns. InitV3Session appends to ServerGroupsV3
        /// through the V3 counterpart of this property.
        /// </summary>
        public IList<DataServerGroup> ServerGroupsV1
        {
            get
            {
                return SessionsV1().GetServerGroups();
            }
        }

        public IList<DataServerGroup> ServerGroupsV2
        {
            get
            {
                return SessionsV2().GetServerGroups();
            }
        }

        public IList<DataServerGroup> ServerGroupsV3
        {
            get
            {
                return SessionsV3().GetServerGroups();
            }
        }
        /// <summary>
        /// Hold the outer tasks of the two watchdog loops. StartSlotsSessionAsync checks
        /// _uploadTaskSlotsAsync before starting the slot loop.
        /// </summary>
        private Task _uploadTaskV1Async = null;
        private Task _uploadTaskSlotsAsync = null;
        /// <summary>
        /// Looks only in the router for the given type. The slot router and any other SessionType
        /// give null.
        /// </summary>
        public Protocols.IDataSession FindSessionByTags(string session_tags, SessionType type)
        {
            if (type == SessionType.V2 && SessionsV2().GetSessionMap().TryGetValue(session_tags, out var sessionV2))
            {
                return sessionV2;
            }
            if (type == SessionType.V1 && SessionsV1().GetSessionMap().TryGetValue(session_tags, out var sessionV1))
            {
                return sessionV1;
            }
            if (type == SessionType.V3 && SessionsV3().GetSessionMap().TryGetValue(session_tags, out var sessionV3))
            {
                return sessionV3;
            }
            return null;
        }

        /// <summary>
        /// If the tags contain the Text337, Text338 or Text339 marker, checked in that order, the
        /// V2, V1 or V3 router is searched under the empty key. Otherwise the exact string is tried
        /// in V1, V2, V3 and then the slot router, and the first hit wins. A null argument throws
        /// at Contains.
        /// </summary>
        public Protocols.IDataSession FindSessionByTags(string session_tags)
        {
            if (session_tags.Contains(StringTable.Text337()))
            {
                session_tags = string.Empty;
                if (SessionsV2().GetSessionMap().TryGetValue(session_tags, out var sessionV2))
                {
                    return sessionV2;
                }
            }
            else if (session_tags.Contains(StringTable.Text338()))
            {
                session_tags = string.Empty;
                if (SessionsV1().GetSessionMap().TryGetValue(session_tags, out var sessionV1))
                {
                    return sessionV1;
                }
            }
            else if (session_tags.Contains(StringTable.Text339()))
            {
                session_tags = string.Empty;
                if (SessionsV3().GetSessionMap().TryGetValue(session_tags, out var sessionV3))
                {
                    return sessionV3;
                }
            }
            else
            {
                if (SessionsV1().GetSessionMap().TryGetValue(session_tags, out var sessionV1))
                {
                    return sessionV1;
                }
                if (SessionsV2().GetSessionMap().TryGetValue(session_tags, out var sessionV2))
                {
                    return sessionV2;
                }
                if (SessionsV3().GetSessionMap().TryGetValue(session_tags, out var sessionV3))
                {
                    return sessionV3;
                }
                if (SlotSessions().GetSessionMap().TryGetValue(session_tags, out var sessionV4))
                {
                    return sessionV4;
                }
            }
            return null;
        }

        private async Task CheckPassportAsync()
        {
            // The semaphore makes a concurrent second caller wait, then re-read IsExpired once the
            // first refresh has finished.
            await _asyncLock.WaitAsync();
            try
            {
                // Does nothing when there is no token or no passport.
                if (UserToken != null && UserToken.AuthPassport != null && UserToken.AuthPassport.IsExpired)
                {
                    Protocols.Logger.Info(StringTable.CachedString882(), true);
                    await UpdatePassPort();
                }
            }
            finally
            {
                _asyncLock.Release();
            }

        }

        /// <summary>
        /// 升级Passport
        /// </summary>
        /// <returns></returns>
        public async Task UpdatePassPort()
        {
            // Re-authenticates with the stored input user name and password. UserToken must be
            // non-null; the CheckPassportAsync path checks that before calling.
            var token = await AuthCenter.AuthAsync(new Core.Auth.V1.AuthLoginTokenV1
            {
                Account = UserToken.Info.InputUserName,
                AccountToken = UserToken.Info.InputPassword
            });

            // The passport is replaced only when every part of the new token is present and none
            // is flagged IsBad. Otherwise the old passport stays and no error is reported.
            if (token != null && token.Info != null && token.AuthPassport != null && token.AuthPublicKey != null
                && !token.AuthPublicKey.IsBad && !token.Info.IsBad && !token.AuthPassport.IsBad)
            {
                UserToken.AuthPassport = token.AuthPassport;
                UserToken.ClearAuthBytes();
                Protocols.Logger.Info(StringTable.CachedString894(), true);
                // The notification task is started but not awaited.
                AppAbilityControler.ApplicationAbility?.NotifyAbility?.NotifyEventTriggeredAsync(new NotifyEventMessage { Code = NotifyEvents.PassportUpdated });
            }
        }

        #region logoff and login

        /// <summary>
        /// Calls LogOff on each session one after another.
        /// </summary>
        private void CloseUsers(IEnumerable<Protocols.IDataSession> sessions)
        {
            foreach (var session in sessions)
            {
                session.LogOff();
            }
        }

        /// <summary>
        ///  关闭所有SESSION连接
        /// </summary>
        public void CloseAllOnlineSession()
        {
            // The log line counts V2, V1 and V3 sessions, while slot sessions are closed as well.
            Protocols.Logger.Info(string.Format(StringTable.Text340(), SessionsV2().GetOnlineSessions().Count(), SessionsV1()?.GetOnlineSessions().Count(), SessionsV3().GetOnlineSessions().Count()), true);
            CloseUsers(SessionsV1().GetOnlineSessions());
            CloseUsers(SessionsV2().GetOnlineSessions());
            CloseUsers(SessionsV3().GetOnlineSessions());
            CloseUsers(SlotSessions().GetOnlineSessions());
        }

        public async Task<Protocols.LoginResult> ManuSwitchSession(string tag_string, IPEndPoint point)
        {

            // Refreshes an expired passport first, so the re-login carries a current one.
            await CheckPassportAsync();

            var session = FindSessionByTags(tag_string);
            // A V2 session raises OfflinedSession with its markets, which also clears them from
            // the data pool through RemoveDataPool.
            if (session is Protocols.DataSessionV2 sessionV2)
            {
                OfflinedSession?.Invoke(sessionV2.CurrentServerGroup.SupportedMarkets);
            }

            var result = await session.LogoffAndLogin(point);
            // Signals the watchdog to raise Onlined once it next finds no V1, V2 or V3 session
            // offline.
            IsLoginV1 = true;
            return result;
        }

        #endregion

        #region auto connect

        private bool IsLoginV1 { get; set; }

        /// <summary>
        /// start all session monitoring
        /// </summary>
        /// <returns></returns>
        public System.Threading.Tasks.Task StartSessionMonitor()
        {
            // StartNew with an async delegate returns a Task<Task>. The outer task returned here
            // completes when WatchSessionsDogAsync reaches its first await, not when the loop
            // ends. The slot loop is started alongside it.
            var task = System.Threading.Tasks.Task.Factory.StartNew<Task>(WatchSessionsDogAsync, TaskCreationOptions.LongRunning);
            _uploadTaskV1Async = task;

            _uploadTaskSlotsAsync = StartSessionSlotsMonitor();
            return task;
        }

        /// <summary>
        /// stop all session monitoring
        /// </summary>
        public bool IsStopAutoConnected { get; set; } = false;

        /// <summary>
        /// Runs without end. After an initial wait, each pass sends heartbeats and then either
        /// idles for MonitorSpan when all V1, V2 and V3 sessions are online, or refreshes the
        /// passport, marks the center offline and reconnects offline sessions router by router. Any
        /// exception is logged and the loop resumes after ConnectTryMonitorSpan.
        /// </summary>
        private async Task WatchSessionsDogAsync()
        {
            await Task.Delay(Protocols.BinaryPackClientDefines.WatchSessionDogStartWaitTime);
            while (true)
            {
                try
                {
                    // Heartbeats go out even while auto-connect is paused.
                    NoopHeatbeatV1();
                    if (IsStopAutoConnected)
                    {
                        // While paused, for example during StartSlotsSessionAsync, the loop polls
                        // every ConnectTryMonitorSpan.
                        await Task.Delay(ConnectTryMonitorSpan);
                        continue;
                    }

                    if (NoOfflineSessions)
                    {
                        // After ManuSwitchSession, Onlined is raised here once everything is
                        // online again.
                        if (IsLoginV1)
                        {
                            IsOnline = true;
                            Protocols.Logger.Debug(StringTable.CachedString864(), true);
                            Onlined?.Invoke();
                            IsLoginV1 = false;
                        }
                        await Task.Delay(MonitorSpan);
                        Protocols.Logger.Debug(StringTable.CachedString865(), true);
                        Protocols.Logger.ConnectInfoSuccess();
                        continue;
                    }

                    // The passport is checked before any reconnect, so LoginNextAsync receives a
                    // current one.
                    await CheckPassportAsync();
                    IsOnline = false;
                    // Each router's offline list is queried again just before its reconnect, so
                    // sessions that came back during an earlier step are not retried.
                    if (SessionsV1().GetOfflineSessions().Any())
                    {
                        await ConnectV1SessionsAsync(SessionsV1().GetOfflineSessions().ToList());
                    }
                    if (SessionsV2().GetOfflineSessions().Any())
                    {
                        // Offlined is raised only for V2 outages.
                        Offlined?.Invoke();
                        await ConnectV2SessionsAsync(SessionsV2().GetOfflineSessions().ToList());
                    }
                    if (SessionsV3().GetOfflineSessions().Any())
                    {
                        await ConnectV3SessionsAsync(SessionsV3().GetOfflineSessions().ToList());
                    }
                    await Task.Delay(MonitorSpan);
                }
                catch (Exception err)
                {
                    string errInfo = string.Format(StringTable.CachedString866(), err.GetType(), err.Message, err.StackTrace);
                    Protocols.Logger.Error(errInfo, true);
                    await Task.Delay(ConnectTryMonitorSpan);
                }
            }
        }

        private async Task ConnectV2SessionsAsync(List<Protocols.DataSessionV2> monitor_sessions)
        {
            // Select with ToList starts every LoginNextAsync at once. The logins therefore run in
            // parallel while the OfflinedSession notifications and the log message are produced.
            var tasks = monitor_sessions.Select(session => session.LoginNextAsync(UserToken, false)).ToList();
            var message = StringTable.GetString508();
            foreach (var item in monitor_sessions)
            {
                OfflinedSession?.Invoke(item.CurrentServerGroup.SupportedMarkets);
                message += item.TagString + StringTable.GetString587();
            }
            Protocols.Logger.ConnectInfo(string.Format(StringTable.CachedString889(), monitor_sessions.Count(), message), message, StringTable.CachedString890());

            List<Task<Protocols.LoginResult>> taskAll = new List<Task<Protocols.LoginResult>>();
            taskAll.AddRange(tasks);
            // Waits for every login. A faulted login makes WhenAll throw, which the watchdog's
            // catch logs.
            await Task.WhenAll(taskAll);

            // Onlined requires that no V2 session is still offline afterwards and that at least
            // one session was attempted.
            if (NoOfflineSessionsV2 && monitor_sessions.Count > 0)
            {
                IsOnline = true;
                Onlined?.Invoke();
            }
        }

        private async Task ConnectV3SessionsAsync(List<Protocols.V3.DataSessionV3> monitor_sessions)
        {
            var tasks = monitor_sessions.Select(session => session.LoginNextAsync(UserToken, false)).ToList();
            var message = StringTable.GetString508();
            foreach (var item in monitor_sessions)
            {
                message += item.TagString + StringTable.GetString587();
            }
            Protocols.Logger.ConnectInfo(string.Format(StringTable.CachedString891(), monitor_sessions.Count(), message), message, StringTable.CachedString892());

            List<Task<Protocols.LoginResult>> taskAll = new List<Task<Protocols.LoginResult>>();
            taskAll.AddRange(tasks);
            var results = await Task.WhenAll(taskAll);

            // OnlinedV3 is raised once per pass when at least one V3 login succeeded.
            foreach (var item in results)
            {
                if (item.IsSuccess)
                {
                    OnlinedV3?.Invoke();
                    break;
                }
            }
        }

        private async Task ConnectV1SessionsAsync(List<Protocols.DataSessionV1> monitor_sessions)
        {
            // Logins start together, as in the V2 variant, but no OfflinedSession is raised for V1
            // sessions.
            var tasks = monitor_sessions.Select(session => session.LoginNextAsync(UserToken, false)).ToList();
            var message = StringTable.GetString508();
            foreach (var item in monitor_sessions)
            {
                message += item.TagString + StringTable.GetString587();
            }
            Protocols.Logger.ConnectInfo(string.Format(StringTable.CachedString887(), monitor_sessions.Count(), message), message, StringTable.CachedString888());

            List<Task<Protocols.LoginResult>> taskAll = new List<Task<Protocols.LoginResult>>();
            taskAll.AddRange(tasks);
            var results = await Task.WhenAll(taskAll);

            // OnlinedV1 is raised once per pass when at least one V1 login succeeded.
            foreach (var item in results)
            {
                if (item.IsSuccess)
                {
                    OnlinedV1?.Invoke();
                    break;
                }
            }
        }

        /// <summary>
        /// start auto re-connected server ,the functions has asyn code.the caller not can use synchronization
        /// </summary>
        public System.Threading.Tasks.Task StartSessionSlotsMonitor()
        {
            // Uses the same Task<Task> pattern as StartSessionMonitor. Each call starts a new loop
            // and overwrites _uploadTaskSlotsAsync.
            var task = System.Threading.Tasks.Task.Factory.StartNew<Task>(WatchSlotsSessionsDogAsync, TaskCreationOptions.LongRunning);
            _uploadTaskSlotsAsync = task;
            return task;
        }

        /// <summary>
        /// Reconnect loop for slot sessions. It idles for MonitorSpan while none is offline;
        /// otherwise it logs in all offline slot sessions in parallel and then waits a random 1 to
        /// 4 seconds. It honours IsStopAutoConnected but sends no heartbeats and does not refresh
        /// the passport.
        /// </summary>
        private async Task WatchSlotsSessionsDogAsync()
        {
            await Task.Delay(Protocols.BinaryPackClientDefines.WatchSessionDogStartWaitTime);
            var randomGenerator = new Random();
            while (true)
            {
                try
                {
                    if (IsStopAutoConnected)
                    {
                        await Task.Delay(ConnectTryMonitorSpan);
                        continue;
                    }

                    if (!SlotSessions().GetOfflineSessions().Any())
                    {
                        await Task.Delay(MonitorSpan);
                        Protocols.Logger.ConnectInfoSuccess();
                        continue;
                    }

                    var sessions = SlotSessions().GetOfflineSessions();
                    if (sessions.Any())
                    {
                        Protocols.Logger.Info(StringTable.CachedString867(), true);
                        var tasks = sessions.Select(s => s.LoginNextAsync(UserToken, false)).ToList();
                        if (tasks.Any())
                        {
                            Protocols.Logger.ConnectInfo(string.Format(StringTable.CachedString868(), tasks.Count()), StringTable.Text146(), StringTable.CachedString869());
                        }
                        await Task.WhenAll(tasks);
                    }

                    // Random.Next(1, 5) excludes 5, so the pause is 1, 2, 3 or 4 seconds, which
                    // spreads retries apart.
                    var seconds = randomGenerator.Next(1, 5);
                    await Task.Delay(seconds * 1000);
                }
                catch (Exception err)
                {
                    string errInfo = string.Format(StringTable.CachedString866(), err.GetType(), err.Message, err.StackTrace);
                    Protocols.Logger.Error(errInfo, true);
                    await Task.Delay(ConnectTryMonitorSpan);
                }
            }
        }

        /// <summary>
        /// Both values are milliseconds. MonitorSpan is the idle poll interval;
        /// ConnectTryMonitorSpan is the pause after an error or while auto-connect is stopped.
        /// </summary>
        static int MonitorSpan = 1000;//ms
        static int ConnectTryMonitorSpan = 5000;//ms


        #endregion

        /// <summary>
        /// Sends heartbeats to online V1 and V3 sessions at most once per _noopPeriod. Example:
        /// with noopLast at t=0, a call at t=29 s returns early; at t=30 s, AddSeconds gives
        /// exactly now, the comparison is false and heartbeats go out.
        /// </summary>
        private void NoopHeatbeatV1()
        {
            var now = DateTime.Now;
            if (noopLast.AddSeconds(_noopPeriod) > now)
            {
                return;
            }

            // Send NOOP command

            foreach (var session in SessionsV1()?.GetOnlineSessions())
            {
                try
                {
                    // A failing session is logged with its endpoint, and the loop continues with
                    // the other sessions.
                    session.HeatBeat();
                }
                catch (Exception e)
                {
                    var msg = string.Format(StringTable.Text341(), new object[] { e.GetType(), session.TagString, session.ConnectedEndPoint?.Address, session.ConnectedEndPoint?.Port, e.Message });
                    Protocols.Logger.Error(msg, true);
                }
            }

            foreach (var session in SessionsV3()?.GetOnlineSessions())
            {
                try
                {
                    session.HeatBeat();
                }
                catch (Exception e)
                {
                    var msg = string.Format(StringTable.Text342(), new object[] { e.GetType(), session.TagString, session.ConnectedEndPoint?.Address, session.ConnectedEndPoint?.Port, e.Message });
                    Protocols.Logger.Error(msg, true);
                }
            }
            // The timestamp advances even when some heartbeats failed, so those sessions are tried
            // again only in the next period.
            noopLast = now;
        }

        private void initMarket()
        {
            // Every OfflinedSession raise, whether from ManuSwitchSession or
            // ConnectV2SessionsAsync, now also clears the affected markets from the data pool.
            OfflinedSession += RemoveDataPool;
        }

        /// <summary>
        /// For each market whose ToString() is exactly four characters, the two middle characters
        /// (indexes 1 and 2) go to DataPool.MarketChanged; a four-character name ABCD yields BC.
        /// Other lengths are skipped, and any exception, including one from a null list, is logged.
        /// </summary>
        public void RemoveDataPool(List<Market> markets)
        {
            try
            {
                foreach (var m in markets)
                {
                    var mstring = m.ToString();
                    if(mstring.Length == 4)
                    {
                        Protocols.DataPool.MarketChanged(mstring.Substring(1, 2));
                        Protocols.Logger.Debug(StringTable.Text343() + mstring, true);
                    }

                }
            }
            catch (Exception e)
            {
                Protocols.Logger.Error(StringTable.Text344() + e.Message, true);
            }

        }

        /// <summary>
        /// True only when none of the V1, V2 and V3 routers reports an offline session. Slot
        /// sessions are not considered.
        /// </summary>
        private bool NoOfflineSessions
        {
            get
            {
                if (SessionsV1().GetOfflineSessions().Any() || SessionsV2().GetOfflineSessions().Any() || SessionsV3().GetOfflineSessions().Any())
                {
                    return false;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// True when the V3 router reports no offline session.
        /// </summary>
        private bool NoOfflineSessionsV3
        {
            get
            {
                if (SessionsV3().GetOfflineSessions().Any())
                {
                    return false;
                }
                else
                    return true;
            }
        }

        private bool NoOfflineSessionsV2
        {
            get
            {
                if (SessionsV2().GetOfflineSessions().Any())
                {
                    return false;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// Builds a key by joining the first V2 group's tags with the Text345 separator and
        /// resolves it through FindSessionByTags(string). Gives false when there is no V2 group or
        /// no matching session.
        /// </summary>
        public bool IsM_hqMainOnlined {

            get
            {
                if (this.ServerGroupsV2.Count > 0)
                {
                    var key = string.Join(StringTable.Text345(), this.ServerGroupsV2.First().ServiceTags);
                    var session = this.FindSessionByTags(key);
                    if(session != null)
                    {
                        return session.IsOnline;
                    }
                }
                return false;
            }
        }

        public bool IsM_hqViceOnlined {
            get
            {
                // Same lookup for the second V2 group, with the result cast to DataSessionV2.
                if (ServerGroupsV2.Count > 1)
                {
                    var key = string.Join(StringTable.Text345(), ServerGroupsV2[1].ServiceTags);
                    var session = (Protocols.DataSessionV2)this.FindSessionByTags(key);
                    if(session != null)
                    {
                        return session.IsOnline;
                    }
                }
                return false;
            }
        }

        public bool IsM_hqOtherOnlined
        {
            get
            {
                // True whenever no V2 session is offline. Otherwise groups from the third onward
                // are checked, and false comes back at the first one whose session is found and
                // offline. Example: with three groups and only the second offline, the result is
                // true.
                if (!NoOfflineSessionsV2)
                {
                    var i = 0;
                    foreach (var item in ServerGroupsV2)
                    {
                        if (i < 2)
                        {
                            i++;
                            continue;
                        }
                        var key = string.Join(StringTable.Text345(), item.ServiceTags);
                        var session = (Protocols.DataSessionV2)this.FindSessionByTags(key);
                        if(session != null && !session.IsOnline)
                        {
                            return session.IsOnline;
                        }
                        i++;
                    }
                }
                return true;
            }
        }

        public IEnumerable<Protocols.IDataSession> CurrentAllSessions
        {
            get
            {
                // Builds a new list of V2, V1 and V3 sessions in that order; slot sessions are not
                // included.
                List<Protocols.IDataSession> sessions = new List<Protocols.IDataSession>();
                sessions.AddRange(SessionsV2().GetAllSessions().Cast<Protocols.IDataSession>());
                sessions.AddRange(SessionsV1().GetAllSessions().Cast<Protocols.IDataSession>());
                sessions.AddRange(SessionsV3().GetAllSessions().Cast<Protocols.IDataSession>());
                return sessions;
            }
        }

        public IEnumerable<Protocols.DataSessionV2> CurrentV2Sessions
        {
            get
            {
                // Cast is lazy, so the router is read when the caller enumerates, not when this
                // getter runs.
                var sessions = SessionsV2().GetAllSessions().Cast<Protocols.DataSessionV2>();
                return sessions;
            }
        }

        public IEnumerable<DataSessionV3> CurrentV3Sessions
        {
            get
            {
                var sessions = SessionsV3().GetAllSessions().Cast<DataSessionV3>();
                return sessions;
            }
        }

        public IEnumerable<DataSessionV1> CurrentV1Sessions
        {
            get
            {
                var sessions = SessionsV1().GetAllSessions().Cast<DataSessionV1>();
                return sessions;
            }
        }
        /// <summary>
        /// Slots 链接
        /// </summary>
        /// <param name="groups"></param>
        public void MergeSlotsDataSessionGroups(List<DataServerGroup> groups)
        {
            // Replaces the slot router's groups, then registers the PushHandlerPreprocessor if any
            // group carries the Text320 tag. ImportV2AndV3ServerGroupNodes does the same two steps
            // in the reverse order.
            SlotSessions().SetServerGroups(groups);
            if(groups.Any(a => a.ServiceTags.Contains(StringTable.Text320())))
            {
                (((SessionManagerBase<DataRequestSlot, DataResponseSlot, DataSubscriptionSlot, DataPushJob, DataSessionSlot>)SlotSessions()).GetSessionOperation() as HdpSessionOperation).PreOperations[StringTable.Text320()] = new PushHandlerPreprocessor();
            }
        }
        /// <summary>
        /// async login and keep new thread login
        ///
        /// </summary>
        public async Task StartSlotsSessionAsync(IAuthToken userToken)
        {
            // Pauses both watchdog loops while slot sessions are closed and logged in again with
            // the given token. The finally block then clears the flag whatever its earlier value
            // was.
            IsStopAutoConnected = true;
            try
            {
                this.CloseUsers(this.SlotSessions().GetOnlineSessions());
                await this.SlotSessions().LoginWithTokenAsync(userToken, false);
                // The slot reconnect loop is started here only if it has not been started before.
                if (this._uploadTaskSlotsAsync == null)
                {
                    _uploadTaskSlotsAsync = this.StartSessionSlotsMonitor();
                }
            }
            catch (Exception err)
            {
                // Failures are logged with their stack trace and not rethrown.
                Protocols.Logger.Error(StringTable.CachedString893() + err.Message + StringTable.Text45() + err.StackTrace, true);
            }
            finally
            {
                this.IsStopAutoConnected = false;
            }
        }

        /// <summary>
        /// These accessors return the router instances created in the constructor.
        /// </summary>
        internal DataSessionRouter SessionsV1()
        {
            return _sessionsV1;
        }

        /// <summary>
        /// 获取V2的session
        /// </summary>
        /// <returns></returns>
        internal SessionRouter SessionsV2()
        {
            return _sessionsV2;
        }

        internal DataSessionRouter2 SessionsV3()
        {
            return _sessionsV3;
        }

        /// <summary>
        /// 获取V2次一级的session
        /// </summary>
        /// <returns></returns>
        internal DataSessionRouter2 SessionsVice()
        {
            return _sessionsVice;
        }

        internal SlotSessionRouter SlotSessions()
        {
            return _slotSessions;
        }

        /// <summary>
        /// An empty V2 list is filled from an AuthPassportV1 passport and marked as default. Either
        /// way RefreshMainV2ServerList receives the list before the login.
        /// </summary>
        private async Task<bool> InitV2Session()
        {
            bool isDefault = false;
            if (!SessionsV2().GetServerGroups().Any())
            {
                isDefault = true;
                // With any other passport type the V2 list stays empty.
                if (UserToken.AuthPassport is Core.Auth.V1.AuthPassportV1 authPassportV1)
                {
                    SessionsV2().SetServerGroups(authPassportV1.ServerGroupsV2);
                }
            }
            await NetworkManager.Current.RefreshMainV2ServerList(isDefault, SessionsV2().GetServerGroups());
            // V2 passes true as the second login argument, while V1, V3 and slots pass false.
            return await SessionsV2().LoginWithTokenAsync(UserToken, true);
        }

        private async Task<bool> InitV1Session()
        {
            if (!SessionsV1().GetServerGroups().Any())
            {
                if (UserToken.AuthPassport is Core.Auth.V1.AuthPassportV1 authPassportV1)
                {
                    var groups = authPassportV1.ServerGroupsV1;
                    if (IsV1HongkongOnly)
                    {
                        // Keeps only passport groups that support at least one Hongkong market.
                        groups = authPassportV1.ServerGroupsV1.Where(a => a.SupportedMarkets.Any(m => m.IsOneOfHongkong())).ToList();
                    }
                    SessionsV1().SetServerGroups(groups);
                }
            }

            return await SessionsV1().LoginWithTokenAsync(UserToken, false);
        }

        private async Task<bool> InitV3Session()
        {
            // Vice groups and the IsWencaiTest group are appended first, then config entries
            // replace groups with the same tags. Passport V3 groups are used only if the list is
            // still empty, so any vice, test or config group stops the passport fallback.
            if (SessionsVice().GetServerGroups().Count > 0)
            {
                foreach (var group in SessionsVice().GetServerGroups())
                {
                    ServerGroupsV3.Add(group);
                }
            }

            if (this.IsWencaiTest)
            {
                // A fixed host, port and tag taken from constants, marked with Main priority.
                var serversGroup = new DataServerGroup
                {
                    HostOrIp = StringTable.CachedString870(),
                    Port = 9602,
                    ServiceTags = new string[] { StringTable.CachedString871() },
                    TagString = StringTable.Text64(),
                    GroupName = StringTable.Text64(),
                    Priority = DataServerGroupPriority.Main
                };
                ServerGroupsV3.Add(serversGroup);
            }

            ImportV3ServerGroupNodes();
            if (!SessionsV3().GetServerGroups().Any())
            {
                if (UserToken.AuthPassport is Core.Auth.V1.AuthPassportV1 authPassportV1)
                {
                    SessionsV3().SetServerGroups(authPassportV1.ServerGroupsV3);
                }
            }

            return await SessionsV3().LoginWithTokenAsync(UserToken, false);
        }

        #region Slots

        /// <summary>
        /// V4Slot第一次登录使用
        /// </summary>
        /// <returns></returns>
        private async Task<bool> InitSlotsV4Session()
        {
            // The config decides the slot server list before login. If the config node is missing,
            // the router keeps whatever list it already has.
            ImportV2AndV3ServerGroupNodes();
            return await SlotSessions().LoginWithTokenAsync(UserToken, false);
        }

        #endregion

        #region handler v1

        /// <summary>
        /// V1 forwarding handlers; each raises the matching public event only when it has
        /// subscribers.
        /// </summary>
        private void RequestHandler(Protocols.DataRequest request)
        {
            Requesting?.Invoke(request);
        }

        private void RequestedHandler(Protocols.DataRequest request)
        {
            Requested?.Invoke(request);
        }

        private void ResponseHandler(Protocols.DataResponse response)
        {
            Responsed?.Invoke(response);
        }

        private void PushedHandler(Protocols.DataResponse response)
        {
            Pushed?.Invoke(response);
        }

        private void MarketInitialHandler(Protocols.DataResponse resp)
        {
            MarketInitial?.Invoke(resp);
        }

        private void KickUsersHandler(Protocols.IDataSession session,Protocols.DataResponse resp)
        {
            KickUsers?.Invoke(session,resp);
        }

        private void LoginSuccessHandler(string[] markets)
        {
            LoginSuccessed?.Invoke(markets);
        }

        #endregion

        #region handler v2

        private void RequestingHandlerV2(Protocols.DataRequest request)
        {
            Requesting?.Invoke(request);
        }

        private void RequestedHandlerV2(Protocols.DataRequest request)
        {
            Requested?.Invoke(request);
        }

        private void ResponseHandlerV2(Protocols.DataResponse response)
        {
            Responsed?.Invoke(response);
        }

        private void PushedHandlerV2(Protocols.DataResponse response)
        {
            Pushed?.Invoke(response);
        }

        private void MarketInitialHandlerV2(Protocols.DataResponse resp)
        {
            MarketInitial?.Invoke(resp);
        }

        private void KickUsersHandlerV2(Protocols.IDataSession session, Protocols.DataResponse resp)
        {
            KickUsers?.Invoke(session, resp);
        }

        private void LoginSuccessHandlerV2(string[] markets)
        {
            LoginSuccessed?.Invoke(markets);
        }

        #endregion

        #region handler v3

        private void RequestingHandlerV3(Protocols.DataRequest request)
        {
            Requesting?.Invoke(request);
        }

        private void RequestedHandlerV3(Protocols.DataRequest request)
        {
            Requested?.Invoke(request);
        }

        private void ResponseHandlerV3(Protocols.DataResponse response)
        {
            Responsed?.Invoke(response);
        }

        private void PushedHandlerV3(Protocols.DataResponse response)
        {
            Pushed?.Invoke(response);
        }

        private void LoginSuccessHandlerV3(string[] markets)
        {
            LoginSuccessed?.Invoke(markets);
        }

        private void MarketInitialHandlerV3(Protocols.DataResponse resp)
        {
            MarketInitial?.Invoke(resp);
        }

        /// <summary>
        /// V3 personalized messages are logged before forwarding; the slot version forwards without
        /// logging.
        /// </summary>
        private void PersonalizedMessageHandlerV3(Protocols.DataResponse response)
        {
            Protocols.Logger.Info(StringTable.Text349(), true);
            PersonalizedMessaged?.Invoke(response);
        }

        #endregion

        #region handlerv4slots

        private void RequestingHandlerSlotsV4(Weldalio.Core.Protocols.DataRequest request)
        {
            Requesting?.Invoke(request);
        }

        private void RequestedHandlerSlotsV4(Weldalio.Core.Protocols.DataRequest request)
        {
            Requested?.Invoke(request);
        }

        private void ResponseHandlerSlotsV4(Weldalio.Core.Protocols.DataResponse response)
        {
            Responsed?.Invoke(response);
        }

        private void PushedHandlerSlotsV4(Weldalio.Core.Protocols.DataResponse response)
        {
            Pushed?.Invoke(response);
        }

        private void LoginSuccessHandlerV4Slots(string[] markets)
        {
            LoginSuccessed?.Invoke(markets);
        }

        private void ConnectFailedHandlerV4Slots(string[] markets)
        {
            ConnectFailed?.Invoke(markets);
        }


        private void PersonalizedMessageSlotsV4(Weldalio.Core.Protocols.DataResponse response)
        {
            PersonalizedMessaged?.Invoke(response);
        }

        #endregion

        /// <summary>
        /// Pack = 1 gives a 28-byte marshaled layout with no padding (2+4+4+2+4+4+8). DoC8Process
        /// copies it byte for byte to the start of the packet.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct C8Header
        {
            public ushort HeaderSize;
            public uint TotalSize;
            public uint RecordSize;
            public ushort RecordCount;
            public uint Timestamp;
            public uint ClientIp;
            public ulong LoginId;
        }

        /// <summary>
        /// Packed to 32 bytes (2+4+4+4+2+4+4+2+2+2+2). Records are placed after the JSON tail in
        /// the packet.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct C8Record
        {
            public ushort ProtocolId;
            public uint InstanceId;
            public uint ReplyLength;
            public uint ZipReplyLength;
            public ushort TotalDelay;
            public uint ServerDelay;
            public uint RequestTime;
            public ushort Ping;
            public ushort Source;
            public ushort OperReserved;
            public ushort OperNodeIndex;
        }

        /// <summary>
        /// Turns on C8 collection and stores the login id, the two strings used in the JSON tail
        /// and the ping. No records are collected before this call.
        /// </summary>
        public void EnableC8(string userid, long ping, string maj, string version)
        {
            isEnableC8 = true;
            userId = userid;
            emAMajor = maj;
            emAVersion = version;
            c8Ping = ping;
        }

        /// <summary>
        /// Affects only records created after the call, since each record copies c8Ping when it is
        /// built.
        /// </summary>
        public void SetPingTime(long ping)
        {
            c8Ping = ping;
        }

        /// <summary>
        /// Filters V2 responses before queuing a C8 record. It needs an original request with a
        /// Text276 parameter, a round trip of at least 15 ms, an allowed request id when one is
        /// present, and a protocol id other than 223 or 224.
        /// </summary>
        public void AddToC8(string request_string, Protocols.DataResponseV2 response)
        {
            if (!isEnableC8)
                return;

            //process buse proto only
            var req = response.Request;
            if (req == null)
                return;

            if (req.Parameters == null)
                return;
            if (!req.Parameters.ContainsKey(StringTable.Text276()))
            {
                return;
            }

            // The round trip is the receive time minus the request's after-send time. Example:
            // sent at 1000 ms and received at 1120 ms gives 120, which passes the 15 ms floor and
            // becomes TotalDelay 120.
            var diff = response.ReceiveTime - req.Status.AfterSendDateTime;
            var differ = (UInt64)diff.TotalMilliseconds;
            if (diff.TotalMilliseconds < 15)
            {
                return;
            }

            // Requests without a Text346 parameter pass. Those that have one must equal Text347 or
            // Text348.
            if(req.Parameters.TryGetValue(StringTable.Text346(), out var requestId))
            {
                if(requestId != StringTable.Text347() &&
                    requestId != StringTable.Text348())
                {
                    return;
                }

            }

            // Convert.ToUInt16 throws on a non-numeric Text276 value, and nothing in this method
            // catches that exception.
            var protoNId = Convert.ToUInt16(req.Parameters[StringTable.Text276()]);
            // RequestTime uses V2 server time, which falls back to the local clock as ServerTimeV2
            // does.
            var reqTime = Protocols.WeldalioHelper.DateTimeToUnixTimeStamp(Current.ServerTimeV2);


            int rawlength = response.Size;
            // For a compressed response with decoded bytes, rawlength becomes the decoded length;
            // otherwise it stays response.Size.
            if (response.IsCompress && response.GetDecodedBytes() != null)
            {
                rawlength = response.GetDecodedBytes().Length;
            }

            uint serverDelay = 0;
            try
            {
                 // This return sits inside the try but still skips queuing the record.
                 if(protoNId == 223 || protoNId == 224)
                {
                    return;
                }

                // ServerDelay is read from the first quote's ServerDelay field when present. Any
                // failure while reading it leaves the value at 0.
                if (response.IsHxFile && response.GetFirstQuoteFields() != null)
                {
                    var quotes = response.GetFirstQuoteFields();
                    if (quotes.ContainsKey(Weldalio.Core.QuoteFields.ServerDelay))
                        serverDelay = (uint)quotes[Weldalio.Core.QuoteFields.ServerDelay].ValueAsInt32();
                }
            }
            catch(Exception)
            {

            }

            // The returned task is not awaited. AddC8ReplyContextAsync contains no await, so it
            // runs to completion synchronously during this call.
            AddC8ReplyContextAsync(protoNId, (uint)req.InstanceID, (uint)response.Size, (uint)rawlength, (ushort)differ, (uint)reqTime, serverDelay);
        }

        #region using codes


        /// <summary>
        /// Builds one record stamped with the current c8Ping and appends it to the queue under
        /// c8Lock.
        /// </summary>
        public async Task AddC8ReplyContextAsync(ushort nId, uint InstanceID, uint ReplyLength,uint ZipReplyLength,ushort TotalDelay, uint RequestTime,uint serverDelay)
        {
            // A call that finds the flag set drops its record.
            if (isC8Busy) return;

            isC8Busy = true;

            var info = new C8Record
            {
                ProtocolId = nId,
                InstanceId = InstanceID,
                ReplyLength = ReplyLength,
                ZipReplyLength = ZipReplyLength,
                TotalDelay = TotalDelay,
                ServerDelay = serverDelay,
                RequestTime = RequestTime,
                Ping = (ushort)c8Ping,
                Source = 0,
                OperReserved = 0,
                OperNodeIndex = 0,
            };

            lock (c8Lock)
            {
                c8ReplyQueue.Add(info);
                // Flushes when Count exceeds c8EvenNums. With 150, the 151st record triggers a
                // packet holding 151 records.
                if (c8ReplyQueue.Count > c8EvenNums)
                {
                    // DoC8Process builds its buffer synchronously up to its first await, so it
                    // reads the records before Clear runs. The queue is cleared even when
                    // DoC8Process returns early.
                    DoC8Process();
                    c8ReplyQueue.Clear();
                }
            }

            isC8Busy = false;
        }

        /// <summary>
        /// As an async void method, nothing it throws reaches the caller. The push is wrapped in
        /// its own try, so push failures are only logged.
        /// </summary>
        private async void DoC8Process()
        {
            var header = new C8Header();
            header.Timestamp = (uint)Protocols.WeldalioHelper.DateTimeToUnixTimeStamp(Current.ServerTimeV2);

            int localIp = -1;
            try
            {
                var addresses = Dns.GetHostAddresses(Dns.GetHostName());
                foreach (var address in addresses)
                {
                    if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        var addressBytes = address.GetAddressBytes();
                        Array.Reverse(addressBytes);
                        localIp = BitConverter.ToInt32(addressBytes, 0);
                        break;
                    }
                }
                // A negative result, including the initial -1 when no IPv4 address exists, is
                // stored as 0.
                if (localIp < 0)
                {
                    localIp = 0;
                }
            }
            catch (Exception)
            {
                localIp = 0;
            }
            header.ClientIp = (uint)localIp;
            // Convert.ToUInt64 throws unless userId is a decimal number. This path is reached only
            // after EnableC8 has set isEnableC8, so userId holds the value passed there. Otherwise
            // the error is logged and no packet is sent.
            try
            {
                // The LoginId conversion reads the userId that EnableC8 stored.
                header.LoginId = Convert.ToUInt64(this.userId);
            }
            catch (Exception e)
            {
                Protocols.Logger.Error(e.Message, true);
                return;
            }

            // The tail joins StringTable fragments with emAMajor and emAVersion and is sent as
            // UTF-8 bytes.
            string jsonTail = StringTable.Text64();
            jsonTail = jsonTail + StringTable.CachedString883() + emAMajor + StringTable.GetString461();
            jsonTail = jsonTail + StringTable.CachedString884() + emAVersion;
            var tailBytes = Encoding.UTF8.GetBytes(jsonTail);

            int headerLength = Marshal.SizeOf(typeof(C8Header));
            int recordLength = Marshal.SizeOf(typeof(C8Record));
            // The layout is header, then a 4-byte tail length, then the tail, then the records.
            // Example: 151 records and a 40-byte tail give a body offset of 28 + 4 + 40 = 72 and a
            // total of 32 × 151 + 72 = 4904 bytes.
            int bodyOffset = headerLength + 4 + tailBytes.Length;
            int totalLength = recordLength * c8ReplyQueue.Count + bodyOffset;

            header.HeaderSize = (ushort)Marshal.SizeOf(default(C8Header));
            // RecordCount is narrowed to ushort and the sizes to uint to fit the header fields.
            header.RecordCount = (ushort)c8ReplyQueue.Count;
            header.RecordSize = (uint)recordLength;
            header.TotalSize = (uint)totalLength;

            var buffer = new byte[totalLength];
            // The header is marshaled into unmanaged memory, copied into the buffer, and the
            // memory is freed straight away.
            var headerPtr = Marshal.AllocHGlobal(headerLength);
            Marshal.StructureToPtr(header, headerPtr, false);
            Marshal.Copy(headerPtr, buffer, 0, headerLength);
            Marshal.FreeHGlobal(headerPtr);

            uint jsonTailLength = (uint)tailBytes.Length;
            // BitConverter writes the tail length in the machine's byte order.
            var lengthBytes = BitConverter.GetBytes(jsonTailLength);
            lengthBytes.CopyTo(buffer, headerLength);
            tailBytes.CopyTo(buffer, headerLength + 4);

            int index = 0;
            foreach (var record in c8ReplyQueue)
            {
                var recordPtr = Marshal.AllocHGlobal(recordLength);
                Marshal.StructureToPtr(record, recordPtr, false);
                // Each record lands at bodyOffset plus its index times the record size.
                Marshal.Copy(recordPtr, buffer, bodyOffset + index * recordLength, recordLength);
                Marshal.FreeHGlobal(recordPtr);
                index++;
            }

            try
            {
                // Sending is delegated to DataCenterExtension.PushC8Bratenor, and failures are
                // logged with the stack trace.
                await DataCenterExtension.PushC8Bratenor(Current, buffer);
            }
            catch (Exception e)
            {
                Protocols.Logger.Error(e.Message + e.StackTrace, true);
            }
        }
        #endregion

        #region ext
        /// <summary>
        /// Forwards its arguments to ElkAddLog subscribers and does nothing when there are none.
        /// </summary>
        public void AddTraceId(string strModuleName, int strServiceCode, string subname,string errorCode,string stringOut)
        {
            ElkAddLog?.Invoke(strModuleName, strServiceCode, subname, errorCode, stringOut);
        }
        #endregion
    }
}
