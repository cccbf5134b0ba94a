/*
 * Handles keyboard, mouse-wheel and mouse-leave input for a group of stacked charts, and converts
 * slider date strings back to DateTime. Up/Down and Ctrl+wheel zoom every IZoomable descendant and
 * change the day count of the chart found under the name "分时". Left/Right step a cross line
 * through the visible charts one trade time at a time, then refresh the sliders, float window and
 * summary. Every path that moves the cross ends by raising _event_move_cross with the previous and
 * new times, except where a chart has no x scales. Other keys toggle a candle menu flag, cycle the
 * RightStatus mode or open the quotation page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Widgets;
using System.Windows.Media;
using Weldalio.Sdk.ModuleModel;
using Microsoft.Expression.Drawing.Core;
using Microsoft.Expression.Drawing;
using Microsoft.Expression.Shapes;
using PathGeometry = System.Windows.Media.PathGeometry;

namespace Weldalio.Widgets {
    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable,
        IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable,
        i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface,
        IHistroyCharting, IDateTimeConfigurable, IProductTypeSettable, IWeekEventListenerNode
    {

        /// <summary>
        /// Dispatches one key press. Each branch that consumes the key sets e.Handled; Alt+Space
        /// and Ctrl+Q/B also return at once.
        /// </summary>
        void on_key_down(object sender, KeyEventArgs e) {
            // While the global market page is shown, the key is marked handled up front, but the
            // branches below still run.
            if (ModuleHost.Product.MainWidget.IsPageShow(PageNames.GlobalMarketPage)) {
                e.Handled = true;
            }

            // Up zooms in. Before that, a visible "分时" chart in the trend or trade_candle family
            // is asked to show fewer days through add_mulity_trend(1, reduce_button).
            if (e.Key == Key.Up) {
                if (_family == chart_family.trend || _family == chart_family.trade_candle) {
                    UIElement element = find_chart("分时");
                    // find_chart's result is dereferenced and cast with no null check, so a chart
                    // named "分时" must exist in these families.
                    if (element.IsVisible) {
                        ChartWidget chartui = element as ChartWidget;
                        if (chartui.series_pack is TrendAndMaPack) {
                            (chartui.series_pack as TrendAndMaPack).add_mulity_trend(1, chartui.core_chart.reduce_button);
                        }
                        else if (chartui.series_pack is TradeTrendAndMaPack) {
                            (chartui.series_pack as TradeTrendAndMaPack).add_mulity_trend(1, chartui.core_chart.reduce_button);
                        }
                    }
                }

                // Zooms every IZoomable in this group's visual tree. Each one gets the cross-line
                // flag and the date read from the x slider, so zooming can centre on the selected
                // bar.
                foreach (IZoomable i in Weldalio.Sdk.Helpers.find_visual_children<IZoomable>(this)) {
                    i.zoom_in(menu_is_show_cross_line, get_cur_sel_date_by_slider_x());
                }
                // Zooming changes the bar layout, so the candle float window is refreshed
                // afterwards.
                update_y_value_candle_float_window();
                e.Handled = true;
            }
            else if (e.Key == Key.Down) {
                // Down mirrors Up. Here add_mulity_trend(0, add_button) adds days, and the group
                // zooms out.
                if (_family == chart_family.trend || _family == chart_family.trade_candle) {
                    UIElement element = find_chart("分时");
                    if (element.IsVisible) {
                        ChartWidget chartui = element as ChartWidget;
                        if (chartui.series_pack is TrendAndMaPack) {
                            (chartui.series_pack as TrendAndMaPack).add_mulity_trend(0, chartui.core_chart.add_button);
                        }
                        else if (chartui.series_pack is TradeTrendAndMaPack) {
                            (chartui.series_pack as TradeTrendAndMaPack).add_mulity_trend(0, chartui.core_chart.add_button);
                        }
                    }
                }

                // Only the Down path sets the manager-wide lock_float_window_update flag before
                // zooming out.
                ChartGroupManager.get_instance().lock_float_window_update = true;
                
                foreach (IZoomable i in Weldalio.Sdk.Helpers.find_visual_children<IZoomable>(this)) {
                    i.zoom_out(menu_is_show_cross_line, get_cur_sel_date_by_slider_x());
                }
                update_y_value_candle_float_window();
                e.Handled = true;
            }
            else if (e.Key == Key.Left || e.Key == Key.Right) {
                // Left and Right share one handler that moves the cross line.
                handle_LeftRight_key_down(sender, e);
            }
            else if (e.IsKeyPackSpecialAlt(Key.Space, ModifierKeys.Alt)) {
                // Alt+Space toggles menu_is_show_kxyd. This only happens for a candle-family
                // quotation group whose security is a Shanghai/Shenzhen A share or one of the four
                // listed index markets.
                if (family == chart_family.candle &&
                    is_quotation_chart_group == true) {
                    if (security.Market.IsOneOfShanghaiShenzhenStockA ||
                        security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.JalsavanTreeIndustry, Markets.ShenzhenIndex, Markets.JalsavanIndex) )
                    {
                        if (_candle_navi != null) {
                            // The flag only flips when the navigation candle chart uses the day
                            // period. The open and close states are each reported with their own
                            // fixed action code.
                            if ((_candle_navi.series_pack as CandlePack).candle_period == Periods.day) {                               
                                menu_is_show_kxyd = !menu_is_show_kxyd;//设置自定义菜单
                                if (menu_is_show_kxyd) {
                                    WeldalioBratenor.Current.SendActionAnywhere(25016, PageNames.GlobalPage, 
                                        BratenorInputDevice.shortcutkey, BratenorUserInput.regular_date_monthly, BratenorBurying.click, new string[] { "k线异动.open", "K线图" });
                                }
                                else {
                                    WeldalioBratenor.Current.SendActionAnywhere(24977, PageNames.GlobalPage, 
                                        BratenorInputDevice.shortcutkey, BratenorUserInput.regular_date_monthly, BratenorBurying.click, new string[] { "k线异动.close", "K线图" });
                                }
                            }
                            // The key is consumed whenever _candle_navi exists, even when the
                            // period is not day and nothing was toggled.
                            e.Handled = true;
                            return;
                        }
                    }
                }
            }

            else if (e.IsKeyPack(Key.Q, ModifierKeys.Control) || e.IsKeyPack(Key.B, ModifierKeys.Control)) {
                // Ctrl+Q maps to 1 and Ctrl+B maps to 2. The saved "fuquan_state" value is
                // resolved to the current RightStatus.
                int switchto_idx = e.Key == Key.Q ? 1 : 2;

                string save_str = RightManager.instance.get_key_value("fuquan_state");
                RightArgs args = RightManager.instance.GetRight(save_str);
                // From quianfuquan, Q goes to bufuquan and B goes to houfuquan. From bufuquan, Q
                // goes to quianfuquan and B goes to houfuquan. From any other status, Q goes to
                // bufuquan and B goes to quianfuquan. So repeated Q presses alternate between
                // quianfuquan and bufuquan.
                if (args.Status == RightStatus.quianfuquan) {
                    if (switchto_idx == 1) {//锁定复权
                        chuquan_button_click_event(new RightArgs() { Status = RightStatus.bufuquan});
                    }
                    else {
                        chuquan_button_click_event(new RightArgs() { Status = RightStatus.houfuquan });
                    }
                }
                else if (args.Status == RightStatus.bufuquan) {
                    if (switchto_idx == 1) {
                        chuquan_button_click_event(new RightArgs() { Status = RightStatus.quianfuquan });
                    }
                    else {
                        chuquan_button_click_event(new RightArgs() { Status = RightStatus.houfuquan });
                    }

                }
                else {
                    if (switchto_idx == 2) {
                        chuquan_button_click_event(new RightArgs() { Status = RightStatus.quianfuquan });
                    }
                    else {
                        chuquan_button_click_event(new RightArgs() { Status = RightStatus.bufuquan });
                    }
                }

                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Next || e.Key == Key.Prior) {
                // PageDown/PageUp act only while showing a history trend. They open the quotation
                // page with a Security("SPECIAL", "CANDLE") placeholder target. The history date
                // and the pressed key travel in extra_params. This branch leaves e.Handled unset.
                if (is_history_trend == true) {
                    KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs() {
                        new_security = new Security("SPECIAL", "CANDLE"),
                        from_type = where_from_type.keyboard_elf,
                        extra_params = new Dictionary<string, object>()
                    };
                    args.extra_params.Add("location_time", history_trend_date);
                    args.extra_params.Add("Key", e.Key);

                    ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, args);
                }
            }
        }

        /// <summary>
        /// Moves the cross line one step left or right. It first decides from the first visible
        /// chart whether the trend path or the candle path applies.
        /// </summary>
        void handle_LeftRight_key_down(object sender, KeyEventArgs e) {
            // Groups without a cross line ignore Left/Right entirely.
            if (_is_have_cross_line == false) {
                return;
            }

            // The earlier cross-line state is kept before the line is forced on. With the line
            // already shown, a key steps one bar; otherwise it jumps to an end of the series.
            bool is_menu_set_show = menu_is_show_cross_line;

            //如果没开启十字光标，改为开启
            if (menu_is_show_cross_line == false) {
                menu_is_show_cross_line = true;
            }
            //获取上一次的cur_datetime
            candle_info info = candle_instance.get_instance().get_candle_info(group_id);
            // Any real date left in the shared candle_info from zooming is reset to the
            // DateTime(1, 1, 1) sentinel.
            if (info.m_zoom_in_out_sel_date.Year > 1000) {
                info.m_zoom_in_out_sel_date = new DateTime(1, 1, 1);
            }

            // Only the first visible chart is checked; the loop breaks after it. A candle or
            // trade_candle family there selects the candle path. The foreach casts every child of
            // chart_grid to ChartWidget.
            bool is_visited_chart_is_trend = true;
            foreach (ChartWidget chart in chart_grid.Children) {
                if (chart.IsVisible) {
                    if (chart.series_pack.family == chart_family.candle ||
                        chart.series_pack.family == chart_family.trade_candle) {
                        is_visited_chart_is_trend = false;
                    }
                    break;
                }
            }
            // Year 1 marks "current time unknown" in the steps below.
            DateTime key_down_cur_datetime = new DateTime(1, 1, 1);// 当前鼠标位置的时间点
            double right_volume = Double.NaN;
            if (is_visited_chart_is_trend) {
                Point hPoint = Mouse.GetPosition(grid_mask);//由于当前鼠标位置的时间点的Y已经在on_mouse_move处理过了，所以这里只需要获取mouseX
                double hMx = hPoint.X;
                if (_chart_style_type == ChartGroupType.StyleTrendCandle) {//logo图特别的实现
                    if (_trend_navi != null) {
                        // The mouse x is made relative to the plot by subtracting the jihe area
                        // and y-axis widths, then divided by the plot width. Example:
                        // mouse_x_value 150, jihe 30, axis_y 20, plot 400 gives (150 - 30 - 20) /
                        // 400 = 0.25. That ratio is mapped to a time, and seconds are dropped.
                        double num = ((grid_mask.mouse_x_value - _trend_navi.core_chart.canvas.jihe_area.Width - _trend_navi.core_chart.canvas.axis_y_area.Width) / _trend_navi.core_chart.canvas.plot_area.Width);
                        key_down_cur_datetime = _trend_navi.core_chart.canvas.axis_x.ratio_to_value(num);
                        key_down_cur_datetime = key_down_cur_datetime.AddSeconds(-key_down_cur_datetime.Second);
                    }
                }
                else {
                    if (summary_dictionary != null) {
                        summary_value key_down_summ = null;
                        // Outside the logo style, the current time comes from the summary's "时间"
                        // entry, truncated to the whole minute.
                        if (dic_try_get_value(summary_dictionary, "时间", ref key_down_summ) && key_down_summ.date_time != null) {
                            key_down_cur_datetime = key_down_summ.date_time.Value.AddSeconds(-key_down_summ.date_time.Value.Second);
                        }
                    } 
                }
               
                DateTime key_down_result_move_next_datetime = new DateTime();//左右键盘move请求point前获取的当前datetime的下一个有效的datetime
                foreach(ChartWidget child in chart_grid.Children){
                    // Only a visible chart under the mouse moves the cross; the first match ends
                    // the loop.
                    if (child.IsVisible == true && extention.isChartMouseOver(child)) {
                        if (is_menu_set_show) {//已经显示了十字光标，此时用左右键切换到下一个交易日，再请求point
                            Point point;
                            // With a known time, the target is the previous or next trade time on
                            // the x axis. get_move_next_point is asked for a one-step move (-1 or
                            // +1).
                            if (key_down_cur_datetime.Year != 1) {
                                key_down_result_move_next_datetime = e.Key == Key.Left ? child.core_chart.canvas.axis_x.get_pre_trade_date(key_down_cur_datetime) : child.core_chart.canvas.axis_x.get_next_trade_date(key_down_cur_datetime);
                                point = child.core_chart.canvas.main_series.get_move_next_point(e.Key == Key.Left ? -1 : 1, key_down_cur_datetime, ref right_volume);
                            }
                            else {
                                // With no known time, Left jumps to the series' last time and
                                // Right to the first x scale. The offset sign is reversed here:
                                // Left passes +1000 and Right passes -1000, so the jump reaches
                                // the end.
                                key_down_result_move_next_datetime = e.Key == Key.Left ? child.core_chart.canvas.main_series.GetLastTime() : child.core_chart.canvas.axis_x.get_scales().First();
                                point = child.core_chart.canvas.main_series.get_move_next_point(e.Key == Key.Left ? 1000 : -1000, key_down_cur_datetime, ref right_volume);
                            }
                            // Clamps the target so the x slider never shows a time past the last
                            // data point.
                            if (key_down_result_move_next_datetime > child.core_chart.canvas.main_series.GetLastTime()) {
                                key_down_result_move_next_datetime = child.core_chart.canvas.main_series.GetLastTime();
                            }
                            // The point is in the chart canvas's coordinates. It is translated
                            // into grid_mask coordinates for the y position and the float window.
                            // The cross's x stays point.X, because both share the x axis.
                            Point point_pos = child.core_chart.canvas.TranslatePoint(point, grid_mask);
                            e.Handled = true;
                            grid_mask.move_cross_and_star_location(point.X, point_pos.Y, false);
                            // The y slider is written up to three times in order: the report
                            // data's text, then any volume string from the float window. Finally,
                            // when get_move_next_point filled right_volume, the chart's own mask
                            // gets the formatted volume.
                            string right_volume_string = update_float_window(key_down_result_move_next_datetime, hMx);
                            DateTime new_date = grid_mask.get_date_by_mouse_x(point_pos.X);
                            report_data data = grid_mask.new_request_report_data(child.core_chart.canvas, new_date, point.Y);
                            if (data != null) {
                                grid_mask.update_y_date_slider(data.slider_y_content);
                            }
                            if (right_volume_string != string.Empty) {
                                grid_mask.update_y_date_slider(right_volume_string);
                            }
                            if (!double.IsNaN(right_volume)) {
                                child.core_chart.canvas.mask.update_y_date_slider(Helpers.ConverVolumeToString(right_volume,child.core_chart.canvas.axis_y.unit_scale,child.core_chart.canvas.axis_y.get_max_value(), child.core_chart.canvas.axis_y.format_string,false));
                            }
                            string slider_x_content = "";
                            // Multi-day trend axes need the date in the x slider; single-day axes
                            // show only hours and minutes.
                            if (child.core_chart.canvas.axis_x.is_mulity_trend) {
                                slider_x_content = key_down_result_move_next_datetime.ToString("MM/dd HH:mm");
                            }
                            else {
                                slider_x_content = key_down_result_move_next_datetime.ToString("HH:mm");
                            }
                            grid_mask.update_x_date_slider(slider_x_content);
                            FloatWindowLocationUpdate(point_pos);
                            break;
                        }
                        else {//等于显示之前的，同Sync
                            // With the cross previously hidden, the first key press jumps to the
                            // last or first point like the unknown-time case. A chart without x
                            // scales aborts the handler before any event is raised.
                            if (child.core_chart.canvas.axis_x.get_scales().Count > 0) {
                                key_down_result_move_next_datetime = e.Key == Key.Left ? child.core_chart.canvas.main_series.GetLastTime() : child.core_chart.canvas.axis_x.get_scales().First();

                                Point point = child.core_chart.canvas.main_series.get_move_next_point(e.Key == Key.Left ? 1000 : -1000, key_down_cur_datetime, ref right_volume);

                                Point point_pos = child.core_chart.canvas.TranslatePoint(point, grid_mask);
                                e.Handled = true;
                                grid_mask.move_cross_and_star_location(point.X, point_pos.Y, false);
                                string right_volume_string = update_float_window(key_down_result_move_next_datetime, hMx);
                                DateTime new_date = grid_mask.get_date_by_mouse_x(point_pos.X);
                                report_data data = grid_mask.new_request_report_data(child.core_chart.canvas, new_date, point.Y);
                                if (data != null) {
                                    grid_mask.update_y_date_slider(data.slider_y_content);
                                }
                                if (right_volume_string != string.Empty) {
                                    grid_mask.update_y_date_slider(right_volume_string);
                                }
                                if (!double.IsNaN(right_volume))
                                {
                                    child.core_chart.canvas.mask.update_y_date_slider(Helpers.ConverVolumeToString(right_volume, child.core_chart.canvas.axis_y.unit_scale, child.core_chart.canvas.axis_y.get_max_value(), child.core_chart.canvas.axis_y.format_string, false));
                                }
                                string slider_x_content = "";
                                if (child.core_chart.canvas.axis_x.is_mulity_trend) {
                                    slider_x_content = key_down_result_move_next_datetime.ToString("MM/dd HH:mm");
                                }
                                else {
                                    slider_x_content = key_down_result_move_next_datetime.ToString("HH:mm");
                                }
                                grid_mask.update_x_date_slider(slider_x_content);
                                FloatWindowLocationUpdate(point_pos);
                                break;
                            }
                            else {
                                return;
                            }

                        }  
                    }
                }
                // If no chart was under the mouse, the target keeps its default value. Listeners
                // then receive the Year 1 sentinel for both times. Otherwise they get the
                // preceding time and the target under the trend period.
                if (_event_move_cross != null) {
                    if (key_down_result_move_next_datetime == new DateTime()) {
                        _event_move_cross(new DateTime(1, 1, 1), new DateTime(1, 1, 1), Periods.trend, false);
                    }
                    else {
                        _event_move_cross(get_pre_datetime(key_down_result_move_next_datetime), key_down_result_move_next_datetime, Periods.trend, false);
                    }
                }
            }
            else {
                // This condition always holds in this branch, since it is the else of the trend
                // test.
                if (is_visited_chart_is_trend == false) {//通知figure真正刷新总图
                    if (_chart_style_type == ChartGroupType.StyleMain_Candle) {
                        // The main candle style reads the current bar from the x slider text.
                        // convert_string_to_Datetime parses it, and unparseable text yields Year
                        // 1.
                        string table_time = get_cur_sel_date_by_slider_x();
                        key_down_cur_datetime = convert_string_to_Datetime(table_time);
                    }
                    else if (_chart_style_type == ChartGroupType.StyleTrendCandle) {
                        foreach (ChartWidget chart in chart_grid.Children) {
                            if (chart.IsVisible == true && chart.IsMouseOver) {
                                SecuritySeriesPack pack = chart.series_pack;
                                if (pack is CandleBasePack) {
                                    key_down_cur_datetime = (pack as CandleBasePack).ConvertMouseXToDateTime(grid_mask.mouse_x_value);
                                }
                            }
                        }
                    }
                    else {
                        if (summary_dictionary != null) {
                            summary_value key_down_summ = null;
                            // For other styles the summary time is used, except in trade_candle.
                            // That family falls back to the tick chart's HelpTime below when no
                            // year of 1970 or later was found.
                            if (dic_try_get_value(summary_dictionary, "时间", ref key_down_summ) && key_down_summ.date_time != null && family != chart_family.trade_candle) {
                                key_down_cur_datetime = key_down_summ.date_time.Value.AddSeconds(-key_down_summ.date_time.Value.Second);
                            }
                        }
                    }
                    if (family == chart_family.trade_candle && key_down_cur_datetime.Year < 1970 && chart_which_has_summary_reporter != null && chart_which_has_summary_reporter.series_pack is TradeTrendAndMaPack ) {
                        key_down_cur_datetime = (chart_which_has_summary_reporter.series_pack as TradeTrendAndMaPack).HelpTime;
                    }
                    DateTime key_down_result_move_next_datetime = new DateTime();//左右键盘move请求point前获取的当前datetime的下一个有效的datetime
                    // move_cross_and_star_with_offset runs for each visible chart visited until
                    // the loop breaks. Its last return value, -1, 0 or other, decides whether
                    // candle offsets shift.
                    foreach (ChartWidget chart in chart_grid.Children) {
                        if (chart.IsVisible == true) {
                            int move_direction = grid_mask.move_cross_and_star_with_offset(e.Key == Key.Left ? -1 : 1, true,key_down_cur_datetime);
                            if (extention.isChartMouseOver(chart) == false) {
                                // A summary-reporting candle chart not under the mouse has its
                                // offset shifted when the cross move reports -1 and the cross was
                                // already shown. This keeps it aligned with the chart being
                                // stepped.
                                if (chart.is_summary_reporter && move_direction == -1 && is_menu_set_show && chart.series_pack is CandleBasePack) {
                                    (chart.series_pack as CandleBasePack)?.move_offset(e.Key == Key.Left ? -1 : 1, false);
                                }
                            }
                            else {
                                _is_candle_key_down_left_or_right = true;
                                // An empty x axis ends the handler without marking the key handled
                                // or raising the event.
                                if (chart.core_chart.canvas.axis_x.get_scales().Count == 0) {
                                    return;
                                }
                                Point point;
                                Point point_pos;
                                if (is_menu_set_show) {//已经显示了十字光标，此时用左右键切换到下一个交易日，再请求point
                                    key_down_result_move_next_datetime = e.Key == Key.Left ? chart.core_chart.canvas.axis_x.get_pre_trade_date(key_down_cur_datetime) : chart.core_chart.canvas.axis_x.get_next_trade_date(key_down_cur_datetime);
                                    //处理原有十字光标左右键盘有偏差的问题
                                    if (e.Key == Key.Left &&
                                        chart.core_chart.canvas.axis_x.get_scales().First() == key_down_cur_datetime) {
                                        key_down_result_move_next_datetime = get_cache_date_time(key_down_cur_datetime, -1);
                                    }
                                    if (e.Key == Key.Right &&
                                        chart.core_chart.canvas.axis_x.get_scales().Last() == key_down_cur_datetime) {
                                        key_down_result_move_next_datetime = get_cache_date_time(key_down_cur_datetime, 1);
                                    }

                                    // Formula packs compute their own next point; all other packs
                                    // use the canvas's main series.
                                    if (chart.series_pack is CandleFormulaPack) {
                                        point = (chart.series_pack as CandleFormulaPack).get_move_next_point(e.Key == Key.Left ? -1 : 1, key_down_cur_datetime, ref right_volume);
                                    }
                                    else {
                                        point = chart.core_chart.canvas.main_series.get_move_next_point(e.Key == Key.Left ? -1 : 1, key_down_cur_datetime, ref right_volume);
                                    }
                                    point_pos = chart.core_chart.canvas.TranslatePoint(point, grid_mask);
                                }
                                else {
                                    // First press without a shown cross: Left lands on the last
                                    // scale and Right on the first. Resetting a -1 direction to 0
                                    // stops the offset shift at the end of this block.
                                    key_down_result_move_next_datetime = e.Key == Key.Left ? chart.core_chart.canvas.axis_x.get_scales().Last() : chart.core_chart.canvas.axis_x.get_scales().First();
                                    if (chart.series_pack is CandleFormulaPack) {
                                        point = (chart.series_pack as CandleFormulaPack).get_move_next_point(e.Key == Key.Left ? 1000 : -1000, key_down_cur_datetime, ref right_volume);
                                    }
                                    else {
                                        point = chart.core_chart.canvas.main_series.get_move_next_point(e.Key == Key.Left ? 1000 : -1000, key_down_cur_datetime, ref right_volume);
                                    }
                                    point_pos = chart.core_chart.canvas.TranslatePoint(point, grid_mask);
                                    if (move_direction == -1) {
                                        move_direction = 0;
                                    }
                                }
                                grid_mask.move_cross_and_star_location(point.X, point_pos.Y, false);
                                System.Windows.Point prev_mouse_position = Mouse.GetPosition(grid_mask);

                                // The float window is updated at the chart-space x of the new
                                // point. The navigation candle's summary is then rebuilt at that x
                                // and has its MA entries removed.
                                string right_volume_string = update_float_window(key_down_result_move_next_datetime, point.X);
                                if (_candle_navi != null && _candle_navi.series_pack is CandlePack) {
                                    List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_dic = (_candle_navi.series_pack as CandlePack).summary_from_position(point.X, 0);
                                    remove_ma_value(summary_dic, _candle_navi.series_pack as CandlePack);
                                }
                                string slider_x_content = "";
                                // Trade charts show seconds. Over-day periods show yyyyMMdd plus
                                // the current culture's day name; convert_string_to_Datetime later
                                // strips that name. Intraday periods show month, day, hours and
                                // minutes.
                                if (family == chart_family.trade_candle) {
                                    slider_x_content = key_down_result_move_next_datetime.ToString("HH:mm:ss");
                                }
                                else {
                                    if (chart.series_pack.candle_period.IsOverDay == true) {
                                        slider_x_content = key_down_result_move_next_datetime.ToString("yyyyMMdd");
                                        string d = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(key_down_result_move_next_datetime.DayOfWeek);
                                        slider_x_content += " " + d;
                                    }
                                    else {
                                        slider_x_content = key_down_result_move_next_datetime.ToString("MM-dd HH:mm");
                                    }
                                }
                                // Tick price and tick volume charts take their y slider text from
                                // the summary's "最新" and "单笔量" entries. These calls pass
                                // summary_dictionary without a null check.
                                if (chart.series_pack is TradeTrendAndMaPack) {
                                    Weldalio.Sdk.summary_value volume_summ = null;
                                    if (dic_try_get_value(summary_dictionary, "最新", ref volume_summ)) {
                                        string volume_string = volume_summ.string_value;
                                        grid_mask.update_y_date_slider(volume_string);
                                    }
                                }
                                else if (chart.series_pack is TradeVolumePack) {
                                    Weldalio.Sdk.summary_value volume_summ = null;
                                    if (dic_try_get_value(summary_dictionary, "单笔量", ref volume_summ)) {
                                        string volume_string = volume_summ.string_value;
                                        grid_mask.update_y_date_slider(volume_string);
                                    } 
                                }
                                grid_mask.update_x_date_slider(slider_x_content);
                                if (right_volume_string != string.Empty) {
                                    grid_mask.update_y_date_slider(right_volume_string);
                                }
                                // The report is requested by x index, not by date. is_day_type
                                // tells it whether the bars are over-day.
                                int x_index = grid_mask.get_cur_mouse_x_index(point_pos.X);
                                bool is_day_type = chart.series_pack.candle_period.IsOverDay;

                                report_data data = grid_mask.new_request_report_data_with_index(chart.core_chart.canvas, x_index, point.Y, is_day_type);
                                if (data != null) {
                                    // A volume from get_move_next_point goes to the chart's own
                                    // mask slider. Otherwise the report's text is written to the
                                    // group's y slider.
                                    if (!double.IsNaN(right_volume))
                                    {
                                        chart.core_chart.canvas.mask.update_y_date_slider(Helpers.ConverVolumeToString(right_volume, chart.core_chart.canvas.axis_y.unit_scale, chart.core_chart.canvas.axis_y.get_max_value(), chart.core_chart.canvas.axis_y.format_string, false));
                                    }
                                    else {
                                        grid_mask.update_y_date_slider(data.slider_y_content);
                                    }
                                }
                                // A -1 move direction also shifts the candle pack's offset one bar
                                // in the key's direction.
                                if (move_direction == -1 && chart.series_pack is CandleBasePack) {
                                    (chart.series_pack as CandleBasePack)?.move_offset(e.Key == Key.Left ? -1 : 1, false);
                                }
                                FloatWindowLocationUpdate(point_pos);
                                break;
                            }
                        }
                    }
                    e.Handled = true;
                    

                    // Listeners get the preceding time and the target together with the navigation
                    // candle's period. Without _candle_navi nothing is raised.
                    if (_event_move_cross != null && _candle_navi != null) {
                        _event_move_cross(get_pre_datetime(key_down_result_move_next_datetime), key_down_result_move_next_datetime, _candle_navi.series_pack.candle_period, false);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the cache key offset positions away from date_time, in the order the cache's
        /// Keys enumerate. date_time comes back unchanged when the cache is null, the key is
        /// missing or the key is first in the list.
        /// </summary>
        private DateTime get_cache_date_time(DateTime date_time,int offset) {
            
            try {
                if (chart_which_has_summary_reporter.series_pack.group_main_series_cache_dic != null &&
                    chart_which_has_summary_reporter.series_pack.group_main_series_cache_dic.ContainsKey(date_time)) {
                    var list = chart_which_has_summary_reporter.series_pack.group_main_series_cache_dic.Keys.ToList();
                    int index = list.IndexOf(date_time);
                    if (index > 0) {
                        // If index + offset leaves the list, or the summary chart is null, the
                        // exception is caught. date_time is then returned, so callers simply see
                        // no move.
                        return list[index + offset];
                    }
                }
            }
            catch (Exception) {
                return date_time;
            }
            return date_time;
        }

        /// <summary>
        /// Ctrl+wheel zooms like Up/Down. A positive Delta, for example 120, becomes PageUp, which
        /// equals Key.Prior in WPF, and zooms in. A negative Delta becomes PageDown (Key.Next) and
        /// zooms out. Without Ctrl the wheel is left unhandled.
        /// </summary>
        void on_mouse_wheel(object sender, MouseWheelEventArgs e)
        {
            Key key = e.Delta < 0 ? Key.PageDown : Key.PageUp;

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (key == Key.Prior)
                {
                    // Trend-type charts also change their day count, reported once under
                    // "trend_roll_remove" or "trend_roll_add". Candle charts only report their
                    // zoom action.
                    if (_family == chart_family.trend || _family == chart_family.trade_candle)
                    {
                        UIElement element = find_chart("分时");
                        if (element.IsVisible)
                        {
                            ChartWidget chartui = element as ChartWidget;
                            if (chartui.series_pack is TrendAndMaPack)
                            {
                                (chartui.series_pack as TrendAndMaPack).add_mulity_trend(1, chartui.core_chart.reduce_button);
                                WeldalioBratenor.Current.SendActionOnce(24897, "trend_roll_remove", PageNames.QuotationPage, BratenorInputDevice.shortcutkey, BratenorUserInput.shortcut_key, BratenorBurying.click, new string[] { "多日分时减少" });
                            }
                            else if (chartui.series_pack is TradeTrendAndMaPack)
                            {
                                (chartui.series_pack as TradeTrendAndMaPack).add_mulity_trend(1, chartui.core_chart.reduce_button);
                                WeldalioBratenor.Current.SendActionOnce(24897, "trend_roll_remove", PageNames.QuotationPage, BratenorInputDevice.shortcutkey, BratenorUserInput.shortcut_key, BratenorBurying.click, new string[] { "多日分时减少" });
                            }
                        }
                    }
                    else if (_family == chart_family.candle)
                    {
                        WeldalioBratenor.Current.SendActionOnce(24939, "candle_roll_small", PageNames.QuotationPage, BratenorInputDevice.blank, BratenorUserInput.shortcut_key, BratenorBurying.click, new string[] { "K线放大" });
                    }

                    foreach (IZoomable i in Weldalio.Sdk.Helpers.find_visual_children<IZoomable>(this)) {
                        i.zoom_in(menu_is_show_cross_line, get_cur_sel_date_by_slider_x());
                    }
                    e.Handled = true;
                }
                else if (key == Key.Next)
                {
                    if (_family == chart_family.trend || _family == chart_family.trade_candle)
                    {
                        UIElement element = find_chart("分时");
                        if (element.IsVisible)
                        {
                            ChartWidget chartui = element as ChartWidget;
                            if (chartui.series_pack is TrendAndMaPack)
                            {
                                (chartui.series_pack as TrendAndMaPack).add_mulity_trend(0, chartui.core_chart.add_button);
                                WeldalioBratenor.Current.SendActionOnce(24938, "trend_roll_add", PageNames.QuotationPage, BratenorInputDevice.shortcutkey, BratenorUserInput.shortcut_key, BratenorBurying.click, new string[] { "多日分时增加" });
                            }
                            else if (chartui.series_pack is TradeTrendAndMaPack) 
                            {
                                (chartui.series_pack as TradeTrendAndMaPack).add_mulity_trend(0, chartui.core_chart.add_button);
                                WeldalioBratenor.Current.SendActionOnce(24938, "trend_roll_add", PageNames.QuotationPage, BratenorInputDevice.shortcutkey, BratenorUserInput.shortcut_key, BratenorBurying.click,new string[] { "多日分时增加" });
                            }
                        }
                    }
                    else if (_family == chart_family.candle)
                    {
                        WeldalioBratenor.Current.SendActionOnce(24920, "candle_roll_big", PageNames.QuotationPage, BratenorInputDevice.blank, BratenorUserInput.shortcut_key, BratenorBurying.click, new string[] { "K线缩小" });
                    }

                    foreach (IZoomable i in Weldalio.Sdk.Helpers.find_visual_children<IZoomable>(this)) {
                        i.zoom_out(menu_is_show_cross_line, get_cur_sel_date_by_slider_x());
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// When the float box can move and the mouse has just gone onto it, nothing is reset. A
        /// fixed float box is hidden.
        /// </summary>
        void on_mouse_leave(object sender, MouseEventArgs e) {
            if (is_can_move_float == true) {
                if (summary_box.IsMouseOver == true) {
                    return;
                }
            }
            else {
                summary_box.Visibility = Visibility.Hidden;
            }
            if (this.IsVisible) {
                // The top bar and UI info are reset to the rightmost plot x, chart width minus
                // default_plot_margin_x, at y 0. This shows the latest values once the mouse is
                // gone.
                Point point = new Point(chart_grid.ActualWidth - Weldalio.Widgets.ChartCanvas.default_plot_margin_x, 0);//右边栏宽度
                IndexTopBarDataUpate(point, false);
                if (is_quotation_chart_group || chart_style_type == ChartGroupType.StyleTrendCandle) {
                    UpdateUiInfo(point);
                }
            }
            
        }
        /// <summary>
        /// 字符串转时间
        /// </summary>
        /// <param name="str_date">日期字符串</param>
        public DateTime convert_string_to_Datetime(string str_date) {
            // Returns DateTime(1, 1, 1) when the text cannot be parsed. This includes a null
            // string, because any exception is swallowed.
            try {
                if (family == chart_family.trade_candle) {
                    // Trade text has the form month-day hours:minutes:seconds. The part before the
                    // last colon gets candle_date_time's year prefixed and is parsed as
                    // "yyyy-MM-dd HH:mm". The two characters after the colon are added as seconds,
                    // or zero if they are not a number.
                    int index = str_date.LastIndexOf(":");
                    if (index > 0) {
                        string str = str_date.Substring(0, index);
                        str = candle_date_time.Year.ToString() + "-" + str;//有可能条件单需要查看历史日期            
                        DateTime new_date = DateTime.ParseExact(str, "yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                        string second_string = str_date.Substring(index + 1, 2);
                        int second = 0;
                        int.TryParse(second_string, out second);
                        new_date = new_date.AddSeconds(second);
                        return new_date;
                    }
                }
                else {

                    if (module_period.IsOverDay) {
                        // Over-day slider text may carry a day-name suffix after the date. When
                        // "星期" appears past the start, only the first 8 characters, yyyyMMdd, are
                        // parsed.
                        if (str_date.IndexOf("星期") > 0) {
                            str_date = str_date.Substring(0, 8);
                        }
                        return DateTime.ParseExact(str_date, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture); ;
                    }
                    else {
                        return DateTime.ParseExact(str_date, "yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                    }

                }
            }
            catch (System.Exception ) {
            }
            return new DateTime(1, 1, 1);
        }

        /// <summary>
        /// Reports whether the mouse lies outside chart_grid. The top 24 pixels count as outside
        /// except for mulity_trend groups.
        /// </summary>
        bool is_out_of_chart_grid(bool is_hide_cross = true) {
            System.Windows.Point point = System.Windows.Input.Mouse.GetPosition(chart_grid);
            int top_space = 24;
            if (_family == chart_family.mulity_trend) {
                top_space = 0;
            }
            // When outside, a fixed float box is hidden. With is_hide_cross, the mask's cross is
            // hidden too; hide_all runs once per visible chart.
            if (point.X < 0 || point.X > chart_grid.ActualWidth || point.Y < top_space || point.Y > chart_grid.ActualHeight) {
                if (is_can_move_float == false) {
                    summary_box.Visibility = Visibility.Hidden;
                }
                if (is_hide_cross == true) {
                    foreach (ChartWidget chart in chart_grid.Children) {
                        if (chart.IsVisible) {
                            grid_mask.hide_all();
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 更新其他页签有分时鼠标指向显示时间，故分时图的x轴信息通过此处赋值
        /// </summary>
        public void update_other_chart_axis(bool is_mulity_trend, int mulity_count, bool has_jihe) {
            // Copies the multi-day flag, day count and jihe flag to every visible chart's axis.
            // Charts on other tabs then map mouse x to trend times the same way.
            foreach (ChartWidget chart in chart_grid.Children) {
                if (chart.IsVisible) {
                    chart.series_pack.parent_canvas.axis_x.is_mulity_trend = is_mulity_trend;
                    chart.series_pack.parent_canvas.axis_x.mulity_count = mulity_count;
                    chart.series_pack.parent_canvas.has_jihe = has_jihe;

                }
            }
        }
       
        /// <summary>
        /// Unlike is_out_of_chart_grid, this takes the point from the caller. It also treats the
        /// right plot margin and the top 24 pixels as outside for every family.
        /// </summary>
        public bool is_out_chart_grid(Point point) {
            if (point.X < 0 || point.X > chart_grid.ActualWidth - Widgets.ChartCanvas.default_plot_margin_x || //修复全屏k线最右边缺80个像素问题
                point.Y < 24 || point.Y > chart_grid.ActualHeight) { //24位mask图的高度
                return true;
            }
            return false;
        }
    }
    
}
