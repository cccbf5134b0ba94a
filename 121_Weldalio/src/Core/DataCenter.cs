/*
 * Acts as the single hub for the quotes connections: it owns separate session dispatchers for V2,
 * V3, a vice group list and the V4 slot sessions, and routes each request or subscription to the
 * matching one. Constructing the singleton wires every dispatcher's events to this class's own
 * events and then reads datacenter.xml, whose endpoint overrides fill the dispatchers' server
 * groups before anything connects. TryStartAsync needs UserToken set; it fills any still-empty
 * groups from the passport, applies the remaining config overrides and starts the sessions. Two
 * background loops then reconnect offline sessions, refresh an expired passport and send V3
 * heartbeats. When C8 is enabled, V2 reply timings are packed into a fixed binary record layout
 * and pushed out in batches.
 */
using Autofac;
using Weldalio.Api.Quotes;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Events;
using Weldalio.Core.DataModel;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces;
using Weldalio.Util;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.ELK;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Model;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Core.Protocols.V2;
using Weldalio.Core.Protocols.V3;
using Weldalio.Gms.Protocolton.Channel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Events;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Core.Protocols.V2;
using Weldalio.Core.Protocols.V3;
using Weldalio.Gms.Protocol.Biz;
using Weldalio.Serialization;
using Autofac;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Events;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.ELK;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Core.Protocols.V3;
using Weldalio.Gms.Protocolton.Channel;
using Newtonsoft.Json;

namespace Weldalio.Core
{
    public partial class DataCenter : IConfigable, IDataCenter
    {
        /// <summary>
        /// Created on first access; the private constructor loads datacenter.xml at that point, so
        /// a missing or malformed config file surfaces as a type-initialization failure on the
        /// first read of Current.
        /// </summary>
        public static DataCenter Current { get; } = new DataCenter();
        /// <summary>
        /// Read through to the DataCenterService singleton on every access, so it always reflects
        /// that service's current accessor rather than a copy taken here.
        /// </summary>
        public static IDataAccessor DataAccessor => Weldalio.Api.Quotes.Protocols.Api.DataCenterService.Current.DataAccessor;
        /// <summary>
        /// Minimum number of seconds between two heartbeat rounds; HeatBeat compares it against
        /// HeatBeatTime.
        /// </summary>
        const int HeatBeatTimeLimitSeconds = 30;

        /// <summary>
        /// Holds 0 until InitMarketDataService first runs and 1 from then on; it is the only guard
        /// for that method.
        /// </summary>
        private static int _initMarketDataService = 0;
        /// <summary>
        /// Loads the market table from its file beside the program into the market-data registry, at most
        /// once per process (a missing file or a failed load is not retried). 023's copy of this class
        /// holds it.
        /// </summary>
        public void InitMarketDataService()
        {
            // Exchange returns the previous value, so only the first caller sees 0 and goes on;
            // every later or concurrent caller returns at once, even while the first is still
            // loading.
            if (Interlocked.Exchange(ref _initMarketDataService, 1) == 1)
            {
                return;
            }

            try
            {
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, App.Text.StringTable.Text313());
                // A missing file is silent: no log is written, and because the flag is already 1
                // the load is not attempted again.
                if (!File.Exists(path))
                {
                    return;
                }

                // The whole file is read into memory and handed over as one string.
                Weldalio.MarketData.Registry.MarketDataService.Instance.InitializeFromString(File.ReadAllText(path));
            }
            catch (Exception e)
            {
                // Any failure while reading or parsing is logged with its message only and is not
                // rethrown.
                Protocols.Logger.Error(App.Text.StringTable.Text314() + e.Message, true);
            }
        }
        /// <summary>
        /// Starts at the moment of construction, so the first heartbeat round cannot run until 30
        /// seconds after the DataCenter is created.
        /// </summary>
        private DateTime HeatBeatTime { get; set; } = DateTime.Now;

        public XElement ConfigXml
        {
            get
            {
                // Loaded once on first read and then cached; the path is built from the entry
                // assembly's folder plus workspace/datacenter.xml, not from the AppDomain base
                // directory that the market files use.
                if (_ConfigXml == null)
                {
                    var workspace = XElement.Load(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "workspace", "datacenter.xml"));
                    _ConfigXml = workspace;
                }
                return _ConfigXml;
            }

        }

        /// <summary>
        /// Set by ImportConfig only when the QuoteV2 node is marked IsOverwritten="true" and its
        /// endpoints replaced the V2 groups.
        /// </summary>
        public bool IsV2Overwritten { get; set; }

        /// <summary>
        /// Set by ImportConfig only when the QuoteV3 node is marked IsOverwritten="true".
        /// </summary>
        public bool IsV3Overwritten { get; set; }

        /// <summary>
        /// Whether the quotes server takes the V1 protocol: the QuoteV1 setting of workspace\datacenter.xml
        /// (ImportV1Config); off, the V1 paths (the stock-name SQLite pack, the V1 dispatchers) are not taken.
        /// </summary>
        public bool IsHqSupportV1 { get; set; }

        /// <summary>
        /// True after TryStartAsync finds the main V2 group's session online, or after the monitor
        /// sees all V2 sessions recover; the monitor sets it false at the start of every reconnect
        /// pass.
        /// </summary>
        public bool IsOnline { get; internal set; } = false;

        public bool IsWencaiTest { get; set; } = false;

        public IAuthToken UserToken { get; set; }

        XElement _ConfigXml;

        public DateTime ServerTimeV2
        {
            get
            {
                try
                {
                    // Uses whichever entry the V2 session dictionary enumerates first; with no
                    // sessions First throws, and a missing login result throws on the next line.
                    var session = SessionDispatcherV2.SessionDictionary.First();
                    return session.Value.CurrentLoginResult.ServerTime;
                }
                catch (Exception ex)
                {
                    // Every failure, including an empty dictionary or a null login result, falls
                    // back to the local clock, so callers always get a time.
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
                    // Same rule as ServerTimeV2, but read from the first V3 session's login
                    // result.
                    var session = SessionDispatcherV3.SessionDictionary.First();
                    return session.Value.CurrentLoginResult.ServerTime;
                }
                catch (Exception ex)
                {
                    return DateTime.Now;
                }
            }
        }

        public bool BratenorEnabled
        {
            get
            {
                try
                {
                    // Only the first V2 session's login result is consulted; channels reported by
                    // other sessions are ignored.
                    var session = SessionDispatcherV2.SessionDictionary.First();
                    var loginResult = session.Value.CurrentLoginResult;
                    if (loginResult == null) return false;

                    var channels = loginResult.BratenorChannels;
                    if (channels == null) return false;
                    // True only when the channel list is non-empty and contains the exact string
                    // "C11"; an empty list, a null list or any exception gives false.
                    return channels.Any() == true && channels.Contains("C11");
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        /// <summary>Whether a quotes (V2) session is connected and its login succeeded.</summary>
        public bool IsLogined() => SessionDispatcherV2.SessionDictionary.Values.Any(s => s.IsOnline && s.CurrentLoginResult.IsSuccess);

        /// <summary>
        /// Returns the dispatcher's own list, so callers that add to it (as TryStartAsync does)
        /// change what the V2 dispatcher will connect to.
        /// </summary>
        public IList<DataServerGroup> ServerGroupsV2 => SessionDispatcherV2.DataServerGroups;

        /// <summary>
        /// The same live list the V3 dispatcher starts from; TryStartAsync appends vice and test
        /// groups to it through this property.
        /// </summary>
        public IList<DataServerGroup> ServerGroupsV3 => SessionDispatcherV3.DataServerGroups;

        internal DataSessionDispatcherV2 SessionDispatcherV2 { get; } = new DataSessionDispatcherV2();
        /// <summary>
        /// V3 dispatcher; the vice and test groups are merged into its list rather than started
        /// separately.
        /// </summary>
        internal DataSessionDispatcherV3 SessionDispatcherV3 { get; } = new DataSessionDispatcherV3();

        /// <summary>
        /// Holds the QuoteVice groups from the config; TryStartAsync copies them into the V3 list
        /// instead of starting sessions on this dispatcher.
        /// </summary>
        internal DataSessionDispatcherV3 SessionDispatcherVice { get; } = new DataSessionDispatcherV3();
        /// <summary>
        /// The V4 slot dispatcher; its SessionService is created as a GmsSessionOperation so the
        /// personalize pre-operation can later be installed in its PreOperations.
        /// </summary>
        internal DataSessionDispatcherSlot SessionDispatcherSlots { get; } = new DataSessionDispatcherSlot() { SessionService = new GmsSessionOperation() };
        /// <summary>
        /// Task returned by StartSessionMonitor's StartNew for the V2/V3 loop.
        /// </summary>
        private Task MonitorTask { get; set; }

        /// <summary>
        /// Task of the slot reconnect loop; StartSlotsSessionAsync starts a loop only while this is
        /// null.
        /// </summary>
        private Task NewMonitorTask { get; set;}

        /// <summary>
        /// Set by ManuSwitchSession; the next monitor pass that sees every session online raises
        /// Onlined once and clears it.
        /// </summary>
        private bool IsManualDisconnectedUnProcessed { get; set; } = false;

        /// <summary>
        /// Pauses both monitor loops (each then waits ChecklongDelay per pass);
        /// StartSlotsSessionAsync sets it while it restarts the slot sessions.
        /// </summary>
        public bool IsStopAutoConnected { get; set; } = false;

        /// <summary>
        /// Wait in milliseconds between monitor passes (1 second).
        /// </summary>
        static int CheckDelay { get; set; } = 1000;

        /// <summary>
        /// Wait in milliseconds while auto-reconnect is paused (5 seconds).
        /// </summary>
        static int ChecklongDelay { get; set; } = 5000;



        private bool IsAllSessionOnlined
        {
            get
            {
                // Counts V2 and V3 only, not the slot sessions; with no sessions at all Any is
                // false and the result is true.
                if (SessionDispatcherV2.OfflinedSessions.Any() || SessionDispatcherV3.OfflinedSessions.Any())
                    return false;
                else
                    return true;
            }
        }

        private bool IsV3AllSessionOnlined
        {
            get
            {
                // True when no V3 session is offline, including when there are none.
                if (SessionDispatcherV3.OfflinedSessions.Any())
                    return false;
                else
                    return true;
            }
        }

        private bool IsV2AllSessionOnlined
        {
            get
            {
                // True when no V2 session is offline, including when there are none; used by the
                // monitor to decide whether to raise Offlined and Onlined.
                if (SessionDispatcherV2.OfflinedSessions.Any())
                    return false;
                else
                    return true;
            }
        }

        public bool IsM_hqMainOnlined
        {
            get
            {
                // The main group is taken to be the first V2 group; with no groups the answer is
                // false.
                if (ServerGroupsV2.Count > 0)
                {
                    // Session keys are the group's tags joined by commas, e.g. tags ["a","b"] give
                    // the key "a,b".
                    string serviceMain = string.Join(",", ServerGroupsV2.First().ServiceTags);
                    var session = (DataSessionV2)FindSessionByTags(serviceMain);
                    if (session != null)
                    {
                        return session.IsOnline;
                    }
                }

                return false;
            }
        }

        public bool IsM_hqViceOnlined
        {
            get
            {
                // Needs at least two V2 groups; the vice group is the one at index 1.
                if (ServerGroupsV2.Count > 1)
                {
                    string serviceMain = string.Join(",", ServerGroupsV2[1].ServiceTags);
                    var session = (DataSessionV2)FindSessionByTags(serviceMain);
                    if (session != null)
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
                // When every V2 session is online the result is true without looking at any group.
                if (!IsV2AllSessionOnlined)
                {
                    int count = 0;
                    foreach (var serverGroup in ServerGroupsV2)
                    {
                        // The first two groups (main and vice) are skipped, so only groups from
                        // index 2 onward are checked; e.g. with four groups only groups 2 and 3
                        // are looked up.
                        if (count < 2)
                        {
                            count++;
                            continue;
                        }

                        string serverGroups = string.Join(",", serverGroup.ServiceTags);
                        var session = (DataSessionV2)FindSessionByTags(serverGroups);
                        if (session != null)
                        {
                            // Returns false at the first later group whose session is offline;
                            // groups with no session found are passed over.
                            if (!session.IsOnline)
                                return session.IsOnline;
                        }

                        count++;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// V2 sessions followed by V3 sessions; slot sessions are not included.
        /// </summary>
        public IEnumerable<IDataSession> CurrentAllSessions => SessionDispatcherV2.Sessions.Cast<IDataSession>().Concat(SessionDispatcherV3.Sessions.Cast<IDataSession>());

        public IEnumerable<DataSessionV2> CurrentV2Sessions => SessionDispatcherV2.Sessions.Cast<DataSessionV2>();

        public IEnumerable<DataSessionV3> CurrentV3Sessions => SessionDispatcherV3.Sessions.Cast<DataSessionV3>();

        /// <summary>
        /// These events are re-raised from the dispatchers by the Subscribe*Events methods; Onlined
        /// is also raised directly by TryStartAsync and the monitor loop.
        /// </summary>
        public event OnlinedEventHandler Onlined;
        /// <summary>
        /// Raised by the monitor when at least one V3 reconnect in a pass logs in successfully.
        /// </summary>
        public event V3OnlinedEventHandler OnlinedV3;
        /// <summary>
        /// Raised by the monitor at the start of a pass in which some V2 session is offline.
        /// </summary>
        public event OfflinedEventHandler Offlined;
        public event RequestingEventHandler Requesting;
        public event RequestedEventHandler Requested;
        public event ResponsedEventHandler Responsed;
        public event ResponsedEventHandler Pushed;
        public event ResponsedEventHandler MarketInitial;
        public event ResponsedWithSessionEventHandler KickUsers;
        public event LoginSuccessResult LoginSuccessed;

        /// <summary>
        /// Only the slot dispatcher forwards connect failures to this event.
        /// </summary>
        public event ConnectFailedResult ConnectFailed;

        /// <summary>
        /// Carries the markets of a V2 session that went offline or is being switched; the
        /// constructor subscribes RemoveDataPool so those markets' cached data is cleared.
        /// </summary>
        public event OfflinedSessionEventHandler OfflinedSession;

        public event ElkAddLogEventHandler ElkAddLog;
        public event ResponsedEventHandler PersonalizedMessaged;

        /// <summary>
        /// Lets only one passport check and refresh run at a time; a caller that waited sees the
        /// refreshed passport and, if it is no longer expired, does not authenticate again.
        /// </summary>
        private readonly SemaphoreSlim _passportSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Reply timing records waiting to be packed; guarded by lock_obj and cleared after each
        /// packet is built.
        /// </summary>
        List<REPLY_CONTEXT> list_reply_conetxt = new List<REPLY_CONTEXT>();
        /// <summary>
        /// Off by default; EnableC8 turns it on, and while it is off AddToC8 returns before doing
        /// anything.
        /// </summary>
        bool is_enable_c8;

        /// <summary>
        /// Written into every packet header as a UInt64; MakePackAndSend drops the packet when it
        /// does not parse.
        /// </summary>
        string UserId = "";
        string major = "";
        string softwareversion = "";
        /// <summary>
        /// Copied into each record as a 16-bit value, so only its low 16 bits are kept.
        /// </summary>
        long ping_time = 0;
        private object lock_obj = new object();

        /// <summary>
        /// A packet is built when the list grows past this count, i.e. on the 151st record, so each
        /// packet carries 151 records.
        /// </summary>
        private int max_reply_context_count = 150;
        /// <summary>
        /// While one AddC8ReplyContextAsync call is running, any other call drops its record and
        /// returns at once.
        /// </summary>
        bool is_updating = false;

        private DataCenter()
        {
            // Events are bound before the config is read, so the dispatchers already forward
            // events by the time their groups are filled.
            BindEvents();
            // Reads the config through ConfigXml, which loads and caches the file on this first
            // access.
            ImportConfig(this.ConfigXml);
        }

        private void BindEvents()
        {

            // Hooks each dispatcher's events to this class's events, then hooks the
            // offline-session cache clear and language changes.
            SubscribeV1Events();
            SubscribeV2Events();

            SubscribeV3Events();

            SubscribeSlotsEvents();

            SubscribOfflinedSession();

            WeldalioCoreLanguage.LanguageChanged += HandleLanguageChanged;
        }

        private void HandleLanguageChanged(object obj, EventArgs e)
        {
            // Keeps the serializer's language text in step with the core language each time it
            // changes.
            WeldalioSerialization.Language = WeldalioCoreLanguage.Current.GetDescription();
        }

        /// <summary>
        /// Fills any empty V2/V3 group lists from an AuthPassportV1 passport, so config overrides
        /// applied in the constructor win over the passport. Starts V2, merges vice and test groups
        /// into V3, applies the V3/V4 endpoint overrides, then starts V3. Slot and V1 sessions are
        /// started without waiting; only V2 and V3 are awaited. UserToken must be set first. The
        /// return value is whether the main V2 group's session is online.
        /// </summary>
        public async Task<bool> TryStartAsync()
        {
            var isNeedRefreshV2 = false;
            // The flag tells the network manager that these groups are being freshly taken from
            // the passport rather than kept from the config.
            if (SessionDispatcherV2.DataServerGroups.Any() == false)
            {
                isNeedRefreshV2 = true;
                // With any other passport type the V2 groups stay empty.
                if (UserToken.AuthPassport is Core.Auth.V1.AuthPassportV1 passport)
                {
                    SessionDispatcherV2.DataServerGroups =
                        passport.ServerGroupsV2;
                }
            }

            // Awaited before any V2 session starts, so the sessions use the refreshed list.
            await NetworkManager.Current.RefreshMainV2ServerList(isNeedRefreshV2,
                SessionDispatcherV2.DataServerGroups);

            if (SessionDispatcherV3.DataServerGroups.Any() == false)
            {
                if (UserToken.AuthPassport is Core.Auth.V1.AuthPassportV1 passport)
                {
                    SessionDispatcherV3.DataServerGroups = passport.ServerGroupsV3;

                }
            }
            var taskList = new List<Task<bool>>();
            var t1 = SessionDispatcherV2.TryStartAllSessionsAsync(UserToken);
            taskList.Add(t1);
            // Each vice group is added only if the V3 list does not already contain it by
            // DataServerGroup equality, so calling this again does not add the same instances
            // twice.
            if (SessionDispatcherVice.DataServerGroups.Count > 0)
            {
                foreach (var item in SessionDispatcherVice.DataServerGroups)
                {
                    if (!ServerGroupsV3.Contains(item))
                        ServerGroupsV3.Add(item);
                }
            }

            // In test mode a fixed main-priority group tagged "wencai" is appended to the V3 list.
            if (IsWencaiTest)
            {
                var dataServerGroup = new DataServerGroup
                {
                    HostOrIp = "fake.quotes.example",
                    Port = 9602,
                    ServiceTags = new[] { "wencai" },
                    TagString = "",
                    GroupName = "",
                    Priority = DataServerGroupPriority.Main
                };

                ServerGroupsV3.Add(dataServerGroup);
            }

            // Applied after the vice and test merges, so a config endpoint replaces any V3 group
            // with the same joined tags, and the V4 override sets the slot groups before the slot
            // sessions start.
            CoverV3DataSessionByEndPoint();
            CoverV4DataSessionByEndPoint();

            var t2 = SessionDispatcherV3.TryStartAllSessionsAsync(UserToken);
            taskList.Add(t2);

            // Not awaited: failures here do not affect the result, and the slot monitor is left to
            // reconnect them.
            _ = SessionDispatcherSlots.TryStartAllSessionsAsync(UserToken);
            _ = TryStartV1SessionsAsync();
            // Waits for both V2 and V3 starts; their boolean results are not read, only the main
            // V2 session's state afterwards.
            await Task.WhenAll(taskList);

            if (IsM_hqMainOnlined)
            {
                // Onlined is raised only when the main V2 session came up; it is not raised for V3
                // or slot sessions.
                IsOnline = true;
                Onlined?.Invoke();
            }

            return IsM_hqMainOnlined;
        }

        /// <summary>
        /// Replaces V3 groups with the endpoints marked IsOverwritten in the QuoteV3 node; with no
        /// QuoteV3 node the groups stay. A missing IpOrUrl, Port or Tags attribute on a marked
        /// endpoint throws.
        /// </summary>
        private void CoverV3DataSessionByEndPoint()
        {
            var dataSessionsNode = ConfigXml.Element("DataSessions");
            // No DataSessions element leaves the V3 groups as they are.
            if (dataSessionsNode == null) return;
            var dataSessions = dataSessionsNode.Elements("DataSession");


            var v3EndPointsNode = dataSessions
                ?.FirstOrDefault(node => node.Attribute("Type")?.Value == "QuoteV3");
            if (v3EndPointsNode == null) return;
            // Only endpoints whose IsOverwritten is exactly "true" are used; e.g. Tags "a,b"
            // becomes ServiceTags ["a","b"], and a Port above 65535 makes Convert.ToUInt16 throw
            // an OverflowException.
            var endPoints = v3EndPointsNode
                ?.Elements("EndPoint")
                ?.Where(ep_node => ep_node.Attribute("IsOverwritten")?.Value == "true")
                ?.Select(
                    ep_node => new DataServerGroup()
                    {
                        HostOrIp = ep_node.Attribute("IpOrUrl").Value,
                        Port = Convert.ToUInt16(ep_node.Attribute("Port").Value),
                        ServiceTags = ep_node.Attribute("Tags").Value.Split(',')
                    })
                .ToList();

            if (endPoints != null && endPoints.Count > 0 )
            {
                // Each endpoint goes through OverWriteSignleServerGroupV3, which removes any group
                // with the same joined tags and appends the new one.
                endPoints.ForEach(server =>
                {
                    OverWriteSignleServerGroupV3(server);
                });

            }

        }
        /// <summary>
        /// With a QuoteV4 node present, the slot groups are replaced by its IsOverwritten="true"
        /// endpoints; if none are marked the slot list becomes empty. Without the node the slot
        /// groups stay. A marked endpoint missing IpOrUrl, Port or Tags throws.
        /// </summary>
        private void CoverV4DataSessionByEndPoint()
        {
            var dataSessionsNode = ConfigXml.Element("DataSessions");
            if (dataSessionsNode == null) return;
            var dataSessions = dataSessionsNode.Elements("DataSession");


            var v3EndPointsNode = dataSessions
                ?.FirstOrDefault(node => node.Attribute("Type")?.Value == "QuoteV4");
            if (v3EndPointsNode != null)
            {
                var endPoints = v3EndPointsNode
                    ?.Elements("EndPoint")
                    ?.Where(epNode => epNode.Attribute("IsOverwritten")?.Value == "true")
                    ?.Select(
                        epNode => new DataServerGroup()
                        {
                            HostOrIp = epNode.Attribute("IpOrUrl").Value,
                            Port = Convert.ToUInt16(epNode.Attribute("Port").Value),
                            ServiceTags = epNode.Attribute("Tags").Value.Split(',')
                        })
                    .ToList();

                // If any endpoint carries the personalize tag, the personalize pre-operation is
                // installed on the slot session service before the groups are assigned.
                if (endPoints.Any(da => da.ServiceTags.Contains(ProtocolV4TagsDefines.Personalize)))
                {
                    (SessionDispatcherSlots.SessionService as GmsSessionOperation).PreOperations[ProtocolV4TagsDefines.Personalize] = new PrePersionalize();
                }

                SessionDispatcherSlots.DataServerGroups = endPoints;
            }

        }
        /// <summary>
        /// Bundles the request text, trace info and protocol type; the dispatchers use the type to
        /// handle the request.
        /// </summary>
        private RequestInfo CreateRequestInfo(string requestString, HqStatisticTraceInfo traceInfo, ProtocolType type)
        {
            return new RequestInfo
            {
                RequestString = requestString,
                TraceInfo = traceInfo,
                RequestType = type
            };
        }

        /// <summary>
        /// The market settings file beside the program, which Initialize loads into the data model's
        /// market table.
        /// </summary>
        public const string MarketSettingsFileName = "MarketInfo.xml";

        /// <summary>
        /// Takes the application's abilities, loads the market settings (each market's old id, unit,
        /// decimal digits, scale and trade time, which Market.Info and the old-id lookups read; a
        /// missing or unreadable settings file is logged and leaves the table as it is), then builds
        /// the data services.
        /// </summary>
        public void Initialize(DataCenterSettings settings)
        {
            AppAbilityControler.ApplicationAbility = settings.ApplicationAbility;
            try
            {
                Weldalio.Core.Data.DataModelConstants.LoadMarketDictionary(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, MarketSettingsFileName));
            }
            catch (Exception e)
            {
                Protocols.Logger.Error("market settings: " + e.Message, true);
            }
            // Build runs after the market table load, whether that load succeeded or was only
            // logged.
            DataCenterService.Current.Build();
        }



        /// <summary>
        /// Dispatches to the V2 dispatcher, which picks the session; every response then goes
        /// through AddToC8 before the caller receives it.
        /// </summary>
        public async Task<DataResponseV2> RequestDataV2Async(string request_string, HqStatisticTraceInfo traceInfo)
        {
            var result = await SessionDispatcherV2.DispatchRequestAsync(CreateRequestInfo(request_string, traceInfo, ProtocolType.V2));

            // Runs synchronously and returns early unless C8 is enabled and the request qualifies.
            AddToC8(request_string, result);

            return result;
        }

        public DataPushJob SubscribeDataV2Async(string request_string)
        {
            // A string subscription carries no trace info and no key, so the dispatcher chooses
            // the session from the request itself.
            return SessionDispatcherV2.DispatchSubscriptionAsync(CreateRequestInfo(request_string, null, ProtocolType.V2));
        }

        /// <summary>
        /// Subscribes a V2 push given as a subscribe model (its operation decides what the server is
        /// sent) on a V2 session of the model's server tag.
        /// </summary>
        public DataPushJob SubscribeDataV2Async(ISubscribeV2 subscribeData)
        {
            var requestInfo = new RequestInfo
            {
                Subscribe = subscribeData,
                RequestType = ProtocolType.V2,
                ExtraParams = new Dictionary<string, object>
                {
                    { ProtocolDefine.RequestID, subscribeData.ServiceType }
                },
                Key = subscribeData.ServerTag
            };

            return SessionDispatcherV2.DispatchSubscriptionAsync(requestInfo);
        }

        /// <summary>
        /// Like the V2 model subscription, but dispatched on the slot dispatcher; ServerTag becomes
        /// the key that picks the slot session and ServiceType is passed as the request id.
        /// </summary>
        public DataPushJob SubscribeDataV4Async(ISubscribeV4 subscribeData)
        {
            var requestInfo = new RequestInfo
            {
                Subscribe = subscribeData,
                RequestType = ProtocolType.V4,
                ExtraParams = new Dictionary<string, object>
                {
                    { ProtocolDefine.RequestID, subscribeData.ServiceType }
                },
                Key = subscribeData.ServerTag
            };

            return SessionDispatcherSlots.DispatchSubscriptionAsync(requestInfo);
        }

        public string GetSesstionState()
        {
            // Concatenates each V2 session's state text with no separator; with no sessions the
            // result is empty.
            var sessions = SessionDispatcherV2.GetAllSessions();
            string result = string.Empty;
            foreach (var session in sessions)
            {
                result += session.GetSessionState();
            }
            return result;
        }

        /// <summary>
        /// Reads and resets each session's trace counter, so a second call right after returns only
        /// what arrived in between. A session with count 5 adds ("host:port", 5) and its counter
        /// drops to 0; sessions at 0 are skipped. An endpoint that is null formats as ":". userIp
        /// is the first non-empty real IP found among the V2 sessions; V3 sessions add counts but
        /// never set it.
        /// </summary>
        public List<(string, int)> PopTraceTotalCountInfo(out string userIp)
        {
            userIp = string.Empty;
            var result = new List<(string, int)>();

            foreach (var session in CurrentV2Sessions)
            {
                if (session.TraceStatisticPackTotalCount > 0)
                {
                    result.Add(($"{session.ConnectedEndPoint?.Address?.ToString()}:{session.ConnectedEndPoint?.Port}", session.TraceStatisticPackTotalCount));
                    session.TraceStatisticPackTotalCount = 0;
                }

                if (string.IsNullOrEmpty(userIp) && !string.IsNullOrEmpty(session.UserRealIp))
                {
                    userIp = session.UserRealIp;
                }
            }

            foreach (var session in CurrentV3Sessions)
            {
                if (session.TraceStatisticPackTotalCount > 0)
                {
                    result.Add(($"{session.ConnectedEndPoint?.Address?.ToString()}:{session.ConnectedEndPoint?.Port}", session.TraceStatisticPackTotalCount));
                    session.TraceStatisticPackTotalCount = 0;
                }
            }

            return result;
        }

        public double GetSesstionStateList(ref int total_count)
        {
            var sessions = SessionDispatcherV2.GetAllSessions();

            foreach (var session in sessions)
            {
                // The first session whose group is the main hq group or has Main priority answers;
                // the rest are not consulted.
                if (session.CurrentServerGroup.IsMainHqServerGroup || session.CurrentServerGroup.Priority == DataServerGroupPriority.Main)
                {
                    return session.GetSessionStateList(ref total_count);
                }
            }

            // 0 when no V2 session belongs to a main group; total_count is then left unchanged.
            return 0;
        }

        public string GetPushJobInfo()
        {
            var sessions = SessionDispatcherV2.GetAllSessions();
            string result = string.Empty;
            foreach (var session in sessions)
            {
                result += session.GetPushJobInfo();
            }
            return result;
        }

        public async Task<DataResponseV3> RequestDataV3Async(string request_string, HqStatisticTraceInfo traceInfo)
        {
            // The V3 dispatcher picks the session from the request string; no C8 timing is
            // recorded for V3.
            return await SessionDispatcherV3.DispatchRequestAsync(CreateRequestInfo(request_string, traceInfo, ProtocolType.V3));
        }

        public async Task<DataResponseV3> RequestDataV3Async(string requestString, string jsonString, HqStatisticTraceInfo traceInfo)
        {
            var requestInfo = CreateRequestInfo(requestString, traceInfo, ProtocolType.V3);
            // The JSON body travels in ExtraParams under the key "Json"; any other extra
            // parameters are replaced by this dictionary.
            requestInfo.ExtraParams = new Dictionary<string, object>
            {
                { "Json", jsonString }
            };
            return await SessionDispatcherV3.DispatchRequestAsync(requestInfo);
        }

        /// <summary>
        /// Wraps the single slot response in a ResponseMessage whose header holds the trace info.
        /// The send start time is stamped before dispatch, and the request id is narrowed to
        /// ushort. Key selects which slot session gets the request.
        /// </summary>
        public async Task<IResponseMessage> RequestDataV4Async(string Key, ServiceTypeV4 requestId, string requestString)
        {
            var responseMessage = new ResponseMessage();
            var traceInfo = new HqStatisticTraceInfo();
            responseMessage.Header.Infos.Add(traceInfo);
            var requestInfo = CreateRequestInfo(requestString, traceInfo, ProtocolType.V4);
            traceInfo.TraceTime = new ElkTraceTime();
            traceInfo.TraceTime.SendRequestStartTime = DateTime.Now;
            requestInfo.ExtraParams = new Dictionary<string, object>
            {
                { ProtocolDefine.RequestID, (ushort)requestId }
            };
            // Key is matched against the slot sessions to pick the connection.
            requestInfo.Key = Key;

            var response = await SessionDispatcherSlots.DispatchRequestAsync(requestInfo);
            responseMessage.Body.DataResponses.Add(response);
            return responseMessage;
        }

        public DataPushJob SubscribeDataV3Async(string requesString)
        {
            return SessionDispatcherV3.DispatchSubscriptionAsync(CreateRequestInfo(requesString, null, ProtocolType.V3));
        }

        public DataPushJob SubscribeDataSlotAsync(RequestInfo requestInfo)
        {
            return SessionDispatcherSlots.DispatchSubscriptionAsync(requestInfo);
        }

        public string GetSubscriptionStatus()
        {
            var v2SubStatus = SessionDispatcherV2.GetSubscriptionStatus();
            var v3SubStatus = SessionDispatcherV3.GetSubscriptionStatus();
            // Output looks like "\nv2 subs : <v2>v3 subs : <v3>\n\n"; the two parts are joined
            // with no separator, so any line break between them must come from the V2 text.
            return "\nv2 subs : " + v2SubStatus + "v3 subs : " + v3SubStatus + "\n\n";
        }

        public void OverwriteServersGroupsV2(IList<DataServerGroup> servers_groups_v2)
        {
            // The dispatcher's own list is cleared and refilled in place; passing null leaves it
            // empty.
            SessionDispatcherV2.DataServerGroups.Clear();
            if (servers_groups_v2 != null)
            {
                SessionDispatcherV2.DataServerGroups.AddRange(servers_groups_v2);
            }
        }

        public void OverwriteServerGroupsV3(IList<DataServerGroup> servers_groups_v3)
        {
            // Same in-place replace for V3; null clears the list.
            SessionDispatcherV3.DataServerGroups.Clear();
            if (servers_groups_v3 != null)
            {
                SessionDispatcherV3.DataServerGroups.AddRange(servers_groups_v3);
            }
        }

        public void OverWriteSignleServerGroupV3(DataServerGroup servers_groups_v3)
        {
            Logger.Info($"servers_groups_v3为：{JsonConvert.SerializeObject(servers_groups_v3.ServiceTags)}");
            Logger.Info($"分发Group为：{JsonConvert.SerializeObject(SessionDispatcherV3.DataServerGroups.Select(p=>p.ServiceTags).ToList())}");
            // Groups match only when their tags joined by commas are equal, so ["a","b"] matches
            // ["a","b"] but not ["b","a"]. ToList takes a copy, so removing from the dispatcher's
            // list in the loop does not disturb the enumeration.
            var groups = SessionDispatcherV3.DataServerGroups.Where(p => string.Join(",",p.ServiceTags) == string.Join(",",servers_groups_v3.ServiceTags))?.ToList();
            if (groups != null && groups.Count !=0)
            {              
                groups.ForEach(p =>
                {
                    Logger.Info($"overWriteServer 为：{JsonConvert.SerializeObject(p.ServiceTags)}");
                    SessionDispatcherV3.DataServerGroups.Remove(p);
                });
            }

            // The new group is always appended, even when nothing matched, so it ends up last in
            // the list.
            SessionDispatcherV3.DataServerGroups.Add(servers_groups_v3);
            Logger.Info($"覆写后的Group为：{JsonConvert.SerializeObject(SessionDispatcherV3.DataServerGroups.Select(p => p.ServiceTags).ToList())}");
        }

        public void OverwriteServerGroupsVice(IList<DataServerGroup> servers_groups_v3)
        {
            // Vice groups are replaced in place; they take effect only when TryStartAsync merges
            // them into V3.
            SessionDispatcherVice.DataServerGroups.Clear();
            if (servers_groups_v3 != null)
            {
                SessionDispatcherVice.DataServerGroups.AddRange(servers_groups_v3);
            }
        }

        /// <summary>
        /// Sets displayName only on groups whose tags are null, an empty array, or all null or
        /// empty strings; any group with a real tag keeps its name. Types other than V2 and V3
        /// change nothing.
        /// </summary>
        public void SetOverwriteGroupsDisplayName(SessionType type, string displayName)
        {
            List<DataServerGroup> groups = null;
            switch (type)
            {
                case SessionType.V2:
                    groups = SessionDispatcherV2.DataServerGroups;
                    break;
                case SessionType.V3:
                    groups = SessionDispatcherV3.DataServerGroups;
                    break;
                default:
                    break;
            }

            if (groups == null) return;

            foreach (var group in groups)
            {
                if (group.ServiceTags != null)
                {
                    if (!group.ServiceTags.All(it => string.IsNullOrEmpty(it)))
                        continue;
                }

                group.DisplayName = displayName;
            }
        }

        public XElement ExportConfig()
        {
            // Always throws; configuration is only imported.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the debug logging settings and any endpoint overrides from the config. The QuoteV2
        /// node is required (First throws without it); a QuoteV3 node may be absent. Each must have
        /// an IsOverwritten attribute. The vice node is optional, and any error while reading
        /// it is logged.
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            var debugNode = xe.Element("Debug");

            if (debugNode != null)
            {
                // When a Debug node exists it must contain a Logger element with enable and level
                // attributes, or this line and the next throw.
                Logger.EnableDebugLog = debugNode.Element("Logger").Attribute("enable").Value == "true";
                // A level that does not parse as an integer leaves debugLogLevel at 0.
                int.TryParse(debugNode.Element("Logger").Attribute("level").Value, out int debugLogLevel);
                Logger.DebugLogLevel = debugLogLevel;

                var quotesDebugNode = debugNode.Element("Request");

                if (quotesDebugNode != null)
                {
                    // Request logging changes only when the Request node exists; otherwise it
                    // keeps its current setting.
                    Logger.EnableRequestLog = quotesDebugNode.Attribute("Logger").Value == "true";
                }
            }

            // V1 settings are read before the DataSessions check, so they are imported even when
            // that node is missing.
            ImportV1Config(xe);

            var dataSessionsNode = xe.Element("DataSessions");

            if (dataSessionsNode == null)
                return;

            var dataSessions = dataSessionsNode.Elements("DataSession");

            // First throws when no QuoteV2 node exists, and every DataSession checked must carry a
            // Type attribute.
            var v2EndPointsNode = dataSessions
                .First(node => node.Attribute("Type").Value == "QuoteV2");

            // The QuoteV2 node must have an IsOverwritten attribute; only the exact text "true"
            // replaces the groups.
            if (v2EndPointsNode.Attribute("IsOverwritten").Value == "true")
            {
                var endpoints = v2EndPointsNode.Elements("EndPoint")
                    .Select(
                        ep_node => new DataServerGroup()
                        {
                            HostOrIp = ep_node.Attribute("IpOrUrl").Value,
                            Port = Convert.ToUInt16(ep_node.Attribute("Port").Value),
                            ServiceTags = ep_node.Attribute("Tags").Value.Split(',')
                        });

                // ToList runs the projection here, so a bad Port or a missing attribute on any
                // endpoint throws before the V2 groups are cleared.
                OverwriteServersGroupsV2(endpoints.ToList());

                IsV2Overwritten = true;
            }

            var v3EndPointsNode = dataSessions
                .FirstOrDefault(node => node.Attribute("Type").Value == "QuoteV3");


            // A missing QuoteV3 node skips the override; a present node without IsOverwritten
            // throws.
            if (v3EndPointsNode?.Attribute("IsOverwritten").Value == "true")
            {
                var endpoints = v3EndPointsNode.Elements("EndPoint")
                    .Select(
                    ep_node => new DataServerGroup()
                    {
                        HostOrIp = ep_node.Attribute("IpOrUrl").Value,
                        Port = Convert.ToUInt16(ep_node.Attribute("Port").Value),
                        ServiceTags = ep_node.Attribute("Tags").Value.Split(',')
                    });

                // Replaces the V3 groups wholesale; TryStartAsync later replaces single groups
                // through the marked endpoints as well.
                OverwriteServerGroupsV3(endpoints.ToList());

                IsV3Overwritten = true;
            }

            // Errors reading the vice section are logged and swallowed, unlike the V2 and V3
            // sections, so a bad vice entry does not stop construction.
            try
            {
                var v3ViceEndPointsNode = dataSessions
                    .FirstOrDefault(node => node.Attribute("Type").Value == "QuoteVice");

                if (v3ViceEndPointsNode != null && v3ViceEndPointsNode.Attribute("IsOverwritten").Value == "true")
                {
                    var endpoints = v3ViceEndPointsNode.Elements("EndPoint")
                    .Select(
                    ep_node => new DataServerGroup()
                    {
                        HostOrIp = ep_node.Attribute("IpOrUrl").Value,
                        Port = Convert.ToUInt16(ep_node.Attribute("Port").Value),
                        ServiceTags = ep_node.Attribute("Tags").Value.Split(',')
                    });


                    OverwriteServerGroupsVice(endpoints.ToList());
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"ImportConfig QuoteVice Error! Type:{ex.GetType()}  Message: {ex.Message} StackTrace:{ex.StackTrace}");
            }

        }

        private void SubscribeV2Events()
        {
            // Each handler re-raises the dispatcher event on this class, so subscribers see one
            // stream for all protocols.
            SessionDispatcherV2.Requesting += request =>
            {
                Requesting?.Invoke(request);
            };

            SessionDispatcherV2.Requested += request =>
            {
                Requested?.Invoke(request);
            };

            SessionDispatcherV2.Responsed += response =>
            {
                Responsed?.Invoke(response);
            };

            SessionDispatcherV2.Pushed += response =>
            {
                Pushed?.Invoke(response);
            };

            SessionDispatcherV2.MarketInitialed += response =>
            {
                MarketInitial?.Invoke(response);
            };

            // Only V2 forwards kick-user notices, with the session that received them.
            SessionDispatcherV2.KickUsers += (session, response) =>
            {
                KickUsers?.Invoke(session, response);
            };

            SessionDispatcherV2.LoginSuccessed += (serverTags) =>
            {
                LoginSuccessed?.Invoke(serverTags);
            };
        }

        private void SubscribeV3Events()
        {
            SessionDispatcherV3.Requesting += request =>
            {
                Requesting?.Invoke(request);
            };

            SessionDispatcherV3.Requested += request =>
            {
                Requested?.Invoke(request);
            };

            SessionDispatcherV3.Responsed += response =>
            {
                Responsed?.Invoke(response);
            };

            SessionDispatcherV3.Pushed += response =>
            {
                Pushed?.Invoke(response);
            };

            SessionDispatcherV3.MarketInitialed += response =>
            {
                MarketInitial?.Invoke(response);
            };

            SessionDispatcherV3.LoginSuccessed += (serverTags) =>
            {
                LoginSuccessed?.Invoke(serverTags);
            };

            // Only V3 and the slot dispatcher forward personalized messages; V3 also logs each
            // one.
            SessionDispatcherV3.PersonalizedMessaged += (response) =>
            {
                Logger.Info("收到个性化消息");
                PersonalizedMessaged?.Invoke(response);
            };
        }

        private void SubscribeSlotsEvents()
        {
            SessionDispatcherSlots.Requesting += request =>
            {
                Requesting?.Invoke(request);
            };

            SessionDispatcherSlots.Requested += request =>
            {
                Requested?.Invoke(request);
            };

            SessionDispatcherSlots.Responsed += response =>
            {
                Responsed?.Invoke(response);
            };

            SessionDispatcherSlots.Pushed += response =>
            {
                Pushed?.Invoke(response);
            };

            SessionDispatcherSlots.LoginSuccessed += (serverTags) =>
            {
                LoginSuccessed?.Invoke(serverTags);
            };

            // Connect failures are forwarded from the slot dispatcher only.
            SessionDispatcherSlots.ConnectFailed += (serverTags) =>
            {
                ConnectFailed?.Invoke(serverTags);
            };

            SessionDispatcherSlots.PersonalizedMessaged += (response) =>
            {
                PersonalizedMessaged?.Invoke(response);
            };

        }

        public IDataSession FindSessionByTags(string session_tags, SessionType type)
        {
            if (type == SessionType.V2)
            {
                // Exact key lookup in the chosen dispatcher; any other SessionType gives null.
                if (SessionDispatcherV2.SessionDictionary.TryGetValue(session_tags, out DataSessionV2 session))
                {
                    return session;
                }
            }
            else if (type == SessionType.V3)
            {
                if (SessionDispatcherV3.SessionDictionary.TryGetValue(session_tags, out DataSessionV3 session))
                {
                    return session;
                }
            }

            return null;
        }

        public IDataSession FindSessionByTags(string session_tags)
        {
            // A tag string containing the V2 marker text "v2 默认服务" is looked up under the
            // empty-string key in the V2 dictionary; the V3 marker does the same in the V3
            // dictionary.
            if (session_tags.Contains("v2 默认服务"))
            {
                session_tags = string.Empty;
                if (SessionDispatcherV2.SessionDictionary.TryGetValue(session_tags, out DataSessionV2 session))
                {
                    return session;
                }
            }
            else if (session_tags.Contains("v3 默认服务"))
            {
                session_tags = string.Empty;
                if (SessionDispatcherV3.SessionDictionary.TryGetValue(session_tags, out DataSessionV3 session))
                {
                    return session;
                }
            }
            else
            {
                // Otherwise V2, V3 and slot dictionaries are tried in that order and the first
                // match wins; no match gives null.
                if (SessionDispatcherV2.SessionDictionary.TryGetValue(session_tags, out DataSessionV2 session))
                {
                    return session;
                }

                if (SessionDispatcherV3.SessionDictionary.TryGetValue(session_tags, out DataSessionV3 sessionV3))
                {
                    return sessionV3;
                }

                if (SessionDispatcherSlots.SessionDictionary.TryGetValue(session_tags, out DataSessionSlot sessionV4))
                {
                    return sessionV4;
                }
            }

            return null;
        }

        async Task CheckPassPort()
        {
            await _passportSemaphore.WaitAsync();
            try
            {
                // Refreshes only when a passport exists and reports itself expired; with no token
                // nothing happens.
                if (UserToken != null && UserToken.AuthPassport != null && UserToken.AuthPassport.IsExpired)
                {
                    Logger.Info("DataCenter.CheckPassPort:start updating Passport");
                    await UpdatePassPort();
                }
            }
            finally
            {
                _passportSemaphore.Release();
            }
        }

        public async Task UpdatePassPort()
        {
            // Authenticates again with the account name and password kept in the current token's
            // info.
            var t = await AuthCenter.AuthAsync(
                new Core.Auth.V1.AuthLoginTokenV1() { Account = this.UserToken.Info.InputUserName, AccountToken = this.UserToken.Info.InputPassword });

            // The passport is replaced only when the result, its info, passport and public key are
            // all present and none is bad; otherwise the old passport stays and the next check
            // tries again.
            if (t != null && t.Info != null && t.AuthPassport != null && t.AuthPublicKey != null &&
                !t.AuthPublicKey.IsBad && !t.Info.IsBad && !t.AuthPassport.IsBad)
            {
                this.UserToken.AuthPassport = t.AuthPassport;
                // Cached auth bytes are cleared so they are rebuilt from the new passport.
                this.UserToken.ClearAuthBytes();

                Logger.Info("DataCenter.UpdatePassPort:update the passport success!");
                // The notification's task is not awaited, and nothing is sent when no ability or
                // notifier is set.
                AppAbilityControler.ApplicationAbility?.NotifyAbility?.NotifyEventTriggeredAsync(new NotifyEventArgs
                {
                    Code = NotifyEvents.PassportChanged,
                });
            }

        }

        private void CloseSessions(IEnumerable<IDataSession> sessions)
        {
            foreach (var session in sessions)
            {
                session.LogOff();
            }
        }

        public void CloseAllOnlineSession()
        {
            // The log counts V2 and V3 only, though V1 and slot sessions are closed as well.
            Logger.Info($"关闭所有的在线连接,{SessionDispatcherV2.OnlinedSessions.Count()}个V2,{SessionDispatcherV3.OnlinedSessions.Count()}个V3,");
            CloseSessions(SessionDispatcherV1.OnlinedSessions);
            CloseSessions(SessionDispatcherV2.OnlinedSessions);
            CloseSessions(SessionDispatcherV3.OnlinedSessions);

            CloseSessions(SessionDispatcherSlots.OnlinedSessions);
        }


        public async Task<LoginResult> ManuSwitchSession(string tag_string, System.Net.IPEndPoint point)
        {
            // The passport is refreshed first so the new login uses a current passport.
            await CheckPassPort();

            var session = FindSessionByTags(tag_string);

            //Trigger "Offline" for current session.
            if (session is DataSessionV2 session2)
            {
                // Raising this for a V2 session clears the cached data of that session's markets
                // through RemoveDataPool before the switch.
                this.OfflinedSession?.Invoke(session2.CurrentServerGroup.SupportedMarkets);
            }
            // Logs the session off and logs in again against the given endpoint; the flag set
            // afterwards makes the monitor raise Onlined once all sessions are back.
            var result = await session.LogoffAndLogin(point);
            IsManualDisconnectedUnProcessed = true;
            return result;
        }

        public Task StartSessionMonitor()
        {
            // The loop sends heartbeats and reconnects offline V2 and V3 sessions. StartNew with
            // an async delegate gives back a task that ends at the delegate's first await, so
            // awaiting it does not wait for the loop, which runs until the process ends. Each pass
            // that throws is logged and the loop goes straight to the next pass.
            var monitorTask = Task.Factory.StartNew(async () =>
            {
                // The first pass waits a start delay so the initial connections have time to come
                // up.
                await Task.Delay(BinaryPackClientDefines.WatchSessionDogStartWaitTime);
                while (true)
                {
                    try
                    {
                        // 心跳数据
                        HeatBeat();
                        // While paused, heartbeats still run but no reconnect is attempted.
                        if (IsStopAutoConnected)
                        {
                            await Task.Delay(ChecklongDelay);
                            continue;
                        }
                        if (IsAllSessionOnlined)
                        {
                            // Only after a manual switch is Onlined raised from the all-online
                            // branch, so repeated healthy passes do not raise it again.
                            if (IsManualDisconnectedUnProcessed)
                            {
                                //Trigger "Onlined" for checker to start again.
                                IsOnline = true;
                                Logger.Debug("Trigger Onlined Event !");
                                Onlined?.Invoke();

                                IsManualDisconnectedUnProcessed = false;
                            }

                            await Task.Delay(CheckDelay);
                            Logger.Debug($"Checker : DataCenter is OK");
                            Logger.ConnectInfoSuccess();
                            continue;
                        }



                        // An expired passport is refreshed before any reconnect, so the logins use
                        // a current one.
                        await CheckPassPort();

                        //Step 1. Standard V2 sessions reconnecting..
                        IsOnline = false;
                        // Offlined is raised only for V2 outages; V3 outages alone do not raise
                        // it.
                        if (!IsV2AllSessionOnlined)
                        {
                            Offlined?.Invoke();
                        }



                        // Snapshots taken now, so sessions going offline during the reconnect are
                        // left for the next pass.
                        var offlinedSessions = SessionDispatcherV2.OfflinedSessions.ToList();
                        var v3OfflinedSessions = SessionDispatcherV3.OfflinedSessions.ToList();

                        // LoginNextAsync starts at ToList, so the V2 and V3 reconnects run at the
                        // same time even though they are awaited one after the other.
                        var reconnectV2Tasks = offlinedSessions
                                                .Select(v2s => v2s.LoginNextAsync(UserToken))
                                                .ToList();

                        var reconnectV3Tasks = v3OfflinedSessions
                            .Select(v3s => v3s.LoginNextAsync(UserToken))
                            .ToList();

                        // Each log line starts with "--" followed by each session's tags and a
                        // semicolon, e.g. "--a;b;".
                        var v2tags = "--";
                        var v3tags = "--";

                        foreach (var session in offlinedSessions)
                        {
                            // Every offline V2 session's markets are announced, so their cached
                            // data is cleared before reconnect results arrive.
                            OfflinedSession?.Invoke(session.CurrentServerGroup.SupportedMarkets);
                            v2tags += $"{session.TagString};";
                        }

                        foreach (var session in v3OfflinedSessions)
                        {
                            v3tags += $"{session.TagString};";
                        }

                        Logger.ConnectInfo($"v2重连个数={offlinedSessions.Count()}个||v2tags={v2tags}", v2tags, "v2重连个数");
                        Logger.ConnectInfo($"v3重连个数={v3OfflinedSessions.Count()}个||v3tags={v3tags}", v3tags, "v3重连个数");

                        var t1 = Task.WhenAll(reconnectV2Tasks.ToList());
                        await t1;

                        // Onlined is raised only when this pass had offline V2 sessions and all V2
                        // sessions are now online.
                        if (IsV2AllSessionOnlined && offlinedSessions.Count > 0)
                        {
                            IsOnline = true;

                            Onlined?.Invoke();
                        }

                        //Step 2. V3 sessions reconnecting..
                        var t22 = Task.WhenAll(reconnectV3Tasks.ToList());
                        await t22;

                        // Any successful V3 login raises OnlinedV3 once; when no V3 session was
                        // offline the list is empty and nothing is raised.
                        var isv3logsuccess = t22.Result.Any(r => r.IsSuccess == true);
                        if (isv3logsuccess == true)
                            OnlinedV3?.Invoke();

                        await Task.Delay(CheckDelay);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error($"StartSessionMonitor Error! Type:{ex.GetType()}  Message: {ex.Message} StackTrace:{ex.StackTrace}");
                    }

                }

            }, TaskCreationOptions.LongRunning);
            MonitorTask = monitorTask;
            // Starts the slot loop alongside and stores it in NewMonitorTask.
            NewMonitorTask = StartSessionSlotsMonitor();
            return monitorTask;
        }

        public Task StartSessionSlotsMonitor()
        {
            // The slot loop reconnects offline slot sessions only: no heartbeats, no passport
            // check and no online or offline events.
            return NewMonitorTask = Task.Factory.StartNew(async () =>
            {
                await Task.Delay(BinaryPackClientDefines.WatchSessionDogStartWaitTime);
                while (true)
                {
                    try
                    {
                        if (IsStopAutoConnected)
                        {
                            await Task.Delay(ChecklongDelay);
                            continue;
                        }

                        if (!SessionDispatcherSlots.OfflinedSessions.Any())
                        {
                            await Task.Delay(CheckDelay);
                            Logger.ConnectInfoSuccess();
                            continue;
                        }

                        // The property is read again here, so the set reconnected may differ from
                        // the one just checked.
                        var offlinedSessions = SessionDispatcherSlots.OfflinedSessions;
                        if (offlinedSessions.Any())
                        {
                            Logger.Info("StartSessionSlotsMonitor reconnect");
                            var reconnectedTasks = offlinedSessions
                                .Select(v4 => v4.LoginNextAsync(UserToken))
                                .ToList();

                            if (reconnectedTasks.Any())
                            {
                                Logger.ConnectInfo($"v4重连个数={reconnectedTasks.Count()}", "V4", "v4重连个数");
                            }

                            // All slot reconnects run at the same time and the pass waits for all
                            // of them.
                            await Task.WhenAll(reconnectedTasks.ToList());
                        }

                        await Task.Delay(CheckDelay);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error($"StartSessionMonitor Error! Type:{ex.GetType()}  Message: {ex.Message} StackTrace:{ex.StackTrace}");
                    }

                }

            }, TaskCreationOptions.LongRunning);
        }

        private void HeatBeat()
        {
            var new_time = DateTime.Now;
            // Runs at most once per 30 seconds: with the last round at 10:00:00, a call at
            // 10:00:20 returns and one at 10:00:31 sends.
            if (HeatBeatTime.AddSeconds(HeatBeatTimeLimitSeconds) > new_time)
            {
                return;
            }

            // Only online V3 sessions receive heartbeats.
            foreach (var session in SessionDispatcherV3?.OnlinedSessions)
            {
                try
                {
                    session.HeatBeat();
                }
                catch (Exception ex)
                {
                    // A failing session is logged and the others still get their heartbeat.
                    Logger.Error($"HeatBeat Error! Type:{ex.GetType()} Tag:{session.TagString} Ip:{session.ConnectedEndPoint?.Address}; Port:{session.ConnectedEndPoint?.Port} Message: {ex.Message}");
                }
            }

            // The time is updated after the round even if some sessions failed.
            HeatBeatTime = new_time;
        }


        void SubscribOfflinedSession()
        {
            // RemoveDataPool runs on every OfflinedSession raise, from the monitor and from
            // ManuSwitchSession.
            this.OfflinedSession += RemoveDataPool;
        }

        public void RemoveDataPool(List<Market> markets)
        {
            try
            {
                foreach (var market in markets)
                {
                    var marketText = market.ToString();
                    // Only market texts of exactly four characters are used, and their two middle
                    // characters are passed on, e.g. "ABCD" gives "BC"; other lengths are skipped.
                    if (marketText.Length == 4)
                    {
                        DataPool.MarketChanged(marketText.Substring(1, 2));
                        Logger.Debug("断线重连清空缓存成功：" + marketText);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error stops the loop; markets after the failing one are not cleared.
                Logger.Error("断线重连清空缓存异常：" + ex.Message);
            }

        }


        /// <summary>
        /// 合并行情连接组
        /// </summary>
        public void MergeSlotsDataSessionGroups(List<DataServerGroup> groups)
        {
            // Replaces the slot groups wholesale, then installs the personalize pre-operation if
            // any group carries that tag.
            SessionDispatcherSlots.DataServerGroups = groups;
            if (groups.Any(da => da.ServiceTags.Contains(ProtocolV4TagsDefines.Personalize)))
            {
                (SessionDispatcherSlots.SessionService as GmsSessionOperation).PreOperations[ProtocolV4TagsDefines.Personalize] = new PrePersionalize();
            }
        }

        public async Task StartSlotsSessionAsync(IAuthToken userToken)
        {
            // The shared pause flag stops both monitor loops from reconnecting while the slot
            // sessions are closed and restarted; finally clears it even when the restart throws.
            IsStopAutoConnected = true;
            try
            {
                // Online slot sessions are logged off first, so the restart begins from a clean
                // state.
                CloseSessions(SessionDispatcherSlots.OnlinedSessions);
                await SessionDispatcherSlots.TryStartAllSessionsAsync(userToken);
                // A slot monitor is started only if none exists yet.
                if (NewMonitorTask == null)
                {
                    NewMonitorTask = StartSessionSlotsMonitor();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("StartSlotsSessionAsync:" + ex.Message + " " + ex.StackTrace);
            }
            finally
            {
                IsStopAutoConnected = false;
            }
        }



        public void EnableC8(string userid, long ping, string maj, string version)
        {
            // Stores the user id, system text, version and ping that every later packet carries.
            is_enable_c8 = true;
            UserId = userid;
            major = maj;
            softwareversion = version;
            ping_time = ping;

        }

        public void SetPingTime(long ping)
        {
            // Later records take this ping value, cut to 16 bits.
            ping_time = ping;
        }

        /// <summary>
        /// Turns a V2 response into a timing record when C8 is enabled and the request has an "id"
        /// parameter. The delay is receive time minus after-send time. Responses faster than 15 ms
        /// are dropped, as are ones whose funcid is present and is neither "12" nor "18"; a missing
        /// funcid passes. E.g. 40 ms with funcid "12" is kept, 40 ms with "20" is dropped.
        /// </summary>
        public void AddToC8(string request_string, DataResponseV2 response)
        {
            if (!is_enable_c8)
            {
                return;
            }

            var req = response.Request;
            if (req == null || req.Parameters == null || !req.Parameters.ContainsKey("id"))
            {
                return;
            }

            TimeSpan dur = response.ReceiveTime - req.Status.AfterSendDateTime;
            // Later cast to UInt16, which keeps only the low 16 bits: 70000 ms is stored as 4464.
            UInt64 total_t = (UInt64)dur.TotalMilliseconds;

            string fid;
            if (dur.TotalMilliseconds < 15 || (req.Parameters.TryGetValue("funcid", out fid) && (fid != "12" && fid != "18")))
            {
                return;
            }

            // A non-numeric id throws here, out to the caller of RequestDataV2Async.
            UInt16 nid = Convert.ToUInt16(req.Parameters["id"]);
            // The record time is the V2 server time as a Unix timestamp, or local time when no V2
            // session can give one.
            long time = WeldalioHelper.DateTimeToUnixTimeStamp(DataCenter.Current.ServerTimeV2);
            int data_length = response.Size;
            // For compressed responses with decompressed bytes, the length used is the
            // decompressed one.
            if (response.IsCompress && response.DecompressedBytes != null)
            {
                data_length = response.DecompressedBytes.Length;
            }
            UInt32 dwServerDelay = 0;


            try
            {
                // Requests with id 223 or 224 produce no record.
                if (nid == 223 || nid == 224)
                {
                    return;
                }

                // The server delay is read only from HxFile responses that carry it in their extra
                // fields; otherwise it stays 0, and read errors are ignored.
                if (response.IsHxFile)
                {
                    if (response.GetExtraDic() != null)
                    {
                        var extraD = response.GetExtraDic();
                        if (extraD.ContainsKey(QuoteFields.ServerDelay))
                        {
                            dwServerDelay = (uint)extraD[QuoteFields.ServerDelay].ValueAsInt32();
                        }
                    }
                }
            }
            catch
            {

            }

            // response.Size goes in ReplyLength and data_length in ZipReplyLength.
            AddC8ReplyContextAsync(nid, (UInt32)req.InstanceID, (UInt32)response.Size,
                (UInt32)data_length, (UInt16)total_t, (UInt32)time, dwServerDelay);
        }


        /// <summary>
        /// Builds one record and adds it under the lock; when the list passes 150 records it is
        /// packed and cleared. The method finishes synchronously and always returns a completed
        /// task.
        /// </summary>
        public Task AddC8ReplyContextAsync(UInt16 nId, UInt32 InstanceID, UInt32 ReplyLength, UInt32 ZipReplyLength, UInt16 TotalDelay, UInt32 RequestTime, UInt32 serverDelay)
        {
            if (is_updating)
            {
                return Task.CompletedTask;
            }
            is_updating = true;

            REPLY_CONTEXT a = new REPLY_CONTEXT()
            {
                m_nID = nId,
                m_uInstanceID = InstanceID,
                m_dwReplyLength = ReplyLength,
                m_dwZipReplyLength = ZipReplyLength,
                m_nTotalDelay = TotalDelay,
                m_wServerDelay = serverDelay,

                m_lRequestTime = RequestTime,

                m_wPingServerDelay = (UInt16)ping_time,
                m_wClientSendDelay = 0,
                m_wNewTotalDely = 0,
                m_wPacketSerialNo = 0
            };

            lock (lock_obj)
            {
                list_reply_conetxt.Add(a);
                if (list_reply_conetxt.Count > max_reply_context_count)
                {
                    // MakePackAndSend builds its whole buffer before its first await, so the
                    // records are already copied when Clear runs.
                    MakePackAndSend();
                    list_reply_conetxt.Clear();
                }

            }

            is_updating = false;
            return Task.CompletedTask;
        }

        private async void MakePackAndSend()
        {
            // The packet is the header, a 4-byte length of the extra text, the text, then one
            // fixed-size block per record.
            FEEDBACK_DELAY_DATA_HEAD head = new
                    FEEDBACK_DELAY_DATA_HEAD();
            head.m_uPackageTime = (UInt32)WeldalioHelper.DateTimeToUnixTimeStamp(DataCenter.Current.ServerTimeV2);

            int client_ip = -1;
            try
            {
                // The first IPv4 address of the host is used; with none, client_ip stays -1 and
                // becomes 0.
                var hostname = Dns.GetHostName();
                var addresses = Dns.GetHostAddresses(hostname);
                foreach (var ip in addresses)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        var ip_bytes = ip.GetAddressBytes();
                        // Reversing then reading as Int32 on a little-endian machine gives
                        // a*2^24+b*2^16+c*2^8+d for address a.b.c.d; addresses whose first octet
                        // is 128 or more read as negative and are sent as 0.
                        Array.Reverse(ip_bytes);

                        client_ip = BitConverter.ToInt32(ip_bytes, 0);
                        break;
                    }
                }

                if (client_ip < 0)
                {
                    client_ip = 0;
                }
            }
            catch (Exception e)
            {
                client_ip = 0;
            }

            head.m_ulClientIP = (UInt32)client_ip;
            // UserId must be a decimal string that fits in UInt64, which is set by EnableC8.
            // Otherwise the error is logged and no packet is sent.
            try
            {
                head.m_uUserID = Convert.ToUInt64(UserId);
            }
            catch (Exception e)
            {
                Logger.Error("MakePackAndSend:" + e.Message);
                return;
            }

            String extra = String.Empty;
            // The extra text has the form "OS=<major>&CS=<version>", encoded as UTF-8.
            extra += "OS=" + major + "&";
            extra += "CS=" + softwareversion;
            byte[] extra_info = Encoding.UTF8.GetBytes(extra);
            // With one-byte packing the header is 28 bytes (2+4+4+2+4+4+8).
            head.m_uHeaderLength = (UInt16)(Marshal.SizeOf(typeof(FEEDBACK_DELAY_DATA_HEAD)));
            head.m_nRecordeCount = (UInt16)list_reply_conetxt.Count;
            int size_per_block = Marshal.SizeOf(typeof(REPLY_CONTEXT));
            UInt32 nSizePerBlock = (UInt32)size_per_block;
            // Holds the size of one record, 32 bytes, not the total size of all records.
            head.m_uRecordesLength = (UInt32)size_per_block;

            int recordLength = (int)nSizePerBlock;
            int nHeadSize = Marshal.SizeOf(typeof(FEEDBACK_DELAY_DATA_HEAD));

            // Records start after the header, the 4-byte length and the text: with 20 bytes of
            // text, mMsgXPos is 28+4+20 = 52, and 151 records make the total 151*32+52 = 4884
            // bytes.
            int mMsgXPos = Marshal.SizeOf(typeof(FEEDBACK_DELAY_DATA_HEAD)) + 4 + extra_info.Length;
            UInt32 nParamLength = (UInt32)(Marshal.SizeOf(typeof(REPLY_CONTEXT)) * list_reply_conetxt.Count + mMsgXPos);
            head.m_nSize = (UInt32)nParamLength;

            Byte[] bytBuffer = new Byte[nParamLength];

            //struct copy
            IntPtr intHeadBuffer = Marshal.AllocHGlobal(nHeadSize);
            // The header is marshalled through unmanaged memory to get its packed bytes, then
            // freed at once.
            Marshal.StructureToPtr(head, intHeadBuffer, false);
            Marshal.Copy(intHeadBuffer, bytBuffer, 0, nHeadSize);
            Marshal.FreeHGlobal(intHeadBuffer);
            // The text length is written in the machine's byte order right after the header.
            BitConverter.GetBytes((UInt32)extra_info.Length)
                .CopyTo(bytBuffer, nHeadSize);
            extra_info.CopyTo(bytBuffer, nHeadSize + 4);

            int xPosition = 0;
            foreach (var dugc in list_reply_conetxt)
            {
                IntPtr intBuffer = Marshal.AllocHGlobal(recordLength);
                Marshal.StructureToPtr(dugc, intBuffer, false);
                // Record n goes at mMsgXPos + n*32.
                Marshal.Copy(intBuffer, bytBuffer, mMsgXPos + (xPosition * recordLength), recordLength);
                Marshal.FreeHGlobal(intBuffer);

                xPosition++;
            }

            try
            {
                // Send errors are logged; the records are already cleared either way.
                await Current.PushC8Bratenor(bytBuffer);
            }
            catch (Exception e)
            {
                Logger.Error("MakePackAndSend:" + e.Message + " " + e.StackTrace);
            }
        }

        #region ELK

        /// <summary>
        /// 提供给插件使用的在ELk日志中添加微盘traceId日志方法
        /// </summary>
        public void AddTraceId(string strModuleName, int strServiceCode, string subname, string errorCode, string stringOut)
        {
            // Does nothing when no one is subscribed to ElkAddLog.
            this.ElkAddLog?.Invoke(strModuleName, strServiceCode, subname, errorCode, stringOut);
        }

        #endregion

        // one byte alignment
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct FEEDBACK_DELAY_DATA_HEAD
        {
            /// <summary>
            /// One-byte packing leaves no padding, so field order and sizes here are exactly the
            /// bytes sent; changing a field changes the packet layout.
            /// </summary>
            public UInt16 m_uHeaderLength;
            public UInt32 m_nSize;
            public UInt32 m_uRecordesLength;
            public UInt16 m_nRecordeCount;
            public UInt32 m_uPackageTime;
            public UInt32 m_ulClientIP;
            public UInt64 m_uUserID;
        }

        /// <summary>
        /// Each record is 32 packed bytes in field order; the last three UInt16 fields are always
        /// written as 0 by AddC8ReplyContextAsync.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct REPLY_CONTEXT
        {
            public UInt16 m_nID;
            public UInt32 m_uInstanceID;
            public UInt32 m_dwReplyLength;
            public UInt32 m_dwZipReplyLength;

            public UInt16 m_nTotalDelay;
            public UInt32 m_wServerDelay;
            public UInt32 m_lRequestTime;
            public UInt16 m_wPingServerDelay;
            public UInt16 m_wClientSendDelay;
            public UInt16 m_wNewTotalDely;
            public UInt16 m_wPacketSerialNo;
        }
    }
}
