/*
 * Drives the crosshair, the chart title bars and the floating summary box of a chart group, either
 * from the mouse position or from a chosen date. Mouse handlers read the pointer over grid_mask,
 * map it into each visible ChartWidget's canvas, and ask a chart for an ordered list of key/value
 * summary entries, found either by x position or by date. Those lists feed each chart's title bar,
 * the text blocks in title_ma_panel and the shared summary_dictionary field, which
 * update_summary_box_UI then draws as rows of label pairs in summary_box. The security setter
 * pushes a new security to every child chart and resets the cross line, menus and zoom selection
 * date. Small linear-search helpers let the summary list stand in for a dictionary that keeps its
 * order.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using Weldalio.Core;

namespace Module.Charting
{
    public partial class chart_group_Widget : Weldalio.Sdk.ModuleModel.Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IWeekEventListenerNode
    {
        /// <summary>
        /// Shows the crosshair report for the chart under the mouse. It runs only while the cross
        /// line menu is on and, when hosted in a ParentWindow, only while that window has the
        /// mouse. It walks the visible charts, stops at the first whose canvas vertically contains
        /// the point, and applies a single report_data. If the point is outside the grid or no
        /// chart contains it, the whole mask is hidden.
        /// </summary>
        public void replied_update_slider()
        {
            if (!menu_is_show_cross_line)
            {
                return;
            }

            //修复BUG，如果是分析图的话，不用检测，直接计算位置
            if (this.ParentWindow != null)
                if (!this.ParentWindow.IsMouseOver)
                {
                    return;
                }
            // -9999 marks the index as not yet computed. Only the candle branch computes it, and
            // that branch returns at once, so it is computed at most once per call.
            int current_x_index = -9999;
            // This position is used only for the out-of-grid test; the per-chart point below is
            // built from the mask's stored mouse_x_value and mouse_y_value instead.
            Point position = Mouse.GetPosition(grid_mask);
            if (this.is_out_chart_grid(position))
            {
                grid_mask.hide_all();
                return;
            }

            foreach (ChartWidget iter in chart_grid.Children)
            {
                if (iter.IsVisible == false)
                {
                    continue;
                }

                Point p = new Point(grid_mask.mouse_x_value, grid_mask.mouse_y_value);
                // Translating the mask point into each chart's canvas lets the Y range test below
                // pick the one stacked chart the pointer is over.
                p = grid_mask.TranslatePoint(p, iter.core_chart.canvas);
                if (p.Y < 0 || p.Y > iter.core_chart.canvas.ActualHeight)
                {
                    continue;
                }
                // For families other than the two trend families, this default DateTime (year 1)
                // is passed to new_request_report_data unchanged.
                DateTime t = new DateTime();
                if (family == chart_family.Trend || family == chart_family.TradeTrend)
                {
                    //BUG：当鼠标移动到最后一个蜡烛图时，由于根据鼠标坐标算出来的时间精确到秒，因此有可能会比蜡烛图最后时间还晚几秒钟
                    var ratio = (p.X - iter.core_chart.canvas.jihe_area.Width - iter.core_chart.canvas.axis_y_area.Width) / iter.core_chart.canvas.plot_area.Width;
                    // ratio is the pointer's fraction across plot_area after the jihe_area and
                    // axis_y_area widths are taken off. For example, p.X = 300 with widths 40 and
                    // 60 and a 400-wide plot gives (300 - 40 - 60) / 400 = 0.5, which axis_x then
                    // maps to a time.
                    var tour = iter.core_chart.canvas.axis_x.ratio_to_value(ratio);
                    // Subtracting the Second component drops the seconds of the mapped time, so
                    // 10:31:47 becomes 10:31:00; the result is then capped at the main series'
                    // last time.
                    t = tour.AddSeconds(-iter.core_chart.canvas.axis_x.ratio_to_value(ratio).Second);
                    if (t > iter.core_chart.canvas.main_series.GetLastTime())
                        t = iter.core_chart.canvas.main_series.GetLastTime();
                }

                // Candle main charts report by x index rather than by time, using IsOverDay from
                // the navigator's candle period. If _candle_navi is null, the call returns and the
                // mask is left as it was.
                if (family == chart_family.CandleMain)
                {
                    if (_candle_navi == null)
                    {
                        return;
                    }

                    bool is_over_day = _candle_navi.series_pack.candle_period.IsOverDay;
                    if (current_x_index < 0)
                    {
                        current_x_index = grid_mask.get_cur_mouse_x_index(p.X);
                    }
                    //根据每一个figrue中计算的可见index进行拉报告
                    report_data reporter = grid_mask.new_request_report_data_with_index(iter.core_chart.canvas, current_x_index, p.Y, is_over_day);
                    if (null != reporter)
                    {
                        reporter.apply(grid_mask);
                    }

                    // Returning here means only the first chart that contains the point gets a
                    // report in each call.
                    return;
                }

                report_data reporter1 = grid_mask.new_request_report_data(iter.core_chart.canvas, t, p.Y);
                if (null != reporter1)
                {
                    reporter1.apply(grid_mask);
                }

                return;
            }
            // Reached when no visible chart contains the pointer's Y.
            grid_mask.hide_all();
        }

        /// <summary>
        /// Refresh path used without a mouse event: it updates the crosshair first, then the title
        /// bars (only while the cross line is on and a reporter chart exists), then the floating
        /// window. The position here is taken relative to this widget, not to grid_mask as in
        /// on_mouse_move.
        /// </summary>
        public void to_update_float_window()
        {
            Point position = Mouse.GetPosition(this);
            replied_update_slider();


            if (menu_is_show_cross_line && chart_which_has_summary_reporter != null)
            {
                IndexTopBarDataUpate(position);
            }
            replied_updatefloat();
        }

        /// <summary>
        /// Mouse-driven refresh. It does nothing while the pointer is over IndexSetCombox or
        /// outside the parent window. The three analysis cross line types hand the move to the mask
        /// and stop. Otherwise it clears the zoom selection date after a horizontal move, then
        /// updates the crosshair, the title bars and mouse_move_update, in that order.
        /// </summary>
        public void on_mouse_move(object sender, MouseEventArgs e)
        {
            /*IndexSetCombox悬浮适配*/
            if (IndexSetCombox.IsMouseOver)
            {
                return;
            }
            if (this.ParentWindow != null)
                if (!this.ParentWindow.IsMouseOver)
                {
                    return;
                }



            Point position = e.GetPosition(grid_mask);

            if (grid_mask.crossline_type == cross_line_type.strength || grid_mask.crossline_type == cross_line_type.money_effect || grid_mask.crossline_type == cross_line_type.offshore_funds)
            {
                grid_mask.OnPanMianAnlalysisMouseMove(position);
                return;
            }

            // last_position.X is cut to an int before comparing. For example, last 100.9 becomes
            // 100, and a new X of 101.5 differs by 1.5, so the date is kept; only moves of 2 or
            // more clear it.
            if (Math.Abs((int)last_position.X - position.X) >= 2)
            {
                candle_info canInfo = candle_instance.get_instance().get_candle_info(group_id);
                // A year above 1000 means a zoom selection date is set, and resetting it to 1/1/1
                // marks it as cleared. The security setter and update_float_window use the same
                // year test.
                if (canInfo.m_zoom_in_out_sel_date.Year > 1000)
                {
                    canInfo.m_zoom_in_out_sel_date = new DateTime(1, 1, 1);
                }
            }

            update_cross_and_slider();

            if (menu_is_show_cross_line && chart_which_has_summary_reporter != null)
            {
                IndexTopBarDataUpate(position);
            }

            mouse_move_update(position);
        }

        /// <summary>
        /// Updates the title bars of the visible charts that are neither the summary reporter nor
        /// volume charts. The first chart whose x maps to a real date fixes that date and stores it
        /// in candle_date_time. Candle main charts then look up by that date, and the other charts
        /// look up by the raw x.
        /// </summary>
        private void IndexTopBarDataUpate(Point position)
        {
            DateTime firstChartDate = new DateTime();
            List<KeyValuePair<string, summary_value>> dic = new List<KeyValuePair<string, summary_value>>();

            var ratio = position;
            var x = ratio.X;

            foreach (ChartWidget iter_chart in chart_grid.Children)
            {
                if (iter_chart.is_summary_reporter
                    || iter_chart.series_pack is VolumePack)
                {
                    continue;
                }
                if (iter_chart.IsVisible == false)
                {
                    continue;
                }
                // A year below 1000 means no date has been found yet, so a chart whose x maps to
                // no date is skipped and the next chart tries.
                if (firstChartDate.Year < 1000)
                {
                    firstChartDate = iter_chart.get_date_time(x);
                    if (firstChartDate.Year < 1000)
                    {
                        continue;
                    }
                    candle_date_time = firstChartDate;
                }
                if (iter_chart.series_pack.family == chart_family.CandleMain)
                {
                    // Looking up by date keeps candle main charts on the same bar as the first
                    // chart, even when their x scales differ.
                    dic = iter_chart.summary_from_position(firstChartDate);
                }
                else
                {
                    dic = iter_chart.summary_from_position(x);
                }
                update_chart_Widget_ui(iter_chart, dic);
            }
        }

        /// <summary>
        /// Moves summary_box to the side away from the pointer. It acts when the box is fixed, or
        /// when it is movable but flagged for reset, and only while the box is visible.
        /// </summary>
        private void FloatWindowLocationUpdate(Point position)
        {
            double x = position.X;


            if (!is_can_move_float || (is_can_move_float && is_need_rest_float_window))
            {
                if (summary_box.Visibility != Visibility.Visible)
                {
                    return;
                }
                if (is_can_move_float)
                {
                    // Clearing the flag makes the reset happen once, putting the movable box back
                    // at its default 58,64 margin.
                    is_need_rest_float_window = false;
                    summary_box.Margin = new Thickness(58, 64, 0, 0);
                }
                if (!is_can_move_float)
                {
                    // A fixed box whose left margin lies beyond the root grid's width is snapped
                    // back to 58,40.
                    if (root_grid.ActualWidth < summary_box.Margin.Left)
                    {
                        summary_box.Margin = new Thickness(58, 40, 0, 0);
                    }
                }

                double float_x = 0;
                double stock_y = 0;
                // Offsets are 58 by 40 for a fixed box and 60 by 64 for a movable one.
                double toplength_y = !is_can_move_float ? 40 : 64;

                double toplength_x = !is_can_move_float ? 58 : 60;

                // Pointer near the right edge sends the box to the left. With ActualWidth 800, a
                // 150-wide box and offset 58, the limit is 800 - 150 - 58 - 2 = 590, so x = 600
                // puts the box at left 58.
                if (x > this.ActualWidth - summary_box.ActualWidth - toplength_x - 2)
                {
                    //在右半边时，防止盖住按钮动作条
                    float_x = toplength_x;
                    stock_y = toplength_y;
                    summary_box.Margin = new Thickness(float_x, stock_y, 0, 0);
                }
                else if (x <= toplength_x + summary_box.ActualWidth + 2)
                {
                    //在左半边时，防止盖住按钮动作条
                    float_x = this.ActualWidth - toplength_x - (summary_box.ActualWidth < 30 ? 160 : summary_box.ActualWidth);
                    // Pointer near the left edge sends the box to the right. With the same
                    // numbers, x <= 58 + 150 + 2 = 210 puts it at 800 - 58 - 150 = 592; a box
                    // narrower than 30 is taken as 160 wide. Between the two limits the margin is
                    // left as it was.
                    stock_y = toplength_y;
                    summary_box.Margin = new Thickness(float_x, stock_y, 0, 0);
                }
                if (is_can_move_float)
                {
                    // A movable box is also shifted right by the width of the dock grid's first
                    // column.
                    summary_box.Margin = new Thickness(summary_box.Margin.Left + _dock_grid.ColumnDefinitions[0].ActualWidth, summary_box.Margin.Top, summary_box.Margin.Right, summary_box.Margin.Bottom);
                }
            }
        }

        /// <summary>
        /// k线交易助手历史过程按左右键动作
        /// </summary>
        /// <param name="mouse_x"></param>
        private void HistoryTrendUpdate(double mouse_x)
        {
            // Acts once per key press: the flag is cleared whether or not the history window was
            // shown. The cast to CandlePack holds because UpdateUiInfo calls this only for candle
            // packs.
            if (_is_candle_key_down_left_or_right)
            {
                var dtPair = (chart_which_has_summary_reporter.series_pack as CandlePack).HistoryMouseXToDateTime(mouse_x);
                if (dtPair.Key != default(DateTime) && _history_window != null && _history_window.IsVisible)
                {

                    show_history_trend(dtPair);
                }
                _is_candle_key_down_left_or_right = false;
            }
        }

        /// <summary>
        /// 更新Y参考折线气泡数据
        /// </summary>
        /// <param name="DataDic"></param>
        public void UpdateFloatWindowForYData(List<KeyValuePair<string, summary_value>> DataDic)
        {
            //进行y轴气泡显示
            foreach (ChartWidget iter_chart in chart_grid.Children)
            {
                // Only the chart under the mouse whose family is CandleMain but whose pack is not
                // a CandlePack gets its Y reference value written.
                if (iter_chart.IsMouseOver && iter_chart != null && iter_chart.series_pack.family == chart_family.CandleMain && !(iter_chart.series_pack is CandlePack))
                {
                    update_float_window_for_ydata(iter_chart, DataDic);
                }
            }
        }

        public void ChartMouseMove(object sender, MouseEventArgs e)
        {
        }



        /// <summary>
        /// Builds the summary list from the reporter chart at x and hands it out. Candle packs also
        /// use the canvas Y. The strategy style feeds the top bar, while other styles move title
        /// entries out of the list. Jetton data and the history window follow. The list is stored
        /// in summary_dictionary last, so the steps before it still see the previous list there.
        /// </summary>
        private void UpdateUiInfo(Point position)
        {
            if (chart_which_has_summary_reporter == null)
            {
                return;
            }
            double x = position.X;
            List<KeyValuePair<string, summary_value>> dic;

            SecuritySeriesPack pack = chart_which_has_summary_reporter.series_pack;
            if (pack is CandlePack)
            {
                Point pos = Mouse.GetPosition(chart_which_has_summary_reporter.core_chart.canvas);
                dic = (pack as CandlePack).summary_from_position(x, pos.Y);

                //更新图表顶部数据
                if (chart_style_type == ChartGroupType.Stategy)
                {
                    mulityTopBarUpdate(dic);
                }
                else
                {
                    // The returned list holds only the entries not shown in title_ma_panel, so the
                    // summary box does not repeat them.
                    dic = remove_ma_value(dic, pack as CandlePack);
                }

                //金钻、kdj、量比一券通
                jetton_logic(dic, x);

                //k线交易助手历史数据
                HistoryTrendUpdate(x);
            }
            else
            {
                dic = chart_which_has_summary_reporter.summary_from_position(x);
            }

            //持仓助手鼠标移入还原图表初始化
            if (family == chart_family.TradeTrend && dic.Count <= 0)
            {
                // For a trade trend with an empty list, the trade helper is restored to the last
                // selected date; a year above 1970 counts as a real date.
                DateTime lastSelDate = get_latest_sel_date();
                if (lastSelDate.Year > 1970)
                {
                    (chart_which_has_summary_reporter.series_pack as TradeTrendAndMaPack).SetTradeHelper(lastSelDate);
                }
            }

            //更新Y参考气泡
            UpdateFloatWindowForYData(dic);

            //更新下边浮动框
            UpdateFloatWindow(dic);
            // Other methods, such as update_y_value_candle_float_window and update_summary_box_UI,
            // read this list later.
            summary_dictionary = dic;
        }

        /// <summary>
        /// 图表主区域top信息
        /// </summary>
        /// <param name="dic"></param>
        public void mulityTopBarUpdate(List<KeyValuePair<string, summary_value>> dic)
        {
            // Writes the strategy-style title: the security name, colored by a key from Helpers,
            // then at most three values in a fixed order.
            string colorKey = Helpers.GetSelfStockBrushColorKey(security);
            this.security_name_lab.Content = this.security_name.Trim();
            this.security_name_lab.SetForegroundKey(colorKey);
            // title_ma_panel is topped up to three TextBlocks. Only the first entries are filled
            // and the rest are blanked below.
            for (int i = title_ma_panel.Children.Count; i < 3; i++)
            {
                TextBlock widget = new TextBlock();
                widget.SetFontSizeKey("FontSize.Smallest");
                title_ma_panel.Children.Add(widget);
                widget.Margin = new Thickness(0, 0, 12, 0);
            }
            List<summary_value> valueList = new List<summary_value>();
            //收盘
            summary_value closePriceValue = null;
            //涨幅
            summary_value rengFuValue = null;
            //成交量
            summary_value totalVolumeValue = null;

            // Entries are looked up in the order 收盘, 涨幅, 成交量. A missing key shifts the later
            // values into lower blocks, and any unused blocks are blanked by the last loop.
            if (dic_try_get_value(dic, "收盘", ref closePriceValue))
            {
                valueList.Add(closePriceValue);
            }
            if (dic_try_get_value(dic, "涨幅", ref rengFuValue))
            {
                valueList.Add(rengFuValue);
            }
            if (dic_try_get_value(dic, "成交量", ref totalVolumeValue))
            {
                valueList.Add(totalVolumeValue);
            }
            int activeIndex = 0;
            foreach (summary_value item in valueList)
            {
                TextBlock widget = title_ma_panel.Children[activeIndex] as TextBlock;
                widget.Text = item.string_value;
                // An empty diy_color_str uses the theme resource key. A color string equal to the
                // current brush's text keeps the brush. Any other string is turned into a brush by
                // con.
                if (item.diy_color_str.Length == 0)
                {
                    widget.SetForegroundKey(item.foreground_resource_key);
                }
                else if (widget.Foreground.ToString().Equals(item.diy_color_str))
                {
                }
                else
                {
                    Brush brush = (Brush)con.ConvertFromString(item.diy_color_str);
                    widget.Foreground = brush;
                }
                activeIndex++;
            }
            for (int i = activeIndex; i < title_ma_panel.Children.Count; i++)
            {
                TextBlock widget = title_ma_panel.Children[i] as TextBlock;
                widget.Text = string.Empty;
            }
        }

        /// <summary>
        /// Turns the mask's mouse Y into a ratio of this chart's plot area and writes the axis
        /// value text into the 数值 entry. For example, axis_y_area height 300, plot top 10, plot
        /// height 280 and Y = 150 give (300 - 150 + 10) / 280 ≈ 0.571.
        /// </summary>
        private void update_float_window_for_ydata(ChartWidget mouse_over_chart, List<KeyValuePair<string, summary_value>> DicDtat)
        {
            Point tanslatPoint = new Point(0, grid_mask.mouse_y_value);
            Point realPoint = this.grid_mask.TranslatePoint(tanslatPoint, mouse_over_chart.core_chart.canvas);

            double dest_value = ((mouse_over_chart.core_chart.canvas.axis_y_area.Height - realPoint.Y) + mouse_over_chart.core_chart.canvas.plot_area.TopLeft.Y) / mouse_over_chart.core_chart.canvas.plot_area.Height;
            //当鼠标出了绘图区域但在y坐标区域时候，也能显示参考值
            dest_value = Math.Max(0, dest_value);

            // dic_ContainsKey matches any key containing 数值, while dic_get_value needs the exact
            // key.
            if (dic_ContainsKey(DicDtat, "数值"))
            {
                summary_value value = dic_get_value(DicDtat, "数值");
                // The summary_value is changed in place, so every holder of this list sees the new
                // text.
                value.string_value = mouse_over_chart.core_chart.canvas.axis_y.value_to_text(mouse_over_chart.core_chart.canvas.axis_y.ratio_to_value(dest_value), false);

                // A minus sign anywhere in the text picks the fall brush; any other text picks the
                // rise brush.
                if (value.string_value.IndexOf("-") >= 0)
                {
                    value.foreground_resource_key = "Brush.Fall";
                }
                else
                {
                    value.foreground_resource_key = "Brush.Rise";
                }
            }
        }

        //使鼠标出图表绘制范围时看不到参考文字
        /// <summary>
        /// 该方法作用：判断是否显示Y参考值
        /// </summary>
        public void update_y_value_candle_float_window()
        {
            // When summary_dictionary has a 收盘 entry, its value object is put into the 数值 slot and
            // the summary box is redrawn. Any exception is swallowed.
            try
            {
                summary_value value = null;
                if (dic_try_get_value(summary_dictionary, "收盘", ref value))
                {
                    int index = -1;
                    foreach (KeyValuePair<string, summary_value> iter in summary_dictionary)
                    {
                        index++;
                        // Only the index of the first key equal to "数值" is used.
                        if (iter.Key == "数值")
                        {
                            break;
                        }
                    }
                    // The reference value is replaced by the close value. With no "数值" key the
                    // loop ends on the last entry, which is left as it is.
                    if (summary_dictionary[index].Key == "数值")
                        summary_dictionary[index] = new KeyValuePair<string, summary_value>("数值", value);
                    update_summary_box_UI();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Date-driven refresh. Summary reporter charts are read by date: candle packs copy their
        /// list into summary_dictionary, refresh the jetton control and handle a pending history
        /// key, while other reporters replace summary_dictionary outright. Other visible non-volume
        /// charts update their title bars. The summary box is then redrawn and moved away from
        /// mouse_x. The method returns the 数值 or 最新 text of the reporter chart under the mouse, or
        /// an empty string.
        /// </summary>
        public string update_float_window(DateTime date_time, double mouse_x)
        {
            string string_value = string.Empty;
            // Stored so other handlers work on the same date.
            candle_date_time = date_time;
            foreach (ChartWidget iter_chart in this.chart_grid.Children)
            {
                if (iter_chart.is_summary_reporter)
                {
                    if (iter_chart.series_pack is CandlePack)
                    {
                        List<KeyValuePair<string, summary_value>> dic = iter_chart.summary_from_position(date_time);
                        summary_value value = null;
                        if (dic_try_get_value(dic, "数值", ref value))
                        {
                            if (iter_chart.IsMouseOver)
                            {
                                string_value = value.string_value;
                            }
                        }

                        //summary_dictionary == null引起解引用空错误
                        update_candle_summary_dictionary(dic);

                        /*
                        *当主图是蜡烛的时候是否显示金钻
                        */
                        if (iter_chart.series_pack is CandlePack)
                        {
                            jeton_control candle_jeton_control = (iter_chart.series_pack as CandlePack)._jeton_control;
                            if (candle_jeton_control != null)
                            {
                                if (candle_jeton_control.related_control.IsVisible)
                                {
                                    //若是按照左右方向键移动则不更新参考取值上的鼠标移入
                                    candle_info canInfo = candle_instance.get_instance().get_candle_info(this.group_id);
                                    // The jetton control is recalculated only when the date
                                    // differs from the one it last used and no zoom selection date
                                    // is set. The timer is set before the data fetch and the
                                    // recalculation.
                                    if (false == date_time.Equals(candle_jeton_control.timer) && canInfo.m_zoom_in_out_sel_date.Year < 1000)
                                    {
                                        candle_jeton_control.timer = date_time;
                                        candle_jeton_control.get_data_from_main_series_data(this.security.market);
                                        candle_jeton_control.re_calc_jeton(date_time, this.security.market);
                                    }
                                }
                            }
                        }


                        // k线交易助手，按左右方向进行指答
                        if (_is_candle_key_down_left_or_right)
                        {
                            var dtPair = (iter_chart.series_pack as CandlePack).HistoryMouseXToDateTime(mouse_x);
                            if (dtPair.Key != default(DateTime) && _history_window != null && _history_window.IsVisible)
                            {
                                // 显示历史窗口。
                                show_history_trend(dtPair);
                            }
                            _is_candle_key_down_left_or_right = false;
                        }
                    }
                    else
                    {
                        // 更新摘要浮动框
                        summary_dictionary = iter_chart.summary_from_position(date_time);
                        summary_value value = null;
                        if (dic_try_get_value(summary_dictionary, "最新", ref value))
                        {
                            if (iter_chart.IsMouseOver)
                            {
                                string_value = value.string_value;
                            }
                        }
                    }

                    // The box is shown for every style except strategy and analysis.
                    if (chart_style_type != ChartGroupType.Stategy && chart_style_type != ChartGroupType.Analysis)
                    {
                        summary_box.Visibility = Visibility.Visible;
                    }
                }
                else if (iter_chart.series_pack.GetType() != typeof(VolumePack))
                {
                    if (iter_chart.IsVisible == false)
                    {
                        continue;
                    }
                    //更新参考线气泡框
                    UpdateFloatWindowForYData(summary_dictionary);

                    List<KeyValuePair<string, summary_value>> dic = iter_chart.summary_from_position(date_time);
                    //更新每个widget上面的数据
                    update_chart_Widget_ui(iter_chart, dic);
                }
            }

            //更新下方摘要框表
            update_summary_box_UI();

            #region 摘要浮动框
            // 更新摘要浮动框
            double float_x = 0;
            double stock_y = 0;
            double toplength_y = !is_can_move_float ? 40 : 64;

            // Here the x offset is always 58 and only a fixed box is moved. An unmeasured width
            // test of 10 and a fallback of 188 are used, rather than 30 and 160 in
            // FloatWindowLocationUpdate.
            double toplength_x = 58;
            if (!is_can_move_float)
            {
                if (mouse_x > this.ActualWidth - summary_box.ActualWidth - toplength_x - 2)
                {
                    float_x = toplength_x;
                    stock_y = toplength_y;
                    summary_box.Margin = new Thickness(float_x, stock_y, 0, 0);
                }
                else if (mouse_x <= toplength_x + summary_box.ActualWidth + 2)
                {
                    float_x = this.ActualWidth - toplength_x - (summary_box.ActualWidth < 10 ? 188 : summary_box.ActualWidth);
                    stock_y = toplength_y;
                    summary_box.Margin = new Thickness(float_x, stock_y, 0, 0);
                }
            }

            #endregion
            return string_value;
        }

        // 将相应的摘要信息设置给 chart
        public void update_chart_Widget_ui(ChartWidget iter_chart, List<KeyValuePair<string, summary_value>> summary_dic)
        {
            // A null or empty list leaves the chart's title bar as it was.
            if (summary_dic == null)
            {
                return;
            }
            if (summary_dic.Count == 0)
            {
                return;
            }
            TitleBarDataNotifyEventArgs TitleBarData = new TitleBarDataNotifyEventArgs();

            summary_value NewValue = new summary_value("", "", SeriesMark.None, "", "", false);
            foreach (KeyValuePair<string, summary_value> iter in summary_dic)
            {
                var iter_value = iter.Value as summary_value;
                // Each entry becomes one title field with an empty key and the key and value text
                // joined, so "MA5" and "12.30" give "MA512.30".
                NewValue = new summary_value(iter.Key.ToString() + iter_value.string_value, iter_value.foreground_resource_key, iter_value.show_mark, iter_value.diy_color_str, "", false);
                TitleBarData.NoIndexListDataDic.Add(new KeyValuePair<string, FieldValue>("", new FieldValue(NewValue)));
            }

            // Data is applied only when the chart has a titleConfig; candle main packs also get
            // their label margins reset after the data.
            if (iter_chart.core_chart.titleConfig != null)
            {
                iter_chart.core_chart.titleConfig.ApplyData(null, TitleBarData);
                if (iter_chart.series_pack is CandleMainPack)
                {
                    iter_chart.core_chart.titleConfig.reset_label_margin();
                }
            }

        }

        /// <summary>
        /// Returns the first exact key match through value; on a miss, value is left untouched and
        /// false is returned.
        /// </summary>
        public bool dic_try_get_value(List<KeyValuePair<string, summary_value>> dic, string key, ref summary_value value)
        {
            foreach (var iter in dic)
            {
                if (iter.Key == key)
                {
                    value = iter.Value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches by substring, so a key such as "X数值" also counts as containing 数值.
        /// </summary>
        public bool dic_ContainsKey(List<KeyValuePair<string, summary_value>> dic, string key)
        {
            foreach (var iter in dic)
            {
                if (iter.Key.Contains(key))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first exact match, or null when the key is absent.
        /// </summary>
        public summary_value dic_get_value(List<KeyValuePair<string, summary_value>> dic, string key)
        {
            foreach (var iter in dic)
            {
                if (iter.Key == key)
                {
                    return iter.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the entries into a new list, so later adds or removes on dic do not change
        /// summary_dictionary; the summary_value objects are still shared. An empty list keeps the
        /// previous dictionary.
        /// </summary>
        public void update_candle_summary_dictionary(List<KeyValuePair<string, summary_value>> dic)
        {
            if (dic.Count == 0)
            {
                return;
            }
            List<KeyValuePair<string, summary_value>> DicSet = new List<KeyValuePair<string, summary_value>>();

            foreach (var iter in dic)
            {
                DicSet.Add(new KeyValuePair<string, summary_value>(iter.Key, iter.Value as summary_value));
            }
            summary_dictionary = DicSet;
        }

        /// <summary>
        /// Works in two passes. The first makes sure there is one TextBlock per show_in_title entry
        /// and collects the other entries for return. The second fills those blocks with colored
        /// runs and arrows. For example, five entries with two title entries fill two blocks and
        /// return three entries.
        /// </summary>
        public List<KeyValuePair<string, summary_value>> remove_ma_value(List<KeyValuePair<string, summary_value>> dic, CandlePack pack)
        {
            if (dic.Count == 0)
            {
                // An empty list returns a new empty list and leaves the title panel untouched.
                return new List<KeyValuePair<string, summary_value>>();
            }
            List<KeyValuePair<string, summary_value>> list = new List<KeyValuePair<string, summary_value>>();
            int activeIndex = 0;
            foreach (KeyValuePair<string, summary_value> iter in dic)
            {
                if (iter.Value.show_in_title)
                {
                    if (title_ma_panel.Children.Count < activeIndex + 1)
                    {
                        TextBlock widget = new TextBlock();
                        widget.SetFontSizeKey("FontSize.Smallest");
                        title_ma_panel.Children.Add(widget);
                        widget.Margin = new Thickness(0, 0, 12, 0);
                    }
                    activeIndex++;
                }
                else
                {
                    list.Add(new KeyValuePair<string, summary_value>(iter.Key, iter.Value as summary_value));
                }
            }
            int activeIndex1 = 0;
            foreach (KeyValuePair<string, summary_value> iter in dic)
            {
                if (iter.Value.show_in_title)
                {
                    TextBlock widget = title_ma_panel.Children[activeIndex1] as TextBlock;
                    // Setting Text to empty clears the runs left from the last update before new
                    // ones are added.
                    widget.Text = "";
                    summary_value iter_value = iter.Value as summary_value;
                    if (iter_value.diy_color_str.Length == 0)
                    {
                        Run item = new Run(iter.Key + iter.Value.string_value);
                        item.SetForegroundKey(iter_value.foreground_resource_key);
                        widget.Inlines.Add(item);
                    }
                    else if (widget.Foreground.ToString().Equals(iter_value.diy_color_str))
                    {
                        widget.Inlines.Add(new Run(iter.Key + iter.Value.string_value));
                    }
                    else
                    {
                        Brush brush = (Brush)con.ConvertFromString(iter_value.diy_color_str);
                        Run item = new Run(iter.Key + iter.Value.string_value) { Foreground = brush };
                        widget.Inlines.Add(item);
                    }
                    // Rise and fall marks add a small arrow after the text, and trimming is turned
                    // off so the arrow is not cut.
                    if (iter_value.show_mark == SeriesMark.Rise)
                    {
                        Path item = Theme.MakePath("DrawingGroup.TitleBarUpArrowRise", "Brush.Rise");
                        item.Height = 10;
                        item.Width = 6;
                        item.Margin = new Thickness(2, 0, 0, 0);
                        widget.Inlines.Add(item);
                        widget.TextTrimming = TextTrimming.None;
                    }
                    else if (iter_value.show_mark == SeriesMark.Fall)
                    {
                        Path item = Theme.MakePath("DrawingGroup.TitleBarDownArrowGreen", "Brush.Fall");
                        item.Height = 10;
                        item.Width = 6;
                        item.Margin = new Thickness(2, 0, 0, 0);
                        widget.Inlines.Add(item);
                        widget.TextTrimming = TextTrimming.None;
                    }
                    activeIndex1++;
                }
            }
            // Blocks left over from a longer earlier list are blanked rather than removed.
            for (int i = activeIndex1; i < title_ma_panel.Children.Count; i++)
            {
                TextBlock widget = title_ma_panel.Children[i] as TextBlock;
                widget.Text = string.Empty;
            }
            return list;
        }

        /// <summary>
        /// 更新UI
        /// </summary>
        private void update_summary_box_UI()
        {
            //当鼠标没有位于图表之上，且是3点建仓这种情况时候，不需要显示整行白板数据
            if (is_can_move_float && summary_dictionary.Count <= 0 || _chart_style_type == ChartGroupType.Stategy)
            {
                // && binds before ||, so this returns for the strategy style, or for a movable box
                // when summary_dictionary is empty.
                return;
            }

            // 健壮性检查：子项数量少于摘要条目时补齐
            if (summary_box.ItemsPanel.Children.Count < summary_dictionary.Count)
            {
                // Missing rows are added as DockPanels 22 high, with a 48-wide key label docked
                // left and a 100-wide value label docked right.
                int ChildrenCountOld = summary_box.ItemsPanel.Children.Count;
                int CountDiffer = summary_dictionary.Count - ChildrenCountOld;
                for (int i = 0; i < CountDiffer; i++)
                {
                    var item = new DockPanel() { LastChildFill = true, Height = 22 };

                    var key = new Label() { Width = 48, HorizontalContentAlignment = HorizontalAlignment.Left };
                    DockPanel.SetDock(key, Dock.Left);

                    var value = new Label() { Width = 100, HorizontalContentAlignment = HorizontalAlignment.Right };
                    DockPanel.SetDock(value, Dock.Right);

                    item.Children.Add(key);
                    item.Children.Add(value);

                    summary_box.ItemsPanel.Children.Add(item);
                }
            }

            // Surplus rows are removed from the end. Together with the top-up above, this leaves
            // exactly one row per dictionary entry.
            while (summary_box.ItemsPanel.Children.Count > 0)
            {
                if (summary_box.ItemsPanel.Children.Count <= summary_dictionary.Count)
                {
                    break;
                }

                summary_box.ItemsPanel.Children.RemoveAt(summary_box.ItemsPanel.Children.Count - 1);
            }
            // Only a fixed box is hidden when there are no rows; a movable box keeps its
            // visibility.
            if (summary_box.ItemsPanel.Children.Count == 0 && !is_can_move_float)
            {
                summary_box.Visibility = Visibility.Hidden;
            }
            int index1 = 0;
            foreach (KeyValuePair<string, summary_value> iter in summary_dictionary)
            {
                // Rows are matched to entries by position, which relies on the equal counts set
                // above.
                var item = summary_box.ItemsPanel.Children[index1];
                var item_key = ((item as DockPanel).Children[0] as Label);
                item_key.Content = iter.Key;
                var item_value = ((item as DockPanel).Children[1] as Label);
                var iter_value = iter.Value as summary_value;
                item_value.Content = iter_value.string_value;
                item_value.SetForegroundKey(iter_value.foreground_resource_key);
                index1++;
            }

            summary_box.Focusable = false;
        }

        /// <summary>
        /// In a quotation chart group, trend charts hide their add, reduce and refresh buttons when
        /// the market is future or spot, a bond, or new three, and show them for any other market.
        /// </summary>
        private void set_mulity_trend_button_state()
        {
            if (_is_quotation_chart_group)
            {
                foreach (ChartWidget iter in chart_grid.Children)
                {
                    if (iter.series_pack is TrendAndMaPack)
                    {
                        if (security.market.IsFutureOrSpot || security.market.IsOneofBonds || security.market.IsOneOfNewThree)
                        {
                            iter.core_chart.add_button.Visibility = Visibility.Collapsed;
                            iter.core_chart.reduce_button.Visibility = Visibility.Collapsed;
                            iter.core_chart.refresh_button.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            iter.core_chart.add_button.Visibility = Visibility.Visible;
                            iter.core_chart.refresh_button.Visibility = Visibility.Visible;
                            iter.core_chart.reduce_button.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }

        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // When the value is not IsBad, it is first swapped for its related security: the
                // hongkong type uses china_hongkong_compare_data, and any other non-none type uses
                // releted_security_manager.
                if (releted_type == security_releted_type.hongkong && !value.IsBad)
                {
                    value = china_hongkong_compare_data.instance.get_hk_security(value);
                }
                else if (releted_type != security_releted_type.none && !value.IsBad)
                {
                    value = releted_security_manager.get_releated_security(value);
                }
                // An unchanged security, or one in the SPECIAL market, leaves every chart as it
                // was.
                if (_security == value || value.market == (Market)"SPECIAL")
                {
                    return;
                }
                _security = value;
                set_mulity_trend_button_state();
                // Child charts get the new security before the display, hide and danmuku states
                // are set from it.
                foreach (ChartWidget iter in chart_grid.Children)
                {
                    iter.security = _security;
                }
                set_index_display_state();
                set_index_hide_state();
                set_danmuku_state(value);
                // Later changes while hidden skip the resets below; the first assignment always
                // runs them and clears first_init.
                if (!first_init && !this.IsVisible)
                {
                    return;
                }
                first_init = false;
                reset_cross_line();
                reset_jetoncontrol();
                init_context_menu();
                request_code_name();
                set_right_state();
                if (_history_window != null && _history_window.IsVisible)
                {
                    _history_window.Hide();
                }
                // The zoom selection date is cleared, using the same year test as on_mouse_move.
                candle_info canInfo = candle_instance.get_instance().get_candle_info(group_id);
                if (canInfo.m_zoom_in_out_sel_date.Year > 1000)
                {
                    canInfo.m_zoom_in_out_sel_date = new DateTime(1, 1, 1);
                }
            }
        }

        private void set_belongs_header(object sender, RoutedEventArgs e)
        {
            // Opens the belongs window's content for the current security name and security.
            belongs_window_factory.b_window.setContent(new BelongsConfiguare() { securityName = security_name, security = security });
        }

        private void set_belongs_header(bool isexposed)
        {
            // Same as the event handler overload, but also passes the IsExposed flag.
            belongs_window_factory.b_window.setContent(new BelongsConfiguare() { securityName = security_name, security = security, IsExposed = isexposed });
        }

        /// <summary>
        /// Builds the notice panel with its centered label the first time and reuses it afterwards.
        /// It sets is_nofity_lb_show and puts the panel into the default layout when one exists.
        /// </summary>
        public void reset_popup_content()
        {
            if (nofity_dp == null)
            {
                nofity_dp = new DockPanel();
                Label nofity_lb = new Label()
                {
                    Content = "暂不支持该天历史分时",
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                nofity_dp.Children.Add(nofity_lb);
            }
            is_nofity_lb_show = true;

            WidgetLayout layout = this.GetDefaultLayout();
            if (layout != null)
            {
                layout.Content = nofity_dp;
            }
        }
    }
}
