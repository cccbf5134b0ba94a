/*
 * Draws one security's intraday price line and average-price line on a chart canvas, fits the
 * price and percentage axes, and feeds hover summaries and title-bar values. StartDataFeed clears
 * state and calls pre_request. Its daily-candle or realtime reply sets the open and base close,
 * then do_other_request asks SuperTradeCache for minute details and subscribes to pushes. Only the
 * group's main series caches replies in group_trend_data_cache_dic, rebuilds the lines and
 * float_dic, and passes updates to the other packs of its group. Multi-day mode merges up to five
 * days of minutes, each measured against its own previous close.
 */
using Weldalio.DataModel.Business;
using ReplyData = Weldalio.Core.ReplyData;
using CefSharp;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Cache;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A trend pack built on TradeTrendBasePack. Through IFunctionSettable it reports a fixed
    /// weldalio_func value.
    /// </summary>
    public sealed class TradeTrendAndMaPack : TradeTrendBasePack, IFunctionSettable
    {
        public bool IsNeedCollectData { get; set; }

        /// <summary>
        /// Hover rows keyed by the minute's DateTime. update_replied and mulity_update_replied
        /// clear and refill it on every rebuild. The summary methods, UpdateTopBarInfo and
        /// get_last_point_ma_value look rows up by exact time, so a hover time that is not a stored
        /// minute finds nothing.
        /// </summary>
        Dictionary<DateTime, float_item_data> float_dic = new Dictionary<DateTime, float_item_data>();
        /// <summary>
        /// The extremes start at the opposite sentinels, so the first real value replaces each one.
        /// StartDataFeed and update_pre_replied reset them. The trend pair also takes in average
        /// prices, so reset_axis_y_range fits both lines.
        /// </summary>
        private double trend_min = double.MaxValue, trend_max = double.MinValue, ma_min = double.MaxValue, ma_max = double.MinValue;
        /// <summary>
        /// Base used for rise and fall in single-day rebuilds. It is read from the group
        /// pre-request cache's prev_close field. In multi-day mode deal_mulity_trend_by_type
        /// replaces it with the oldest shown day's stored close.
        /// </summary>
        private double pre_close;
        /// <summary>
        /// Tracks whether ma_series is currently on the canvas. The constructor adds the series, so
        /// it starts true, and set_is_show_ma_line compares against it before adding or removing.
        /// </summary>
        public bool is_need_ma_line = true;

        /// <summary>
        /// These two data objects are reused for the life of the pack. Rebuilds clear and refill
        /// their points and then assign them back to the series' series_data.
        /// </summary>
        polyline_series_data trend_series_data = new polyline_series_data();
        polyline_series_data ma_series_data = new polyline_series_data();

        polyline_series trend_series = new polyline_series()
        {
            series_pen = Theme.Pens[PenKeys.Blue6]
        };

        polyline_series ma_series = new polyline_series();

        public uint axes_y_ratios = 12;
        public uint axes_x_ratios = 4;
        public uint grid_lines_y_ratios = 12;
        public uint grid_lines_x_ratios = 8;

        /// <summary>
        /// Set from the open field in update_pre_replied; stays NaN until a pre-request reply
        /// carries an open.
        /// </summary>
        public double open_price = double.NaN;
        /// <summary>
        /// Even row count for the price axis, recomputed from the plot height in several places.
        /// reset_axis_y_range receives half of it as the minimum number of price ticks on each side
        /// of the base.
        /// </summary>
        private uint row_max = 1;

        private string _security_name = string.Empty;

        /// <summary>
        /// -1 means nothing is outstanding. Positive ids are cancelled through SuperTradeCache in
        /// StopDataFeed, and SubScribeId also in do_other_request before a new subscription. Each
        /// request call overwrites RequestId, so only the latest request can be cancelled.
        /// </summary>
        private int RequestId = -1; private int SubScribeId = -1;

        /// <summary>
        /// Fields asked for in every minute-detail request and subscription: price, cumulative
        /// volume and amount, last trade volume and average price. update_replied reads these from
        /// each item.
        /// </summary>
        List<QuoteField> defulatfields = new List<QuoteField>() { QuoteFields.latest, QuoteFields.transaction_volume, QuoteFields.transaction_amount, QuoteFields.latest_transaction_volume, QuoteFields.average_price };
        /// <summary>
        /// StartDataFeed sets this back to true when the enclosing group widget's family is Basic.
        /// </summary>
        public bool is_first_load_cur_pack = true;

        /// <summary>
        /// Realtime quote push jobs. PushStop unhooks DoSubScribeReply from each one, stops them
        /// and empties the list, so a resubscription never stacks a second handler.
        /// </summary>
        List<DataPushJob> push_jobs = new List<DataPushJob>();
        /// <summary>
        /// Found lazily as the nearest ChartGroupWidget ancestor of parent_chart_navi. Several
        /// methods repeat the lookup while it is still null.
        /// </summary>
        public ChartGroupWidget p_chart_Widget;

        /// <summary>
        /// Its Tick runs Cpj. StartDataFeed starts it and StopDataFeed stops it.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Hover times queued by SetTradeHelper. Cpj uses only the last one and then clears the
        /// list, so a burst of mouse moves becomes one update for the TradingHistory and
        /// BidAskRankBoard widgets.
        /// </summary>
        public List<DateTime> HelpTimes = new List<DateTime>();
        /// <summary>
        /// Last hover time. A default DateTime has year 1, which the year checks against 1970 treat
        /// as unset.
        /// </summary>
        public DateTime HelpTime;
        /// <summary>
        /// Reference price that make_summary_value uses to colour the latest and average prices.
        /// The summary methods set it for the hovered day, taking the day's own close in multi-day
        /// mode.
        /// </summary>
        private double new_per_close;

        /// <summary>
        /// One-shot flag. When it is set, the next clear_mulity_trend_data keeps mulity_date_list
        /// and the per-day minute caches and only resets the flag, so returning to a single day can
        /// reuse them.
        /// </summary>
        private bool is_need_save_cache;
        /// <summary>
        /// yyyyMMdd day that request fetches in multi-day mode. While it is empty, request returns
        /// without asking for anything.
        /// </summary>
        private string mulity_trend_date = "";

        /// <summary>
        /// Trading sessions for the x axis. update_replied and deal_mulity_trend_by_type rebuild it
        /// from fixed session bounds on the first minute's date.
        /// </summary>
        public TradeTimeSpanCollection trade_time_spans = new TradeTimeSpanCollection(Array.Empty<string>());

        List<double> per_close_list = new List<double>();

        /// <summary>
        /// Minute times handed to axis_x to lay out the sessions. on_pushed appends to it in
        /// multi-day mode.
        /// </summary>
        private List<DateTime> session_list;

        /// <summary>
        /// Pairs a security with a display name plus the series, label, base value and per-date
        /// base values used to draw it. The constructor fills only the security and name, and
        /// color_index stays -1 until something assigns it.
        /// </summary>
        public class code_to_name
        {
            public Security _se;
            public string _name;

            public polyline_series data;
            public Label slabel;
            public double base_value;

            public Dictionary<string, double> over_mulity_date_basevalue = new Dictionary<string, double>();

            public int color_index = -1;

            public code_to_name(Security se, string name)
            {
                _se = se;
                _name = name;
            }
        }

        /// <summary>
        /// The getter always returns the fixed label and the setter discards its value, so
        /// assigning pack_name has no effect.
        /// </summary>
        public override string pack_name
        {
            get
            {
                return "分时";
            }

            set
            {
            }
        }

        /// <summary>
        /// Returns the same fixed label as pack_name, and assigning it does nothing.
        /// </summary>
        public override string display_name
        {
            get
            {
                return "分时";
            }

            set
            {
            }
        }

        /// <summary>
        /// Write-only. It stores the name and pushes it to the group title bar. The push also reads
        /// _security.Code, so the security must be set before this is assigned.
        /// </summary>
        public string security_name
        {
            set
            {
                _security_name = value;
                var fields_data = new Dictionary<Field, FieldValue>();
                fields_data[QuoteFields.security_name] = new FieldValue(FieldDataType.String, _security_name);
                p_chart_widget_top_bar(fields_data);
            }
        }

        /// <summary>
        /// Maps a mouse x position to an x-axis time through its ratio across the plot area. For
        /// example, with the plot starting at x 50 and 500 wide, a mouse at 300 gives ratio 0.5,
        /// the middle of the trading time axis.
        /// </summary>
        public DateTime history_trend_date(double mouse_x)
        {
            var ratio = (mouse_x - parent_canvas.plot_area.TopLeft.X) / parent_canvas.plot_area.Width;
            return parent_canvas.axis_x.ratio_to_value(ratio);
        }

        public TradeTrendAndMaPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            this.parent_chart_navi = chart_navi;

            // Marks only the price line with the Trade family; the average line keeps its default.
            trend_series.family = Weldalio.Sdk.chart_family.Trade;

            parent_canvas.add_series(ma_series, false);

            parent_canvas.add_series(trend_series, true);

            // Colours the ranctange overlay, which SetTradeHelpLine later places over the hovered
            // minute.
            parent_canvas.ranctange.DrawBrushKey = BrushKeys.T3;

            this.m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // The average line gets its own pen, and DoThemeColorChanged sets it again when the
            // theme changes.
            ma_series.series_pen = Theme.Pens[PenKeys.DataAveLine];

            // On resize the row count follows the new height, the series are replotted, and the
            // hover band is redrawn at the last help time, because its x positions depend on the
            // canvas width.
            this.parent_canvas.SizeChanged += (IChannelSender, e) =>
            {
                var h = parent_canvas.plot_area.Height;

                // One row per 30 px in each half, kept even. For a 400 px plot, 400 / 2 / 30 =
                // 6.67, which floors to 6 and gives 12 rows. Below 60 px the formula gives 0,
                // which the next check raises to 1.
                row_max = (uint)(Math.Floor(h / 2.0 / 30.0)) * 2;
                if (row_max < 1)
                {
                    row_max = 1;
                }
                parent_canvas.axes.y_ratios = Misc.average_layout(row_max);
                parent_canvas.grid_lines.y_ratios = Misc.average_layout(row_max);
                parent_canvas.re_plot_all_serieses();

                // Skips the redraw while HelpTime is still the default value.
                if (HelpTime.Year > 1970)
                {
                    SetTradeHelpLine(HelpTime);
                }

            };

            // Recolours the name and code in the title bar when the self-stock list changes. The
            // summary values carry no text, only the colour key for this security.
            Weldalio.Sdk.NewProtocol.SelfStock.SelfStockChanged += (sender, e) =>
            {
                if (p_chart_Widget != null && p_chart_Widget.IsVisible)
                {
                    var arg = new TitleBarDataNotifyEventArgs();
                    var color_key = Weldalio.Sdk.Helpers.GetSelfStockBrushColorKey(this.Security);
                    arg.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(new summary_value(null, color_key, SeriesMark.None, string.Empty, string.Empty)));
                    arg.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(new summary_value(null, color_key, SeriesMark.None, string.Empty, string.Empty)));
                    p_chart_Widget.FillTitleBarContent(null, GetType(), arg);
                }
            };

            // TimeSpan(long) counts 100 ns ticks, so 80 ticks is an 8 microsecond interval and the
            // timer fires about as often as the dispatcher runs it.
            timer.Interval = new TimeSpan(80);
            // The timer stays idle until StartDataFeed starts it.
            timer.Stop();
            timer.Tick += Cpj;
        }

        /// <summary>
        /// async void, so callers cannot await it. Each call starts a full reload that ends in
        /// on_pre_replied and then do_other_request.
        /// </summary>
        public async void pre_request()
        {
            // Dropping the cached minutes makes update_replied return early until a new minute
            // reply is cached, so stale data from another security or day is not redrawn.
            group_trend_data_cache_dic = null;

            // A null or bad security ends the reload here, and no minute request or subscription
            // follows.
            if (Security.IsNullOrBad(_security))
            {
                return;
            }

            if (this.is_history_trend)
            {
                // For a past day a single daily candle is fetched. It supplies the open and the
                // previous close or settlement for that date.
                List<QuoteField> fields = new List<QuoteField>() { QuoteFields.full_code, QuoteFields.date_time, QuoteFields.latest, QuoteFields.transaction_volume, QuoteFields.transaction_amount, QuoteFields.prev_close, QuoteFields.pre_settlement, QuoteFields.security_name, QuoteFields.high, QuoteFields.low, QuoteFields.open };

                // Asks for one daily candle for the history date in yyyyMMdd form, using the
                // pack's right_opt setting.
                CandleReplyDataV2 pre_replied = new CandleReplyDataV2(
                        await Weldalio.Sdk.NewProtocol.DataCenter.RequestCandleV2(_security, Periods.day, 1, _history_trend_date.ToString("yyyyMMdd"), fields, this.right_opt),
                        Periods.day,
                        null
                        );

                on_pre_replied(pre_replied);
            }
            else
            {
                // The realtime snapshot supplies the name, open, day high and low, volume and
                // previous close that update_pre_replied reads.
                var fs = new HashSet<QuoteField>();
                foreach (var item in new QuoteField[] { QuoteFields.prev_close, QuoteFields.security_name, QuoteFields.high, QuoteFields.low, QuoteFields.open, QuoteFields.transaction_volume })
                {
                    fs.Add(item);
                }

                var data = await Weldalio.Sdk.NewProtocol.DataCenter.RequestRealtimeV2(_security, fs);

                RealtimeReplyData pre_replied = new RealtimeReplyData(data, null);
                data.Reset();
                // on_pre_replied takes the realtime path here because the reply is not a
                // CandleReplyDataV2.
                on_pre_replied(pre_replied);
            }
        }

        /// <summary>
        /// Searches the candle rows for the history date and takes the base from it. Futures and
        /// spot use the previous settlement; everything else uses the previous close. If no row
        /// matches, the minute request is never made; an exception is logged and the minute data is
        /// still requested.
        /// </summary>
        private void on_pre_candle_replied(CandleReplyDataV2 pre_replied)
        {
            try
            {
                for (int i = 0; i < pre_replied.data.Count; i++)
                {
                    var list = pre_replied.data[i];

                    var datestr = list[QuoteFields.date_time].ValueAsString();
                    var today = _history_trend_date.ToString("yyyyMMdd");

                    if (datestr == today)
                    {
                        var open = list[QuoteFields.open].ValueAsDouble();
                        // The day's open becomes the start position of the price line, and
                        // update_replied includes it in the extremes.
                        this.trend_series_data.start_position = open;

                        var present_instance = _security.Market.IsFutureOrSpot() ? QuoteFields.pre_settlement : QuoteFields.prev_close;
                        var prev_close = list[present_instance].ValueAsDouble();

                        // The left axis is centred on the previous close or settlement. The right
                        // axis shows change from 0 in percent with two decimals ("P2").
                        this.parent_canvas.axis_y.base_value = prev_close;
                        this.parent_canvas.axis_ya.base_value = 0d;
                        this.parent_canvas.axis_ya.format_string = "P2";

                        // Starts the minute request and subscriptions for the matched row; the
                        // break stops after the first matching date.
                        do_other_request();
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, true);
                do_other_request();
            }
        }

        /// <summary>
        /// Only the group's main series keeps the pre-request fields. The fields for this security
        /// replace any earlier cache as a Field-to-FieldValue dictionary that update_pre_replied
        /// and the other group packs read.
        /// </summary>
        public void cache_pre_realtime_data(RealtimeReplyData realtime_replied)
        {
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                if (group_trend_pre_request_cache_dic == null)
                {
                    group_trend_pre_request_cache_dic = new Dictionary<Field, FieldValue>();
                }

                var dic = realtime_replied.data[_security];

                group_trend_pre_request_cache_dic = dic.ConvertToFieldValueDic();
            }
        }

        /// <summary>
        /// Stores the reply object itself as the group cache. Later pushes append to its data list,
        /// and multi-day merges add to it or replace it.
        /// </summary>
        public void cache_realtime_trend_data(TradeHistoryReplyData trend_replied)
        {
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                group_trend_data_cache_dic = trend_replied;
            }
        }

        /// <summary>
        /// Appends pushed minutes to the group cache. A NaN or zero price, or a time not after the
        /// last cached time, skips only that item. The rest of the batch is still added.
        /// </summary>
        public void cache_realtime_PushData(TradeHistoryReplyData reply)
        {
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                try
                {
                    foreach (var item in reply.data)
                    {
                        double lastest_price_m1 = item.values[QuoteFields.latest].ValueAsDouble();

                        // Zero is treated the same as a missing price here, so it never reaches
                        // the cache.
                        if (double.IsNaN(lastest_price_m1) || lastest_price_m1 == 0)
                        {
                            continue;
                        }

                        if (lastest_price_m1 > trend_max)
                        {
                            trend_max = lastest_price_m1;
                        }

                        if (lastest_price_m1 < trend_min)
                        {
                            trend_min = lastest_price_m1;
                        }

                        DateTime datetime_trend_m1 = item.date_time;

                        // Only minutes later than the last cached one are appended, which keeps
                        // the cache ascending and drops re-sent minutes. With the last cached at
                        // 10:31, a push of 10:31 is skipped and 10:32 is added.
                        if (group_trend_data_cache_dic.data.Count > 0)
                        {
                            var lastItem = group_trend_data_cache_dic.data[group_trend_data_cache_dic.data.Count - 1];

                            if (datetime_trend_m1 <= lastItem.date_time)
                            {
                                continue;
                            }
                        }

                        group_trend_data_cache_dic.data.Add(new TradeHistroyDataItem { date_time = item.date_time, values = item.values });
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Applies the cached pre-request fields to this pack first. If it is the group's main
        /// series, every visible TradeTrendBasePack among the group's other series then updates
        /// from the same cache.
        /// </summary>
        public void on_update_pre_replied()
        {
            update_pre_replied();

            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                GroupGather golf_dict = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out golf_dict))
                {
                    foreach (var i in golf_dict.all_other_serise)
                    {
                        if (i.parent_chart_navi.IsVisible && i is TradeTrendBasePack)
                        {
                            (i as TradeTrendBasePack).update_pre_request_reply_from_main_series();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the security name and code to the group title bar. fields_data must contain a
        /// security_name entry, because the Dictionary indexer throws when the key is absent.
        /// Nothing is sent while no ChartGroupWidget ancestor is found.
        /// </summary>
        private void p_chart_widget_top_bar(Dictionary<Field, FieldValue> fields_data)
        {
            if (this.parent_chart_navi == null)
            {
                return;
            }

            if (this.p_chart_Widget == null)
            {
                p_chart_Widget = this.parent_chart_navi.get_nearest_parent_with_type<ChartGroupWidget>();

            }
            if (this.p_chart_Widget == null)
            {
                return;
            }

            TitleBarDataNotifyEventArgs e = new TitleBarDataNotifyEventArgs();
            e.FieldDataDic.Add(QuoteFields.security_name, fields_data[QuoteFields.security_name]);
            e.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(_security.Code.ToString()));
            this.p_chart_Widget.FillTitleBarContent(null, GetType(), e);
        }

        /// <summary>
        /// Turns the cached pre-request fields into chart state: title, open, base value, day
        /// extremes and percentage axis. It then starts the minute request. An empty cache leaves
        /// everything unchanged and requests nothing.
        /// </summary>
        private void update_pre_replied()
        {
            if (group_trend_pre_request_cache_dic.Any())
            {
                var dic = group_trend_pre_request_cache_dic;

                p_chart_widget_top_bar(dic);

                if (dic.ContainsKey(QuoteFields.open))
                {
                    open_price = dic[QuoteFields.open].ValueAsDouble();
                    this.trend_series_data.start_position = open_price;
                }
                else
                {
                    // Without an open field the price line gets no start position, and
                    // update_replied then leaves the open out of the extremes.
                    this.trend_series_data.start_position = double.NaN;
                }

                var present_instance = _security.Market.IsFutureOrSpot() ? QuoteFields.pre_settlement : QuoteFields.prev_close;

                // The chosen key must be in the cache, because the indexer throws otherwise.
                // Futures and spot read pre_settlement; every other market reads prev_close.
                var prev_close = dic[present_instance].ValueAsDouble();

                this.parent_canvas.axis_y.base_value = prev_close;
                // A NaN base clears both axis ranges so no stale scale stays visible. The reload
                // still goes on to request minutes.
                if (double.IsNaN(prev_close))
                {
                    this.parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                    this.parent_canvas.axis_ya.set_single_range(double.NaN, double.NaN);
                    this.parent_canvas.axes.replot();
                }

                // The extremes restart here and are seeded with the day's high and low. The axis
                // then covers the whole day's range even before minute data widens it.
                trend_min = double.MaxValue;
                trend_max = double.MinValue;
                ma_min = double.MaxValue;
                ma_max = double.MinValue;

                if (dic.ContainsKey(QuoteFields.high))
                {
                    var highest = dic[QuoteFields.high].ValueAsDouble();
                    if (!double.IsNaN(highest) && highest > trend_max)
                    {
                        trend_max = highest;
                    }
                }
                if (dic.ContainsKey(QuoteFields.low))
                {
                    var lowest = dic[QuoteFields.low].ValueAsDouble();
                    if (!double.IsNaN(lowest) && lowest < trend_min)
                    {
                        trend_min = lowest;
                    }
                }

                this.parent_canvas.axis_ya.base_value = 0d;
                this.parent_canvas.axis_ya.format_string = "P2";

                // Minute data is requested only after the base and extremes are set, because
                // update_replied and reset_axis_y_range read them.
                do_other_request();
            }
        }

        /// <summary>
        /// Routes a pre-request reply. A candle reply in history mode goes to
        /// on_pre_candle_replied, and for the Trade family the stored name is then pushed to the
        /// title bar. A realtime reply with no rows is ignored. Otherwise only the group's main
        /// series caches it and applies it.
        /// </summary>
        public void on_pre_replied(ReplyData pre_replied)
        {
            if (pre_replied is CandleReplyDataV2 && this.is_history_trend)
            {
                on_pre_candle_replied(pre_replied as CandleReplyDataV2);
                if (family == Weldalio.Sdk.chart_family.Trade)
                {
                    var fields_data = new Dictionary<Field, FieldValue>();
                    fields_data[QuoteFields.security_name] = new FieldValue(FieldDataType.String, _security_name);
                    p_chart_widget_top_bar(fields_data);
                }
                return;
            }

            var realtime_replied = pre_replied as RealtimeReplyData;

            if (realtime_replied.data.Count <= 0)
            {
                return;
            }

            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                cache_pre_realtime_data(realtime_replied);
                on_update_pre_replied();
            }
        }

        /// <summary>
        /// Adds or removes the average line at most once per change. Returning early when the state
        /// already matches keeps ma_series from being added to the canvas twice.
        /// </summary>
        public void set_is_show_ma_line(bool is_show)
        {
            if (this.is_need_ma_line == is_show)
            {
                return;
            }

            if (is_show)
            {
                this.parent_canvas.add_series(ma_series, false);
            }
            else
            {
                this.parent_canvas.remove_series(ma_series);
            }
            this.is_need_ma_line = is_show;
        }

        public weldalio_function weldalio_func
        {
            get
            {
                return weldalio_function.株时间设置;
            }

            set
            {
            }
        }

        /// <summary>
        /// Unhooks the handler before stopping, so a push that arrives during shutdown cannot reach
        /// DoSubScribeReply. Clearing the list lets do_other_request start fresh jobs.
        /// </summary>
        public void PushStop()
        {
            foreach (var item in push_jobs)
            {
                item.Pushed -= DoSubScribeReply;
            }
            push_jobs.Stop();
            push_jobs.Clear();
        }

        /// <summary>
        /// Acts only when the push's changed set includes this security. It then wraps the response
        /// with the GetFields list and passes it to on_quotation_pushed.
        /// </summary>
        public void DoSubScribeReply(DataPushJob push_job, DataResponse rsp_v2)
        {
            if ((rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(_security))
            {
                var reply = new GenericSubscribePushData(rsp_v2 as DataResponseV2, GetFields());
                on_quotation_pushed(reply);
            }
        }

        /// <summary>
        /// Order matters. The minute request goes out first, then the old SuperTradeCache
        /// subscription is cancelled. A hidden canvas stops here, so the minute data still arrives
        /// but no subscriptions are made. Otherwise minute pushes are subscribed, old quote push
        /// jobs are stopped, and for a live day a new realtime quote job is added.
        /// </summary>
        async Task do_other_request()
        {
            request(false);

            if (SubScribeId > 0)
            {
                SuperTradeCache.instance.CancelSubscribe(SubScribeId);
                SubScribeId = -1;
            }

            if (!parent_canvas.IsVisible)
            {
                return;
            }

            subscribe();

            PushStop();

            if (!this.is_history_trend)
            {
                var sub_job = Weldalio.Sdk.NewProtocol.DataCenter.SubscribeRealtimeV2(_security, GetFields());
                sub_job.Pushed += DoSubScribeReply;
                push_jobs.Add(sub_job);
            }
        }

        /// <summary>
        /// Resets hover data and extremes, starts the hover timer and clears multi-day state
        /// (unless is_need_save_cache is set), then reloads from pre_request. The family check is
        /// skipped while no group widget is found.
        /// </summary>
        public override void StartDataFeed()
        {
            // Hover rows and extremes from the previous feed are cleared, so the first replies
            // rebuild from scratch.
            this.float_dic?.Clear();

            timer.Start();

            this.trend_max = double.MinValue;
            this.trend_min = double.MaxValue;
            this.ma_min = double.MaxValue;
            this.ma_max = double.MinValue;

            if (this.p_chart_Widget == null)
            {
                p_chart_Widget = this.parent_chart_navi.get_nearest_parent_with_type<ChartGroupWidget>();
            }

            // Sets is_first_load_cur_pack again only for a Basic-family group widget.
            if (this.p_chart_Widget != null && this.p_chart_Widget.family == Weldalio.Sdk.chart_family.Basic)
            {
                is_first_load_cur_pack = true;
            }

            var h = parent_canvas.plot_area.Height;

            // Same row formula as the resize handler, without the lower limit of 1; update_replied
            // recomputes the count before it is used.
            row_max = (uint)(Math.Floor(h / 2.0 / 30.0)) * 2;
            // Forces single-day mode, since mulity_day_trend_count is set back to 1 there.
            clear_mulity_trend_data();
            this.parent_canvas.has_jihe = false;
            pre_request();
        }

        /// <summary>
        /// Stops pushes and the hover timer, empties every hover, minute and multi-day cache, and
        /// cancels any outstanding SuperTradeCache request and subscription. The series data
        /// objects stay attached to the series with no points.
        /// </summary>
        public override void StopDataFeed()
        {
            this.PushStop();

            timer.Stop();
            this.HelpTimes.Clear();
            this.group_trend_pre_request_cache_dic?.Clear();
            this.float_dic?.Clear();
            this.trend_asix_scales?.Clear();
            this.trend_series_data.points.Clear();
            this.ma_series_data.points.Clear();
            this.group_trend_data_cache_dic = null;
            this.mulity_trend_data_cache_dic?.Clear();
            this.mulity_trend_over_lap_data_cache_dic?.Clear();

            if (RequestId > 0)
            {
                SuperTradeCache.instance.CancelRequest(RequestId);
                RequestId = -1;
            }

            if (SubScribeId > 0)
            {
                SuperTradeCache.instance.CancelSubscribe(SubScribeId);
                SubScribeId = -1;
            }
        }

        /// <summary>
        /// Picks one of three minute requests. Multi-day mode fetches mulity_trend_date and hands
        /// it to on_mulity_trend_replied. A history date that is not the latest day fetches that
        /// date. Otherwise an empty date string is sent. Every callback ignores replies for any
        /// security other than the current one.
        /// </summary>
        public async void request(bool is_open_new_index)
        {
            var fields = this.defulatfields;

            // In multi-day mode an empty mulity_trend_date means no day has been chosen yet, so
            // nothing is requested.
            if (this.mulity_day_trend_count > 1)
            {
                if (mulity_trend_date == "")
                {
                    return;
                }

                RequestId = SuperTradeCache.instance.RequestDetailTrade(_security, fields, mulity_trend_date, (code, date, data) =>
                {
                    if (code.Equals(this.Security))
                    {
                        this.on_mulity_trend_replied(data);
                    }
                });
                return;
            }

            if (this.is_history_trend && !this.is_history_lastest_day)
            {
                RequestId = SuperTradeCache.instance.RequestDetailTrade(_security, fields, _history_trend_date.ToString("yyyyMMdd"), (code, date, data) =>
                {
                    if (code.Equals(this.Security))
                    {
                        this.on_replied(data);
                    }
                });
            }
            else
            {
                RequestId = SuperTradeCache.instance.RequestDetailTrade(_security, fields, "", (code, date, data) =>
                {
                    if (code.Equals(this.Security))
                    {
                        this.on_replied(data);
                    }
                });
            }
        }

        /// <summary>
        /// Sets a range symmetric around the left axis base value and a matching percentage range
        /// on the right axis. max_row is the least number of price ticks shown on each side, so a
        /// flat or nearly flat line is not stretched over the whole height.
        /// </summary>
        private void reset_axis_y_range(uint max_row)
        {
            if (max_row == 0 || this.parent_canvas == null)
            {
                return;
            }

            double open_value = parent_canvas.axis_y.base_value;

            // The half-range is the larger distance from the base to the lowest or highest value
            // of either line.
            double diff_to_low = Math.Abs(open_value - Math.Min(this.ma_min, this.trend_min));
            double diff_to_high = Math.Abs(open_value - Math.Max(this.ma_max, this.trend_max));
            double max_diff = Math.Max(diff_to_low, diff_to_high);

            double multiply = 0.0;

            // One tick is 10^-decimals of the price. With the RisePercent show type, decimals are
            // forced to 0, which makes a tick 1.
            uint flctDcmls = _security.GetCodeDecimal();

            var axis_ya_type = parent_canvas.axis_y.show_type;
            if (axis_ya_type == AxisYType.RisePercent)
            {
                flctDcmls = 0;
            }

            // Counts how many ticks the half-range spans. Example: 2 decimals, base 10.00 and
            // values from 9.98 to 10.03 give max_diff 0.03, which is 3 ticks.
            multiply = max_diff / (1.0 / Math.Pow(10.0, flctDcmls));

            if (double.IsNaN(max_diff) || double.IsNaN(open_value))
            {
                return;
            }

            // When the move is smaller than max_row ticks, the range is padded to exactly max_row
            // ticks each way. Continuing the example with max_row 6: 9.94 to 10.06, and the right
            // axis from -0.6% to +0.6%.
            if (multiply < max_row)
            {

                double axis_min = open_value - max_row * (1.0 / Math.Pow(10.0, flctDcmls));
                double axis_max = open_value + max_row * (1.0 / Math.Pow(10.0, flctDcmls));
                parent_canvas.axis_y.set_single_range(axis_min, axis_max);
                if (max_diff == 0 && !double.IsNaN(open_value))
                {
                    max_diff = axis_max - open_value;
                }

               

                double rise_and_fall_value_min = (axis_min - open_value) / open_value;
                double rise_and_fall_value_max = (axis_max - open_value) / open_value;

                if (!double.IsNaN(rise_and_fall_value_min) && !double.IsNaN(rise_and_fall_value_max))
                    parent_canvas.axis_ya.set_single_range(rise_and_fall_value_min, rise_and_fall_value_max);
            }
            else
            {
                // For this one security, while the unusual-changes canvas is visible, the
                // half-range is doubled so the line spans only the middle half of the height.
                if (Security.CompareTo(new Security("USHI", "1A0001")) == 0 && this.parent_chart_navi.core_chart.unusual_changes_canvas != null && this.parent_chart_navi.core_chart.unusual_changes_canvas.IsVisible)
                {
                    max_diff = max_diff * 2;
                }

                double axis_min = open_value - max_diff;
                double axis_max = open_value + max_diff;

                if (!double.IsNaN(axis_min) && !double.IsNaN(axis_max))
                {
                    parent_canvas.axis_y.set_single_range(axis_min, axis_max);
                }
                
                // The percentage range is the half-range over the base. A base of 20 with max_diff
                // 1 gives -5% to +5%.
                double rise_and_fall_value_min = -max_diff / open_value;
                double rise_and_fall_value_max = max_diff / open_value;

                if (!double.IsNaN(rise_and_fall_value_min) && !double.IsNaN(rise_and_fall_value_max))
                {
                    parent_canvas.axis_ya.set_single_range(rise_and_fall_value_min, rise_and_fall_value_max);
                }
            }
        }

        /// <summary>
        /// Rebuilds this pack from the cached minutes. If it is the group's main series, every
        /// visible TradeTrendBasePack in the group then refreshes from the main series.
        /// </summary>
        public void on_update_replied(bool isPush)
        {
            this.update_replied(isPush);

            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                GroupGather golf_dict = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out golf_dict))
                {
                    foreach (var i in golf_dict.all_other_serise)
                    {
                        if (i.parent_chart_navi.IsVisible && i is TradeTrendBasePack)
                        {
                            (i as TradeTrendBasePack).update_request_reply_from_main_series();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts the last price and last average into the title bar, formatted with the security's
        /// decimals. With 2 decimals, 12.3456 shows as "12.35". NaN or non-positive values show
        /// "--". The code and name entries carry only the self-stock colour.
        /// </summary>
        private void UpdateTopBarData(polyline_series_data data, polyline_series_data ma_data)
        {
            if (data.points.Count > 0)
            {
                var price = "--";
                var ma_price = "--";
                var nums = _security.GetCodeDecimal().ToString();
                if (!double.IsNaN(data.points[data.points.Count - 1].value) && data.points[data.points.Count - 1].value > 0)
                {
                    price = data.points[data.points.Count - 1].value.ToString("F" + nums);
                }

                if (!double.IsNaN(ma_data.points[ma_data.points.Count - 1].value) && ma_data.points[ma_data.points.Count - 1].value > 0)
                {
                    ma_price = ma_data.points[ma_data.points.Count - 1].value.ToString("F" + nums);
                }

                var arg = new TitleBarDataNotifyEventArgs();
                var color_key = Weldalio.Sdk.Helpers.GetSelfStockBrushColorKey(this.Security);
                arg.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(new summary_value(null, color_key, SeriesMark.None, "", "")));
                arg.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(new summary_value(null, color_key, SeriesMark.None, "", "")));
                arg.FieldDataDic.Add(QuoteFields.latest, new FieldValue(price));
                var value = new summary_value(ma_price, BrushKeys.DataAveLine, SeriesMark.None, "", "均价");
                arg.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(value));
                this.p_chart_Widget.FillTitleBarContent(null, GetType(), arg);
            }
        }
        /// <summary>
        /// Rebuilds both lines, the hover rows and the axes from group_trend_data_cache_dic in one
        /// pass. isPush skips the float-window and title-bar refresh that a full reply triggers.
        /// Nothing happens while the cache is null.
        /// </summary>
        public void update_replied(bool isPush)
        {

            TradeHistoryReplyData trend_replied = group_trend_data_cache_dic;
            if (trend_replied == null)
                return;

            // The session list is rebuilt from the cached minute times in order, so the x axis
            // matches the data being drawn.
            this.session_list = new List<DateTime>();

            foreach (var item in trend_replied.data)
            {
                this.session_list.Add(item.date_time);
            }

            if (session_list.Count > 0)
            {
                var days = session_list[0];

                string dateStr = days.ToString("yyyyMMdd");
                // Fixed session bounds in yyyyMMddHHmm form on the first minute's date: 09:30 to
                // 11:30 and 13:00 to 15:00.
                string[] fieldStrings = new string[] {dateStr+ "0930", dateStr + "1130", dateStr + "1300", dateStr + "1500" };

                trade_time_spans = TradeTimeSpanCollectionHelper.FromFieldStrings(fieldStrings);
                parent_canvas.axis_x.set_trading_session_collection_by_date_list_in_supertrade(session_list, trade_time_spans);
            }
            else if (trade_time_spans.Count > 0)
            {//数据返回为null,手动修正坐标
                parent_canvas.axis_x.set_trading_session_collection_by_date_list_in_supertrade(session_list, trade_time_spans);
            }

            // Starts from bad_value, so pre_close follows that value's double when the cache or
            // its prev_close entry is missing.
            var cache = FieldValue.bad_value;
            group_trend_pre_request_cache_dic?.TryGetValue(QuoteFields.prev_close, out cache);
            pre_close = cache.ValueAsDouble();

            // In history mode pre_close falls back to the axis base, which on_pre_candle_replied
            // set from the day's candle.
            if (is_history_trend && double.IsNaN(pre_close))
                pre_close = parent_canvas.axis_y.base_value;

            // A base already on the axis is kept, and pre_close is used only to fill in a NaN
            // base.
            parent_canvas.axis_y.base_value = double.IsNaN(parent_canvas.axis_y.base_value) ? pre_close : parent_canvas.axis_y.base_value;

            float_dic.Clear();
            this.trend_series_data.points.Clear();
            this.ma_series_data.points.Clear();

            double sum_transaction_volume = 0.0; double sum_transaction_amount = 0.0;
            double transactionvolume = 0.0; double transactionamount = 0.0;


            // The open joins the extremes, so the axis also covers the opening price.
            if (!double.IsNaN(this.trend_series_data.start_position))
            {
                if (trend_series_data.start_position > trend_max)
                {
                    trend_max = trend_series_data.start_position;
                }
                if (trend_series_data.start_position < trend_min)
                {
                    trend_min = trend_series_data.start_position;
                }
            }

            foreach (var item in trend_replied.data)
            {
                double lastest_price_m1 = item.values[QuoteFields.latest].ValueAsDouble();

                // A missing price is drawn at the axis base, so the line stays continuous and the
                // extremes never take NaN.
                if (double.IsNaN(lastest_price_m1))
                {
                    lastest_price_m1 = parent_canvas.axis_y.base_value;
                }
                if (lastest_price_m1 > trend_max)
                {
                    trend_max = lastest_price_m1;
                }
                if (lastest_price_m1 < trend_min)
                {
                    trend_min = lastest_price_m1;
                }

                this.trend_series_data.points.Add(new polyline_point(lastest_price_m1, item.date_time));
                double vol = 0.0;
                item.values.TryGetValue(QuoteFields.transaction_volume, out FieldValue volume_value);
                vol = volume_value.ValueAsDouble();
                // Volume is summed in trading units by dividing by the market's shares per unit.
                sum_transaction_volume += vol / _security.Market.Info.ShareCountPerUnit;

                double amm = 0.0;
                item.values.TryGetValue(QuoteFields.transaction_amount, out FieldValue amount_value);
                amm = amount_value.ValueAsDouble();
                sum_transaction_amount += amm;

                double average_price = 0.0;

                item.values.TryGetValue(QuoteFields.average_price, out FieldValue average_price_value);
                if (average_price_value.IsBad)
                {
                    // Without an average field, the average is the running amount over the running
                    // volume. Dividing by units and then by the unit size gives amount per share.
                    // With 100 shares per unit, 2000 shares (20 units) and amount 20400, the
                    // result is 20400 / 20 / 100 = 10.2.
                    average_price = sum_transaction_amount / sum_transaction_volume / _security.Market.Info.ShareCountPerUnit;
                }
                else
                {
                    average_price = average_price_value.ValueAsDouble();
                }

                if (!double.IsNaN(average_price))
                {
                    if (average_price > ma_max)
                    {
                        ma_max = average_price;
                    }
                    if (average_price < ma_min)
                    {
                        ma_min = average_price;
                    }
                    // The average also widens the price extremes, so both lines fit the same axis.
                    if (average_price > trend_max)
                    {
                        trend_max = average_price;
                    }
                    if (average_price < trend_min)
                    {
                        trend_min = average_price;
                    }

                }
                this.ma_series_data.points.Add(new polyline_point(average_price, item.date_time));

                // Change against pre_close. With pre_close 10 and price 10.2 the change is 0.2 and
                // the percentage 0.02. A zero pre_close makes the percentage infinite or NaN.
                var rise_and_fall = lastest_price_m1 - this.pre_close;
                var rise_and_fall_percent = (lastest_price_m1 - this.pre_close) / this.pre_close;
                var position = item.values.ContainsKey(QuoteFields.position) ? item.values[QuoteFields.position].ValueAsDouble() : double.NaN;
                var fdi = new float_item_data
                {
                    date_time = item.date_time,
                    lastest_price = lastest_price_m1,
                    average_price = average_price,
                    position = position,
                    rise_and_fall = rise_and_fall,
                    rise_precent = rise_and_fall_percent,
                    sum_transaction_amount = amm,
                    sum_transaction_volume = vol,
                    transaction_volume = vol - transactionvolume,
                    transaction_amount = amm - transactionamount
                };

                transactionvolume = vol;
                transactionamount = amm;
                // Rows are keyed by minute time, so a repeated time overwrites the earlier row.
                this.float_dic[item.date_time] = fdi;
            }

            {
                var h = parent_canvas.plot_area.Height;

                row_max = (uint)(Math.Floor(h / 2.0 / 30.0)) * 2;
                if (row_max < 1)
                {
                    row_max = 1;
                }
                // The price axis and grid lines are split into row_max even parts.
                parent_canvas.axes.y_ratios = Misc.average_layout(row_max);
                parent_canvas.grid_lines.y_ratios = Misc.average_layout(row_max);

                parent_canvas.axis_y.format_string = "F" + _security.GetCodeDecimal().ToString();
                parent_canvas.axis_y.show_type = _security.Market.Info.DefaultAxisYType;
                parent_canvas.axis_x.show_last = true;

                // Foreign markets do not show the last x-axis label.
                if (_security.Market.IsOneOfForeign())
                {
                    parent_canvas.axis_x.show_last = false;
                }

                // Half of the rows, at least 1, is the minimum tick count on each side of the
                // base. A 12-row layout gives 6.
                reset_axis_y_range(Math.Max(row_max / 2, 1));

                ma_series.series_data = ma_series_data;
                trend_series.series_data = trend_series_data;

                // Pushes skip the float-window and title-bar refresh, so only full replies update
                // them here.
                if (!isPush)
                {
                    if (this.p_chart_Widget == null)
                    {
                        p_chart_Widget = this.parent_chart_navi.get_nearest_parent_with_type<ChartGroupWidget>();
                    }
                    if (this.p_chart_Widget != null)
                    {
                        this.p_chart_Widget.to_update_float_window();
                    }

                    var trend_Series = trend_series.series_data as polyline_series_data;
                    var matrend_Series = ma_series.series_data as polyline_series_data;

                    UpdateTopBarData(trend_Series, matrend_Series);
                }
            }
        }

        /// <summary>
        /// Lays out the x axis with no minute times, using default session strings when no spans
        /// are known yet. If this is the group's main series, the visible TradeVolumePack members
        /// get the same spans.
        /// </summary>
        private void ResetAxisWidthSesssion()
        {
            if (trade_time_spans.Count <= 0)
            {
                string[] fieldStrings = new string[] { "201707050915", "201707051130", "201707051300", "201707051500" };
                trade_time_spans = TradeTimeSpanCollectionHelper.FromFieldStrings(fieldStrings);
            }
            parent_canvas.axis_x.set_trading_session_collection_by_date_list_in_supertrade(new List<DateTime>(), trade_time_spans);

            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                GroupGather golf_dict = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out golf_dict))
                {
                    foreach (var i in golf_dict.all_other_serise)
                    {
                        if (i.parent_chart_navi.IsVisible && i is TradeVolumePack)
                        {
                            (i as TradeVolumePack).ResetAxisWidthSesssion(trade_time_spans);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a minute reply for the current security.
        /// </summary>
        public void on_replied(ReplyData replied)
        {
            var trend_replied = replied as TradeHistoryReplyData;
            // An empty or missing reply resets the chart. The hover band is hidden on this pack
            // and on the group's visible TradeVolumePack members, whose series are also cleared.
            // In history mode the popup is reset, the Trade family gets default sessions, and both
            // lines are emptied.
            if (trend_replied == null || trend_replied.data == null || trend_replied.data.Count <= 0)
            {
                this.parent_canvas.axis_y.ranges.Clear();
                this.parent_canvas.axis_y.base_value = 10;
                this.parent_canvas.ranctange.lineend = double.NaN;
                this.parent_canvas.ranctange.linestart = double.NaN;
                this.parent_canvas.ranctange.replot();
                if (m_group_manager_id > 0 && _is_main_serise_in_group)
                {
                    GroupGather golf_dict = null;
                    if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out golf_dict))
                    {
                        foreach (var i in golf_dict.all_other_serise)
                        {
                            if (i.parent_chart_navi.IsVisible && i is TradeVolumePack)
                            {
                                (i as TradeVolumePack).parent_canvas.ranctange.linestart = double.NaN;
                                (i as TradeVolumePack).parent_canvas.ranctange.lineend = double.NaN;
                                (i as TradeVolumePack).parent_canvas.ranctange.replot();
                                (i as TradeVolumePack).ClearSeries();
                            }
                        }
                    }
                }
                if (is_history_trend)
                {
                    this.p_chart_Widget.reset_popup_content();
                }

                if(family == Weldalio.Sdk.chart_family.Trade)
                {
                    this.ResetAxisWidthSesssion();
                }

                this.ma_series_data.points.Clear();
                trend_series_data.points.Clear();

                // The series are reassigned inside edit mode, and finally ends edit mode even when
                // an assignment throws.
                parent_canvas.BeginEditMode();
                try
                {
                    ma_series.series_data = this.ma_series_data;
                    trend_series.series_data = this.trend_series_data;
                }
                finally
                {
                    parent_canvas.EndEditMode();
                }
                return;
            }

            // Only the group's main series stores the reply, rebuilds itself and the group, and
            // moves the hover band and helper time to the last minute.
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                cache_realtime_trend_data(trend_replied);
                on_update_replied(false);
                if (trend_replied.data.Count > 0)
                {
                    var lastest_data_item = trend_replied.data[trend_replied.data.Count - 1];

                    SetTradeHelper(lastest_data_item.date_time);
                }

            }
        }

        /// <summary>
        /// Quote fields for the realtime subscription: previous close and open, plus previous
        /// settlement for futures and spot, which on_quotation_pushed prefers there.
        /// </summary>
        private List<QuoteField> GetFields()
        {
            var list = new List<QuoteField>() { QuoteFields.prev_close, QuoteFields.open };

            if (_security.Market.IsFutureOrSpot())
            {
                list.Add(QuoteFields.pre_settlement);
            }
            return list;
        }

        /// <summary>
        /// Minute pushes are subscribed only for a good security on a live day. The id is kept so
        /// StopDataFeed and do_other_request can cancel it.
        /// </summary>
        public async void subscribe()
        {
            if (Security.IsNullOrBad(_security) || this._is_history_trend)
            {
                return;
            }

            var fields = defulatfields;

            SubScribeId = SuperTradeCache.instance.SubScribeDetailTrade(_security, fields, (code, data) =>
            {
                if (code.Equals(this.Security))
                {
                    this.on_pushed(data);
                }
            });
        }

        /// <summary>
        /// Reacts only to quote pushes that carry an open. The open becomes the start position, and
        /// the previous close is used as the base unless a non-NaN settlement exists for futures or
        /// spot.
        /// </summary>
        public void on_quotation_pushed(GenericSubscribePushData reply)
        {
            var data_dic = reply.find_data_by_security(_security);

            if (data_dic == null) return;

            if (data_dic.ContainsKey(QuoteFields.open))
            {
                var open = data_dic[QuoteFields.open].ValueAsDouble();

                this.trend_series_data.start_position = open;

                // A push with an open must also carry prev_close, because the indexer throws
                // otherwise.
                var pre_close = data_dic[QuoteFields.prev_close].ValueAsDouble();
                if (_security.Market.IsFutureOrSpot())
                {
                    var instance = data_dic[QuoteFields.pre_settlement].ValueAsDouble();
                    if (!double.IsNaN(instance))
                    {
                        pre_close = instance;
                    }
                }

                // A base that is still NaN means the pre-request had no close. When a push brings
                // one, the feed is stopped and the minute request and subscriptions start again.
                if (double.IsNaN(parent_canvas.axis_y.base_value) && !double.IsNaN(pre_close))
                {
                    this.StopDataFeed();
                    do_other_request();
                }

                // Only single-day mode takes the pushed base, because multi-day mode keeps each
                // day's own close.
                if (mulity_day_trend_count == 1)
                {
                    parent_canvas.axis_y.base_value = pre_close;
                }
            }
        }

        /// <summary>
        /// Appends pushed minutes to the group cache. In single-day mode it then rebuilds with
        /// isPush true. In multi-day mode only the first pushed time is added to the sessions and
        /// the x axis is laid out again, and the lines are not redrawn.
        /// </summary>
        public void on_pushed(TradeHistoryReplyData reply)
        {
            if (reply.data.Count == 0)
                return;

            this.cache_realtime_PushData(reply);

            if (mulity_day_trend_count == 1)
            {
                on_update_replied(true);
            }
            else
            {
                if (this.session_list != null)
                {
                    this.session_list.Add(reply.data[0].date_time);
                    parent_canvas.axis_x.set_trading_session_collection_by_date_list_in_supertrade(this.session_list, trade_time_spans);
                }
            }
        }

        /// <summary>
        /// Sends the hovered minute's price and average to the title bar, formatted like the left
        /// axis. A time with no hover row returns without sending, and exceptions are logged.
        /// </summary>
        public void UpdateTopBarInfo(DateTime date_key)
        {
            float_item_data fdata = null;

            try
            {
                if (!this.float_dic.TryGetValue(date_key, out fdata))
                    return;
                var format_str = parent_canvas.axis_y.format_string;
                var arg = new TitleBarDataNotifyEventArgs();

                var float_value = this.float_dic[date_key];

                arg.FieldDataDic.Add(QuoteFields.latest, new FieldValue(float_value.lastest_price.ToString(format_str)));
                arg.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(float_value.average_price.ToString(format_str)));
                this.p_chart_Widget.FillTitleBarContent(null, GetType(), arg);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, true);
            }
        }

        /// <summary>
        /// Binary search over an ascending time list between startIndex and endIndex inclusive. On
        /// a hit it walks forward to the last equal entry. For [9:30, 9:31, 9:31, 9:32] and key
        /// 9:31, mid 1 matches, index 2 is equal and index 3 is not, so it returns 2. A miss, or
        /// startIndex above endIndex, returns -1.
        /// </summary>
        public int TimeIndexSearch(List<DateTime> data, int startIndex, int endIndex, DateTime key)
        {
            if (startIndex > endIndex)
            {
                return -1;
            }

            int low = startIndex;
            int high = endIndex;
            int mid = 0;

            while (low <= high)
            {
                mid = (low + high) / 2;

                if (key < data[mid])
                {
                    high = mid - 1;
                }
                else if (key > data[mid])
                {
                    low = mid + 1;
                }
                else
                {

                    int retIdx = mid;
                    for (; retIdx < data.Count - 1; retIdx++)
                    {
                        var n_index = retIdx + 1;
                        if (n_index > data.Count - 1 || data[n_index] != key)
                        {
                            break;
                        }
                    }

                    return retIdx;
                }
            }

            return -1;
        }

        /// <summary>
        /// Draws the hover band over every x-axis scale in the same minute as the given time and
        /// copies the band to the group's visible TradeVolumePack members.
        /// </summary>
        public void SetTradeHelpLine(DateTime Tradetime)
        {
            if (Tradetime.Year < 1970)
            {
                return;
            }

            // The scales must be ascending for the binary search.
            var trend_scales = parent_canvas.axis_x.get_scales();

            var index = TimeIndexSearch(trend_scales, 0, trend_scales.Count - 1, Tradetime);

            var start_time = Tradetime;
            var end_time = Tradetime;

            var st_index = index;
            var en_index = index;

            // Expands forward and then backward over neighbours that match to the minute. Seconds
            // are ignored, so several scales inside one minute share one band.
            for (int i = index + 1; i < trend_scales.Count; i++)
            {
                var item = trend_scales[i];

                if (item.Year != Tradetime.Year || item.Month != Tradetime.Month || item.Day != Tradetime.Day
                    || item.Hour != Tradetime.Hour || item.Minute != Tradetime.Minute)
                {
                    break;
                }

                end_time = item;
                en_index = i;
            }

            for (int i = index - 1; i > 0; i--)
            {
                var item = trend_scales[i];

                if (item.Year != Tradetime.Year || item.Month != Tradetime.Month || item.Day != Tradetime.Day
                    || item.Hour != Tradetime.Hour || item.Minute != Tradetime.Minute)
                {
                    break;
                }

                start_time = item;
                st_index = i;
            }

            // The first and last matching scales are turned into canvas x positions, which become
            // the band's edges.
            var st_point = parent_canvas.ranctange.point_to_trend_crosee_line_drawing_point(st_index, 0, start_time);
            var en_point = parent_canvas.ranctange.point_to_trend_crosee_line_drawing_point(en_index, 0, end_time);

            parent_canvas.ranctange.can_plot = true;
            parent_canvas.ranctange.linestart = st_point.X;
            parent_canvas.ranctange.lineend = en_point.X;
            parent_canvas.ranctange.replot();

            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                GroupGather golf_dict = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out golf_dict))
                {
                    foreach (var i in golf_dict.all_other_serise)
                    {
                        if (i.parent_chart_navi.IsVisible && i is TradeVolumePack)
                        {
                            (i as TradeVolumePack).parent_canvas.ranctange.can_plot = true;
                            (i as TradeVolumePack).parent_canvas.ranctange.linestart = st_point.X;
                            (i as TradeVolumePack).parent_canvas.ranctange.lineend = en_point.X;
                            (i as TradeVolumePack).parent_canvas.ranctange.replot();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records the hover time and sets CurTime at once on every trade widget in the nearest
        /// ITradeCollection except TradingHistory and BidAskRankBoard. Those two get the time later
        /// from the timer's Cpj tick. Interfaces that are not Widgets are skipped.
        /// </summary>
        public void SetTradeHelper(DateTime Tradetime)
        {
            if (Tradetime.Year < 1970)
                return;

            this.HelpTime = Tradetime;
            this.HelpTimes.Add(this.HelpTime);

            var trades = this.parent_chart_navi.get_nearest_parent_with_type<ITradeCollection>() as ITradeCollection;
            trades?.TradeInterfaces.ForEach(o =>
            {
                if (o is Widget)
                {
                    if ((o as Widget).ParentModule.WidgetKey != WidgetKeys.TradingHistory && (o as Widget).ParentModule.WidgetKey != WidgetKeys.BidAskRankBoard)
                    {
                        o.CurTime = this.HelpTime;
                    }
                }
            });
        }

        /// <summary>
        /// Sets the same CurTime on every given trade interface.
        /// </summary>
        void UpdateCurTime(IEnumerable<ITradeInterface> Widgets, DateTime Tradetime)
        {
            foreach (var item in Widgets)
            {
                item.CurTime = Tradetime;
            }
        }

        /// <summary>
        /// Builds the hover summary for a mouse x position. It also stores the position, moves the
        /// helper time and updates the title bar. Only an exact minute in float_dic produces rows;
        /// any other time, or an exception, gives an empty list.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;

            if (this.p_chart_Widget == null)
            {
                p_chart_Widget = this.parent_chart_navi.get_nearest_parent_with_type<ChartGroupWidget>();
            }

            // The ratio is measured from the right edge of the jihe area and the y-axis area, not
            // from the plot area's left corner.
            var middle_r = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            var date_key = parent_canvas.axis_x.ratio_to_value(middle_r);

            try
            {
                if (this.float_dic.ContainsKey(date_key))
                {
                    SetTradeHelper(date_key);

                    UpdateTopBarInfo(date_key);

                    // In multi-day mode the colour base is the hovered day's stored close when the
                    // day is listed, otherwise pre_close.
                    if (mulity_day_trend_count > 1)
                    {
                        if (mulity_date_list.ContainsKey(date_key.ToString("yyyyMMdd")))
                        {
                            var flag = mulity_date_list[date_key.ToString("yyyyMMdd")];
                            this.new_per_close = flag;
                        }
                        else
                        {
                            this.new_per_close = pre_close;
                        }
                    }
                    else
                    {
                        this.new_per_close = pre_close;
                    }

                    var data = float_dic[date_key];

                    var xvalue = new summary_value(date_key.ToString("MM-dd HH:mm:ss"), BrushKeys.DataUnchanged, SeriesMark.None, "", "");
                    xvalue.date = date_key;

                    return new List<KeyValuePair<string, summary_value>> {
                    new KeyValuePair<string, summary_value>("时间", xvalue),
                    new KeyValuePair<string, summary_value>("最新", make_summary_value("lastest_price", data.lastest_price)),
                    new KeyValuePair<string, summary_value>("涨跌", make_summary_value("rise_and_fall", data.rise_and_fall)),
                    new KeyValuePair<string, summary_value>("涨跌幅", make_summary_value("rise_precent", data.rise_precent)),
                    new KeyValuePair<string, summary_value>("均价", make_summary_value("average_price", data.average_price)),
                    new KeyValuePair<string, summary_value>("单笔量", make_summary_value("transaction_volume", data.transaction_volume / _security.Market.Info.ShareCountPerUnit))
                };
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, true);
            }

            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Same summary for a given time, with the title bar updated before the helper time.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            try
            {
                if (this.float_dic.ContainsKey(date_time))
                {
                    UpdateTopBarInfo(date_time);

                    SetTradeHelper(date_time);

                    if (mulity_day_trend_count > 1)
                    {
                        if (mulity_date_list.ContainsKey(date_time.ToString("yyyyMMdd")))
                        {
                            double flag = mulity_date_list[date_time.ToString("yyyyMMdd")];
                            new_per_close = flag;
                        }
                        else
                        {
                            new_per_close = pre_close;
                        }
                    }
                    else
                    {
                        new_per_close = pre_close;
                    }

                    var data = this.float_dic[date_time];

                    var xvalue = new summary_value(date_time.ToString("MM-dd HH:mm:ss"), BrushKeys.DataUnchanged, SeriesMark.None, "", "");
                    xvalue.date = date_time;

                    return new List<KeyValuePair<string, summary_value>> {
                    new KeyValuePair<string, summary_value>("时间",xvalue),
                    new KeyValuePair<string, summary_value>("最新", make_summary_value("lastest_price", data.lastest_price)),
                    new KeyValuePair<string, summary_value>("涨跌", make_summary_value("rise_and_fall", data.rise_and_fall)),
                    new KeyValuePair<string, summary_value>("涨跌幅", make_summary_value("rise_precent", data.rise_precent)),
                    new KeyValuePair<string, summary_value>("均价", make_summary_value("average_price", data.average_price)),
                    new KeyValuePair<string, summary_value>("单笔量", make_summary_value("transaction_volume", data.transaction_volume / _security.Market.Info.ShareCountPerUnit))
                };
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, true);
            }

            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Formats one hover value by its id. NaN shows "--", and an unknown id returns empty text.
        /// Prices are coloured against new_per_close and signed changes by their sign. A percentage
        /// of 0.0123 shows "+1.23%". Volumes above 10000 are shown in 10^4 units, so 25000 becomes
        /// "2.50万". Amounts of 10^8 and above use 10^8 units: 123456789 becomes "1.23亿".
        /// </summary>
        public summary_value make_summary_value(string summary_id, double value)
        {
            var format_str = parent_canvas.axis_y.format_string;

            if (double.IsNaN(value))
                return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.None, "", "");

            switch (summary_id)
            {
                case "lastest_price":
                    {
                        if (value > new_per_close)
                        {
                            return new summary_value(value.ToString(format_str), BrushKeys.DataRise, SeriesMark.None, "", "");
                        }
                        else if (value < new_per_close)
                        {
                            return new summary_value(value.ToString(format_str), BrushKeys.DataFall, SeriesMark.None, "", "");
                        }

                        return new summary_value(value.ToString(format_str), BrushKeys.DataUnchanged, SeriesMark.None, "", "");
                    }
                case "rise_and_fall":
                    {
                        if (value > 0)
                            return new summary_value("+" + value.ToString(format_str), BrushKeys.DataRise, SeriesMark.None, "", "");
                        else if (value < 0)
                            return new summary_value(value.ToString(format_str), BrushKeys.DataFall, SeriesMark.None, "", "");

                        return new summary_value(value.ToString(format_str), BrushKeys.DataUnchanged, SeriesMark.None, "", "");
                    }
                case "rise_precent":
                    {
                        if (value > 0)
                            return new summary_value("+" + (value * 100).ToString("F2") + "%", BrushKeys.DataRise, SeriesMark.None, "", "");
                        else if (value < 0)
                            return new summary_value((value * 100).ToString("F2") + "%", BrushKeys.DataFall, SeriesMark.None, "", "");

                        return new summary_value((value * 100).ToString("F2") + "%", BrushKeys.DataUnchanged, SeriesMark.None, "", "");
                    }
                case "average_price":
                    {
                        if (value > new_per_close)
                        {
                            return new summary_value(value.ToString(format_str), BrushKeys.DataRise, SeriesMark.None, "", "");
                        }
                        else if (value < new_per_close)
                        {
                            return new summary_value(value.ToString(format_str), BrushKeys.DataFall, SeriesMark.None, "", "");
                        }

                        return new summary_value(value.ToString(format_str), BrushKeys.DataUnchanged, SeriesMark.None, "", "");
                    }
                case "transaction_volume":
                    {
                        if (value > 10000)
                            return new summary_value((value / 10000).ToString("F2") + "万", BrushKeys.DataFieldValue, SeriesMark.None, "", "");
                        // Volumes of 10000 or less are truncated to whole units before formatting.
                        return new summary_value(((int)value).ToString("F0"), BrushKeys.DataFieldValue, SeriesMark.None, "", "");

                    }
                case "position":
                case "transaction_amount":
                    {

                        if (value > 10000 && value < 100000000)
                        {
                            return new summary_value((value / 10000).ToString("F2") + "万", BrushKeys.DataFieldValue, SeriesMark.None, "", "");
                        }
                        else if (value >= 100000000)
                        {
                            return new summary_value((value / 100000000).ToString("F2") + "亿", BrushKeys.DataFieldValue, SeriesMark.None, "", "");
                        }

                        return new summary_value(((int)value).ToString("F2"), BrushKeys.DataFieldValue, SeriesMark.None, "", "");
                    }
                case "no_value":
                    {
                        return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.None, "", "");
                    }
                case "position_increase":
                    {
                        return new summary_value(value.ToString("F0"), BrushKeys.DataFieldValue, SeriesMark.None, "", "");
                    }
                case "bid_price":
                    {
                        return new summary_value(value.ToString(), BrushKeys.DataRise, SeriesMark.None, "", "");
                    }
                case "ask_price":
                    {
                        return new summary_value(value.ToString(), BrushKeys.DataFall, SeriesMark.None, "", "");
                    }

            }

            return new summary_value("", BrushKeys.DataUnchanged, SeriesMark.None, "", "");
        }
        /// <summary>
        /// After the base theme change, both lines take theme pens. The price line moves to the
        /// DataTrendLine pen, replacing the pen set at construction.
        /// </summary>
        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            trend_series.series_pen = Theme.Pens[PenKeys.DataTrendLine];
            ma_series.series_pen = Theme.Pens[PenKeys.DataAveLine];
            parent_canvas.re_plot_all_serieses();
        }

        /// <summary>
        /// Returns the last price point's change percentage from its hover row. An empty series, a
        /// non-positive highest or lowest value, a missing row or an exception gives -1000.
        /// </summary>
        public double get_last_point_ma_value()
        {
            var series = trend_series.series_data as polyline_series_data;
            if (series != null && !series.is_empty)
            {
                if (series.highest <= 0 || series.lowest <= 0)
                {
                    return -1000d;
                }

                var value = series.points.Last();

                float_item_data data = null;
                try
                {
                    if (this.float_dic.TryGetValue(value.date_time, out data))
                        return data.rise_precent;
                }
                catch (Exception e)
                {
                    Logger.Error(e.Message, true);
                }
            }

            return -1000d;
        }

        /// <summary>
        /// Maps a day count to a key of mulity_date_list. Count 1 gives "0", the key the per-day
        /// cache uses for the current day. Otherwise the key at position Count - index in the
        /// list's enumeration order is returned. With five keys, index 2 gives the key at position
        /// 3. An index beyond the list gives "".
        /// </summary>
        string get_date(int index)
        {
            string str = "";
            if (index == 1)
            {
                return "0";
            }
            int sumcount = mulity_date_list.Count - index;
            int int_str = 0;
            foreach (var key in mulity_date_list)
            {
                if (sumcount == int_str)
                {
                    str = key.Key;
                }
                int_str++;
            }
            return str;
        }

        /// <summary>
        /// Tells the group widget whether multi-day mode is on, how many days are shown, and
        /// whether the jihe area is present, so the other charts can match their axes.
        /// </summary>
        private void update_index_chart_axis(bool is_mulity)
        {
            if (this.p_chart_Widget == null)
            {
                p_chart_Widget = this.parent_chart_navi.get_nearest_parent_with_type<ChartGroupWidget>();
            }
            if (this.p_chart_Widget != null)
            {
                this.p_chart_Widget.update_other_chart_axis(is_mulity, mulity_day_trend_count, parent_canvas.has_jihe);
            }
        }
        //处理多日分时点击后主图和副图的坐标
        public void add_mulity_trend(int button_type, object p)
        {
            // Multi-day buttons act only while the add button exists and is visible.
            if (this.parent_chart_navi.core_chart.add_button == null || !this.parent_chart_navi.core_chart.add_button.IsVisible)
            {
                return;
            }

            // Type 0 adds a day, type 1 removes one and type 2 returns to a single day. The count
            // stays between 1 and 5, and a tip appears at either limit.
            if (button_type == 0)
            {
                mulity_day_trend_count = mulity_day_trend_count + 1;
                if (mulity_day_trend_count >= 6)
                {
                    mulity_day_trend_count = 5;
                    TippBox.Show("Common.TipBox.5Trend", "", p as UIElement, System.Windows.Controls.Primitives.PlacementMode.Bottom);
                    return;
                }

                // Going above one day turns on the multi-day axis and requests the daily closes
                // before any minute data.
                if (mulity_day_trend_count > 1)
                {
                    parent_canvas.axis_x.is_mulity_trend = true;
                    parent_canvas.axis_x.mulity_count = mulity_day_trend_count;
                    mulity_type = MulityType.Add;
                    update_index_chart_axis(parent_canvas.axis_x.is_mulity_trend);
                    request_five_day_date();
                }
            }
            else if (button_type == 1)
            {
                mulity_day_trend_count = mulity_day_trend_count - 1;
                if (mulity_day_trend_count <= 0)
                {
                    this.mulity_day_trend_count = 1;
                    TippBox.Show("Common.TipBox.NoLess", "", p as UIElement, System.Windows.Controls.Primitives.PlacementMode.Bottom);
                    return;
                }
                // Dropping to one day restarts the feed with is_need_save_cache set, so the dates
                // and per-day caches survive the reset.
                if (mulity_day_trend_count == 1)
                {
                    this.parent_canvas.axis_x.is_mulity_trend = false;
                    update_index_chart_axis(parent_canvas.axis_x.is_mulity_trend);
                    is_need_save_cache = true;
                    this.StartDataFeed();
                }
                else if (mulity_day_trend_count >= 1)
                {
                    mulity_type = MulityType.Reduce;
                    parent_canvas.axis_x.mulity_count = mulity_day_trend_count;
                    if (this.p_chart_Widget != null)
                    {
                        this.p_chart_Widget.update_other_chart_axis(this.parent_canvas.axis_x.is_mulity_trend, mulity_day_trend_count, this.parent_canvas.has_jihe);
                    }
                    deal_mulity_trend_by_type();
                }
            }
            else if (button_type == 2)
            {
                // Type 2 turns off the multi-day axis at once, but the feed restarts only when
                // more than one day was shown.
                this.parent_canvas.axis_x.is_mulity_trend = false;
                this.parent_canvas.axis_x.mulity_count = mulity_day_trend_count;
                if (mulity_day_trend_count != 1)
                {
                    this.mulity_day_trend_count = 1;
                    this.is_need_save_cache = true;
                    this.StartDataFeed();
                }
            }
        }

        /// <summary>
        /// Fills mulity_date_list with each day's close, keyed by yyyyMMdd. The last candle row
        /// takes the current pre_close instead of its own previous close, and a NaN close is stored
        /// as 0. Keys already present are never overwritten, and a row that throws is skipped.
        /// </summary>
        private void handle_five_day_date_request(CandleReplyDataV2 data)
        {
            var pre_replied = data;
            for (int i = 0; i < pre_replied.data.Count; i++)
            {
                try
                {
                    var list = pre_replied.data[i];

                    var dtstr = list[QuoteFields.date_time].ValueAsString();
                    var prevclose = list[QuoteFields.prev_close].ValueAsDouble();

                    if (i == pre_replied.data.Count - 1)
                    {
                        if (!mulity_date_list.ContainsKey(dtstr))
                        {
                            this.mulity_date_list.Add(dtstr, this.pre_close);
                        }

                        continue;
                    }

                    if (!double.IsNaN(prevclose))
                    {
                        if (!mulity_date_list.ContainsKey(dtstr))
                        {
                            this.mulity_date_list.Add(dtstr, prevclose);
                        }
                    }
                    else
                    {
                        if (!mulity_date_list.ContainsKey(dtstr))
                        {
                            this.mulity_date_list.Add(dtstr, 0);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // The day on the x axis is added with the current pre_close.
            var today = get_today_date();

            if (!string.IsNullOrEmpty(today))
            {
                if (!mulity_date_list.ContainsKey(today))
                {
                    this.mulity_date_list.Add(today, this.pre_close);
                }
            }

            // One date or fewer cannot make a multi-day view, so the pack returns to a single day
            // and clears the list.
            if (mulity_date_list.Count <= 1)
            {
                mulity_day_trend_count = 1;
                this.parent_canvas.axis_x.is_mulity_trend = false;
                mulity_date_list.Clear();
            }
            else
            {
                if (this.p_chart_Widget != null)
                {
                    this.p_chart_Widget.update_other_chart_axis(this.parent_canvas.axis_x.is_mulity_trend, mulity_day_trend_count, this.parent_canvas.has_jihe);
                }
                deal_mulity_trend_by_type();
            }
        }

        /// <summary>
        /// Asks for the daily closes only once. If any are already listed, it goes straight to the
        /// add or reduce step. The request covers 4 daily candles ending at the history date or at
        /// "0", without right adjustment.
        /// </summary>
        private async void request_five_day_date()
        {
            if (Security.IsNullOrBad(_security))
            {
                return;
            }

            if (this.mulity_date_list.Count == 0)
            {
                string str = this.is_history_trend ? _history_trend_date.ToString("yyyyMMdd") : "0";

                List<QuoteField> fields = new List<QuoteField> { QuoteFields.date_time, QuoteFields.prev_close };

                CandleReplyDataV2 pre_replied =  new CandleReplyDataV2(
                       await Weldalio.Sdk.NewProtocol.DataCenter.RequestCandleV2(_security, Periods.day, 4, str, fields,new RightArgs {  Status=RightStatus.none}),
                       Periods.day, null);

                handle_five_day_date_request(pre_replied);
            }
            else
            {
                deal_mulity_trend_by_type();
            }
        }

        /// <summary>
        /// The first x-axis scale as yyyyMMdd, or empty when the axis has no scales.
        /// </summary>
        private string get_today_date()
        {
            var flag = parent_canvas.axis_x.get_scales();

            if (flag.Count > 0)
            {
                return flag[0].ToString("yyyyMMdd");
            }

            return string.Empty;
        }

        /// <summary>
        /// Applies the last add or reduce.
        /// </summary>
        private void deal_mulity_trend_by_type()
        {
            try
            {
                // Add picks the date for the new count and loads that day. If no date exists, the
                // count is pulled back to the number of listed dates, or 1 when there are none.
                if (mulity_type == MulityType.Add)
                {
                    var s = get_date(mulity_day_trend_count);
                    if (s == "")
                    {
                        mulity_day_trend_count = mulity_date_list.Count == 0 ? 1 : mulity_date_list.Count;
                        return;
                    }
                    mulity_trend_date = s;
                    request_per_day_data_for_mulity_trend();
                }
                else if (mulity_type == MulityType.Reduce)
                {
                    // Reduce targets the day just dropped, which get_date returns for count + 1.
                    var str_date = get_date(mulity_day_trend_count + 1);
                    mulity_trend_date = str_date;
                    if (str_date == "")
                    {
                        return;
                    }

                    session_list = new List<DateTime>();


                    // A cached reply for that day is removed item by item, matching the same
                    // objects that were merged in. Without one, the merged minutes are removed by
                    // date.
                    if (mulity_trend_data_cache_dic.ContainsKey(str_date))
                    {
                        foreach (var reply in mulity_trend_data_cache_dic[str_date].data)
                        {
                            group_trend_data_cache_dic.data.Remove(reply);
                        }
                    }
                    else
                    {//取操作减时数据为1时  无mulity_trend_data_cache_dic 操作减时拿到的为空
                        group_trend_data_cache_dic.data.RemoveAll(q=>q.date_time.ToString("yyyyMMdd").Equals(str_date));
                    }

                    // Sessions and x scales are rebuilt from the minutes that remain.
                    foreach (var item in group_trend_data_cache_dic.data)
                    {
                        session_list.Add(item.date_time);
                    }

                    if (session_list.Count > 0)
                    {
                        var days = session_list[0];

                        string dateStr = days.ToString("yyyyMMdd");
                        string[] fieldStrings = new string[] { dateStr + "0930", dateStr + "1130", dateStr + "1300", dateStr + "1500" };

                        trade_time_spans = TradeTimeSpanCollectionHelper.FromFieldStrings(fieldStrings);

                        parent_canvas.axis_x.set_trading_session_collection_by_date_list_in_supertrade(session_list, trade_time_spans);
                        trend_asix_scales = parent_canvas.axis_x.get_scales();
                    }

                    // The base becomes the stored close of the oldest day still shown, and the
                    // lines are then rebuilt.
                    var over_dt = get_date(mulity_day_trend_count);
                    if (mulity_date_list.ContainsKey(over_dt))
                    {
                        pre_close = mulity_date_list[over_dt];
                        parent_canvas.axis_y.base_value = this.pre_close;
                    }

                    on_mulity_update_replied(false);
                    return;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, true);
            }
        }

        /// <summary>
        /// Uses the cached reply for mulity_trend_date if one exists. Otherwise it calls request,
        /// which takes the multi-day branch while the count is above 1.
        /// </summary>
        private void request_per_day_data_for_mulity_trend()
        {
            if (this.mulity_trend_data_cache_dic == null)
            {
                this.mulity_trend_data_cache_dic = new Dictionary<string, TradeHistoryReplyData>();
            }

            if (this.mulity_trend_data_cache_dic.Keys.Contains(mulity_trend_date))
            {
                on_mulity_trend_replied(mulity_trend_data_cache_dic[mulity_trend_date]);
                return;
            }

            this.request(false);
        }
        /// <summary>
        /// Merges one day's minutes into the group cache. It is reached from request's multi-day
        /// callback and from the per-day cache.
        /// </summary>
        private void on_mulity_trend_replied(ReplyData replied)
        {
            try
            {
                var trend_replied = replied as TradeHistoryReplyData;

                if (trend_replied.data.Count == 0)
                {
                    return;
                }

                if (m_group_manager_id > 0 && _is_main_serise_in_group)
                {
                    // The current day's reply is stored under "0" the first time only, and each
                    // new day under its first minute's date.
                    if (!this.mulity_trend_data_cache_dic.Keys.Contains("0"))
                    {
                        this.mulity_trend_data_cache_dic.Add("0", group_trend_data_cache_dic);
                    }

                    if (!this.mulity_trend_data_cache_dic.Keys.Contains(trend_replied.data[0].date_time.ToString("yyyyMMdd")))
                    {
                        this.mulity_trend_data_cache_dic.Add(trend_replied.data[0].date_time.ToString("yyyyMMdd"), trend_replied);
                    }

                    foreach (var item in trend_replied.data)
                    {
                        group_trend_data_cache_dic.data.Add(item);
                    }

                    // The merged minutes are sorted by time into a new reply, which becomes the
                    // group cache after the axis is laid out again from it.
                    var rep = new TradeHistoryReplyData(group_trend_data_cache_dic.data.OrderBy(u => u.date_time).ToList());
                    this.session_list = new List<DateTime>();
                    foreach (var item in rep.data)
                    {
                        this.session_list.Add(item.date_time);
                    }

                    parent_canvas.axis_x.set_trading_session_collection_by_date_list_in_supertrade(this.session_list, trade_time_spans);
                    this.trend_asix_scales = parent_canvas.axis_x.get_scales();

                    group_trend_data_cache_dic = rep;
                    on_mulity_update_replied(false);
                }
                else
                {
                    // A pack that is not the group's main series only resets its x axis to the
                    // known sessions with no minute times.
                    if (trade_time_spans.Count > 0)
                    {
                        this.session_list = new List<DateTime>();
                        parent_canvas.axis_x.set_trading_session_collection_by_date_list_in_supertrade(this.session_list, trade_time_spans);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Multi-day version of update_replied. Running sums and previous values restart at each
        /// new day, and each minute is measured against its day's stored close. The price line gets
        /// no open start position, and the float window and title bar are always refreshed.
        /// </summary>
        private void mulity_update_replied(bool is_push)
        {
            TradeHistoryReplyData trend_replied = group_trend_data_cache_dic;
            if (trend_replied == null)
                return;

            parent_canvas.grid_lines.set_axis_count(this.parent_canvas.axis_x.get_count());
            parent_canvas.axis_y.base_value = double.IsNaN(parent_canvas.axis_y.base_value) ? this.pre_close : parent_canvas.axis_y.base_value;

            this.float_dic.Clear();
            this.trend_series_data.points.Clear();
            this.ma_series_data.points.Clear();

            double sum_transaction_volume = 0d; double sum_transaction_amount = 0d;
            double transactionvolume = 0d; double transactionamount = 0d;

            var time_flag = "";
            trend_series_data.start_position = double.NaN;
            try
            {
                uint count_per_unit = _security.Market.Info.ShareCountPerUnit;

                foreach (var item in trend_replied.data)
                {
                    // A new yyyyMMdd starts a new day, so the running sums and the previous raw
                    // values begin again at 0.
                    if (time_flag != item.date_time.ToString("yyyyMMdd"))
                    {
                        time_flag = item.date_time.ToString("yyyyMMdd");
                        sum_transaction_volume = 0.0d;
                        sum_transaction_amount = 0.0d;
                        transactionvolume = 0.0d;
                        transactionamount = 0.0d;
                    }

                    double lastest_price_m1 = item.values[QuoteFields.latest].ValueAsDouble();

                    if (double.IsNaN(lastest_price_m1))
                    {
                        lastest_price_m1 = parent_canvas.axis_y.base_value;
                    }
                    if (lastest_price_m1 > trend_max)
                    {
                        trend_max = lastest_price_m1;
                    }
                    if (lastest_price_m1 < trend_min)
                    {
                        trend_min = lastest_price_m1;
                    }

                    this.trend_series_data.points.Add(new polyline_point(lastest_price_m1, item.date_time));

                    var before_day_close = double.NaN;
                    // A day with no stored close uses the price itself as its base, so its change
                    // is 0.
                    if (mulity_date_list.ContainsKey(item.date_time.ToString("yyyyMMdd")))
                    {
                        before_day_close = mulity_date_list[item.date_time.ToString("yyyyMMdd")];
                    }
                    else
                    {
                        before_day_close = lastest_price_m1;
                    }

                    double vol = 0.0;
                    item.values.TryGetValue(QuoteFields.transaction_volume, out FieldValue volume_value);
                    vol = volume_value.ValueAsDouble();
                    sum_transaction_volume += vol / count_per_unit;

                    double amm = 0;

                    item.values.TryGetValue(QuoteFields.transaction_amount, out FieldValue amount_value);
                    amm = amount_value.ValueAsDouble();
                    sum_transaction_amount += amm;

                    double average_price = 0;
                    item.values.TryGetValue(QuoteFields.average_price, out FieldValue average_price_value);
                    // Pushed rows use the row's own amount over its own volume. Full rebuilds use
                    // the average field, or the running average when that field is bad.
                    if (is_push)
                    {
                        average_price = amm / vol;
                    }
                    else
                    {
                        if (average_price_value.IsBad)
                        {
                            average_price = sum_transaction_amount / sum_transaction_volume / _security.Market.Info.ShareCountPerUnit;
                        }
                        else
                        {
                            average_price = average_price_value.ValueAsDouble();

                            item.values.TryGetValue(QuoteFields.latest, out FieldValue value);
                            // A row whose latest field is bad takes the day's base as its average.
                            if (value.IsBad)
                            {
                                average_price = before_day_close;
                            }


                        }
                    }


                    if (!double.IsNaN(average_price))
                    {
                        if (average_price > ma_max)
                        {
                            ma_max = average_price;
                        }
                        if (average_price < ma_min)
                        {
                            ma_min = average_price;
                        }
                        if (average_price > trend_max)
                        {
                            trend_max = average_price;
                        }
                        if (average_price < trend_min)
                        {
                            trend_min = average_price;
                        }
                    }

                    this.ma_series_data.points.Add(new polyline_point(average_price, item.date_time));


                    var rise_and_fall = lastest_price_m1 - before_day_close;
                    var rise_and_fall_percent = (lastest_price_m1 - before_day_close) / before_day_close;
                    var position = item.values.ContainsKey(QuoteFields.position) ? item.values[QuoteFields.position].ValueAsDouble() : double.NaN;
                    var fdi = new float_item_data
                    {
                        date_time = item.date_time,
                        lastest_price = lastest_price_m1,
                        average_price = average_price,
                        position = position,
                        rise_and_fall = rise_and_fall,
                        rise_precent = rise_and_fall_percent,
                        sum_transaction_amount = amm,
                        sum_transaction_volume = vol,
                        transaction_volume = vol - transactionvolume,
                        transaction_amount = amm - transactionamount
                    };

                    transactionvolume = vol;
                    transactionamount = amm;
                    this.float_dic[item.date_time] = fdi;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            {
                var h = parent_canvas.plot_area.Height;

                row_max = ((uint)Math.Floor(h / 2.0 / 30.0)) * 2;
                if (row_max < 1)
                {
                    row_max = 1;
                }
                parent_canvas.axes.y_ratios = Misc.average_layout(row_max);
                parent_canvas.grid_lines.y_ratios = Misc.average_layout(row_max);

                parent_canvas.axis_y.format_string = "F" + _security.GetCodeDecimal().ToString();
                parent_canvas.axis_y.show_type = _security.Market.Info.DefaultAxisYType;
                parent_canvas.axis_x.show_last = true;

                // Half the rows are the minimum tick count here without a lower limit of 1;
                // reset_axis_y_range returns at once for 0.
                reset_axis_y_range(row_max / 2);

                ma_series.series_data = ma_series_data;
                trend_series.series_data = trend_series_data;

                if (this.p_chart_Widget == null)
                {
                    p_chart_Widget = this.parent_chart_navi.get_nearest_parent_with_type<ChartGroupWidget>();
                }
                if (this.p_chart_Widget != null)
                {
                    this.p_chart_Widget.to_update_float_window();
                }

                var trend_Series = trend_series.series_data as polyline_series_data;
                var ma_trend_Series = ma_series.series_data as polyline_series_data;

                UpdateTopBarData(trend_Series, ma_trend_Series);
            }
        }

        /// <summary>
        /// Rebuilds the multi-day view. If this is the group's main series, every visible
        /// TradeTrendBasePack in the group then refreshes from it.
        /// </summary>
        public void on_mulity_update_replied(bool is_push)
        {
            mulity_update_replied(is_push);

            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                GroupGather golf_dict = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out golf_dict))
                {
                    foreach (var i in golf_dict.all_other_serise)
                    {
                        if (i.parent_chart_navi.IsVisible && i is TradeTrendBasePack)
                        {
                            (i as TradeTrendBasePack).update_request_reply_from_main_series();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always returns to a single day with the multi-day axis off. While is_need_save_cache is
        /// set, it clears the flag and keeps the dates and per-day caches; otherwise it empties
        /// them.
        /// </summary>
        private void clear_mulity_trend_data()
        {
            this.mulity_day_trend_count = 1;
            this.parent_canvas.axis_x.is_mulity_trend = false;
            if (this.is_need_save_cache)
            {
                is_need_save_cache = false;
                return;
            }
            this.mulity_date_list.Clear();

            if (this.mulity_trend_data_cache_dic != null)
            {
                this.mulity_trend_data_cache_dic.Clear();
            }
        }

        /// <summary>
        /// Timer tick that sends the last queued hover time to the TradingHistory and
        /// BidAskRankBoard widgets, the two that SetTradeHelper leaves out. The queue is cleared
        /// only when an ITradeCollection ancestor is found.
        /// </summary>
        private void Cpj(object sender, EventArgs e)
        {
            if (HelpTimes.Count <= 0)
            {
                return;
            }

            var trades = this.parent_chart_navi.get_nearest_parent_with_type<ITradeCollection>() as ITradeCollection;
            if (trades != null)
            {
                var nms = trades.TradeInterfaces;
                var time = HelpTimes[HelpTimes.Count - 1];

                foreach (var item in nms)
                {
                    if (item is Widget)
                    {
                        if ((item as Widget).ParentModule.WidgetKey == WidgetKeys.TradingHistory || (item as Widget).ParentModule.WidgetKey == WidgetKeys.BidAskRankBoard)
                        {
                            item.CurTime = time;
                        }
                    }
                }
                HelpTimes.Clear();
            }
        }
    }
}
