/*
 * Draws an intraday volume ratio line in a chart pane that follows a group's main trend series.
 * Nothing is requested here. The two update_*_from_main_series methods find the main series
 * through ChartGroupManager by m_group_manager_id and reuse its cached replies, axis scales and
 * auction-area flags. The request-reply path turns per-point transaction volumes into ratios,
 * stores them in ratio_dic keyed by time, changes the line colour where the ratio crosses 1, and
 * sets the y range. UpdateTitleData and both summary_from_position overloads read ratio_dic to
 * show the value, an up/down mark and a rise/fall colour for the hovered point or the last point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Utils = Weldalio.Sdk.Misc.formulas;
using Weldalio.UI;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    public class VolumeRatioPack : TrendBasePack
    {
        /// <summary>
        /// The only quote field this pack asks for before the main request is transaction_volume.
        /// The ratios are derived from that volume alone.
        /// </summary>
        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>{
                QuoteFields.transaction_volume
        };
        /// <summary>
        /// Left empty, because the trend data comes from the main series' cache and not from a
        /// request of its own.
        /// </summary>
        private readonly List<Field> request_fields = new List<Field>();
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>();
        private colorful_polyline_series ratio_series = new colorful_polyline_series();         //即时量比线
        private auction_series bid_series = new auction_series();             //分时量比的集合竞价图
        private kcb_auction_series kcb_series = new kcb_auction_series();             //分时量比的集合竞价图
        private kcb_auction_series_data kcb_series_data = new kcb_auction_series_data();         //科创板五档竞价时间            
        /// <summary>
        /// Maps each point time to its computed ratio. It is rebuilt on every request reply, and
        /// because it is sorted, Keys.Last() is always the latest time. The title and summary
        /// methods treat it as the single source of displayed values.
        /// </summary>
        private SortedDictionary<DateTime, double> ratio_dic = new SortedDictionary<DateTime, double>();          //存储分时量比的数据字典

        public override List<QuoteField> get_pre_request_fields() { return pre_request_fields; }
        public override List<int> get_default_param() { return new List<int> { 11, 6 }; }
        public override List<int> get_default_show() { return new List<int> { 1 }; }
        public override List<string> get_default_color() { return new List<string> { "15" }; }
        public override List<KeyValuePair<int, int>> get_list_min_max() { return list_min_max; }
        public override List<string> get_left_param_name() { return new List<string>(); }
        public override bool is_param_correct(List<int> load_list_param) { return false; }
        public override List<Field> get_request_fields() { return request_fields; }

        /// <summary>
        /// Empties the ratio lookup and the data of all three series, so no stale values can be
        /// shown by the title bar before the next reply arrives.
        /// </summary>
        public override void ClearPoints()
        {
            ratio_dic.Clear();
            ratio_series.OnlyClearSeries_data();
            bid_series.OnlyClearSeries_data();
            kcb_series.OnlyClearSeries_data();
        }

        public override string pack_name
        {
            get { return "即时量比"; }
            // Assignments are discarded, so the name always stays fixed.
            set { }
        }
        public override string display_name
        {
            get { return "即时量比"; }
            set { }
        }

        /// <summary>
        /// Registers the ratio line and both auction series on the shared canvas. It then hooks the
        /// visibility and size events so that the y gridlines are recomputed and the canvas is
        /// redrawn when the pane changes.
        /// </summary>
        public VolumeRatioPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_chart_navi.core_chart.canvas.add_series(ratio_series, true);
            parent_chart_navi.core_chart.canvas.add_series(bid_series, false);                   //拍卖集合使用同一个canvas，和主序列不同
            parent_chart_navi.core_chart.canvas.add_series(kcb_series, false);                   //拍卖集合使用同一个canvas，和主序列不同
            this.ratio_series.name = display_name;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            bid_series.grid_lines_y_ratios = 3;
            bid_series.type = JHType.VolRatio;

            // Captured by both handlers below. A redraw on becoming visible happens only after at
            // least one resize has been handled while visible, because before that plot_area may
            // not have a usable height.
            bool is_size_init = false;
            parent_canvas.IsVisibleChanged += (sender, e) =>
            {
                // When the pane becomes visible, the navigator's Security is reset to this pack's
                // _security.
                if ((bool)e.NewValue == true)
                {
                    if (parent_chart_navi != null)
                    {
                        parent_chart_navi.Security = _security;
                    }
                    if (is_size_init)
                    {
                        cal_y_axis_count();
                        parent_canvas.re_plot_all_serieses();
                    }
                }
            };

            parent_canvas.SizeChanged += (sender, e) =>
            {
                // Resizes of a hidden pane are ignored. The first visible resize is what enables
                // redraws in the visibility handler.
                if (parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                    is_size_init = true;
                }
            };
        }

        /// <summary>
        /// Only ratio_series and bid_series are refreshed here beyond the base class. kcb_series
        /// gets no theme call.
        /// </summary>
        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            ratio_series.DoThemeColorChanged();
            bid_series.DoThemeColorChanged();
        }

        /// <summary>
        /// Configures the axes from the main series' pre-request cache. It returns without doing
        /// anything when the group is unknown, has no main series, or the cache is empty.
        /// </summary>
        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather gl = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gl))
            {
                if (gl.main_serise == null)
                {
                    return;
                }
                Dictionary<Field, FieldValue> cache = (gl.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
                //分时昨收价中断显示，所以分时量比也跟随昨收价中断显示
                if (cache != null && cache.Count > 0)
                {
                    // A NaN range on the y axis blanks the pane, so this chart goes dark whenever
                    // the main series has no previous close.
                    if (double.IsNaN(cache[QuoteFields.prev_close].ValueAsDouble()) == true)
                    {
                        parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                        parent_canvas.axes.replot();
                    }
                    ratio_series.parent_canvas.axis_y.base_value = 0;   //以0为基准
                    // Splits the x axis into four equal parts, and cal_y_axis_count fits the y
                    // gridlines to the current height. axis_ya is then pointed at the same axis
                    // object as axis_y.
                    ratio_series.parent_canvas.axes.x_ratios = Misc.average_layout(4);
                    cal_y_axis_count();
                    ratio_series.parent_canvas.axis_x.family = family;
                    ratio_series.parent_canvas.axis_ya = ratio_series.parent_canvas.axis_y;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole ratio line from the main series' trend cache each time it is called.
        /// It copies the auction-area flags first, so the x layout matches the main chart even when
        /// the data is bad.
        /// </summary>
        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather gl = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gl))
            {
                if (gl.main_serise == null)
                {
                    return;
                }
                TrendReplyData cache = (gl.main_serise as TrendBasePack).group_trend_data_cache_dic;
                // The main series is cast to TrendAndMaPack here. If it is not that type, the cast
                // yields null and the property access throws.
                parent_canvas.has_jihe = (gl.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                parent_canvas.jihe_area = (gl.main_serise as TrendAndMaPack).parent_canvas.jihe_area;

                parent_canvas.has_kcb_jihe = (gl.main_serise as TrendAndMaPack).parent_canvas.has_kcb_jihe;

                //清空字典
                this.ratio_dic.Clear();
                polyline_series_data data = new polyline_series_data();

                // The kcb auction window is read once: begin_time or end_time still at year 1
                // means it is unset. The session string is split on commas, and fields 4 and 5 are
                // parsed as yyyyMMddHHmm.
                if (Weldalio.Sdk.SecurityToBlock.instance.IsCYB_KCB(this._security) && parent_canvas.has_kcb_jihe==true)
                {
                    if (kcb_series.begin_time.Year == 1 || kcb_series.end_time.Year == 1)
                    {
                        string auctiontimesession = Weldalio.Sdk.time_zone_market_info_service.instance.GetAuctiontimeSession(_security);
                        string[] auctiontimesess = auctiontimesession.Split(',');
                        if (auctiontimesess.Length >= 6)
                        {
                            string begin = auctiontimesess[4];
                            string end = auctiontimesess[5];
                            try
                            {
                                // When TryParseExact fails, dt is DateTime.MinValue, whose year is
                                // 1. The window then stays unset and is tried again on the next
                                // reply.
                                DateTime.TryParseExact(begin, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime dt);
                                DateTime.TryParseExact(end, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime dt2);

                                System.TimeSpan t1 = new TimeSpan(dt.Ticks);
                                System.TimeSpan t2 = new TimeSpan(dt2.Ticks);
                                // The duration comes from the ticks difference. For example, 0915
                                // to 0925 on the same day gives total_seconds = 600.
                                kcb_series.total_seconds = (t2.Subtract(t1).TotalSeconds);
                                kcb_series.begin_time = dt;
                                kcb_series.end_time = dt2;
                            }
                            catch (Exception)
                            {
                            }

                        }

                    }
                }

                // With no usable data, a single NaN point stamped now keeps the line empty, and
                // both auction series get empty data. ratio_dic stays cleared, so the title shows
                // only the name.
                if (cache == null || cache.IsBad())
                {
                    data.points.Clear();
                    data.points.Add(new polyline_point(double.NaN, DateTime.Now));
                    ratio_series.series_data = data;
                    bid_series.series_data = new acuction_series_data();
                    kcb_series.series_data = kcb_series_data;
                    UpdateTitleData();
                    return;
                }

                parent_canvas.axis_x.set_scales((gl.main_serise as TrendBasePack).trend_asix_scales);
                parent_canvas.axis_x.is_mulity_trend = (gl.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                parent_canvas.axis_x.mulity_count = (gl.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                // Trading sessions are set from the market's trade time only for a single-day
                // chart, or a multi-day chart with a count of one.
                if (parent_canvas.axis_x.is_mulity_trend==false || parent_canvas.axis_x.mulity_count == 1)
                {
                    parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);       //不显示集合竞价
                }
                // The number of vertical gridlines follows the x-axis count just set.
                parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());

                List<double> totalList = new List<double>();
                List<DateTime> listTime = new List<DateTime>();

                // Starts at 0, so a first item with no pushed update counts as zero volume.
                double pre_volume = 0;
                foreach (TrendReplyDataItem item in cache.data)
                {
                    double volume = item.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                    //如果量无数据则取前一个量的数据
                    if (volume.IsPushNoUpdate())
                    {
                        volume = pre_volume;
                    }
                    // The point value is a placeholder that the fill loop below replaces. The
                    // points and totalList grow together, so index i refers to the same item in
                    // both.
                    polyline_point pp = new polyline_point(0, item.date_time);
                    data.points.Add(pp);

                    totalList.Add(volume);
                    listTime.Add(item.date_time);

                    pre_volume = volume;
                }

                double[] volumes = totalList.ToArray();
                DateTime[] times = listTime.ToArray();
                double[] volumesRatio = new double[totalList.Count];
                //  从量比的计算方法中比较获取值     默认用时间优先的算法
                Utils.get_volumn_ratio_data(volumes, times, volumesRatio);

                Dictionary<DateTime, Brush> dateBrushDic = new Dictionary<DateTime, Brush>();

                Brush riseBrush = Theme.Brushes[BrushKeys.DataRise];
                Brush fallBrush = Theme.Brushes[BrushKeys.DataFall];

                // Tracks whether the last colour change was rise (true) or fall (false), with null
                // before the first change. A brush is recorded only when the state flips.
                bool? chengfu = null;
                //填数据
                for(int i=0; i<totalList.Count; ++i)
                {
                    data.points[i].value = volumesRatio[i];
                    DateTime date = data.points[i].date_time;
                    int next = i + 1;

                    ratio_dic[date] = volumesRatio[i];
                    // The colour stored at point i depends on the next ratio. For ratios 0.8, 1.2,
                    // 1.5, 0.9, rise is stored at t0, nothing at t1, and fall at t2. A NaN next
                    // value fails both tests, so the colour does not change.
                    if (next < volumesRatio.Length)
                    {
                        if (volumesRatio[next] > 1 && chengfu != true)
                        {
                            dateBrushDic[data.points[i].date_time] = riseBrush;
                            chengfu = true;
                        }
                        else if(volumesRatio[next] <= 1 && chengfu != false)
                        {
                            dateBrushDic[data.points[i].date_time] = fallBrush;
                            chengfu = false;
                        }
                    }

                }

                // Only the non-NaN ratios feed the y range. If every ratio is NaN, the line is
                // drawn with no range set and no colour changes.
                List<double> check_list_nan = new List<double>();
                foreach (double d in volumesRatio)
                {
                    if (!double.IsNaN(d))
                    {
                        check_list_nan.Add(d);
                    }
                }

                if (check_list_nan.Count <= 0)
                {
                    ratio_series.series_data = data;
                    bid_series.series_data = new acuction_series_data();
                    kcb_series.series_data = kcb_series_data;
                    UpdateTitleData();
                    return;
                }

                double max_num = check_list_nan.Max();
                double min_num = check_list_nan.Min();
                // The y range spans exactly the smallest and largest ratio. For example, ratios
                // between 0.4 and 2.6 give the range 0.4 to 2.6.
                ratio_series.parent_canvas.axis_y.set_single_range(min_num, max_num);
                ratio_series.dateBrushDic = dateBrushDic;
                ratio_series.series_data = data;
                bid_series.series_data = new acuction_series_data();
                kcb_series.series_data = kcb_series_data;
                UpdateTitleData();
            }
        }

        //设置Y轴的轴数
        void cal_y_axis_count()
        {
            // Two gridlines per 60 pixels, rounded down to an even count. A height of 200 gives
            // floor(200 / 2 / 30) = 3, times 2, for 6. A height under 60 gives 0, which is then
            // raised to 1.
            uint y_axis_Count = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2 ;
            if (y_axis_Count < 1) y_axis_Count = 1;
            parent_canvas.axes.y_ratios = Misc.average_layout(y_axis_Count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_axis_Count);
        }

        /// <summary>
        /// Fills the group's title bar with this pack's name and current ratio. It uses the last
        /// mouse x saved by summary_from_position, or the last point when the mouse is outside the
        /// grid.
        /// </summary>
        public void UpdateTitleData()
        {
            try
            {


                ChartGroupWidget parent = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);
                // Converts the mouse x into a 0..1 position across the plot area by first removing
                // the auction area and y-axis widths. For example, x = 260 with widths 40 and 60
                // and a plot width of 800 gives 0.2.
                double ratio = (this.pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;

                //显示十字线的时候不刷新，保证标题栏是自己的数据
                if (parent.menu_is_show_cross_line == true && !parent.is_out_chart_grid())
                {
                    return;
                }

                //超出图表显示最后一个点的数据
                if (parent.is_out_chart_grid())
                {
                    ratio = 1;
                }

                List<summary_value> title_content = new List<summary_value>();
                title_content.Add(new summary_value(display_name, BrushKeys.Gray8, SeriesMark.None, "", ""));
                if (ratio_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(ratio)))
                {
                    DateTime thisvalue = parent_canvas.axis_x.ratio_to_value(ratio);
                    int index = parent_canvas.axis_x.value_to_index(thisvalue);
                    // The previous point is one x-axis index earlier, held at 0, so the first
                    // point is compared with itself and gets no mark.
                    index = ((index - 1) >= 0 ? (index - 1) : 0);
                    DateTime priorvalue = parent_canvas.axis_x.index_to_value(index);

                    if (!ratio_dic.ContainsKey(thisvalue) || !ratio_dic.ContainsKey(priorvalue))
                    {
                        return;
                    }

                    double realy = ratio_dic[thisvalue];
                    double prey = ratio_dic[priorvalue];
                    SeriesMark smark = SeriesMark.None;
                    // Equal values keep SeriesMark.None.
                    if (realy > prey)
                    {
                        smark = SeriesMark.Up;
                    }
                    else if (realy < prey)
                    {
                        smark = SeriesMark.Down;
                    }

                    // The colour follows the ratio's side of 1: above 1 uses rise, below 1 uses
                    // fall, and exactly 1 keeps the series pen.
                    Pen use_pen = this.ratio_series.series_pen;
                    if (realy > 1)
                    {
                        use_pen = Theme.Pens[PenKeys.DataRise];
                    }
                    else if (realy < 1)
                    {
                        use_pen = Theme.Pens[PenKeys.DataFall];
                    }

                    // A NaN ratio is shown as 0.00. Other ratios are shown with two decimals.
                    title_content.Add(new summary_value((double.IsNaN(ratio_dic[thisvalue])) ? "0.00" : ratio_dic[thisvalue].ToString("F2"), "boll.mid", smark, use_pen.Brush.ToString(), ""));
                    parent.FillTitleBarContent(title_content, this.GetType());
                }
                else
                {
                    // Falls back to the last two keys of the sorted lookup. With only one key,
                    // both are the same point, so the mark stays None. With no keys, the bar gets
                    // the name alone.
                    if (ratio_dic.Any())
                    {
                        List<DateTime> times = ratio_dic.Keys.ToList();
                        DateTime thisvalue = times[times.Count - 1];
                        int index = ((times.Count - 2) >= 0 ? (times.Count - 2) : 0);
                        DateTime priorvalue = times[index];

                        if (!ratio_dic.ContainsKey(thisvalue) || !ratio_dic.ContainsKey(priorvalue))
                        {
                            return;
                        }

                        double realy = ratio_dic[thisvalue];
                        double prey = ratio_dic[priorvalue];
                        SeriesMark smark = SeriesMark.None;
                        if (realy > prey)
                        {
                            smark = SeriesMark.Up;
                        }
                        else if (realy < prey)
                        {
                            smark = SeriesMark.Down;
                        }

                        Pen use_pen = this.ratio_series.series_pen;
                        if (realy > 1)
                        {
                            use_pen = Theme.Pens[PenKeys.DataRise];
                        }
                        else if (realy < 1)
                        {
                            use_pen = Theme.Pens[PenKeys.DataFall];
                        }

                        title_content.Add(new summary_value((double.IsNaN(ratio_dic[thisvalue])) ? "0.00" : ratio_dic[thisvalue].ToString("F2"), "boll.mid", smark, use_pen.Brush.ToString(), ""));
                    }

                    parent.FillTitleBarContent(title_content, this.GetType());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Saves mouse_x for UpdateTitleData. It then snaps a time outside ratio_dic to the latest
        /// key and pairs it with the previous x-axis index for the overload below.
        /// </summary>
        public override List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            //数据获取
            double ratio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime thisvalue = parent_canvas.axis_x.ratio_to_value(ratio);
            if (ratio_dic.ContainsKey(thisvalue) == false && ratio_dic.Count != 0)
            {
                thisvalue = ratio_dic.Last().Key;
            }

            int index = parent_canvas.axis_x.value_to_index(thisvalue);
            // The previous index is held at 0. When index is 1 or less, the result is 0.
            index = ((index - 1) > 0) ? (index - 1) : 0;
            DateTime priorvalue = parent_canvas.axis_x.index_to_value(index);

            return summary_from_position(thisvalue, priorvalue);
        }

        /// <summary>
        /// Returns an empty list unless both times have ratios. Otherwise the first entry holds the
        /// display name with empty text, and the second, under an empty key, holds the formatted
        /// value with its mark and colour.
        /// </summary>
        public override List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (ratio_dic.ContainsKey(date_time) == true && ratio_dic.ContainsKey(before_date_time) == true)
            {
                List<KeyValuePair<string, summary_value>> title_content = new List<KeyValuePair<string, summary_value>>()
                {
                    new KeyValuePair<string, summary_value>(display_name, new summary_value("",BrushKeys.Gray8,SeriesMark.None,"",""))
                };
                double realy = ratio_dic[date_time];
                double prey = ratio_dic[before_date_time];
                SeriesMark smark = SeriesMark.None;
                if (realy > prey)
                {
                    smark = SeriesMark.Up;
                }
                else if (realy < prey)
                {
                    smark = SeriesMark.Down;
                }
                Pen use_pen = this.ratio_series.series_pen;
                if (realy > 1)
                {
                    use_pen = Theme.Pens[PenKeys.DataRise];
                }
                else if (realy < 1)
                {
                    use_pen = Theme.Pens[PenKeys.DataFall];
                }
                title_content.Add(new KeyValuePair<string, summary_value>("", new summary_value((double.IsNaN(ratio_dic[date_time])) ? "0.00" : ratio_dic[date_time].ToString("F2"), "boll.mid", smark, use_pen.Brush.ToString(), "")));

                return title_content;

            }
            else
            {
                return new List<KeyValuePair<string, Weldalio.Sdk.summary_value>>();
            }

        }
    }
}
