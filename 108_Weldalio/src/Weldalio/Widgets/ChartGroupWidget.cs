/*
 * Turns cursor positions over a WPF grid of stacked ChartWidget panes into crossline, slider,
 * title-bar and floating summary-box updates for one chart group. The mouse-move paths
 * (on_mouse_move, MoveByPosition, to_update_float_window) first filter by window hover and
 * crossline mode. A horizontal move of 2 px or more clears the stored zoom dates for this
 * group_id. The position then goes to each chart's title bar through IndexTopBarDataUpate and to
 * the summary box. Summaries are ordered List<KeyValuePair<string, summary_value>> lists searched
 * by the small linear helpers near the end. summary_dictionary holds the list last shown in the
 * summary box, while LastPoint and grid_mask.mouse_x_value carry cursor state between calls.
 */
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;
using System.Windows.Input;
using Weldalio.Core;
using System.Windows.Threading;
using Weldalio.Sdk.ModuleModel;
using System.Xml.Linq;
using Weldalio.Sdk;
using System.Windows.Shapes;
using Weldalio.UI;
using Weldalio.Sdk.Interface;
using Weldalio.DataVisualization.Interface;
using System.Windows.Interop;
using System.Windows.Documents;
using Border = System.Windows.Controls.Border;
using Cursors = System.Windows.Input.Cursors;
using Grid = System.Windows.Controls.Grid;
using Image = System.Windows.Controls.Image;
using Panel = System.Windows.Controls.Panel;
using RadioButton = System.Windows.Controls.RadioButton;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Windows.Size;
using UserControl = System.Windows.Controls.UserControl;
using Weldalio.Core.Data;
using System.Diagnostics;
using Debug = System.Diagnostics.Debug;

namespace Weldalio.Widgets
{
    public partial class ChartGroupWidget : Weldalio.Sdk.ModuleModel.Widget,
        Weldalio.Sdk.ModuleModel.IChartGroup,
        Weldalio.Sdk.ModuleModel.ISecuritySettable,
        Weldalio.Sdk.IChartGroupConfigurable,
        Weldalio.Sdk.IChartFamilySettable,
        Weldalio.Sdk.ModuleModel.IRelativeSecurityType,
        Weldalio.Sdk.ModuleModel.IPeriodSettable,
        Weldalio.Sdk.ModuleModel.i_zoominable,
        Weldalio.Sdk.ModuleModel.i_can_selecteable,
        Weldalio.Sdk.ModuleModel.IStatisticConfigurable,
        Weldalio.Sdk.ModuleModel.i_set_dock_grid,
        Weldalio.Sdk.i_jeton_control_setable,
        Weldalio.Sdk.ModuleModel.IChangeTrendCanldeSettable,
        Weldalio.Sdk.ModuleModel.IFunctionSettable,
        Weldalio.Sdk.ModuleModel.IDoubleClick,
        i_indictorKeys_settable,
        ITradeInterface,
        IHistroyCharting,
        Weldalio.Sdk.ModuleModel.IDateTimeConfigurable,
        Weldalio.Sdk.IBTSDateReplyed,
        ICancelDrawWarnLine,
        INewThemeColorChangedInterface,
        ISmallWindowConfig,
        ISmallWindowIndicatorConfig,
        IUSATradingStateSettable,
            ITempChartGroupForMultiPeriod
    {
        /// <summary>
        /// Finds the first visible chart whose canvas vertically contains the mask's stored mouse
        /// point and handles only that chart. For the k_v, transaction_trends and candle families
        /// it turns the X offset past jihe_area and axis_y_area into a ratio of plot width,
        /// converts that ratio to a time with axis_x, and stops early when the time lies after the
        /// main series' last bar. If no chart covers the point, all mask overlays are hidden.
        /// </summary>
        public void replied_update_slider(Point point)
        {
            // Nothing is done while the crossline option is off.
            if (!menu_is_show_cross_line) return;
            // Ignores calls while the parent window is not under the mouse. The float-over
            // one-minute quote style is exempt because it is driven by stored mask coordinates
            // rather than the live pointer.
            if (ParentWindow != null && false == ParentWindow.IsMouseOver && _chart_style_type != ChartGroupType.in_software_float_over_right_bottom_with_oneMinute_realTimeQuote_chart) return;

            // Sentinel meaning the mask X index has not been computed yet, so it is computed at
            // most once per call.
            const int UnInitValue = -9999;
            int mouse_x_index = UnInitValue;

            // A point outside the chart grid clears every crossline and tip on the mask.
            if (is_out_chart_grid(point))
            {
                grid_mask.hide_all();
                return;
            }

            foreach (ChartWidget iter_chart in chart_grid.Children)
            {
                if (iter_chart != null && iter_chart.IsVisible)
                {
                    // Uses the mask's stored mouse coordinates rather than the point argument,
                    // translated into this chart's canvas space.
                    Point point_iter = new Point(grid_mask.mouse_x_value, grid_mask.mouse_y_value);
                    point_iter = grid_mask.TranslatePoint(point_iter, iter_chart.core_chart.canvas);
                    // Only the first chart whose canvas height spans the translated Y is handled.
                    // The method returns after it.
                    if ((point_iter.Y >= 0) && (point_iter.Y <= iter_chart.core_chart.canvas.ActualHeight))
                    {
                        if (family == Sdk.chart_family.k_v || family == Sdk.chart_family.transaction_trends)
                        {
                            // Example: translated X 250, with jihe_area 50 px and axis_y_area 50
                            // px wide, over a 300 px plot gives (250-50-50)/300 = 0.5.
                            double x_ratio = (point_iter.X - iter_chart.core_chart.canvas.jihe_area.Width - iter_chart.core_chart.canvas.axis_y_area.Width) / (double)iter_chart.core_chart.canvas.plot_area.Width;
                            DateTime eachPoint = iter_chart.core_chart.canvas.axis_x.ratio_to_value(x_ratio);
                            // For these families the seconds are stripped before the comparison,
                            // so a point inside the same minute as the last bar does not count as
                            // past it.
                            if (eachPoint.AddSeconds(-iter_chart.core_chart.canvas.axis_x.ratio_to_value(x_ratio).Second) > iter_chart.core_chart.canvas.main_series.GetLastTime())
                            {
                                DateTime lastTime = iter_chart.core_chart.canvas.main_series.GetLastTime();
                                return;
                            }
                        }
                        else if (family == Sdk.chart_family.candle)
                        {
                            double x_ratio = (point_iter.X - iter_chart.core_chart.canvas.jihe_area.Width - iter_chart.core_chart.canvas.axis_y_area.Width) / (double)iter_chart.core_chart.canvas.plot_area.Width;
                            DateTime eachPoint = iter_chart.core_chart.canvas.axis_x.ratio_to_value(x_ratio);
                            // Candle charts compare the full time without trimming seconds.
                            if (eachPoint > iter_chart.core_chart.canvas.main_series.GetLastTime())
                            {
                                DateTime lastTime = iter_chart.core_chart.canvas.main_series.GetLastTime();
                                return;
                            }
                        }
                        else if (family == Sdk.chart_family.candle)
                        {
                            if (_candle_navi == null) return;

                            int configIndex = _candle_navi.series_pack.config_index;
                            bool isCandlePacketsDay = _candle_navi.series_pack.candle_period.IsOverDay;
                            bool isCandleIteratorSecond = iter_chart.series_pack.candle_period.IsSecond;
                            if (mouse_x_index < 0) mouse_x_index = grid_mask.get_cur_mouse_x_index(point_iter.X);
                            var data = grid_mask.new_request_report_data_with_index(iter_chart.core_chart.canvas, mouse_x_index, point_iter.Y, isCandlePacketsDay, isCandleIteratorSecond);
                            if (data != null)
                            {
                                data.apply(grid_mask);
                            }
                        }
                        // Returning here keeps the trailing hide_all from running once a chart has
                        // matched.
                        return;
                    }
                }
            }
            // Reached only when no visible chart covers the Y coordinate.
            grid_mask.hide_all();
        }
        /// <summary>
        /// Refreshes the slider, the title bars and the float window for the current cursor without
        /// needing a mouse event. The float-over style reads the mask's stored coordinates, and
        /// other styles read Mouse.GetPosition relative to this widget. The order is slider first,
        /// then title bars when the crossline is on and a summary-reporting chart exists, then
        /// replied_updatefloat.
        /// </summary>
        public void to_update_float_window()
        {
            Point position;
            if (_chart_style_type == ChartGroupType.in_software_float_over_right_bottom_with_oneMinute_realTimeQuote_chart)
            {
                position = new Point(grid_mask.mouse_x_value, grid_mask.mouse_y_value);
            }
            else
                position = Mouse.GetPosition(this);
            replied_update_slider(position);
            if (this.menu_is_show_cross_line && chart_which_has_summary_reporter != null)
            { //如果用户设置打开了十字星则显示每个指标top bar里面的数据信息
                IndexTopBarDataUpate(position, this.menu_is_show_cross_line);
            }
            replied_updatefloat(position);
        }
        /// <summary>
        /// Applies an externally supplied position the way on_mouse_move does, but refreshes only
        /// the title bars. The crossline, slider and float window are not redrawn here.
        /// </summary>
        public void MoveByPosition(Point position)
        {
            // A horizontal move of 2 px or more from last_position resets this group's
            // zoom-selected candle and tick dates to DateTime(1,1,1). Any year above 1000 counts
            // as a set date. Example: last X 100.7 truncates to 100, so a new X of 101.5
            // (difference 1.5) keeps the dates.
            if (Math.Abs((int)last_position.X -position.X) >= 2)
            {
                candle_info mCandleInfoCard = candle_instance.get_instance().get_candle_info(group_id);
                if (mCandleInfoCard.m_zoom_in_out_sel_date.Year > 1000)
                    mCandleInfoCard.m_zoom_in_out_sel_date = new DateTime(1, 1, 1);

                TickInfo mTickInfoCard = tick_instance.get_instance().get_tick_info(group_id);
                if (mTickInfoCard.zoomDate.Year > 1000)
                    mTickInfoCard.zoomDate = new DateTime(1, 1, 1);
            }

            // Title bars change only when the point differs from the last one, but LastPoint is
            // stored either way.
            if (LastPoint != position)
            {
                double x_value = grid_mask.mouse_x_value;
                // X comes from the mask's mouse_x_value instead of position.X, so the title bars
                // follow the crossline column while Y stays raw.
                Point cross_line_position = new Point(x_value, position.Y);

                if (menu_is_show_cross_line && chart_which_has_summary_reporter != null)
                { //如果用户设置打开了十字星则显示每个指标top bar里面的数据信息
                    IndexTopBarDataUpate(cross_line_position, this.menu_is_show_cross_line);
                }
            }
            LastPoint = position;
        }

        /// <summary>
        /// Mouse-move handler for the group. It does nothing while the pointer is over
        /// IndexSetCombox, or while the parent window is not under the mouse unless this is a
        /// futures small window. The position is taken relative to grid_mask.
        /// </summary>
        public void on_mouse_move(object sender, MouseEventArgs e)
        {
            if (IndexSetCombox.IsMouseOver) return;
            if (ParentWindow != null && false == ParentWindow.IsMouseOver&& IsFuturesSmallWindow==false) return;

            Point position = e.GetPosition(grid_mask);
            
            // These three crossline types hand the move to the mask's own analysis handler. They
            // skip the zoom reset, the crossline update and the LastPoint update.
            if (grid_mask.crossline_type == cross_line_type.strength || 
                grid_mask.crossline_type == cross_line_type.money_effect|| 
                grid_mask.crossline_type == cross_line_type.offshore_funds)
            {
                grid_mask.OnPanMianAnlalysisMouseMove(position);
                return;
            }
            
            if (Math.Abs((int)last_position.X - position.X) >= 2)
            {
                candle_info mCandleInfoCard = candle_instance.get_instance().get_candle_info(group_id);
                if (mCandleInfoCard.m_zoom_in_out_sel_date.Year > 1000)
                    mCandleInfoCard.m_zoom_in_out_sel_date = new DateTime(1, 1, 1);

                TickInfo mTickInfoCard = tick_instance.get_instance().get_tick_info(group_id);
                if (mTickInfoCard.zoomDate.Year > 1000)
                    mTickInfoCard.zoomDate = new DateTime(1, 1, 1);
            }

            if (LastPoint != position)
            {
                // Called before grid_mask.mouse_x_value is read on the next line, which supplies
                // the X of the crossline position.
                update_cross_and_slider();
                double x_value = grid_mask.mouse_x_value;
                Point cross_line_position = new Point(x_value, position.Y);

                if (menu_is_show_cross_line && chart_which_has_summary_reporter != null)
                { //如果用户设置打开了十字星则显示每个指标top bar里面的数据信息
                    IndexTopBarDataUpate(cross_line_position, this.menu_is_show_cross_line);
                }
                // mouse_move_update gets both the raw pointer position and the crossline-aligned
                // position.
                mouse_move_update(position, cross_line_position);
            }
            LastPoint = position;
        }

        /// <summary>
        /// Refreshes the title bar of every visible chart that is not the summary reporter, is not
        /// a VolumePack and has a series pack. The date is resolved once, from the first chart that
        /// yields a year of 1000 or more, and stored in candle_date_time. That date is reused for
        /// every later candle-family chart, while other families are queried by horizontal
        /// position.
        /// </summary>
        private void IndexTopBarDataUpate(Point position, bool is_show_cross_line)
        {
            DateTime date_time = default(DateTime);

            List<KeyValuePair<string, summary_value>> summary_dic = new List<KeyValuePair<string, summary_value>>();
            double horizontal_position = position.X;
            foreach (ChartWidget iter_chart in chart_grid.Children)
            {
                if (iter_chart != null && !iter_chart.is_summary_reporter
                    && !(iter_chart.series_pack is VolumePack) && iter_chart.IsVisible && iter_chart.series_pack != null)
                {
                    if (is_show_cross_line && iter_chart.series_pack.parent_canvas != null)
                    {  //如果用户设置打开了十字星则显示十字星处每个指标top bar里面的数据信息;否则显示未设置数据之前最新的数据
                        // With the crossline on, a point outside the grid ends the whole pass, so
                        // title bars already updated in this loop keep their new values.
                        if (is_out_chart_grid(position)) return;
                        // Each chart's own mask X replaces the position, so later charts in the
                        // loop use their own mask value.
                        horizontal_position = iter_chart.series_pack.parent_canvas.mask.mouse_x_value;
                    }

                    // A year below 1000 means no date has been found yet (default DateTime is year
                    // 1). Charts that yield no date are skipped until one does.
                    if (date_time.Year < 1000)
                    {
                        date_time = iter_chart.get_date_time(horizontal_position);
                        if (date_time.Year < 1000) continue;
                        candle_date_time = date_time;
                    }

                    if (iter_chart.series_pack.family == Sdk.chart_family.candle)
                    {
                        summary_dic = iter_chart.summary_from_position(date_time);
                    }
                    else
                    {
                        summary_dic = iter_chart.summary_from_position(horizontal_position);
                    }

                    update_chart_Widget_ui(iter_chart, summary_dic);
                }
            }
        }
        /// <summary>
        /// Moves summary_box to the side opposite the cursor so it does not cover the crossline. It
        /// acts only when the box cannot be moved freely, or when it can and a reset is pending,
        /// and it returns while the box is hidden. In movable mode the pending reset is cleared and
        /// the margin starts at 58,64; in fixed mode a left margin wider than root_grid falls back
        /// to 58,40.
        /// </summary>
        private void FloatWindowLocationUpdate(Point mouse_position, Point cross_line_position)
        {
            double mouse_x_value_in_chart_grid = mouse_position.X;
            if (is_can_move_float == false || (is_can_move_float == true && is_need_rest_float_window))//客户端不能随便移动
            {
                // 关闭浮动的情况下不显示
                if (summary_box.Visibility != Visibility.Visible)
                {
                    return;
                }


                if (is_can_move_float)
                {//客户端可以移动
                    is_need_rest_float_window = false;
                    summary_box.Margin = new Thickness(58, 64, 0, 0);
                }

                if (!is_can_move_float)
                {
                    if (root_grid.ActualWidth < summary_box.Margin.Left)
                    {
                        summary_box.Margin = new Thickness(58, 40, 0, 0);
                    }
                }

                double summary_box_margin_left = 0;
                double summary_box_margin_top = 0;
                // Fixed mode uses top 40 and left 58; movable mode uses top 64 and left 60.
                double summary_box_margin_top_1 = !is_can_move_float ? 40 : 64;
                double summary_box_margin_left_1 = !is_can_move_float ? 58 : 60;
                // Cursor near the right edge puts the box on the left. Example: widget width 800,
                // box 150, left 58 gives a threshold of 800-150-58-2 = 590, so X = 600 moves the
                // box to margin 58.
                if (mouse_x_value_in_chart_grid > base.ActualWidth - summary_box.ActualWidth - summary_box_margin_left_1 - 2)//说明在右侧
                {
                    summary_box_margin_left = summary_box_margin_left_1;
                    summary_box_margin_top = summary_box_margin_top_1;
                    summary_box.Margin = new Thickness(summary_box_margin_left, summary_box_margin_top, 0, 0);
                }
                else if (mouse_x_value_in_chart_grid <= summary_box_margin_left_1 + summary_box.ActualWidth + 2)
                {
                    summary_box_margin_left = base.ActualWidth - summary_box_margin_left_1 - (summary_box.ActualWidth < 149 ? 149 : summary_box.ActualWidth);
                    summary_box_margin_top = summary_box_margin_top_1;
                    summary_box.Margin = new Thickness(summary_box_margin_left, summary_box_margin_top, 0, 0);
                }
                else if (summary_box.ActualWidth < 149 && (mouse_x_value_in_chart_grid <= summary_box_margin_left_1 + 149 + 2))
                {
                    summary_box_margin_left = base.ActualWidth - summary_box_margin_left_1 - (summary_box.ActualWidth < 149 ? 149 : summary_box.ActualWidth);
                    summary_box_margin_top = summary_box_margin_top_1;
                    summary_box.Margin = new Thickness(summary_box_margin_left, summary_box_margin_top, 0, 0);
                }

                // In movable mode the computed left margin is shifted by the width of the dock
                // grid's first column.
                if (is_can_move_float)
                {
                    summary_box.Margin = new Thickness(summary_box.Margin.Left + _dock_grid.ColumnDefinitions[0].ActualWidth, summary_box.Margin.Top, summary_box.Margin.Right, summary_box.Margin.Bottom);
                }
            }
        }

        /// <summary>
        /// Acts once per left or right key press. It maps the X to a date with
        /// CandlePack.HistoryMouseXToDateTime and shows the history trend if that window is
        /// visible, then clears the key flag either way. The cast expects the summary reporter's
        /// pack to be a CandlePack, which is the only branch of UpdateUiInfo that calls this.
        /// </summary>
        private void HistoryTrendUpdate(double mouse_x)
        {
            if (_is_candle_key_down_left_or_right)//若键盘按了向左或向右键则
            {
                var the_date_time = (chart_which_has_summary_reporter.series_pack as CandlePack).HistoryMouseXToDateTime(mouse_x);
                if (the_date_time.Key != default(DateTime) && _history_window != null && _history_window.IsVisible)
                {
                    show_history_trend(the_date_time);
                }
                _is_candle_key_down_left_or_right = false;
            }
        }

        /// <summary>
        /// For candle-family charts under the mouse whose pack is not a CandlePack, rewrites the
        /// "数值" entry of the list with the Y value at the cursor. CandlePack charts are left
        /// unchanged.
        /// </summary>
        public void UpdateFloatWindowForYData(List<KeyValuePair<string, summary_value>> DataDic)
        {
            foreach (ChartWidget iter_chart in chart_grid.Children)
            {
                if (iter_chart != null && iter_chart.IsMouseOver && iter_chart != null && iter_chart.series_pack.family == Sdk.chart_family.candle)
                {
                    var isCandleK = iter_chart.series_pack is CandlePack;
                    if (isCandleK) continue;

                    update_float_window_for_ydata(iter_chart, DataDic);
                }
            }
        }

        /// <summary>
        /// Builds the summary shown in the float box from the summary-reporting chart at the
        /// crossline X. A CandlePack also uses the mouse Y relative to its canvas; other packs use
        /// summary_from_position by X alone. The list is then adjusted, the box panel is cleared
        /// and refilled, and the list is kept in summary_dictionary.
        /// </summary>
        private void UpdateUiInfo(Point mouse_position, Point cross_line_position)
        {
            if (chart_which_has_summary_reporter == null) return;

            double horizontal_position = cross_line_position.X;
            List<KeyValuePair<string, summary_value>> summary_dic;
            SecuritySeriesPack _CandlePacker = chart_which_has_summary_reporter.series_pack;
            if (_CandlePacker != null && _CandlePacker is CandlePack)
            {
                Point mouse_try_position = Mouse.GetPosition(chart_which_has_summary_reporter.core_chart.canvas);
                summary_dic = (_CandlePacker as CandlePack).summary_from_position(horizontal_position, mouse_try_position.Y, false);

                // The KXYD time highlight needs the menu option, the candle family, a quotation
                // group, one of the listed markets, a daily navigation period and non-empty KXYD
                // data. It highlights the date of the first summary entry on the link canvas.
                if (this.menu_is_show_kxyd && family == Sdk.chart_family.candle && is_quotation_chart_group)
                {
                    if (Security.Market.IsOneOfShanghaiShenzhenStockA() || Security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.JalsavanTreeIndustry, Markets.ShenzhenIndex, Markets.JalsavanIndex))
                    {
                        if (_candle_navi != null && summary_dic != null && summary_dic.Count > 0)
                        {
                            var candle_navi_pack = _candle_navi.series_pack as CandlePack;
                            if (candle_navi_pack.candle_period == Periods.day)
                            {
                                DateTime? date_time = null;
                                date_time = summary_dic[0].Value.date_time;
                                if (candle_navi_pack.KXYDSeries.series_data != null && !candle_navi_pack.KXYDSeries.series_data.is_empty)
                                {
                                    chart_which_has_summary_reporter.core_chart.canvas.mask.link_canvas.HighTime(date_time);
                                }
                            }
                        }
                    }
                }

                // The IndexSetCombox_Bar style writes close, change and volume into the title
                // labels and keeps the list whole. Other styles drop the MA entries through
                // remove_ma_value.
                if (chart_style_type == ChartGroupType.IndexSetCombox_Bar)
                {
                    //这边是下拉控件的点 每个点停留都有相应的数值
                    //每个图表的最新数据都在标题栏中显示 => （CurrentInfo的left有显示按钮）
                    mulityTopBarUpdate(summary_dic);

                }
                else
                    summary_dic = remove_ma_value(summary_dic, _CandlePacker as CandlePack);

                // Both the jetton logic and the history trend use the crossline X, not the raw
                // mouse X.
                jetton_logic(summary_dic, horizontal_position);
                HistoryTrendUpdate(horizontal_position);
            }
            else
            {
                summary_dic = chart_which_has_summary_reporter.summary_from_position(horizontal_position);
            }

            // An empty transaction-trends summary falls back to the latest selected date. Only a
            // year after 1970 is applied to the trade helper, so the previous content stays shown.
            if (family == Sdk.chart_family.transaction_trends && summary_dic.Count <= 0)
            {    //说明鼠标不是移动到交易策略图的直线上，这时还是应该显示上一个的内容
                DateTime latestDate = get_latest_sel_date();
                if (latestDate.Year > 1970)
                    (chart_which_has_summary_reporter.series_pack as TradeTrendAndMaPack).SetTradeHelper(latestDate);
            }
            // Clearing first keeps items from piling up across moves. The Y value is rewritten
            // before UpdateFloatWindow renders the list.
            summary_box.ItemsPanel.Children.Clear();
            UpdateFloatWindowForYData(summary_dic);
            UpdateFloatWindow(summary_dic);
            summary_dictionary = summary_dic;
        }


        /// <summary>
        /// Shows the security name in its self-stock colour and up to three values taken in the
        /// fixed order 收盘, 涨幅, 成交量. A missing key shifts the later values left and leftover labels
        /// are blanked. Example: with only 收盘 and 成交量 present, label 0 gets the close, label 1 the
        /// volume, and label 2 is emptied.
        /// </summary>
        public void mulityTopBarUpdate(List<KeyValuePair<string, summary_value>> dic)
        {
            string brushColorKey = Sdk.Helpers.GetSelfStockBrushColorKey(Security);
            security_name_lab.Content = security_name.Trim();
            security_name_lab.SetForegroundKey(brushColorKey);

            // The three TextBlocks are created only while the panel is empty. Later calls reuse
            // them by index, so the panel must hold at least three TextBlocks.
            if (title_ma_panel.Children.Count == 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    var lab = new TextBlock();
                    lab.SetFontSizeKey(FontKeys.Smaller);
                    title_ma_panel.Children.Add(lab);
                    lab.Margin = new Thickness(0, 0, 12, 0);
                }
            }

            var t_dics = new List<summary_value>();
            summary_value sv1 = null;
            summary_value sv2 = null;
            summary_value sv3 = null;
            if (dic_try_get_value(dic, "收盘", ref sv1))
            {
                t_dics.Add(sv1);
            }
            if (dic_try_get_value(dic, "涨幅", ref sv2))
            {
                t_dics.Add(sv2);
            }
            if (dic_try_get_value(dic, "成交量", ref sv3))
            {
                t_dics.Add(sv3);
            }

            int _i = 0;
            foreach (var summary in t_dics)
            {
                var ctl = title_ma_panel.Children[_i] as TextBlock;
                ctl.Text = summary.string_value;

                // An empty diy_color_str uses the theme resource key. Otherwise the colour string
                // is converted to a brush, and only when the current brush's text differs, which
                // avoids a new brush on every move.
                if (summary.diy_color_str.Length == 0)
                {
                    ctl.SetForegroundKey(summary.foreground_resource_key);
                }
                else
                {
                    if (!ctl.Foreground.ToString().Equals(summary.diy_color_str))
                    {
                        var brush = (Brush)con.ConvertFromString(summary.diy_color_str);
                        ctl.Foreground = brush;
                    }
                }
                ++_i;
            }

            for (int i = _i; i < title_ma_panel.Children.Count; i++)
            {
                (title_ma_panel.Children[i] as TextBlock).Text = string.Empty;
            }
        }


        /// <summary>
        /// Converts the mask Y into the chart's canvas and takes the ratio from the bottom as
        /// (axis_ya_area.Height - y + plot top) / plot height. The ratio is clamped at 0 but not
        /// capped at 1. Example: area height 200, plot top 10, plot height 200 and y 60 give
        /// (200-60+10)/200 = 0.75.
        /// </summary>
        private void update_float_window_for_ydata(ChartWidget mouse_over_chart, List<KeyValuePair<string, summary_value>> DicDtat)
        {
            var mousePosition = new Point(0, grid_mask.mouse_y_value);
            var position = grid_mask.TranslatePoint(mousePosition, mouse_over_chart.core_chart.canvas);
            double y_ratio = (mouse_over_chart.core_chart.canvas.axis_ya_area.Height - position.Y + mouse_over_chart.core_chart.canvas.plot_area.TopLeft.Y) / mouse_over_chart.core_chart.canvas.plot_area.Height;
            y_ratio = Math.Max(0.00, y_ratio);
            // The presence test matches any key that contains the text, while the lookup that
            // follows takes the entry whose key equals it exactly.
            if (dic_ContainsKey(DicDtat, "数值"))
            {
                summary_value summary = dic_get_value(DicDtat, "数值");
                // The summary_value is changed in place, so the caller's list shows the new text
                // and colour without being reassigned.
                summary.string_value = mouse_over_chart.core_chart.canvas.axis_y.value_to_text(mouse_over_chart.core_chart.canvas.axis_y.ratio_to_value(y_ratio), false);
                // Any text containing '-' gets the fall colour, and all other text gets the rise
                // colour.
                if (summary.string_value.IndexOf("-") >= 0)
                {
                    summary.foreground_resource_key = BrushKeys.DataFall;
                }
                else
                {
                    summary.foreground_resource_key = BrushKeys.DataRise;
                }
            }
        }

        public void update_y_value_candle_float_window()
        {
            try
            {
                summary_value yValue = null;

                string close_value = string.Empty;

                // The "数值" entry is replaced by a copy of the close value. If no "数值" key exists,
                // nothing is replaced.
                if (dic_try_get_value(this.summary_dictionary, "收盘", ref yValue))
                {
                    //找到它的index
                    int index = this.summary_dictionary.FindIndex(item => item.Key == "数值");
                    // Without a "数值" entry the method returns without redrawing the box.
                    if (index < 0) return;

                    // A new summary_value is built from the close fields, so later edits to one
                    // entry do not reach the other. The list in summary_dictionary is modified in
                    // place and then redrawn.
                    this.summary_dictionary[index] = new KeyValuePair<string, summary_value>("数值", new summary_value(yValue.string_value, yValue.foreground_resource_key, yValue.show_mark, yValue.diy_color_str));
                    this.update_summary_box_UI();
                }
            } 
            catch (Exception ex)
            {
                
            } 
        }

        /// <summary>
        /// 在各K线图上获取当前时间score，各score值更新：如果当前遍历的图为K线，则返回该值，
        /// </summary>
        public string update_float_window(DateTime date_time, double mouse_x)
        {
            // Returns the float-window text for the chart under the mouse: "数值" from a CandlePack
            // reporter or "最新" from another reporter. The result is an empty string when no
            // reporter is under the mouse. Non-reporter visible charts that are not VolumePack get
            // their title bars refreshed for the same date.
            string float_window_value = string.Empty;
            // The date is stored before the loop so other code reading candle_date_time sees this
            // crossline date.
            candle_date_time = date_time;
            foreach (ChartWidget iter_chart in chart_grid.Children)
            {
                if (iter_chart != null && iter_chart.is_summary_reporter)
                {
                    if (iter_chart.series_pack is CandlePack)
                    {
                        List<KeyValuePair<string, summary_value>> candle_summary = iter_chart.summary_from_position(date_time);

                        summary_value yValue = null;
                        if (dic_try_get_value(candle_summary, "数值", ref yValue))
                        {
                            if (iter_chart.IsMouseOver)
                                float_window_value = yValue.string_value;
                        }
                        // A candle reporter stores a copy of its list, unlike the non-candle
                        // branch, which assigns the list directly.
                        update_candle_summary_dictionary(candle_summary);


                        //关联模块设置
                        if (iter_chart.series_pack is CandlePack)
                        {
                            var thejetton = (iter_chart.series_pack as CandlePack).jeton_control;
                            if (thejetton != null && thejetton.related_control.IsVisible)
                            {
                                candle_info mCandleInfoCard = candle_instance.get_instance().get_candle_info(group_id);
                                // The jetton is recalculated only when the date differs from its
                                // last timer and no zoom date is set (year below 1000). A slow
                                // crossline move within the same bar therefore causes no
                                // recalculation.
                                if (!date_time.Equals(thejetton.timer) && mCandleInfoCard.m_zoom_in_out_sel_date.Year < 1000)
                                {
                                    //鼠标在十字线缓慢移动时，不必每次都进行计算
                                    thejetton.timer = date_time;

                                    // 获取该级别的其它级别的当前鼠标对应的时间
                                    thejetton.get_data_from_main_series_data(Security.Market);

                                    thejetton.re_calc_jeton(date_time, Security, false);
                                }
                            }
                        }

                        //K线的历史趋势特别处理
                        if (_is_candle_key_down_left_or_right)//若键盘按了向左或向右键则
                        {
                            KeyValuePair<DateTime, bool> the_date_time = (iter_chart.series_pack as CandlePack).HistoryMouseXToDateTime(mouse_x);
                            // Keeps the flag returned by HistoryMouseXToDateTime but replaces its
                            // date with the crossline date passed in.
                            the_date_time = new KeyValuePair<DateTime, bool>(date_time, the_date_time.Value);
                            if (the_date_time.Key != default(DateTime) && _history_window != null && _history_window.IsVisible)
                            {
                                show_history_trend(the_date_time);
                            }

                            _is_candle_key_down_left_or_right = false;
                        }

                    }
                    else
                    {
                        // A non-candle reporter's list becomes summary_dictionary directly.
                        summary_dictionary = iter_chart.summary_from_position(date_time);//获取指标窗口TopBar数据

                        summary_value time = null;
                        if (dic_try_get_value(summary_dictionary, "最新", ref time))
                        {
                            if (iter_chart.IsMouseOver)
                                float_window_value = time.string_value;
                        }
                    }
                    //以上代码获取最新的summary_dictionary和float_window_value
                    //以下代码所做的就是赋值操作
                    if (this.chart_style_type != ChartGroupType.IndexSetCombox_Bar && this.chart_style_type != ChartGroupType.Index_bar)
                    {
                        // The box is made visible for every style except the two bar styles, which
                        // show their values elsewhere.
                        summary_box.Visibility = Visibility.Visible;
                    }
                }
                else if (!(iter_chart.series_pack.GetType() == typeof(VolumePack)) && iter_chart.IsVisible)
                {
                    // Rewrites the Y value in summary_dictionary as it stands at this point of the
                    // loop, which reflects only reporters that come earlier in child order.
                    UpdateFloatWindowForYData(this.summary_dictionary);
                    List<KeyValuePair<string, summary_value>> summary_dic = iter_chart.summary_from_position(date_time);
                    update_chart_Widget_ui(iter_chart, summary_dic);
                }
            }

            // The box is redrawn once, after all charts have been processed.
            update_summary_box_UI();

            //这一段应该是更新float_window的位置的
            double summary_box_margin_left = 0;
            // Fixed-mode placement follows FloatWindowLocationUpdate, but a box width below 10 is
            // assumed to be 188. Movable mode leaves the margin unchanged.
            double summary_box_margin_top = 0;
            double summary_box_margin_top_1 = !is_can_move_float ? 40 : 64;
            double summary_box_margin_left_1 = 58;

            if (!is_can_move_float)
            {
                if (mouse_x > base.ActualWidth - summary_box.ActualWidth - summary_box_margin_left_1 - 2)//说明在右侧
                {
                    summary_box_margin_left = summary_box_margin_left_1;
                    summary_box_margin_top = summary_box_margin_top_1;
                    summary_box.Margin = new Thickness(summary_box_margin_left, summary_box_margin_top, 0, 0);
                }
                else if (mouse_x <= summary_box_margin_left_1 + summary_box.ActualWidth + 2)
                {
                    // Example: widget 800 px with an unmeasured box gives left 800-58-188 = 554.
                    summary_box_margin_left = base.ActualWidth - summary_box_margin_left_1 - (summary_box.ActualWidth < 10 ? 188 : summary_box.ActualWidth);
                    summary_box_margin_top = summary_box_margin_top_1;
                    summary_box.Margin = new Thickness(summary_box_margin_left, summary_box_margin_top, 0, 0);
                }
            }

            return float_window_value;
        }


        /// <summary>
        /// A null or empty list leaves the title bar unchanged. Each entry's key is prepended to
        /// its text and added with an empty key to NoIndexListDataDic, so key "A" with value "1.5"
        /// shows "A1.5". CandleMainPack title labels have their margins reset after the data is
        /// applied.
        /// </summary>
        public void update_chart_Widget_ui(ChartWidget iter_chart, List<KeyValuePair<string, summary_value>> summary_dic)
        {
            if (summary_dic == null) { return; }
            if (summary_dic.Count == 0) { return; }

            TitleBarDataNotifyEventArgs datas = new TitleBarDataNotifyEventArgs();
            summary_value desValue = new summary_value("", "", SeriesMark.DataPoint);
            foreach (KeyValuePair<string, summary_value> item in summary_dic)
            {
                summary_value sv = item.Value;
                desValue = new summary_value(item.Key + sv.string_value, sv.foreground_resource_key, sv.show_mark, sv.diy_color_str);
                datas.NoIndexListDataDic.Add(new KeyValuePair<string, FieldValue>("", new FieldValue(desValue)));
            }
            if (iter_chart.core_chart.titleConfig != null)
            {
                iter_chart.core_chart.titleConfig.ApplyData(null, datas);

                if (iter_chart.series_pack is CandleMainPack)
                {
                    iter_chart.core_chart.titleConfig.reset_label_margin();
                }
            }

        }


        /// <summary>
        /// Linear search for the first entry whose key equals the given key exactly. When nothing
        /// matches, value keeps whatever the caller passed in.
        /// </summary>
        public bool dic_try_get_value(List<KeyValuePair<string, summary_value>> dic, string key, ref summary_value value)
        {
            foreach (KeyValuePair<string, summary_value> item in dic)
            {
                if (item.Key == key)
                {
                    value = item.Value;
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Matches when any key contains the given text as a substring, not only an exact key.
        /// </summary>
        public bool dic_ContainsKey(List<KeyValuePair<string, summary_value>> dic, string key)
        {
            foreach (KeyValuePair<string, summary_value> item in dic)
            {
                if (item.Key.Contains(key)) return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the first entry whose key equals the given key exactly, or null when none does.
        /// </summary>
        public summary_value dic_get_value(List<KeyValuePair<string, summary_value>> dic, string key)
        {
            foreach (var item in dic)
            {
                if (item.Key == key) return item.Value;
            }

            return null;
        }

        //循环更新浮动窗的数据
        public void update_candle_summary_dictionary(List<KeyValuePair<string, summary_value>> dic)
        {
            // An empty list leaves the previous summary_dictionary in place.
            if (dic.Count == 0) { return; }
            // A new list is stored, so later changes to the caller's list do not change
            // summary_dictionary. The summary_value objects themselves are shared between the two
            // lists.
            List<KeyValuePair<string, summary_value>> summary_dic = new List<KeyValuePair<string, summary_value>>();

            string period_name = module_period.name;
            foreach (KeyValuePair<string, summary_value> item in dic)
            {
                {
                    summary_dic.Add(new KeyValuePair<string, summary_value>(item.Key, item.Value));
                }
            }

            this.summary_dictionary = summary_dic;
        }

        /// <summary>
        /// Shows or hides the MA title panel, storing the pack in its Tag. Nothing happens when
        /// br_title_ma is null. A Candle9ZhuanPack gets no fade mask; otherwise the panel fades
        /// toward the right edge from 60% of its width, but only while the expand button shows
        /// icon_right.
        /// </summary>
        public void SetShowMaPanel(bool is_show, CandleBasePack series_pack)
        {
            if (br_title_ma != null)
            {
                if (is_show)
                    br_title_ma.Visibility = Visibility.Visible;
                else
                    br_title_ma.Visibility = Visibility.Collapsed;

                br_title_ma.Tag = series_pack;

                if (series_pack != null && series_pack is Candle9ZhuanPack)
                {
                    title_ma_panel.OpacityMask = null;
                    return;
                }

                // The test is reference equality between the button's content and the icon_right
                // object.
                if (btn_title_ma.Content == icon_right)
                {
                    this.title_ma_panel.OpacityMask = new LinearGradientBrush()
                    {
                        StartPoint = new Point(0, .5),
                        EndPoint = new Point(1, .5),
                        GradientStops = new GradientStopCollection {
                        new GradientStop{ Offset=0.6,Color= Theme.SolidColorBrushes[BrushKeys.DataUnchanged].Color},
                        new GradientStop { Offset=1,Color=Theme.SolidColorBrushes[BrushKeys.Transparent].Color}
                        }
                    };
                }
                else
                {
                    title_ma_panel.OpacityMask = null;
                }
            }
        }
    }
}
