/*
 * Acts as the single, process-wide notification client. It sends the push server list to
 * NetMqCenter, reports the login result to the UI thread as events, and turns incoming push
 * batches into NotifyData raised through NotificationManager.NotifyIncomeFirst. Start is called
 * with the account's servers; in debug mode, set by the config, it first adds a test server.
 * HandleNotificationReply parses the JSON array in a message's Protocol and dispatches each
 * accepted item on the UI dispatcher. Every item carries the message's push id, which SendReply
 * acknowledges once.
 */
using System;
using System.Collections.Generic;
using Weldalio.Sdk;
using System.Windows;
using Weldalio.Core;
using Weldalio.MqApi;
using Weldalio.Sdk.Misc;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using Jalsavan.Sdk;

namespace Weldalio.Common
{
    /// <summary>
    /// Reached through Current; the private constructor keeps other code from creating instances,
    /// though the Current setter can replace the shared one.
    /// </summary>
    public class NotificationClient
    {
        private static NotificationClient _Current;
        public static NotificationClient Current
        {
            get
            {
                // The first read creates the client, and its constructor reads
                // DataCenter.Current.ConfigXml, so that configuration must be loaded before this
                // getter is first used.
                if (_Current == null)
                {
                    _Current = new NotificationClient();
                }
                return _Current;
            }
            // Assigning replaces the shared instance; assigning null makes the next read build a
            // fresh one.
            set => _Current = value;
        }

        /// <summary>
        /// debug状态下测试服务器地址
        /// </summary>
        private ServerInfo _testinfo = null;
        /// <summary>
        /// Raised by HandleVerify on the UI thread: Offlined when verification fails, Onlined when
        /// it succeeds.
        /// </summary>
        public event EventHandler Offlined;
        public event EventHandler Onlined;

        /// <summary>
        /// 是否是debug模式
        /// </summary>
        public bool IsDebug { get; private set; }

        /// <summary>
        /// 账户所属的所有服务器列表
        /// </summary>
        private List<ServerInfo> _allInfos = new List<ServerInfo>();

        /// <summary>
        /// 当前连接的服务器
        /// </summary>
        private ServerInfo _currentServer = new ServerInfo();

        /// <summary>
        /// voyager push类型转化为hevo push类型
        /// </summary>
        public Dictionary<string, int> VoyagerTypesToWeldalio = new Dictionary<string, int>() {
                { "1", NotificationTypes.WeldalioPush },
                { "2", NotificationTypes.StockWarn },
                { "3", NotificationTypes.RealtimeAnalysis },
                { "4", NotificationTypes.TradeChance },
                { "5", NotificationTypes.SelfStockInfo },
                {"6",NotificationTypes.MustRead},
                {"7",NotificationTypes.HuaCode},
                {"8",NotificationTypes.FutureInformationPush },
                {"9",NotificationTypes.FutureCompanyNotice},
                {"10",NotificationTypes.CommunityMsg}
            };

        private NotificationClient()
        {
            // If the Debug or NotificationCenter element is missing, IsDebug stays false and
            // _testinfo stays null, so Start adds no test server.
            var debug = DataCenter.Current.ConfigXml.Element("Debug");
            if (debug == null)
                return;
            var notification = debug.Element("NotificationCenter");
            if (notification == null)
                return;
            // Only the exact text "true" turns debug on; "True" or "1" leaves it off.
            IsDebug = notification.Attribute("Debug").Value == "true";
            if (IsDebug)
            {
                // The Ip and Port attributes are kept as given, in a server flagged IsTestServer.
                string ip = notification.Attribute("Ip").Value;
                string port = notification.Attribute("Port").Value;
                _testinfo = new ServerInfo()
                {
                    Ip = ip,
                    Port = port,
                    IsTestServer = true
                };
            }
        }

        /// <summary>
        /// 登录后开始建立连接
        /// </summary>
        /// <param name="infos">账号下的所有服务器</param>
        public void Start(List<ServerInfo> infos)
        {
            // The test server is added to the caller's own list, which is then stored, so both the
            // caller and GetServerInfos see it.
            if (IsDebug)
            {
                // 调试模式下添加测试服务器地址
                infos.Add(_testinfo);
            }
            _allInfos = infos;

            // All servers go to the messaging layer in one InitConnect message whose body is the
            // serialized MessageServers.
            MessageServers servers = new MessageServers()
            {
                servers = infos
            };
            NetMqCenter.Instance.SendMessage(new MsgData(HelperMsgType.InitConnect, JsonHelper.SerializeObjectByModel(servers)));
        }

        /// <summary>
        /// 切换推送服务器
        /// </summary>
        /// <param name="info"></param>
        public void SwitchServer(ServerInfo info)
        {
            // This only asks the messaging layer to switch; the server recorded by
            // SetCurrentServer is left unchanged.
            MsgData data = new MsgData(HelperMsgType.Switch, JsonHelper.SerializeObjectByModel(info));
            NetMqCenter.Instance.SendMessage(data);
        }

        /// <summary>
        /// 设置当前的推送服务器
        /// </summary>
        /// <param name="info"></param>
        public void SetCurrentServer(ServerInfo info)
        {
            _currentServer = info;
        }

        /// <summary>
        /// 获取当前的推送服务器
        /// </summary>
        /// <returns></returns>
        public ServerInfo GetCurrentServer()
        {
            // Before any SetCurrentServer call, this returns the empty ServerInfo the field was
            // created with, not null.
            return _currentServer;
        }

        /// <summary>
        /// 获取账户的所有服务器地址
        /// </summary>
        /// <returns></returns>
        public List<ServerInfo> GetServerInfos()
        {
            // Returns the stored list itself rather than a copy, so changes made by a caller show
            // up here too.
            return _allInfos;
        }


        /// <summary>
        /// 发送回执
        /// </summary>
        /// <param name="data">推送</param>
        public void SendReply(NotifyData data)
        {
            // A push id of "none" marks a push that has already been acknowledged. The first call
            // sends an Ack with the id and then sets it to "none", so a second call for the same
            // NotifyData sends nothing.
            if (data.PushId != "none")
            {
                NetMqCenter.Instance.SendMessage(new MsgData(HelperMsgType.Ack, data.PushId));
                data.PushId = "none";
            }
        }

        /// <summary>
        /// 处理推送服务器登录的回调
        /// </summary>
        public void HandleVerify(bool sucess)
        {
            if (sucess)
            {
                // Dispatcher.Invoke runs the handlers synchronously on the UI thread, so the
                // calling thread waits until every subscriber returns.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Onlined?.Invoke(this, EventArgs.Empty);
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Offlined?.Invoke(this, EventArgs.Empty);
                });
            }
        }

        /// <summary>
        /// 处理推送服务器push消息回调
        /// </summary>
        /// <param name="replyData"></param>
        public void HandleNotificationReply(MessageData replyData)
        {
            bool ispopu;
            try
            {
                List<string> pushIds = new List<string>();

                // Server time is read once, before the loops, and compared with each item's
                // effectivetime to decide whether that item pops up.
                var ss = Weldalio.Sdk.NewProtocol.DataCenter.ServerTimeV2;

                // Every item in this message is tagged with the message's single push id, which
                // SendReply later acknowledges.
                var pushId = replyData.Pushid;
                pushIds.Add(pushId);

                var aid = replyData.Aid;

                // Protocol is expected to be a JSON array of push items. A parse failure, or an
                // item missing any field read below, throws into the catch. Items already
                // dispatched stay delivered, and the rest are dropped.
                JToken array = JToken.Parse(replyData.Protocol);
                ispopu = true;
                // Only aids 4001 and 4002 are handled; any other aid parses the array and delivers
                // nothing.
                if (aid == "4001")
                {
                    foreach (JToken item in array.Children())
                    {
                        var type = item["type"].ToString();
                        var title = item["title"].ToString();
                        var message = item["message"].ToString();
                        // Unlike the 4002 branch, 4001 links get the desktop_client view type
                        // fragment appended.
                        var url = item["url"].ToString() + "#view_type=desktop_client";
                        var imageurl = item["imageurl"].ToString();
                        var time = item["time"].ToString();

                        string ttttt = item["effectivetime"].ToString();
                        var pptime = NotificationManager.TimeSpanToDateTime(time);
                        long ckeck = 0;
                        DateTime dt = new DateTime();
                        // If effectivetime is not a whole number, dt stays default(DateTime), the
                        // earliest value, so server time is past it. For example, effectivetime
                        // "abc" gives ispopu false and the item shows without a popup.
                        if (long.TryParse(ttttt, out ckeck))
                        {
                            dt = converter.to_datetime(long.Parse(ttttt));
                        }
                        // ispopu is reset for each item, so only an item that is already effective
                        // (server time at or past its effectivetime) is delivered without a popup.
                        ispopu = true;
                        if(ss >= dt)
                        {
                            ispopu = false;
                        }


                        var validTime = item["validTime"].ToString();
                        var function = item["function"].ToString();
                        var expandFiled1 = item["expand1"].ToString();
                        var expandFiled2 = item["expand2"].ToString();
                        // Type "1" from the 4001 channel is treated as "8", so it maps to
                        // FutureInformationPush instead of WeldalioPush.
                        if (type == "1")
                            type = "8";
                        int messageType = GetType(type);
                        // On 4001, items of type None, StockWarn, TradeChance and SelfStockInfo
                        // are dropped; the 4002 branch drops only None.
                        if (messageType == NotificationTypes.None || messageType.Equals(NotificationTypes.StockWarn) || messageType.Equals(NotificationTypes.TradeChance) || messageType.Equals(NotificationTypes.SelfStockInfo))
                            continue;
                        NotifyData nofidata = new NotifyData(messageType, title, message, url, pptime.ToString(), pushId, validTime, function,
                                    expandFiled1, expandFiled2, false)
                        { ImgUrl = imageurl };
                        // Each item is raised on the UI thread through NotifyIncomeFirst. Invoke
                        // blocks until the handlers return, so items reach subscribers in array
                        // order.
                        Application.Current.Dispatcher.Invoke((Action)delegate
                        {
                            NotificationManager.NotifyIncomeFirst?.Invoke(this, new NotifyIncomeArgs()
                            {
                                data = nofidata,//原始推送数据
                                IsPopu = ispopu
                            });
                        });
                    }
                }
                else if (aid == "4002")
                {
                    foreach (JToken item in array.Children())
                    {
                        var type = item["type"].ToString();
                        var title = item["title"].ToString();
                        var message = item["message"].ToString();
                        var url = item["url"].ToString();
                        var imageurl = item["imageurl"].ToString();
                        var time = item["time"].ToString();
                        string ttttt = item["effectivetime"].ToString();
                        var pptime = NotificationManager.TimeSpanToDateTime(time);

                        long ckeck = 0;
                        DateTime dt = new DateTime();
                        if (long.TryParse(ttttt, out ckeck))
                        {
                            dt = converter.to_datetime(long.Parse(ttttt));
                        }
                        ispopu = true;
                        if (ss >= dt)
                        {
                            ispopu = false;
                        }


                        var validTime = item["validTime"].ToString();
                        var function = item["function"].ToString();
                        var expandFiled1 = item["expand1"].ToString();
                        var expandFiled2 = item["expand2"].ToString();
                        // The 4002 branch keeps the type as sent, so "1" maps to WeldalioPush
                        // here.
                        int messageType = GetType(type);
                        if (messageType == NotificationTypes.None)
                            continue;
                        NotifyData nofidata = new NotifyData(messageType, title, message, url, pptime.ToString(), pushId, validTime, function,
                        expandFiled1, expandFiled2, false)
                        { ImgUrl = imageurl };
                        Application.Current.Dispatcher.Invoke((Action)delegate
                        {
                            NotificationManager.NotifyIncomeFirst?.Invoke(this, new NotifyIncomeArgs()
                            {
                                data = nofidata,//原始推送数据
                                IsPopu = ispopu
                            });
                        });
                    }
                }

            }
            catch (Exception e)
            {
                // The log line records the aid, push id and raw Protocol so the failing message
                // can be traced.
                LogHelper.Quote.LogError($"HandleNotificationReply消息处理异常：{replyData.Aid},{replyData.Pushid},{replyData.Protocol}");
                APMLogger.AddQuoteExceptionAndLocal(e, "NotificationClient.HandleNotificationReply",e.ToString());
            }

        }

        /// <summary>
        /// Looks up the type text exactly, with keys "1" through "10". Anything else, such as "01"
        /// or "11", gives NotificationTypes.None, which both branches skip.
        /// </summary>
        private int GetType(string type)
        {
            if(VoyagerTypesToWeldalio.ContainsKey(type))
            {
                return VoyagerTypesToWeldalio[type];
            }
            return NotificationTypes.None;
        }
    }
}
