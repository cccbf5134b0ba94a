/*
 * Runs one protocol session over a binary pack client. It logs in to a server picked from the
 * current server group, sends requests and waits for their replies, and keeps push subscriptions
 * in step with the server. LoginNextAsync picks an endpoint and calls LoginAsync, which builds a
 * fresh client, connects and waits until SetLoginResult signals the login reply; the first
 * successful login starts a background loop that drains pending subscriptions. RequestDataAsync
 * and SendRequestAsync keep each request in ActiveRequests until NotifyResponse matches a reply by
 * InstanceID or the wait times out. Subscribing and unsubscribing change ActivePushJobs under
 * ActivePushJobLock and queue the shared key, and incoming pushes reach their jobs through
 * NotifyPush.
 */
using Autofac;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Base;
using Weldalio.Api.Quotes.Protocols.Events;
using Weldalio.Api.Quotes.Trace;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Auth;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols.Base;
using Weldalio.Core.Protocols.Model;
using Weldalio.Core.Protocols.V3;
using Weldalio.Core.Trace;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core.DataModel.Enum;
using System.Diagnostics;
using Weldalio.Core;
using Weldalio.Core.Proxy;
using Weldalio.Core.Common;
namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// 负责实际数据的访问
    /// </summary>
    /// <typeparam name="DataRequestT">数据请求类型</typeparam>
    /// <typeparam name="DataResponseT">数据应答类型</typeparam>
    /// <typeparam name="DataSubscriptionT">数据订阅类型</typeparam>
    public class DataSession<DataRequestT, DataResponseT, DataSubscriptionT, DataPushJobT> : IDataSession
        where DataRequestT : DataRequest, new()
        where DataResponseT : DataResponse, new()
        where DataSubscriptionT : DataSubscription, new()
        where DataPushJobT : DataPushJob, new()
    {
        /// <summary>
        /// Lets only one LoginAsync build and connect a client at a time; LoginAsync releases it in
        /// its finally block.
        /// </summary>
        private readonly SemaphoreSlim _connectSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Holds the text of the latest timed-out requests, capped at 50 by AddTimeOutString and
        /// read by GetSessionState; the queue itself serves as the lock.
        /// </summary>
        private Queue<string> TimeOutRequestStrings = new Queue<string>();
        /// <summary>
        /// Works like the timeout queue, but for requests whose reply was bad; AddBadResponseString
        /// fills it.
        /// </summary>
        private Queue<string> BadResponseRequesStrings = new Queue<string>();
        /// <summary>
        /// Counts sent requests for trace statistics; AddActiveRequest raises it with Interlocked,
        /// and the property below exposes it for reading and overwriting.
        /// </summary>
        private int _traceStatisticPackTotalCount = 0;
        /// <summary>
        /// These totals feed the ratios in GetSessionStateList and GetSessionState; each is raised
        /// with Interlocked.Increment so concurrent requests don't lose counts.
        /// </summary>
        private int SendRequestTotalCount = 0;
        private int TimeOutRequestCount = 0;
        private int BadResponseRequestCount = 0;
        /// <summary>
        /// Default wait in milliseconds for a reply in SendRequestAsync; requests with an id of 210
        /// to 213 raise it per request.
        /// </summary>
        public int ResponseTimeout = BinaryPackClientDefines.ResponseTimeout;
        protected IBinaryPackClient PackClient { get; set; }
        public string TagString { get; internal set; }
        public ISessionOperation SessionService { get; set; }
        /// <summary>
        /// Holds the last subscription sent to the server for each SharedKey, which the next merge
        /// reads to build a change or a delete; guarded by ActivePushJobLock.
        /// </summary>
        Dictionary<string, DataSubscription> server_subscriptions = new Dictionary<string, DataSubscription>();
        /// <summary>
        /// Shared keys that have already sent an "add" for id 1700 in MergeSubscription; later
        /// merges for such a key send "change" instead.
        /// </summary>
        private List<string> watch_subscription_sharedkeys = new List<string>();
        /// <summary>
        /// Set in SetLoginResult from the "user_ip" entry of the login reply.
        /// </summary>
        public string UserRealIp { get; internal set; }
        public int TraceStatisticPackTotalCount
        {
            get
            {
                return _traceStatisticPackTotalCount;
            }
            set
            {
                _traceStatisticPackTotalCount = value;
            }
        }

        /// <summary>
        /// 当前网络状态
        /// </summary>
        public bool IsOnline => PackClient != null && PackClient.IsConnected;

        /// <summary>
        /// 当前使用的服务器组(ip列表配置)
        /// </summary>
        public DataServerGroup CurrentServerGroup { get; set; }

        /// <summary>
        /// 保存登录成功状态时使用的服务器列表
        /// </summary>
        public LoginResult CurrentLoginResult { get; private set; } = new LoginResult(new Dictionary<string, string>());
    
        /// <summary>
        /// 最后一次使用的登录证书
        /// </summary>
        private IAuthToken LastUserToken { get; set; }

        /// <summary>
        /// 保存登录状态反馈
        /// </summary>
        private SemaphoreSlim LoginResponsedEvent { get; } = new SemaphoreSlim(0, 1);

        /// <summary>
        /// Started on the first successful login and never replaced, so later logins reuse the same
        /// subscription loop.
        /// </summary>
        private Task SubscriptionTask { get; set; }

        /// <summary>
        /// Raised in RequestDataAsync after the request object is built and before it is sent.
        /// </summary>
        internal event RequestingEventHandler Requesting;
        /// <summary>
        /// Raised when a request or a subscription pack goes out: in SendRequestAsync, in
        /// SendSubscriptionToServer and through DoRequested.
        /// </summary>
        internal event RequestedEventHandler Requested;
        internal event ResponsedEventHandler Responsed;
        internal event ResponsedEventHandler Pushed;
        /// <summary>
        /// BindEvents hands MarketInitialed and KickUsers to the client by name, passing the
        /// delegate value of that moment.
        /// </summary>
        internal event ResponsedEventHandler MarketInitialed;
        internal event ResponsedEventHandler KickUsers;
        internal event ResponsedEventHandler Triggered;
        internal event LoginSuccessResult LoginSuccessed;
        /// <summary>
        /// Raised at the start of LoginAsync when the previous login had succeeded, with the
        /// group's service tags.
        /// </summary>
        internal event ConnectFailedResult ConnectFailed;
        internal event ElkAddLogEventHandler ElkMessaged;
        /// <summary>
        /// 触发 个性化推送监听事件
        /// </summary>
        internal event ResponsedEventHandler PersonalizedMessaged;

        /// <summary>
        /// Null until a client exists; after that, whatever endpoint the client reports.
        /// </summary>
        public IPEndPoint ConnectedEndPoint
        {
            get
            {
                if (PackClient == null)
                {
                    return null;
                }
                return PackClient.CurrentEndPoint;
            }
        }

        /// <summary>
        /// 重新登录并恢复登录时保存的服务器组信息下
        /// </summary>
        /// <returns></returns>
        public async Task<LoginResult> LogoffAndLogin(IPEndPoint end_point)
        {
            // Disconnects first, then logs in again with the token that LoginNextAsync last saved,
            // to the given endpoint rather than one picked from the group.
            LogOff();
            return await LoginAsync(LastUserToken, end_point);
        }

        /// <summary>
        /// 通信线路询优的选路方法
        /// </summary>
        /// <param name="user_token"></param>
        /// <param name="isAutoNext">true 自动选下一条线路 false 手动选择下一条线路</param>
        /// <returns></returns>
        public async Task<LoginResult> LoginNextAsync(IAuthToken user_token, bool isAutoNext = false)
        {
            // Saved so that LogoffAndLogin can log in again without the caller passing the token.
            this.LastUserToken = user_token;

            // 服务器组都不存在，直接失败
            if (this.CurrentServerGroup == null) return new LoginResult(null);

            var tags_string = string.Join(",", this.CurrentServerGroup.ServiceTags);
            // Each retry below calls PickLoopNext again, and the group's address count bounds how
            // many retries run.
            var next_end_point = await this.CurrentServerGroup.PickLoopNext();
            if (next_end_point == null)
            {
                return new LoginResult(null);
            }

            //为了同事能测试使用的强制跳转逻辑
            if (NetworkManager.Current.UseGreenTunnel&&CurrentServerGroup.IsMainHqServerGroup)
            {
                // When UseGreenTunnel is on and IsMainHqServerGroup is true, the picked endpoint's
                // port is overwritten with 443 before connecting.
                next_end_point.Port = 443;
                Logger.Prompt("强制使用绿色通道", true);
            }
            // 日志
            Logger.ConnectInfo($"开始next_end_point={next_end_point.Address}:{next_end_point.Port}target={tags_string}", next_end_point.Address.ToString(), next_end_point.Port,"开始next_end_point");
            // 连接-----socket方式
            var login_result = await LoginAsync(user_token, next_end_point);
            // A failed login, or a null result from an exception, on a non-443 port of the main
            // group is retried once on the same address with port 443; TryNextLoaginAsync does not
            // use this fallback.
            if (login_result == null || !login_result.IsSuccess)
            {
                if (next_end_point.Port != 443&& CurrentServerGroup.IsMainHqServerGroup)
                {
                    var end_point = new IPEndPoint(next_end_point.Address, 443);
                    login_result = await LoginAsync(user_token, end_point);
                }
            }
            if (login_result?.IsSuccess == true)
            {
                Logger.Debug($"【{BenchMarkManager.Current.stopwatch.ElapsedMilliseconds}】Session Create OK. IP:{next_end_point} ServiceTag:{tags_string}  ", true);
                Logger.Debug(CurrentLoginResult?.ToString(), true);
                Logger.ConnectInfoSuccess(next_end_point.Address.ToString(), next_end_point.Port);
                return login_result;
            }
            else
            {
                //获取服务器ip 的数量,作为重试的次数
                //本次连接已经失败，所以重试次数为数量减一
                if (isAutoNext)
                {
                    // Example: with 4 addresses this one has failed, so TryNextLoaginAsync gets 3
                    // and tries up to 3 more endpoints; with a single address count - 1 is 0 and
                    // no retry happens.
                    int count = (await CurrentServerGroup.GetAddressList()).Count;
                    if (count - 1 > 0)
                    {
                        return await TryNextLoaginAsync(user_token, count - 1);
                    }
                }
                Logger.ConnectInfo($"【{BenchMarkManager.Current.stopwatch.ElapsedMilliseconds}】Session Create Failed. IP:{next_end_point} ServiceTag:{tags_string}  ", next_end_point.Address.ToString(), next_end_point.Port, "SessionCreateFailed");
                //日志
                Logger.ConnectInfo($"结束next_end_point={next_end_point.Address}:{next_end_point.Port}target={tags_string}", next_end_point.Address.ToString(), next_end_point.Port,"结束next_end_point");
                // Can be null when LoginAsync caught an exception, so callers check it with
                // null-conditional access as this method does.
                return login_result;
            }

        }

        /// <summary>
        /// 当前连接失败后 尝试换下一个IP连接
        /// </summary>
        /// <param name="user_token"></param>
        /// <param name="Count">重试的次数</param>
        /// <returns></returns>
        private async Task<LoginResult> TryNextLoaginAsync(IAuthToken user_token, int Count/*重试的次数*/)
        {
            // Recursive retry: each call tries the next endpoint once and decrements Count,
            // stopping at the first success or when Count reaches zero. Traced with Count 2: one
            // attempt, Count becomes 1, recurse; a second attempt, Count becomes 0, and the last
            // result is returned. So Count is the number of extra attempts.
            var current_user_token = user_token;
            var next_end_point = await this.CurrentServerGroup.PickLoopNext();

            var login_result = await LoginAsync(current_user_token, next_end_point);//IP列表
            if (login_result?.IsSuccess == true)
            {
                return login_result;
            }
            else
            {
                if (--Count <= 0)
                {
                    return login_result;
                }
                return await TryNextLoaginAsync(user_token, Count);
            }

        }

        /// <summary>
        /// 登录成功状态下与数据请求的方法
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task<DataResponseT> RequestDataAsync(RequestInfo info)
        {
            // 构造请求对象
            DataRequestT request = new DataRequestT
            {
                RequestString = info.RequestString.ToString(),
            };

            // 处理可能的JSON字符串
            if (info.ExtraParams != null && info.ExtraParams.TryGetValue("Json", out var data))
            {
                // A "Json" entry ends up both here and, through the loop below, in ApiParameters.
                request.JsonString = data.ToString();
            }

            // 添加额外的API参数
            if (info.ExtraParams != null)
            {
                // Each extra parameter overwrites any ApiParameters entry with the same key.
                foreach (var param in info.ExtraParams)
                {
                    request.ApiParameters[param.Key] = param.Value;
                }
            }

            // 触发请求发送前事件
            this.Requesting?.Invoke(request);

            // TCP方式发送请求
            DataResponseT dataResponse = await this.SendRequestAsync(request);

            // 错误处理
            if (dataResponse.IsBad)
            {
                // A bad reply gets the request's InstanceID so a Responsed handler can tie it to
                // its request.
                dataResponse.InstanceID = request.InstanceID;
            }

            // 触发响应处理事件
            this.Responsed?.Invoke(dataResponse);

            // 性能跟踪
            AddTraceInfo(dataResponse, request, info);

            // Returned after Responsed and trace handling, so listeners have already seen this
            // same object.
            return dataResponse;
        }

        /// <summary>
        /// 增加耗时统计
        /// </summary>
        /// <param name="dataResponse"></param>
        /// <param name="request"></param>
        /// <param name="info"></param>
        private void AddTraceInfo(DataResponseT dataResponse, DataRequestT request, RequestInfo info)
        {
            // Trace data is filled only when the caller supplied TraceInfo; the response then
            // carries that same TraceInfo object.
            if (info.TraceInfo != null)
            {
                GeneralSendTraceInfo(info, request, dataResponse);
                dataResponse.TraceTimeInfo = info.TraceInfo;
            }
        }

        /// <summary>
        /// Sends a pack whose body is only the 4 bytes of Environment.TickCount, in machine byte
        /// order; does nothing when there is no client.
        /// </summary>
        public void HeatBeat()
        {
            if (PackClient != null)
            {
                //应监管要求，发送的数据不能有特征
                var now = Environment.TickCount;
                var data = BitConverter.GetBytes(now);
                BinaryPack pack = new BinaryPack();
                pack.FillBody(data);
                // A default AfterSendDateTime from SendPackAsync counts as a failed send, which is
                // reported through ElkMessaged rather than thrown.
                if (PackClient.SendPackAsync(pack).AfterSendDateTime == default(DateTime))
                {
                    var text = $"心跳包发送异常 Tag:{this.TagString} Ip:{this.ConnectedEndPoint.Address}; Port:{this.ConnectedEndPoint.Port} TickCount:{now} packLength:{pack.FullBytes.Length}";
                    ElkMessaged?.Invoke(nameof(HeatBeat), 1000036, nameof(HeatBeat), Weldalio.Api.Quotes.Protocols.Events.TCPConnectErrorType.Failed.ToString(), text);
                }
                else
                {
                    Logger.Debug($"HeatBeat Success! Tag:{TagString}  Ip:{this.ConnectedEndPoint.Address}; Port:{this.ConnectedEndPoint.Port} TickCount:{now} packLength:{pack.FullBytes.Length}", true);
                }
            }
        }

        /// <summary>
        /// 在登录状态下订阅数据推送的方法
        /// </summary>
        /// <param name="subscriptionString"></param>
        /// <returns></returns>
        public DataPushJobT SubscribeDataAsync(string subscriptionString, Dictionary<string, object> headerParams = null)
        {
            // The subscription and its push job point at each other: the job holds this session
            // and the subscription, and the subscription's PushJob is set below.
            DataSubscriptionT data_subscription = new DataSubscriptionT()
            {
                SubscriptionString = subscriptionString,
                HeaderParams = headerParams
            };
            DataSubscription subscription = data_subscription as DataSubscription;
            var callback = new DataPushJobT()
            {
                Session = this,
                Subscription = data_subscription as DataSubscription,
            } as DataPushJobT;
            subscription.PushJob = callback;
            // Registers the job and queues its shared key; the subscription loop contacts the
            // server later, so a returned job does not mean the server has accepted it.
            ChangeSubscription(data_subscription, true);
            return callback;
        }
        /// <summary>
        /// 在登录状态下订阅数据推送的方法
        /// </summary>
        /// <param name="subscriptionString"></param>
        /// <returns></returns>
        internal DataPushJobT SubscribeDataAsync(ISubscribe subscribe, Dictionary<string, object> headerParams = null)
        {
            // Throws at once for a null subscribe; subscriptions built here have Subscribe set, so
            // SendSubscriptionToServer sends them through ChangeSubscribeToServer.
            if (subscribe == null) throw new ArgumentNullException(nameof(subscribe));
            DataSubscriptionT data_subscription = new DataSubscriptionT()
            {
                Subscribe = subscribe,
                HeaderParams = headerParams
            };
            DataSubscription subscription = data_subscription as DataSubscription;
            var callback = new DataPushJobT()
            {
                Session = this,
                Subscription = data_subscription as DataSubscription,
            } as DataPushJobT;
            subscription.PushJob = callback;
            ChangeSubscription(data_subscription, true);
            return callback;
        }

        /// <summary>
        /// 登录：验证客户端合法性
        /// </summary>
        /// <param name="userToken">TokenKeysV2</param>
        /// <param name="endPoint">连线方式,只有地址IP,和Port的区别：是否加载proto头</param>
        /// <returns></returns>
        async Task<LoginResult> LoginAsync(IAuthToken userToken, IPEndPoint endPoint)
        {
            // Collects the error fields for the connect log written in finally; the object
            // ConnectAsync returns replaces it.
            DnsOrConnectInfo info = new DnsOrConnectInfo();
            // Stopwatch start in milliseconds, so finally can log how long the attempt took; it
            // stays 0 if anything throws before it is set.
            long a = 0;
            try
            {
                // A previous successful login means the old connection is being replaced, so
                // ConnectFailed fires first; the old result's map is cleared, but the object stays
                // as CurrentLoginResult until SetLoginResult replaces it.
                if (CurrentLoginResult != null)
                {
                    if (CurrentLoginResult.IsSuccess)
                    {
                        ConnectFailed?.Invoke(this.CurrentServerGroup.ServiceTags);
                    }
                    CurrentLoginResult.ResultMap?.Clear();
                }
                // 日志
                Logger.Info("start LoginAsync!", true);
                // 得到链接锁
                await _connectSemaphore.WaitAsync();
                // 创建PackClient
                PackClient?.Release();
                // Every attempt releases the old client and creates a new one for this session's
                // tag, so events are bound again on the new instance.
                PackClient = SessionService.CreateBinaryClient(TagString);
                PackClient.Sesseion = this;
                BindEvents(PackClient);
                // HandlePackClientDisconnected removes these two handlers again.
                PackClient.HeartBeatReceived += OnHeartBeatReceived;
                PackClient.Disconnected += HandlePackClientDisconnected;

                // In this class only SetLoginResult releases LoginResponsedEvent, and that release
                // is what the waits below look for.
                PackClient.AuthToken = userToken;
                a = BenchMarkManager.Current.stopwatch.ElapsedMilliseconds;
                // A zero-timeout wait takes any leftover release from an earlier login, so the
                // timed wait below succeeds only on a reply to this attempt; the semaphore's
                // maximum count is 1.
                await this.LoginResponsedEvent.WaitAsync(0);
                // 连接服务Ip
                info = await PackClient.ConnectAsync(endPoint.Address.ToString(), endPoint.Port);
                if (!PackClient.IsConnected)
                {
                    Logger.Debug($"LoginAsync:{endPoint.Address.ToString()}:{endPoint.Port} is not connected", true);
                    // Drains again in case a reply was signalled during the failed connect, then
                    // returns the previous result whose map was cleared above.
                    await this.LoginResponsedEvent.WaitAsync(0);
                    return CurrentLoginResult;
                }
                // Returns false after LoginResponseTimeout milliseconds without a SetLoginResult
                // call; execution goes on, and the result check below decides success.
                if (await this.LoginResponsedEvent.WaitAsync(BinaryPackClientDefines.LoginResponseTimeout) == false)
                {
                    info.ErrCode = TCPConnectErrorType.AuthTimeOut.ToString();
                    info.ErrMessage = "TimeOut";
                    Logger.Error("Login is not responded.", true);
                }
                // Success is read from CurrentLoginResult, which SetLoginResult has replaced if
                // the reply arrived in time.
                if (CurrentLoginResult != null && CurrentLoginResult.IsSuccess)
                {
                    if (CurrentServerGroup.ServiceTags != null)
                    {
                        if (CurrentServerGroup.ServiceTags.Length > 0)
                        {
                            Logger.Info("Login ServiceTags：" + String.Join(",", CurrentServerGroup.ServiceTags), true);
                        }
                    }
                    
                    if (this.SubscriptionTask == null)
                    {
                        this.SubscriptionTask = CreateSubscriptionSenderTask();
                    }
                    // 事件通知
                    this.LoginSuccessed?.Invoke(CurrentServerGroup.ServiceTags);
                }
                else
                {
                    if (CurrentServerGroup.ServiceTags != null)
                    {
                        if (CurrentServerGroup.ServiceTags.Length > 0)
                        {
                            Logger.Info("Login ServiceTags Failed：" + String.Join(",", CurrentServerGroup.ServiceTags),true);
                        }
                    }
                    
                    info.ErrCode = TCPConnectErrorType.AuthFailed.ToString();
                    info.ErrMessage = "AuthFailed";
                }
                return CurrentLoginResult;
            }
            catch (System.Exception ex)
            {
                // Any exception gives null instead of a LoginResult, and the client is
                // force-disconnected.
                info.ErrCode = TCPConnectErrorType.UnKnown.ToString();
                info.ErrMessage = ex.Message;
                PackClient.ForceDisconnect();
                Logger.Info("Login ServiceTags Failed：" + String.Join(",", CurrentServerGroup.ServiceTags)+" "+ex.Message,true);
                return null;
            }
            finally
            {
                // Released on every exit, including the early return after a failed connect.
                _connectSemaphore.Release();
                Logger.Info("end LoginAsync!", true);
                var serverIp = $"{endPoint?.Address}:{endPoint?.Port}";
                try
                {

                    //耗时统计
                    //日志
                    var b = (int)BusinessType.TCP_CONNECT;
                    // Writes one TCP_CONNECT record with the endpoint, the elapsed milliseconds
                    // and the error fields gathered above.
                    var obj = DnsParsingService.GetDnsOrConnectInfo((BusinessType)b, $"{serverIp}", (int)(BenchMarkManager.Current.stopwatch.ElapsedMilliseconds - a),
                        new List<IPAddress>(), false, info.ErrCode, info.ErrMessage, info.ConnectErrCode, TagString, CurrentServerGroup.IsMainHqServerGroup);
                    // Records whether a proxy was enabled when the record was made.
                    obj.IsAgency = ProxyProvider.Current.ProxyEnabled ? 1 : 0;
                    DnsParsingService.AddConnectInfoLog(obj);
                }
                catch (System.Exception)
                {

                    throw;
                }
            }
        }
        /// <summary>
        /// 设置登录返回结果
        /// </summary>
        public virtual void SetLoginResult(LoginResult result)
        {
            // Reads "user_ip" before storing the result; ResultMap must not be null here.
            if (result.ResultMap.TryGetValue("user_ip", out var ip))
            {
                //现在的特色：获取用户的真实ip
                this.UserRealIp = ip;
            }
            this.CurrentLoginResult = result;
            // Wakes the wait in LoginAsync; if nobody is waiting, the count stays at 1 until the
            // next LoginAsync drains it, and a second release before that exceeds the maximum of 1
            // and throws SemaphoreFullException.
            this.LoginResponsedEvent.Release();
        }
        /// <summary>
        /// 绑定事件
        /// </summary>
        /// <param name="packClient"></param>
        private void BindEvents(IBinaryPackClient packClient)
        {
            // Each event's current delegate is passed by value, so handlers added to
            // MarketInitialed, KickUsers or PersonalizedMessaged after this call reach this client
            // only after the next login binds again.
            packClient.BindEvent("MarketAutoPush", MarketInitialed);
            packClient.BindEvent("KickUsers", KickUsers);
            packClient.BindEvent(BusinessDefine.UDNS, PersonalizedMessaged);
        }
        /// <summary>
        /// Attached in LoginAsync and detached on disconnect; a received heartbeat needs no action
        /// here.
        /// </summary>
        private void OnHeartBeatReceived(PackReceivedEventArgs e)
        {
            //Do nothing.
        }
        private void HandlePackClientDisconnected(IBinaryPackClient pack)
        {
            if (pack != null)
            {
                pack.HeartBeatReceived -= OnHeartBeatReceived;
                pack.Disconnected -= HandlePackClientDisconnected;
            }
        }
        /// <summary>
        /// 用户状态转为离线状态
        /// </summary>
        public void LogOff()
        {
            // Only disconnects; PackClient, CurrentLoginResult and the subscriptions stay as they
            // are.
            PackClient?.Disconnect();
        }




        /// <summary>Raises Requested for a request a derived session sends itself.</summary>
        protected void DoRequested(DataRequest request)
        {
            Requested?.Invoke(request);
        }

        /// <summary>
        /// Loops forever, sending one pending subscription at a time and sleeping 200 ms when the
        /// queue is empty; send errors are logged and not rethrown, so one failure does not end the
        /// loop.
        /// </summary>
        private Task CreateSubscriptionSenderTask()
        {
            // StartNew with an async lambda returns a task that completes at the lambda's first
            // await; after that the loop continues on thread pool threads.
            return Task.Factory.StartNew(
                async () =>
                {
                    while (true)
                    {
                        var subscription = TrySubscriptionDequeue();
                        if (subscription == null)
                        {
                            await Task.Delay(200);
                        }
                        else
                        {
                            try
                            {

                                await SendSubscriptionToServer(subscription);
                            }
                            catch (Exception e)
                            {
                                Logger.Error("SendSubscriptionToServer error:" + e.Message,true);
                            }
                        }
                    }
                }, TaskCreationOptions.LongRunning
            );
        }
        /// <summary>
        /// 获取订阅推送任务的状态快照
        /// </summary>
        /// <returns></returns>
        internal string GetSubscriptionStatusSnapshot()
        {
            // Builds one block per shared key that lists its jobs' SubscriptionString values,
            // under the lock so the lists can't change mid-read; for a key A with jobs s1 and s2
            // the block reads "Instance : A", then "{", then "s1," and "s2", then "}", each on its
            // own line.
            string summary = string.Empty;
            lock (ActivePushJobLock)
            {
                foreach (var ins in ActivePushJobs)
                {
                    var str = string.Join(",\n", ins.Value.Select(push_job => push_job.Subscription.SubscriptionString));
                    var row = "Instance : " + ins.Key + "\n{\n" + str + "\n}\n";
                    summary += row;
                }
            }
            return summary;
        }
        /// <summary>
        /// 终止订阅推送任务
        /// </summary>
        /// <param name="data_push_job"></param>
        public void StopPushJob(DataPushJob data_push_job)
        {
            // Unsubscribing takes the same path as subscribing: the job leaves its key's list, and
            // the key is queued so the next merge updates the server.
            ChangeSubscription(data_push_job.Subscription, false);
        }

        private DataSubscription TrySubscriptionDequeue()
        {
            // PendingSubscriptions is also the lock object, which serializes this dequeue with the
            // duplicate check in AddSubscriptionToDequeue.
            lock (PendingSubscriptions)
            {
                if (PendingSubscriptions.TryDequeue(out var subscription))
                {
                    return subscription;
                }
                else
                {
                    return null;
                }
            }
        }
        private void AddSubscriptionToDequeue(DataSubscription subscription)
        {
            lock (PendingSubscriptions)
            {
                // A subscription whose SharedKey is already waiting is skipped; the sender reads
                // all active jobs for the key at send time, so one queued entry covers every
                // change made before it goes out.
                if (!PendingSubscriptions.Where(sub => sub.PushKey.SharedKey == subscription.PushKey.SharedKey).Any())
                {
                    PendingSubscriptions.Enqueue(subscription);
                }
            }
        }

        internal string GetPushJobInfo()
        {
            string info = string.Empty;
            // Exceptions are swallowed, so the returned text can stop partway through the listing.
            try
            {
                lock (ActivePushJobLock)
                {
                    info += $"程序共有{ActivePushJobs.Count}个市场下的推送(ip:{this.ConnectedEndPoint}):\r\n";
                    foreach (var ins in ActivePushJobs)
                    {
                        info += $"{ins.Key}下的推送共有{ins.Value.Count}个\r\n";
                        for (int i = 0; i < ins.Value.Count; i++)
                        {
                            DataPushJob push_job = ins.Value[i];
                            // Jobs are numbered from 1 within each key.
                            info += $"\t{i + 1}:{push_job.Subscription.PushKey}\r\n";
                        }
                    }
                }
            }
            catch
            {
            }
            return info;
        }
        public double GetSessionStateList(ref int count)
        {
            // Adds this session's timeout count to the caller's running total and returns the
            // timeout share as a percentage; example: 5 timeouts out of 200 sends adds 5 and
            // returns 2.5, and with nothing sent it returns 0 but still adds the count.
            count = count + TimeOutRequestCount;
            if (SendRequestTotalCount == 0)
            {
                return 0.0;
            }
            return (double)TimeOutRequestCount / (double)SendRequestTotalCount * 100;
        }
        //自定义实时信息
        /// <summary>
        /// 记录当前Session的连接状态：				连接状态存储模块
        /// 1.超时包比例
        /// 2.超时包数量
        /// 3.超时的请求列表
        /// 4.Session连接的IP
        /// 5.Session的数量：出错为0.获取Session失败
        /// </summary>
        /// <returns></returns>
        public String GetSessionState()
        {
            string context = "IP:" + this.ConnectedEndPoint.ToString() + "\r\n";
            // Example: 200 sent with 5 delayed prints 2.50 through the "F2" format.
            context += String.Format("程序运行期间，共发送{0}个包，发生延迟包{1}个，延迟包比例:{2}%\r\n", SendRequestTotalCount, TimeOutRequestCount, ((double)TimeOutRequestCount / (double)SendRequestTotalCount * 100).ToString("F2"));
            context += "延迟包如下(最多记录50个)\r\n:";

            int index = 0;
            // ToList copies the queue before it is enumerated; each queue keeps at most the 50
            // newest entries.
            foreach (string str in TimeOutRequestStrings.ToList())
            {
                context += $"{index}.{str}\r\n";
                index++;
            }
            context += String.Format("程序运行期间，共发送{0}个包，发生空包{1}个，空包比例:{2}%\r\n", SendRequestTotalCount, BadResponseRequestCount, ((double)BadResponseRequestCount / (double)SendRequestTotalCount * 100).ToString("F2"));
            context += "空包如下(最多记录50个)\r\n:";
            index = 0;
            foreach (string str in BadResponseRequesStrings.ToList())
            {
                context += $"{index}.{str}\r\n";
                index++;
            }
            return context;

        }
        protected void AddTimeOutString(DataRequestT request)
        {
            // The count keeps growing, while the list below keeps only the newest 50 and drops the
            // oldest once a 51st is added.
            Interlocked.Increment(ref TimeOutRequestCount);
            lock (TimeOutRequestStrings)
            {
                TimeOutRequestStrings.Enqueue(request.RequestString + $" time:{DateTime.Now.ToLongTimeString()}");
                if (TimeOutRequestStrings.Count() > 50)
                {
                    TimeOutRequestStrings.Dequeue();
                }
            }
        }

        private void AddBadResponseString(DataRequestT request, bool RecordCount = true)
        {
            // With RecordCount false the request still goes into the list but not into
            // BadResponseRequestCount.
            if (RecordCount)
            {
                Interlocked.Increment(ref BadResponseRequestCount);
            }
            lock (BadResponseRequesStrings)
            {
                BadResponseRequesStrings.Enqueue(request.RequestString + $" time:{DateTime.Now.ToLongTimeString()}");
                if (BadResponseRequesStrings.Count() > 50)
                {
                    BadResponseRequesStrings.Dequeue();
                }
            }

        }


        private bool IsNoResponseRequest(DataRequestT request)
        {
            // Only V3 requests whose method_name maps to an entry flagged IsSubscription count as
            // no-reply requests; every other request waits for a reply.
            if (request is V3.DataRequestV3 request_v3 && Weldalio.Core.Data.Constants.RequestTypeV3Dictionary.TryGetValue(new(request_v3.method_name), out var code_info))
            {
                return code_info.IsSubscription;
            }
            return false;
        }

        /// <summary>
        /// Sends a request and waits on its ResponsedEvent, which NotifyResponse releases after it
        /// stores the reply in Status.Response; the request stays in ActiveRequests meanwhile. Some
        /// requests return a new empty DataResponseT at once, and a timeout returns a response with
        /// IsTimeOutResponse set instead of null.
        /// </summary>
        protected virtual async Task<DataResponseT> SendRequestAsync(DataRequestT request)
        {
            try
            {
                // Registered before sending, so NotifyResponse can already match a fast reply by
                // InstanceID.
                AddActiveRequest(request);
                Requested?.Invoke(request);
                var pack_timestamps = PackClient.SendPackAsync(request);
                request.Status.BeforeSendDateTime = pack_timestamps.BeforeSendDateTime;
                request.Status.AfterSendDateTime = pack_timestamps.AfterSendDateTime;
                int timeout = ResponseTimeout;//设置超时时间

                // A present, numeric "id" parameter selects special handling by range.
                if (request.Parameters.ContainsKey("id") && int.TryParse(request.Parameters["id"], out int raw))
                {
                    //个性化业务的请求不等待应答，不触发超时回调
                    if (raw >= 1500 && raw <= 1510)
                    {
                        // No reply will be matched, so the request is removed and its event
                        // disposed here, and the caller gets a freshly built response.
                        RemoveActiveRequest(request);
                        request.ResponsedEvent.Dispose();
                        return new DataResponseT();
                    }
                    //竞价数据 210-213
                    if (raw >= 210 && raw <= 213)
                    {
                        // This only raises the wait: with a ResponseTimeout of 3000, an id of 211
                        // waits 5000 ms; with 8000 it stays at 8000.
                        if (timeout < 5000)//连接bid相关的，若是超出这个时间会报错
                        {
                            timeout = 5000;
                        }
                    }
                }
                // This check runs after the id rules, so an id from 1500 to 1510 has already
                // returned either way.
                if (IsNoResponseRequest(request))
                {
                    RemoveActiveRequest(request);
                    request.ResponsedEvent.Dispose();
                    return new DataResponseT();
                }
                if (Logger.EnableRequestLog)
                {
                    Logger.Debug(request.RequestString, true);
                }
                //等待接收应答
                if (await request.ResponsedEvent.WaitAsync(timeout) == false && request.Status.Response == null)
                {
                    // Reached only when the wait expired with no reply stored; a reply stored just
                    // after the wait expired skips this branch and is returned normally.
                    AddTimeOutString(request);
                    RemoveActiveRequest(request);
                    //超时返回一个标记为超时的Response
                    request.Status.Response = new DataResponseT()
                    {
                        IsTimeOutResponse = true
                    };
                }
                else
                {
                    // A bad reply goes into the bad-response list; id 8 is listed there but not
                    // counted.
                    if (request.Status.Response.IsBad)
                    {
                        //添加到统计:默认为True。
                        bool addCount = true;
                        if (request.Parameters.ContainsKey("id") && int.TryParse(request.Parameters["id"], out int requestId))
                        {
                            if (requestId == 8)
                            {
                                addCount = false;
                            }
                        }
                        AddBadResponseString(request, addCount);
                    }
                    request.ResponsedEvent.Dispose();
                }
                return request.Status.Response as DataResponseT;
            }
            catch (Exception ex)
            {
                // Any error while sending or waiting gives a new empty response instead of an
                // exception.
                Logger.Error("request wait failed:" + ex.Message, true);
                RemoveActiveRequest(request);
                request.Status.Response = new DataResponseT();
                return request.Status.Response as DataResponseT;
            }

        }

        /// <summary>
        /// 合并订阅项
        /// </summary>
        /// <param name="user_subscription"></param>
        /// <param name="server_subscription"></param>
        /// <returns></returns>
        protected virtual DataSubscription MergeSubscription(DataSubscription user_subscription, DataSubscription server_subscription = null)
        {
            // Runs under ActivePushJobLock so the job lists can't change while parameters are
            // merged.
            lock (ActivePushJobLock)
            {
                var old_push_jobs = FindActivePushJobs(user_subscription.PushKey.SharedKey);
                // No jobs are left for the key, so this is an unsubscribe: a stored server
                // subscription is reused with action "delete", otherwise the user's own
                // subscription is marked "delete".
                if (old_push_jobs == null || old_push_jobs.Count == 0)
                {
                    if (server_subscription != null)
                    {
                        server_subscription.ParameterDictionary["action"] = "delete";
                        if (typeof(DataSubscriptionT) == typeof(DataSubscriptionV3))
                        {
                            return UpdataWatchAssistSubscription(server_subscription);
                        }
                        else
                        {
                            // Dropping the key lets a later subscription with id 1700 send "add"
                            // again.
                            if (server_subscription.ParameterDictionary["id"] == "1700")
                            {
                                watch_subscription_sharedkeys.Remove(server_subscription.PushKey.SharedKey);
                            }
                            return server_subscription;
                        }
                    }
                    else
                    {
                        user_subscription.ParameterDictionary["action"] = "delete";
                        return user_subscription;
                    }
                }
                // 计数添加
                var new_subscription = new DataSubscriptionT()
                {
                    SubscriptionString = user_subscription.SubscriptionString
                };
                // For each counter key, the comma-separated values of all active jobs are unioned;
                // example: jobs with K="1,2" and K="2,3" give K holding 1, 2 and 3 once each, in
                // HashSet order. A key that no job sets is left out.
                foreach (var counter in user_subscription.PushKey.CounterDictionary)
                {
                    var id_hashset = new HashSet<string>();
                    foreach (var push in old_push_jobs)
                    {
                        if (push.Subscription.ParameterDictionary.TryGetValue(counter.Key, out var parameter_str))
                        {
                            string[] parameters = parameter_str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            id_hashset.UnionWith(parameters);
                        }
                    }
                    if (id_hashset.Count > 0)
                    {
                        new_subscription.ParameterDictionary[counter.Key] = string.Join(",", id_hashset.ToArray());
                    }
                }
                // V2 chooses the action here: a shared push sends "add" the first time an id 1700
                // key appears and "change" after that; other V2 subscriptions reach this point
                // only with jobs present, so they send "add".
                if (typeof(DataSubscriptionT) == typeof(DataSubscriptionV2))
                {
                    if ((new_subscription as DataSubscriptionV2).RequestType.Info.IsSharedPush)
                    {
                        if (new_subscription.ParameterDictionary["id"] == "1700" && !watch_subscription_sharedkeys.Contains(new_subscription.PushKey.SharedKey))
                        {
                            new_subscription.ParameterDictionary["action"] = "add";
                            watch_subscription_sharedkeys.Add(new_subscription.PushKey.SharedKey);
                        }
                        else
                        {
                            new_subscription.ParameterDictionary["action"] = "change";
                        }
                    }
                    else
                    {
                        new_subscription.ParameterDictionary["action"] = (old_push_jobs.Count == 0) ? "delete" : "add";
                    }
                }
                // For V3, CountWatchAssistSubscription sets the action from the method name.
                if (typeof(DataSubscriptionT) == typeof(DataSubscriptionV3))
                {
                    return CountWatchAssistSubscription(new_subscription);
                }
                return new_subscription;
            }
        }

        private DataSubscriptionT CountWatchAssistSubscription(DataSubscriptionT refreshed_subscription)
        {
            // The method subrealorder sends "add"; every other V3 method sends "change".
            if (refreshed_subscription.ParameterDictionary["method"] == "subrealorder")
            {
                refreshed_subscription.ParameterDictionary["action"] = "add";
            }
            else
            {
                refreshed_subscription.ParameterDictionary["action"] = "change";
            }
            return refreshed_subscription;
        }

        private DataSubscription UpdataWatchAssistSubscription(DataSubscription server_subscription)
        {
            // Returns the stored server subscription unchanged, with the "delete" action the
            // caller has already set.
            return server_subscription;
        }

        private DataSubscription FindActiveServerSubscription(string key)
        {
            lock (ActivePushJobLock)
            {
                if (server_subscriptions.ContainsKey(key))
                {
                    return server_subscriptions[key];
                }
                return null;
            }
        }

        private void ClearServerSubScription()
        {
            lock (ActivePushJobLock)
            {
                server_subscriptions.Clear();
            }
        }

        private void AddActiveServerSubscription(DataSubscription sub)
        {
            lock (ActivePushJobLock)
            {
                // Keyed by SharedKey, so each send replaces the previous entry for that key.
                server_subscriptions[sub.PushKey.SharedKey] = sub;
            }
        }

        /// <summary>
        /// 发送订阅消息
        /// </summary>
        /// <returns></returns>
        private async Task SendSubscriptionToServer(DataSubscription user_subscription)
        {
            // The last subscription sent for this key, or null on the first send; both paths use
            // it to build a change or a delete.
            var server_subscription = FindActiveServerSubscription(user_subscription.PushKey.SharedKey);
            if (user_subscription.Subscribe != null)
            {
                List<DataPushJob> active_push_jobs;
                lock (this.ActivePushJobLock)
                {
                    // Copied into a new list under the lock, so the operation below works on a
                    // snapshot while other threads change subscriptions.
                    active_push_jobs = this.FindActivePushJobs(user_subscription.PushKey.SharedKey).ToList();
                }
                var merge_server_subscription = await user_subscription.Subscribe.SubscribeOperation
                    .ChangeSubscribeToServer(this, active_push_jobs, user_subscription, server_subscription);
                // A null result keeps the previously stored server subscription.
                if (merge_server_subscription != null)
                {
                    AddActiveServerSubscription(merge_server_subscription);
                }
            }
            else
            {
                // The path without Subscribe merges all active jobs into one subscription and
                // sends it as a binary pack without waiting for any reply.
                var merge_server_subscription = MergeSubscription(user_subscription, server_subscription);
                var binary_pack = merge_server_subscription.ToBinaryPack();
                DataRequestT request = new DataRequestT();
                var pack_timestamps = PackClient.SendPackAsync(binary_pack);
                request.Status.BeforeSendDateTime = pack_timestamps.BeforeSendDateTime;
                request.Status.AfterSendDateTime = pack_timestamps.AfterSendDateTime;
                // A V2 request that carries the merged SubscriptionString is raised through
                // Requested, so request listeners also see subscription traffic.
                DataRequestV2 datarequest = new DataRequestV2
                {
                    RequestString = merge_server_subscription.SubscriptionString,
                };
                Requested?.Invoke(datarequest);
                AddActiveServerSubscription(merge_server_subscription);
            }
        }

        private void ChangeSubscription(DataSubscription user_subscription, bool Isadd)
        {
            lock (ActivePushJobLock)
            {
                if (Isadd)//订阅
                {
                    AddActivePushJob(user_subscription.PushJob);
                }
                else//取消订阅
                {
                    // RemoveActivePushJob returns true when the key's list is already empty, and
                    // then nothing is queued; otherwise the job is removed and the key queued even
                    // if the job was the last one, which lets the merge send a delete.
                    if (RemoveActivePushJob(user_subscription.PushJob)) return;
                }
            }
            // Queued outside ActivePushJobLock; AddSubscriptionToDequeue takes its own lock.
            AddSubscriptionToDequeue(user_subscription);
        }

        /// <summary>
        /// Guards ActivePushJobs and server_subscriptions; being protected, it is also open to
        /// derived sessions.
        /// </summary>
        protected object ActivePushJobLock { get; } = new object();
        /// <summary>
        /// Requests awaiting a reply, keyed by InstanceID; a concurrent dictionary, so senders and
        /// NotifyResponse take no lock.
        /// </summary>
        private ConcurrentDictionary<int, DataRequest> ActiveRequests { get; } = new ConcurrentDictionary<int, DataRequest>();
        /// <summary>
        /// Jobs per SharedKey in a plain Dictionary, so every access goes through
        /// ActivePushJobLock.
        /// </summary>
        private Dictionary<string, List<DataPushJob>> ActivePushJobs { get; } = new Dictionary<string, List<DataPushJob>>();
        /// <summary>
        /// Subscriptions waiting for the subscription loop, at most one per SharedKey.
        /// </summary>
        private ConcurrentQueue<DataSubscription> PendingSubscriptions { get; } = new ConcurrentQueue<DataSubscription>();
        protected void AddActiveRequest(DataRequest request)
        {
            // A duplicate InstanceID is not added, but both counters still go up.
            ActiveRequests.TryAdd(request.InstanceID, request);
            Interlocked.Increment(ref SendRequestTotalCount);
            Interlocked.Increment(ref _traceStatisticPackTotalCount);
        }

        protected void RemoveActiveRequest(DataRequest request)
        {
            ActiveRequests.TryRemove(request.InstanceID, out var _);
        }

        protected DataRequest FindActiveRequest(DataResponse response)
        {
            // Returns null for an unknown id, such as a reply that arrived after its request timed
            // out and was removed.
            ActiveRequests.TryGetValue(response.InstanceID, out var request);
            return request;
        }

        private void AddActivePushJob(DataPushJob push_job)
        {
            // The list is created the first time a key is used.
            if (!ActivePushJobs.ContainsKey(push_job.Subscription.PushKey.SharedKey))
            {
                ActivePushJobs.Add(push_job.Subscription.PushKey.SharedKey, new List<DataPushJob>());
            }
            ActivePushJobs[push_job.Subscription.PushKey.SharedKey].Add(push_job);
        }

        private bool RemoveActivePushJob(DataPushJob push_job)
        {
            ActivePushJobs.TryGetValue(push_job.Subscription.PushKey.SharedKey, out var push_jobs);
            if (push_jobs.Count == 0) return true;
            push_jobs.Remove(push_job);
            return false;
        }

        protected List<DataPushJob> FindActivePushJobs(DataResponse response)
        {
            // A push that names several ShareKeys gathers the jobs of each; otherwise only
            // SharedKey is used. The first branch returns an empty list when nothing matches, and
            // the second can return null.
            if (response.PushKey.ShareKeys.Count > 0)
            {
                List<DataPushJob> array = new List<DataPushJob>();
                foreach (string key in response.PushKey.ShareKeys)
                {
                    var password_push = FindActivePushJobs(key);
                    if (password_push != null && password_push.Count > 0)
                    {
                        array.AddRange(password_push);
                    }
                }
                return array;
            }
            else
            {
                return FindActivePushJobs(response.PushKey.SharedKey);
            }
        }

        protected List<DataPushJob> FindActivePushJobs(string shared_instance_key)
        {
            // Null or empty keys and unknown keys all give null; the live list is returned, so
            // callers hold ActivePushJobLock while they use it.
            if (string.IsNullOrEmpty(shared_instance_key))
            {
                return null;
            }
            ActivePushJobs.TryGetValue(shared_instance_key, out var jobs);
            return jobs;
        }
        private string GetRequestType(ProtocolType type, DataRequestT request)
        {
            // Common requests are typed by their "id" parameter and V3 requests by "method"; other
            // protocols get an empty string.
            switch (type)
            {
                case ProtocolType.Common:
                    return request.Parameters["id"];
                case ProtocolType.V3:
                    return request.Parameters["method"];
                default:
                    return string.Empty;
            }
        }

        private StatisticPackType GetStatisticPackType(DataResponseT response)
        {
            // 请求超时
            if (response.IsTimeOutResponse)
            {
                // A timeout takes precedence over a bad flag when both are set.
                return StatisticPackType.TimeOut;
            }
            // 包坏了
            if (response.IsBad)
            {
                return StatisticPackType.Bad;
            }
            return StatisticPackType.Good;
        }

        private void GeneralSendTraceInfo(RequestInfo info, DataRequestT request, DataResponseT response)
        {
            try
            {
                // Nothing is recorded unless statistics are enabled; exceptions are logged and
                // never reach RequestDataAsync.
                if (StatisticPackService._isEnableStatistic && info.TraceInfo != null)
                {
                    info.TraceInfo.PackType = GetStatisticPackType(response);
                    info.TraceInfo.RequestStr = info.RequestString;
                    info.TraceInfo.Requesttype = GetRequestType(info.TraceInfo.Protocoltype, request);
                    info.TraceInfo.Serverip = $"{this.ConnectedEndPoint?.Address?.ToString()}:{this.ConnectedEndPoint?.Port}";
                    info.TraceInfo.TraceTime.SendRequestStartTime = request.Status.BeforeSendDateTime;
                    info.TraceInfo.TraceTime.SendRequestCompletedTime = request.Status.AfterSendDateTime;
                    // Requests that returned early have no Response, so the receive time falls
                    // back to now.
                    info.TraceInfo.TraceTime.ReceivedResponseTime = request.Status.Response?.ReceiveTime ?? DateTime.Now;
                    StatisticPackService.AddBadOrTimeOutData(info.TraceInfo);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"GeneralSendTraceInfo Error:"+e.Message,true);
            }
        }

        public virtual DataResponse ParseResonse(IBinaryPack pack)
        {
            // Derived sessions can override this to parse their own pack format; the base fills a
            // new DataResponseT from the pack.
            DataResponseT response = new DataResponseT();
            response.FromBinaryPack(pack);
            return response;
        }
        public void NotifyEvent(INotifyEventArgs args)
        {
            if (args == null)
            {
                Logger.Error("NotifyEventArgs Params should not be null!", true);
                return;
            }
            if (args.Code == NotifyEvents.TCP_CONNCET_SUCCESS)
            {
                // For a successful connect, Params is replaced with a copy of the current group's
                // service tags before the event is forwarded.
                args.Params = CurrentServerGroup.ServiceTags.ToArray();
            }
            // Forwarded only when an ability with NotifyAbility exists; the returned task is not
            // awaited.
            AppAbilityControler.ApplicationAbility?.NotifyAbility?.NotifyEventTriggeredAsync(args);
        }

        public void TriggerEvent(DataResponse pack)
        {
            Triggered?.Invoke(pack);
        }

        public void NotifyPush(DataResponse data_response)
        {
            // ProcessPushAsync returns void and runs on the caller's thread.
            ProcessPushAsync(data_response);
        }

        /// <summary>
        /// Hands a push to the jobs subscribed to it (a session of another protocol first turns its
        /// pushes into what its jobs read).
        /// </summary>
        protected virtual void ProcessPushAsync(DataResponse data_response)
        {
            // Jobs are copied under the lock and events are raised after it is released, so a
            // handler that subscribes or unsubscribes does not change this pass.
            List<DataPushJob> array = new List<DataPushJob>();
            lock (ActivePushJobLock)
            {
                // 找到所有关联的活动作业
                var push_jobs = FindActivePushJobs(data_response);
                // 没有作业则返回
                if (push_jobs == null) return;
                // 存在子关联市场时,进行过滤
                if (data_response.PushKey.SubShareKey.Count > 0)
                {
                    // When the push carries SubShareKey entries, FilterDataPushJob narrows the
                    // jobs by the push key.
                    array.AddRange(DataResponseRules.FilterDataPushJob(push_jobs, data_response.PushKey));
                }
                else
                {
                    array.AddRange(push_jobs);
                }
            }
            // 通知监听方法
            this.Pushed?.Invoke(data_response);
            foreach (DataPushJob job in array)
            {
                if (job.Subscription.Subscribe != null)
                {
                    // For a job built on Subscribe, the push and all collected jobs are parsed
                    // into data keyed by shared key, and the job gets only its own key's entry; a
                    // job with no entry is skipped.
                    SubscribeDataBaseDic subscribe_base_dic = DataResponseRules.ParseScribeData(array, data_response);
                    var market_code = job.Subscription.Subscribe.SharedKey;
                    if (subscribe_base_dic.TryGetValue(market_code, out var subscriey_data_base))
                    {
                        job.RaisePushedEvent(subscriey_data_base);
                    }
                }
                else
                {
                    job.RaisePushedEvent(data_response);
                }
            }
            //执行下一波
            if (data_response is DataResponseV2 v2 && !string.IsNullOrEmpty(v2.DelayInfo))
            {
                // A V2 push with DelayInfo starts a follow-up request with that string on the
                // thread pool, and nothing waits for it.
                Task.Run(async () =>
                {
                    await this.RequestDataAsync(new RequestInfo()
                    {
                        RequestString = v2.DelayInfo,
                    });
                });
            }
            // Reset runs after every handler above has returned.
            data_response.Reset();
        }

        public virtual void NotifyResponse(DataResponse dataResponse)
        {
            // Replies with unknown ids, such as ones that arrive after a timeout, are ignored.
            DataRequest request = FindActiveRequest(dataResponse);
            if (request != null)
            {
                RemoveActiveRequest(request);
                // The reply is stored before the release, so SendRequestAsync finds
                // Status.Response set when its wait ends.
                request.Status.Response = dataResponse;
                dataResponse.Request = request;
                request.ResponsedEvent.Release();
            }
        }
    }


}
