/*
 * Keeps a per-account store of stock recommendation batches, fetched as JSON over HTTP and
 * persisted as XML, and while the recommendation panel is closed runs a timed monitor that
 * announces tip messages through TipStateChanged. DoUpadate fetches a reply, TryPaseData turns it
 * into a batch of at most six new Shanghai/Shenzhen A-share stocks, and Save rewrites the whole
 * state file. Closing through IsOpen records the current trade date in UpdateTime and calls
 * StartMonitor, which waits on the dispatcher for a trading-day window, checks quotes through
 * RequestData and otherwise subscribes to pushes handled by DoSubScribeReply until StopPushJob
 * ends the window. Mode, UpdateTime, Tip, caches and push_jobs are shared by all of these; each
 * stage that advances Mode saves, and StopPushJob restarts the monitor for the next stage. The
 * list getters return data only on the thread that created the singleton.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.Operations.Defines;
using Weldalio.Table;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using System.Xml;

namespace Weldalio.Sdk.Managers
{
    /// <summary>
    /// 自选推荐管理器
    /// </summary>
    public class SelfStockRecommendMng
    {
        /// <summary>
        /// Single shared instance; constructing it runs Load, which reads the account's file
        /// through GetPath and may start the monitor, so first access needs a current token with
        /// account info.
        /// </summary>
        public static SelfStockRecommendMng Instance = new SelfStockRecommendMng();
        /// <summary>
        /// Handle of the latest dispatched monitor, replaced by each StartMonitor call; the IsOpen
        /// setter aborts it when the panel is opened.
        /// </summary>
        private DispatcherOperation MonitorOperation;
        /// <summary>
        /// Captured when the singleton is built; GetAllCodes, GetSecurities and GetAllSecurities
        /// compare against it and return an empty list on any other thread.
        /// </summary>
        private int MainThreadId = Thread.CurrentThread.ManagedThreadId;
        private SelfStockRecommendMng()
        {
            Load();
        }
        /// <summary>
        /// Built on each read from the current token's user id, so it follows whoever is logged in.
        /// </summary>
        private string Url { get { return $"http://ai.recommend.example/stockapi/recommend/{NewProtocol.CurrentToken.UserId}";  } }
        //模式：0=初始，1=第一次推荐，2=第一次推荐结束，3=第二次推荐，4=第二次轮训结束
        public int Mode { get; set;}
        /// <summary>
        /// 1、此状态改变时更新推荐栏的数据
        /// </summary>
        public bool isFirstLoaded = true;
        /// <summary>
        /// Raw open flag as loaded and saved; the monitor and StopPushJob read this field directly,
        /// while the IsOpen getter can still report closed before the first set.
        /// </summary>
        private bool _IsOpen = true;
        //是否开启
        public bool IsOpen { get {
                // Under a new user configuration the panel reads as closed until the first set
                // clears isFirstLoaded; otherwise it mirrors _IsOpen.
                return (!UserConfig.Current.is_new_config || !isFirstLoaded) && _IsOpen;
            } set {
                // The first set always runs the body, even with an unchanged value, so the initial
                // assignment persists state and raises OpenStateChanged once.
                if (_IsOpen != value || isFirstLoaded)
                {
                    isFirstLoaded = false;
                    _IsOpen = value;
                    OpenStateChanged?.Invoke(this, EventArgs.Empty);
                    // Closing the panel starts the monitor: Mode moves from 0 to 1, and the
                    // current Shanghai index trade date becomes UpdateTime, the day the monitor
                    // later compares against.
                    if (!_IsOpen)
                    {
                        if (Mode == 0)//第一次关闭时认为是第一次推荐，下次还是取消的话认为是第二次推荐
                        {
                            Mode = 1;
                        }
                        if (Mode < 4)//轮训还未结束
                        {
                            var tradedate = time_zone_market_info_service.instance.GetTradeDate(releated_securites.sh_index);
                            // An empty stored trade date means market info was not fetched yet;
                            // the request runs on the dispatcher and the setter returns early, so
                            // the final Save is skipped and the callback saves once a date is
                            // known.
                            if (string.IsNullOrEmpty(tradedate))
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
                                {
                                    var rsp_v2 = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(releated_securites.sh_index);
                                    time_zone_market_info_service.instance.SaveData(releated_securites.sh_index, rsp_v2.AsString());
                                    var tradedate = time_zone_market_info_service.instance.GetTradeDate(releated_securites.sh_index);
                                    if (!string.IsNullOrEmpty(tradedate))
                                    {
                                        // A failed parse leaves UpdateTime at 0, which makes the
                                        // monitor exit at its UpdateTime checks.
                                        int.TryParse(tradedate, out UpdateTime);
                                        Save();
                                        StartMonitor();
                                    }
                                }));
                                return;
                            } else {
                                int.TryParse(tradedate, out UpdateTime);
                                StartMonitor();
                            }
                        }
                    }
                    else {
                        // Opening the panel cancels monitoring: handlers are detached before the
                        // jobs are stopped, and Tip and UpdateTime reset so the next close starts
                        // from the current trade date. Mode is kept, so a later close resumes the
                        // stage sequence.
                        foreach (var push_job in push_jobs) {
                            push_job.Pushed -= DoSubScribeReply;  
                        }
                        push_jobs.Stop();
                        push_jobs.Clear();
                        Tip = string.Empty;
                        UpdateTime = 0;
                        // Only an operation still in the Executing state is aborted; one that has
                        // completed or is still pending is left as is.
                        if (MonitorOperation != null && MonitorOperation.Status ==  DispatcherOperationStatus.Executing)
                        {
                            MonitorOperation.Abort();
                        }
                    }
                    // Persists the open flag and Mode; UpdateTime is written only when the getter
                    // reports closed.
                    Save();
                }
            }
        }

        /// <summary>
        /// 2、此状态改变时更新推荐栏的数据
        /// </summary>
        public bool IsNeedShowEllipse = true;
        /// <summary>
        /// Recommendation batches keyed by the reply's time value; the largest key is the current
        /// batch used by GetSecurities and GetReason.
        /// </summary>
        private Dictionary<int, List<SelfStockRecommenItem>> caches = new Dictionary<int, List<SelfStockRecommenItem>>();
        /// <summary>
        /// Current tip text; StopPushJob fills in a generic tip only when this is empty, and
        /// reopening the panel clears it.
        /// </summary>
        public string Tip= string.Empty;
        /// <summary>
        /// Fields used for both the snapshot request in RequestData and the push subscription, and
        /// read back in the limit-up and rise checks.
        /// </summary>
        private List<QuoteField> req_fields = new List<QuoteField>() { 
            QuoteFields.security_name,//证券简称
            QuoteFields.upperlim,//涨停价(元)
            QuoteFields.latest,//现价(元)
            QuoteFields.rise_percentage,//张跌幅(%)
        };
        /// <summary>
        /// Live subscriptions created by RequestData; DoSubScribeReply treats an empty list as an
        /// already ended window.
        /// </summary>
        private List<DataPushJob> push_jobs = new List<DataPushJob>();
        /// <summary>
        /// Trade date as an int parsed from the market-info date string; the monitor keeps a copy
        /// when it starts and abandons a wait if this changes.
        /// </summary>
        public int UpdateTime;//推送日期
        public SecuritiesProtocol.SecuritiesStockRecommend UpDatas { get; set;}//推荐心跳的数据;
        /// <summary>
        /// Raised from the IsOpen setter on every set that runs its body.
        /// </summary>
        public EventHandler OpenStateChanged;//开关发生变化
        public EventHandler TipStateChanged;//提示发生变化
        /// <summary>
        /// Raised only through NotifySecuritiesChanged.
        /// </summary>
        public EventHandler SecuritiesChanged;//证券发生变化
        /// <summary>
        /// 轮询开始
        /// </summary>
        public void StartMonitor()
        {
            // The whole monitor is one async callback on the UI dispatcher. Each long wait is
            // followed by a check of UpdateTime against a snapshot, so a reopen, which resets it
            // to 0, or a handled push ends this run.
            MonitorOperation = Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                // With the recommended-stock operation switch off, nothing is scheduled and Mode
                // stays as it is.
                if (!await OperationSwitches.Instance.IsOpen("自选股推荐开关", OperationDefines.RecommendedStock, true))
                {
                    return;
                }
                // Lower bound for every computed delay, so a target time already passed gives a
                // 10-second wait instead of a negative value, which Task.Delay would reject.
                int delayConstTime = 1000*10;
                if (!_IsOpen)
                {
                    // Modes 1 and 2 watch a trading-day morning window for a quote event; both
                    // need a current batch and a saved trade date to proceed.
                    if (Mode==1|| Mode==2)
                    {
                        if (GetSecurities().Count == 0 || UpdateTime <= 0)
                        {
                            return;
                        }
                        // Refreshes today's market info so newdate reflects the current trading
                        // day rather than the stored one.
                        var rsp_v2 = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(releated_securites.sh_index);
                        time_zone_market_info_service.instance.SaveData(releated_securites.sh_index, rsp_v2.AsString());
                        var newdate = time_zone_market_info_service.instance.GetTradeDate(releated_securites.sh_index);
                        var LogUpdateTime = UpdateTime;
                        DateTime endTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 10,0, 0);
                        // A newer trade date that is today with 10:00 already passed means the
                        // window was missed: after 10 seconds the generic tip for the current mode
                        // is shown and Mode advances without any quote check.
                        if (newdate != UpdateTime.ToString() && DateTime.Now > endTime && DateTime.Now.ToString("yyyyMMdd") == newdate)
                        {
                            await Task.Delay(10000);
                            Tip = Mode == 1 ? "这里又有新的股票推荐啦~" : "这里有18支股票战法哟~";
                            int.TryParse(newdate, out UpdateTime);
                            TipStateChanged?.Invoke(this, EventArgs.Empty);
                            Mode++;
                            Save();
                        }
                        else if (newdate == UpdateTime.ToString() || DateTime.Now.ToString("yyyyMMdd") != newdate)
                        {
                           // Same trade date or a date that is not today: waits day by day for a
                           // new trading day, at most 11 rounds, sleeping until tomorrow 9:30 each
                           // round and breaking once the refreshed trade date is new and equals
                           // today.
                           for(int index=0;;index++)
                           {
                                // Also leaves when another path has moved Mode out of 1..2 or
                                // cleared UpdateTime.
                                if (index >= 11 || Mode == 0 || Mode > 2 || UpdateTime == 0)
                                {
                                    return;
                                }
                                await Task.Delay(10 * 1000);//防止中间改变了交易天，协议未更新
                                if (LogUpdateTime!=UpdateTime)
                                {
                                    return;
                                }
                                Logger.Info("开始监控", true);
                                // Tomorrow at 9:30; at 15:00 the wait is 18.5 hours, and just
                                // after midnight it is over 33 hours, so each round spans a
                                // calendar day.
                                DateTime nextDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0);
                                nextDate = nextDate.AddDays(1);
                                if (nextDate< DateTime.Now)
                                {
                                    return;
                                }
                                var nextTimeSpan = nextDate - DateTime.Now;
                                await Task.Delay(Math.Max((int)nextTimeSpan.TotalMilliseconds, delayConstTime));
                                if (LogUpdateTime != UpdateTime)
                                {
                                    return;
                                }
                                var otherrsp_v2 = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(releated_securites.sh_index);
                                time_zone_market_info_service.instance.SaveData(releated_securites.sh_index, otherrsp_v2.AsString());
                                newdate = time_zone_market_info_service.instance.GetTradeDate(releated_securites.sh_index);
                                if (newdate != UpdateTime.ToString() && DateTime.Now.ToString("yyyyMMdd") == newdate)
                                {
                                    break;
                                }
                           }
                           // On the new trading day 10:00 again ends the window; RequestData
                           // checks quotes once and otherwise leaves subscriptions running until
                           // then.
                           endTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 10, 0, 0);
                            if(await RequestData())
                            {
                                // RequestData already advanced Mode and saved; storing newdate
                                // marks this trading day as handled.
                                int.TryParse(newdate, out UpdateTime);
                                Save();
                                return;
                            }
                            var timespan = endTime - DateTime.Now;
                            if (endTime < DateTime.Now)
                            {
                                return;
                            }
                            // Waits out the rest of the window; if no push was handled meanwhile,
                            // StopPushJob ends the window, advances Mode and restarts the monitor.
                            await Task.Delay(Math.Max((int)timespan.TotalMilliseconds, delayConstTime));
                            if (LogUpdateTime != UpdateTime)
                            {
                                return;
                            }
                            StopPushJob();
                        }
                        else 
                        {
                            // New trade date is today and it is not past 10:00, so the window is
                            // 9:30 to 10:00 today.
                            DateTime time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 30, 0);
                            // Inside the window the check starts after 10 seconds; before 9:30 the
                            // other branch first sleeps until the window opens.
                            if (DateTime.Now >= time && DateTime.Now < endTime)
                            {
                                await Task.Delay(10000);
                                if (await RequestData())
                                {
                                    int.TryParse(newdate, out UpdateTime);
                                    Save();
                                    return;
                                }
                                var timespan = endTime - DateTime.Now;
                                await Task.Delay(Math.Max((int)timespan.TotalMilliseconds, delayConstTime));
                                if (LogUpdateTime != UpdateTime)
                                {
                                    return;
                                }
                                StopPushJob();
                            }
                            else {
                                // For example at 9:00 this waits 30 minutes, then checks quotes
                                // and waits on to 10:00.
                                var timespan = time - DateTime.Now;
                                await Task.Delay(Math.Max((int)timespan.TotalMilliseconds, delayConstTime));
                                if (await RequestData())
                                {
                                    int.TryParse(newdate, out UpdateTime);
                                    Save();
                                    return;
                                }
                                timespan = endTime - DateTime.Now;
                                await Task.Delay(Math.Max((int)timespan.TotalMilliseconds, delayConstTime));
                                if (LogUpdateTime != UpdateTime)
                                {
                                    return;
                                }
                                StopPushJob();
                            }
                        }
                    }
                    else if (Mode == 3)
                    {
                        // Mode 3 waits for a fixed deadline after the stored trade date, then
                        // shows the final tip and ends the sequence at Mode 4.
                        int LogUpdateTime = UpdateTime;
                        if (LogUpdateTime <= 0)
                        {
                            return;
                        }
                        // UpdateTime is read as yyyyMMdd: dividing by 10000 gives the year, by 100
                        // then modulo 100 the month, modulo 100 the day; the deadline is 9:40 five
                        // calendar days later.
                        DateTime endTime = new DateTime(UpdateTime / 10000, UpdateTime/100%100, UpdateTime % 100, 9,40, 0);
                        endTime = endTime.AddDays(5);
                        // A deadline already passed raises the tip after 10 seconds with no
                        // snapshot check.
                        if (DateTime.Now >= endTime)
                        {
                            await Task.Delay(10000);
                            Tip = "抓紧~最后一波上车机会!";
                            TipStateChanged?.Invoke(this, EventArgs.Empty);
                        }
                        else {
                            await Task.Delay(Math.Max((int)(endTime - DateTime.Now).TotalMilliseconds, delayConstTime));
                            if (LogUpdateTime != UpdateTime)
                            {
                                return;
                            }
                            Tip = "抓紧~最后一波上车机会!";
                            TipStateChanged?.Invoke(this, EventArgs.Empty);
                        }
                        // Reached only after the tip was raised; an UpdateTime change during the
                        // wait returns earlier and leaves Mode at 3.
                        Mode = 4;
                        Save();
                    }
                }
            }));
        }
        /// <summary>
        /// Checks latest quotes for every cached recommendation, not only the newest batch. A
        /// limit-up on any stock wins over a rise above 5 percent on another; a hit sets Tip,
        /// advances Mode, saves and returns true. Without a hit it subscribes to pushes and returns
        /// false, as it also does when a step throws.
        /// </summary>
        private async Task<bool> RequestData()
        {
            List<Security> securities = GetAllSecurities();
            try
            {
                var weidgetrsp = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, req_fields);
                var rsp = new RealtimeReplyDataWithCache(weidgetrsp, securities, req_fields);
                foreach (var item in rsp.Data)
                {
                    var latest = item.Value[QuoteFields.latest].ValueAsDouble();
                    var upperlim = item.Value[QuoteFields.upperlim].ValueAsDouble();
                    // Limit-up is a latest price equal to the upper limit price.
                    if (latest == upperlim&&!double.IsNaN(latest))
                    {
                        Tip = $"历史推荐的{item.Value[QuoteFields.security_name].ToString()}涨停拉！~" ;
                        TipStateChanged?.Invoke(this, EventArgs.Empty);
                        Mode++;
                        Save();
                        return true;
                    }
                }
                foreach (var item in rsp.Data)
                {
                    double rise_percentage = item.Value[QuoteFields.rise_percentage].ValueAsDouble();
                    // Strictly above 5 percent; F2 prints two decimals, so 6.5 shows as 6.50.
                    if (rise_percentage>5)
                    {
                        Tip = $"历史推荐的{item.Value[QuoteFields.security_name].ToString()}大涨{rise_percentage.ToString("F2")}%啦！~";
                        TipStateChanged?.Invoke(this, EventArgs.Empty);
                        Mode++;
                        Save();
                        return true;
                    }
                }
                // Invalid securities are dropped before subscribing; each job reports to
                // DoSubScribeReply and is kept in push_jobs so StopPushJob or reopening can detach
                // and stop it.
                var Pushedrsps = NewProtocol.DataCenter.SubscribeRealtimeV2(securities.Where(item => !Security.IsNullOrBad(item)), req_fields);
                foreach (var Pushedrsp in Pushedrsps)
                {
                    Pushedrsp.Pushed += DoSubScribeReply;
                }
                push_jobs.AddRange(Pushedrsps);
            }
            catch (Exception e)
            {
                // Failures are reported to the APM center and return false, the same as no hit.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo {  WidgetName = nameof(SelfStockRecommenItem), Business = nameof(RequestData) }, e);
            }
            return false;
        }
        /// <summary>
        /// Scans a pushed update in order; the first security at limit-up, or else above a 5
        /// percent rise, schedules one UI-thread action and ends the scan. That action sets
        /// UpdateTime to the current trade date, sets Tip and calls StopPushJob, which advances
        /// Mode while closed.
        /// </summary>
        public void DoSubScribeReply(DataPushJob push_job, DataResponse rsp_v2)
        {
            (rsp_v2 as DataResponseV2).AsPushChanged();
            var data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, req_fields);
            foreach (var security_data in data.data)
            {
                Security security = (Security)security_data[QuoteFields.full_code];
                // Fields absent from this push read as NaN, so the comparisons below fail for
                // them.
                var latest = security_data.ContainsKey(QuoteFields.latest) ? security_data[QuoteFields.latest].ValueAsDouble() : double.NaN;
                var upperlim = security_data.ContainsKey(QuoteFields.upperlim) ? security_data[QuoteFields.upperlim].ValueAsDouble() : double.NaN;
                if (latest == upperlim && !double.IsNaN(latest))
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Several pushes can queue actions before the first runs; once StopPushJob
                        // clears push_jobs the later ones return here, so Mode advances only once.
                        if (push_jobs.Count == 0)
                        {
                            return;
                        }
                        // Changing UpdateTime here makes the monitor's snapshot check fail after
                        // its window wait, so it does not call StopPushJob a second time.
                        int.TryParse(time_zone_market_info_service.instance.GetTradeDate(releated_securites.sh_index), out UpdateTime);
                        // Falls back to a generic wording when the push carried no security name.
                        Tip = security_data.TryGetValue(QuoteFields.security_name, out var name)? $"历史推荐的{name}涨停拉！~":"历史推荐的股票涨停拉！~";
                        TipStateChanged?.Invoke(this, EventArgs.Empty);
                        StopPushJob();
                    }));
                    return;
                }
                var rise_percentage = security_data.ContainsKey(QuoteFields.rise_percentage) ? security_data[QuoteFields.rise_percentage].ValueAsDouble() : double.NaN;
                if (rise_percentage > 5)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (push_jobs.Count == 0)
                        {
                            return;
                        }
                        int.TryParse(time_zone_market_info_service.instance.GetTradeDate(releated_securites.sh_index), out UpdateTime);
                        if (security_data.ContainsKey(QuoteFields.security_name))
                        {
                            Tip = $"历史推荐的{security_data[QuoteFields.security_name].ToString()}大涨{rise_percentage.ToString("F2")}%啦！~";
                        }
                        else {
                            Tip = $"历史推荐的股票大涨{rise_percentage.ToString("F2")}%啦！~";
                        }
                        TipStateChanged?.Invoke(this, EventArgs.Empty);
                        StopPushJob();
                    }));
                    return;
                }
            }
        }
        /// <summary>
        /// Ends the current watch window. While closed, a generic tip is raised only if no tip is
        /// pending and the trade date has moved past UpdateTime, and Mode advances by one;
        /// UpdateTime then becomes the trade date, state is saved and the monitor restarts before
        /// the subscriptions are detached and stopped.
        /// </summary>
        private void StopPushJob()
        {
            var tradedate = time_zone_market_info_service.instance.GetTradeDate(releated_securites.sh_index);
            if (!_IsOpen)
            {
                if (string.IsNullOrEmpty(Tip) && tradedate != UpdateTime.ToString())
                {
                    Tip = Mode == 1 ? "这里又有新的股票推荐啦~" : "这里有18支股票战法哟~";
                    int.TryParse(tradedate, out UpdateTime);
                    TipStateChanged?.Invoke(this, EventArgs.Empty);
                }
                // Advances even without a tip, so a Mode 1 window with no quote event still leads
                // to Mode 2.
                Mode += 1;
            }
            int.TryParse(tradedate, out UpdateTime);
            Save();
            // Restarting here chains the stages: Mode 2 gets another trading-day window and Mode 3
            // its fixed deadline.
            StartMonitor();
            foreach (var push_job in push_jobs)
            {
                push_job.Pushed -= DoSubScribeReply;
            }
            push_jobs.Stop();
            push_jobs.Clear();
        }
        /// <summary>
        /// 3、推荐的证券发生变化
        /// </summary>
        public DateTime DoUpdateTime;
        /// <summary>
        /// Raises SecuritiesChanged for listeners; storing a batch in TryPaseData does not raise it
        /// by itself.
        /// </summary>
        public void NotifySecuritiesChanged()
        {
            SecuritiesChanged?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Restores the open flag, ellipse flag, Mode and UpdateTime from root attributes and one
        /// batch per Recommend element. Values other than exactly "true" read as false; an
        /// unparsable Mode keeps the previous value and an unparsable time skips the batch. Any
        /// exception is reported and stops loading, which also skips starting the monitor.
        /// </summary>
        private void Load()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                string path = GetPath();
                if (File.Exists(path))
                {
                    doc.Load(path);
                    //hevo节点
                    XmlNode weldalioNode = doc.SelectSingleNode("/weldalio");
                    if (weldalioNode != null)
                    {
                        //Save
                        var isOpenAttribute = weldalioNode.Attributes["IsOpen"];
                        if (isOpenAttribute != null)
                        {
                            _IsOpen = isOpenAttribute.Value == "true";
                        }

                        //提示框
                        var ShowEllipseAttribute = weldalioNode.Attributes["ShowEllipse"];
                        if (ShowEllipseAttribute != null)
                        {
                            IsNeedShowEllipse = ShowEllipseAttribute.Value == "true";
                        }

                        //更新时间
                        var modeAttribute = weldalioNode.Attributes["Mode"];
                        if (modeAttribute != null)
                        {
                            var mode = 0;
                            if (int.TryParse(modeAttribute.Value, out mode))
                            {
                                Mode = mode;
                            }
                        }

                        //更新时间
                        var UpdateTimeAttribute = weldalioNode.Attributes["UpdateTime"];
                        if (UpdateTimeAttribute != null)
                        {
                            // A failed parse sets UpdateTime to 0.
                            int.TryParse(UpdateTimeAttribute.Value, out UpdateTime);
                        }
                    }
                    var Recommends = doc.SelectNodes("/weldalio/Recommend").Cast<XmlNode>();
                    foreach (var recommend in Recommends)
                    {
                        //日期节点
                        var timeAttribute = recommend.Attributes["time"];
                        if (timeAttribute != null)
                        {
                            var time = 0;
                            if (int.TryParse(timeAttribute.Value, out time))
                            {
                                var items = new List<SelfStockRecommenItem>();
                                // Each child needs Code and tags attributes; a missing one throws
                                // and ends the whole load.
                                foreach (XmlNode node in recommend.ChildNodes)
                                {
                                    //证券代码
                                    var codeAttribute = node.Attributes["Code"];
                                    var tagsAttribute = node.Attributes["tags"];
                                    SelfStockRecommenItem item = new SelfStockRecommenItem();
                                    item.Code = Security.FromString(codeAttribute.Value);
                                    // Tags were saved comma-joined, so they come back split on
                                    // commas.
                                    item.Tags = tagsAttribute.Value.Split(',').ToList();
                                    items.Add(item);
                                }
                                // Empty batches are not cached, matching TryPaseData, which never
                                // stores one.
                                if (items.Count>0)
                                {
                                    caches[time] = items;
                                }
                            }
                        }
                    }
                }
                // A closed panel with stages left resumes monitoring at startup from the saved
                // Mode and UpdateTime.
                if (!_IsOpen&&Mode < 4)
                {
                    StartMonitor();
                }
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(SelfStockRecommenItem), Business = nameof(Load) }, e);
            }
        }

        /// <summary>
        /// Rewrites the whole file from memory on each call, in the layout Load reads.
        /// </summary>
        private void Save()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                if (doc != null)
                {
                    //weldalio
                    XmlElement weldalioNode = doc.CreateElement("weldalio");
                    doc.AppendChild(weldalioNode);

                    //IsOpen
                    XmlAttribute isOpenAttribute = doc.CreateAttribute("IsOpen");
                    isOpenAttribute.Value = _IsOpen ? "true" : "false";
                    weldalioNode.Attributes.Append(isOpenAttribute);

                    //mode
                    XmlAttribute modeAttribute = doc.CreateAttribute("Mode");
                    modeAttribute.Value = Mode.ToString();
                    weldalioNode.Attributes.Append(modeAttribute);

                    //提示框
                    XmlAttribute ShowEllipseAttribute = doc.CreateAttribute("ShowEllipse");
                    ShowEllipseAttribute.Value = IsNeedShowEllipse ? "true" : "false";
                    weldalioNode.Attributes.Append(ShowEllipseAttribute);


                    //发布时间
                    if (!IsOpen)
                    {
                        //发布时间
                        XmlAttribute UpdateTimeAttribute = doc.CreateAttribute("UpdateTime");
                        // Written only while the getter reports closed; otherwise the attribute is
                        // left out and Load keeps UpdateTime at its default 0.
                        UpdateTimeAttribute.Value = UpdateTime.ToString();
                        weldalioNode.Attributes.Append(UpdateTimeAttribute);
                    }
                    // Every cached batch is written as one Recommend element keyed by its time,
                    // with a SelfStock child per stock.
                    foreach (var recommend in caches)
                    {
                        XmlElement timeNode = doc.CreateElement("Recommend");
                        XmlAttribute UpdateTimeAttribute = doc.CreateAttribute("time");
                        UpdateTimeAttribute.Value = recommend.Key.ToString();
                        timeNode.Attributes.Append(UpdateTimeAttribute);
                        weldalioNode.AppendChild(timeNode);
                        foreach (var item in recommend.Value)
                        {
                            XmlElement SelfStock = doc.CreateElement("SelfStock");
                            timeNode.AppendChild(SelfStock);
                            XmlAttribute code = doc.CreateAttribute("Code");
                            code.Value = item.Code.ToString();
                            SelfStock.Attributes.Append(code);
                            // A tag that itself contains a comma comes back from Load as two tags.
                            SelfStock.SetAttribute("tags", string.Join(",", item.Tags));
                        }
                    }
                    WeldalioFileHelper.XmlSave(doc, GetPath());
                }
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(SelfStockRecommenItem), Business = nameof(Save) }, e);
            }
        }

        /// <summary>
        /// Stores a reply as a new batch only when its code is "0" and data.time is an integer not
        /// yet cached. Up to six stocks whose codes are in no earlier batch are kept with their
        /// tags, then resolved by fuzzy search and narrowed to Shanghai/Shenzhen A shares. A
        /// missing JSON property makes GetProperty throw, which DoUpadate swallows.
        /// </summary>
        private async Task TryPaseData(string str_reply)
        {
            using (JsonDocument doc = JsonDocument.Parse(str_reply))
            {
                JsonElement root = doc.RootElement;
                var codeElement = root.GetProperty("code");
                if (codeElement.ToString() == "0")
                {
                    var dataElement = root.GetProperty("data");
                    var timeElement = dataElement.GetProperty("time");
                    // This local shadows the UpdateTime field; it is the batch key, not the trade
                    // date.
                    int UpdateTime = 0;
                    if (int.TryParse(timeElement.ToString(), out UpdateTime))
                    {
                        if (caches.ContainsKey(UpdateTime))
                        {
                            return;
                        }
                        var TempDict = new Dictionary<string, List<string>>();
                        dataElement = root.GetProperty("data");
                        var stocks = dataElement.GetProperty("stocks");
                        // Codes from all earlier batches, so a stock is not recommended twice; off
                        // the creating thread the list is empty and nothing is filtered.
                        var LogCodes = GetAllCodes();
                        foreach (var item in stocks.EnumerateArray())
                        {
                            var code = item.GetProperty("stockCode");
                            if (!LogCodes.Contains(code.ToString()))
                            {
                                var list = new List<string>();
                                var tags = item.GetProperty("tags");
                                foreach (var tag in tags.EnumerateArray())
                                {
                                    list.Add(tag.ToString());
                                }
                                TempDict[code.ToString()] = list;
                                // Stops after six distinct codes; a repeated code overwrites its
                                // entry without raising the count.
                                if (TempDict.Count >= 6)
                                {
                                    break;
                                }
                            };
                        }
                        var fuzzySearchRsp = new SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(TempDict.Keys.ToList()));
                        var items = new List<SelfStockRecommenItem>();
                        foreach (var security in fuzzySearchRsp.securities)
                        {
                            // A result must be an A share and match a requested code; other
                            // fuzzy-search results are dropped.
                            if (security.Market.IsOneOfShanghaiShenzhenStockA() && TempDict.ContainsKey(security.Code.ToString()))
                            {
                                SelfStockRecommenItem item = new SelfStockRecommenItem();
                                item.Code = security;
                                item.Tags = TempDict[security.Code.ToString()];
                                items.Add(item);
                            }
                        }
                        if (items.Count<=0)
                        {
                            return;
                        }
                        // With two or more keys the smallest is removed before adding, e.g. keys 5
                        // and 8 plus new key 9 leave 8 and 9; with one key nothing is removed, so
                        // the cache stays at two batches.
                        int todel_date = caches.Keys.Count < 2?0: caches.Keys.Min();
                        if (todel_date > 0)
                        {
                            caches.Remove(todel_date);
                        }
                        caches[UpdateTime] = items;
                        Save();
                    }
                }
            }
        }
        /// <summary>
        /// 更新数据
        /// </summary>
        public async Task DoUpadate()
        {
            // Records when the last fetch started, whether or not it succeeds.
            DoUpdateTime = DateTime.Now;
            // Errors from the request itself reach the caller; only a null reply or a parsing or
            // storing failure ends quietly below.
            var str_reply = await Globals.HttpGetStringAsync(Url,false);
            try
            {
                if (str_reply == null)
                {
                    return;
                }
                await TryPaseData(str_reply);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Per-account folder under the application base directory: users, then the account name,
        /// then favorite_info.
        /// </summary>
        public string GetDirectory()
        {
            string account = NewProtocol.CurrentToken.Info.Account;
            string root = AppDomain.CurrentDomain.BaseDirectory;
            string users_root = Path.Combine(root, "users");
            string user_dir = Path.Combine(users_root, account);
            string dir = Path.Combine(user_dir, "favorite_info");
            return dir;
        }
        /// <summary>
        /// Same folder as GetDirectory, created on demand so Load and Save work before it exists;
        /// the file is recommend.xml.
        /// </summary>
        public string GetPath()
        {
            string account = NewProtocol.CurrentToken.Info.Account;
            string root = AppDomain.CurrentDomain.BaseDirectory;
            string users_root = Path.Combine(root, "users");
            string user_dir = Path.Combine(users_root, account);
            string dir = GetDirectory();
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string path = Path.Combine(dir, "recommend.xml");
            return path;
        }
        /// <summary>
        /// Looks only in the newest batch and joins the stock's tags with a full-width comma and a
        /// space; a stock not there gives an empty string. With no batch cached, Max throws
        /// InvalidOperationException.
        /// </summary>
        public string GetReason(Security sec)
        {
            var max = caches.Keys.Max();
            var item = caches[max].Find(item => item.Code.Equals(sec));
            if (item==null)
            {
                return string.Empty;
            }
            return string.Join("， ", item.Tags);
        }
        /// <summary>
        /// 获取所有的推荐
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllCodes()
        {
            // Otherwise returns every stock code from all batches, in dictionary enumeration
            // order.
            if (MainThreadId!= Thread.CurrentThread.ManagedThreadId||caches.Count == 0)
            {
                return new List<string>();
            }
            List<string> codes = new List<string>();
            foreach (var item in caches.Values)
            {
                item.ForEach(item => codes.Add(item.Code.Code.ToString()));
            }
            return codes;
        }
        /// <summary>
        /// 获取当前推荐的证券
        /// </summary>
        /// <returns></returns>
        public List<Security> GetSecurities()
        {
            // Otherwise only the batch with the largest key.
            if (MainThreadId != Thread.CurrentThread.ManagedThreadId || caches.Count == 0)
            {
                return new List<Security>();
            }
            var max = caches.Keys.Max();
            return caches[max].Select(item => item.Code).ToList();
        }
        /// <summary>
        /// 获取推荐过的证券
        /// </summary>
        public List<Security> GetAllSecurities()
        {
            // Otherwise all batches combined, the set RequestData watches.
            if (MainThreadId != Thread.CurrentThread.ManagedThreadId || caches.Count == 0)
            {
                return new List<Security>();
            }
            var securities = new List<Security>();
            foreach (var kv in caches)
            {
                securities.AddRange(kv.Value.Select(item => item.Code));
            }
            return securities;
        }
    }

}
