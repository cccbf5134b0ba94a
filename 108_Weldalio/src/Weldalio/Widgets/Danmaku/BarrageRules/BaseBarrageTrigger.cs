/*
 * Base for operations barrage triggers: each one fetches barrage items for its business key from a
 * remote recommendation endpoint, spreads each item's allowed showings at random times within its
 * start and end window, and raises SendBarrage on the UI dispatcher each time a timer fires.
 * Status starts as Unkonwn and becomes Ready after SetReady. RegisterBarrage then marks it
 * Complated, when the fetch fails or yields no items, or arms one one-shot timer per item and
 * marks it Running. The last owned timer to finish sets Complated. _timers is guarded by _lock
 * because timer callbacks run on pool threads.
 */
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Timers;

namespace Weldalio.Widgets.Danmaku.BarrageRules
{
    /// <summary>
    /// 运营弹幕触发规则基类
    /// </summary>
    abstract class BaseBarrageTrigger
    {
        public delegate void TriggerEventHandler(BarrageEventArgs e);

        /// <summary>
        /// One instance is raised per showing: the trigger's key plus the content, link URL and id
        /// of the item that fired.
        /// </summary>
        public class BarrageEventArgs : EventArgs
        {
            public string BussinessKey { get; set; }

            public string Content { get; set; }

            public string Url { get; set; }

            public string Id { get; set; }
        }

        /// <summary>
        /// 业务关键字
        /// 用于区分多套规则，比如大盘、个股
        /// 一套规则对应一个具体的业务以后出业务队列，使用不同的触发规则实现
        /// </summary>
        public string BusinessKey { get; private set; }

        /// <summary>
        /// 弹幕提示语
        /// </summary>
        public TriggerEventHandler SendBarrage;

        /// <summary>
        /// 弹幕触发Item集合
        /// </summary>
        protected List<BarrageItem> _barrageItems = null;

        /// <summary>
        /// 触发状态
        /// </summary>
        public BarrageTriggerStatus Status { get; protected set; }

        /// <summary>
        /// Holds one live timer per scheduled item; an entry leaves when its last delay fires or
        /// when UnregisterBarrage clears them all, and every change to the list happens under
        /// _lock.
        /// </summary>
        protected readonly System.Collections.Generic.List<Timer> _timers = new List<Timer>();

        /// <summary>
        /// Serialises list changes between the calling thread and timer callbacks, together with
        /// the Complated update made in those callbacks.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Starting as Unkonwn means RegisterBarrage does nothing until SetReady has been called.
        /// </summary>
        internal BaseBarrageTrigger(string businessKey)
        {
            BusinessKey = businessKey;
            Status = BarrageTriggerStatus.Unkonwn;
        }

        /// <summary>
        /// Old items are dropped and leftover timers stopped before the request, so a repeated call
        /// never leaves two sets of timers running; a failed fetch ends the round as Complated, a
        /// successful one hands over to SetTimers.
        /// </summary>
        public virtual async Task RegisterBarrage()
        {
            if (Status != BarrageTriggerStatus.Ready)
                return;

            _barrageItems = null;
            UnregisterBarrage();
            if (await RequestBarrageInfo())
            {
                SetTimers();
            }
            else
            {
                Status = BarrageTriggerStatus.Complated;
            }
        }

        /// <summary>
        /// 上下文管理，同一个时间只能有一个“主角”弹幕
        /// </summary>
        public virtual void SetReady()
        {
            // Stopping and disposing the running timers first means that making a trigger Ready
            // also ends its current round.
            if (Status == BarrageTriggerStatus.Running)
            {
                UnregisterBarrage();
            }
            Status = BarrageTriggerStatus.Ready;
        }

        /// <summary>
        /// 取消定时器
        /// </summary>
        protected virtual void UnregisterBarrage()
        {
            // Each timer is stopped, disposed and the list emptied inside the lock, so a callback
            // finishing at the same moment finds its timer either still owned or already gone.
            lock (_lock)
            {
                _timers.ForEach(t =>
                {
                    t.Stop();
                    t.Dispose();
                });
                _timers.Clear();
            }
        }

        /// <summary>
        /// 拉取运营位配置
        /// </summary>
        /// <returns></returns>
        protected virtual async Task<bool> RequestBarrageInfo()
        {
            // Any exception from building the request, the HTTP call or parsing is logged as a
            // warning and becomes false, so callers only ever see success or failure.
            try
            {
                var userid = Sdk.NewProtocol.CurrentToken.Info.UserID;
                // The extend value is the JSON of BarrageRequestExtend, for example
                // {"zbcode":"FSDD"} for the FSDD trigger.
                var extendJsonStr = System.Text.Json.JsonSerializer.Serialize(new BarrageRequestExtend() { ZbCode = BusinessKey });
                var exeVersion = Sdk.Util.AppHelpers.GetExeVersion();
                // The query carries the current user id, the executable version and the extend
                // JSON, plus fixed layout and type values.
                var requestUrl = $"https://ads.example/interface/ad/recommend?appid=1&userid={userid}&platform=pc_yuanhang&versionid={exeVersion}&width=1080&height=1920&adtype=pctimesharebarrage&extend={extendJsonStr}";

                var responseText = await Core.Globals.HttpGetStringAsync(requestUrl);
                var barrage = System.Text.Json.JsonSerializer.Deserialize<BarrageResponse>(responseText);
                // Success needs status_code 0 and at least one item; an empty list counts as
                // failure, which RegisterBarrage turns into Complated.
                if (barrage.IsSuccess && barrage?.Data?.Items != null && barrage?.Data?.Items.Count > 0)
                {
                    _barrageItems = barrage.Data.Items;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message + ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// 设置弹幕定时
        /// </summary>
        private void SetTimers()
        {
            // Null items mean no successful fetch, and in that case Status falls back to Unkonwn
            // rather than Complated.
            if (_barrageItems == null)
            {
                Status = BarrageTriggerStatus.Unkonwn;
                return;
            }
            foreach (var item in _barrageItems)
            {
                // Each item gets its own queue of delays; a window that is inverted or already
                // past, or a show count that is zero or unparsable, yields null and the item gets
                // no timer.
                var intervals = GetRandomInterval(item.StartTime, item.EndTime, item.FatigueDegree.ShowTimes);
                if (intervals == null || intervals.Count <= 0)
                {
                    continue;
                }
                // The callback closes over these locals and over the loop's item, which C# gives
                // each iteration separately, so every timer keeps its own item's values.
                var url = item.Link.Url;
                var content = item.Content;
                // AutoReset false makes the timer fire once per interval; the callback re-arms it
                // with the next dequeued delay, so successive showings follow the sorted random
                // times.
                var timer = new Timer
                {
                    AutoReset = false,
                    Interval = intervals.Dequeue(), // 下一次执行的时间间隔，以毫秒为单位
                };
                Logger.Debug("首次定时时间间隔：" + timer.Interval.ToString(), true);
                // Elapsed is raised on a thread-pool thread, so the event is marshalled to the
                // application's dispatcher with a blocking Invoke before any handler sees it.
                timer.Elapsed += (_, e) => // 执行定时任务
                {
                    Logger.Debug("触发一次随机运营弹幕定时 ：" + content, true);
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            SendBarrage?.Invoke(new BarrageEventArgs
                            {
                                BussinessKey = this.BusinessKey,
                                Content = content,
                                Url = url,
                                Id = item.Id
                            });
                        });

                    // After arming, the queue is read only from this timer's own callbacks, and
                    // each fresh delay counts from the moment of this showing.
                    if (intervals.Count > 0)
                    {
                        timer.Interval = intervals.Dequeue();
                        timer.Start();
                        Logger.Debug("更新定时时间间隔：" + timer.Interval.ToString(), true);
                    }
                    else
                    {
                        bool owned;
                        lock (_lock)
                        {
                            owned = _timers.Remove(timer);
                            // The last timer to finish marks the trigger Complated; a timer already
                            // cancelled by UnregisterBarrage leaves the status alone.
                            if (owned && _timers.Count == 0)
                            {
                                Status = BarrageTriggerStatus.Complated;
                            }
                        }
                        timer.Stop();
                        timer.Dispose(); // 释放Timer资源
                        Logger.Debug("本轮随机弹幕全送触发完成", true);
                    }
                };
                timer.Start(); // 启动定时器
                lock (_lock)
                {
                    _timers.Add(timer);
                }
            }
            // Running only when at least one item produced a timer; if every item was skipped, the
            // round is Complated at once.
            Status = _timers.Count > 0 ? BarrageTriggerStatus.Running : BarrageTriggerStatus.Complated;
        }

        /// <summary>
        /// 随机生成指定起始结束时间中标准出现次数的各次出现的时间间隔集合，过去时间不算
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private Queue<int>? GetRandomInterval(int start, int end, int count)
        {
            var now = GetNowTimestamp() + 60; // 补偿时间，避免计算出来的时间间隔为0s,或者负数，导致定时任务元素为0或者负数
            // Rejects an inverted window, a window that ends within a minute of the server time,
            // and a non-positive count.
            if (start >= end || now >= end || count <= 0)
            {
                return null;
            }

            Queue<int> intervals = new Queue<int>();
            Random random = new Random();

            var timestamps = new List<int>();
            for (int i = 0; i < count; i++)
            {
                // Random.Next never returns end, and draws before the padded now or equal to an
                // earlier draw are dropped, so the queue can hold fewer than count entries, even
                // none.
                int randomTimestamp = random.Next(start, end);
                if (randomTimestamp >= now && !timestamps.Contains(randomTimestamp))
                    timestamps.Add(randomTimestamp);
            }

            // Example: padded now 1060, window 1000 to 2000, count 3, draws 1500, 1200 and 1050.
            // The draw 1050 is dropped, the order becomes 1200, 1500, and the delays are
            // (1200-1060)*1000 = 140000 and (1500-1200)*1000 = 300000 ms.
            var ascOrder = timestamps.OrderBy(x => x).ToList();
            var preTime = now;
            foreach (var t in ascOrder)
            {
                // Each delay is the gap from the previous showing, not from now, because the timer
                // restarts after every firing; Math.Max turns a draw equal to the padded now into
                // a 1 second delay.
                var value = Math.Max(t - preTime, 1);
                // Seconds are turned into milliseconds for Timer.Interval in int arithmetic, so a
                // gap above 2147483 seconds exceeds the int range.
                intervals.Enqueue(value * 1000);
                preTime = t;
            }
            return intervals;
        }

        /// <summary>
        /// 当前服务时间得到秒时间戳
        /// </summary>
        /// <returns></returns>
        private int GetNowTimestamp()
        {
            // Server time minus the epoch converted to local time gives whole seconds since the
            // epoch, truncated by the int cast, and compared directly with the items' starttime
            // and endtime.
            var t = Core.DataCenter.Current.ServerTimeV2 - new DateTime(1970, 1, 1).ToLocalTime();
            return (int)t.TotalSeconds;
        }


        #region 运营弹幕响应数据结构

        /// <summary>
        /// 运营弹幕请求body里面的extend
        /// </summary>
        internal class BarrageRequestExtend
        {
            [JsonPropertyName("zbcode")]
            public string ZbCode { get; set; } = string.Empty;
        }

        /// <summary>
        /// 运营弹幕返回
        /// </summary>
        internal class BarrageResponse
        {
            [JsonPropertyName("status_msg")]
            public string StatusMessage { get; set; }

            [JsonPropertyName("status_code")]
            public int StatusCode { get; set; }

            /// <summary>
            /// Only status_code 0 counts as success; JsonIgnore keeps this computed flag out of
            /// serialisation.
            /// </summary>
            [JsonIgnore]
            public bool IsSuccess => StatusCode == 0;

            [JsonPropertyName("data")]
            public BarrageData Data { get; set; }
        }

        /// <summary>
        /// 运营弹幕返回值里的data
        /// </summary>
        internal class BarrageData
        {
            /// <summary>
            /// The item list is read from the key that equals the adtype value sent in the request.
            /// </summary>
            [JsonPropertyName("pctimesharebarrage")]
            public List<BarrageItem> Items { get; set; }
        }

        /// <summary>
        /// 弹幕定时器 每次生成的唯一数据结构
        /// </summary>
        internal class BarrageItem
        {
            /// <summary>
            /// 起始时间
            /// </summary>
            [JsonPropertyName("starttime")]
            public int StartTime { get; set; }

            /// <summary>
            /// 结束时间
            /// </summary>
            [JsonPropertyName("endtime")]
            public int EndTime { get; set; }

            [JsonPropertyName("id")]
            public string Id { get; set; }

            /// <summary>
            /// 标记是哪行业务
            /// </summary>
            [JsonPropertyName("zbcode")]
            public string ZbCode { get; set; }

            /// <summary>
            /// 跳转链接
            /// </summary>
            [JsonPropertyName("link")]
            public LinkInfo Link { get; set; }

            /// <summary>
            /// 出现频率
            /// </summary>
            [JsonPropertyName("fatiguedegree")]
            public FatigueDegree FatigueDegree { get; set; }

            /// <summary>
            /// 弹幕文本
            /// </summary>
            [JsonPropertyName("content")]
            public string Content { get; set; }
        }

        /// <summary>
        /// 弹幕跳转链接
        /// </summary>
        internal class LinkInfo
        {
            /// <summary>
            /// 跳转链接
            /// </summary>
            [JsonPropertyName("url")]
            public string Url { get; set; }

            /// <summary>
            /// 0表示当前窗口打开链接，1位其他窗口打开
            /// </summary>
            [JsonPropertyName("openType")]
            public int OpenType { get; set; }
        }

        /// <summary>
        /// 弹幕出现疲劳度
        /// </summary>
        internal class FatigueDegree
        {
            /// <summary>
            /// 出现频率，次数
            /// </summary>
            [JsonPropertyName("show")]
            public string ShowStr { get; set; }

            /// <summary>
            /// show arrives as text; null or non-numeric text gives 0, which GetRandomInterval
            /// rejects, so that item is never scheduled.
            /// </summary>
            [JsonIgnore]
            public int ShowTimes
            {
                get
                {
                    if (!int.TryParse(ShowStr, out int times))
                    {
                        return 0;
                    }
                    return times;
                }
            }
        }

        #endregion
    }
}
