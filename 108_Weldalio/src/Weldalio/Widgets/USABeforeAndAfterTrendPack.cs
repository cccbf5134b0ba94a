/*
 * Draws a US pre-market or after-hours intraday chart as two polylines: minute prices and a
 * running average price. StartDataFeed first makes sure the session boundary times for the mapped
 * security are cached. It then awaits DoRequest, which loads minute history for the window chosen
 * by usa_trading_state plus a realtime snapshot, and then opens a push subscription. When the pack
 * is the main series of a group (positive group id and main flag), the history and snapshot go
 * into the shared group caches that UpdateSeries and ParsePoints rebuild the lines from, and each
 * push appends one item to that cache and triggers a full redraw. After a redraw the title bar is
 * filled and the other visible trend packs in the group are told to refresh from this main series.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Extended-hours trend pack. usa_trading_state picks the pre-market window (for PreTrading and
    /// Day) or the after-hours window (for AfterTrading); the same state also picks the
    /// subscription fields, the snapshot fields and the title-bar price field.
    /// </summary>
    class USABeforeAndAfterTrendPack : TrendBasePack, IUSATradingStateSettable
    {
        #region 构造函数
        /// <summary>
        /// With the default arguments (group id -1, not main), DoRequest never fills the group
        /// caches and OnPushedDoneUI ignores every push, so only a main series of a positive group
        /// id draws from its own requests.
        /// </summary>
        public USABeforeAndAfterTrendPack(ChartWidget chart_navi, bool is_main_series_in_group = false,int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            // The price line is registered as an ordinary series, and the average line is
            // registered with the flag false.
            parent_canvas.add_series(trendSeries);
            parent_canvas.add_series(maSeries, false);
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
        }
        #endregion
        #region 变量
        /// <summary>
        /// 夏令时偏移量
        /// </summary>
        private const int TIMEZONE_OFFSET_DAY_SAVING_LIGHT = 12;
        /// <summary>
        /// 冬令时偏移量
        /// </summary>
        private const int TIMEZONE_OFFSET = 13;
        /// <summary>
        /// 1970日期
        /// </summary>
        private DateTime DATETIME1970 = new DateTime(1970, 1, 1, 8, 0, 0);
        /// <summary>
        /// 昨收价
        /// </summary>
        private double lastClosePrice;
        /// <summary>
        /// MA折线图层
        /// </summary>
        private polyline_series maSeries = new polyline_series { series_pen = Theme.Pens[PenKeys.DataAveLine] };
        /// <summary>
        /// maSeries数据
        /// </summary>
        private polyline_series_data maSeriesData = new polyline_series_data();
        /// <summary>
        /// 分时折线图层
        /// </summary>
        public polyline_series trendSeries = new polyline_series { series_pen = Theme.Pens[PenKeys.Blue6] ,is_main_seriese = true};
        /// <summary>
        /// trendSeries数据
        /// </summary>
        private polyline_series_data trendSeriesData = new polyline_series_data();
        /// <summary>
        /// 分时价格最小值
        /// </summary>
        private double trendMin = double.MaxValue;
        /// <summary>
        /// 分时价格最大值
        /// </summary>
        private double trendMax = double.MinValue;
        /// <summary>
        /// y轴最大行数
        /// </summary>
        private uint rowMax = 1;
        /// <summary>
        /// 推送接口
        /// </summary>
        private List<DataPushJob> trendPushJob = new List<DataPushJob>();
        /// <summary>
        /// 请教信息
        /// </summary>
        private TradeTimeSpanCollection tradeTime;
        /// <summary>
        /// 美股行情交易状态
        /// </summary>
        private Sdk.ModuleModel.USATradingState _usa_tranding_state = Sdk.ModuleModel.USATradingState.Day;
        /// <summary>
        /// 是否夏令时
        /// </summary>
        public bool isDaylight => time_zone_market_info_service.instance.get_time_daylights(GetTargetSecurity(Security));
        /// <summary>
        /// The name is fixed and the setter discards any assigned value; pack_name below behaves
        /// the same way.
        /// </summary>
        public override string display_name
        {
            get
            {
                return "美股盘前后分时图";
            }
            set { }
        }
        public override string pack_name
        {
            get
            {
                return "美股盘前后分时图";
            }
            set { }
        }
        /// <summary>
        /// usa时间
        /// </summary>
        private List<DateTime> usaDatetimes => GetUsaTimes(GetTargetSecurity(Security));
        /// <summary>
        /// Recomputed on every read: the session string is parsed again and shifted to local hours
        /// each time, so DoRequest's two reads parse it twice.
        /// </summary>
        private List<DateTime> localDatetimes => ConvertsToLocalTimes(usaDatetimes);
        /// <summary>
        /// Builds a new Security from the current one on each read, with US markets remapped by
        /// GetTargetSecurity.
        /// </summary>
        private Security targetSecurity => GetTargetSecurity(Security);
        #endregion
        /// <summary>
        /// 重写启动方法
        /// </summary>
        public override async void StartDataFeed()
        {
            // Being async void, this method cannot be awaited by callers. The checks below stop it
            // before any request when there is no chart widget or no usable security.
            if (this.parent_chart_Widget == null)
            {
                return;
            }
            if (Security.IsNullOrBad(this._security))
            {
                return;
            }
            // Session times are looked up and stored under the mapped security, so the Bats
            // variant of the code is the cache key.
            var sesstionSecurity = targetSecurity;
            //如果盘前盘后时间为空
            if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetBeforeAfterSession(sesstionSecurity)))
            {
                //请求时间信息
                //根据请求结果保存盘前后信息
                var result =  await NewProtocol.DataCenter.RequestTodayTimeInfoV2(sesstionSecurity);
                // The reply is stored as a string. GetUsaTimes later splits it on commas into
                // second offsets from the trade date.
                var strResult = result.AsString();
                time_zone_market_info_service.instance.SaveData(sesstionSecurity, strResult);
            }
            //请求数据
            await DoRequest();
            // The subscription starts only after the history request has finished, so pushed items
            // are appended to a freshly loaded cache.
            DoAllSubcribe();

        }
        /// <summary>
        /// 美股交易状态
        /// </summary>
        public USATradingState usa_trading_state
        {
            get
            {
                return _usa_tranding_state;
            }
            set
            {
                // Only stores the state. The request window, subscription fields and title field
                // change only when DoRequest, DoAllSubcribe or a redraw runs again.
                _usa_tranding_state = value;
            }
        }
        /// <summary>The interface's name for the same state (IUSATradingStateSettable).</summary>
        public USATradingState UsaTradingState { get => usa_trading_state; set => usa_trading_state = value; }
        /// <summary>
        /// 重写停止方法
        /// </summary>
        public override void StopDataFeed()
        {
            // Stops every job in the list and then empties it, so a later DoAllSubcribe starts
            // from an empty list.
            trendPushJob?.Stop();
            trendPushJob.Clear();
        }
        private HashSet<QuoteField> GetSubscribeFields()
        {
            // A null result is passed straight to the subscription call when the mapped security
            // is unusable.
            if (Security.IsNullOrBad(targetSecurity))
            {
                return null;
            }
            HashSet<QuoteField> subscribeFields = new HashSet<QuoteField>() { QuoteFields.date_time, QuoteFields.transaction_volume, QuoteFields.transaction_amount };
            // Day shares the pre-market branch. Every other state subscribes to the after-hours
            // price plus latest, which OnPushedDoneUI uses as a fallback when the after-hours
            // price is NaN.
            if (this.usa_trading_state == USATradingState.PreTrading || this.usa_trading_state == USATradingState.Day)
            {
                subscribeFields.Add(QuoteFields.UsaBeforePrice);
            }
            else
            {
                subscribeFields.Add(QuoteFields.UsaAfterPrice);
                subscribeFields.Add(QuoteFields.latest);
            }
            return subscribeFields;
        }
        private void DataPushed(DataPushJob pushJob, DataResponse dataResponse)
        {
            // Runs on the push callback. Dispatcher.Invoke moves the work synchronously onto the
            // UI thread, because the series and canvas it changes are UI objects.
            TrendPushDataV2 reply = new TrendPushDataV2(dataResponse as DataResponseV2);
            Application.Current.Dispatcher.Invoke(new Action<TrendPushDataV2>(this.OnPushedDoneUI), reply);
        }
        /// <summary>
        /// 分时图推送数据
        /// </summary>
        /// <param name="reply">应答</param>
        private void OnPushedDoneUI(TrendPushDataV2 reply)
        {
            // Empty pushes are ignored. A push for another code is dropped, but if the comparison
            // itself throws, the exception is swallowed and the push is still processed.
            if (reply.data.Count == 0)
            {
                return;
            }
            try
            {
                if (!(reply.FullCode.Equals(this.targetSecurity)))
                {
                    return;
                }
            }
            catch (Exception)
            { }
            // Only the group's main series turns pushes into cached data; other packs get their
            // refresh through UpdateTitleAndOtherChart.
            if (m_group_manager_id > 0  && _is_main_serise_in_group)
            {
                try
                {
                    // Only the first item of a push is used. Any exception while reading its
                    // fields is swallowed and the push is discarded.
                    TrendPushDataItemV2 latest = reply.data[0];
                    DateTime time = latest.date_time;
                    double newValue = double.NaN;
                    // After hours, the price comes from UsaAfterPrice and falls back to latest
                    // when it is NaN. Every other state uses UsaBeforePrice.
                    if(usa_trading_state == USATradingState.AfterTrading)
                    {
                        newValue = latest.field_values[QuoteFields.UsaAfterPrice].ValueAsDouble();
                        if (double.IsNaN(newValue))
                        {
                            newValue = latest.field_values[QuoteFields.latest].ValueAsDouble();
                        }
                    }
                    else
                    {
                        newValue = latest.field_values[QuoteFields.UsaBeforePrice].ValueAsDouble();
                    }
                    // The chosen price is written into latest, so ParsePoints reads pushed items
                    // from the same field it reads in the history items.
                    latest.field_values[QuoteFields.latest] = new FieldValue(newValue);
                    TrendReplyDataItem trendData = new TrendReplyDataItem(time, latest.field_values);
                    // The item is appended to the shared history, and the whole line is rebuilt
                    // with isPush true, which keeps the extra tips on the canvas.
                    group_trend_data_cache_dic.data.Add(trendData);
                    OnUpdateSeries(true);
                }
                catch (Exception)
                { }
            }
        }
        private void OnUpdateSeries(bool isPush)
        {
            // Every redraw goes through UpdateSeries; only the group's main series then also
            // refreshes the title and the other charts.
            UpdateSeries(isPush);
            if (m_group_manager_id > 0  && _is_main_serise_in_group)
            {
                UpdateTitleAndOtherChart();
            }
        }
        /// <summary>
        /// 订阅实时数据
        /// </summary>
        private void DoAllSubcribe()
        {
            // Old jobs are stopped and cleared first so repeated calls never stack subscriptions.
            // A hidden canvas gets no new job and receives no pushes until this runs again while
            // it is visible.
            trendPushJob?.Stop();
            trendPushJob.Clear();
            if (this.parent_canvas.IsVisible)
            {
                // The subscription uses the mapped security, and its field set depends on the
                // trading state at the time of this call.
                DataPushJob pushJob = NewProtocol.DataCenter.SubscribeRealtimeV2(targetSecurity, GetSubscribeFields());
                pushJob.Pushed += DataPushed;
                trendPushJob.Add(pushJob);
            }
        }
        private long GetTimeStamp(DateTime dateTime)
        {
            // Seconds elapsed since the DATETIME1970 field's value, 1970-01-01 08:00. For example,
            // 1970-01-01 09:00 gives 3600. DateTime subtraction ignores Kind, so only the clock
            // values count.
            return (long)(dateTime - DATETIME1970).TotalSeconds;
        }
        /// <summary>
        /// 单条请求各种域数据集合
        /// </summary>
        /// <returns>单条请求各种域数据集合</returns>
        private HashSet<QuoteField> GetPerRequestField()
        {

            // Snapshot fields for the title bar and the y-axis base. deal_average is added only
            // after hours, which is the only state in which ParsePoints reads it.
            HashSet<QuoteField> perRequestField = new HashSet<QuoteField>() { QuoteFields.security_name, QuoteFields.high, 
                QuoteFields.low, QuoteFields.prev_close,QuoteFields.latest};
            if(usa_trading_state == USATradingState.AfterTrading)
            {
                perRequestField.Add(QuoteFields.deal_average);
            }
            return perRequestField;
        }
        /// <summary>
        /// 缓存盘前信息
        /// </summary>
        public void CachePreRealtimeData(RealtimeReplyData realtimeReply)
        {
            // Ensures the cache is never null. It is then replaced as a whole by the snapshot for
            // _security (the unmapped code); when that code is absent, the previous contents are
            // kept.
            group_trend_pre_request_cache_dic ??= new Dictionary<Field, FieldValue>();
            if (realtimeReply.data.ContainsKey(_security))
            {
                var secData = realtimeReply.data[_security];
                group_trend_pre_request_cache_dic = secData.ConvertToFieldValueDic();
            }
        }
        private void UpdateTopBar(string latestStr = "--", string aveStr = "--")
        {

            // Code and name entries carry only the colour key and no text. The price is filed
            // under UsaBeforePrice for PreTrading and Day, and under UsaAfterPrice otherwise, and
            // both the price and the average default to "--".
            var brushKey = Helpers.GetSelfStockBrushColorKey(Security);
            TitleBarDataNotifyEventArgs quoteData = new TitleBarDataNotifyEventArgs();
            quoteData.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(new summary_value(null, brushKey)));
            quoteData.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(new summary_value(null, brushKey)));
            var latestField = QuoteFields.UsaAfterPrice;
            if(usa_trading_state == USATradingState.PreTrading || usa_trading_state == USATradingState.Day)
            {
                latestField = QuoteFields.UsaBeforePrice;
            }
            quoteData.FieldDataDic.Add(latestField, new FieldValue(latestStr));
            // The average is sent as a summary value with the Percent mark and its own label.
            var ave = new summary_value(aveStr, "", SeriesMark.Percent, "", "均价");
            quoteData.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(ave));

            this.parent_chart_Widget.FillTitleBarContent(null, this.GetType(), quoteData);

        }
        /// <summary>
        /// This overload sends the name taken from the snapshot dictionary and the plain code
        /// string. It requires the dictionary to contain security_name.
        /// </summary>
        private void UpdateTopBar(Dictionary<Field, FieldValue> fieldsData)
        {
            var quoteData = new TitleBarDataNotifyEventArgs();
            if (Security.IsNullOrBad(_security))
            {
                return;
            }
            quoteData.FieldDataDic.Add(QuoteFields.security_name, fieldsData[QuoteFields.security_name]);
            quoteData.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(_security.Code.ToString()));
            this.parent_chart_Widget.FillTitleBarContent(null, this.GetType(), quoteData);
        }
        /// <summary>
        /// 美股盘前后分时根据真实代码获取目标代码
        /// </summary>
        /// <param name="sec">目标Security</param>
        private Security GetTargetSecurity(Security sec)
        {
            //如果是美股，则转换成Bats市场的状态有盘前时间
            if (sec.Market.IsOneOf(Markets.UsaNyse, Markets.UsaAmes))
            {
                // Only the market changes, to the Bats market matching the listing exchange; the
                // code is kept. Securities from any other market are returned unchanged.
                return new Security(Markets.UsaBatsNyse,sec.Code);
            }
            else if (sec.Market.IsOneOf(Markets.UsaNasdaqS, Markets.UsaNasdaqQ)) 
            {
                return new Security(Markets.UsaBatsNsdq, sec.Code);
            }
            return sec;
        }
        /// <summary>
        /// 将当前时区时间秒的List转换成本地时间
        /// </summary>
        /// <param name="list">期望转换的USA时间List</param>
        /// <returns>本地时间List</returns>
        private List<DateTime> ConvertsToLocalTimes(List<DateTime> list)
        {
            // Each session time is shifted by a whole number of hours: 12 when the service reports
            // daylight saving for the mapped security, otherwise 13. For example, a 04:00 boundary
            // becomes 16:00 in daylight time.
            List<DateTime> localTimes = new List<DateTime>();
            int timeOffset = 0;
            if(isDaylight)
            {
                timeOffset = TIMEZONE_OFFSET_DAY_SAVING_LIGHT;
            }
            else
            {
                timeOffset = TIMEZONE_OFFSET;
            }
            foreach (DateTime time in list)
            {
                localTimes.Add(time.AddHours(timeOffset));
            }
            return localTimes;
        }
        private List<DateTime> GetUsaTimes(Security targetSecrity)
        {
            // The session string holds comma-separated second offsets that are added to the trade
            // date at midnight. For example, "14400" on trade date 20240102 gives 04:00 that day.
            // Tokens that are not numbers are skipped. If the date or string cannot be read, the
            // empty list is returned.
            List<DateTime> times = new List<DateTime>();
            try
            {
                var strTimes = time_zone_market_info_service.instance.GetBeforeAfterSession(targetSecrity);
                var strDate = time_zone_market_info_service.instance.GetTradeDate(targetSecrity);
                DateTime pdt = DateTime.ParseExact(strDate, "yyyyMMdd", CultureInfo.CurrentCulture);
                var strArr = (strTimes.Split(','));
                foreach (var str in strArr)
                {
                    if(long.TryParse(str,out var time))
                    {
                        times.Add(pdt.AddSeconds(time));
                    }
                }
            }
            catch (Exception)
            {
                return times;
            }
            return times;
        }
        /// <summary>
        /// 开始请求
        /// </summary>
        public async Task DoRequest()
        {
            // Clearing the shared history first makes UpdateSeries return early while the requests
            // below are still awaited.
            group_trend_data_cache_dic = null;
            if (Security.IsNullOrBad(Security))
            {
                return;
            }
            HashSet<QuoteField> trendDataFields = new HashSet<QuoteField>
            {
                QuoteFields.date_time,
                QuoteFields.latest,
                QuoteFields.transaction_volume,
                QuoteFields.transaction_amount
            };
            RealtimeReplyData realTimePerInfo = null;
            string beginTime = "";
            string endTime = "";
            // Exactly four boundaries are expected: indexes 0 and 1 bound the pre-market window,
            // and 2 and 3 bound the after-hours window. With any other count, empty begin and end
            // strings are sent and tradeTime is left as it was.
            if (localDatetimes.Count == 4)
            {
                tradeTime = null;
                List<DateTime> localTimes = localDatetimes;
                //盘后交易 首要数据线
                if (usa_trading_state == USATradingState.AfterTrading)
                {
                    // Window bounds are sent as seconds from GetTimeStamp, computed on the shifted
                    // local times. The same pair also becomes the single trading span that
                    // UpdateSeries applies to the x-axis.
                    beginTime = GetTimeStamp(localTimes[2]).ToString();
                    endTime = GetTimeStamp(localTimes[3]).ToString();
                    tradeTime = new TradeTimeSpanCollection();
                    tradeTime.Add(new TradeTimeSpan(localTimes[2], localTimes[3]));
                }
                else//盘前 或者为 Day
                {
                    beginTime = GetTimeStamp(localTimes[0]).ToString();
                    endTime = GetTimeStamp(localTimes[1]).ToString();
                    tradeTime = new TradeTimeSpanCollection();
                    tradeTime.Add(new TradeTimeSpan(localTimes[0], localTimes[1]));
                }
            }

            // History is requested for the mapped security, but the realtime snapshot uses
            // _security's own market and code.
            var trendReply = await NewProtocol.DataCenter.RequestUSABeforeOrAfterV2(targetSecurity, beginTime, endTime, trendDataFields);
            var trendReplyData = new TrendReplyData(trendReply);
            realTimePerInfo = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(200,_security.Market,new List<Code>() { _security.Code },GetPerRequestField())
                ,_security, GetPerRequestField());

            //缓存数据
            if(m_group_manager_id > 0  && _is_main_serise_in_group)
            {
                // Only the group's main series writes the shared caches; other instances keep
                // whatever the caches already hold.
                group_trend_data_cache_dic = trendReplyData;
                CachePreRealtimeData(realTimePerInfo);
            }

            // Skipped when the cache is still null, which happens if this is not the group's main
            // series and no earlier request filled it.
            if (group_trend_pre_request_cache_dic != null && group_trend_pre_request_cache_dic.Any())
            {
                var fieldsValue = group_trend_pre_request_cache_dic;
                UpdateTopBar(fieldsValue);
                // The axis base defaults to prev_close. In PreTrading it uses latest instead when
                // that is not NaN; for example, prev_close 100 with latest 101.5 gives a base of
                // 101.5.
                QuoteField latestField = QuoteFields.prev_close;
                double baseValue = double.NaN;
                if (usa_trading_state == USATradingState.PreTrading)
                {
                    if (!double.IsNaN(fieldsValue[QuoteFields.latest].ValueAsDouble()))
                    {
                        latestField = QuoteFields.latest;
                    }
                   
                }
                baseValue = fieldsValue[latestField].ValueAsDouble();
                // The base is stored on the axis before validation. A NaN or MinValue base clears
                // both axis ranges and replots, but the method continues.
                trendSeriesData.start_position = double.NaN;
                this.parent_canvas.axis_y.base_value = baseValue;
                if (double.IsNaN(baseValue) || baseValue == double.MinValue)
                {
                    this.parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                    this.parent_canvas.axis_ya.set_single_range(double.NaN, double.NaN);
                    this.parent_canvas.axes.replot();
                }

                // The min and max start at the base. After hours, the snapshot's high and low can
                // widen them, so UpdateAxisYRange also spans those values.
                trendMin = this.parent_canvas.axis_y.base_value;
                trendMax = this.parent_canvas.axis_y.base_value;
                if (fieldsValue.ContainsKey(QuoteFields.high) && usa_trading_state == USATradingState.AfterTrading)
                {
                    var value = fieldsValue[QuoteFields.high].ValueAsDouble();
                    if(!double.IsNaN(value) && value > trendMax)
                    {
                        trendMax = value;
                    }
                }
                if(fieldsValue.ContainsKey(QuoteFields.low) && usa_trading_state == USATradingState.AfterTrading)
                {
                    var value = fieldsValue[QuoteFields.low].ValueAsDouble();
                    if (!double.IsNaN(value) && value != double.MinValue && value < trendMin)
                    {
                        trendMin = value;
                    }
                }
                // The right axis shows the change as a percentage around 0, formatted "P2" (0.0125
                // shows as 1.25 %).
                this.parent_canvas.axis_ya.base_value = 0;
                this.parent_canvas.axis_ya.format_string = "P2";

                if (realTimePerInfo.data != null 
                    && realTimePerInfo.data.ContainsKey(Security) 
                    && trendReplyData != null)
                {
                    // The snapshot becomes data_ex of the reply. When this pack is the main
                    // series, this is the same object stored in the shared cache, so UpdateSeries
                    // sees it there.
                    trendReplyData.data_ex = realTimePerInfo.data[Security].ConvertToFieldValueDic();
                }
                // When the snapshot has no prev_close, the axis base is stored in its place so
                // that UpdateSeries can read a base from data_ex.
                if (!trendReplyData.data_ex.ContainsKey(QuoteFields.prev_close) && !double.IsNaN(this.parent_canvas.axis_y.base_value))
                {
                    trendReplyData.data_ex[QuoteFields.prev_close] = new FieldValue(this.parent_canvas.axis_y.base_value);
                }
                // A non-push redraw, so extra tips and canvas children are cleared before the
                // lines are rebuilt.
                UpdateSeries(false);
                UpdateTitleAndOtherChart();
            }
        }
        void UpdateTitleAndOtherChart()
        {
            // Values are formatted with the code's decimal count. For example, 2 decimals turn
            // 12.3456 into "12.35". NaN and values of zero or below show as "--".
            var deci = collection_profile.GetCodeDecimal(_security).ToString();
            var lastestValue = "--";
            double lastClosePoint;
            double lastDealAverage = double.NaN;
            // The last points of both lines become the title values. This assumes the average list
            // is non-empty whenever the price list is.
            if (trendSeriesData.points.Count != 0)
            {
                lastClosePoint = trendSeriesData.points[trendSeriesData.points.Count - 1].value;
                lastDealAverage = maSeriesData.points[maSeriesData.points.Count - 1].value;
            }
            else
            {
                // With no points, the title uses the axis base as the price and the snapshot's
                // deal_average as the average, falling back to the base. This path needs the
                // snapshot cache to be non-null.
                lastClosePoint = this.parent_canvas.axis_y.base_value;
                if (this.group_trend_pre_request_cache_dic.TryGetValue(QuoteFields.deal_average, out var deal))
                {
                    lastDealAverage = deal.ValueAsDouble();
                }
                if (double.IsNaN(lastDealAverage))
                {
                    lastDealAverage = this.parent_canvas.axis_y.base_value;
                }
            }
            if (!double.IsNaN(lastClosePoint) && lastClosePoint > 0)
            {
                lastestValue = lastClosePoint.ToString("F" + deci);
            }
            string aveValue = "--";
            if (!double.IsNaN(lastDealAverage) && lastDealAverage > 0)
            {
                aveValue = lastDealAverage.ToString("F" + deci);
            }
            UpdateTopBar(lastestValue ,aveValue );
            //自身更新标题栏 和最新价 均价
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out var items))
            {
                foreach (var item in items.all_other_serise)
                {
                    if (item.parent_chart_navi.IsVisible && item is TrendBasePack trendPack)
                    {
                        (item as TrendBasePack).update_request_reply_from_main_series(false, true);
                        (item as TrendBasePack).update_pre_request_reply_from_main_series(false, true);
                    }
                }
            }
        }
        /// <summary>
        /// 重写获取
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            // No hover summary is provided; both overloads return null.
            return null;
        }
        /// <summary>
        /// 重写获取
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            return null;
        }
        private void UpdateAxisYRange(uint maxRow)
        {
            // Needs a positive row count and a canvas. maxRow is the number of price steps per
            // side that the axis must span at least.
            if (maxRow == 0 || parent_canvas == null)
            {
                return;
            }
            parent_canvas.axis_ya.show_type = AxisYType.Percent;
            double baseValue = parent_canvas.axis_y.base_value;
            // diff is the larger distance of the tracked min or max from the base. pixX expresses
            // diff in smallest price steps (10^-deci); the step becomes 1 when the left axis shows
            // plain values.
            double min = Math.Abs(baseValue - trendMin);
            double max = Math.Abs(baseValue - trendMax);
            double diff = Math.Max(min, max);
            double pixX = 0;
            uint deci = collection_profile.GetCodeDecimal(_security);

            if (parent_canvas.axis_y.show_type == AxisYType.Value)
            {
                deci = 0;
            }
            pixX = diff * Math.Pow(10, deci);
            if (double.IsNaN(diff) || double.IsNaN(baseValue))
            {
                return;
            }
            // A spread of fewer than maxRow steps is padded to ±maxRow steps so that tiny moves
            // are not stretched. For example, base 10.00, 2 decimals, max 10.03 and min 9.99 give
            // diff 0.03 and pixX 3; with maxRow 5 the range is 9.95–10.05 and the percent axis
            // runs from -0.5 % to +0.5 %.
            if (pixX < maxRow)
            {
                double minf = baseValue - maxRow / Math.Pow(10, deci);
                double maxf = baseValue + maxRow / Math.Pow(10, deci);
                this.parent_canvas.axis_y.set_single_range(minf, maxf);
                if (diff == 0 && !double.IsNaN(baseValue))
                {
                    diff = maxf - baseValue;
                }
                // The percent bounds are the price bounds relative to the base. They are swapped
                // when needed so that the lower bound is passed first, which matters if the base
                // is negative.
                var minTrendf = (minf - baseValue) / baseValue;
                var maxTrendf = (maxf - baseValue) / baseValue;
                if (!double.IsNaN(minTrendf) && !double.IsNaN(maxTrendf))
                {
                    if (minTrendf < maxTrendf)
                    {
                        parent_canvas.axis_ya.set_single_range(minTrendf, maxTrendf);
                    }
                    else
                    {
                        parent_canvas.axis_ya.set_single_range(maxTrendf, minTrendf);
                    }
                }
            }
            else
            {
                // Otherwise the range is symmetric, ±diff around the base. For example, base 10
                // and diff 0.5 give 9.5–10.5 and -5 % to +5 %.
                var minf = baseValue - diff;
                var maxf = baseValue + diff;
                if (!double.IsNaN(minf) && !double.IsNaN(maxf))
                {
                    this.parent_canvas.axis_y.set_single_range(minf, maxf);
                }
                var minTrendf = (-diff / baseValue);
                var maxTrendf = (diff / baseValue);
                if (!double.IsNaN(minTrendf) && !double.IsNaN(maxTrendf))
                {
                    if(minTrendf < maxTrendf)
                    {
                        parent_canvas.axis_ya.set_single_range((-diff )/ baseValue , diff / baseValue);
                    }
                    else
                    {
                        parent_canvas.axis_ya.set_single_range(diff / baseValue, (-diff) / baseValue);
                    }
                }
            }
        }
        /// <summary>
        /// 分析点数据
        /// </summary>
        private void ParsePoints()
        {
            // One point per minute is built for each line, from the first x-axis scale up to the
            // earlier of "now" and the last scale. Both lists must already be empty and
            // trend_asix_scales non-empty, which UpdateSeries ensures.
            DateTime now = DataCenter.Current.ServerTimeV2;
            DateTime cur = trend_asix_scales[0];
            DateTime last = trend_asix_scales[trend_asix_scales.Count - 1];
            // When the user's delayed-market list contains this market's id, after the remapping
            // just below, "now" is moved back 15 minutes and the lines stop earlier.
            uint delayMarketType = Security.Market.ParentOldId;
            if (delayMarketType == 184 || delayMarketType == 200)
            {
                delayMarketType = 168;
            }
            if (DataCenter.Current.UserToken.AuthPassport.DelayMarketList.Contains(delayMarketType.ToString()))
            {
                now = now.AddMinutes(-15);
            }
            int dataIndex = 0;
            // When the session has not started yet by "now", nothing is drawn and start_position
            // stays NaN.
            if (cur > now)
            {
                return;
            }

            #region MyRegion "盘前追加数据"
            // After hours, the first minute is seeded from the snapshot's latest and deal_average
            // (each falls back to the base), so the line starts at the regular-session values.
            // Both keys must exist in the snapshot cache.
            if (usa_trading_state == USATradingState.AfterTrading)
            {
                var fieldDictionar = group_trend_pre_request_cache_dic;
                var lastest = fieldDictionar[QuoteFields.latest].ValueAsDouble();
                var dealAverage = fieldDictionar[QuoteFields.deal_average].ValueAsDouble();
                if (double.IsNaN(lastest) || lastest == double.MinValue)
                {
                    lastest = parent_canvas.axis_y.base_value;
                }
                if (double.IsNaN(dealAverage) || dealAverage == double.MinValue)
                {
                    dealAverage = parent_canvas.axis_y.base_value;
                }
                trendSeriesData.points.Add(new polyline_point(lastest, cur));
                maSeriesData.points.Add(new polyline_point(dealAverage, cur));
                cur = cur.AddMinutes(1);

            }
            #endregion
            // Without history, flat lines repeat the last drawn values, or the base, up to "now"
            // or the last scale.
            var curTrendData = group_trend_data_cache_dic;
            //处理有直线
            if (curTrendData.data == null || curTrendData.data.Count == 0)
            {
                var lastTrendf = parent_canvas.axis_y.base_value;
                var lastDealAverageF = parent_canvas.axis_y.base_value;
                if (maSeriesData.points.Count != 0)
                {
                    lastDealAverageF = maSeriesData.points[maSeriesData.points.Count - 1].value;
                }
                if (trendSeriesData.points.Count != 0)
                {
                    lastTrendf = trendSeriesData.points[trendSeriesData.points.Count - 1].value;
                }
                while (cur < now && cur <= last)
                {
                    trendSeriesData.points.Add(new polyline_point(lastTrendf, cur));
                    maSeriesData.points.Add(new polyline_point(lastDealAverageF, cur));
                    cur = cur.AddMinutes(1);
                }
                return;
            }

            #region MyRegion "正常的请求"

            // Shares per trading unit; the average price below is divided by it.
            uint beishu = _security.Market.Info.ShareCountPerUnit;
            while (cur < now && cur <= last)
            {
                // Once the history runs out, each remaining minute repeats the previous values.
                if (dataIndex >= curTrendData.data.Count)
                {
                    var latestF = parent_canvas.axis_y.base_value;
                    var lastAverageF = parent_canvas.axis_y.base_value;
                    if (maSeriesData.points.Count != 0)
                    {
                        lastAverageF = maSeriesData.points[maSeriesData.points.Count - 1].value;
                    }
                    if (trendSeriesData.points.Count != 0)
                    {
                        latestF = trendSeriesData.points[trendSeriesData.points.Count - 1].value;
                    }
                    maSeriesData.points.Add(new polyline_point(lastAverageF, cur));
                    trendSeriesData.points.Add(new polyline_point(latestF, cur));
                    cur = cur.AddMinutes(1);
                    continue;
                }

                TrendReplyDataItem item = curTrendData.data[dataIndex];

                DateTime arriveTime = item.date_time;
                // Seconds are dropped so the item is compared by minute. For example, 09:31:42
                // becomes 09:31:00.
                arriveTime = arriveTime.AddSeconds(-arriveTime.Second);
                //正常情况
                if (arriveTime == cur)
                {
                    // Several items can fall in one minute; the scan stops at the first item after
                    // cur and steps back, so the minute uses its last item. For example, items at
                    // 09:31:05, 09:31:40 and 09:32:10 with cur 09:31 leave index 1 (09:31:40), and
                    // the index then moves on to 2.
                    for (; dataIndex < curTrendData.data.Count; dataIndex++)
                    {
                        arriveTime = curTrendData.data[dataIndex].date_time;
                        arriveTime = arriveTime.AddSeconds(-arriveTime.Second);
                        if (arriveTime > cur)
                        {
                            dataIndex--;
                            break;
                        }
                    }
                    // If the scan ran to the end, the last item is used; the index then ends above
                    // Count, so every later minute takes the repeat branch.
                    if (dataIndex >= curTrendData.data.Count)
                    {
                        item = curTrendData.data[dataIndex - 1];
                    }
                    else
                    {
                        item = curTrendData.data[dataIndex];
                    }
                    // A missing, NaN or MinValue price falls back to the base. Every drawn price
                    // widens trendMin and trendMax, which UpdateAxisYRange then uses.
                    double latest = item.field_values.ContainsKey(QuoteFields.latest) ? item.field_values[QuoteFields.latest].ValueAsDouble() : double.NaN;
                    if (double.IsNaN(latest) || latest == double.MinValue)
                    {
                        latest = parent_canvas.axis_y.base_value;
                    }
                    //更新最大值，最小值标识
                    if (latest > trendMax)
                    {
                        trendMax = latest;
                    }
                    if (latest < trendMin)
                    {
                        trendMin = latest;
                    }
                    //添加点数据
                    trendSeriesData.points.Add(new polyline_point(latest, cur));
                    // The average price is amount ÷ volume ÷ shares per unit. For example, amount
                    // 1,000,000 and volume 50,000 give 20, or 0.2 with 100 shares per unit. It is
                    // NaN when either field is NaN or MinValue.
                    double dealAverage = 0;
                    double latestAmout = 0;
                    item.field_values.TryGetValue(QuoteFields.transaction_volume, out var af);
                    latestAmout = af.ValueAsDouble();
                    //均价线
                    double totalAmout = 0;
                    item.field_values.TryGetValue(QuoteFields.transaction_amount, out var at);
                    totalAmout = at.ValueAsDouble();
                    if (double.IsNaN(totalAmout) || double.IsNaN(latestAmout)
                        || totalAmout == double.MinValue || latestAmout == double.MinValue)
                    {
                        dealAverage = double.NaN;
                    }
                    else
                    {
                        dealAverage = (totalAmout / latestAmout) / (beishu);
                    }
                    maSeriesData.points.Add(new polyline_point(dealAverage, cur));
                    dataIndex++;
                }
                //没有数据的情况
                else if (arriveTime > cur)
                {
                    // The item lies in a later minute, so the skipped minutes repeat the previous
                    // values. Stepping back one minute lets the loop's increment return the cursor
                    // to the item's minute, so that item is handled on the next pass.
                    var oldVf = parent_canvas.axis_y.base_value;
                    var lastAveragef = parent_canvas.axis_y.base_value;

                    if (trendSeriesData.points.Count != 0)
                    {
                        oldVf = trendSeriesData.points[trendSeriesData.points.Count - 1].value;
                    }
                    if (maSeriesData.points.Count != 0)
                    {
                        lastAveragef = maSeriesData.points[maSeriesData.points.Count - 1].value;
                    }
                    while (cur < arriveTime && cur < now)
                    {
                        maSeriesData.points.Add(new polyline_point(lastAveragef, cur));
                        trendSeriesData.points.Add(new polyline_point(oldVf, cur));
                        cur = cur.AddMinutes(1);
                    }
                    maSeriesData.points.Add(new polyline_point(lastAveragef, cur));
                    cur = cur.AddMinutes(-1);
                }
                else
                {
                    // The item is older than the cursor, so it is skipped; the step back and the
                    // loop increment cancel out and the same minute is tried with the next item.
                    cur = cur.AddMinutes(-1);
                    dataIndex++;
                }
                cur = cur.AddMinutes(1);
            }

            #endregion

            // start_position records the first plotted price of the session.
            trendSeriesData.start_position = trendSeriesData.points[0].value;
        }
        /// <summary>
        /// 更新两条线
        /// </summary>
        public void UpdateSeries(bool isPush = false)
        {
            var curTrendData = this.group_trend_data_cache_dic;
            // Nothing is drawn until DoRequest has set both the trading span and the shared
            // history; clearing the history at the start of DoRequest relies on this.
            if(tradeTime == null || curTrendData == null)
            {
                return;
            }
            // The x-axis session is applied only when there is a single span, which is always the
            // case when DoRequest built it. The minute scales used by ParsePoints are read back
            // from the axis.
            if(tradeTime.Count == 1)
            {
                this.parent_canvas.axis_x.set_trading_session_collection(tradeTime);
                this.trend_asix_scales = this.parent_canvas.axis_x.get_scales();
            }
            this.parent_canvas.grid_lines.set_axis_count(this.parent_canvas.axis_x.get_count());

            FieldValue prevCloseField;

            // data_ex's prev_close becomes the base only when the axis base is still NaN;
            // otherwise the value set by DoRequest is kept.
            curTrendData.data_ex.TryGetValue(QuoteFields.prev_close, out prevCloseField);
            var prevClosef = prevCloseField.ValueAsDouble();
            this.parent_canvas.axis_y.base_value = double.IsNaN(this.parent_canvas.axis_y.base_value) ?
            prevClosef : this.parent_canvas.axis_y.base_value;

            //清除其他tip数据
            if (!isPush)
            {
                this.trendSeries.ExtraTips.Clear();
                this.parent_chart_navi.core_chart.Extra_Canvas.Children.Clear();
            }

            // Both lines are rebuilt from scratch on every call, pushes included, so ParsePoints
            // always starts from empty lists.
            this.trendSeriesData.points.Clear();
            this.maSeriesData.points.Clear();
            this.trendSeriesData.start_position = double.NaN;

            //解析点，自动追加延长线
            ParsePoints();
            double height = this.parent_canvas.plot_area.Height;
            // The row count is even, two rows per 60 px of plot height, and at least 1. For
            // example, a height of 250 gives floor(250/2/30)·2 = 8 rows, and half of that, 4,
            // becomes the minimum steps per side for the y-range.
            this.rowMax = (uint)System.Math.Floor(height / 2 / 30) * 2;
            this.rowMax = (this.rowMax < 1) ? 1 : this.rowMax;
            this.parent_canvas.axes.y_ratios = Misc.average_layout(this.rowMax);
            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(this.rowMax);
            this.parent_canvas.axis_y.format_string = "F" + collection_profile.GetCodeDecimal(_security);
            this.parent_canvas.axis_x.show_last = true;
            UpdateAxisYRange(Math.Max(this.rowMax / 2, 1));
            //触发更新，关闭编辑模式
            this.parent_canvas.BeginEditMode();
            // The finally block makes EndEditMode run even if assigning the series data throws.
            try
            {
                trendSeries.series_data = trendSeriesData;
                maSeries.series_data = maSeriesData;
            }
            finally
            {
                this.parent_canvas.EndEditMode();
            }
        }
    }




}
