/*
 * Draws an intraday chart for one security: a main price line, an average line, column, auction,
 * discrete-marker and number series, and the overlays kept in list_over_lap. pre_request builds
 * the first request. For a past day that is not the latest, it asks for one daily candle.
 * Otherwise it asks for realtime fields, and the main pack of a chart group also adds the fields
 * that the group's other packs need. on_pre_replied routes the reply. A group main pack caches it,
 * applies it through update_pre_replied and then forwards it to the visible packs in its group.
 * Both reply paths end in do_other_request, which cancels and reissues the auction, trend and
 * quotation requests and subscriptions. The group caches are cleared in pre_request and refilled
 * by the cache_* methods, so other packs in the group can reuse one reply.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;

using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Controls;
using System.Windows.Automation.Peers;
using Weldalio.Sdk.ModuleModel;
using DataChangeMeg;

namespace Module.Charting
{
    public partial class TrendAndMaPack : TrendBasePack,IFunctionSettable
    {
        /// <summary>
        /// Returns a fixed literal; display_name returns the same text.
        /// </summary>
        public override string pack_name
        {
            get
            {
                return "分时";
            }

        }


        public override string display_name
        {
            get { return "分时"; }
        }

        double pre_close; // 昨收盘
        /// <summary>
        /// Set in update_pre_replied only when the market reports CanSupportLeadIndex; it holds the
        /// same base price written to axis_y.
        /// </summary>
        double cansupportIndex_preclose;
        /// <summary>
        /// Mirrors the base price chosen in update_pre_replied: the previous settlement for futures
        /// or spot markets, or the previous close when that settlement is NaN.
        /// </summary>
        double pre_settlement = 0;

        /// <summary>
        /// Cancelled and replaced on every do_other_request run while is_need_bid is true, so only
        /// one auction request is live at a time.
        /// </summary>
        protected Requestor bid_requestor; // 请求
        /// <summary>
        /// Cancelled and replaced by info_mine_request_strat before each new request for the marker
        /// series.
        /// </summary>
        protected Requestor info_mine_real_list_requestor; // 请求
        protected Subscriptor bid_subscriptor;
        /// <summary>
        /// Set by is_show_jihe_area; do_other_request only requests and subscribes to auction data
        /// while it is true.
        /// </summary>
        public bool is_need_bid;
        /// <summary>
        /// Set to true in the constructor and by set_is_show_info_mine_bar; info_mine_request_strat
        /// sends nothing while it is false.
        /// </summary>
        public bool is_need_info_mine_bar;
        /// <summary>
        /// When true, a colour profile change also reloads the overlays with
        /// load_all_over_lap(true).
        /// </summary>
        public bool is_in_quotation_page = false;
        double max_hlz_value;
        /// <summary>
        /// Stays null until weldalio_func is assigned muliti_transaction, and is built at most
        /// once.
        /// </summary>
        DockPanel title_panel;
       
        /// <summary>
        /// Replaced in do_other_request; its push handler is attached only when the chart is not
        /// showing a historical day.
        /// </summary>
        protected Subscriptor quotation_subscriptor;
        /// <summary>
        /// Found lazily by p_chart_widget_top_bar; the self-stock change handler in the constructor
        /// does nothing until it has been found.
        /// </summary>
        public chart_group_Widget p_chart_Widget;
        double pre_mouse_x;
        double new_per_close;
        public bool _is_show_9zhuan;
        /// <summary>
        /// The setter stores nothing. Assigning muliti_transaction builds the title panel the first
        /// time only, and the getter reports normal.
        /// </summary>
        public weldalio_function weldalio_func
        {
            get
            {
                return weldalio_function.normal;
            }
            set
            {
                if (value == weldalio_function.muliti_transaction)
                {
                    if (title_panel == null)
                    {
                        create_titile_panel();
                    }
                }
            }
        }
        /// <summary>
        /// 处理模块设置界面的配色方案改变事件
        /// </summary>
        public override void HandleColorProfileChanged(object sender, EventArgs e)
        {
            // The base handler runs first; then the pens are re-read from QuickPens so the three
            // series pick up the new profile before the canvas is replotted.
            base.HandleColorProfileChanged(sender, e);
            trend_series.series_pen = QuickPens.DataRealLine;
            ma_series.series_pen = QuickPens.DataAveLine;
            number_series.series_pen = QuickPens.boll_mid;
            parent_canvas.re_plot_all_serieses();
            if (is_in_quotation_page)
            {
                load_all_over_lap(true);
            }
        }
        /// <summary>
        /// Maps a mouse x to a date on the time axis. The x is first turned into a ratio of the
        /// plot width, e.g. left edge 50, width 400, mouse 250 gives (250-50)/400 = 0.5, which
        /// axis_x.ratio_to_value converts.
        /// </summary>
        public DateTime history_trend_date(double mouse_x)
        {
            Double x = (mouse_x - parent_canvas.plot_area.TopLeft.X) / parent_canvas.plot_area.Width;

            return parent_canvas.axis_x.ratio_to_value(x);

        }
        /// <summary>
        /// Keyed by minute. cache_realtime_PushData scans it for the latest key earlier than the
        /// pushed minute and passes that key to filter.
        /// </summary>
        Dictionary<DateTime, float_item_data> float_dic = new Dictionary<DateTime, float_item_data>();
        /// <summary>
        /// Registers the series on the base pack's canvas and wires the left-click, resize and
        /// self-stock handlers. group_manager_id &gt; 0 together with is_main_series_in_group makes
        /// this pack the one that requests and caches data for its chart group.
        /// </summary>
        public TrendAndMaPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            init_labels();
            parent_chart_navi = chart_navi;

            if (need_hlz)
            {
                parent_canvas.add_series(hlz_series, false);
            }


            // Of these series, only trend_series is added with the second argument true; it is
            // also the series built with is_main_seriese set.
            parent_canvas.add_series(ma_series, false);
            parent_canvas.add_series(trend_series, true);
            parent_canvas.add_series(info_mine_series, false);
            parent_canvas.add_series(bid_series, false);
            parent_canvas.add_series(number_series, false);

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            is_need_info_mine_bar = true;

            ma_series.series_pen = QuickPens.DataAveLine;

            chart_navi.MouseLeftButtonDown += (sender, e) => on_trend_and_ma_pack_leftbuttondown(chart_navi, e);
            bid_series.type = 0;
            // Recomputes the number of horizontal rows from the plot height. Height 250 gives
            // floor(250/2/30) = 4, times 2 is 8 rows. Height 50 gives 0, which is clamped to 1.
            // Any even count comes from the doubling, and the mini app forces 2.
            parent_canvas.SizeChanged += delegate
            {
                var height = parent_canvas.plot_area.Height;
                row_max =(uint)( Math.Floor(height / 2 / 30 )) *2;
                if (row_max < 1)
                {
                    row_max = 1;
                }

                // for moblie app display MIN value and MAX value
                if (IsMiniApp)
                {
                    row_max = 2;
                }

                // Axes and grid lines get the same evenly spaced ratios, so labels and grid lines
                // line up.
                parent_canvas.axes.y_ratios = Misc.average_layout(row_max);
                parent_canvas.grid_lines.y_ratios = Misc.average_layout(row_max);
                parent_canvas.re_plot_all_serieses();

            };
            // When the self-stock list changes, the title bar's name and code fields are resent
            // with only a brush key (the value is null), so only their colour is refreshed.
            DataService.Current.Provider.selfstock.changed_ui += delegate
            {

                if (p_chart_Widget != null)
                {
                    TitleBarDataNotifyEventArgs handler_arg = new TitleBarDataNotifyEventArgs();
                    string brushKey = Helpers.GetSelfStockBrushColorKey(security);

                    handler_arg.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(new summary_value(null, brushKey)));
                    handler_arg.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(new summary_value(null, brushKey)));
                    p_chart_Widget.FillTitleBarContent(null,this.GetType(), handler_arg);
                }

            };
        }




        #region 更新缓存数据

        

        #region 预请求缓存处理
        /// <summary>
        /// Contributes no fields when a group main pack merges the pre-request fields of the other
        /// packs in its group.
        /// </summary>
        public override List<Field> get_pre_request_fields()//当前主图所需要的预请求字段
        {
            return null;
        }
        public override Requestor pre_request()
        {
            // Clears the group caches so packs in the group cannot read trend or auction data left
            // from an earlier request.
            group_trend_data_cache_dic = null;
            group_bid_data_cache_dic = null;
            if (_security.IsBad)
                return null;
            if (is_history_trend && !is_history_lastest_day)
            {
                List<Field> fs = new List<Field>
                {
                    QuoteFields.date_time, 
                    QuoteFields.close, 
                    QuoteFields.transaction_volume, 
                    QuoteFields.transaction_amount, 
                    QuoteFields.high, 
                    QuoteFields.low
                };
                // Asks for a single daily candle on the chosen day, with the day formatted as
                // yyyyMMdd; on_pre_candle_replied later matches rows against the same format.
                var req = new CandleRequestArgs(_security, Periods.day, _history_trend_date.ToString("yyyyMMdd"), 1, this.right_opt, fs);

                return DataService.Current.Provider.SendRequest(req);
            }
            else
            {
                // A set is used so the fields merged from the other packs in the group are not
                // requested twice.
                HashSet<Field> fields = new HashSet<Field>();
                foreach(var f in new Field[] { QuoteFields.security_name,QuoteFields.high,QuoteFields.low,QuoteFields.transaction_volume})
                {
                    fields.Add(f);
                }
                // Futures and spot markets also get prev_close, because update_pre_replied falls
                // back to it when pre_settlement is NaN.
                if (_security.market.IsFutureOrSpot)
                {

                    fields.Add(QuoteFields.pre_settlement);
                    fields.Add(QuoteFields.prev_close);
                }
                else
                {
                    fields.Add(QuoteFields.prev_close);
                }
                // Only the group's main pack merges fields, so a single realtime request serves
                // every trend pack in the group.
                if (m_group_manager_id > 0 && _is_main_serise_in_group)
                {
                    GroupGather group = null;
                    if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group))
                    {
                        foreach (var ss in group.all_other_serise)
                        {
                            if (ss is TrendBasePack)
                            {
                                var each_fields = (ss as TrendBasePack).get_pre_request_fields();
                                if (each_fields != null)
                                {
                                    foreach (var ee in each_fields)
                                    {

                                        fields.Add(ee);
                                    }
                                }
                            }
                        }
                    }
                }

                var req = new RealtimeRequestArgs(this._security, fields);

                return DataService.Current.Provider.SendRequest(req);
            }

        }


        /// <summary>
        /// Resets the price and average ranges, then scans the candle rows for the requested day.
        /// The first matching row switches the right axis to percent around 0 and starts
        /// do_other_request. If no row matches, no further request is made.
        /// </summary>
        private void on_pre_candle_replied(CandleReplyData pre_replied)
        {
            #region 数据绑定和计算

            int i = 0;

            trend_min = Double.MaxValue;
            trend_max = Double.MinValue;
            ma_min = Double.MaxValue;
            ma_max = Double.MinValue;

            for (; i < pre_replied.data.Count; i++)
            {
                var reply_date_time = pre_replied.data[i][QuoteFields.date_time].ValueAs<string>();
                var current = _history_trend_date.ToString("yyyyMMdd");
                if (reply_date_time == current)
                {
                    //最后进入的，所以在这里做一些默认显示设定
                    parent_canvas.axis_ya.base_value = 0;
                    parent_canvas.axis_ya.format_string = "P2";

                    do_other_request();
                    break;
                }
            }
            #endregion
        }



        #endregion

        void init_labels()
        {
            new_price_label.SetForegroundKey("Brush.TextHighlight");


        }
        public double open_price = double.NaN;

        /// <summary>
        /// Puts the name and code, latest price, change, total and overlay labels side by side,
        /// docked left in that order. The overlay grid gets three auto-width columns. The panel is
        /// also stored in title_panel.
        /// </summary>
        DockPanel create_titile_panel()
        {
            title_panel = new DockPanel();
            name_and_code.SetForegroundKey("Data.ave_line");
            DockPanel.SetDock(new_price_label, Dock.Left);
            DockPanel.SetDock(rise_percentage_label, Dock.Left);
            DockPanel.SetDock(tatol_volume_label, Dock.Left);
            DockPanel.SetDock(grid_over_lap_label, Dock.Left);

            title_panel.Children.Add(name_and_code);
            title_panel.Children.Add(new_price_label);
            title_panel.Children.Add(rise_percentage_label);
            title_panel.Children.Add(tatol_volume_label);
            title_panel.Children.Add(grid_over_lap_label);
            for (int i = 0; i < 3; i++)
            {
                // 增加列定义。
                var colDef = new ColumnDefinition();
                colDef.Width = GridLength.Auto;
                grid_over_lap_label.ColumnDefinitions.Add(colDef);
            }

            DockPanel.SetDock(name_and_code, Dock.Left);
            parent_chart_navi.core_chart.top_bar.SetForegroundKey("Brush.SecurityName");

            return title_panel;
        }
        #region 缓存当前计算出来的数据

        /// <summary>
        /// Only the group's main pack caches. The cache is set to an empty dictionary if it is
        /// null, so update_pre_replied can call Any on it. It is then pointed at the reply's own
        /// dictionary for this security. If the reply lacks this security, the previous contents
        /// stay.
        /// </summary>
        public void cache_pre_realtime_data(RealtimeReplyData realtime_replied)
        {
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {

                if (group_trend_pre_request_cache_dic == null)
                {
                    group_trend_pre_request_cache_dic = new Dictionary<Field, FieldValue>();
                }
                if (realtime_replied.data.ContainsKey(_security))
                {

                    Dictionary<Field, FieldValue> temp_add = realtime_replied.data[_security];

                    group_trend_pre_request_cache_dic = temp_add;
                }

            }
        }
        /// <summary>
        /// Stores the trend reply for the group's main pack only; cache_realtime_PushData later
        /// merges pushes into this same object.
        /// </summary>
        public void cache_realtime_trend_data(TrendReplyData trend_replied)
        {
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                group_trend_data_cache_dic = trend_replied;
            }
        }
        /// <summary>
        /// Stores the auction reply for the group's main pack only; pre_request sets it back to
        /// null.
        /// </summary>
        public void cache_realtime_bid_data(AuctionReplyData auction_replied)
        {
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                group_bid_data_cache_dic = auction_replied;
            }

        }
        /// <summary>
        /// Merges one trend push into the cached group trend reply. Only the first pushed item is
        /// used. A latest price of NaN or 0 is ignored; any other value widens trend_min and
        /// trend_max. Any exception inside is caught and the push is discarded.
        /// </summary>
        public void cache_realtime_PushData(TrendPushData reply)
        {
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                try
                {
                    var res = reply.data[0];
                    FieldValue fv;
                    double value;
                    DateTime key;
                    fv = reply.data[0].field_values[QuoteFields.latest];
                    value = fv.ValueAs<double>();
                    if (double.IsNaN(value) || value == 0)
                        return;
                    if (value > trend_max)
                    {
                        trend_max = value;
                    }
                    if (value < trend_min)
                    {
                        trend_min = value;
                    }
                    // Seconds are dropped to get a minute key. Where IsNewTime holds, the key
                    // moves one minute ahead, e.g. 09:30:45 becomes 09:31. A push at 10:00:20
                    // becomes 10:01, but if 10:01 has no index on the axis it goes back to 10:00.
                    if (Weldalio.Sdk.time_zone_market_info_service.instance.IsNewTime(_security))
                    {
                        key = reply.data[0].date_time;
                        key = key.AddSeconds(-reply.data[0].date_time.Second);
                        key = key.AddMinutes(1.0);
                        if (key.Minute == 1 && parent_canvas.axis_x.value_to_index(key) < 0)
                        {
                            key = key.AddMinutes(-1.0);
                        }
                    }
                    else
                    {
                        key = reply.data[0].date_time;
                        key = key.AddSeconds(-reply.data[0].date_time.Second);
                    }

                    var mouse_dump = DateTime.MinValue;
                    foreach (var v in float_dic)
                    {
                        if (v.Key < key && v.Key > mouse_dump)
                        {
                            mouse_dump = v.Key;
                        }
                    }
                    // Pushes that filter rejects, given their minute and the nearest earlier
                    // float_dic key, are dropped before they touch the cache.
                    if (filter(key, mouse_dump, reply.data[0].field_values))
                    {
                        return;
                    }
                    // A minute that is off the time axis is remapped to the date of the cached
                    // item at the position of the last plotted point; with no cache or no points
                    // the push is dropped.
                    if (parent_canvas.axis_x.value_to_ratio(key, -1) == -1.0)
                    {
                        if (this.group_trend_data_cache_dic == null || this.group_trend_data_cache_dic.data.Count == 0 || trend_series_data.points.Count == 0)
                        {
                            return;
                        }
                        key = this.group_trend_data_cache_dic.data[trend_series_data.points.Count - 1].date_time;
                    }
                    if (this.group_trend_data_cache_dic == null)
                    {
                        return;
                    }
                    // Fields are copied onto an existing item with the same minute; only an unseen
                    // minute appends a new item, so each minute appears once.
                    bool bl_add = true;
                    foreach (var tm in this.group_trend_data_cache_dic.data)
                    {
                        if (tm.date_time == key)
                        {
                            foreach (var vv in res.field_values)
                            {
                                tm.field_values[vv.Key] = vv.Value;
                            }
                            bl_add = false;
                            break;
                        }

                    }
                    if (bl_add)
                        this.group_trend_data_cache_dic.data.Add(new TrendReplyDataItem(key, res.field_values, true));



                }
                catch (Exception)
                {

                }

            }

        }

        #endregion

        /// <summary>
        /// Applies the cached reply to this pack first; for the group's main pack it then tells
        /// every visible trend pack in the group to read the same cached reply.
        /// </summary>
        public override void on_update_pre_replied()
        {
            update_pre_replied();
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                GroupGather group = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group))
                {
                    foreach (var ss in group.all_other_serise)
                    {
                        if (ss.parent_chart_navi.IsVisible)
                        {
                            if (ss is TrendBasePack)
                            {
                                (ss as TrendBasePack).update_pre_request_reply_from_main_series();
                            }
                        }
                    }
                }
            }

        }
        public bool is_first_load_cur_pack = true;
        public bool is_first_reload_unusual_changes = true;


        /// <summary>
        /// Finds the nearest chart_group_Widget ancestor once and reuses it. Reads security_name
        /// from the reply, which the realtime pre-request always asks for, and takes the code from
        /// the security itself.
        /// </summary>
        void p_chart_widget_top_bar(Dictionary<Field,FieldValue> fields_data)
        {
            if (p_chart_Widget == null)
            {
                p_chart_Widget = Helpers.get_nearest_parent_with_type<chart_group_Widget>(this.parent_chart_navi);
            }
            TitleBarDataNotifyEventArgs handler_arg = new TitleBarDataNotifyEventArgs();
            handler_arg.FieldDataDic.Add(QuoteFields.security_name, fields_data[QuoteFields.security_name]);
            handler_arg.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(_security.code.ToString()));
            p_chart_Widget.FillTitleBarContent(null, this.GetType(), handler_arg);
        }

        /// <summary>
        /// Does nothing and sends no follow-up request when the cached pre-request reply is empty.
        /// The local pre_close shadows the field of the same name, which this method leaves
        /// unchanged.
        /// </summary>
        void update_pre_replied()
        {
            if (group_trend_pre_request_cache_dic.Any())
            {


                Dictionary<Field, FieldValue> fields_data = group_trend_pre_request_cache_dic;
                p_chart_widget_top_bar(fields_data);

               var ma_data = ma_series.series_data;
                trend_series_data.start_position = double.NaN;
                // The base price is the previous settlement for futures or spot markets, otherwise
                // the previous close; axis_y measures changes against it.
                var pre_close = fields_data[_security.market.IsFutureOrSpot ? QuoteFields.pre_settlement : QuoteFields.prev_close].ValueAs<double>();
                if (_security.market.IsFutureOrSpot && double.IsNaN(pre_close))
                {
                    pre_close = fields_data[QuoteFields.prev_close].ValueAs<double>();
                }
                if (_security.market.CanSupportLeadIndex)
                {
                    cansupportIndex_preclose = pre_close;
                }
                parent_canvas.axis_y.base_value = pre_close;
                pre_settlement = pre_close;//期货每日结算价
                // With no base price, both vertical axes are cleared to NaN ranges and replotted
                // rather than left at the old security's scale.
                if (double.IsNaN(pre_close))
                {
                    parent_canvas.axis_y.set_single_range(Double.NaN, Double.NaN);
                    parent_canvas.axis_ya.set_single_range(Double.NaN, Double.NaN);
                    parent_canvas.axes.replot();
                }
                // US markets hide the last time label only when the canvas is 400 wide or less;
                // other foreign markets always hide it.
                if (_security.market.IsOneOfUsa)
                {
                    if (parent_canvas.ActualWidth <= 400)
                        parent_canvas.axis_x.show_last = false;
                }
                else if (_security.market.IsOneOfForeign)
                {
                    parent_canvas.axis_x.show_last = false;
                }
                // Ranges are reset to sentinels and then seeded from the day's high and low, e.g.
                // high 10.5 and low 9.8 give trend_max 10.5 and trend_min 9.8; a NaN high or low
                // leaves its sentinel.
                trend_min = Double.MaxValue;
                trend_max = Double.MinValue;
                ma_min = Double.MaxValue;
                ma_max = Double.MinValue;
                if (fields_data.ContainsKey(QuoteFields.high))
                {
                    var ss = fields_data[QuoteFields.high].ValueAs<double>();
                    if (!Double.IsNaN(ss))
                    {
                        if (ss > trend_max)
                        {
                            trend_max = ss;
                        }
                    }
                }
                if (fields_data.ContainsKey(QuoteFields.low))
                {
                    var ss = fields_data[QuoteFields.low].ValueAs<double>();
                    if (!Double.IsNaN(ss))
                    {
                        if (ss < trend_min)
                        {
                            trend_min = ss;
                        }
                    }
                }
                // The right axis shows percentage change with two decimals around 0.
                parent_canvas.axis_ya.base_value = 0;
                parent_canvas.axis_ya.format_string = "P2";

                do_other_request();
            }


        }

        /// <summary>
        /// A candle reply is handled here only for the historical view. Any other reply is read as
        /// realtime data. Only a group main pack acts on it, by caching it and running
        /// on_update_pre_replied; other packs return without change.
        /// </summary>
        public override void on_pre_replied(ReplyData pre_replied)
        {
            if (pre_replied is CandleReplyData && is_history_trend)
            {
                on_pre_candle_replied(pre_replied as CandleReplyData);
                return;
            }
            var realtime_replied = pre_replied as RealtimeReplyData;

            if (realtime_replied.data.Count <= 0)
            {
                return;
            }


            if (this.m_group_manager_id > 0 && this._is_main_serise_in_group)
            {
                cache_pre_realtime_data(realtime_replied);
                on_update_pre_replied();
            }


            return;
        }
        #endregion





        /// <summary>
        /// Returns "0" when the latest historical day is shown, otherwise the date as four-digit
        /// year plus two-digit month and day, e.g. the 5th of March gives month "03" and day "05".
        /// Both the futures branch and the fall-through produce these strings.
        /// </summary>
        private string to_datetime_string(DateTime date)
        {

            if (security.market.IsOneOf(Markets.IndexFuture, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures))
            {
                if (is_history_lastest_day)
                {
                    return "0";
                }

                return date.Year.ToString() + date.Month.ToString("00") + date.Day.ToString("00");
            }



            if (is_history_lastest_day)
            {
                return "0";
            }

            return date.Year.ToString() + date.Month.ToString("00") + date.Day.ToString("00");
        }




        /// <summary>
        /// Only acts when is_need_actuion is set. The auction area and auction requests are on only
        /// for markets where is_need_bid_by_market allows them and only for a single-day trend; a
        /// multi-day trend turns both off.
        /// </summary>
        void is_show_jihe_area()
        {

            if (is_need_actuion)
            {
                if (!is_need_bid_by_market(_security))
                {
                    parent_canvas.has_jihe = false;
                    is_need_bid = false;
                }
                else
                {
                    parent_canvas.has_jihe = true;
                    is_need_bid = true;
                    if (mulity_day_trend_count > 1)
                    {
                        parent_canvas.has_jihe = false;
                        is_need_bid = false;
                    }
                }
            }

        }
        public bool is_need_ma_line = true;
        /// <summary>
        /// Adds or removes the average line on the canvas and records the choice in
        /// is_need_ma_line.
        /// </summary>
        public void set_is_show_ma_line(bool is_show)
        {


            if (is_show)
            {
                parent_canvas.add_series(ma_series, false);
            }
            else
            {
                parent_canvas.remove_series(ma_series);
            }
            is_need_ma_line = is_show;
        }
        public void set_is_show_info_mine_bar(bool is_show)
        {
            // The flag is set before the request starts because info_mine_request_strat checks it.
            // The Contains check stops a second add and a second request when the series is
            // already shown.
            is_need_info_mine_bar = is_show;

            if (is_show)
            {
                if (!parent_canvas.serieses.Contains(info_mine_series))
                {
                    info_mine_request_strat();
                    parent_canvas.add_series(info_mine_series, false);
                }
            }
            else
            {
                parent_canvas.remove_series(info_mine_series);
            }
        }

        /// <summary>
        /// 初始化宝剑请求
        /// </summary>
        void info_mine_request_strat()
        {
            // Clears the marker points and rebinds the series before a new request, so markers
            // from an earlier security are not drawn; the reply is handled on the UI thread by qf.
            info_mine_series.is_mouse_left_button_down = false;
            //清空数据
            m_info_mine_series_data.points.Clear();
            info_mine_series.series_data = m_info_mine_series_data;
            if (is_need_info_mine_bar == true && _security.IsBad == false)
            {
                if (info_mine_real_list_requestor != null)
                {
                    info_mine_real_list_requestor.Cancel();
                    info_mine_real_list_requestor = null;
                }
                info_mine_real_list_requestor = info_mine_request();
                if (info_mine_real_list_requestor != null)
                {
                    info_mine_real_list_requestor.DoneUI(qf);
                }
            }
        }


        /// <summary>
        /// Minimum trackers start at Double.MaxValue and maximum trackers at Double.MinValue (the
        /// most negative double), so the first real value replaces both.
        /// </summary>
        double trend_min = Double.MaxValue;
        double trend_max = Double.MinValue;
        double ma_min = Double.MaxValue;
        double ma_max = Double.MinValue;
        double bid_min = Double.MaxValue;
        double bid_max = Double.MinValue;
        acuction_series_data bid_series_data = new acuction_series_data();

        polyline_series_data trend_series_data = new polyline_series_data();
        polyline_series_data ma_series_data = new polyline_series_data();
        discrete_series info_mine_series = new discrete_series(chart_family.info_mine);
        polyline_series trend_series = new polyline_series() { series_pen = QuickPens.DataRealLine, is_main_seriese = true };

        auction_series bid_series = new auction_series();

        polyline_series ma_series = new polyline_series();


        /// <summary>
        /// Read only in the constructor, where it decides whether hlz_series is added to the
        /// canvas.
        /// </summary>
        public bool need_hlz = true;
        column_series hlz_series = new column_series() { family = chart_family.volume };
        column_series_data hlz_series_data = new column_series_data();

        public uint axes_y_ratios = 12;
        public uint axes_x_ratios = 4;
        public uint grid_lines_y_ratios = 12;
        public uint grid_lines_x_ratios = 8;
        /// <summary>
        /// Issues the follow-up requests in order: auction request and subscription, overlays for a
        /// multi-day view, the trend request, the trend subscription and the quotation
        /// subscription. Each old requestor or subscriptor is cancelled before it is replaced, so
        /// repeated calls leave one of each live.
        /// </summary>
        void do_other_request()
        {
            if (is_need_bid)
            {
                if (bid_requestor != null)
                {
                    bid_requestor.Cancel();
                    bid_requestor = null;
                }

                bid_requestor = bid_request();

                if (bid_requestor != null)
                {
                    bid_requestor._is_ui_handled_state = is_ui_handled_state.need_to;
                    bid_requestor.DoneUI(delegate(Requestor req, ReplyData data)//分时的竞价数据
                    {

                        on_bid_replied(data);

                    });
                }
                if (bid_subscriptor != null)
                {
                    bid_subscriptor.Cancel();
                    bid_subscriptor = null;
                }

                bid_subscriptor = bid_subscribe();//订阅分时的竞价数据
                if (bid_subscriptor != null)
                {
                    bid_subscriptor.SetPushHandlerByUiThread(delegate(Subscriptor req, PushData data)
                    {
                        on_bid_push(data);

                    });
                }

            }

            // When overlays exist, the multi-day view falls back to a single day and the auction
            // area is re-evaluated for that single day.
            if (this.mulity_day_trend_count > 1)
            {
                this.load_cur_security_over_lap();
                if (list_over_lap.Count > 0)
                {
                    this.mulity_day_trend_count = 1;
                    is_show_jihe_area();
                }

            }
            if (this.mulity_day_trend_count > 1)
            {
                request_mulity_data_once();
            }
            else
            {


                if (requestor != null)
                {
                    requestor.Cancel();
                    requestor = null;
                }
                requestor = request();
                if (requestor != null)
                {
                    requestor._is_ui_handled_state = is_ui_handled_state.need_to;
                    // The trend request is cancelled inside its own reply handler, after
                    // on_replied has consumed the data.
                    requestor.DoneUI(delegate(Requestor req, ReplyData data)
                    {

                        on_replied(data);
                        data = null;
                        req.Cancel();
                    });
                }
            }
            if (subscriptor != null)
            {
                subscriptor.Cancel();
                subscriptor = null;
            }

            subscriptor = subscribe();//订阅分时的实时走势

            if (subscriptor != null)
            {

                // Subscriptions are still created for a historical day, but no push handler is
                // attached, so pushes are not applied.
                if (!is_history_trend)
                {
                    subscriptor.SetPushHandlerByUiThread(delegate(Subscriptor sub, PushData data)
                    {
                        on_pushed(data);

                    });
                }

            }
            if (quotation_subscriptor != null)
            {
                quotation_subscriptor.Cancel();
                quotation_subscriptor = null;
            }
            quotation_subscriptor = quotation_subscribe();//订阅天换手盈亏等数据
            if (quotation_subscriptor != null)
            {
                if (!is_history_trend)
                {
                    quotation_subscriptor.SetPushHandlerByUiThread(delegate(Subscriptor sub, PushData data)
                    {
                        on_quotation_pushed(data);
                    });
                }
            }
        }
        #region Over lap
        /// <summary>
        /// Starts at 1 and is recomputed on each canvas resize; it sets how many evenly spaced rows
        /// the axes and grid use.
        /// </summary>
        uint row_max = 1;
        public string security_name = string.Empty;
        Label name_and_code = new Label();
        public Label new_price_label = new Label() { Content = "最新 ", VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 0, 0) };
        public Label rise_percentage_label = new Label() { Content = "", VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 0, 0) };
        public Label tatol_volume_label = new Label() { Content = "", VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(5, 0, 0, 0) };
        /// <summary>
        /// Receives three auto-width columns in create_titile_panel.
        /// </summary>
        public Grid grid_over_lap_label = new Grid();


        #region 宝剑
        discrete_series_data m_info_mine_series_data = new discrete_series_data();
        #endregion

        #region 数字走势
        number_line_series number_series = new number_line_series();
        number_series_data number_data = new number_series_data();

        #endregion



        #region 横向叠加部分

        public List<linse_series_to_security> list_over_lap_polyline = new List<linse_series_to_security>();
        /// <summary>
        /// do_other_request checks its count after load_cur_security_over_lap to decide whether a
        /// multi-day view falls back to one day.
        /// </summary>
        public List<code_to_name> list_over_lap = new List<code_to_name>();
        public List<int> list_color_index = new List<int>();
        List<Requestor> list_last_requestor = new List<Requestor>();
        Field[] over_lap_field_list = new Field[] { QuoteFields.high, QuoteFields.low, QuoteFields.prev_close };

        #endregion



        #region 多日线
        string mulity_trend_date = "";
        List<double> per_close_list = new List<double>();
        #endregion
        #endregion
        bool is_first_load = true;
    }
}
