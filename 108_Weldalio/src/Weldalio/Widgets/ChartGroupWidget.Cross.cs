/*
 * Sets up the chart group for the quotation page, keeps its cross line in step across charts,
 * docks or floats the summary box, and requests futures position and resting-order data. The
 * is_quotation_chart_group setter shows buttons for the current chart family and then calls
 * init_main_candle_serise. That method reads the page's saved indicator list from personal_center,
 * sets the visible toggle buttons through TurnBtnContent, and picks the candle main series. Cross
 * movement enters through move_to_datetime or datetime_axis_unloaded_location and reaches
 * move_cross_to_datetime. That method turns times into x positions with the find_relative_mouse_x
 * helpers, moves grid_mask's cross, and refreshes each visible chart's top bar or summary. The
 * futures methods all check a special config flag first, then send subscribe or cancel commands
 * through the future helper console command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    public partial class ChartGroupWidget : Weldalio.Sdk.ModuleModel.Widget, Weldalio.Sdk.ModuleModel.IChartGroup, Weldalio.Sdk.ModuleModel.ISecuritySettable, Weldalio.Sdk.IChartGroupConfigurable, Weldalio.Sdk.IChartFamilySettable, Weldalio.Sdk.ModuleModel.IRelativeSecurityType,
                         Weldalio.Sdk.ModuleModel.IPeriodSettable, Weldalio.Sdk.ModuleModel.i_zoominable, Weldalio.Sdk.ModuleModel.i_can_selecteable, Weldalio.Sdk.ModuleModel.IStatisticConfigurable, Weldalio.Sdk.ModuleModel.i_set_dock_grid,
                         Weldalio.Sdk.i_jeton_control_setable, Weldalio.Sdk.ModuleModel.IChangeTrendCanldeSettable, Weldalio.Sdk.ModuleModel.IFunctionSettable, Weldalio.Sdk.ModuleModel.IDoubleClick, Weldalio.Sdk.i_indictorKeys_settable,
                         Weldalio.Sdk.ITradeInterface, Weldalio.Sdk.ModuleModel.IHistroyCharting, Weldalio.Sdk.ModuleModel.IDateTimeConfigurable, Weldalio.Sdk.IBTSDateReplyed, Weldalio.Sdk.ICancelDrawWarnLine, Weldalio.UI.INewThemeColorChangedInterface,Weldalio.Sdk.Interface.ISmallWindowConfig, Weldalio.Sdk.Interface.ISmallWindowIndicatorConfig,Weldalio.Sdk.ModuleModel.IUSATradingStateSettable, Weldalio.Sdk.ModuleModel.ITempChartGroupForMultiPeriod
    {
        #region IWindowDataSetable
        /// <summary>
        /// Setting this shows the quotation-only buttons for the current family and then applies
        /// the saved indicators again. A candle group set to false returns early, so it calls
        /// init_main_candle_serise only when its style is PersonalizedCandle.
        /// </summary>
        public bool is_quotation_chart_group
        {
            get { return _is_quotation_chart_group; }
            set
            {
                _is_quotation_chart_group = value;
                // For the trend family the group also keeps the add_mulity_trend delegate, read
                // from the trend navigator's pack taken as TrendAndMaPack.
                if (value && family == Weldalio.Sdk.chart_family.trend)
                {
                    _trend_navi.core_chart.add_button.Visibility = System.Windows.Visibility.Visible;
                    _trend_navi.core_chart.reduce_button.Visibility = System.Windows.Visibility.Visible;
                    _trend_navi.core_chart.refresh_button.Visibility = System.Windows.Visibility.Visible;
                    _trend_navi.core_chart.set_button.Visibility = System.Windows.Visibility.Visible;
                    add_mulity_trend = (_trend_navi.series_pack as TrendAndMaPack).add_mulity_trend;
                }
                // Tick charts get the add, reduce and refresh buttons, but not the settings button
                // that trend and candle charts show.
                if(family == Weldalio.Sdk.chart_family.tick)
                {
                    if (value)
                    {
                        _tick_navi.core_chart.add_button.Visibility = System.Windows.Visibility.Visible;
                        _tick_navi.core_chart.reduce_button.Visibility = System.Windows.Visibility.Visible;
                        _tick_navi.core_chart.refresh_button.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else if (family == Weldalio.Sdk.chart_family.candle)
                {
                    if (value)
                    {
                        // Candle buttons are changed only when a candle navigator exists. The
                        // CandlePack is also flagged with IsInQuotationPage.
                        if (_candle_navi != null)
                        {
                            _candle_navi.core_chart.lock_zoom_button.Visibility = System.Windows.Visibility.Visible;
                            _candle_navi.core_chart.clear_data_button.Visibility = System.Windows.Visibility.Visible;
                            _candle_navi.core_chart.chufuquan_button.Visibility = System.Windows.Visibility.Visible;
                            _candle_navi.core_chart.add_button.Visibility = System.Windows.Visibility.Visible;
                            _candle_navi.core_chart.reduce_button.Visibility = System.Windows.Visibility.Visible;
                            _candle_navi.core_chart.refresh_button.Visibility = System.Windows.Visibility.Visible;
                            (_candle_navi.series_pack as CandlePack).IsInQuotationPage = true;
                            _candle_navi.core_chart.set_button.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                    else
                    {
                        // Leaving quotation mode: once a cross-move handler has been assigned,
                        // every visible toggle whose label is MA, in either its English or
                        // localized form, is checked again.
                        if(_event_move_cross != null)
                        {
                            foreach (UIElement element in toggle_panel.Children)
                            {
                                if (element is Weldalio.CompositeControl.IconToggleButton && (element as Weldalio.CompositeControl.IconToggleButton).Visibility == Visibility.Visible)
                                {
                                    string content = (element as Weldalio.CompositeControl.IconToggleButton).Content.ToString();
                                    if (content == "MA" || content == "均线")
                                    {
                                        (element as Weldalio.CompositeControl.IconToggleButton).IsChecked = true;
                                    }
                                }
                            }
                        }
                        // In the false branch only a PersonalizedCandle group applies its saved
                        // layout. The return after it keeps the shared call below from running for
                        // other candle groups.
                        if(_chart_style_type == Weldalio.Sdk.ChartGroupType.PersonalizedCandle)
                        {
                            init_main_candle_serise();
                        }
                        return;
                    }
                }
                else if (value && _trend_navi != null)//分时走势图
                {
                    (_trend_navi.series_pack as TrendAndMaPack).is_in_quotation_page = true;
                }
                // This line runs for the trend, tick and other families with either value, and for
                // the candle family only when the value is true.
                init_main_candle_serise();
            }
        }

        /// <summary>
        /// 初始化主图,只针对行情图组，个性化图组
        /// </summary>
        private void init_main_candle_serise()
        {
            // is_first_init is true while this method sets the toggles and goes back to false at
            // its end.
            string btn_content = "";
            is_first_init = true;
            // Each family has its own saved layout key: trend_index, tick_index, or candle_index
            // for every other family.
            if (family == Weldalio.Sdk.chart_family.trend)
            {
                btn_content = Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "trend_index");
            }
            else if (family == Weldalio.Sdk.chart_family.tick)
            {
                btn_content = Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "tick_index");
            }
            else
            {
                btn_content = Weldalio.Sdk.personal_center.instance.GetLayoutValue(page_name, "candle_index");
            }
            List<string> list_main_content = new List<string>();
            // The saved value is a comma-separated list of internal indicator keys. For example,
            // "MA,MACD" gives two entries, and each entry is matched against normalized button
            // labels.
            string[] temp_list = btn_content.Split(',');
            // First pass: every visible toggle whose normalized label equals a saved key gets
            // checked. For candle charts, the matching main-chart overlays are collected as well.
            for (int k = 0; k < temp_list.Length; k++)
            {
                foreach (UIElement element in toggle_panel.Children)
                {
                    if (element is Weldalio.CompositeControl.IconToggleButton && (element as Weldalio.CompositeControl.IconToggleButton).Visibility == Visibility.Visible)
                    {
                        string temp_content = (element as Weldalio.CompositeControl.IconToggleButton).Content.ToString();
                        string true_content = temp_content;
                        true_content = TurnBtnContent(temp_content);
                        if (temp_list[k].Equals(true_content))
                        {
                            // A failure while setting IsChecked is swallowed so the scan goes on
                            // to the next button.
                            try
                            {
                                (element as System.Windows.Controls.Primitives.ToggleButton).IsChecked = true;
                            }
                            catch
                            { }
                            if (family == Weldalio.Sdk.chart_family.candle)
                            {
                                // Only these keys can become the candle main series. Any other
                                // matched key is checked but not collected.
                                if (true_content == "MA" || true_content == "BOLL" || true_content == "EXPMA" || true_content == "BBI"
                                    || true_content == "9zhuan" || true_content == "ENE" || true_content == "DKX" || true_content == "OBV" || true_content == "资金仓位" || true_content == "神奇五线谱")
                                {
                                    // The raw button label is stored, not the normalized key,
                                    // because it is compared with pack_name further down.
                                    list_main_content.Add(temp_content);
                                }
                            }
                        }
                    }
                }
            }
            // Second pass: every visible toggle whose key is not in the saved list is unchecked.
            // After both passes the visible toggles match the layout, and hidden toggles are left
            // as they were.
            foreach (UIElement element in toggle_panel.Children)
            {
                if (element is Weldalio.CompositeControl.IconToggleButton && (element as Weldalio.CompositeControl.IconToggleButton).Visibility == Visibility.Visible)
                {
                    string temp_content = (element as Weldalio.CompositeControl.IconToggleButton).Content.ToString();
                    string true_content = temp_content;
                    true_content = TurnBtnContent(temp_content);
                    bool is_can_break = false;
                    for (int k = 0; k < temp_list.Length; k++)
                    {
                        if (temp_list[k].Equals(true_content))
                        {
                            is_can_break = true;
                        }
                    }
                    if (!is_can_break)
                    {
                        (element as System.Windows.Controls.Primitives.ToggleButton).IsChecked = false;
                    }
                }
            }
            if (family == Weldalio.Sdk.chart_family.candle)
            {
                // If several collected labels match a main series, the last match wins, because
                // temp_pack is overwritten on each hit. If nothing matches, cur_show_pack is set
                // to null. This branch expects _candle_navi to be set.
                bool is_has_corresponding_serise = false;
                SecuritySeriesPack temp_pack = null;
                foreach (string content in list_main_content)
                {
                    foreach (SecuritySeriesPack pack in (_candle_navi.series_pack as CandlePack).AllMainSerise)
                    {
                        if (content == pack.pack_name)
                        {
                            is_has_corresponding_serise = true;
                            temp_pack = pack;
                        }
                    }
                }
                if (is_has_corresponding_serise)
                {
                    (_candle_navi.series_pack as CandlePack).cur_show_pack = temp_pack as CandleBasePack;
                }
                else
                {
                    (_candle_navi.series_pack as CandlePack).cur_show_pack = null;
                }
            }
            is_first_init = false;
        }
        /// <summary>
        /// Maps a toggle button's display label to the key used in saved layouts. For example,
        /// "W&amp;R" becomes "WR" and "L2-资金仓位" becomes "资金仓位". Any label not listed here is
        /// returned unchanged.
        /// </summary>
        public string TurnBtnContent(string str)
        {
            string true_content = str;
            if(str == "W&R")
            {
                true_content = "WR";
            }
            else if (str == "成交量")
            {
                true_content = "volume";
            }
            else if (str == "成交额")
            {
                true_content = "amount";
            }
            else if (str == "主力")
            {
                true_content = "zhuli";
            }
            else if (str == "持仓量")
            {
                true_content = "position";
            }
            else if (str == "牛熊线")
            {
                true_content = "BBI";
            }
            else if (str == "神奇九转")
            {
                true_content = "9zhuan";
            }
            else if (str == "多空线")
            {
                true_content = "DKX";
            }
            else if (str == "L2-资金抄底")
            {
                true_content = "资金抄底";
            }
            else if (str == "L2-资金仓位")
            {
                true_content = "资金仓位";
            }
            return true_content;
        }
        /// <summary>
        /// Setting true while the group is visible makes each visible ChartWidget under chart_grid
        /// restart its data feed. Setting false only stores the flag.
        /// </summary>
        public bool is_sizechanged_request
        {
            get
            {
                return _is_sizechanged_request;
            }
            set
            {
                _is_sizechanged_request = value;
                if (value && this.IsVisible)
                {
                    foreach (ChartWidget widget in Weldalio.Sdk.Helpers.find_visual_children<ChartWidget>(this.chart_grid).Where(item => item.IsVisible))
                    {
                        widget.RestartDataFeed();
                    }
                }
            }
        }
        /// <summary>
        /// Without a candle navigator the getter returns an empty string and the setter does
        /// nothing.
        /// </summary>
        public string CurrentAttachedViceIndicator
        {
            get
            {
                if (_candle_navi == null)
                    return "";
                return _currentViceIndicator;
            }
            set
            {
                if (_candle_navi == null)
                    return;
                _currentViceIndicator = value;
                // Every non-main toggle is unchecked first, then the ones whose label equals the
                // value are checked. A value matching no label leaves them all unchecked.
                foreach (Weldalio.CompositeControl.IconToggleButton item in list_all_not_main_toggle_btn)
                {
                    item.IsChecked = false;
                    if (value == item.Content.ToString())
                    {
                        item.IsChecked = true;
                    }
                }
            }
        }
        /// <summary>
        /// Each assignment creates the floating super-trade panel if needed and adds it to the dock
        /// grid once. Nothing happens until _dock_grid exists.
        /// </summary>
        public bool is_show_supertrade
        {
            set
            {
                if (_dock_grid == null)
                {
                    return;
                }
                if (superTrade == null)
                {
                    superTrade = new FloatSuperTrade();
                }
                if(!_dock_grid.Children.Contains(superTrade))
                {
                    _dock_grid.Children.Add(superTrade);

                }
            }
        }
        public bool is_can_move_float
        {
            get { return _is_can_move_float; }
            set
            {
                //只有当值发生变化时，才重设
                if (_dock_grid == null || _is_can_move_float == value)
                    return;
       
                // Floating: the summary box moves from root_grid into the dock grid and spans all
                // of its columns. Its left margin grows by the widths of the columns before its
                // own column, so it keeps the same x position. For example, a box in column 2 with
                // columns of width 100 and 150 before it gets 250 added.
                if (value)
                {
                    root_grid.Children.Remove(summary_box);
                    if (!_dock_grid.Children.Contains(summary_box))
                    {
                        _dock_grid.Children.Add(summary_box);
                        if(this.root_grid.IsVisible ==false)
                        {
                            // The box is hidden when it is moved while the chart area itself is
                            // not visible.
                            summary_box.Visibility = Visibility.Hidden;
                        }
                    }
                    System.Windows.Controls.Grid.SetColumnSpan(summary_box, _dock_grid.ColumnDefinitions.Count);
                    double left = 0;
                    int column = System.Windows.Controls.Grid.GetColumn(summary_box);
                    for (int i = 0; i < column; ++i)
                    {
                        var cur_column_define = _dock_grid.ColumnDefinitions[i];
                        left += cur_column_define.ActualWidth;
                    }
                    summary_box.Margin = new System.Windows.Thickness(summary_box.Margin.Left + left, summary_box.Margin.Top, summary_box.Margin.Right, summary_box.Margin.Bottom);
                    // The float-window reset flag is raised and a drag handler is attached, so the
                    // box can be moved.
                    is_need_rest_float_window = true;
                    summary_box.AddMoveHandle();
                }
                else
                {
                    // Docking back: the box goes into root_grid again with single row and column
                    // spans and a fixed 58,40 margin, and its drag handler is removed.
                    _dock_grid.Children.Remove(summary_box);
                    if (!root_grid.Children.Contains(summary_box))
                    {
                        root_grid.Children.Add(summary_box);
                    }                    
                    System.Windows.Controls.Grid.SetColumnSpan(summary_box, 1);
                    System.Windows.Controls.Grid.SetRowSpan(summary_box, 1);
                    summary_box.Margin = new System.Windows.Thickness(58, 40, 0, 0);

                    summary_box.RemoveMoveHander();
                }
                // The flag is stored only after the box has moved, so the early return above
                // compares against where the box actually is.
                this._is_can_move_float = value;
            }
        }
        /// <summary>
        /// Only PersonalizedCandle is passed on, to the first CandlePack in chart_grid. Other
        /// values are just stored.
        /// </summary>
        public Weldalio.Sdk.ChartGroupType chart_style_type
        {
            get
            {
                return _chart_style_type;
            }
            set
            {
                _chart_style_type = value;
                if(value == Weldalio.Sdk.ChartGroupType.PersonalizedCandle)
                {
                    foreach (ChartWidget chart in chart_grid.Children)
                    {
                        if (chart != null)
                        {
                            if (chart.series_pack is CandlePack)
                            {
                                (chart.series_pack as CandlePack).parent_chart_style_type = value;
                                break;
                            }
                        }
                    }
                }
            }
        }
        #region IChartGroup
        /// <summary>
        /// Shows or collapses the top panel of every chart in the grid except the summary-reporter
        /// chart.
        /// </summary>
        public bool is_show_deputy_bar
        {
            set
            {
                foreach (ChartWidget chart in chart_grid.Children)
                {
                    if (chart != null)
                    {
                        if (chart.is_summary_reporter == false)
                        {
                            chart.core_chart.top_panel.Visibility = value == true ? Visibility.Visible : Visibility.Collapsed;
                        }
                    }
                }
            }
        }
        public bool is_drag_cross
        {
            set
            {
                foreach (ChartWidget chart in chart_grid.Children)
                {
                    if (chart != null)
                    {
                        grid_mask.set_cross_line_style();
                    }
                }
            }
        }
        /// <summary>
        /// The data goes to the trend navigator only when its pack is a BigTradePack. Otherwise it
        /// is dropped.
        /// </summary>
        public List<KeyValuePair<DateTime, double>> big_trade_series_data
        {
            set
            {
                if (_trend_navi != null && _trend_navi.series_pack is BigTradePack)
                {
                    (_trend_navi.series_pack as BigTradePack).big_trade_series_data = value;
                }
            }
        }
        /// <summary>
        /// The getter returns the shown main series name, or an empty string when there is no
        /// candle navigator or no shown pack.
        /// </summary>
        public string main_index_name
        {
            get
            {
                if (_candle_navi == null)
                    return "";
                var pack = (_candle_navi.series_pack as CandlePack).cur_show_pack;
                if (pack == null)
                    return "";
                return pack.pack_name;
            }
            // The setter selects the first main series whose pack_name equals the value. An
            // unknown name leaves the current selection as it is.
            set
            {
                if (_candle_navi == null)
                    return;
                foreach (SecuritySeriesPack p in (_candle_navi.series_pack as CandlePack).AllMainSerise)
                {
                    if (value == p.pack_name)
                    {
                        (_candle_navi.series_pack as CandlePack).cur_show_pack = p as CandleBasePack;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// The getter joins the Names of checked toggles, each followed by a comma. For example,
        /// checked MA and VOL give "MA,VOL,".
        /// </summary>
        public string select_index_name
        {
            get
            {
                string temp_name = "";
                foreach (var toggle_view in list_toggle)
                {
                    if (toggle_view.IsChecked.Value)
                    {
                        temp_name += toggle_view.Name + ",";
                    }
                }
                return temp_name;
            }
            // The setter checks only visible toggles named in the list and unchecks every other
            // toggle, hidden ones included.
            set
            {
                List<string> list_value = value.Split(',').ToList();
                foreach (var toggle_view in list_toggle)
                {
                    if (toggle_view.Visibility == Visibility.Visible && list_value.Contains(toggle_view.Name))//可见时
                    {
                        toggle_view.IsChecked = true;
                    }
                    else
                    {
                        toggle_view.IsChecked = false;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Reading this always gives Nothing. Only the setter acts, and which branch runs depends
        /// on the function value.
        /// </summary>
        public Weldalio.Sdk.ModuleModel.weldalio_function weldalio_func
        {
            get
            {
                return Sdk.ModuleModel.weldalio_function.Nothing;
            }
            set
            {
                if (value == Sdk.ModuleModel.weldalio_function.trend)//设置分时走势图
                {
                    // This compares enum order: styles at or below Quotation use the main trend
                    // title fields, and any later style uses the multi-trend fields.
                    title_trend_config.FieldConfigList = chart_style_type <= Weldalio.Sdk.ChartGroupType.Quotation ? TitleConfigStyle.main_trend : TitleConfigStyle.mulit_trend;
                }
                else if (value == Sdk.ModuleModel.weldalio_function.trend_for_trade)
                {
                    // Trade trend mode shows the trend buttons and keeps the pack's
                    // add_mulity_trend delegate when the pack is a TradeTrendAndMaPack.
                    _trend_navi.core_chart.add_button.Visibility = System.Windows.Visibility.Visible;
                    _trend_navi.core_chart.reduce_button.Visibility = System.Windows.Visibility.Visible;
                    _trend_navi.core_chart.refresh_button.Visibility = System.Windows.Visibility.Visible;
                    if (_trend_navi.series_pack is TradeTrendAndMaPack)
                    {
                        add_mulity_trend = (_trend_navi.series_pack as TradeTrendAndMaPack).add_mulity_trend;
                    }
                }
                else if (value == Sdk.ModuleModel.weldalio_function.exit_left_line)//撤销K线 
                {
                    // Cancelling the K-line drawing sets DataFromGarvitia on the candle pack, when
                    // that pack is a CandlePack.
                    CandlePack candlePack = this._candle_navi.series_pack as CandlePack;
       
                    if (candlePack != null)
                    {
                        candlePack.DataFromGarvitia = true;
                    }
                }
                else if (value == Sdk.ModuleModel.weldalio_function.exit_left_line_vertical)//撤销垂直线
                {
                    // Cancelling the vertical line lets the trend series draw its path again.
                    TrendAndMaPack candlePack = this._trend_navi.series_pack as TrendAndMaPack;
                    if (candlePack != null)
                    {
                        candlePack.trend_series.IsCanDrawPath = true;
                    }
                }
            }
        }
        public Weldalio.Sdk.ModuleModel.delegate_change_trend_candle Change_Trend_Candle
        {
            set { _change_trend_candle = value; }
        }
        /// <summary>
        /// The stored cross-move handler is what is_quotation_chart_group checks before it
        /// re-checks the MA toggles.
        /// </summary>
        public Weldalio.Sdk.ModuleModel.delegate_move_cross event_move_cross
        {
            set { _event_move_cross = value; }
        }
        public Weldalio.Sdk.ModuleModel.delegate_show_hide_cross event_show_hide_cross
        {
            set { _event_show_hide_cross = value; }
        }
        /// <summary>
        /// Public entry for cross movement. It passes its arguments straight to
        /// move_cross_to_datetime.
        /// </summary>
        public void move_to_datetime(DateTime start_time, DateTime end_time, Weldalio.Core.Period mouse_over_pack_period, bool can_equal)
        {                                           
            move_cross_to_datetime(start_time, end_time, mouse_over_pack_period,can_equal);        
        }
        /// <summary>
        /// Uses the chart_grid of the widget passed in, taken as ChartGroupWidget, together with
        /// this group's grid_mask. The cross x moves by offset, then the first visible chart's
        /// canvas supplies report data for time. That data is applied to the mask and the floating
        /// window is moved to the new mouse point.
        /// </summary>
        public void move_to_offsetY(Sdk.ModuleModel.Widget widget, double offset,DateTime time)
        {
            replied_updatefloat(new Point(grid_mask.mouse_x_value, grid_mask.mouse_y_value));
            summary_box.Visibility = Visibility.Visible;
            grid_mask.move_cross_x_by_position(offset);
            foreach (ChartWidget chart in (widget as ChartGroupWidget).chart_grid.Children)
            {
                if (chart != null)
                {
                    if (chart.IsVisible)
                    {
                        var result = grid_mask.new_request_report_data(chart.core_chart.canvas, time, offset);
                        result.apply(grid_mask);
                        FloatWindowLocationUpdate(new Point(grid_mask.mouse_x_value, grid_mask.mouse_y_value), new Point(0, 0));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// can_location is true only while this method runs. With day-period candle data already on
        /// a visible quotation chart, the cross moves at once. Otherwise the move is stored as the
        /// LocationCross callback of the first CandlePack, for that pack to invoke later.
        /// </summary>
        public void datetime_axis_unloaded_location(DateTime value)
        {
            menu_is_show_cross_line = true;
            can_location = true;
            if (_candle_navi.IsVisible && !grid_mask.main_grid_plot_canvas.axis_x.is_empty() && _candle_navi.series_pack is CandlePack &&
                (_candle_navi.series_pack as CandlePack).family == Weldalio.Sdk.chart_family.candle && is_quotation_chart_group && module_period == Weldalio.Core.Periods.day)//如果当前有数据且是日线，则直接执行如下
            {
                move_cross_to_datetime(value, value, Weldalio.Core.Periods.day, true);
                can_location = false;
                return;
            }
            foreach (ChartWidget chart in chart_grid.Children)
            {
                if (chart != null)
                {
                    if (chart.series_pack is CandlePack)
                    {
                        (chart.series_pack as CandlePack).LocationCross = () =>  //否则等待数据加载完再执行
                        {
                            move_cross_to_datetime(value, value, Weldalio.Core.Periods.day, true);
                        };
                        break;
                    }
                }
            }
            can_location = false;
        }

        /// <summary>
        /// Each visible chart's first auction_series works out its current date and time from the
        /// given x position.
        /// </summary>
        public void SyncFollowMouse(Point Position)
        {
            foreach (ChartWidget chart in chart_grid.Children)
            {
                if (chart != null)
                {
                    if (chart.IsVisible)
                    {
                        (chart.core_chart.canvas.serieses.Where(s => s is auction_series).FirstOrDefault() as auction_series).CalculateCurDateTimeByRatioX(Position.X, false);
                    }
                }
            }
        }
        /// <summary>
        /// Turns a time range into cross positions using the first visible chart, then refreshes
        /// the summaries of all visible charts for the end time.
        /// </summary>
        private void move_cross_to_datetime(DateTime start, DateTime end, Weldalio.Core.Period mouse_over_pack_period,bool can_equal = false)
        {
            //request xy               
            double _start_x_value = 0.0;
            double _end_x_value = 0.0;

            // Only the first visible chart decides the positions. The break at the end of this
            // block stops the scan.
            foreach (ChartWidget widget in chart_grid.Children)
            {
                if (widget != null)
                {
                    if (widget.IsVisible == true)
                    {
                        #region 委托未处理 合成一
                        // A start or end in year 1 hides all cross lines. Year 2 moves the cross
                        // to -99. Both return before any summaries are refreshed.
                        if (start.Year == 1 || end.Year == 1)
                        {
                            grid_mask.hide_all();
                            return;
                        }
                        if (start.Year == 2 || end.Year == 2)
                        {
                            grid_mask.move_cross_y(-99, -99, -1);
                            return;
                        }
                        // On day-or-longer candle packs both times are cut down to their date. For
                        // example, 14:30 on a day becomes midnight, so bars match by date alone.
                        var end_is_day_pack = widget.series_pack is CandleBasePack && widget.series_pack.candle_period.IsOverDay;
                        if (end_is_day_pack)
                        {
                            //判断当前k线是否是日K统一只比较到日期
                            start = new DateTime(start.Year, start.Month, start.Day);
                            end = new DateTime(end.Year, end.Month, end.Day);
                        }

                        _start_x_value = 0.0;
                        _end_x_value = 0.0;
                        int another_start_index = -1;
                        // Minute chart hovered while a day chart is shown: both positions come
                        // from the end date.
                        if (!mouse_over_pack_period.IsOverDay && end_is_day_pack)//鼠标悬浮在分钟线上，当前显示日线                        
                        {
                            _start_x_value = find_relative_mouse_x(end, grid_mask, true);
                            _end_x_value = find_relative_mouse_x(end, grid_mask, true);
                        }
                        else if (mouse_over_pack_period.IsOverDay && !end_is_day_pack)//鼠标悬浮在日线上，当前显示分钟线
                        {
                            _start_x_value = find_relative_mouse_x_over_day_start(start, grid_mask);
                            _end_x_value = find_relative_mouse_x_over_day_end(end, grid_mask);
                        }
                        else//完整的时间信息
                        {
                            _start_x_value = find_relative_mouse_x(start, grid_mask,can_equal);
                            _end_x_value = find_relative_mouse_x(end, grid_mask, true);
                            // On trend packs, a start that is found with no end position stretches
                            // the end to the right edge of the plot area.
                            if (_start_x_value >= 0 && _end_x_value == -1 && widget.series_pack is TrendBasePack)//对结束位置进行修正
                            {
                                Rect rect = grid_mask.main_grid_plot_canvas.plot_area;
                                _end_x_value = rect.Right;
                            }
                            // When both positions are equal, the index of the next axis date after
                            // start is passed on, so move_cross_y can use a later bar.
                            if (_start_x_value == _end_x_value)//如果结束点位置没有时间则向下找一个时间
                            {
                                another_start_index = grid_mask.main_grid_plot_canvas.axis_x.get_next_date_big_than_this(start, can_equal);
                            }
                        }
                        // A TickScatter group with neither position found and no later index hides
                        // the cross and the summary box.
                        if (_start_x_value < 0 && _end_x_value < 0 && another_start_index==-1 && chart_style_type == Weldalio.Sdk.ChartGroupType.TickScatter)
                        {
                            grid_mask.hide_all();
                            summary_box.Visibility = Visibility.Hidden;
                            return;
                        }
                        else
                        {
                            grid_mask.move_cross_y(_start_x_value, _end_x_value, another_start_index);
                        }
                        break;
                        #endregion
                    }
                }
            }

            // Second pass: each visible chart except volume charts updates its top bar or summary
            // for the end time or end x.
            foreach (ChartWidget child in chart_grid.Children)
            {
                if (child != null)
                {
                    if (child.IsVisible == true && !(child.series_pack is VolumePack))
                    {
                        if (child.series_pack is TrendAndMaPack)
                        {
                            (child.series_pack as TrendAndMaPack).UpdateTopBarInfo(end);
                        }
                        else if (child.series_pack is CandlePack)
                        {
                            // Candle summaries use the current mouse y over grid_mask together
                            // with the end x, and MA values are then removed from the result.
                            var pos = Mouse.GetPosition(grid_mask);
                            var value_se_list = (child.series_pack as CandlePack).summary_from_position(_end_x_value, pos.Y, false);
                            value_se_list = remove_ma_value(value_se_list, child.series_pack as CandlePack);
                        }
                        else if (child.series_pack is TickPack)
                        {
                            (child.series_pack as TickPack).UpdateTopBarInfo(end);
                        }
                        else
                        {
                            // Other candle-family packs are looked up by time, and the remaining
                            // packs are looked up by x position.
                            List<KeyValuePair<string, Weldalio.Sdk.summary_value>> list_summary = new List<KeyValuePair<string, Sdk.summary_value>>(); ;
                            //child的周期是日期线向下找最近的
                            if (child.series_pack.family == Weldalio.Sdk.chart_family.candle)
                            {
                                list_summary = child.summary_from_position(end);
                            }
                            else
                            {
                                list_summary = child.summary_from_position(_end_x_value);
                            }
                            update_chart_Widget_ui(child, list_summary);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the x of the first axis date after time, or at time when equality is allowed. If
        /// no such date exists, it falls back to the previous trade date, and it returns -1 if
        /// neither exists.
        /// </summary>
        public double find_relative_mouse_x(DateTime time, chart_grid_mask mask, bool is_can_equal)
        {
            int hover_index = mask.main_grid_plot_canvas.axis_x.get_next_date_big_than_this(time, is_can_equal);
            if (hover_index != -1)
            {
                return mask.get_cur_mouse_x_by_index(hover_index, false);
            }
            else
            {
                int pre_day_index = mask.main_grid_plot_canvas.axis_x.get_pre_trade_date_index(time);
                if (pre_day_index != -1)
                {
                    return mask.get_cur_mouse_x_by_index(pre_day_index, false);
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the x of the bar right after the last bar on time's date. If that date is absent
        /// or its last bar is the final bar on the axis, it returns -1; for example, with 10 bars
        /// and a last bar at index 9 the result is -1.
        /// </summary>
        public double find_relative_mouse_x_over_day_start(DateTime time, chart_grid_mask mask)
        {
            int hover_index = mask.main_grid_plot_canvas.axis_x.get_same_date_end(time);
            if (hover_index != -1)
            {
                int count = mask.main_grid_plot_canvas.axis_x.get_count();
                if (hover_index + 1 <= count - 1)
                {
                    return mask.get_cur_mouse_x_by_index(hover_index + 1, false);
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the x of the last bar on time's date, or -1 when that date is not on the axis.
        /// </summary>
        public double find_relative_mouse_x_over_day_end(DateTime time, chart_grid_mask mask)
        {
            int hover_index = mask.main_grid_plot_canvas.axis_x.get_same_date_end(time);
            if (hover_index != -1)
            {
                return mask.get_cur_mouse_x_by_index(hover_index, false);
            }
            return -1;
        }//find_relative_mouse_x_over_day_end
        #endregion
        #region 持仓和挂单
        /// <summary>
        /// Does nothing unless the position-and-resting-info feature is on. The cost line and both
        /// position boxes are hidden. Resting and stop lines are cleared, their boxes are removed
        /// from root_grid, and the lists are emptied so the next refresh starts fresh.
        /// </summary>
        private void HidePositionRestingBox()
        {
            if (!Weldalio.Sdk.Helpers.GetSpecialConfig(Sdk.Functions.FuturePositionAndRestInfo_show))
            {
                return;
            }
            if (quamevikPosMask != null)
            {
                quamevikPosMask.HideCostPosLine();
            }
            longPositionBox.Visibility = Visibility.Hidden;
            shortPositionBox.Visibility = Visibility.Hidden;
            if (quamevikPosMask != null)
            {
                quamevikPosMask.ClearRestingLine();
            }
            foreach (var item in restingBoxList)
            {
                this.root_grid.Children.Remove(item);
            }
            restingBoxList.Clear();

            if (quamevikPosMask != null)
            {
                quamevikPosMask.ClearStopLine();
            }
            foreach (var item in stopBoxList)
            {
                this.root_grid.Children.Remove(item);
            }
            stopBoxList.Clear();
        }

        /// <summary>
        /// Runs only for the index-future page or futures or personalized candle styles outside the
        /// futures small window, and only for trend or candle charts. The security must be valid
        /// and allowed for this order type. It then sends a RefreshCostRest Card request with
        /// market and code to the main window.
        /// </summary>
        public void RequestPositionAndResting()
        {
            if (!Weldalio.Sdk.Helpers.GetSpecialConfig(Sdk.Functions.FuturePositionAndRestInfo_show))
            {
                return;
            }
            if ((page_name == Weldalio.Core.QuotationLayoutKeys.IndexFuture || chart_style_type == Weldalio.Sdk.ChartGroupType.FuturesCandle || chart_style_type == Weldalio.Sdk.ChartGroupType.PersonalizedCandle) && !IsFuturesSmallWindow)
            {
                if (family == Weldalio.Sdk.chart_family.trend || family == Weldalio.Sdk.chart_family.candle)
                {
                    Weldalio.Core.Security security;
                    if (!Weldalio.Core.Security.IsNullOrBad(Security) && !Weldalio.Sdk.FutureHelper.IsForbidQuamevikOrder(Security, out security))
                    {
                        Weldalio.Sdk.FutureHelperCommandArg arg = new Weldalio.Sdk.FutureHelperCommandArg();
                        arg.CommandType = Weldalio.Sdk.FutureCommandType.RefreshCostRest;
                        arg.MessageType = Weldalio.Sdk.CommandMessageType.Card;
                        arg.MessageArg = new object[] { Security.Market.ToString(), Security.Code.ToString() };
                        Weldalio.Sdk.ConsoleCommands.future_helper_command.command.Execute(arg, System.Windows.Application.Current.MainWindow);
                    }
                }
            }
        }

        /// <summary>
        /// Under the same page, style and window check, this sends a CancelSub request for the
        /// given security. It has no family or validity checks.
        /// </summary>
        private void StopPositionAndResting(Weldalio.Core.Security security)
        {
            if (!Weldalio.Sdk.Helpers.GetSpecialConfig(Sdk.Functions.FuturePositionAndRestInfo_show))
            {
                return;
            }
            if ((page_name == Weldalio.Core.QuotationLayoutKeys.IndexFuture || chart_style_type == Weldalio.Sdk.ChartGroupType.FuturesCandle || chart_style_type == Weldalio.Sdk.ChartGroupType.PersonalizedCandle) && !IsFuturesSmallWindow)
            {
                Weldalio.Sdk.FutureHelperCommandArg arg = new Weldalio.Sdk.FutureHelperCommandArg();
                arg.CommandType = Weldalio.Sdk.FutureCommandType.RefreshCostRest;
                arg.MessageType = Weldalio.Sdk.CommandMessageType.CancelSub;
                arg.MessageArg = new object[] { security.Market.ToString(), security.Code.ToString() };
                Weldalio.Sdk.ConsoleCommands.future_helper_command.command.Execute(arg, System.Windows.Application.Current.MainWindow);
            }
        }
        #endregion
    }
}
