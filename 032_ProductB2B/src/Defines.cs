/*
 * Holds the B2B product's shared types: a history-trade reply shape, a trade-point collector, a
 * shortcut-key singleton, and the objects around intraday data pushes and requests. A request
 * wraps its payload together with a status record and a one-slot semaphore, so whoever handles the
 * reply can store the response and release a waiting sender. Responses are parsed from raw JSON,
 * and the request ID inside the reply is turned into an instance number. Push jobs relay responses
 * to subscribers, and the extension methods stop whole collections of jobs at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Input;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Product.B2B
{
    /// <summary>
    /// 历史成交资料C2返回值格式
    /// </summary>
    public class HistoryBtsReplyInfoB2B
    {
        [JsonPropertyName("errcode")]
        public string Errcode { get; set; }
        [JsonPropertyName("errmsg")]
        public string Errmsg { get; set; }
        [JsonPropertyName("Account")]
        public string Account { get; set; }
        [JsonPropertyName("Code")]
        public string Code { get; set; }
        [JsonPropertyName("marketid")]
        public string MarketId { get; set; }
        [JsonPropertyName("begindate")]
        public string BeginDate { get; set; }
        /// <summary>
        /// The property is named EndDate but binds to the JSON key lastdate, so both sides must
        /// change together.
        /// </summary>
        [JsonPropertyName("lastdate")]
        public string EndDate { get; set; }
    }
    /// <summary>
    /// 专门用于搜集成交点的数据源
    /// 定义：B2B特殊的成交点的定时刷新机制里本地用于搜集最新成交点的数据源
    /// </summary>
    public class TradePointCollect {
        /// <summary>
        /// Starts as an empty list, so a new collector never has a null Points; EndTime is not
        /// derived here and must be set by whoever fills the points.
        /// </summary>
        public List<TradePoint> Points { get; set; } = new();
        /// <summary>
        /// 每一个点都填充后，它里面的时间最大的那个值
        /// </summary>
        public DateTime EndTime { get; set; }
    }

    public class TradeShortcutKey
    {
        private static object _sync = new object();
        /// <summary>
        /// Volatile, so a thread that passes the unlocked null check sees a fully published
        /// instance.
        /// </summary>
        private static volatile TradeShortcutKey _Instanse;
        public static TradeShortcutKey Instanse
        {
            get
            {
                // Double-checked locking: the lock is taken only while no instance exists, and the
                // inner check stops two racing threads from each creating one.
                if (_Instanse == null)
                    lock (_sync)
                    {
                        if (_Instanse == null)
                            _Instanse = B2BProduct.InstanceFactory.CreateTradeShortcutKeyInstance();
                    }

                return _Instanse;
            }
        }
        /// <summary>
        /// 让[场景设定]的CTRL+ALT事件放到product去响应。因它需跳转到交易端清算界面，需trade_commands.instance
        /// </summary>
        public void ExcuteCtrlAltEvent(KeyEventArgs e)
        {
            //TradeCommands
            TradeCommandsB2B trade = trade_commands.instance as TradeCommandsB2B;
            // Returns silently when the current trade commands object is not the B2B kind.
            if (trade == null)
                return;

            //CTRL + D 跳转到交易端清算界面
            if (e.Key == Key.D)
            {
                // Only Key.D acts here and modifiers are not examined, so the caller decides that
                // Ctrl+Alt is held.
                GoToTradeClearancePage(trade);
            }

        }
        /// <summary>
        /// Sends a fixed menu code to the trade side; subclasses can override this to jump
        /// elsewhere.
        /// </summary>
        protected virtual void GoToTradeClearancePage(TradeCommandsB2B trade) { trade.SendJumpMenuToTrade("630"); }
    }

    /// <summary>
    /// WeldalioNext系统用于数据推送的通信线程对象
    /// 定义：与HevoNext服务端地址端口建立的socket线程和对象
    /// 说明：IsDestroy每当重建连接之前一定会置真，但是Session置假不可靠，在Pushed被清空前
    /// Session可能已经更新为新实例了
    /// </summary>
    public class IntradeDataPushJob
    {
        /// <summary>
        /// 推送事件委托
        /// </summary>
        public event PushedEventHandler Pushed;
        public string SharedKey { get; set; }
        public bool IsBad { get; set; }
        public IIntradeDataSession Session { get; set; }
        public void RaisePushedEvent(IntradeResponse data_response)
        {
            try
            {
                // If a subscriber throws, later subscribers in the invocation list are not called;
                // the exception is logged with SharedKey and not rethrown.
                if (this.Pushed != null)
                    this.Pushed(this, data_response);
            }
            catch (Exception exception)
            {
                Weldalio.Core.Protocols.Logger.Error($"【内嵌交易推送处理程序报错】pushKey:{SharedKey} Error Message {exception.Message}\\r\\n{exception.StackTrace}", true);
            }
        }
        /// <summary>
        /// 停止线程，并清空相关资源
        /// 需要释放的资源，不执行stop停止push线程，负责资源释放的get实例，本身也会监听断线然后释放资源，不能双重释放
        /// </summary>
        public void Stop()
        {
            // Without a session, only the handlers are cleared.
            if (this.Session != null)
                this.Session.StopPushJob(this);
            // Cleared after the session stops the job, so later RaisePushedEvent calls on this
            // object reach no subscriber.
            this.Pushed = null;
        }
    }
    /// <summary>
    /// WeldalioJob拓展
    /// </summary>
    public static class IntradePushJobsExtension
    {
        public static void Stop(this IEnumerable<IntradeDataPushJob> push_jobs)
        {
            // A null collection is a no-op; ToList takes a snapshot first, so the source is not
            // enumerated while each Stop runs.
            if (push_jobs != null)
                push_jobs.ToList().ForEach(job => job.Stop());
        }

        /// <summary>The quote push jobs of a trade panel (its securities' quotes), each stopped.</summary>
        public static void Stop(this IEnumerable<DataPushJob> push_jobs)
        {
            if (push_jobs != null)
                push_jobs.ToList().ForEach(job => job.Stop());
        }
    }
    /// <summary>
    /// WeldalioNext获取自身API报价的请求对象
    /// 定义：通过HevoNext系统区运维平台显式提供的API数据地址，向HevoNext主机获取API数据供区端使用
    /// 约束：WeldalioNext支持工作对象的池化资源管理，尤其是客户端程序的作为客户端强制提供数据服务。WeldalioNext会保持
    /// 连接不离线
    /// </summary>
    public class IntradeRequest
    {
        #region 非API字段

        /// <summary>
        /// 表示返回对象的指针，必须更新有效的指针，如果使用Post机制，必须在请求发送成功后马上获取Hwnd的值
        /// </summary>
        public int InstanceID { get; set; }
        public string ToJsonPack()
        {
            // Only RequestData is serialized, so non-API fields such as InstanceID never reach the
            // JSON, and null members are dropped.
            return JsonParser.Instanse.SerializeIgnoreNull(this.RequestData);
        }
        public IntradeRequestData RequestData { get; set; }

        #endregion
        public IntradeRequestStatus Status { get; } = new();
        /// <summary>
        /// Starts unsignaled with a maximum of one, so a waiter blocks until one Release; a second
        /// Release before any wait throws SemaphoreFullException.
        /// </summary>
        public System.Threading.SemaphoreSlim ResponsedEvent { get; } = new(0, 1);
        public IntradeRequest(IntradeRequestData requestData)
        {
            this.RequestData = requestData;
        }
    }
    /// <summary>
    /// Weldalio API返回值的对象描述头部信息
    /// 定义：描述100组成一个包返回的头数据体
    /// </summary>
    public class IntradeResponse
    {
        public IntradeRequest Request { get; set; }
        /// <summary>
        /// IsBad 表示此次请求的响应不可用（场景：json解析数据表为空，超时，推送队列满，Channel发送出错）
        /// </summary>
        public bool IsBad
        {
            get
            {
                // Any one of the four failure flags makes the response bad before the JSON is
                // looked at.
                if (this.IsTimeOutResponse || this.IsBadHwnd || this.IsSendFail || this.IsDisabled)
                    return true;
                if (string.IsNullOrEmpty(this.JsonData))
                    return true;
                return false;
            }
        }
        public int InstanceID { get; set; }
        public DateTime ReceiveTime { get; set; }
        public bool IsTimeOutResponse { get; set; }
        public bool IsBadHwnd { get; set; }
        public bool IsSendFail { get; set; }
        public bool IsDisabled { get; set; }


        public IntradeReply ResponseData { get; set; }
        /// <summary>
        /// 原始JSON数据包
        /// </summary>
        public string JsonData { get; set; }
        /// <summary>
        /// Null when ResponseData is null, for example after a failed parse.
        /// </summary>
        public IntradeReplyData? ResponseReplyData => ResponseData?.ReplyData;
        public void FromJsonPack(string json)
        {
            // Reset first so that a failed parse or a missing ID leaves 0 rather than a stale
            // value.
            this.InstanceID = 0;
            try {
                this.ResponseData = JsonParser.Instanse.DeserializeToStr<IntradeReply>(json);
                // A RequestID of "42" gives InstanceID 42; "0", "-3", "abc" or a missing ID leave
                // it at 0.
                if (int.TryParse(this.ResponseData?.ReplyData?.RequestID, out int IntradeID) && IntradeID > 0)
                    this.InstanceID = IntradeID;
                // Assigned only after deserialization succeeds, so a fresh response whose parse
                // throws keeps a null JsonData and reports IsBad.
                this.JsonData = json;
            }
            catch (Exception ex) {
                Weldalio.Core.Protocols.Logger.Error("FromJsonPack ERROR : " + ex.ToString() + " ERRORJSONDATA : " + json,true);
            }
        }
    }
    /// <summary>
    /// 请求数据包发送的信息
    /// </summary>
    public struct IntradeSendDataInfo
    {
        /// <summary>
        /// 发送是否成功的返回值
        /// </summary>
        public int SendDataResult { get; set; }
        /// <summary>
        /// 发送请求数据包前的本机时间
        /// </summary>
        public DateTime BeforeSendDateTime { get; set; }
        /// <summary>
        /// 发送请求数据包后的本机时间
        /// </summary>
        public DateTime AfterSendDateTime { get; set; }
    }
    /// <summary>
    /// WeldalioNext获取自身API报价的请求对象,它的状态（副本拷贝）
    /// 特技：每当原始Request对象被复用，Status_便会被重置
    /// </summary>
    public class IntradeRequestStatus
    {
        public IntradeResponse? Response { get; set; }
        /// <summary>
        /// IntradeSendDataInfo is a struct, so SendInfo must be replaced as a whole; assigning
        /// through it, as in Status.SendInfo.SendDataResult = x, does not compile.
        /// </summary>
        public IntradeSendDataInfo SendInfo { get; set; }
    }
}
