/*
 * Sends each request or subscription to a session in a shared string-keyed map, and leaves the
 * choice of session to the subclass's FindSession. RequestDataAsync stamps trace timing before the
 * lookup. When no session is found, it returns an empty response that carries the trace.
 * SubscribeToData returns a push job flagged bad in that case. Private handlers re-raise
 * session-level notifications through this class's events. Sessions whose server group carries a
 * matching service tag get a handler that forwards delivered responses to ResponseDelivered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Api.Quotes.OrdersLevel;
using App.Text;
using Weldalio.Core;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.V3;

namespace App.Parsing
{
    /// <summary>
    /// The new() constraints let this base class build empty responses and push jobs itself when no
    /// session can serve a request.
    /// </summary>
    internal abstract class SessionManagerBase<TDataRequest, TDataResponse, TDataSubscription, TDataPushJob, TDataSession>
        where TDataRequest : DataRequest, new() where TDataResponse : DataResponse, new()
        where TDataSubscription : DataSubscription, new()
        where TDataPushJob : DataPushJob, new()
        where TDataSession : DataSession<TDataRequest, TDataResponse, TDataSubscription, TDataPushJob>, new()
    {
        internal event RequestingEventHandler Requesting;

        internal event RequestedEventHandler Requested;

        internal event ResponsedEventHandler ResponseReceived;

        internal event ResponsedEventHandler ResponseProcessed;

        internal event ResponsedEventHandler ResponseFailed;

        internal event ResponsedWithSessionEventHandler ResponseWithSession;

        internal event LoginSuccessResult LoginSucceeded;

        internal event ConnectFailedResult ConnectFailed;

        internal event ResponsedEventHandler ResponseDelivered;

        public ISessionOperation SessionOperation { get; set; }

        /// <summary>
        /// A null result means no matching session, and both request paths below treat that as
        /// failure.
        /// </summary>
        public abstract TDataSession FindSession(RequestInfo req);

        internal IEnumerable<TDataSession> OfflineSessions
        {
            get
            {
                // ToList takes a snapshot, so callers can iterate the result even if SessionMap
                // changes afterwards.
                return this.SessionMap.Where(p => p.Value.IsOnline == false).Select(p => p.Value).ToList();
            }
        }

        internal IEnumerable<TDataSession> OnlineSessions
        {
            get
            {
                return this.SessionMap.Where(p => p.Value.IsOnline).Select(p => p.Value).ToList();
            }
        }

        internal IEnumerable<TDataSession> AllSessions
        {
            get
            {
                // Unlike the two filtered lists, this is a lazy view over the live dictionary, so
                // adding or removing sessions while iterating it throws InvalidOperationException.
                return this.SessionMap.Select(p => p.Value);
            }
        }

        internal virtual async Task<TDataResponse> RequestDataAsync(RequestInfo req)
        {
            if (req.TraceInfo != null)
            {
                // A trace time is created only if one is absent, so any timestamps already
                // recorded on it are kept.
                req.TraceInfo.TraceTime ??= new ElkTraceTime();
                // The time is stamped before FindSession, so the trace includes the cost of
                // picking a session.
                req.TraceInfo.TraceTime.PickSessionStartTime = DateTime.Now;
                req.TraceInfo.Protocoltype = req.RequestType;
            }

            var session = FindSession(req);
            if (session is null)
            {

                // Callers receive an empty response instead of null, with only the trace info
                // filled in.
                TDataResponse ret1 = new TDataResponse();
                ret1.TraceTimeInfo = req.TraceInfo;
                return ret1;
            }
            else
            {
                TDataResponse ret = await session.RequestDataAsync(req);
                return ret;
            }

        }

        internal TDataPushJob SubscribeToData(RequestInfo req)
        {
            TDataSession session = FindSession(req);
            if (session is null)
            {
                TDataPushJob ret = new TDataPushJob();
                ret.IsBad = true;
                return ret;
            }
            else if (!string.IsNullOrEmpty(req.RequestString))
            {
                TDataPushJob ret = session.SubscribeDataAsync(req.RequestString, req.ExtraParams, req.RequestType);


                return ret;

            }
            else
            {
                TDataPushJob ret = session.CreatePushJob(req.Subscribe, req.ExtraParams);
                return ret;
            }
        }


        /// <summary>
        /// Appends each session's summary in dictionary enumeration order with no separator; an
        /// empty map yields an empty string.
        /// </summary>
        public string DescribeSessions()
        {
            System.Text.StringBuilder sessionInfoSb = new System.Text.StringBuilder();

            foreach (var kvp in this.SessionMap)
            {
                sessionInfoSb.Append(kvp.Value.BuildPushJobSummary());
            }

            return sessionInfoSb.ToString();
        }

        private void RegisterRealDataEvent(TDataSession session)
        {
            // Both branches require a non-null server group; V3 sessions are matched on one tag
            // and Slot sessions on another, and any other session type never gets the handler.
            if ((session is DataSessionV3 && session.CurrentServerGroup is not null &&
                 session.CurrentServerGroup.ServiceTags.Contains(AppConstants.ConfigValue)) ||
                (session is DataSessionSlot && session.CurrentServerGroup is not null &&
                 session.CurrentServerGroup.ServiceTags.Contains(StringTable.Text320())))
                session.AddThirdClientHandler(this.OnResponseDelivered);
        }

        public List<DataServerGroup> ServerGroups { get; set; } = new List<DataServerGroup>();

        /// <summary>
        /// This map is the single store read by the session list properties and DescribeSessions.
        /// </summary>
        internal Dictionary<string, TDataSession> SessionMap { get; } = new Dictionary<string, TDataSession>();

        /// <summary>
        /// Each forwarder uses the null-conditional invoke, so raising an event with no subscribers
        /// does nothing.
        /// </summary>
        private void OnRequested(DataRequest request)
        {
            this.Requested?.Invoke(request);
        }

        private void OnRequesting(DataRequest request)
        {
            this.Requesting?.Invoke(request);
        }

        private void OnResponseReceived(DataResponse response)
        {
            this.ResponseReceived?.Invoke(response);
        }

        private void OnResponseProcessed(DataResponse response)
        {
            this.ResponseProcessed?.Invoke(response);
        }

        private void OnResponseFailed(DataResponse response)
        {
            this.ResponseFailed?.Invoke(response);
        }

        private void LoginSuccessEventHandler(string[] serviceTags)
        {
            this.LoginSucceeded?.Invoke(serviceTags);
        }

        private void ConnectFailedEventHandler(string[] serviceTags)
        {
            this.ConnectFailed?.Invoke(serviceTags);
        }

        private void OnResponseDelivered(DataResponse response)
        {
            this.ResponseDelivered?.Invoke(response);
        }
    }
}
