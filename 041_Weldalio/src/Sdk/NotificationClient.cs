/*
 * Receives personalised push messages over the DataCenter connection and turns them into
 * notification-centre entries, stock-warning actions or Hua code handling. The constructor hooks
 * DataCenter's login, message and online/offline events and asks for the personalised channel
 * login. Each response is parsed as JSON by HandleNotificationReplyV2, which branches on the
 * message's appid and aid and hands each item to NotificationManager.NotifyIncomeFirst through the
 * dispatcher of the button given to Start. Start must therefore have run before any push reaches a
 * dispatch step. After a batch, the ids of the messages it took are sent back in one
 * acknowledgement.
 */
using Domain.Shared.Enum;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.StockWarn;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Weldalio.Context.Misc.NotificationTypes;
using static Weldalio.Sdk.Logs.LogNotification;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The constructor is private, so an instance comes only from the Current getter; a caller may
    /// also put another INotificationClient in Current's place.
    /// </summary>
    public class NotificationClient : INotificationClient
    {
        /// <summary>
        /// Stays null until Current is first read or assigned.
        /// </summary>
        private static INotificationClient _current = null;

        /// <summary>
        /// The getter creates the instance on first use. Creating it runs the constructor, which
        /// subscribes to DataCenter events and requests the channel login at once. Assigning null
        /// makes the next read build a new NotificationClient.
        /// </summary>
        public static INotificationClient Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new NotificationClient();
                }
                return _current;
            }
            set
            {
                _current = value;
            }
        }

        /// <summary>
        /// Serialises the feedback-log handling of aid 3001, so LogHandleAsync calls from
        /// overlapping push batches run one at a time.
        /// </summary>
        private readonly AsyncLock _threadAsyncLock = new();


        /// <summary>
        /// Set by Start. Only its Dispatcher is used: every UI-side step of a push is queued on it.
        /// </summary>
        System.Windows.Controls.Button _tag;//消息中心标签

        /// <summary>
        /// Order matters here. The login handler is attached before the first channel request, so a
        /// login reported later is still seen. The personalised-message handler is attached just
        /// after that request.
        /// </summary>
        private NotificationClient()
        {
            // servertags lists the tags of the logins that succeeded. A single event can match
            // both checks below, and then both run.
            DataCenter.Current.LoginSuccessed += (servertags) =>
            {
                // For the udns tag the channel is only logged in, without the preceding logout.
                if (servertags.Contains(serverTag))
                {
                    DataCenter.Current.RequestPersonalizedChannelLogin(true, Appid);
                }

                // For the main tag the channel is logged out and then in again, so the pushes
                // start over on the new connection. The market start time is taken from the server
                // clock at that moment.
                if (servertags.Contains(MainTag))
                {
                    DataCenter.Current.RequestPersonalizedChannelLogin(false, Appid);
                    DataCenter.Current.RequestPersonalizedChannelLogin(true, Appid);
                    Util.MarketInitial.Current.StartTime = DataCenter.Current.ServerTimeV2;
                }
            };
            // Requested at once as well, rather than waiting for the first LoginSuccessed event.
            DataCenter.Current.RequestPersonalizedChannelLogin(true, Appid);
            // Every personalised response arrives in OnResponsedEventHandle; only DataResponseV3
            // instances are processed there.
            DataCenter.Current.PersonalizedMessaged += OnResponsedEventHandle;
            // The pushes come over the core's connection, so the client is online while it is.
            DataCenter.Current.Onlined += () => RaiseOnUi(Onlined);
            // The delegate is read when the DataCenter event fires. A subscriber added after that
            // point is not called for that change, even if the call is still queued on the
            // dispatcher.
            DataCenter.Current.Offlined += () => RaiseOnUi(Offlined);
        }

        public event EventHandler Onlined;
        public event EventHandler Offlined;

        /// <summary>
        /// Calls the handler synchronously when there is no WPF application or the caller is
        /// already on its dispatcher thread. Otherwise it queues the call with BeginInvoke and
        /// returns without waiting.
        /// </summary>
        private void RaiseOnUi(EventHandler handler)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                handler?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                dispatcher.BeginInvoke(new Action(() => handler?.Invoke(this, EventArgs.Empty)));
            }
        }

        /// <summary>
        /// Changed only by SwitchServer; GetCurrentServer returns null until then.
        /// </summary>
        private ServerInfo _currentServer;

        /// <summary>
        /// Compared against the tags passed to LoginSuccessed to pick which channel requests to
        /// send.
        /// </summary>
        private const string serverTag = "udns";//使用udns的登录，获取未读信息总数
        /// <summary>
        /// The main tag makes the handler send logout then login, and record the market start time.
        /// </summary>
        private const string MainTag = "16";//使用16服务器连接长连接，获取消息推送

        /// <summary>
        /// 后期通过修改这个值，满足后面的推送功能需求
        /// </summary>
        public static string Appid { get; set; } = Helpers.GetSpecialConfig(Functions.Notification_Center, "") == "hevofuture" ? "43" : "33";

        /// <summary>
        /// 根据后台服务类型编号来返回前台类型
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, int> VoyagerTypesToWeldalio = new Dictionary<string, int>
        {
            {"1",WeldalioPush},
            {"2",NotificationTypes.StockWarn },
            {"3",RealtimeAnalysis},//个性化
            {"4",TradeChance},
            {"5",SelfStockInfo},
            {"6",MustRead},
            {"7",HuaCode },
            { "8",FutureInformationPush },//未来新闻
            {"9",FutureCompanyNotice },//未来公司公告
        };
        /// <summary>
        /// Keeps the button whose dispatcher the push handlers use. The resume task for pending
        /// diagnosis is started and its task discarded, so Start returns without waiting for it.
        /// </summary>
        public void Start(List<ServerInfo> infos, System.Windows.Controls.Button lab)
        {
            _tag = lab;
            _ = Logs.LogNotification.TryResumePendingBsDiagnosisTaskAsync();
        }

        /// <summary>
        /// Returns the ServerInfo last passed to SwitchServer, or null if it was never called.
        /// </summary>
        public ServerInfo GetCurrentServer()
        {
            return _currentServer;
        }

        /// <summary>
        /// Keeps the server as the current one and logs the personalised channel in again (out, then
        /// in, as at the main server's login), so the pushes start over from it.
        /// </summary>
        public void SwitchServer(ServerInfo info)
        {
            _currentServer = info;
            // The logout is sent first so that the login that follows opens a fresh subscription
            // under the same Appid.
            DataCenter.Current.RequestPersonalizedChannelLogin(false, Appid);
            DataCenter.Current.RequestPersonalizedChannelLogin(true, Appid);
        }

        /// <summary>
        /// 获取服务器标签
        /// </summary>
        /// <returns></returns>
        public List<ServerInfo> GetServerInfos()
        {
            return new List<ServerInfo>();
        }

        /// <summary>
        /// Builds one entry from the response header and its payload decoded as UTF-8 strings. The
        /// async handler's task is discarded, so this method returns before the push is processed,
        /// and errors raised inside that handler stay in its task rather than reaching this catch.
        /// </summary>
        private void OnResponsedEventHandle(DataResponse data_response)
        {
            try
            {
                // A response of any other type is ignored without logging.
                if (data_response is DataResponseV3 dataResponse)
                {
                    NotificationInfoItem entity = new NotificationInfoItem
                    {
                        Header = dataResponse.GetResponseInfo(),
                        Infos = dataResponse.AsStringList(System.Text.Encoding.UTF8),
                    };
                    _ = HandleNotificationReplyV2(entity);
                }

            }
            catch (Exception ex)
            {
                Logger.Error("消息中心解析异常：" + ex.Message, true);
            }
        }

        /// <summary>
        /// "none" marks an item that needs no acknowledgement or has already had one. After
        /// sending, the id is set to "none", so a second call sends nothing. Stock-warning entries
        /// are created with "none" and so are never acknowledged here.
        /// </summary>
        public void SendReply(INotifyData data)
        {
            if (data.PushId != "none")
            {
                DataCenter.Current.SendUpdateCheckStatus(data.PushId);
                data.PushId = "none";
            }
        }

        /// <summary>
        /// 处理所有消息应答
        /// </summary>
        /// <param name="str"></param>
        private async Task HandleNotificationReplyV2(NotificationInfoItem str)
        {
            // A login reply only produces a log line when errorcode is not "0"; a successful login
            // is silent.
            if (str.IsValueEqual("action", "login"))
            {
                if (!str.IsValueEqual("errorcode", "0"))
                {
                    Logger.Error("订阅失败", true);
                }
            }
            else if (str.IsValueEqual("action", "pushmsgs") && str.IsValueEqual("rettype", "json") && str.IsValueEqual("errorcode", "0"))
            {
                // Collects the id of each message accepted by either appid branch. The id is added
                // before the protocol is parsed, so a message whose items then fail is still
                // acknowledged.
                var pushids = new List<string>();
                // Only the first payload string is read; it must be a JSON object with a PushMsgs
                // array.
                var jar = JObject.Parse(str.Infos.First())["PushMsgs"];
                Logger.Prompt(jar.ToString(), true);
                // Read once per batch, so every item in the batch is compared against the same
                // server instant.
                DateTime servertime = NewProtocol.DataCenter.ServerTimeV2;
                // Each message has its own try, so a bad field skips only the rest of that message
                // and the loop moves on.
                foreach (var msg in jar)
                {
                    try
                    {
                        string appid = (msg["appid"]).ToString();//消息类型
                        // Both the appid and the Notification_Center config must agree. This
                        // matches how Appid is chosen, so messages for the other channel fall
                        // through to continue and are not acknowledged.
                        if (appid == "33" && Helpers.GetSpecialConfig(Functions.Notification_Center, "") != "hevofuture")
                        {
                            string comefrom = (msg["comefrom"]).ToString();//消息来源 自 新闻推送
                            string id = (msg["id"]).ToString();
                            pushids.Add(id);
                            string aid = (msg["aid"]).ToString();
                            string protocol = (msg["protocol"]).ToString();
                            var Items = JToken.Parse(protocol);
                            // Generic article pushes; the item's own type string picks the
                            // notification type through GetType.
                            if (aid == "1001")

                            {
                                foreach (var item in Items.Children())
                                {
                                    string type = (item["type"]).ToString();//消息类型 文章
                                    string title = (item["title"]).ToString();
                                    string mesage = (item["message"]).ToString();
                                    string url = (item["url"]).ToString();
                                    string imageurl = (item["imageurl"]).ToString();
                                    string time = (item["time"]).ToString();
                                    string effectivetime = (item["effectivetime"]).ToString();//弹出有效期
                                    DateTime time1 = NotificationManager.TimeSpanToDateTime(time);
                                    long effecttime = 0;
                                    // Stays DateTime.MinValue when effectivetime is missing or not
                                    // numeric. Then servertime >= MinValue holds, and such an item
                                    // never pops up.
                                    DateTime effectTime = new DateTime();
                                    if (long.TryParse(effectivetime, out effecttime))
                                    {
                                        effectTime = Misc.converter.to_datetime(long.Parse(effectivetime));
                                    }
                                    // Each item has its own flag, so only an item that is already
                                    // effective arrives without a popup.
                                    bool ispopu = true;
                                    if (servertime >= effectTime)
                                    {
                                        ispopu = false;
                                    }
                                    string validTime = (item["validTime"]).ToString();
                                    string function = (item["function"]).ToString();
                                    string expand1 = (item["expand1"]).ToString();
                                    string expand2 = (item["expand2"]).ToString();
                                    // A type string that is not in the mapping dictionary gives
                                    // None.
                                    var type1 = GetType(type);
                                    {
                                        // None is dropped here. StockWarn, TradeChance and
                                        // SelfStockInfo items are also skipped in this branch;
                                        // those types are produced by the 1004, 1002 and 1003
                                        // branches.
                                        if (type1 != None && (!type1.Equals(NotificationTypes.StockWarn) && !type1.Equals(TradeChance) && !type1.Equals(SelfStockInfo)))
                                        {
                                            // A Hua code item that should pop up goes to
                                            // HuaCodeManager instead of the message centre. One
                                            // whose effective time has passed falls to the else
                                            // branch and is stored as an ordinary entry.
                                            if (type1.Equals(NotificationTypes.HuaCode) && ispopu)
                                            {
                                                _tag.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    HuaCodeManager.instance.HandleHuaCode(mesage, true, false);
                                                }));
                                            }
                                            else
                                            {
                                                // The display time uses
                                                // NotifyData.TimeFormatProvider. validTime, function
                                                // and the two expand fields are passed through
                                                // unchanged.
                                                var nofidata = new NotifyData(type1, title, mesage, url, time1.ToString(NotifyData.TimeFormatProvider), id, validTime, function, expand1, expand2)
                                                {
                                                    ImgUrl = imageurl
                                                };
                                                _tag.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    // NotifyIncomeFirst may have no subscribers, hence
                                                    // the null-conditional call. nofidata is declared
                                                    // inside the loop, so each queued call carries its
                                                    // own item.
                                                    NotificationManager.NotifyIncomeFirst?.Invoke(this, new NotifyIncomeArgs() { data = nofidata, IsPopu = ispopu });//向消息中心添加消息
                                                }), System.Windows.Threading.DispatcherPriority.Normal);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (aid == "1002")//热点提醒

                            {
                                // Each item gets a fixed title and an empty url, and is always
                                // marked to pop up.
                                foreach (var arr in Items.Children())
                                {
                                    string title = "申购提醒";
                                    string mesage = (arr["text"]).ToString();
                                    string data = (arr["data"]).ToString();
                                    string url = "";
                                    // data is itself a JSON string, so it is parsed a second time
                                    // to read its time field.
                                    string time = ((JToken.Parse(data))["time"]).ToString();
                                    string time1 = "";
                                    long stime = 0;
                                    if (long.TryParse(time, out stime))
                                    {
                                        // If time is not numeric, time1 stays empty and the entry
                                        // shows no time.
                                        time1 = Misc.converter.to_datetime(long.Parse(time)).ToString(NotifyData.TimeFormatProvider);
                                    }
                                    // Created with no validTime, function or expand values, unlike
                                    // the 1001 and 1003 branches.
                                    var nofidata = new NotifyData(TradeChance, title, mesage, url, time1, id);
                                    _tag.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        NotificationManager.NotifyIncomeFirst?.Invoke(this, new NotifyIncomeArgs() { data = nofidata, IsPopu = true });//向消息中心添加消息
                                    }));
                                }
                            }
                            else if (aid == "1003")//自选股
                             {
                                foreach (var arr in Items.Children())
                                {
                                    string title = (arr["title"]).ToString();
                                    string mesage = (arr["message"]).ToString();
                                    string url = (arr["url"]).ToString();
                                    string time = (arr["time"]).ToString();
                                    string effectivetime = (arr["effectivetime"]).ToString();
                                    long time_long = 0;
                                    // Stays DateTime.MinValue when time is not numeric, so the
                                    // date check below is then always met.
                                    DateTime time1 = new DateTime();
                                    DateTime effectTime = new DateTime();
                                    if (long.TryParse(time, out time_long))
                                    {
                                        time1 = Misc.converter.to_datetime(long.Parse(time));
                                    }

                                    // time_long is reused only as the TryParse target; the value
                                    // is parsed again below.
                                    if (long.TryParse(effectivetime, out time_long))
                                    {
                                        effectTime = Misc.converter.to_datetime(long.Parse(effectivetime));
                                    }
                                    // Example: the server time is 10:00 on day D, effectTime is
                                    // 09:00 on D and time1 is on D, so the popup is suppressed. If
                                    // time1 were on D+1, the date check fails and the item still
                                    // pops up.
                                    bool ispopu = true;
                                    // Both conditions must hold to suppress the popup. The whole
                                    // date is compared, so an item from an earlier month also
                                    // counts as past.
                                    if(servertime >= effectTime && servertime.Date >= time1.Date)
                                    {
                                        ispopu = false;
                                    }
                                    string function = (arr["function"]).ToString();
                                    string expand1 = (arr["expand1"]).ToString();
                                    string expand2 = (arr["expand2"]).ToString();
                                    // Passes an empty validTime and tags the entry as
                                    // SelfStockInfo regardless of any type field in the item.
                                    var nofidata = new NotifyData(SelfStockInfo, title, mesage, url, time1.ToString(NotifyData.TimeFormatProvider), id,"", function, expand1, expand2);
                                    _tag.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        NotificationManager.NotifyIncomeFirst?.Invoke(this, new NotifyIncomeArgs() { data = nofidata, IsPopu = ispopu });//向消息中心添加消息
                                    }), System.Windows.Threading.DispatcherPriority.Normal);
                                }
                            }
                            else if (aid == "1004")//预警
                             {
                                // Unlike the other branches, the protocol here is read as a single
                                // object rather than a list of items.
                                Items = JToken.Parse(protocol);
                                Logger.Prompt("收到预警推送" + protocol, true);
                                var item = Items;
                                string name = (item["stockName"]).ToString();
                                // Runs before the UI work is queued. Its own try catches any
                                // failure, so a bad touchTime does not stop the warning.
                                this.UploadTrace(msg);
                                string market = (item["market"]).ToString();
                                string code = (item["stockCode"]).ToString();
                                string message = "--";
                                if (item["text"] != null)
                                {
                                    message = (item["text"]).ToString();
                                }

                                string addition = "";
                                if (item["addition"] != null)
                                {
                                    addition = (item["addition"]).ToString();
                                }
                                // market is an old-style market id, converted through
                                // Market.ParseFromOldID.
                                Security security = new(Market.ParseFromOldID(market), code);
                                // An async lambda passed as an Action runs fire-and-forget on the
                                // UI thread. The warning list is refreshed and the data feed
                                // restarted before the entry is raised, so listeners see the
                                // updated list.
                                _tag.Dispatcher.BeginInvoke(new Action(async () =>
                                {
                                    await WarnController.Instance.RefreshWarnMsgList();

                                    await WarnController.Instance.ReStartDataFeed();

                                    NotificationManager.NotifyIncomeFirst?.Invoke(this, new NotifyIncomeArgs()
                                    {
                                        data = new NotifyData(NotificationTypes.StockWarn, "", message, "", "", "none"),
                                        IsPopu = true
                                    });

                                    // The trigger and the flashing timer only run when something
                                    // is subscribed to WarnTriggered. The timer is started only if
                                    // it is not already running.
                                    if (WarnController.Instance.WarnTriggered != null)
                                    {
                                        WarnController.Instance.WarnTriggered(new AlertEventArgs(security, ImageType.Undefine));
                                        if (!WarnController.Instance.WarnFlashingTimer.Enabled)
                                        {
                                            WarnController.Instance.WarnFlashingTimer.Start();
                                        }
                                    }
                                    if (string.IsNullOrEmpty(addition) == false)
                                    {
                                        // addition is a JSON array of WeldalioWarnPushType values.
                                        // Alarm and OpenWindow are checked independently, so both
                                        // can fire.
                                        var list = JsonConvert.DeserializeObject<List<WeldalioWarnPushType>>(addition);
                                        if (list.Contains(WeldalioWarnPushType.Alarm))
                                        {
                                            WarnController.Instance.PlayAlarm();
                                        }
                                        if (list.Contains(WeldalioWarnPushType.OpenWindow))
                                        {
                                            // The window opens on the tab that GetInitShowTabType
                                            // returns for a null argument.
                                            var type = WarnController.Instance.GetInitShowTabType(null);
                                            var openWarnWindow = new StockWarnWindow
                                            {
                                                SelectedIndex = type,
                                            };
                                            openWarnWindow.Show();
                                        }
                                    }
                                }));
                            }
                            else if (aid == "2007")//策略
                             {
                                // Strategy pushes are always typed CeLueGC, without going through
                                // GetType or its type filter.
                                foreach (var item in Items.Children())
                                {
                                    string title = (item["title"]).ToString();
                                    string mesage = (item["message"]).ToString();
                                    string url = (item["url"]).ToString();
                                    string imageurl = (item["imageurl"]).ToString();
                                    string time = (item["time"]).ToString();
                                    string effectivetime = (item["effectivetime"]).ToString();
                                    long time_long = 0;
                                    string function = (item["function"]).ToString();
                                    DateTime time1 = new DateTime();
                                    if (long.TryParse(time, out time_long))
                                    {
                                        time1 = Misc.converter.to_datetime(long.Parse(time));
                                    }
                                    DateTime effectTime = new DateTime();
                                    if (long.TryParse(effectivetime, out time_long))
                                    {
                                        effectTime = Misc.converter.to_datetime(long.Parse(effectivetime));
                                    }
                                    bool ispopu = true;
                                    // As in the 1001 branch, an unparsable effectivetime leaves
                                    // MinValue, so the item never pops up.
                                    if (servertime >= effectTime)
                                    {
                                        ispopu = false;
                                    }
                                    // Only ImgUrl is set beyond the constructor's arguments;
                                    // validTime is empty and there are no expand fields.
                                    var nofidata = new NotifyData(CeLueGC, title, mesage, url, time1.ToString(NotifyData.TimeFormatProvider), id, "", function)
                                    {
                                        ImgUrl = imageurl
                                    };
                                    _tag.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        NotificationManager.NotifyIncomeFirst?.Invoke(this, new NotifyIncomeArgs() { data = nofidata, IsPopu = ispopu });//向消息中心添加消息
                                    }), System.Windows.Threading.DispatcherPriority.Normal);
                                }
                            }
                            else if (aid == "3001")//问题反馈后台回复
                             {
                                // The feedback context string gets the executable's version
                                // appended as Version=....
                                string specialInfo = Util.AppHelpers.GetFeedbackSpecialInfo() + $"Version={Core.Protocols.WeldalioHelper.GetExeVersion()}";
                                // This is the only await in the loop, so later messages in the
                                // batch, and the batch acknowledgement, wait until the log
                                // handling finishes.
                                using (await _threadAsyncLock.LockAsync())
                                {
                                    // Passes the parsed protocol, the raw message and the current
                                    // user's id to the log handler.
                                    await LogHandleAsync(Items, msg, NewProtocol.CurrentToken.Info.UserID, specialInfo);
                                }
                            }
                        }
                        else if (appid == "43"&& Helpers.GetSpecialConfig(Functions.Notification_Center, "")=="hevofuture")
                        {
                            // The same parsing as the appid-33 branch, for the other channel and
                            // only when the config selects it.
                            string comefrom = (msg["comefrom"]).ToString();//消息来源 自 新闻推送
                            string id = (msg["id"]).ToString();
                            pushids.Add(id);
                            string aid = (msg["aid"]).ToString();
                            string protocol = (msg["protocol"]).ToString();
                            var Items = JToken.Parse(protocol);
                            // Only aid 4001 is handled on this channel. The id of a message with
                            // any other aid has already been collected, so it is still
                            // acknowledged.
                            if (aid == "4001")//期货资讯推送

                            {
                                foreach (var item in Items.Children())
                                {
                                    string type = (item["type"]).ToString();//消息类型 文章
                                    string title = (item["title"]).ToString();//标题
                                    string mesage = (item["message"]).ToString();//副标题
                                    // Every url on this channel gets the desktop view suffix
                                    // appended.
                                    string url = (item["url"]).ToString()+ "#view_type=desktop_client";//url
                                    string imageurl = (item["imageurl"]).ToString();
                                    string time = (item["time"]).ToString();
                                    string effectivetime = (item["effectivetime"]).ToString();//弹出有效期
                                    DateTime time1 = NotificationManager.TimeSpanToDateTime(time);
                                    long effecttime = 0;
                                    DateTime effectTime = new DateTime();
                                    if (long.TryParse(effectivetime, out effecttime))
                                    {
                                        effectTime = Misc.converter.to_datetime(long.Parse(effectivetime));
                                    }
                                    bool ispopu = true;
                                    if (servertime >= effectTime)
                                    {
                                        ispopu = false;
                                    }

                                    string validTime = (item["validTime"]).ToString();
                                    string function = (item["function"]).ToString();
                                    string expand1 = (item["expand1"]).ToString();
                                    string expand2 = (item["expand2"]).ToString();
                                    // Type "1" from this channel is remapped to "8", so it maps to
                                    // FutureInformationPush instead of WeldalioPush.
                                    if (type=="1")//解决协议返回值的问题
                                    {
                                        // Example: an item of type "1" becomes "8", so GetType
                                        // returns FutureInformationPush rather than WeldalioPush.
                                        type = "8";
                                    }
                                    var type1 = GetType(type);
                                    {
                                        if (type1 != None && (!type1.Equals(NotificationTypes.StockWarn) && !type1.Equals(TradeChance) && !type1.Equals(SelfStockInfo)))
                                        {
                                            if (type1.Equals(NotificationTypes.HuaCode) && ispopu)
                                            {
                                                _tag.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    HuaCodeManager.instance.HandleHuaCode(mesage, true, false);
                                                }));
                                            }
                                            else
                                            {
                                                // The time here uses DateTime.ToString() with no
                                                // format provider, unlike the appid-33 branch.
                                                var nofidata = new NotifyData(type1, title, mesage, url, time1.ToString(), id, validTime, function, expand1, expand2)
                                                {
                                                    ImgUrl = imageurl
                                                };
                                                _tag.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    NotificationManager.NotifyIncomeFirst?.Invoke(this, new NotifyIncomeArgs() { data = nofidata, IsPopu = ispopu });//向消息中心添加消息
                                                }), System.Windows.Threading.DispatcherPriority.Normal);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                            continue;
                    }
                    catch (Exception ex)
                    {
                    }
                }
                string pushid = string.Empty;
                // A batch in which no message was accepted sends no acknowledgement at all.
                if (pushids.Count == 0)
                {
                    return;
                }
                // Example: ids "a1" and "b2" are sent as "a1,b2".
                pushid = string.Join(",", pushids);
                // Sends one acknowledgement for the whole batch, after every message has been
                // processed.
                DataCenter.Current.SendReplyPushMsgs(pushid);
            }
        }
        /// <summary>
        /// 第一次启动后 用户每次启动客户端，在启动5mins后，延迟时间大于30s上传全链路
        /// </summary>
        /// <param name="dataToken"></param>
        private void UploadTrace(Newtonsoft.Json.Linq.JToken dataToken)
        {
            // Any failure, including a missing or non-numeric touchTime, is logged as a warning
            // with its stack trace and otherwise ignored.
            try
            {
                var touchTime = (dataToken["protocol"]["touchTime"]).ToString();



                var starttime = WarnController.Instance.StartTime;
                var curTime = DataCenter.Current.ServerTimeV2;
                // Nothing is uploaded during the first 300 seconds after the warning controller's
                // start time. Example: start 09:00:00, now 09:04:59, that is 299 s, so it returns.
                if (curTime.Subtract(starttime).TotalSeconds < 300)
                {
                    return;
                }
                // touchTime is read as a Unix timestamp.
                DateTime touchtime = WeldalioHelper.UnixTimeStampToDateTime(long.Parse(touchTime));
                TimeSpan timeSpan = curTime.Subtract(touchtime);
                // Example: touched at 09:10:00 and received at 09:10:45 is 45 s, so a trace is
                // uploaded; a delay of exactly 30 s is not.
                if (timeSpan.TotalSeconds > 30)
                {

                    // The message text carries the raw touchTime and the measured delay.
                    TraceIDControl.Instance.AddTraceID("CloudWarnTouchMessage", 10000154, "云预警触发延时", "1051", "touchTime" + touchTime + "  timeSpan" + timeSpan.ToString());
                    Logger.Prompt("发现延迟云预警消息，已上传全链路" + touchTime + NewProtocol.CurrentToken.Info.UserID, true);
                }

            }
            catch (Exception ec)
            {
                Logger.Warning("捕捉延时预警时发生错误" + ec.StackTrace, true);
            }
        }
        /// <summary>
        /// 返回int类型  0默认  因为hevo一些是0 1 推送
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private int GetType(string type)
        {
            // Looks the type up in the dictionary of numeric type strings; any miss, including an
            // empty string, returns None.
            if (!VoyagerTypesToWeldalio.TryGetValue(type, out int _type))
            {
                return None;
            }
            return _type;
        }

        /// <summary>
        /// A new list in a fixed order on each call. HuaCode, StockWarn and the future-news types
        /// are not among these types.
        /// </summary>
        public List<int> GetNotificationSettingTypes()
        {
            return new List<int> { WeldalioPush, MustRead, RealtimeAnalysis, SelfStockInfo, TradeChance, CeLueGC };
        }

        public async Task BeforeOpenMessage(INotifyData data)
        {
        }
    }
}
