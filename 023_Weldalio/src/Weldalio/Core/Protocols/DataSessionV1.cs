/*
 * Sends requests over the data channel, matches replies to the requests waiting for them, and
 * routes pushed market data to subscription jobs and to a snapshot manager that is built on first
 * use. After a successful login it records the push protocol version from the login result,
 * fetches the market code table from the server, merges it into the shared static INI data under a
 * lock and writes the result to a file. ParseResonse decides whether an incoming body answers a
 * request or is a server push. NotifyResponse then buffers split replies per instance ID until the
 * last packet arrives, merges their bodies and wakes SendRequestAsync. Pushed data either goes
 * straight to the matching jobs (L2) or is imported into snapshots, whose transcode-completed
 * events fan out to the jobs found by market key.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Api.Quotes.OrdersLevel;
using App.Parsing;
using App.Text;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Util;
using Weldalio.Core.Protocols.Base;
using Weldalio.DataModel.Business;
using Weldalio.MarketData.Registry;
using Weldalio.SnapFlux;
using Weldalio.SnapFlux.Services.Subscription;
using Weldalio.SnapFlux.Transcoding;
using Microsoft.Extensions.Logging;
using Snapshots;
using BinaryPack = Weldalio.Core.Protocols.BinaryPack;
using IBinaryPack = Weldalio.Core.Protocols.IBinaryPack;
using Weldalio.MarketData.Events;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// impl of ISubscriptionManager
    /// </summary>
    public sealed class DataSessionV1 : DataSession<DataRequestV1, DataResponseV1, DataSubscriptionV1, DataPushJob>, ISubscriptionManager
    {
        /// <summary>
        /// Only the directory of this path is used: InitialLocalIni combines it with a file name
        /// taken from StringTable.
        /// </summary>
        private static readonly String IniFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QuoteCodesMarketList.ini");

        /// <summary>
        /// Static, so every session shares one table. It stays null until InitialLocalIni loads the
        /// file or is handed a dictionary.
        /// </summary>
        private static IniDictionary IniData;

        //同步更新原始行情信息及快照管理器的锁
        private static object _lock_flag = new Object();

        //行情主站的行情信息
        private static String IniFilePath_Server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerQuoteCodes.ini");

        // 初始化原始本地文件的行情信息
        internal static IniDictionary InitialLocalIni()
        {
            // The file is loaded on the first call and the cached dictionary is returned after
            // that. This check is not under _lock_flag itself, but GetInitialDataAsync calls it
            // while holding that lock.
            if (IniData == null)
            {
                IniData = WeldalioHelper.ParseIniFile(Path.Combine(Path.GetDirectoryName(IniFilePath), StringTable.GetString592()), WeldalioHelper.ParseIniFlag.None);
            }

            return IniData;
        }

        //初始化文件的行情信息
        internal static void InitialLocalIni(IniDictionary _IniData)
        {
            // Swaps in the whole dictionary. GetInitialDataAsync uses this when the local table is
            // missing or empty.
            IniData = _IniData;
        }

        #region server

        /// <summary>
        /// 推送协议版本
        /// </summary>
        private PushVer _SupportPushVer = PushVer.PushVerLegacy;

        /// <summary>
        /// Set only through SetSupportPushVer. ParseResonse passes it to
        /// DataResponseV1.ParsePackSynPush to decode pushed bodies.
        /// </summary>
        public PushVer SupportPushVer
        {
            get
            {
                return _SupportPushVer;
            }
            private set
            {
                _SupportPushVer = value;
            }
        }

        /// <summary>
        /// ParseResonse compares this with the instance ID read from a pushed body. A push that
        /// carries this ID is treated as a reply to a request.
        /// </summary>
        public const int KV_InstID_PUSH = 0x7FFFFFFF; // 推送数据强制标识为请求包

        //key:InstID	,value:分片包数组
        private readonly ConcurrentDictionary<Int32, List<DataResponseV1>> _SubpackageDict = new ConcurrentDictionary<Int32, List<DataResponseV1>>();
        /// <summary>
        /// NotifyResponse adds fragments to this map and removes them, and SendRequestAsync drains
        /// it when a request times out.
        /// </summary>
        internal ConcurrentDictionary<Int32, List<DataResponseV1>> GetMultiResponseMap()
        {
            return _SubpackageDict;
        }

        /// <summary>
        /// uiKeysFlag
        /// </summary>
        /// <param name="pszPack"></param>
        /// <param name="iLen"></param>
        /// <param name="uiKeysFlag"></param>
        /// <returns></returns>
        private unsafe bool ParsePackServerPush(byte* pszPack, int iLen, out Int32 uiKeysFlag)
        {
            // -1 is what the out value holds on every failure path.
            uiKeysFlag = -1;
            // ASCII decoding gives one character per byte, so character indexes found below line
            // up with byte offsets in the body.
            string str_responsejson = Encoding.ASCII.GetString(pszPack, iLen);
            string StrServerPush = StringTable.GetString593();
            int iFoudServerPush = str_responsejson.IndexOf(StrServerPush);
            if (iFoudServerPush < 0)
                return false;
            string StrInstid = StringTable.GetString462();
            // The instance-id marker is searched only after the push marker, so an earlier match
            // elsewhere in the body is ignored.
            int iFoudInstid = str_responsejson.IndexOf(StrInstid, iFoudServerPush);
            if (iFoudInstid < 0)
                return false;
            int iFoudEnd = str_responsejson.IndexOf(StringTable.Text51(), iFoudInstid);
            if (iFoudEnd < 0)
                return false;
            // Takes the text from one character past the start of the instance-id match up to the
            // terminator. For example, a match at index 10 with the terminator at 15 parses
            // characters 11 to 14.
            string str_instid = str_responsejson.Substring(iFoudInstid + 1, (iFoudEnd - (iFoudInstid + 1)));
            // Text that is not a number resets the out value to -1 and reports failure.
            if (!Int32.TryParse(str_instid, out uiKeysFlag))
            {
                uiKeysFlag = -1;
                return false;
            }
            return true;

        }
        /// <summary>
        /// 协议版本日志
        /// </summary>
        /// <param name="strVer">tcp握手包的token结果字段</param>
        private void SetSupportPushVer(String strVer)
        {
            // Null or empty means legacy, and only the exact string "v1.0" selects PushVer10.
            // Anything else becomes Unknown and logs an error naming the endpoint.
            if (string.IsNullOrEmpty(strVer))
                SupportPushVer = PushVer.PushVerLegacy;
            else if (strVer == "v1.0")
                SupportPushVer = PushVer.PushVer10;
            else
            {
                SupportPushVer = PushVer.PushVerUnknow;
                Logger.Error(string.Format("数据通道是未知版本:{0} - {1},请及时更新SDK.", strVer, ConnectedEndPoint), true);
            }

            // Logged in every case, including when the version string is empty.
            Logger.Info("数据通道推送协议版本:" + strVer, true);
        }
        #endregion


        #region client

        /// <summary>
        /// 处理从行情主站拿到的行情信息，保存成行情主站数据的文件
        /// </summary>
        /// <param name="local_path"></param>
        /// <param name="iniData"></param>
        private void SaveServerIniToFile(String local_path, IniDictionary iniData)
        {
            // Any exception is logged and swallowed, so a failed write does not interrupt the
            // login sync that calls this.
            try
            {
                string fileDirectory = Path.GetDirectoryName(local_path);
                if (!Directory.Exists(fileDirectory))
                {
                    Directory.CreateDirectory(fileDirectory);
                }
                // Each section is written as a bracketed header followed by its key/value lines,
                // which DictionaryToIniString joins using the Text51 separator.
                StringBuilder builder = new StringBuilder();
                foreach (KeyValuePair<string, IniSection> row in iniData)
                {
                    builder.AppendLine("[" + row.Key + "]");
                    builder.AppendLine(WeldalioHelper.DictionaryToIniString(row.Value, StringTable.Text51()));
                }
                // false means the file is overwritten rather than appended to. The content is
                // written as UTF-8.
                using (var writer = new StreamWriter(local_path, false, Encoding.UTF8))
                {
                    writer.Write(builder.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger.Error("save QuoteCodes.ini fail:" + ex.Message, true);
            }
        }

        private async Task GetInitialDataAsync()
        {
            // Asks the data center for the market code table over this session. A bad response
            // ends the sync silently.
            DataResponseV1 resp = await DataCenter.Current.RequestServerDataAsync(this, null, StringTable.Text64());
            if (resp.IsBad)
                return;
            // Only the first string of the response is used.
            string str = resp.AsListString().FirstOrDefault();
            Logger.Debug("获取行情主站IniData信息成功" + str, true);
            if (string.IsNullOrEmpty(str))
            {
                Logger.Error("获取行情主站IniData信息失败", true);
                return;
            }
            Logger.Info("解析行情主站QuoteCodes信息成功", true);
            // MarketDataService is initialized from the raw text before the INI merge. If the
            // merge below throws, the exception reaches the catch in SetLoginResult.
            MarketDataService.Instance.InitializeFromString(str);
            Logger.Info("初始化MarketDataService成功", true);

            var _iniData = WeldalioHelper.ParseIniString(str);
            //单线程同步访问改变InitialLocalIni
            lock (_lock_flag)
            {
                Logger.Info("更新InitialLocalIni的行情数据开始", true);
                // With no usable local table, the server table replaces it outright.
                if (InitialLocalIni() == null || InitialLocalIni().Count == 0)
                {
                    InitialLocalIni(_iniData);
                }
                else
                {
                    //将远端文件中本地没有的市场补充到本地代码表
                    int _int = Int32.Parse(_iniData[WeldalioHelper.KV_Default_Section][WeldalioHelper.KV_Key_AllMarketCount].ValueAsInt32().ToString());
                    var _nom_section = _iniData[WeldalioHelper.KV_Default_Section];
                    // Walks the server's market indexes from 0 to its count minus one, looking up
                    // each market code by its formatted index key.
                    for (int i = 0; i < _int; i++)
                    {
                        string _market_code;
                        if (_nom_section.TryGetValue(String.Format(WeldalioHelper.KV_Key_MarketIndex_Fmt, i), out _market_code))
                        {
                            string _key_source_section = WeldalioHelper.KV_Key_MarketCode + _market_code;
                            // Only markets whose section is missing locally are appended. The new
                            // index key uses the current local count, which is then incremented.
                            // For example, a local count of 5 adds the market at index 5 and sets
                            // the count to 6.
                            if (!InitialLocalIni().ContainsKey(_key_source_section))
                            {
                                // TryAdd leaves an existing index key unchanged.
                                InitialLocalIni()[WeldalioHelper.KV_Default_Section].TryAdd(WeldalioHelper.KV_Key_MarketIndex + InitialLocalIni()[WeldalioHelper.KV_Default_Section][WeldalioHelper.KV_Key_AllMarketCount], _market_code);
                                InitialLocalIni()[WeldalioHelper.KV_Default_Section][WeldalioHelper.KV_Key_AllMarketCount] = (InitialLocalIni()[WeldalioHelper.KV_Default_Section][WeldalioHelper.KV_Key_AllMarketCount].ValueAsInt32() + 1) + "";
                            }
                        }
                    }
                    // Every non-default section from the server then overwrites the local section
                    // of the same name. The local default section keeps its own entries plus the
                    // appended markets.
                    foreach (var _item in _iniData)
                    {
                        if (_item.Key == WeldalioHelper.KV_Default_Section)
                            continue;
                        InitialLocalIni()[_item.Key] = _item.Value;
                    }

                }
                // The merged table is written to the server file while the lock is still held, so
                // two syncs cannot interleave their writes.
                SaveServerIniToFile(IniFilePath_Server, InitialLocalIni());
                Logger.Info("更新InitialLocalIni的行情数据结束", true);

            }
        }

        //server connect success
        public override async void SetLoginResult(LoginResult result)
        {
            try
            {
                // The push version changes only when the result carries the push subtype key.
                // Otherwise it keeps its current value, which starts as legacy.
                if (result.IsSuccess && result.ResultMap.TryGetValue(WeldalioHelper.KV_Key_PUSHSUBTYPE, out string sPushSubType))
                    SetSupportPushVer(sPushSubType);
                if (result.IsSuccess)
                {
                    // Because this is awaited, base.SetLoginResult runs only after the code table
                    // sync has finished or failed.
                    await GetInitialDataAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("同步全量行情信息失败:" + ex.Message, true);
            }
            // Runs outside the try, whether the login succeeded or not and whether the sync threw.
            base.SetLoginResult(result);
        }
        #endregion

        #region common

        public BinaryPack MergeMultiResponses(List<DataResponseV1> multiResponseV1)
        {
            // Null or empty input gives an empty BinaryPack, so callers can pass the result to
            // FromBinaryPack without a separate check.
            if (multiResponseV1 == null || !(multiResponseV1.Count > 0))
                return new BinaryPack(); // 返回空包，统一处理逻辑

            using (var ms = new MemoryStream())
            {
                // Concatenates only the body bytes of each fragment, in list order, and drops each
                // fragment's header. For example, bodies of 100 and 40 bytes give a 140-byte body.
                for (int i = 0; i < multiResponseV1.Count; i++)
                {
                    var bodyPack = multiResponseV1[i].GetPacket().FullPack;
                    ms.Write(bodyPack.FullBytes, bodyPack.BodyStartIndex, bodyPack.BodyLength);
                }
                var result = new BinaryPack();
                result.FillBody(ms.ToArray());
                return result;
            }
        }

        #endregion

        #region for request

        protected override async Task<DataResponseV1> SendRequestAsync(DataRequestV1 request)
        {
            // The request is registered as active before sending, so NotifyResponse can match a
            // reply that arrives before the wait below begins.
            AddActiveRequest(request);
            DoRequested(request);
            var packTimes = PackClient.SendPackAsync(request);
            request.Status.BeforeSendDateTime = packTimes.BeforeSendDateTime;
            request.Status.AfterSendDateTime = packTimes.AfterSendDateTime;
            int ms_timeout = ResponseTimeout;
            try
            {
                if (Logger.EnableRequestLog)
                    Logger.Debug(request.RequestString, true);
                // Waits up to ResponseTimeout milliseconds for NotifyResponse to release the
                // event.
                bool isSignal = await request.ResponsedEvent.WaitAsync(ms_timeout);

                // 请求超时
                if (!isSignal && request.Status.Response == null)
                {
                    // The timeout path needs both no signal and no response. A response set in the
                    // meantime falls through to the normal branch.
                    AddTimeOutString(request);
                    RemoveActiveRequest(request);

                    // The timeout response is flagged IsTimeOutResponse. Any fragments already
                    // buffered for this instance are merged into it, so the caller can still
                    // receive partial data.
                    request.Status.Response = new DataResponseV1() { IsTimeOutResponse = true };
                    if (_SubpackageDict.TryRemove(request.InstanceID, out var multiResponseV1))
                    {
                        if (multiResponseV1 != null)
                        {
                            request.Status.Response.FromBinaryPack(MergeMultiResponses(multiResponseV1));
                        }
                    }
                }
                // 请求正常完成
                else
                {
                    // The event is disposed only on normal completion. On the timeout path it is
                    // left as is.
                    request.ResponsedEvent.Dispose();
                }
            }
            catch (Exception ex)
            {
                // A failed wait yields an empty response instead of an exception, after the
                // request is removed from the active set.
                Logger.Error("request wait failed:" + ex.Message, true);
                RemoveActiveRequest(request);
                request.Status.Response = new DataResponseV1();
            }
            return request.Status.Response as DataResponseV1;
        }


        #endregion

        #region unSubscribe

        /// <summary>
        /// cancels a subscription by swithc bits value
        /// </summary>
        /// <param name="subscription"></param>
        public void UnSubscribeV1(DataSubscription subscription)
        {
            // Subscriptions that are not V1 are ignored.
            DataSubscriptionV1 p = subscription as DataSubscriptionV1;
            if (p == null)
                return;
            var pach = p.DataHead;
            // Keeps the low-byte subtype and sets the high byte to 0x03. For example, 0x0105
            // becomes 0x0305. The head is edited through a local and then assigned back to the
            // subscription.
            var stype = pach.OperCode & 0x00FF; // 低字节为子类型
            pach.OperCode = (ushort)(0x0300 | stype);
            p.DataHead = pach;

            p.UnSubscribeGroupId();
        }

        /// <summary>
        /// send a unsubscription request for jobs of subscription
        /// </summary>
        /// <param name="subscription"></param>
        public void SendPackAsync(DataSubscription subscription)
        {

            // Sends the subscription's own pack. The DataRequestV1 made here is never registered
            // as active, so no reply is awaited; it only carries the send times and the text for
            // DoRequested.
            var pack = subscription.ToBinaryPack();
            var request = new DataRequestV1();
            var packTimes = PackClient.SendPackAsync(pack);
            request.Status.BeforeSendDateTime = packTimes.BeforeSendDateTime;
            request.Status.AfterSendDateTime = packTimes.AfterSendDateTime;
            request.RequestString = subscription.SubscriptionString;
            DoRequested(request);

        }
        #endregion

        #region job management

        protected override DataSubscription MergeSubscription(DataSubscription user_subscription, DataSubscription server_subscription = null)
        {
            // Holding ActivePushJobLock keeps the job list from changing while the merge runs.
            lock (ActivePushJobLock)
            {
                var active_push_jobs = FindActivePushJobs(user_subscription.PushKey.SharedKey);
                // If no jobs remain for the shared key, the server subscription (if given),
                // otherwise the user subscription, is turned into an unsubscribe and returned.
                if (active_push_jobs == null || active_push_jobs.Count == 0)
                {
                    if (server_subscription != null)
                    {
                        UnSubscribeV1(server_subscription);
                        return server_subscription;
                    }
                    UnSubscribeV1(user_subscription);
                    return user_subscription;
                }

                // Otherwise a fresh subscription is built that carries the user's subscription
                // string and header parameters.
                DataSubscriptionV1 retval = new DataSubscriptionV1()
                {
                    SubscriptionString = user_subscription.SubscriptionString,
                    HeaderParams = user_subscription.HeaderParams
                };

                // merge push job and request subscription
                var user_active_request = user_subscription as DataSubscriptionV1;
                // The set collapses duplicate security codes across all remaining V1 jobs.
                var user_security_codes = new HashSet<string>();
                foreach (var job in active_push_jobs)
                {
                    // 合并证券代码到活跃订阅
                    var push_job = job.Subscription as DataSubscriptionV1;
                    if (push_job == null)
                        continue;
                    if (job.Subscription.PushKey.CounterDictionary.TryGetValue(WeldalioHelper.KV_IndexSecurityCodes, out var request_security_codes))
                    {
                        user_security_codes.UnionWith(request_security_codes);
                    }
                }
                if (user_security_codes.Count > 0)
                {
                    // Builds the text "<market>(A,B)\n" from the user subscription's market and
                    // the merged codes, so codes A and B give that form.
                    var ariane_string = user_active_request.SubscribeMarket.OldIdOrNewMarket + "(" + string.Join(",", user_security_codes) + ")\n";
                    retval.ParameterDictionary[WeldalioHelper.KV_IndexSecurityCodes] = ariane_string;
                }

                // update subscription group id
                var oper = retval.DataHead;
                // Only when the fresh head's subtype is 0 and a group ID exists does the whole
                // OperCode become that group ID. For example, group ID 0x0412 sets OperCode to
                // 0x0412.
                var stype = oper.OperCode & 0x00FF; // 低字节为子类型
                if (stype == 0 && retval.GetSubscribeGroupId(out var groupId))
                {
                    oper.OperCode = (ushort)groupId;
                }
                retval.DataHead = oper;

                return retval;
            }
        }

        #endregion

        #region IMessageHandler

        /// <summary>
        /// 处理订阅数据
        /// </summary>
        /// <param name="data_response"></param>
        protected override void ProcessPushAsync(DataResponse data_response)
        {
            //转码数据
            if (data_response is DataResponseV1 r)
            {
                // L2 pushes skip transcoding and go straight to job dispatch. TriggerEvent for
                // them is raised inside ProcessL2Data.
                if (r.IsL2PushData)
                {
                    ProcessL2Data(data_response);
                    return;
                }
                // Each record of the response is imported into the snapshot manager together with
                // the response's head key.
                var result = r.AsListDictionary();
                if (result.Any())
                {
                    result.ForEach((d) => ImportTranscodeData(d, r.BuildHeadKey()));
                }
            }

            // Responses that are not V1 skip transcoding but still raise the event.
            TriggerEvent(data_response);
        }

        #endregion

        #region l2

        protected void ProcessL2Data(DataResponse data_response)
        {
            var jobs = new List<DataPushJob>();
            // Matching jobs are copied under the lock, and the events are raised after it is
            // released, so handlers never run while the lock is held.
            lock (ActivePushJobLock)
            {
                // With no active jobs, this returns before raising any event.
                var active_push_jobs = FindActivePushJobs(data_response);
                if (active_push_jobs == null)
                    return;

                // 如果是订阅组订阅，则需要匹配证券代码
                if (data_response.PushKey.SubShareKey.Count > 0)
                {
                    // A non-empty sub-share key means a group subscription, so only the jobs whose
                    // codes match the push key receive the data. Otherwise every job receives it.
                    jobs.AddRange(active_push_jobs.FilterJobs(data_response.PushKey));
                }
                else
                {
                    jobs.AddRange(active_push_jobs);
                }
            }
            TriggerEvent(data_response);
            foreach (var j in jobs)
            {
                j.RaisePushedEvent(data_response);
            }
            // Reset runs after every job has handled the event, so the response is in its pushed
            // state only during those handler calls.
            data_response.Reset(); // 处理完成重置状态，防止多Job使用引用导致的数据状态问题
        }

        #endregion

        #region Quote Data

        private void ImportTranscodeData(Dictionary<QuoteField, object> quote_map, PackCounters pack)
        {
            // Records without a full code are dropped, because the security is derived from that
            // code.
            if (quote_map.TryGetValue(QuoteFields.full_code, out var comb_code))
            {
                var sec = Security.FromString(comb_code.ToString());
                SnapManager.Import(sec, quote_map, pack.LongValue, (uint)pack.ShortValue);
            }
        }

        #endregion

        #region Quote Snapshot

        /// <summary>
        /// Created on the first access to SnapManager.
        /// </summary>
        private SnapFluxManager _snap_mgr;

        private SnapFluxManager SnapManager
        {
            get
            {
                // Double-checked creation on the static _lock_flag. The inner check stops two
                // racing threads from both building a manager.
                if (_snap_mgr == null)
                {
                    lock (_lock_flag)
                    {
                        if (_snap_mgr == null)
                        {
                            // The session itself is passed as one of the constructor arguments.
                            _snap_mgr = new SnapFluxManager(
                                new PushService(new ProtocolLogger<PushService>()),
                                null,
                                this,
                                DataCenter.DataAccessor,
                                null,
                                new ProtocolLogger<SnapFluxManager>()
                            );
                            // The handler is attached once, when the manager is created.
                            _snap_mgr.TranscodeCompleted += OnSnapshotTranscodeCompleted;
                        }
                    }
                }

                return _snap_mgr;
            }
        }

        private void OnSnapshotTranscodeCompleted(TranscodeContext ctx, object input)
        {
            IReadOnlyList<DataPushJob> quote_jobs;
            lock (ActivePushJobLock)
            {
                // Jobs are looked up under the lock by a market key built from the transcoded
                // security's market. Transcoding runs after the lock is released.
                string ariane = string.Format(WeldalioHelper.KV_IndexMarkets_Fmt, ctx.Security.Market);
                quote_jobs = FindActivePushJobs(ariane);
            }

            if (quote_jobs != null && quote_jobs.Any())
            {
                quote_jobs.Transcode(ctx);
            }
        }

        #endregion

        #region Parse Weldalio Response V1

        public override DataResponse ParseResonse(IBinaryPack pack)
        {
            // The first parse covers the case where the body is used as it is.
            DataResponseV1 retval = new DataResponseV1();
            retval.FromBinaryPack(pack);

            var bodypack = retval.GetPacket().FullPack;
            if (bodypack != null)
            {
                unsafe
                {
                    fixed (byte* pPack = bodypack.FullBytes)
                    {
                        // Skips the fixed header length so the pointer and length describe the
                        // body alone.
                        int offset = GarvitiaBinaryPack.GarvitiaHead.Length;
                        byte* pszRespBody = pPack + offset;
                        int iLength = bodypack.FullBytesLength - offset;

                        //判断是否是行情推送信息
                        bool isServerPushAuto = PackMessage.IsUltiDataHeadValid(pszRespBody, (Int32)iLength);
                        // The valid data head check and the start marker check below together
                        // decide how the body is handled.
                        bool isServerPush = PackMessage.HasStartMarker(pszRespBody, (Int32)iLength);
                        // A valid data head goes straight to push handling. Otherwise, a body
                        // without the start marker, or one whose instance ID equals
                        // KV_InstID_PUSH, is treated as a reply and returned from the first parse.
                        if (!isServerPushAuto)
                        {
                            Int32 iKeyFlag;
                            // A failed parse leaves iKeyFlag at -1, which never equals
                            // KV_InstID_PUSH.
                            this.ParsePackServerPush(pszRespBody, iLength, out iKeyFlag);
                            if (!isServerPush || KV_InstID_PUSH == iKeyFlag)
                            {
                                Logger.Info("recvpack is by a request.", true);
                                this.FillResponsePack(pszRespBody, iLength, iLength);
                                return retval;
                            }
                        }
                        if (isServerPush)
                        {
                            byte[] dest;
                            // The push body is reassembled into dest. A non-empty dest replaces
                            // the pack body and the response is parsed again; an empty dest keeps
                            // the first parse.
                            bool isReady = DataResponseV1.ParsePackSynPush(pszRespBody, iLength, SupportPushVer, out dest);
                            if (dest.Length != 0)
                            {
                                bodypack.ImportBytes(dest);
                                retval.FromBinaryPack(bodypack);
                            }
                        }
                    }
                }
            }
            return retval;
        }

        private unsafe bool FillResponsePack(byte* _Resp, long _RespLength, long _RespTotalLength)
        {//处理服务器推送的除行情数据外的其他信息
            // Bodies of 4 bytes or fewer are skipped.
            if (_RespLength > 4)
            {
                byte* szResp = _Resp;
                // The first 6 bytes, or fewer when the input is shorter, are compared to the
                // server-push marker, so the marker is assumed to be 6 ASCII characters.
                string str_responsejson = Encoding.ASCII.GetString(_Resp, (int)Math.Min(6, _RespLength));
                bool IsServerPush = StringTable.GetString593().Equals(str_responsejson);
                if (IsServerPush)
                {
                    long c = 0;
                    // This scans to the first NUL. The text after it is decoded as GBK, using the
                    // count of bytes that remain after the NUL. The scan gives up, returning false,
                    // if no NUL is found within the length.
                    while ((*szResp++) != '\0')
                    {
                        c++;
                        if (c > _RespLength - 1)
                            return false;
                    }

                    // Worked example: length 20 with the NUL at index 6 leaves c at 6 and szResp
                    // just past the NUL, so 20 - 6 - 1 = 13 bytes are decoded.
                    var strResp = WeldalioHelper.GbkEncoding.GetString(szResp, (int)(_RespLength - c - 1));

                    Dictionary<string, FieldValue> respkv = new Dictionary<string, FieldValue>();
                    // Splits on commas, newlines, the Text51 separator and spaces, then keeps only
                    // entries that contain '='.
                    var arrKeyValuePair = strResp.Split(new string[] { ",", "\n", StringTable.Text51(), " " }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var entry in arrKeyValuePair)
                    {
                        var item = entry.Trim();
                        if (string.IsNullOrEmpty(item) || !item.Contains('='))
                            continue;
                        var kv = item.Split('=');
                        if (kv.Length < 2)
                            continue;
                        // The key is the text before the first '=' and the value is the text up to
                        // the next one, so "a=b=c" gives key a and value b. A later duplicate key
                        // overwrites an earlier one.
                        respkv[kv[0]] = new FieldValue(kv[1]);
                    }
                }
            }
            // Returns false on every path, including after parsing.
            return false;
        }


        private void SaveMarketInfoToFile(DataResponse resp)
        {
            DataResponseV1 respv1 = resp as DataResponseV1;
            // Only V1 responses that are not bad are considered.
            if (respv1 == null || respv1.IsBad)
                return;
            // Only instance ID 0 with a first-head subtype of 1 initializes market data. Other
            // responses are only logged.
            if (respv1.InstanceID == 0 && respv1.GetPacket().FirstHead().nSubType == 1)
            {
                // respv1 is typed DataResponseV1, so this calls the overload below rather than
                // recursing.
                SaveMarketInfoToFile(respv1);
            }
            Logger.Info(string.Format("提供了推送的行情快照数据:{0}-{1}", respv1.InstanceID, respv1.GetPacket().FirstHead().nSubType), true);
        }

        /// <summary>
        /// 用服务器市场信息初始化行情市场数据
        /// </summary>
        /// <param name="resp"></param>
        private void SaveMarketInfoToFile(DataResponseV1 resp)
        {
            // Only the first string of the response is used. An empty value leaves market data
            // untouched.
            var str = resp.AsListString().FirstOrDefault();
            if (string.IsNullOrEmpty(str))
                return;
            Logger.Debug("⾏情主站QuoteCodes信息:" + str, true);
            Logger.Info("Init WeldalioMarketInfo", true);
            // Marked as a Manual init source, unlike the call in GetInitialDataAsync, which passes
            // no source type.
            MarketDataService.Instance.InitializeFromString(str, MarketInitializedEventArgs.InitSourceType.Manual);
            Logger.Info("Init WeldalioMarketInfo Success.", true);
        }

        public override void NotifyResponse(DataResponse dataResponse)
        {
            // A response with no matching active request is treated as an unsolicited market-info
            // push.
            var request = FindActiveRequest(dataResponse);
            if (request == null)
            {
                SaveMarketInfoToFile(dataResponse);
                return;
            }

            // Responses that are not V1 are always treated as the last packet.
            bool isLastPacket = true;
            if (dataResponse is DataResponseV1 responseV1)
            {
                isLastPacket &= responseV1.IsLastPacket;
            }
            // The request is attached to every fragment, not only to the last one.
            dataResponse.Request = request;
            if (isLastPacket)
            {
                RemoveActiveRequest(request);
                // If fragments were buffered, the final packet is appended and all bodies are
                // merged in arrival order. For example, buffered F1 and F2 with final F3 give the
                // body F1+F2+F3.
                if (GetMultiResponseMap().TryRemove(dataResponse.InstanceID, out var multiResponseV1))
                {
                    multiResponseV1.Add(dataResponse as DataResponseV1);
                    dataResponse.FromBinaryPack(MergeMultiResponses(multiResponseV1));
                }
                request.Status.Response = dataResponse;
                // Releasing the event wakes the wait in SendRequestAsync.
                request.ResponsedEvent.Release();
            }
            else
            {
                // 分片包先缓存，等最后一个包到达后合并
                if (!GetMultiResponseMap().ContainsKey(dataResponse.InstanceID))
                {
                    // The first fragment for an instance creates the list, and later fragments
                    // append to it.
                    GetMultiResponseMap()[dataResponse.InstanceID] = new List<DataResponseV1>();
                }
                GetMultiResponseMap()[dataResponse.InstanceID].Add(dataResponse as DataResponseV1);
            }
        }
        #endregion

        #region ISubscriptionManager

        public IEnumerable<SubscriptionContext> GetSubscriptions(Security security)
        {
            // A single Quote context is the fallback when no job exists for the security's market.
            var default_contexts = new List<SubscriptionContext>() { new SubscriptionContext(DataType.Quote) };
            lock (ActivePushJobLock)
            {
                string ariane = string.Format(WeldalioHelper.KV_IndexMarkets_Fmt, security.Market);
                var quote_jobs = FindActivePushJobs(ariane);
                if (quote_jobs != null && quote_jobs.Any())
                {
                    return quote_jobs.BuildSubscriptionContexts(security);
                }
            }
            return default_contexts;
        }

        public bool IsSubscribed(Security security, DataType dataType)
        {
            // Reports every security and data type as subscribed.
            return true;
        }

        public IEnumerable<Security> GetSubscribedSecurities()
        {
            // Returns a new empty list on each call.
            return new List<Security>();
        }

        #endregion
    }
}
