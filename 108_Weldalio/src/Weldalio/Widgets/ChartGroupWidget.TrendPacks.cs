/*
 * Builds and configures the main charts of a chart group and keeps the security-name colour in
 * their title bars current. The family setter chooses a branch for the assigned chart_family. Some
 * branches only take a new group id from ChartGroupManager. The candle branch also wires rights
 * and self-stock events once. The money_effect, big_trade, offshore_funds, strength, invest and
 * zdjs branches each create a chart, bind it to grid_mask, load a named series pack, add it as the
 * main chart and make its canvas the mask's plot canvas. The Add*Pack methods fill _tick_navi,
 * _trend_navi or _candle_navi, register the series pack in the caller's GroupGather and mark that
 * chart as the summary reporter.
 */
using Weldalio.DataModel.Business;
using System;
using System.Linq;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Common;
using System.Windows;
using Weldalio.Sdk.Interface;
using Weldalio.UI;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    public partial class ChartGroupWidget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IBTSDateReplyed, ICancelDrawWarnLine, INewThemeColorChangedInterface, ISmallWindowConfig, ISmallWindowIndicatorConfig, IUSATradingStateSettable, ITempChartGroupForMultiPeriod
    {
        /// <summary>
        /// Gets a colour key for Security from Helpers.GetSelfStockBrushColorKey. It applies the
        /// key to the candle chart's top bar and security_name_lab only while the candle chart
        /// exists and is visible. It then sends the same key to the trend and tick title bars as a
        /// data update. It is reached through the change_color_ui delegate and through
        /// on_self_stock_changed.
        /// </summary>
        private void ChangeSecurityNameColor()
        {
            var color = Helpers.GetSelfStockBrushColorKey(Security);
            if (_candle_navi != null && _candle_navi.IsVisible)
            {
                _candle_navi.core_chart.top_bar.SetForegroundKey(color);
                security_name_lab.SetForegroundKey(color);

            }
            // Both entries carry only the colour, with a null value, SeriesMark.none and empty
            // strings. One args object is shared by the trend and tick title configs below.
            TitleBarDataNotifyEventArgs data = new TitleBarDataNotifyEventArgs();
            data.FieldDataDic.Add(QuoteFields.security_name, new Weldalio.Core.FieldValue(new summary_value(null, color, Weldalio.Sdk.SeriesMark.none, string.Empty, string.Empty, false)));
            data.FieldDataDic.Add(QuoteFields.full_code, new Weldalio.Core.FieldValue(new summary_value(null, color, Weldalio.Sdk.SeriesMark.none, string.Empty, string.Empty, false)));
            // In the big_f10 style the trend and tick titles are left as they are, and only the
            // candle recolouring above can happen.
            if (chart_style_type != ChartGroupType.big_f10)
            {
                if (_trend_navi != null && _trend_navi.IsVisible && _trend_navi.core_chart.titleConfig != null)
                {
                    _trend_navi.core_chart.titleConfig.ApplyData(null, data);

                }
                if (_tick_navi != null && _tick_navi.IsVisible && _tick_navi.core_chart.titleConfig != null)
                {
                    _tick_navi.core_chart.titleConfig.ApplyData(null, data);

                }
            }
        }

        /// <summary>
        /// Subscribed in the candle branch of the family setter. It passes the rights arguments
        /// unchanged to change_chu_quan_state_ex.
        /// </summary>
        private void on_right_changed(object sender, RightArgs e)
        {
            change_chu_quan_state_ex(e);
        }

        /// <summary>
        /// Recolours only while the candle chart is visible. Through this path the trend and tick
        /// titles are updated only in that case too.
        /// </summary>
        private void on_self_stock_changed(object sender, SelfStockChangedEventArgs e)
        {
            if (_candle_navi != null && _candle_navi.IsVisible)
            {
                ChangeSecurityNameColor();
            }
        }

        #region i_chartfamilysettable
        /// <summary>
        /// The setter does not compare against the previous value, so each assignment runs its
        /// branch again. For most families that means a new group id. For the chart-building
        /// families it means another ChartWidget and another add_main_chart call.
        /// </summary>
        public chart_family family
        {
            get
            {
                return _family;
            }
            set
            {
                _family = value;
                // A trend family is a newly opened chart group, so it gets a fresh group id
                // and the toolbar is adjusted.
                if (this._family == chart_family.trend)//表示这是一个新开的表格，这个时候需要调整工具栏按钮
                {
                    // Only the trend_ma_danmu style adds the danmaku button. Other trend styles
                    // only get the new group id.
                    this.group_id = ChartGroupManager.get_instance().get_new_group_id();
                    if (_chart_style_type == ChartGroupType.trend_ma_danmu)
                    {
                        add_danmaku_button();
                    }

                }
                else if (this._family == chart_family.candle)
                {
                    group_id = ChartGroupManager.get_instance().get_new_group_id();//取得一个表格组的数字
                    // Points the toggle panel's list button at list_toggle when the group becomes
                    // a candle family.
                    toggle_panel.list_toggle_btn = list_toggle;//修改当前的表格族为交易支持功能表格族
                    // These handlers are attached only while is_first_init_family is true;
                    // it is cleared at the end of the setter, so setting the family again does not
                    // attach duplicates.
                    if (is_first_init_family)
                    {
                        // Rights changes are forwarded to the adjustment state handler while this
                        // widget is loaded.
                        Weldalio.Sdk.RightManager.instance.notifyrightchanged += on_right_changed;
                        // Skips the event while _is_sizechanged_request is false, when either new
                        // dimension is 0, for big_f10, or when the width change plus the height
                        // change is 4 or less. For example, 800x600 to 802x601 gives 2+1=3 and is
                        // skipped, while 800x600 to 810x600 gives 10. In that case RestartDataFeed
                        // runs on each visible ChartWidget under chart_grid.
                        this.SizeChanged += (sender, e) =>
                        {
                            if (_is_sizechanged_request == false
                            || e.NewSize.Width == 0 || e.NewSize.Height == 0
                            || (Math.Abs(e.NewSize.Width - e.PreviousSize.Width)
                            + Math.Abs(e.NewSize.Height - e.PreviousSize.Height)) <= 4
                            || _chart_style_type == ChartGroupType.big_f10)
                            {
                                return;
                            }
                            foreach (var item in Helpers.find_visual_children<ChartWidget>(chart_grid).Where(item => item.IsVisible))
                            {
                                item.RestartDataFeed();
                            }
                        };
                        NewProtocol.SelfStock.SelfStockChanged += on_self_stock_changed;
                        // Removing each handler before adding it keeps exactly one subscription
                        // across repeated Loaded events. Removing a delegate that is not attached
                        // has no effect. Because the handlers are method groups on this instance,
                        // -= matches the handler attached earlier.
                        this.Loaded += (sender, e) =>
                        {
                            Weldalio.Sdk.RightManager.instance.notifyrightchanged -= on_right_changed;
                            Weldalio.Sdk.RightManager.instance.notifyrightchanged += on_right_changed;
                            NewProtocol.SelfStock.SelfStockChanged -= on_self_stock_changed;
                            NewProtocol.SelfStock.SelfStockChanged += on_self_stock_changed;
                        };
                        // Detaches both handlers, so rights and self-stock changes no longer reach
                        // the widget while it is unloaded. Loaded re-attaches them.
                        this.Unloaded += (sender, e) =>
                        {
                            Weldalio.Sdk.RightManager.instance.notifyrightchanged -= on_right_changed;
                            NewProtocol.SelfStock.SelfStockChanged -= on_self_stock_changed;
                        };
                    }
                }
                else if (this._family == chart_family.business_pie)
                {
                    // For business_pie, only a new group id is taken here and no chart is created.
                    group_id = ChartGroupManager.get_instance().get_new_group_id();//取得一个表格组的数字
                }
                else if (this._family == chart_family.track_analy)
                {
                    // Same as business_pie: only a new group id is taken for track_analy.
                    group_id = ChartGroupManager.get_instance().get_new_group_id();//取得一个表格组的数字
                }
                else if (this._family == chart_family.money_effect)
                {
                    //表示这是一个新开的表单图表族
                    _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                    // The chart is bound to grid_mask before its series pack is set. Like the
                    // other chart-building branches, it passes false and -1 where the Add*Pack
                    // methods pass true and this.group_id.
                    _trend_navi.set_mask(grid_mask);
                    _trend_navi.set_series_pack("money_effect_pack", chart_family.trend, false, -1, BasicChartType.index);
                    _trend_navi.core_chart.top_bar.Visibility = Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = Visibility.Collapsed;
                    if (this._family == chart_family.money_effect)
                    {
                        grid_mask.crossline_type = cross_line_type.money_effect;

                    }
                    // Shows the mask layer once the crossline type is set. The chart's own top bar
                    // and panel were collapsed above.
                    grid_mask.Visibility = Visibility.Visible;
                    _trend_navi.is_summary_reporter = false;
                    // Layout for money_effect: minimum width 200, horizontal plot margin 35, the
                    // secondary axis on the left, and ForOffShoreFunds display on both y axes.
                    _trend_navi.core_chart.canvas.MinWidth = 200;
                    _trend_navi.core_chart.canvas.plot_margin_x = 35;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.axis_ya_on_left;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_y.show_type = AxisYType.ForOffShoreFunds;
                    _trend_navi.core_chart.canvas.axis_ya.show_type = AxisYType.ForOffShoreFunds;
                    // Every branch here registers its chart under the "TrendAndMaPack" key,
                    // whatever pack name it loaded. The mask's plot canvas is then pointed at this
                    // chart's canvas.
                    add_main_chart("TrendAndMaPack", _trend_navi, WidgetGroups.Number04, null, true, false, false);
                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;
                }
                else if (this._family == chart_family.big_trade)
                {
                    //表示这是一个新开的表单图表族
                    _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                    // big_trade does not set grid_mask.crossline_type, so the mask keeps whatever
                    // crossline type it already had.
                    _trend_navi.set_mask(grid_mask);
                    _trend_navi.set_series_pack("BigTradePack", chart_family.trend, false, -1, BasicChartType.index);
                    _trend_navi.core_chart.top_bar.Visibility = Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = Visibility.Collapsed;
                    grid_mask.Visibility = Visibility.Visible;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.MinWidth = 200;
                    // big_trade uses a horizontal margin of 55, wider than the 35 of money_effect
                    // and offshore_funds, and hides the secondary y axis.
                    _trend_navi.core_chart.canvas.plot_margin_x = 55;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.hide_axis_ya;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                    add_main_chart("TrendAndMaPack", _trend_navi, WidgetGroups.Number04, null, true, false, false);
                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;
                }
                else if (this._family == chart_family.offshore_funds)
                {
                    //表示这是一个新开的表单图表族
                    _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                    // offshore_funds sets its own crossline type and hides the secondary y axis.
                    // It does not set the ForOffShoreFunds show_type that money_effect uses.
                    _trend_navi.set_mask(grid_mask);
                    _trend_navi.set_series_pack("offshore_funds_pack", chart_family.trend, false, -1, BasicChartType.index);
                    _trend_navi.core_chart.top_bar.Visibility = Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = Visibility.Collapsed;
                    this.grid_mask.crossline_type = cross_line_type.offshore_funds;
                    grid_mask.Visibility = Visibility.Visible;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.MinWidth = 200;
                    _trend_navi.core_chart.canvas.plot_margin_x = 35;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.hide_axis_ya;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                    add_main_chart("TrendAndMaPack", _trend_navi, WidgetGroups.Number04, null, true, false, false);
                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;

                }
                else if (this._family == chart_family.strength)
                {
                    //表示这是一个新开的表单图表族
                    _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                    _trend_navi.set_mask(grid_mask);
                    // Unlike the three branches above, which pass trend, this series pack
                    // receives the current family.
                    _trend_navi.set_series_pack("StrengthPack", _family, false, -1, BasicChartType.index);
                    _trend_navi.core_chart.top_bar.Visibility = Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = Visibility.Collapsed;
                    this.grid_mask.crossline_type = cross_line_type.strength;
                    grid_mask.Visibility = Visibility.Visible;
                    // strength sets only the vertical margin and the primary axis label mode.
                    // MinWidth, the horizontal margin and the secondary axis stay at the chart's
                    // defaults.
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    add_main_chart("TrendAndMaPack", _trend_navi, WidgetGroups.Number04, null, true, false, false);
                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;

                }
                else if (this._family == chart_family.invest)
                {
                    //表示这是一个新开的表单图表族
                    _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                    _trend_navi.set_mask(grid_mask);
                    // Like strength, the invest pack receives the current family. Unlike strength,
                    // it also sets the secondary axis label mode.
                    _trend_navi.set_series_pack("InvestPack", _family, false, -1, BasicChartType.index);
                    _trend_navi.core_chart.top_bar.Visibility = Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = Visibility.Collapsed;
                    this.grid_mask.crossline_type = cross_line_type.invest;
                    grid_mask.Visibility = Visibility.Visible;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                    add_main_chart("TrendAndMaPack", _trend_navi, WidgetGroups.Number04, null, true, false, false);
                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;

                }
                else if (this._family == chart_family.zdjs)
                {
                    //表示这是一个新开的表单图表族
                    _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                    _trend_navi.set_mask(grid_mask);
                    // zdjs passes its own family to the pack but uses the normal crossline type.
                    _trend_navi.set_series_pack("ZDJSPack", _family, false, -1, BasicChartType.index);
                    _trend_navi.core_chart.top_bar.Visibility = Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = Visibility.Collapsed;
                    this.grid_mask.crossline_type = cross_line_type.normal;
                    grid_mask.Visibility = Visibility.Visible;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                    add_main_chart("TrendAndMaPack", _trend_navi, WidgetGroups.Number04, null, true, false, false);
                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;
                }
                // Runs after every branch, including families with no branch, and only then clears
                // is_first_init_family. If the first assignment is not candle, a later candle
                // assignment attaches none of the handlers above.
                this.auto_set_the_time_axis_display();
                is_first_init_family = false;
            }
        }
        #endregion

        #region private functions

        /// <summary>
        /// Creates the tick chart and links it to this group's id. Its zoom buttons raise synthetic
        /// Up and Down key presses on the widget, so zooming runs through the widget's keyboard
        /// handling. It builds the title bar that ChangeSecurityNameColor updates. The pack is set
        /// only as gather.main_serise and not added to all_other_serise.
        /// </summary>
        public void AddTickPack(GroupGather gather)
        {
            _tick_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
            _tick_navi.set_mask(grid_mask);
            _tick_navi.set_series_pack("TickPack", this._family, true, this.group_id, BasicChartType.main_trend_candle);
            // The tooltips name the arrow keys that these buttons simulate.
            _tick_navi.core_chart.add_button.ToolTip = "放大Tick图(↑)";
            _tick_navi.core_chart.reduce_button.ToolTip = "缩小Tick图(↓)";

            _tick_navi.core_chart.add_button.MouseLeftButtonDown += ((sender, e) =>
            {
                // The cross-line menu flag is cleared before zooming, so the raised key press runs
                // with the cross line off.
                if (menu_is_show_cross_line)
                {
                    menu_is_show_cross_line = false;
                }
                // WPF requires RoutedEvent to be set before RaiseEvent. The timestamp is 0, and
                // the input source comes from the clicked button.
                KeyEventArgs key_event = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(_tick_navi.core_chart.add_button), 0, Key.Up)
                {
                    RoutedEvent = UIElement.KeyDownEvent,
                };
                base.RaiseEvent(key_event);
                // Marks the click handled, so it does not keep routing to parent elements.
                e.Handled = true;
            });

            _tick_navi.core_chart.reduce_button.MouseLeftButtonDown += ((sender, e) =>
            {
                if (menu_is_show_cross_line)
                {
                    menu_is_show_cross_line = false;
                }
                KeyEventArgs key_event = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(_tick_navi.core_chart.reduce_button), 0, Key.Down)
                {
                    RoutedEvent = UIElement.KeyDownEvent,
                };
                base.RaiseEvent(key_event);
                e.Handled = true;
            });

            _tick_navi.core_chart.refresh_button.MouseLeftButtonDown += ((sender, e) =>
            {
                // Resets every IZoomable under the whole widget, not only the tick chart. It then
                // has the TickPack handle a reply for the current Security again.
                foreach (IZoomable item in Helpers.find_visual_children<IZoomable>(this))
                {
                    item.zoom_reset();
                }
                (_tick_navi.series_pack as TickPack).on_replied(Security, false);
                e.Handled = true;
            });
            this.AddMainChart("TickPack", _tick_navi, true, false, false);
            // One TitleBarConfig object serves as both the top bar content and titleConfig.
            // Updates applied through titleConfig therefore appear in the visible bar.
            TitleBarConfig titleBarConfig = new TitleBarConfig();
            titleBarConfig.FieldConfigList = TitleConfigStyle.normal_trend;
            _tick_navi.core_chart.top_bar.Content = titleBarConfig;
            _tick_navi.core_chart.titleConfig = titleBarConfig;
            gather.main_serise = _tick_navi.series_pack;
            _tick_navi.core_chart.canvas.info_mine_bar_layout_type = InfoMineBarLayoutType.tick;
            _tick_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
            _tick_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
            // Marks the tick chart as the chart that reports summary data and records it in
            // chart_which_has_summary_reporter.
            _tick_navi.is_summary_reporter = true;
            this.chart_which_has_summary_reporter = _tick_navi;
            // Any earlier handler from this widget is removed first, so only one stays attached.
            command_delegate_class.change_color_ui -= new change_color_ui(ChangeSecurityNameColor);
            command_delegate_class.change_color_ui += new change_color_ui(ChangeSecurityNameColor);


        }

        /// <summary>
        /// Builds the trend chart for the before-and-after pack. The same indictorskeys key is used
        /// for the series pack and for the main-chart registration. Unlike AddTrendMaPack and
        /// AddTickPack, it does not subscribe ChangeSecurityNameColor to change_color_ui.
        /// </summary>
        public void AddUSABeforeAndAfterTrendPack(GroupGather gather)
        {
            _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
            _trend_navi.set_mask(grid_mask);
            _trend_navi.set_series_pack(indictorskeys.USABeforeAndAfterTrendPack, _family, true, this.group_id, BasicChartType.main_trend_candle);
            this.AddMainChart(indictorskeys.USABeforeAndAfterTrendPack, _trend_navi, true, false, false);
            this.AddUSABeforeAndAfterTitleBar(_trend_navi);
            gather.main_serise = _trend_navi.series_pack;
            // The pack is both the gather's main series and one of its other series, the same as
            // in the other trend methods.
            gather.all_other_serise.Add(_trend_navi.series_pack);
            _trend_navi.core_chart.canvas.info_mine_bar_layout_type = InfoMineBarLayoutType.trend;
            _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
            _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
            // Thicker grid lines on the primary y axis, as in the other trend methods.
            _trend_navi.core_chart.canvas.axis_y.if_need_thick_grid_line = true;
            _trend_navi.is_summary_reporter = true;
            this.chart_which_has_summary_reporter = _trend_navi;



        }
        /// <summary>
        /// Chooses the chart type from _chart_style_type. trend_ma_multi_period gets mulit_period
        /// plus the period menu wiring, trend_ma_danmu gets main_trend_with_danmaku, and any other
        /// style gets main_trend_candle.
        /// </summary>
        public void AddTrendMaPack(GroupGather gather)
        {
            _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
            _trend_navi.set_mask(grid_mask);

            if (_chart_style_type == ChartGroupType.trend_ma_multi_period)
            {
                _trend_navi.set_series_pack(indictorskeys.TrendAndMaPack, this._family, true, this.group_id, BasicChartType.mulit_period);
                // Runs before the period menu opens. The is_setting_period_combobox flag makes
                // SelectionChanged ignore the selection made here, so opening the menu does not
                // change the period.
                _trend_navi.core_chart.cb_period_menu.PreviewMouseDown += (sender, e) =>
                {
                    is_setting_period_combobox = true;
                    _trend_navi.core_chart.CheckListBox();
                    if (!Security.Market.IsHasSecondPeriodChinaFutures())
                    {
                        foreach (var item in _trend_navi.core_chart.cb_period_menu.Items)
                        {
                            // Items whose Tag is not a Period are left visible. Second-based
                            // periods are collapsed only when the market has none.
                            if ((item as ComboBoxItem).Tag is Period period && period.IsSecond)
                            {
                                (item as ComboBoxItem).Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                    // Pre-selects the trend period in the menu while the guard flag is still set.
                    set_sel_period_by_peiod(_trend_navi.core_chart.cb_period_menu, Periods.trend);
                    is_setting_period_combobox = false;

                };
                _trend_navi.core_chart.cb_period_menu.SelectionChanged += ((sender, e) =>
                {
                    // Skips programmatic changes made during PreviewMouseDown, as well as a
                    // cleared selection.
                    if (is_setting_period_combobox || _trend_navi.core_chart.cb_period_menu.SelectedItem == null)
                    {
                        return;
                    }
                    // The Tag of a chosen item is cast straight to Period and applied. Focus is
                    // then flagged to return to the chart group.
                    set_period_by_period((Period)(_trend_navi.core_chart.cb_period_menu.SelectedItem as ComboBoxItem).Tag);
                    this.foucs_return_to_chart_group = true;
                });
                toggle_panel.is_mutil_period = true;
            }
            else if (_chart_style_type == ChartGroupType.trend_ma_danmu)
            {
                _trend_navi.set_series_pack("TrendAndMaPack", this._family, true, this.group_id, BasicChartType.main_trend_with_danmaku);

            }
            else
            {
                _trend_navi.set_series_pack("TrendAndMaPack", this._family, true, this.group_id, BasicChartType.main_trend_candle);
            }

            // This is the only Add*Pack method here that passes true as the last AddMainChart
            // argument.
            this.AddMainChart("TrendAndMaPack", _trend_navi, true, false, true);
            // The chart's settings button is hidden for this pack only.
            _trend_navi.core_chart.set_button.Visibility = Visibility.Collapsed;
            this.AddTrendChartTitleBar(_trend_navi);
            gather.main_serise = _trend_navi.series_pack;
            gather.all_other_serise.Add(_trend_navi.series_pack);
            _trend_navi.core_chart.canvas.info_mine_bar_layout_type = InfoMineBarLayoutType.trend;
            _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
            _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
            _trend_navi.core_chart.canvas.axis_y.if_need_thick_grid_line = true;
            _trend_navi.is_summary_reporter = true;
            chart_which_has_summary_reporter = _trend_navi;

            // A delegate built from the same instance method compares equal to one created
            // earlier. So this removal also detaches a subscription added by AddTickPack, and only
            // one remains.
            command_delegate_class.change_color_ui -= new change_color_ui(ChangeSecurityNameColor);
            command_delegate_class.change_color_ui += new change_color_ui(ChangeSecurityNameColor);

            // Position and resting order requests are wired only when the special config is on,
            // the page or style qualifies, and this is a trend group outside the futures
            // small window.
            if (Helpers.GetSpecialConfig(Functions.showcurrentandfuturesIndexesandposition, false))
            {
                // The page or style check is needed in addition to the special config.
                // IsFuturesSmallWindow and the current family are checked inside it.
                if (page_name == QuotationLayoutKeys.IndexFuture || chart_style_type == ChartGroupType.trend_ma_multi_period || chart_style_type == ChartGroupType.big_f10)
                {
                    if (!IsFuturesSmallWindow && family == chart_family.trend)
                    {
                        // Position and resting requests are re-sent when the y-axis range changes
                        // and when the chart is resized. The resize lambda cannot be detached
                        // later.
                        _trend_navi.core_chart.canvas.axis_y.RangeChanged += RequestPositionAndResting;
                        _trend_navi.SizeChanged += (sender, e) =>
                        {
                            RequestPositionAndResting();
                        };
                    }
                }
            }

        }
        /// <summary>
        /// Loads the TradeTrendAndMaPack but registers it under the "TrendAndMaPack" key. It adds
        /// an 8-pixel bottom margin to the top panel and uses the normal info-mine bar layout.
        /// </summary>
        public void AddTradeTrendAndMaPack(GroupGather gather)
        {
            _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
            _trend_navi.set_mask(grid_mask);
            _trend_navi.set_series_pack(indictorskeys.TradeTrendAndMaPack, _family, true, this.group_id, BasicChartType.main_trend_candle);
            this.AddMainChart("TrendAndMaPack", _trend_navi, true, false, false);
            this.AddTrendChartTitleBar(_trend_navi);
            gather.main_serise = _trend_navi.series_pack;
            gather.all_other_serise.Add(_trend_navi.series_pack);
            _trend_navi.core_chart.top_panel.Margin = new Thickness(0, 0, 0, 8);
            _trend_navi.core_chart.canvas.info_mine_bar_layout_type = InfoMineBarLayoutType.normal;
            _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
            _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
            _trend_navi.core_chart.canvas.axis_y.if_need_thick_grid_line = true;
            _trend_navi.is_summary_reporter = true;
            this.chart_which_has_summary_reporter = _trend_navi;

        }

        /// <summary>
        /// Expects _candle_navi to exist already, because it is not created here. The period menu
        /// is wired the same way as in the multi-period trend chart, but it pre-selects
        /// module_period instead of the trend period. Rights handling is then added through
        /// addChufuquanHandle.
        /// </summary>
        void AddMultiPeriodCandlePack()
        {
            _candle_navi.set_series_pack("CandlePack", _family, true, this.group_id, BasicChartType.mulit_period);
            _candle_navi.core_chart.cb_period_menu.PreviewMouseDown += (sender, e) =>
            {
                is_setting_period_combobox = true;
                _candle_navi.core_chart.CheckListBox();
                if (!Security.Market.IsHasSecondPeriodChinaFutures())
                {
                    foreach (var item in _candle_navi.core_chart.cb_period_menu.Items)
                    {
                        if ((item as ComboBoxItem).Tag is Period period && period.IsSecond)
                        {
                            (item as ComboBoxItem).Visibility = Visibility.Collapsed;
                        }
                    }
                }
                // module_period is pre-selected, so the candle menu opens on the group's current
                // candle period.
                set_sel_period_by_peiod(_candle_navi.core_chart.cb_period_menu, this.module_period);
                is_setting_period_combobox = false;

            };
            _candle_navi.core_chart.cb_period_menu.SelectionChanged += ((sender, e) =>
            {
                if (is_setting_period_combobox || _candle_navi.core_chart.cb_period_menu.SelectedItem == null)
                {
                    return;
                }
                set_period_by_period((Period)(_candle_navi.core_chart.cb_period_menu.SelectedItem as ComboBoxItem).Tag);
                this.foucs_return_to_chart_group = true;
            });
            // Sets the toggle panel's is_mutil_period flag, as the multi-period trend branch does,
            // before the rights handling is added.
            toggle_panel.is_mutil_period = true;
            this.addChufuquanHandle();
        }
        #endregion
    }
}
