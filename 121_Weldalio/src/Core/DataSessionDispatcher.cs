/*
 * Abstract dispatcher that turns the configured server groups into one session per distinct
 * service-tag set, logs them all in concurrently, and re-raises each session's events as its own.
 * Requests and subscriptions go through the subclass's PickSession, so TryStartAllSessionsAsync
 * must run first to fill SessionDictionary. DataServerGroups is set from outside, and V2DnsResolve
 * fills in its AddressList entries before any login starts.
 */
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.V3;
using Weldalio.Gms.Protocolton.Channel;
using DNSResolve;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using static Weldalio.Api.Quotes.Protocols.Base.BusinessDefine;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces.ELK;

namespace Weldalio.Core
{
    internal abstract class DataSessionDispatcher<DataRequestT, DataResponseT, DataSubscriptionT, DataPushJobT, DataSessionT>
where DataRequestT : DataRequest, new()
where DataResponseT : DataResponse, new()
where DataSubscriptionT : DataSubscription, new()
where DataPushJobT : DataPushJob, new()
    where DataSessionT : DataSession<DataRequestT, DataResponseT, DataSubscriptionT, DataPushJobT>, new()
    {



        public ISessionOperation SessionService { get; set; }
        /// <summary>
        /// ToList takes a snapshot at the moment of the call, so later changes to the dictionary do
        /// not alter a list already returned.
        /// </summary>
        internal IEnumerable<DataSessionT> OfflinedSessions
        {
            get
            {
                return SessionDictionary.Where(kv => !kv.Value.IsOnline).Select(kv => kv.Value).ToList();
            }
        }

        internal IEnumerable<DataSessionT> OnlinedSessions
        {
            get
            {
                return SessionDictionary.Where(kv => kv.Value.IsOnline).Select(kv => kv.Value).ToList();
            }
        }

        internal IEnumerable<DataSessionT> Sessions
        {
            get
            {
                // Not materialised: it enumerates the live dictionary, so changing
                // SessionDictionary (for example Clear on a new start) while a caller iterates
                // throws InvalidOperationException.
                return SessionDictionary.Select(kv => kv.Value);
            }
        }

        public List<DataServerGroup> DataServerGroups { get; set; } = new List<DataServerGroup>();
        /// <summary>
        /// Keyed by the group's ServiceTags joined with commas, e.g. tags ["a","b"] give "a,b"; a
        /// later group with the same tags in the same order gets no session of its own.
        /// </summary>
        internal Dictionary<string, DataSessionT> SessionDictionary { get; } = new Dictionary<string, DataSessionT>();

        internal event RequestingEventHandler Requesting;
        internal event RequestedEventHandler Requested;
        internal event ResponsedEventHandler Responsed;
        internal event ResponsedEventHandler Pushed;
        internal event ResponsedEventHandler MarketInitialed;
        internal event ResponsedWithSessionEventHandler KickUsers;
        internal event LoginSuccessResult LoginSuccessed;
        internal event ConnectFailedResult ConnectFailed;
        internal event ResponsedEventHandler PersonalizedMessaged;

        /// <summary>
        /// Stamps trace timing, then forwards to the session chosen by PickSession; with no session
        /// it returns a new empty response that carries only the trace info instead of throwing.
        /// </summary>
        internal async Task<DataResponseT> DispatchRequestAsync(RequestInfo info)
        {
            if (info.TraceInfo != null)
            {
                // TraceTime is created on demand so PickSessionStartTime always has somewhere to
                // be stored.
                if (info.TraceInfo.TraceTime == null)
                {
                    info.TraceInfo.TraceTime = new ElkTraceTime();
                }

                info.TraceInfo.TraceTime.PickSessionStartTime = DateTime.Now;
                info.TraceInfo.Protocoltype = info.RequestType;
            }

            DataSessionT session = PickSession(info);
            if (session == null)
            {
                DataResponseT response = new DataResponseT();
                response.TraceTimeInfo = info.TraceInfo;
                return response;
            }
            DataResponseT task_team_id = await session.RequestDataAsync(info);
            return task_team_id;
        }

        /// <summary>
        /// Runs synchronously despite its name; with no session the caller gets a push job marked
        /// IsBad. A non-empty RequestString takes precedence over the Subscribe object.
        /// </summary>
        internal DataPushJobT DispatchSubscriptionAsync(RequestInfo info)
        {
            DataSessionT session = PickSession(info);
            if (session == null)
            {
                DataPushJobT badPushJob = new DataPushJobT { IsBad = true };
                return badPushJob;
            }
            if (!string.IsNullOrEmpty(info.RequestString))
            {
                return session.SubscribeDataAsync(info.RequestString, info.ExtraParams);
            }
            return session.SubscribeDataAsync(info.Subscribe, info.ExtraParams);
        }
        /// <summary>
        /// Concatenates each session's snapshot in dictionary order with no separator; empty string
        /// when there are no sessions.
        /// </summary>
        public string GetSubscriptionStatus()
        {
            var sb = new System.Text.StringBuilder();
            foreach (var kvp in SessionDictionary)
            {
                sb.Append(kvp.Value.GetSubscriptionStatusSnapshot());
            }

            return sb.ToString();
        }

        /// <summary>
        /// A null return is the "no session" signal that both dispatch methods turn into an empty
        /// or bad result.
        /// </summary>
        public abstract DataSessionT PickSession(RequestInfo info);

        /// <summary>
        /// Acts only when the passport is an AuthPassportV1 whose ServerGroupsV2 is the very same
        /// list instance as DataServerGroups, since != on lists compares references.
        /// </summary>
        internal async Task V2DnsResolve(IAuthPassport passport)
        {
            var authP = passport as AuthPassportV1;
            if (authP == null || authP.ServerGroupsV2 != DataServerGroups)
            {
                return;
            }

            var names = DataServerGroups.Select(item => DataServerGroup.DNSResolver(item.HostOrIp)).ToList();
            var dic = await WeldalioDnsParseProvider.Instance.ResolveDomain(names);
            foreach (var server in DataServerGroups)
            {
                // Groups with no entry or an empty address list keep the AddressList they already
                // had.
                if (dic.TryGetValue(server.HostOrIp, out var ipls) && ipls.Count > 0)
                {
                    server.AddressList = ipls;
                }
            }
        }

        /// <summary>
        /// Try Login All DataSession with user_token
        /// </summary>
        /// <param name="user_token"></param>
        /// <returns>True if all logins succeed, otherwise false</returns>
        internal async Task<bool> TryStartAllSessionsAsync(IAuthToken user_token)
        {
            // Sessions from any earlier start are dropped, so each call rebuilds the set from
            // DataServerGroups.
            SessionDictionary.Clear();

            // Awaited first because each session holds the group object itself and should see the
            // resolved addresses before logging in.
            await V2DnsResolve(user_token.AuthPassport);

            List<Task<LoginResult>> login_tasks = new List<Task<LoginResult>>();
            foreach (DataServerGroup dsg in DataServerGroups)
            {
                string tag_action = string.Join(",", dsg.ServiceTags);
                if (!SessionDictionary.ContainsKey(tag_action))
                {
                    DataSessionT dataSession = new DataSessionT();
                    dataSession.SessionService = SessionService;
                    dataSession.TagString = tag_action;
                    dataSession.CurrentServerGroup = dsg;
                    // Each lambda reads the dispatcher's event when it fires, so handlers added to
                    // the dispatcher after this point still receive session events.
                    dataSession.Requested += (DataRequest request) => { Requested?.Invoke(request); };
                    dataSession.Requesting += (DataRequest request) => { Requesting?.Invoke(request); };
                    dataSession.Responsed += (DataResponse response) => { Responsed?.Invoke(response); };
                    dataSession.Pushed += (DataResponse response) => { Pushed?.Invoke(response); };
                    dataSession.MarketInitialed += (DataResponse response) => { MarketInitialed?.Invoke(response); };
                    // Unlike the others, KickUsers also passes the session that raised it.
                    dataSession.KickUsers += (DataResponse response) => { KickUsers?.Invoke(dataSession, response); };
                    dataSession.LoginSuccessed += (string[] serverTags) => { LoginSuccessed?.Invoke(serverTags); };
                    dataSession.ConnectFailed += (string[] serverTags) => { ConnectFailed?.Invoke(serverTags); };

                    AddCustomHandler(dataSession);

                    SessionDictionary.Add(tag_action, dataSession);
                    // Login starts immediately and is not awaited here, so all sessions log in
                    // concurrently.
                    login_tasks.Add(dataSession.LoginNextAsync(user_token, true));
                }
            }

            // WhenAll rethrows if any login throws. A null result counts as failure: three groups
            // with results [ok, ok, null] give false. With no server groups, All over an empty
            // array gives true.
            LoginResult[] login_results = await Task.WhenAll(login_tasks);
            if (login_results.All(result => result?.IsSuccess == true))
            {
                return true;
            }

            return false;
        }

        private void AddCustomHandler(DataSessionT dataSession)
        {
            // && binds tighter than ||, so this is two separate tests: a DataSessionV3 whose group
            // has the UDNS tag, or a DataSessionSlot whose group has the Personalize tag.
            if (dataSession is DataSessionV3
                && dataSession.CurrentServerGroup != null
                && dataSession.CurrentServerGroup.ServiceTags.Contains(UDNS)
                || dataSession is DataSessionSlot
                && dataSession.CurrentServerGroup != null
                && dataSession.CurrentServerGroup.ServiceTags.Contains(ProtocolV4TagsDefines.Personalize))
            {
                dataSession.PersonalizedMessaged += (DataResponse response) => PersonalizedMessaged?.Invoke(response);
            }
        }
    }
}
