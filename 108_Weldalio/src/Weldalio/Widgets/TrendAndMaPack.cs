/*
 * Keeps the state of an intraday trend chart pack. It adds the trend, average, auction, long-short
 * bar, disclosure and count series to its canvas, requests trend replies together with previous
 * close and settlement, and holds per-time dictionaries and axis ranges. When the pack is the main
 * series of a group, the cache methods keep the last trend, auction and realtime replies and fold
 * later pushes into them, so pushed items follow the same minute grid as requested ones. Theme,
 * size and setting handlers re-plot or reload through the shared canvas.
 */
using Weldalio.DataModel.Business;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.UI;
using System.Data;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets
{
    public sealed partial class TrendAndMaPack : TrendBasePack, IFunctionSettable
    {
        /// <summary>
        /// Keyed by time, and each value holds the several numbers recorded for that moment. The
        /// trend push cache scans these keys to find the latest time before an incoming push.
        /// </summary>
        private
            // 价格 -> 一个price可以有多个数据值 比如 开高低收
            Dictionary<DateTime, float_item_data> float_dic = new Dictionary<DateTime, float_item_data>();
        private
            Dictionary<DateTime, float_item_data> float_dic_auction = new Dictionary<DateTime, float_item_data>();
        private
            Dictionary<DateTime, float_item_data> float_dic_constant = new Dictionary<DateTime, float_item_data>();

        private double pre_close;//全局昨收价，两种情况更新，1。请求分时数据的时候，2.推送数据的时候(需要更新)
        private double history_pre_close;//如果是历史数据，才会更新
        private double cansupportIndex_preclose;
        private double pre_settlement;

        /// <summary>
        /// These start at opposite extremes so that the first real value compared replaces both.
        /// on_pre_candle_replied puts them back to these values before a new scan.
        /// </summary>
        private double trend_min = double.MaxValue, trend_max = double.MinValue;
        /// <summary>
        /// These stay NaN until an axis range is recorded, so any comparison with them is false
        /// until then.
        /// </summary>
        private double last_axis_y_min = double.NaN, last_axis_y_max = double.NaN;

        /// <summary>
        /// Same sentinel start as the trend range, and on_pre_candle_replied also resets it.
        /// </summary>
        private double ma_min = double.MaxValue, ma_max = double.MinValue;

        private double bid_min = double.MaxValue, bid_max = double.MinValue;
        private double kcb_max = double.MaxValue, kcb_min = double.MinValue;

        public bool is_need_bid;
        public bool is_need_kcb;
        public bool is_need_info_mine_bar = false;
        public bool is_need_ma_line = true; //是否显示均价线，默认为true 
        public bool is_in_quotation_page;//行情页面进入

        private bool _showExchangeTime;

        /*
         * 分时图绘制流程：
         * 1.请求当天分时数据请求数据(09:15:00-15:00:00)，竞价数据(09:15:00-09:25:00) 统一格式为:(09:15:00-15:00:09)
         * 2.501001-686分时数据作为全局分时数据源，后往前+5min，requestdata(09:20:00-15:05:00)，作为竞价数据源
         * 3.501001-601989分时数据作为整个分时的数据源，数据格式一律为(09:30:00-15:00:09)
         */

        acuction_series_data bid_series_data = new acuction_series_data();
        kcb_auction_series_data bid_kcb_Series_data = new kcb_auction_series_data();
        polyline_series_data trend_series_data = new polyline_series_data();
        polyline_series_data ma_series_data = new polyline_series_data();
        discrete_series info_mine_series = new discrete_series(chart_family.info_mine_bar);

        /// <summary>
        /// The only series the constructor adds to the canvas with true as its second argument. Its
        /// pen is set again on every theme change.
        /// </summary>
        public polyline_series trend_series = new polyline_series { series_pen = Theme.Pens[PenKeys.DataTrendLine], is_main_seriese = true };
        auction_series bid_series = new auction_series();
        polyline_series ma_series = new polyline_series();
        kcb_auction_series bid_kcb_Series = new kcb_auction_series();

        //应市场要求  增加多空线图指标显示
        public bool need_hlz = true;
        column_series hlz_series = new column_series { family = chart_family.hlz_bar };
        column_series_data hlz_series_data = new column_series_data();
        private double max_hlz_value = 0;

        /// <summary>
        /// The size handler sets the canvas y ratios from row_max, not from these fields.
        /// </summary>
        public uint axes_y_ratios = 12;
        public uint axes_x_ratios = 4;
        public uint grid_lines_y_ratios = 12;
        public uint grid_lines_x_ratios = 8;
        /// <summary>
        /// Stays NaN until an opening price is assigned.
        /// </summary>
        public double open_price = double.NaN;

        /// <summary>
        /// Row count for the y axis and grid layout. It is recomputed on every canvas size change
        /// and never drops below 1.
        /// </summary>
        private uint row_max = 1;

        public string security_name = string.Empty;

        private System.Threading.Timer auctionUpdateTimer;

        #region info_mine系列的年报和季报用的点的颜色不统一出来了,摘出来使用私有变量.
        discrete_series_data m_info_mine_series_data = new discrete_series_data();
        #endregion

        public bool is_first_load_cur_pack = true; //单只股票分时绘制，标志位

        public bool is_first_reload_unusual_changes = true;

        #region title菜单

        /// <summary>
        /// Null until weldalio_func is set to trend. That null check keeps the panel from being
        /// built more than once.
        /// </summary>
        private DockPanel title_panel = null;

        private Label name_and_code = new Label();//合约代码

        public Label new_price_label = new Label //红盘绿盘黑
        {
            Content = "最新 ",
            VerticalContentAlignment = VerticalAlignment.Center,
            Margin = new Thickness(5, 0, 0, 0)
        };

        public Label rise_percentage_label = new Label//红盘 绿盘
        {
            Content = "",
            VerticalContentAlignment = VerticalAlignment.Center,
            Margin = new Thickness(5, 0, 0, 0)
        };

        public Label tatol_volume_label = new Label //总量 文字灰色
        {
            Content = "",
            VerticalContentAlignment = VerticalAlignment.Center,
            Margin = new Thickness(5, 0, 0, 0)
        };

        private int nameindex = 1;

        public Grid grid_over_lap_label = new Grid();


        #endregion

        #region notify
        private ChartGroupWidget _p_chart_Widget = null;
        #endregion

        private List<DataPushJob> overlap_push_job = new List<DataPushJob>();
        private List<DataPushJob> trend_push_job = new List<DataPushJob>();
        private List<DataPushJob> bid_push_job = new List<DataPushJob>();
        private List<DataPushJob> quotation_push_jobs = new List<DataPushJob>();
        private List<DataPushJob> kcb_push_job = new List<DataPushJob>();

        //节流  开发库底层实现节流2017.1.23
        private DateTime PrePushTickCount = DateTime.Now;

        double pre_mouse_x = 0;

        public bool _is_show_9zhuan = false;

        number_line_series number_series = new number_line_series();
        number_series_data number_data = new number_series_data();
        /// <summary>
        /// True for US, foreign, futures or spot, and option markets. It is evaluated again on each
        /// read, so it follows the current _security.Market.
        /// </summary>
        private bool ShouldUseFuturesIndex => MarketTypeExtension.IsOneOfUsa(_security.Market) || 
            MarketTypeExtension.IsOneOfForeign(_security.Market) ||
            MarketTypeExtension.IsFutureOrSpot(_security.Market) || 
            MarketTypeExtension.IsOption(_security.Market); //区分是否是期货合约分时图加载

        private bool IsFirstRequestTimeZone = true;    // 是否是第一次请求时区数据

        double new_per_close;   //实时昨收

        /// <summary>
        /// 批量合成请求分时回包的数据(会进行实时数据的计算)
        /// </summary>
        /// <param name="security">合约代码</param>
        /// <param name="date">请求的日期 格式为yyyyMMdd </param>
        /// <param name="fields">请求的字段</param>
        /// <returns></returns>
        internal async Task<TrendReplyData> BatchRequestTrend(Security security, string date, IEnumerable<QuoteField> fields)
        {

            // 请求趋势表
            IEnumerable<DataResponseV2> rsp_v2 = await NewProtocol.DataCenter.RequestTrendV2(security, date, fields); //分时数据请求
            // Building TrendReplyData runs on a worker thread. The time conversion argument is
            // taken there from _showExchangeTime, so a changed setting applies to the next
            // request.
            TrendReplyData reply_data = await Task.Run(() =>
            {
                //获取交易所时间
                ConvertTimeArg time_convert_arg = Helpers.GetTimeConvertArg(security, _showExchangeTime, _security);
                
                return new TrendReplyData(rsp_v2, time_convert_arg);
            });
            
            // An empty date means the current day. Previous close and settlement then come from a
            // realtime request rather than from a daily candle.
            if (String.IsNullOrEmpty(date))
            {
                // 请求实时数据表,计算昨收之类的
                IEnumerable<DataResponseV2> o = await NewProtocol.DataCenter.RequestRealtimeV2(security, new[] { QuoteFields.prev_close, QuoteFields.pre_settlement }); //昨收价数据请求
                
                var datas = new RealtimeReplyData(o, null);
                o.Reset();
                
                // data_ex is set only when the realtime reply contains this security; otherwise it
                // keeps whatever TrendReplyData produced.
                if (datas.data != null && datas.data.ContainsKey(security))
                {
                    reply_data.data_ex = datas.data[security].ConvertToFieldValueDic();
                }
            }
            else
            {
                // A dated request writes candle fields into data_ex, so data_ex must already
                // exist. When it is null, the reply is returned without making the candle request.
                if (reply_data.data_ex == null)
                {
                    return reply_data;
                }

                //如果请求日期为0，则请求历史分时日期的数据
                var candle_rsp = new CandleReplyDataV2(await NewProtocol.DataCenter.RequestCandleV2(security, Periods.day, 1, date, new[] { QuoteFields.prev_close, QuoteFields.pre_settlement }, right_opt), Periods.day, null);
                //遍历返回的data字段 取对应日期的数据
                for (var i = 0; i < candle_rsp.data.Count; i++)
                {
                    var v = candle_rsp.data[i];

                    // Candle dates are compared as yyyyMMdd strings, the same format as the date
                    // argument.
                    var v_datetime = v[QuoteFields.date_time].ValueAsString();
                    string request_date = date;
                    // A date of "0" is replaced by _history_trend_date formatted the same way
                    // before the comparison.
                    if (date == "0")
                    {
                        request_date = _history_trend_date.ToString("yyyyMMdd");
                    }
                    if (v_datetime == request_date)
                    {
                        // Every field of the matching candle overwrites the same key in data_ex,
                        // so its previous close and settlement replace any values already there.
                        // Only the first matching candle is used.
                        foreach (var prop in v)
                            reply_data.data_ex[prop.Key] = prop.Value;

                        break;
                    }
                }
            }

            return reply_data;
        }

        /// <summary>
        /// 当列表请求切换合约回调的时候缓存的 价格数据
        /// </summary>
        Dictionary<Field, FieldValue> group_trend_pre_request_cache_dic;

        /// <summary>
        /// 当列表请求切换合约回调的时候缓存的 trend数据
        /// </summary>
        TrendReplyData group_trend_data_cache_dic;

        /// <summary>
        /// 当列表请求切换合约回调的时候缓存的 分时竞价 数据
        /// </summary>
        AuctionReplyData group_bid_data_cache_dic;

        /// <summary>
        /// Only a group's main series keeps caches. With the constructor's default group id of -1,
        /// none of the cache methods stores anything.
        /// </summary>
        public void cache_pre_realtime_data(RealtimeReplyData realtime_replied)
        {
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                if (group_trend_pre_request_cache_dic == null)
                {
                    group_trend_pre_request_cache_dic = new Dictionary<Field, FieldValue>();
                }
                // If the reply lacks this security, the dictionary keeps its previous content, or
                // stays empty when it was just created.
                if (realtime_replied.data.ContainsKey(_security))
                {
                    var cache = realtime_replied.data[_security];
                    group_trend_pre_request_cache_dic = cache.ConvertToFieldValueDic();
                }
            }
        }

        /// <summary>
        /// Stores the whole reply; cache_realtime_PushData later updates its items and appends new
        /// ones to it.
        /// </summary>
        public void cache_realtime_trend_data(TrendReplyData trend_replied)
        {
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                group_trend_data_cache_dic = trend_replied;
            }
        }

        /// <summary>
        /// Stores the auction reply whose Table cache_push_biddata later appends pushed rows to.
        /// </summary>
        public void cache_realtime_bid_data(AuctionReplyData auction_replied)
        {
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                group_bid_data_cache_dic = auction_replied;
            }
        }

        public void cache_push_biddata(AuctionPushDataV2 reply)
        {
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                try
                {
                    // When the cached table is still null, the pushed table replaces it whole and
                    // this push's items are not added row by row. A null cache object throws here
                    // and the outer catch logs the exception.
                    if (group_bid_data_cache_dic.Table == null)
                    {
                        group_bid_data_cache_dic.ReplaceDataTable(reply.table);
                    }
                    else
                    {
                        // An empty push adds no rows.
                        if (group_bid_data_cache_dic == null || reply.data.Count == 0)
                        {
                            return;
                        }
                        foreach (AuctionPushDataItemV2 item in reply.data)
                        {
                            double latest_ = item.field_values[QuoteFields.latest].ValueAsDouble();//竞价持仓
                            double volume_ = item.field_values[QuoteFields.latest_transaction_volume].ValueAsDouble();//竞价成交量

                            // A NaN price takes the y axis base value. A double.MinValue price
                            // ends processing of the whole push, leaving rows already added for
                            // earlier items in place.
                            if (double.IsNaN(latest_))
                            {
                                latest_ = parent_canvas.axis_y.base_value;
                            }
                            if (latest_ == double.MinValue)
                            {
                                return;
                            }
                            DateTime date_time_ = item.date_time;

                            DataRow trend_data_row = group_bid_data_cache_dic.Table.NewRow();
                            // The row holds the time as a Unix timestamp, not as a DateTime.
                            trend_data_row[DataResponseV2.QuoteFieldToDataColumn(group_bid_data_cache_dic.Table, QuoteFields.date_time)] = date_time_.DateTimeToUnixTimeStamp();
                            trend_data_row[DataResponseV2.QuoteFieldToDataColumn(group_bid_data_cache_dic.Table, QuoteFields.latest)] = latest_;
                            trend_data_row[DataResponseV2.QuoteFieldToDataColumn(group_bid_data_cache_dic.Table, QuoteFields.latest_transaction_volume)] = volume_;

                            if (item.field_values.ContainsKey(QuoteFields.bid_count_2))
                            {
                                double value_ = item.field_values[QuoteFields.bid_count_2].ValueAsDouble(); //买方持仓
                                // A no-update marker carries the buyer value of the last row
                                // forward, or uses 0 when the table has no rows yet, so every
                                // appended row has a value.
                                if (value_.IsPushNoUpdate())
                                {
                                    try
                                    {
                                        if (group_bid_data_cache_dic.Table.Rows.Count > 0)
                                        {
                                            var lastRow = group_bid_data_cache_dic.Table.Rows[group_bid_data_cache_dic.Table.Rows.Count - 1];
                                            trend_data_row[DataResponseV2.QuoteFieldToDataColumn(group_bid_data_cache_dic.Table, QuoteFields.bid_count_2)] = lastRow[DataResponseV2.QuoteFieldToDataColumn(group_bid_data_cache_dic.Table, QuoteFields.bid_count_2)];
                                        }
                                        else
                                        {
                                            trend_data_row[DataResponseV2.QuoteFieldToDataColumn(group_bid_data_cache_dic.Table, QuoteFields.bid_count_2)] = 0;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        Logger.Error("bid_count_2更新异常", true);
                                    }
                                }
                                else
                                {
                                    trend_data_row[DataResponseV2.QuoteFieldToDataColumn(group_bid_data_cache_dic.Table, QuoteFields.bid_count_2)] = value_;
                                }
                            }

                            // The seller count follows the same carry-forward rule as the buyer
                            // count.
                            if (item.field_values.ContainsKey(QuoteFields.ask_count_2))
                            {
                                if (item.field_values[QuoteFields.ask_count_2].ValueAsDouble().IsPushNoUpdate())
                                {
                                    try
                                    {
                                        if (group_bid_data_cache_dic.Table.Rows.Count > 0)
                                        {
                                            var lastRow = group_bid_data_cache_dic.Table.Rows[group_bid_data_cache_dic.Table.Rows.Count - 1];
                                            trend_data_row[DataResponseV2.QuoteFieldToDataColumn(group_bid_data_cache_dic.Table, QuoteFields.ask_count_2)] = lastRow[DataResponseV2.QuoteFieldToDataColumn(group_bid_data_cache_dic.Table, QuoteFields.ask_count_2)];
                                        }
                                        else
                                        {
                                            trend_data_row[DataResponseV2.QuoteFieldToDataColumn(group_bid_data_cache_dic.Table, QuoteFields.ask_count_2)] = 0;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        Logger.Error("ask_count_2更新异常", true);
                                    }
                                }
                                else
                                {
                                    trend_data_row[DataResponseV2.QuoteFieldToDataColumn(group_bid_data_cache_dic.Table, QuoteFields.ask_count_2)] = item.field_values[QuoteFields.ask_count_2].ValueAsDouble();
                                }
                            }
                            // Columns the push did not supply stay unset in the new row.
                            group_bid_data_cache_dic.Table.Rows.Add(trend_data_row);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error($"竞价推送缓存更新异常 {ex}", true);
                }
            }
        }

        /// <summary>
        /// 缓存trend推送数据的函数
        /// </summary>
        public void cache_realtime_PushData(TrendPushDataV2 reply, Security replyCode)
        {
            // Only the first item of the push is used. An empty data list throws, and the catch
            // below logs the exception.
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                try
                {
                    TrendPushDataItemV2 reply_data_ = reply.data[0];

                    var field = reply_data_.field_values[QuoteFields.latest];
                    var new_latest_ = field.ValueAsDouble();

                    // In multi-day mode a double.MinValue price drops the push. Otherwise NaN,
                    // zero or double.MinValue is replaced by the y axis base value.
                    if (new_latest_ == double.MinValue && mulity_day_trend_count > 1)
                        return;  //这儿是处理多日趋势时的合成处理
                    if (double.IsNaN(new_latest_) || new_latest_ == 0d || new_latest_ == double.MinValue)
                        new_latest_ = parent_canvas.axis_y.base_value;
                    
                    // 149377  收评里没有13-15点的数据，要保证打点的点数量一致！！
                    DateTime new_date;
                    // Under the new time rule, the push time moves to the next whole minute unless
                    // FilterTrendData supplies a merged time, so 10:31:45 becomes 10:32:00. If the
                    // result lands on minute 1 and has no axis index, it steps back one minute, so
                    // 02:01:00 becomes 02:00:00.
                    if (time_zone_market_info_service.instance.IsNewTime(_security))
                    {
                        DateTime new_datetime = default(DateTime);
                        if (FilterTrendData(reply_data_.date_time, ref new_datetime)) //处理时区不同的合并时间
                            new_date = new_datetime;
                        else
                        {
                            var t = reply_data_.date_time;
                            new_date = t.AddSeconds(-t.Second).AddMinutes(1);
                            // 霍尔果斯 亚洲交易时间是次日凌晨的01:36  特殊处理逻辑
                            if (new_date.Minute == 1 && parent_canvas.axis_x.value_to_index(new_date) < 0)
                            {
                                new_date = new_date.AddMinutes(-1);
                            }
                        }
                    }
                    else
                    {
                        // Otherwise the whole seconds are dropped, so 10:31:45 becomes 10:31:00.
                        new_date = reply_data_.date_time.AddSeconds(-reply_data_.date_time.Second);
                    }
                    
                    
                    DateTime pre_date = DateTime.MinValue;
                    // pre_date becomes the latest float_dic key earlier than new_date, or
                    // DateTime.MinValue if there is none. For example, keys 10:29 and 10:30 with
                    // new_date 10:32 give 10:30.
                    foreach (var trend in float_dic)
                    {
                        if (trend.Key < new_date && trend.Key > pre_date)
                        {
                            pre_date = trend.Key;
                        } 
                    }
                    // A true result from filter drops the push before anything is cached.
                    if (filter(new_date, pre_date, reply_data_.field_values))
                        return;
                    handle_noUpdate(new_date, pre_date, reply_data_.field_values);

                    // When the axis returns the -1 fallback for new_date, the push time is
                    // replaced by the time of the cached item at the last plotted index. For
                    // example, 120 plotted points use cache item 119.
                    if (parent_canvas.axis_x.value_to_ratio(new_date, -1d) == -1d)
                    {
                        if (((group_trend_data_cache_dic == null) || (group_trend_data_cache_dic.data.Count == 0) || (trend_series_data.points.Count == 0)))
                        {
                            return;
                        }
                        new_date = group_trend_data_cache_dic.data[trend_series_data.points.Count - 1].date_time;
                    }

                    if (group_trend_data_cache_dic == null)
                        return;

                    var add = true;
                    TrendReplyDataItem trend_end_item = null;

                    // One pass finds the cached item at pre_date, which gap filling copies later.
                    // It also finds any item already at new_date; that item takes the pushed
                    // fields and turns adding off.
                    foreach (var data in group_trend_data_cache_dic.data)
                    {
                        if (data.date_time == pre_date)
                        {
                            trend_end_item = data;
                        }

                        if (data.date_time == new_date)
                        {
                            foreach (var field_value in reply_data_.field_values)
                            {
                                data.field_values[field_value.Key] = field_value.Value;
                            }
                            add = false;
                            break;
                        }
                    }

                    // Existing items are updated for any code, but new items are appended only
                    // when the push belongs to the current Security.
                    if (replyCode != Security)
                        return;

                    if (add)
                    {
                        var current_index = parent_canvas.axis_x.value_to_index(new_date);
                        var pre_index = parent_canvas.axis_x.value_to_index(pre_date);
                        // Skipped indexes between the two times are filled with copies of the
                        // pre_date item's fields. For example, indexes 10 and 13 add items at 11
                        // and 12. Nothing is filled when no cached item matched pre_date.
                        if (current_index - pre_index >= 2 && !pre_date.Equals(DateTime.MinValue))
                        {
                            Logger.Debug($"由于推送来的数据，索引差值大于等于2，则添加{pre_index}-{current_index}之间的数据", true);

                            for (int i = pre_index + 1; i < current_index; i++)
                            {
                                if (trend_end_item != null)
                                {
                                    DateTime time = parent_canvas.axis_x.index_to_value(i);
                                    group_trend_data_cache_dic.data.Add(new TrendReplyDataItem(time, trend_end_item.field_values, true));
                                }
                            }
                        }

                        var data = new TrendReplyDataItem(new_date, reply_data_.field_values, true);
                        group_trend_data_cache_dic.data.Add(data);
                        // Realtime fields recorded for this minute fill only the keys the push
                        // left out, so pushed values take precedence.
                        if (realtime_field_dic.ContainsKey(new_date))
                        {
                            foreach (var realtime_item in realtime_field_dic[new_date])
                            {
                                if (!data.field_values.ContainsKey(realtime_item.Key))
                                {
                                    data.field_values[realtime_item.Key] = realtime_item.Value;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error($"分时推送缓存更新异常 {ex}", true);
                }
            }
        }

        #region MultiItems叠加加载
        public List<linse_series_to_security> list_over_lap_polyline = new List<linse_series_to_security>();
        public List<code_to_name> list_over_lap = new List<code_to_name>();
        public List<int> list_color_index = new List<int>();
        private readonly QuoteField[] over_lap_field_list = { QuoteFields.high, QuoteFields.low, QuoteFields.prev_close, QuoteFields.pre_settlement };
        private string mulity_trend_date = ""; //在切换多日趋势时保存日期
        #endregion
        
        private HashSet<QuoteField> realtime_subscribe_fields = new HashSet<QuoteField>();
        /// <summary>
        /// Realtime values per minute. The trend push cache copies the entry for the new minute
        /// into each item it appends.
        /// </summary>
        private Dictionary<DateTime, Dictionary<QuoteField, FieldValue>> realtime_field_dic = new Dictionary<DateTime, Dictionary<QuoteField, FieldValue>>();


        private List<double> per_close_list=new List<double>();

        #region 分时竞价时间段刷新
        /// <summary>
        /// 竞价更新数据锁
        /// </summary>
        private int indexAucUpdateLock = 0;
        #endregion

        /// <summary>
        /// Child series refresh their colours first, then the base pack. The trend and average pens
        /// are set after the base call, and the canvas re-plots last so the new pens are used. Here
        /// the average line gets the DataAveLine pen, while the constructor gives it Gold7.
        /// </summary>
        public override void DoThemeColorChanged()
        {
            bid_series.DoThemeColorChanged();
            hlz_series.DoThemeColorChanged();
            bid_kcb_Series.DoThemeColorChanged();

            base.DoThemeColorChanged(); //处理一部分图形属性

            //这里仅仅是为了换肤
            trend_series.series_pen = Theme.Pens[PenKeys.DataTrendLine];
            ma_series.series_pen = Theme.Pens[PenKeys.DataAveLine];

            parent_canvas.re_plot_all_serieses();
        }

        /// <summary>
        /// Both names are fixed, and their setters ignore any assigned value.
        /// </summary>
        public override string pack_name { get { return "分时"; } set { } }

        public override string display_name { get { return "分时"; } set { } }

        /// <summary>
        /// The getter always reports price_ratio, whatever was set. Setting trend builds the title
        /// panel once; any other value does nothing.
        /// </summary>
        public weldalio_function weldalio_func
        {
            get { return weldalio_function.price_ratio; }
            set
            {
                if (value == weldalio_function.trend && title_panel == null)
                {
                    create_titile_panel();
                }
            }
        }

        /// <summary>
        /// Maps a mouse x to an axis value through its ratio across the plot area. For example, a
        /// left edge of 50, a width of 500 and x of 300 give a ratio of 0.5.
        /// </summary>
        public DateTime history_trend_date(double mouse_x)
        {
            double coord = (mouse_x - parent_canvas.plot_area.TopLeft.X) / parent_canvas.plot_area.Width;
            return parent_canvas.axis_x.ratio_to_value(coord);
        }

        /// <summary>
        /// Series are added in a fixed order, and only trend_series is passed true. The group id
        /// and main flag are stored afterwards, and the cache methods stay inactive unless a
        /// positive id and a true flag are given.
        /// </summary>
        public TrendAndMaPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            init_labels();

            parent_chart_navi = chart_navi;
            
            // need_hlz is read during construction, so only its initializer value affects whether
            // the bars are added.
            if (need_hlz)
            {
                //应市场要求  添加多空线指标图形
                parent_canvas.add_series(hlz_series, false);
            }

            parent_canvas.add_series(ma_series, false);
            parent_canvas.add_series(trend_series, true); //显示数据
            parent_canvas.add_series(info_mine_series, false); //显示财报数据
            parent_canvas.add_series(bid_series, false);//显示55
            parent_canvas.add_series(bid_kcb_Series, false);//显示25
            parent_canvas.add_series(number_series, false);//显示9转
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            is_need_info_mine_bar = true;//增加判断 财报数据 不进行合约切换
            ma_series.series_pen = Theme.Pens[PenKeys.Gold7];

            //新分时鼠标事件管理
            chart_navi.MouseLeftButtonDown += on_trend_and_ma_pack_leftbuttondown;
            bid_series.type = 0;

            // On every resize, floor(height / 2 / 30) * 2 gives an even row count; a height of 400
            // gives floor(6.67) = 6, so 12 rows. The count is at least 1 and is fixed at 2 when
            // IsMiniApp is true.
            parent_canvas.SizeChanged += (IChannelSender, e) =>
            {
                var plot_height = parent_canvas.plot_area.Height;
                row_max = ((uint)System.Math.Floor(plot_height / 2 / 30)) * 2;
                if (row_max < 1u)
                    row_max = 1u;
                if (IsMiniApp)
                    row_max = 2;
                // The axes and grid lines use the same layout, so labels line up with their lines.
                parent_canvas.axes.y_ratios = Misc.average_layout(row_max);
                parent_canvas.grid_lines.y_ratios = Misc.average_layout(row_max);
                parent_canvas.re_plot_all_serieses();
                Logger.Debug($"重新绘制分时数据{Security}", true);
            };
            //自选股增加时的变化通知
            NewProtocol.SelfStock.SelfStockChanged += (sender, e) =>
            {
                // Self-stock changes rebuild only the name and code entries of the title bar with
                // the current colour key, and only while the chart widget exists and is visible.
                if (p_chart_Widget != null && p_chart_Widget.IsVisible)
                {
                    //获取标题信息
                    TitleBarDataNotifyEventArgs title_bar_data_notify_event_args = new TitleBarDataNotifyEventArgs();
                    string self_stock_brush_color_key = Helpers.GetSelfStockBrushColorKey(Security);
                    title_bar_data_notify_event_args.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(new summary_value(null, self_stock_brush_color_key, SeriesMark.None, string.Empty, string.Empty, false)));
                    title_bar_data_notify_event_args.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(new summary_value(null, self_stock_brush_color_key, SeriesMark.None, string.Empty, string.Empty, false)));

                    p_chart_Widget.FillTitleBarContent(null, GetType(), title_bar_data_notify_event_args);
                }
            };
            // Exchange time starts off; SettingApplied turns it on from the saved setting.
            _showExchangeTime = false;
        }

        /// <summary>
        /// Only the exact string "true" enables exchange time. If the value equals the current
        /// flag, nothing happens. Otherwise reassigning Security to itself runs its setter again
        /// with the new flag, so later trend requests convert times differently.
        /// </summary>
        public void SettingApplied()
        {
            var time_local = personal_center.instance.GetValue("function_set/other_settle/exchange_local_time");
            bool time_kind = time_local == "true";

            if (time_kind == _showExchangeTime)
            {
                return;
            }

            _showExchangeTime = time_kind;
            Security = Security;
        }

        /// <summary>
        /// 前一天的分时数据请求失败，有可能是数据源里没有数据，也有可能别的异常引起的请求失败
        /// </summary>
        /// <param name="pre_replied"></param>
        private void on_pre_candle_replied(CandleReplyDataV2 pre_replied)
        {
            // The ranges are reset before the scan. Each candle before the matching date leaves
            // its close in history_pre_close, so the last one read before the match supplies the
            // previous close. On a match, the secondary axis becomes a percent axis from 0 with
            // two decimals and do_other_request runs; with no match it never runs.
            trend_min = double.MaxValue;
            trend_max = double.MinValue;
            ma_min = double.MaxValue;
            ma_max = double.MinValue;
            for (var i = 0; i < pre_replied.data.Count; i++)
            {
                var v = pre_replied.data[i];

                var v_datetime = v[QuoteFields.date_time].ValueAsString();
                if (v_datetime == _history_trend_date.ToString("yyyyMMdd"))
                {
                    parent_canvas.axis_ya.base_value = 0;
                    parent_canvas.axis_ya.format_string = "P2";
                    do_other_request();
                    break;
                }
                else
                {
                    history_pre_close = v[QuoteFields.close].ValueAsDouble();
                }
            }
        }

        void init_labels()
        {
            // The latest-price label starts in the unchanged colour.
            new_price_label.SetForegroundKey(BrushKeys.DataUnchanged);
        }

        /// <summary>
        /// Labels dock left in insertion order, with the overlay grid last. The grid gets three
        /// auto-width columns for overlay labels. The panel is kept in title_panel as well as
        /// returned.
        /// </summary>
        DockPanel create_titile_panel()
        {
            title_panel = new DockPanel();

            name_and_code.SetForegroundKey(BrushKeys.DataAveLine);

            DockPanel.SetDock(new_price_label, Dock.Left);
            DockPanel.SetDock(rise_percentage_label, Dock.Left);
            DockPanel.SetDock(tatol_volume_label, Dock.Left);
            DockPanel.SetDock(grid_over_lap_label, Dock.Left);
            title_panel.Children.Add(name_and_code);
            title_panel.Children.Add(new_price_label);
            title_panel.Children.Add(rise_percentage_label);
            title_panel.Children.Add(tatol_volume_label);
            title_panel.Children.Add(grid_over_lap_label);//grid_over_lap_label 放在靠左位置
            for (int i=0;i<3;i++)
            {
                ColumnDefinition column = new ColumnDefinition
                {
                    Width =GridLength.Auto
                };
                grid_over_lap_label.ColumnDefinitions.Add(column);
            }
            DockPanel.SetDock(name_and_code, Dock.Left);

            parent_chart_navi.core_chart.top_bar.SetForegroundKey(BrushKeys.Gray8);
            return title_panel;
        }

        public bool is_first_load = true;
    }
}
