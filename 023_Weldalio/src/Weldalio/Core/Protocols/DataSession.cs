/*
 * Tracks one connection's outstanding requests and its push subscriptions, and dispatches pushed
 * data to the matching subscribers. SubscribeDataAsync and CreatePushJob link a new subscription
 * to a new push job, register the job under its shared key while holding the write side of
 * ActivePushJobLock, and queue the subscription, skipping it if one with the same shared key is
 * already waiting. NotifyPush queues each pushed response and signals a long-running loop started
 * in the constructor, which hands responses one at a time to ProcessPushAsync. ProcessPushAsync
 * collects the matching jobs under the read lock and raises their events after releasing it.
 * NotifyResponse pairs a synchronous reply with its waiting request by InstanceID and wakes the
 * waiter. The class also keeps the 50 most recent timeouts and the 50 most recent bad responses,
 * with running counts, for the state reports.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Api.Quotes.OrdersLevel;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Trace;
using Weldalio.Core;
using Weldalio.Core.DataModel.Enum;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Model;
using Weldalio.Core.Protocols.V3;
using Snapshots;

namespace Weldalio.Core.Protocols;

public partial class DataSession<DataRequestT, DataResponseT, DataSubscriptionT, DataPushJobT> : IDataSession
    where DataRequestT : DataRequest, new()
    where DataResponseT : DataResponse, new()
    where DataSubscriptionT : DataSubscription, new()
    where DataPushJobT : DataPushJob, new()
{
    /// <summary>
    /// Requests still waiting for a synchronous reply, keyed by InstanceID. AddActiveRequest
    /// inserts them, and NotifyResponse looks each one up and removes it when its reply arrives.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ConcurrentDictionary<int, DataRequest> mActiveRequestQueue = new ConcurrentDictionary<int, DataRequest>();

    /// <summary>
    /// Guards mActivePushJobMapping and SubscriptionDicWatingPushOnArriveSubscriptionMap. Merging,
    /// reporting and push dispatch take the shared read side, and adding or removing jobs or cached
    /// subscriptions takes the exclusive write side.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ReaderWriterLockSlim mActivePushJobLock = new ReaderWriterLockSlim();

    /// <summary>
    /// Maps a shared push key to every job subscribed under it. Lists are replaced with new ones
    /// rather than edited, and a key whose jobs are all removed stays in the map with an empty
    /// list.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Dictionary<string, List<DataPushJob>> mActivePushJobMapping = new Dictionary<string, List<DataPushJob>>();

    /// <summary>
    /// Holds the dispatcher loop started in the constructor. The loop never returns, so this task
    /// does not complete.
    /// </summary>
    private readonly Task mDispatchPushTask;
    /// <summary>
    /// Starts at zero and is released once per queued push response, so the dispatcher blocks until
    /// NotifyPush has added an item.
    /// </summary>
    private readonly SemaphoreSlim mDispatchPushLock = new SemaphoreSlim(0);

    //已经收到的推送消息队列
    private ConcurrentQueue<DataResponse> mDispatchPushResponses = new ConcurrentQueue<DataResponse>();

    /// <summary>
    /// Stays null until a client is assigned, which is why IsOnline, HeatBeat and ConnectedEndPoint
    /// check for null first.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private IBinaryPackClient mPackClient;

    /// <summary>
    /// Subscriptions waiting to be sent. EnqueueSubscription keeps at most one entry per shared key
    /// here.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ConcurrentQueue<DataSubscription> mPendingSubscriptionQueue = new ConcurrentQueue<DataSubscription>();

    private readonly SemaphoreSlim mPendingSubscriptionSignal = new SemaphoreSlim(1, 1);
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string mTagString;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private ISessionOperation mSessionService;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string mUserRealIp;
    /// <summary>
    /// AddActiveRequest increments this with Interlocked. The public setter is a plain write.
    /// </summary>
    private int mTraceStatisticPackTotalCount = 0;

    private event RequestingEventHandler OnRequesting;
    private event RequestedEventHandler OnRequested;
    private event ResponsedEventHandler OnResponsed;
    private event ResponsedEventHandler OnTriggerEvent;
    private event ResponsedEventHandler OnFirstClientEvent;
    private event ResponsedEventHandler OnSecondClientEvent;
    private event LoginSuccessResult OnLoginSuccess;
    private event ConnectFailedResult OnConnectFailed;
    private event ElkAddLogEventHandler ElkAddLogEvent;
    private event ResponsedEventHandler OnThirdClientEvent;

    /// <summary>
    /// Server-side subscriptions cached per shared key. Reads and writes go through
    /// ActivePushJobLock.
    /// </summary>
    private Dictionary<string, DataSubscription> SubscriptionDicWatingPushOnArriveSubscriptionMap = new Dictionary<string, DataSubscription>();
    /// <summary>
    /// Shared keys already marked by MergeSubscription for a V2 shared push. A key is added when
    /// that mark is set and removed when a server subscription comes back with no active jobs.
    /// </summary>
    private List<string> SendOrRecvSharedPushJobs = new List<string>();

    public DataSession()
    {
        // The dispatcher is started as LongRunning so that its endless blocking loop gets a
        // dedicated thread instead of holding a pool thread.
        mDispatchPushTask = Task.Factory.StartNew(() => HandlePushResponse(), TaskCreationOptions.LongRunning);
    }

    protected ReaderWriterLockSlim ActivePushJobLock
    {
        get { return mActivePushJobLock; }
    }

    private Dictionary<string, List<DataPushJob>> ActivePushJobs
    {
        get { return mActivePushJobMapping; }
    }

    private ConcurrentQueue<DataSubscription> PendingSubscriptions
    {
        get { return mPendingSubscriptionQueue; }
    }

    protected IBinaryPackClient PackClient
    {
        get { return mPackClient; }
        set { mPackClient = value; }
    }

    public string TagString
    {
        get { return mTagString; }
        internal set { mTagString = value; }
    }

    public ISessionOperation SessionService
    {
        get { return mSessionService; }
        set { mSessionService = value; }
    }

    public string UserRealIp
    {
        get { return mUserRealIp; }
        internal set { mUserRealIp = value; }
    }

    public int TraceStatisticPackTotalCount
    {
        get { return mTraceStatisticPackTotalCount; }
        set { mTraceStatisticPackTotalCount = value; }
    }

    public bool IsOnline
    {
        // Online means a client is assigned and that client reports itself as connected.
        get { return PackClient != null && PackClient.IsConnected; }
    }

    /// <summary>
    /// Copies the value stored under the CachedString1200 key, when present, into UserRealIp, and
    /// then wakes anything waiting on LoginResponsedEvent.
    /// </summary>
    public virtual void SetLoginResult(LoginResult result)
    {
        if (result.ResultMap.TryGetValue(StringTable.CachedString1200(), out string userRealIp))
        {
            UserRealIp = userRealIp;
        }

        CurrentLoginResult = result;

        // LoginResponsedEvent has a maximum count of 1, so releasing it while it is already at 1
        // would throw SemaphoreFullException. Repeated login results therefore leave it at a
        // single signal.
        if (LoginResponsedEvent.CurrentCount < 1)
        {
            LoginResponsedEvent.Release();
        }
    }

    /// <summary>
    /// Does nothing when the request carries no trace info. Otherwise the statistics are filled in
    /// first and the same trace object is then attached to the response.
    /// </summary>
    protected void AddTraceInfo(DataResponseT response, DataRequestT request, RequestInfo info)
    {
        if (info.TraceInfo != null)
        {
            SetStatisticTraceInfo(info, request, response);
            response.TraceTimeInfo = info.TraceInfo;
        }
    }

    /// <summary>
    /// Sends a heartbeat pack whose body is the current Environment.TickCount as four bytes in
    /// machine byte order. It logs whether the send went out and returns quietly when there is no
    /// client.
    /// </summary>
    public void HeatBeat()
    {
        if (PackClient == null)
        {
            return;
        }

        int tickCount = Environment.TickCount;

        byte[] body = BitConverter.GetBytes(tickCount);

        BinaryPack outPack = new BinaryPack();

        outPack.FillBody(body);

        IBinaryPack syncRespPack = PackClient.SendPackAsync(outPack);

        // A send time that is still default(DateTime) means the pack never finished sending. That
        // case is reported to the ELK log under code 1000036 and to the debug log, and the method
        // then returns.
        var isSend = syncRespPack.AfterSendDateTime != default;
        if (!isSend)
        {
            string message = string.Format(
                StringTable.CachedString1201(),
                TagString,
                ConnectedEndPoint.Address, ConnectedEndPoint.Port, tickCount, outPack.FullBytes.Length);

            ElkAddLogEvent?.Invoke(StringTable.CachedString1202(), 1000036, StringTable.CachedString1202(), StringTable.CachedString1203(), message);

            Logger.Debug(
                string.Format(
                    StringTable.CachedString1204(),
                    TagString,
                    ConnectedEndPoint.Address, ConnectedEndPoint.Port, tickCount, outPack.FullBytes.Length), true);

            return;
        }

        Logger.Debug(
            string.Format(
                StringTable.CachedString1205(),
                TagString,
                ConnectedEndPoint.Address, ConnectedEndPoint.Port, tickCount, outPack.FullBytes.Length), true);
    }

    /// <summary>
    /// Runs synchronously. It builds the subscription and its job, registers the job, queues the
    /// subscription for sending and returns the job at once.
    /// </summary>
    public DataPushJobT SubscribeDataAsync(string subscriptionString, Dictionary<string, object> headerParams = null,
        ProtocolType protocol = ProtocolType._TCP)
    {
        DataSubscriptionT subscription = new DataSubscriptionT
        {
            SubscriptionString = subscriptionString,
            HeaderParams = headerParams,
        };

        DataPushJobT pushJob = new DataPushJobT
        {
            Session = this,
            Subscription = subscription
        };

        // The back-reference is required because SetSubscriptionJobType and StopPushJob reach the
        // job only through subscription.PushJob.
        subscription.PushJob = pushJob;

        SetSubscriptionJobType(subscription, true);

        return pushJob;
    }


    /// <summary>
    /// Works like SubscribeDataAsync but keys the subscription on an ISubscribe object instead of a
    /// string. A null subscribe throws ArgumentNullException.
    /// </summary>
    internal DataPushJobT CreatePushJob(ISubscribe subscribe,
        Dictionary<string, object> headerParams = null)
    {
        if (subscribe == null)
        {
            throw new ArgumentNullException(StringTable.CachedString1206());
        }

        DataSubscriptionT subscription = new DataSubscriptionT
        {
            Subscribe = subscribe,
            HeaderParams = headerParams,
        };

        DataPushJobT pushJob = new DataPushJobT
        {
            Session = this,
            Subscription = subscription
        };

        subscription.PushJob = pushJob;

        SetSubscriptionJobType(subscription, true);

        return pushJob;
    }


    /// <summary>
    /// The three Do* methods raise their event only when a handler is attached, and do nothing
    /// otherwise.
    /// </summary>
    protected void DoRequested(DataRequest data_request)
    {
        OnRequested?.Invoke(data_request);
    }

    protected void DoRequesting(DataRequest data_request)
    {
        OnRequesting?.Invoke(data_request);
    }

    protected void DoResponsed(DataResponse data_response)
    {
        OnResponsed?.Invoke(data_response);
    }

    /// <summary>
    /// Each Add/Remove pair edits one private event. Removing a handler that was never added leaves
    /// the event unchanged.
    /// </summary>
    internal void AddRequestingHandler(RequestingEventHandler handler)
    {
        OnRequesting += handler;
    }

    internal void RemoveRequestingHandler(RequestingEventHandler handler)
    {
        OnRequesting -= handler;
    }

    internal void AddRequestedHandler(RequestedEventHandler handler)
    {
        OnRequested += handler;
    }

    internal void RemoveRequestedHandler(RequestedEventHandler handler)
    {
        OnRequested -= handler;
    }

    internal void AddResponsedHandler(ResponsedEventHandler handler)
    {
        OnResponsed += handler;
    }

    internal void RemoveResponsedHandler(ResponsedEventHandler handler)
    {
        OnResponsed -= handler;
    }

    internal void AddTriggerHandler(ResponsedEventHandler handler)
    {
        OnTriggerEvent += handler;
    }

    internal void RemoveTriggerHandler(ResponsedEventHandler handler)
    {
        OnTriggerEvent -= handler;
    }

    internal void AddFirstClientHandler(ResponsedEventHandler handler)
    {
        OnFirstClientEvent += handler;
    }

    internal void RemoveFirstClientHandler(ResponsedEventHandler handler)
    {
        OnFirstClientEvent -= handler;
    }

    internal void AddSecondClientHandler(ResponsedEventHandler handler)
    {
        OnSecondClientEvent += handler;
    }

    internal void RemoveSecondClientHandler(ResponsedEventHandler handler)
    {
        OnSecondClientEvent -= handler;
    }

    internal void AddLoginSuccessHandler(LoginSuccessResult handler)
    {
        OnLoginSuccess += handler;
    }

    internal void RemoveLoginSuccessHandler(LoginSuccessResult handler)
    {
        OnLoginSuccess -= handler;
    }

    internal void AddConnectFailedHandler(ConnectFailedResult handler)
    {
        OnConnectFailed += handler;
    }

    internal void RemoveConnectFailedHandler(ConnectFailedResult handler)
    {
        OnConnectFailed -= handler;
    }

    internal void AddElkLogHandler(ElkAddLogEventHandler handler)
    {
        ElkAddLogEvent += handler;
    }

    internal void RemoveElkLogHandler(ElkAddLogEventHandler handler)
    {
        ElkAddLogEvent -= handler;
    }

    internal void AddThirdClientHandler(ResponsedEventHandler handler)
    {
        OnThirdClientEvent += handler;
    }

    internal void RemoveThirdClientHandler(ResponsedEventHandler handler)
    {
        OnThirdClientEvent -= handler;
    }

    public DataServerGroup CurrentServerGroup { get; set; }

    public LoginResult CurrentLoginResult { get; private set; } = new LoginResult(new Dictionary<string, string>());

    private IAuthToken CurrentAuthToken { get; set; }

    /// <summary>
    /// Passes the current delegate values of the three client events. A C# delegate is immutable,
    /// so handlers added to these events after binding are not seen by the client.
    /// </summary>
    private void BindEvent(IBinaryPackClient binaryPackClient)
    {
        binaryPackClient.BindEvent(StringTable.CachedString1207(), OnFirstClientEvent);
        binaryPackClient.BindEvent(StringTable.CachedString1208(), OnSecondClientEvent);
        binaryPackClient.BindEvent(AppConstants.ConfigValue, OnThirdClientEvent);
    }

    /// <summary>
    /// Detaches the heartbeat and disconnect handlers from a client. A null client is ignored.
    /// </summary>
    private void UnBindEvent(IBinaryPackClient binaryPackClient)
    {
        if (binaryPackClient == null) return;
        binaryPackClient.HeartBeatReceived -= OnHeartBeatReceived;
        binaryPackClient.Disconnected -= OnDisconnected;
    }

    private Task BackgroundTask { get; set; }


    /// <summary>
    /// 主动断线
    /// </summary>
    public void LogOff()
    {
        // Asks the client to disconnect. It does nothing when no client is assigned.
        PackClient?.Disconnect();
    }

    /// <summary>
    /// StartNew&lt;Task&gt; yields a Task&lt;Task&gt;, and that is returned as a plain Task. The
    /// returned task therefore completes once SendPendingSubscriptionsAsync has returned its inner
    /// task, not when that inner task finishes.
    /// </summary>
    private Task SendRestSubscriptionAsync()
    {
        return Task.Factory.StartNew<Task>(SendPendingSubscriptionsAsync, TaskCreationOptions.LongRunning);
    }


    /// <summary>
    /// Produces one bracketed segment per shared key listing the SubscriptionString of every job
    /// under that key. An empty mapping gives an empty string.
    /// </summary>
    internal string BuildPushJobSummary()
    {
        string allPushString = string.Empty;

        // Like BuildPushJobDetails, this reads the mapping under the read lock.
        ActivePushJobLock.EnterReadLock();
        try
        {
            foreach (var pair in ActivePushJobs)
            {
                string allOfOnePushJobKey = string.Join(StringTable.CachedString1209(), pair.Value.Select(o=> o.Subscription.SubscriptionString));

                string onePushString = StringTable.CachedString1210() + pair.Key + StringTable.CachedString1211() + allOfOnePushJobKey + StringTable.CachedString1212();

                allPushString += onePushString;
            }
        }
        finally
        {
            ActivePushJobLock.ExitReadLock();
        }

        return allPushString;
    }

    public void StopPushJob(DataPushJob data_push_job)
    {
        // Unregisters the job's subscription. When the job was not registered, nothing is queued.
        SetSubscriptionJobType(data_push_job.Subscription, false);
    }


    /// <summary>
    /// Locks on the queue object just as EnqueueSubscription does, so a dequeue cannot land between
    /// that method's duplicate check and its enqueue. Returns null when the queue is empty.
    /// </summary>
    private DataSubscription PopPendingSubscription()
    {
        lock (PendingSubscriptions)
        {
            {
                DataSubscription subscription;
                if (PendingSubscriptions.TryDequeue(out subscription))
                {
                    return subscription;
                }
            }

            return null;
        }
    }


    /// <summary>
    /// Adds a subscription only if no queued subscription shares its key. For example, if two jobs
    /// on the same shared key register before the first is sent, only the first is queued, and a
    /// later stop for that key is dropped while the earlier entry is still waiting.
    /// </summary>
    private void EnqueueSubscription(DataSubscription subscription)
    {
        lock (PendingSubscriptions)
        {
            IEnumerable<DataSubscription> existSubscription =
                PendingSubscriptions.Where(o => (o.PushKey.SharedKey) == (subscription.PushKey.SharedKey));

            if (existSubscription.Any())
            {
                return;
            }

            PendingSubscriptions.Enqueue(subscription);
        }
    }

    /// <summary>
    /// Attached as a heartbeat handler. It intentionally does nothing with the received pack.
    /// </summary>
    private void OnHeartBeatReceived(PackReceivedEventArgs args)
    {
    }

    /// <summary>
    /// 录制重推任务描述字符串
    /// </summary>
    /// <returns></returns>
    internal string BuildPushJobDetails()
    {
        // Starts with a header line giving the number of keys and the endpoint. Each key then
        // follows with its job count and its jobs numbered from 1.
        string pushDescString = string.Empty;

        ActivePushJobLock.EnterReadLock();
        try
        {
            // Any formatting error is swallowed, so the text built up to that point is returned.
            try
            {

                pushDescString += string.Format(StringTable.CachedString1213(), ActivePushJobs.Count, ConnectedEndPoint);

                foreach (var pair in ActivePushJobs)
                {
                    pushDescString += string.Format(StringTable.CachedString1214(), pair.Key, pair.Value.Count);

                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        var pushJob = pair.Value[i];
                        pushDescString +=
                            string.Format(StringTable.CachedString1215(), i + 1, pushJob.Subscription.PushKey);
                    }
                }

            }
            catch
            {
                //ignored
            }
        }
        finally
        {
            ActivePushJobLock.ExitReadLock();
        }

        return pushDescString;
    }

    /// <summary>
    /// Adds the count of timeouts and failures to the caller's running total and returns their
    /// share of all requests as a percentage. For example, 3 failures out of 60 requests returns
    /// 5.0, and with no requests it returns 0 rather than dividing.
    /// </summary>
    public double GetSessionStateList(ref int count)
    {
        count = count + statisc_count;

        if (active_request_count == 0)
        {
            return 0;
        }
        return (double)statisc_count / active_request_count * 100;
    }

    /// <summary>
    /// Builds a text report for this endpoint: request, timeout and bad-response counts with
    /// percentages, followed by the retained timeout and bad-response entries, each numbered from
    /// 0.
    /// </summary>
    public string GetSessionState()
    {
        string status = StringTable.CachedString1216() + ConnectedEndPoint.ToString() + StringTable.GetString434();
        status += string.Format(StringTable.CachedString1217(), active_request_count, statisc_count, ((double)statisc_count / active_request_count * 100).ToString(StringTable.CachedString1218()));
        status += StringTable.CachedString1219();
        int index = 0;
        var strList_RT = timeOutQueue.ToList();
        foreach (var item in strList_RT)
        {
            status += string.Format(StringTable.CachedString1220(), index, item);
            index++;
        }

        status += string.Format(StringTable.CachedString1221(), active_request_count, badResponseCount, ((double)badResponseCount / active_request_count * 100).ToString(StringTable.CachedString1218()));
        status += StringTable.CachedString1222();
        index = 0;
        var strList_BR = badResponseQueue.ToList();
        foreach (var item in strList_BR)
        {
            status += string.Format(StringTable.CachedString1220(), index, item);
            index++;
        }
        return status;
    }
    protected void AddTimeOutString(DataRequestT request)
    {
        // Each entry is the request string followed by the local time. Once the 51st entry is
        // added the oldest is dropped, so at most 50 are kept, while statisc_count keeps counting
        // every timeout.
        timeOutQueue.Enqueue(request.RequestString + StringTable.CachedString1223() + DateTime.Now.ToLongTimeString());
        statisc_count++;
        if (timeOutQueue.Count > 50) { timeOutQueue.Dequeue(); }
    }
    /// <summary>
    /// With RecordCount false the request is listed in the recent bad responses but
    /// badResponseCount is not increased. The queue keeps at most 50 entries, like the timeout
    /// queue.
    /// </summary>
    protected void AddBadResponseString(DataRequestT request, bool RecordCount = true)
    {
        badResponseQueue.Enqueue(request.RequestString + StringTable.CachedString1223() + DateTime.Now.ToLongTimeString());
        if (RecordCount)
        {
            badResponseCount++;
        }
        if (badResponseQueue.Count > 50) { badResponseQueue.Dequeue(); }
    }

    /// <summary>
    /// Returns true only for a V3 request whose method_name is found in RequestTypeV3Dictionary
    /// with IsSubscription set. Every other request, including any non-V3 request, returns false.
    /// </summary>
    protected bool IsNoResponseRequest(DataRequestT request)
    {
        {
            if (request is DataRequestV3 requestv3 && Weldalio.Core.Data.Constants.RequestTypeV3Dictionary.TryGetValue(
                    new RequestTypeV3(requestv3.method_name),
                    out RequestTypeV3Info requestInfov3) && requestInfov3.IsSubscription)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Read once from BinaryPackClientDefines when the session is created.
    /// </summary>
    public int ResponseTimeout { get; } = BinaryPackClientDefines.ResponseTimeout;

    /// <summary>
    /// Runs under the read lock. With no active jobs for the shared key it marks and returns the
    /// server subscription, or the user subscription if there is none. Otherwise it builds a new
    /// subscription whose parameters join the distinct values of every active job.
    /// </summary>
    protected virtual DataSubscription MergeSubscription(
        DataSubscription user_subscription,
        DataSubscription server_subscription = null)
    {
        ActivePushJobLock.EnterReadLock();
        try
        {
            IReadOnlyList<DataPushJob> activePushJobList = FindActivePushJobs(user_subscription.PushKey.SharedKey);
            if (activePushJobList == null || activePushJobList.Count == 0)
            {
                if (server_subscription != null)
                {
                    server_subscription.ParameterDictionary[StringTable.CachedString1224()] = StringTable.CachedString1225();

                    // Here server_subscription has the static type DataSubscription, so overload
                    // resolution picks the pass-through ProcessSubscriptionV3 and the subscription
                    // comes back unchanged.
                    if (typeof(DataSubscriptionT) == typeof(DataSubscriptionV3))
                    {
                        return ProcessSubscriptionV3(server_subscription);
                    }
                    else
                    {
                        if (server_subscription.ParameterDictionary[StringTable.Text276()] ==
                            StringTable.CachedString1226())
                        {
                            // A server subscription for a key with no active jobs clears that
                            // key's shared-push mark, so the next merge for the key can set it
                            // again.
                            SendOrRecvSharedPushJobs.Remove(server_subscription.PushKey.SharedKey);
                        }

                        return server_subscription;
                    }
                }
                else
                {
                    user_subscription.ParameterDictionary[StringTable.CachedString1224()] = StringTable.CachedString1225();
                    return user_subscription;
                }
            }


            DataSubscriptionT mergedSubscription = new DataSubscriptionT
            {
                SubscriptionString = user_subscription.SubscriptionString,
                HeaderParams = user_subscription.HeaderParams
            };

            // Each value of every counted parameter is split on commas and added to one set. For
            // example, active jobs holding "a,b" and "b,c" give {a, b, c}, joined with the Text345
            // separator, and a parameter found on no active job is left out.
            foreach (var pair in user_subscription.PushKey.CounterDictionary)
            {
                HashSet<string> uniqueParameterValues = new HashSet<string>();

                foreach (var job in activePushJobList)
                {
                    string parameterValue;
                    if (job.Subscription.ParameterDictionary.TryGetValue(pair.Key, out parameterValue))
                    {
                        string[] parma_values =
                            parameterValue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        uniqueParameterValues.UnionWith(parma_values);
                    }
                }

                if (uniqueParameterValues.Count > 0)
                {
                    mergedSubscription.ParameterDictionary[pair.Key] =
                        string.Join(StringTable.Text345(), uniqueParameterValues.ToArray());
                }
            }

            if (typeof(DataSubscriptionT) == typeof(DataSubscriptionV2))
            {
                // The cast cannot yield null because the typeof check above guarantees the
                // concrete type.
                DataSubscriptionV2 v2 = mergedSubscription as DataSubscriptionV2;
                if (v2.RequestType.Info.IsSharedPush)
                {
                    // Only the first merge of a shared push whose Text276 parameter equals
                    // CachedString1226 gets the Text253 mark and records its key. Later merges for
                    // that key get CachedString1227.
                    if (mergedSubscription.ParameterDictionary[StringTable.Text276()] ==
                        StringTable.CachedString1226() &&
                        !SendOrRecvSharedPushJobs.Contains(mergedSubscription.PushKey
                            .SharedKey))
                    {
                        mergedSubscription.ParameterDictionary[StringTable.CachedString1224()] = StringTable.Text253();
                        SendOrRecvSharedPushJobs.Add(mergedSubscription.PushKey.SharedKey);
                    }
                    else
                    {
                        mergedSubscription.ParameterDictionary[StringTable.CachedString1224()] =
                            StringTable.CachedString1227();
                    }
                }
                else
                {
                    // An earlier return already handled the case of no active jobs, so the list
                    // here is never empty and this always assigns Text253.
                    mergedSubscription.ParameterDictionary[StringTable.CachedString1224()] =
                        activePushJobList.Count == 0 ? StringTable.CachedString1225() : StringTable.Text253();
                }
            }

            if (typeof(DataSubscriptionT) == typeof(DataSubscriptionV3))
            {
                // mergedSubscription has the static type DataSubscriptionT, so the generic
                // overload is the better match and applies the V3 marking.
                return ProcessSubscriptionV3(mergedSubscription);
            }

            return mergedSubscription;
        }
        finally
        {
            ActivePushJobLock.ExitReadLock();
        }
    }

    /// <summary>
    /// Sets the CachedString1224 parameter to Text253 when the GetString565 parameter equals
    /// GetString627, and to CachedString1227 otherwise.
    /// </summary>
    private DataSubscriptionT ProcessSubscriptionV3(DataSubscriptionT mergedSubscription)
    {
        if (mergedSubscription.ParameterDictionary[StringTable.GetString565()] ==
            StringTable.GetString627())
        {
            mergedSubscription.ParameterDictionary[StringTable.CachedString1224()] = StringTable.Text253();
        }
        else
        {
            mergedSubscription.ParameterDictionary[StringTable.CachedString1224()] = StringTable.CachedString1227();
        }

        return mergedSubscription;
    }


    /// <summary>
    /// Chosen only when the argument's static type is DataSubscription. It returns the argument
    /// untouched.
    /// </summary>
    private DataSubscription ProcessSubscriptionV3(DataSubscription mergedSubscription)
    {
        return mergedSubscription;
    }

    /// <summary>
    /// Looks up the cached server subscription for a key under the read lock, and returns null when
    /// no entry exists.
    /// </summary>
    private DataSubscription GetCachedServerSubscription(string shared_push_key)
    {
        ActivePushJobLock.EnterReadLock();
        try
        {
            if (SubscriptionDicWatingPushOnArriveSubscriptionMap.ContainsKey(shared_push_key))
            {
                return SubscriptionDicWatingPushOnArriveSubscriptionMap[shared_push_key];
            }

            return null;
        }
        finally
        {
            ActivePushJobLock.ExitReadLock();
        }
    }

    private void ClearCachedServerSubscription()
    {
        ActivePushJobLock.EnterWriteLock();
        try
        {
            SubscriptionDicWatingPushOnArriveSubscriptionMap.Clear();
        }
        finally
        {
            ActivePushJobLock.ExitWriteLock();
        }
    }

    private void AddCachedServerSubscription(DataSubscription server_subscription)
    {
        ActivePushJobLock.EnterWriteLock();
        try
        {
            // Replaces any subscription already cached under the same shared key.
            SubscriptionDicWatingPushOnArriveSubscriptionMap[server_subscription.PushKey.SharedKey] =
                server_subscription;
        }
        finally
        {
            ActivePushJobLock.ExitWriteLock();
        }
    }

    /// <summary>
    /// Updates the job mapping under the write lock, then queues the subscription after releasing
    /// it. A removal that finds nothing returns from inside the try, so the finally block still
    /// releases the lock and nothing is queued.
    /// </summary>
    private void SetSubscriptionJobType(DataSubscription subscription, bool isAdd)
    {
        ActivePushJobLock.EnterWriteLock();
        try
        {
            if (isAdd)
            {
                AddActivePushJob(subscription.PushJob);
            }
            else
            {

                bool removed = RemoveActivePushJob(subscription.PushJob);
                if (!removed)
                {
                    return;
                }
            }
        }
        finally
        {
            ActivePushJobLock.ExitWriteLock();
        }


        // Queued outside the write lock. EnqueueSubscription takes its own lock on the queue, so
        // the two locks are never held together here.
        EnqueueSubscription(subscription);
    }


    /// <summary>
    /// Starts unsignalled with a maximum count of 1. Waiters block until SetLoginResult releases
    /// it.
    /// </summary>
    protected SemaphoreSlim LoginResponsedEvent { get; } = new SemaphoreSlim(0, 1);


    protected void AddActiveRequest(DataRequest request)
    {
        // TryAdd ignores a duplicate InstanceID without raising an error, but both counters below
        // are still incremented.
        mActiveRequestQueue.TryAdd(request.InstanceID, request);
        active_request_count++;
        Interlocked.Increment(ref mTraceStatisticPackTotalCount);
    }

    protected void RemoveActiveRequest(DataRequest request)
    {
        DataRequest temp;
        mActiveRequestQueue.TryRemove(request.InstanceID, out temp);
    }

    /// <summary>
    /// Returns null when no request with the response's InstanceID is waiting.
    /// </summary>
    protected DataRequest FindActiveRequest(DataResponse response)
    {
        DataRequest request;
        mActiveRequestQueue.TryGetValue(response.InstanceID, out request);
        return request;
    }

    /// <summary>
    /// Callers already hold the write lock. The body also takes a Monitor lock on the same lock
    /// object. A key's first job starts a new list, and each later job produces a new list with the
    /// job appended.
    /// </summary>
    protected void AddActivePushJob(DataPushJob push_job)
    {
        string shared_instance_key = push_job.Subscription.PushKey.SharedKey;

        lock (ActivePushJobLock)
        {
            List<DataPushJob> mSubscriptionList;

            if (!ActivePushJobs.TryGetValue(shared_instance_key, out mSubscriptionList))
            {
                ActivePushJobs[shared_instance_key] = new List<DataPushJob>(new[] { push_job });
            }
            else
            {
                ActivePushJobs[shared_instance_key] = mSubscriptionList.Append(push_job).ToList();
            }
        }
    }

    /// <summary>
    /// Returns false when the key is unknown or its list is empty. Otherwise it stores a copy
    /// without the job, compared with !=, and returns true even if the job was not in the list.
    /// </summary>
    protected virtual bool RemoveActivePushJob(DataPushJob push_job)
    {
        string shared_instance_key = push_job.Subscription.PushKey.SharedKey;

        lock (ActivePushJobLock)
        {
            List<DataPushJob> jobList;
            if (!ActivePushJobs.TryGetValue(shared_instance_key, out jobList))
                return false;
            if (jobList.Count == 0)
                return false;

            List<DataPushJob> updatedJobList = jobList.Where(p => p != push_job).ToList();

            ActivePushJobs[shared_instance_key] = updatedJobList;

            return true;
        }
    }

    protected IReadOnlyList<DataPushJob> FindActivePushJobs(DataResponse response)
    {
        // A response with child share keys gathers the jobs of every child key. A job registered
        // under two of those keys appears twice, and this branch returns an empty list instead of
        // null.
        if (response.PushKey.ShareKeys.Count > 0)
        {
            List<DataPushJob> pushJobList = new List<DataPushJob>();
            foreach (string childKey in response.PushKey.ShareKeys)
            {
                IReadOnlyList<DataPushJob> subList = FindActivePushJobs(childKey);
                if (subList != null && subList.Count > 0)
                {
                    pushJobList.AddRange(subList);
                }
            }
            return pushJobList;
        }
        else
        {
            return FindActivePushJobs(response.PushKey.SharedKey);
        }
    }

    /// <summary>
    /// Expects the caller to hold ActivePushJobLock. A null or empty key is logged and yields null,
    /// and an unknown key also yields null.
    /// </summary>
    protected IReadOnlyList<DataPushJob> FindActivePushJobs(string shared_instance_key)
    {
        if (string.IsNullOrEmpty(shared_instance_key))
        {
            Logger.Error(StringTable.CachedString1228() + shared_instance_key, true);
            return null;
        }


        List<DataPushJob> tempPushJobList;
        ActivePushJobs.TryGetValue(shared_instance_key, out tempPushJobList);
        return tempPushJobList;
    }

    public IPEndPoint ConnectedEndPoint
    {
        get
        {
            // Null when no client is assigned.
            if (PackClient == null)
            {
                return null;
            }

            return PackClient.CurrentEndPoint;
        }
    }

    /// <summary>
    /// TCP requests take the type from the Text276 parameter and HTTP requests from the
    /// GetString565 parameter. Any other protocol yields an empty string.
    /// </summary>
    private string GetRequestTypeByProtocol(ProtocolType protocol, DataRequestT request)
    {
        switch (protocol)
        {
            case ProtocolType._TCP:
                return request.Parameters[StringTable.Text276()];
            case ProtocolType._HTTP:
                return request.Parameters[StringTable.GetString565()];
        }

        return string.Empty;
    }

    private StatisticPackType JudgeStatisticResponseTypes(DataResponseT response)
    {
        // Timeout is checked first, so a response flagged as both timed out and bad counts as a
        // timeout.
        if (response.IsTimeOutResponse)
        {
            return StatisticPackType.TimeOutPack;
        }

        if (response.IsBad)
        {
            return StatisticPackType.BadPack;
        }


        return StatisticPackType.NormalPack;
    }

    /// <summary>
    /// Runs only when statistics are enabled. Any exception is logged rather than thrown, so
    /// tracing can never fail the request path.
    /// </summary>
    private void SetStatisticTraceInfo(RequestInfo info, DataRequestT request, DataResponseT response)
    {
        try
        {
            if (StatisticPackService._isEnableStatistic && info.TraceInfo != null)
            {
                info.TraceInfo.PackType = JudgeStatisticResponseTypes(response);
                info.TraceInfo.RequestStr = info.RequestString;
                info.TraceInfo.Requesttype = GetRequestTypeByProtocol(info.TraceInfo.Protocoltype,
                    request);

                info.TraceInfo.Serverip =
                    string.Format(StringTable.Text71(), ConnectedEndPoint?.Address?.ToString(), ConnectedEndPoint?.Port);

                info.TraceInfo.TraceTime.SendRequestStartTime = request.Status.BeforeSendDateTime;
                info.TraceInfo.TraceTime.SendRequestCompletedTime = request.Status.AfterSendDateTime;
                // Falls back to the current time when no response has arrived yet, for example
                // after a timeout.
                info.TraceInfo.TraceTime.ReceivedResponseTime =
                    request.Status.Response?.ReceiveTime ?? DateTime.Now;
                StatisticPackService.AddBadOrTimeOutData(info.TraceInfo);
            }
        }
        catch (Exception e)
        {
            Logger.Error(StringTable.CachedString1229() + e.Message, true);
        }
    }


    /// <summary>
    /// Builds an empty response of the session's response type and fills it from the pack.
    /// </summary>
    public virtual DataResponse ParseResonse(IBinaryPack pack)
    {
        DataResponseT response = new DataResponseT();
        response.FromBinaryPack(pack);
        return response;
    }

    public void NotifyEvent(INotifyEventArgs args)
    {
        // A null argument is logged and dropped. A DataSessionDispose event gets the current
        // server group's service tags as its Params before being forwarded.
        if (args == null)
        {
            Logger.Error(StringTable.CachedString1230(), true);
            return;
        }

        if (args.Code == NotifyEvents.DataSessionDispose)
        {
            args.Params = CurrentServerGroup.ServiceTags.ToArray();
        }

        AppAbilityControler.ApplicationAbility?.NotifyAbility?.NotifyEventTriggeredAsync(args);
    }

    public void TriggerEvent(DataResponse pack)
    {
        OnTriggerEvent?.Invoke(pack);
    }

    /// <summary>
    /// The response is queued before the release, so each wake-up of the dispatcher finds an item
    /// to take.
    /// </summary>
    public virtual void NotifyPush(DataResponse data_response)
    {
        mDispatchPushResponses.Enqueue(data_response);
        mDispatchPushLock.Release();
    }

    /// <summary>
    /// Matching jobs are copied into a local list under the read lock, and the events are raised
    /// after the lock is released. ReaderWriterLockSlim does not allow recursion by default, so a
    /// handler calling StopPushJob, which needs the write lock, would otherwise throw.
    /// </summary>
    protected virtual void ProcessPushAsync(DataResponse data_response)
    {
        List<DataPushJob> pushJobList = new List<DataPushJob>();

        ActivePushJobLock.EnterReadLock();
        try
        {
            IReadOnlyList<DataPushJob> activeJobList = FindActivePushJobs(data_response);
            if (activeJobList == null)
            {
                // With no registered jobs the method returns early, so neither OnTriggerEvent nor
                // Reset runs for that response.
                return;
            }

            // When the push carries sub-share keys, the jobs are narrowed with FilterJobs.
            // Otherwise every job found for the key receives the push.
            if (data_response.PushKey.SubShareKey.Count > 0)
            {
                pushJobList.AddRange(PushJobExtensions.FilterJobs(activeJobList, data_response.PushKey));
            }
            else
            {
                pushJobList.AddRange(activeJobList);
            }
        }
        finally
        {
            ActivePushJobLock.ExitReadLock();
        }

        OnTriggerEvent?.Invoke(data_response);

        foreach (var pushJob in pushJobList)
        {
            ISubscribeDataBase responseBySubscribe;

            // 对推送消息的结果集，根据具体的订阅对象，组装成订阅对象相关的结果集统一的外部透出
            if (pushJob.Subscription.Subscribe != null)
            {
                // Jobs with a Subscribe object receive only their own slice of the result map,
                // looked up by that object's SharedKey. When the map has no entry for the key, the
                // job receives nothing.
                SubscribeDataMap subscribeResultMap = PushJobExtensions.ParseResponses(pushJobList, data_response);

                if (subscribeResultMap.TryGetValue(pushJob.Subscription.Subscribe.SharedKey,
                        out responseBySubscribe))
                {
                    pushJob.RaisePushedEvent(responseBySubscribe);
                }
            }
            else
            {
                pushJob.RaisePushedEvent(data_response);
            }
        }

        // A V2 response with DelayInfo triggers a follow-up request for that string in the
        // background. Its exceptions are discarded so they cannot affect dispatch.
        if (data_response is DataResponseV2 && !string.IsNullOrEmpty((data_response as DataResponseV2).DelayInfo))
        {

            Task.Run(async () =>
            {
                try
                {
                    await RequestDataAsync(new RequestInfo
                    {
                        RequestString = (data_response as DataResponseV2).DelayInfo
                    });
                }
                catch (Exception)
                { }
            });
        }


        // Runs after every handler has been called.
        data_response.Reset();
    }

    /// <summary>
    ///  响应同步返回
    /// </summary>
    /// <param name="dataResponse"></param>
    public virtual void NotifyResponse(DataResponse dataResponse)
    {
        DataRequest request = FindActiveRequest(dataResponse);
        if (request == null)
        {
            return;
        }

        RemoveActiveRequest(request);

        request.Status.Response = dataResponse;

        dataResponse.Request = request;

        request.ResponsedEvent.Release();
    }

    /// <summary>
    /// Performs one Wait per Release and processes one response per wake-up. Exceptions are logged
    /// so the loop survives a failing handler, and the loop never exits.
    /// </summary>
    private void HandlePushResponse()
    {
        while (true)
        {
            mDispatchPushLock.Wait();

            if (mDispatchPushResponses.TryDequeue(out var response))
            {
                try
                {
                    ProcessPushAsync(response);
                }
                catch (Exception e)
                {
                    Logger.Error(e.ToString(), true);
                }
            }
        }
    }


    /// <summary>
    /// 最近请求超时的数据
    /// </summary>
    private Queue<string> timeOutQueue { get; set; } = new Queue<string>();
    /// <summary>
    /// 最近业务回包异常的数据
    /// </summary>
    private Queue<string> badResponseQueue { get; set; } = new Queue<string>();
    /// <summary>
    /// 异常请求总数
    /// </summary>
    private int badResponseCount { get; set; }
    /// <summary>
    /// 总请求数
    /// </summary>
    private int active_request_count { get; set; }
    /// <summary>
    /// 请求异常（包括业务异常）总数
    /// </summary>
    private int statisc_count { get; set; }

    protected const int MaxCount = 1;
}
