/*
 * Routes V2 and V3 data requests and subscriptions to one of several logged-in sessions, one
 * session for each distinct set of service tags. TryStartAllSessionsAsync must run first: it
 * rebuilds SessionDictionary from DataServerGroups, wires every session's events through to the
 * dispatcher, and logs all sessions in at the same time. After that, each DispatchRequestAsync or
 * DispatchSubscriptionAsync call parses the request string in PickSession and hands the request to
 * the chosen session. When no session is picked, the caller gets an empty response or a job marked
 * bad instead of an exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    internal class DataSessionDispatcherV2 : DataSessionDispatcher<DataRequestV2, DataResponseV2, DataSubscriptionV2, DataPushJob, DataSessionV2>
    {
        public override string GetSessionState()
        {
            // Each session reports its own state, and the states are joined one per line with
            // CRLF.
            return string.Join("\r\n", SessionDictionary.Select((session) => session.Value.GetSessionState()).ToList());
        }

		public override DataSessionV2 PickSession(string request_string)
        {
            DataSessionV2 s;
            // The session stored under the empty key is the fallback. It belongs to a server group
            // with no service tags, because string.Join of no tags gives "". If there is no such
            // group, s stays null.
            SessionDictionary.TryGetValue(string.Empty, out s);

            // V2 requests are '&'-separated key=value pairs, and the numeric "id" value selects
            // the request type.
            var d = WeldalioHelper.ParseKeyValueString(request_string, true, '&');
            string markets;
            if (d.TryGetValue("id", out markets))
            {
                RequestTypeV2Info request_info;
                // Convert.ToUInt32 throws on a non-numeric id, and that exception reaches the
                // caller instead of falling back to s.
                var request_type = new RequestTypeV2(Convert.ToUInt32(markets));
                if (Constants.RequestTypeV2Dictionary.TryGetValue(request_type, out request_info))
                {
                    IEnumerable<DataSessionV2> selected_wut = null;

                    if (request_info.ServerTag == "market_ids")
                    {
                        string market_string;
                        d.TryGetValue("market", out market_string);
                        var market = Market.Parse(market_string);
                        var parent_market = market.ParentMarket;
                        // Market-bound requests go to the first session whose server group lists
                        // the parent of the requested market. For example, a market whose parent
                        // is P matches any group with P in SupportedMarkets.
                        selected_wut = SessionDictionary.Where((kv) => kv.Value.CurrentServerGroup.SupportedMarkets.Contains(parent_market)).Select(kv => kv.Value);
                    }
                    else
                    {
                        // Session keys are comma-joined tag lists, so a session keyed "a,b" serves
                        // requests tagged either "a" or "b".
                        selected_wut = SessionDictionary.Where((kv) => kv.Key.Split(new char[] { ',' }).Contains(request_info.ServerTag)).Select(kv => kv.Value);
                    }

                    if (selected_wut.Any())
                    {                      
                        // When several sessions match, the first one in dictionary enumeration
                        // order wins.
                        return selected_wut.First();
                    }
                    else
                    {
                        return s;
                    }
                }
            }
            return s;
        }
    }

    internal class DataSessionDispatcherV3 : DataSessionDispatcher<DataRequestV3, DataResponseV3, DataSubscriptionV3, DataPushJob, DataSessionV3>
    {
        public override string GetSessionState()
        {
            return string.Empty;
        }

        public override DataSessionV3 PickSession(string request_string)
        {            
            // V3 requests are newline-separated key=value lines, and the "method" value selects
            // the request type.
            var d = WeldalioHelper.ParseKeyValueString(request_string, true, '\n');
            string method;

            if(d.TryGetValue("method",out method))
            {
                RequestTypeV3Info request_info;
                var request_type = new RequestTypeV3(method);
                if(Constants.RequestTypeV3Dictionary.TryGetValue(request_type, out request_info))
                {
                    DataSessionV3 session;
                    // Unlike V2, the tag must equal a whole key, so a session keyed "a,b" is not
                    // found for tag "a".
                    if(SessionDictionary.TryGetValue(request_info.ServerTag, out session))
                    {
                        return session;
                    }
                    else
                    {
                        DataSessionV3 other_session;
                        if (SessionDictionary.TryGetValue(string.Empty, out other_session))
                        {
                            return other_session;
                        }
                    }
                }
            }
            // Reached when "method" is missing, the method is unknown, or neither a tag session
            // nor an empty-key session exists. The Dispatch methods treat this null as "no
            // session".
            return null;
        }
    }

    internal abstract class DataSessionDispatcher<DataRequestT, DataResponseT, DataSubscriptionT, DataPushJobT, DataSessionT> where DataRequestT : class, IDataRequest, new()
        where DataResponseT : class, IDataResponse, new()
        where DataSubscriptionT : class, IDataSubscription, new()
        where DataPushJobT : class, IDataPushJob, new()
        where DataSessionT : DataSession<DataRequestT, DataResponseT, DataSubscriptionT, DataPushJobT>, new()
    {

        /// <summary>
        /// Lazy view: it reads SessionDictionary each time it is enumerated, so it reflects later
        /// restarts. Changing the dictionary while enumerating throws InvalidOperationException.
        /// </summary>
        internal IEnumerable<DataSessionT> Sessions
        {
            get
            {
                return SessionDictionary.Select(kv => kv.Value);
            }
        }
        
        public List<DataServerGroup> DataServerGroups { get; set; } = new List<DataServerGroup>();

        /// <summary>
        /// Keyed by the comma-joined ServiceTags of each server group. The empty key marks the
        /// fallback session.
        /// </summary>
        internal Dictionary<string, DataSessionT> SessionDictionary { get; } = new Dictionary<string, DataSessionT>();

        internal IEnumerable<DataSessionT> OfflinedSessions
        {
            get
            {
                // ToList takes a snapshot, so the caller can keep it while sessions are rebuilt.
                return SessionDictionary.Where(kv => kv.Value.IsOnline == false).Select(kv => kv.Value).ToList();
            }
        }

        public abstract string GetSessionState();

        public abstract DataSessionT PickSession(string request_string);

        internal async Task<DataResponseT> DispatchRequestAsync(string request_string)
        {
            var session = PickSession(request_string);
            // With no session, an empty response is returned instead of an exception.
            if (session == null)
            {
                return new DataResponseT();
            }
            return await session.RequestDataAsync(request_string);
        }

        internal async Task<DataResponseT> DispatchRequestAsync(string request_string, string JsonString)
        {
            var session = PickSession(request_string);
            if (session == null)
            {
                return new DataResponseT();
            }
            return await session.RequestDataAsync(request_string, JsonString);
        }

        internal DataPushJobT DispatchSubscriptionAsync(string request_string)
        {
            var session = PickSession(request_string);
            if (session == null)
            {
                // With no session, the caller gets a new job flagged IsBad instead of null.
                var job = new DataPushJobT();
                job.IsBad = true;
                return job;
            }
            return session.SubscribeDataAsync(request_string);
        }

        public string GetSubscriptionStatus()
        {
            var result = string.Empty;
            foreach (var kv in SessionDictionary)
            {
                var s = kv.Value.GetSubscriptionStatusSnapshot();
                // The snapshots are appended with no separator, so each session's text must carry
                // its own line breaks.
                result += s;
            }
            return result;
        }

        internal async Task<bool> TryStartAllSessionsAsync(UserToken user_token)
        {
            // Sessions from an earlier start are dropped before the dictionary is rebuilt, so a
            // restart never mixes old and new sessions.
            SessionDictionary.Clear();

            var login_tasks = new List<Task<LoginResult>>();

            foreach (var groups in DataServerGroups)
            {
                var key = string.Join(",", groups.ServiceTags);
                // Groups whose tags join to the same key share the session made for the first such
                // group, and later duplicates are skipped.
                if (SessionDictionary.ContainsKey(key) == false)
                {
                    var session = new DataSessionT();
                    session.TagString = groups.TagString;
                    session.CurrentServerGroup = groups;
                    // These lambdas read the dispatcher's event fields when they fire, not when
                    // they are attached. Handlers added to the dispatcher after startup therefore
                    // still receive every session's events.
                    session.Requested += (IDataRequest request) => { Requested?.Invoke(request); };
                    session.Requesting += (IDataRequest request) => { Requesting?.Invoke(request); };
                    session.Responsed += (IDataResponse response) => { Responsed?.Invoke(response); };
                    session.Pushed += (IDataResponse response) => { Pushed?.Invoke(response); };
                    session.MarketInitialed += (IDataResponse response) => { MarketInitialed?.Invoke(response); };
                    // The session is stored before its login finishes, so PickSession can return
                    // it while it is still logging in.
                    SessionDictionary.Add(key, session);
                    login_tasks.Add(session.LoginNextAsync(user_token, true));

                }
            }

            // All logins run at the same time. If any login task throws, WhenAll rethrows and this
            // method does not return false.
            var results = await Task.WhenAll(login_tasks);

            // True only if every login returned a non-null, successful result. With no server
            // groups the list is empty and All gives true.
            if (results.All((result) => (result != null) && result.IsSuccess))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Re-raised from every session, so subscribers attach here once instead of to each
        /// session.
        /// </summary>
        internal event RequestingEventHandler Requesting;
        internal event RequestedEventHandler Requested;
        internal event ResponsedEventHandler Responsed;
        internal event ResponsedEventHandler Pushed;
        internal event MarketInitialEventHandler MarketInitialed;
    }
}
