/*
 * Builds and configures the chart widgets of a chart group. The family setter either gives one
 * navigation chart a series pack, mask and layout chosen by family, or wires event handlers for
 * the double-series family. The Add methods create the trend charts and set up the candle chart,
 * record their series packs in a GroupGather, and hook up period combo boxes and toolbar buttons.
 * ChangeSecurityNameColor is the shared recolouring path, reached from self-stock UI changes and
 * the colour UI command. The fields _trend_navi, _candle_navi, grid_mask and group_id are shared
 * by these methods, and the candle methods need _candle_navi to exist before they run.
 */
using System.Linq;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Core;
namespace Module.Charting
{
    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable,
        IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting , IDateTimeConfigurable , IWeekEventListenerNode
    {
        private void ChangeSecurityNameColor()
        {
            // Derives one brush key from the current security, so every element recoloured below
            // uses the same colour.
            var color_brush_key = Helpers.GetSelfStockBrushColorKey(security);
            // The candle top bar and name label are recoloured only while the candle chart exists
            // and is visible; a hidden candle chart keeps its old colour until the next call.
            if (_candle_navi != null && _candle_navi.IsVisible)
            {
                _candle_navi.core_chart.top_bar.SetForegroundKey(color_brush_key);
                security_name_lab.SetForegroundKey(color_brush_key);
            }


            // The title bar takes the colour through its data notification args: each field
            // carries a summary_value with no value and only the brush key, so only the colour of
            // the name and full code is affected.
            TitleBarDataNotifyEventArgs e = new TitleBarDataNotifyEventArgs();
            e.FieldDataDic.Add(QuoteFields.security_name, new FieldValue( new summary_value(null,color_brush_key)));
            e.FieldDataDic.Add(QuoteFields.full_code, new FieldValue( new summary_value(null, color_brush_key)));
            // For the Trade_Trend_Candle style the trend title bar is left as it is, and only the
            // candle parts above can have been recoloured.
            if ((chart_style_type != ChartGroupType.Trade_Trend_Candle))
            {
                // Applied only when the trend chart is visible and has a title configuration, so a
                // null titleConfig is skipped.
                if (_trend_navi != null && _trend_navi.IsVisible && _trend_navi.core_chart.titleConfig != null)
                {
                    _trend_navi.core_chart.titleConfig.ApplyData(null, e);
                }
                return;
            }
        }

        /// <summary>
        /// Forwards every RightManager rights notification unchanged to change_chu_quan_state_ex.
        /// </summary>
        private void OnRightChanged(object sender, RightArgs e)
        {
            change_chu_quan_state_ex(e);
        }

        /// <summary>
        /// Recomputes the name colour on each self-stock UI change, since the colour key comes from
        /// GetSelfStockBrushColorKey.
        /// </summary>
        private void OnSelfStockChangedUi(SelfStock sender, SelfStockSecuritiesDataPack e)
        {
            ChangeSecurityNameColor();
        }
        /// <summary>
        /// 根据Family样式，添加默认body、工具栏的字体大小颜色，添加初始化连接数据等。
        /// </summary>
        public chart_family family
        {
            get
            {
                return _family;
            }
            set
            {
                // The field is stored first because the branches below read _family, and the
                // strength and invest branches pass the family getter on to set_series_pack.
                _family = value;

                // none, double_serial_family and history_chart each take a fresh group id from the
                // ChartGroupManager singleton; the single-chart families further down keep the
                // current group_id.
                if (_family == chart_family.none)
                {
                    group_id = ChartGroupManager.get_instance().get_new_group_id();
                    // Relies on the ChartGroupType enum order: every style up to and including
                    // Mulit_Period_With_Candle gets the danmaku button.
                    if (_chart_style_type <= ChartGroupType.Mulit_Period_With_Candle)
                    {
                        add_danmaku_button();
                    }

                }
                else if (_family == chart_family.double_serial_family)
                {

                    group_id = ChartGroupManager.get_instance().get_new_group_id();
                    // Gives the toggle panel a reference to list_toggle as its list toggle button.
                    toggle_panel.list_toggle_btn = list_toggle;
                    // Handlers are wired only while is_first_init_family is true; the setter
                    // clears that flag at its end on every assignment, so a later assignment of
                    // this family does not subscribe them again.
                    if (is_first_init_family)
                    {
                        RightManager.instance.notifyrightchanged += OnRightChanged;
                        // On resize, every visible ChartWidget inside chart_grid restarts its data
                        // feed, but only when _is_sizechanged_request is set; otherwise size
                        // changes are ignored.
                        this.SizeChanged += (object sender, SizeChangedEventArgs e) =>
                            {
                                if (!_is_sizechanged_request)
                                {
                                    return;
                                }
                                var items = from item in chart_grid.find_visual_children<ChartWidget>()
                                            where item.IsVisible
                                            select item;

                                foreach (var item in items)
                                {
                                    item.RestartDataFeed();
                                }
                            };

                        DataService.Current.Provider.selfstock.changed_ui += OnSelfStockChangedUi;
                        // Loaded removes each handler before adding it, so reloading the widget
                        // leaves exactly one subscription to each.
                        this.Loaded += (object sender, RoutedEventArgs e) =>
                            {
                                RightManager.instance.notifyrightchanged -= OnRightChanged;
                                RightManager.instance.notifyrightchanged += OnRightChanged;
                                DataService.Current.Provider.selfstock.changed_ui -= OnSelfStockChangedUi;
                                DataService.Current.Provider.selfstock.changed_ui += OnSelfStockChangedUi;
                            };
                        // Unloaded drops both subscriptions, so the shared RightManager instance
                        // and self-stock provider stop calling into this widget after it leaves
                        // the tree.
                        this.Unloaded += (object sender, RoutedEventArgs e) =>
                            {
                                RightManager.instance.notifyrightchanged -= OnRightChanged;
                                DataService.Current.Provider.selfstock.changed_ui -= OnSelfStockChangedUi;
                            };
                    }

                }
                else if (_family == chart_family.history_chart)
                {
                    // History charts only take a group id here; no chart is created in this
                    // branch.
                    group_id = ChartGroupManager.get_instance().get_new_group_id();
                }
                else if (_family == chart_family.trend)
                {
                    // Each single-chart family creates one ChartWidget from the Charting module,
                    // names a series pack, hides the top bar and panel and adds the chart to
                    // widget group Number04; the families differ in pack name, crossline type,
                    // margins and y-axis layout.
                    _trend_navi = ModuleHost.GetViewableModule(InternalKeys.Charting).CreateWidget() as ChartWidget;
                    _trend_navi.set_mask(grid_mask);
                    // trend, trade_trend and offshore_investor pass chart_family.none with their
                    // pack, while strength and invest pass the current family.
                    _trend_navi.set_series_pack("money_effect_pack", chart_family.none);
                    _trend_navi.core_chart.top_bar.Visibility = Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = Visibility.Collapsed;
                    if (this._family == chart_family.trend)
                    {
                        grid_mask.crossline_type = cross_line_type.money_effect;
                    }
                    grid_mask.Visibility = Visibility.Visible;
                    // is_summary_reporter is false for every single-chart family, unlike the trend
                    // charts built by the Add methods.
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.MinWidth = 200;

                    // A 35-unit horizontal plot margin with the secondary y axis on the left;
                    // trade_trend uses 55 and hides that axis instead.
                    _trend_navi.core_chart.canvas.plot_margin_x = 35;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;


                    _trend_navi.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.axis_ya_on_left;

                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;

                    _trend_navi.core_chart.canvas.axis_y.show_type = axis_type.left_lable;
                    _trend_navi.core_chart.canvas.axis_ya.show_type = axis_type.left_lable;
                    add_chart(_trend_navi, WidgetGroups.Number04, true,false,false);
                    // Set after add_chart, so the shared grid mask tracks the canvas of the chart
                    // just added.
                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;
                }
                else if (_family == chart_family.trade_trend)
                {
                    _trend_navi = ModuleHost.GetViewableModule(InternalKeys.Charting).CreateWidget() as ChartWidget;
                    _trend_navi.set_mask(grid_mask);
                    // This branch sets no crossline_type, so the mask keeps whatever crossline
                    // type it already had.
                    _trend_navi.set_series_pack("BigTradePack", chart_family.none);
                    _trend_navi.core_chart.top_bar.Visibility = Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = Visibility.Collapsed;
                    grid_mask.Visibility = Visibility.Visible;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.MinWidth = 200;
                    
                    _trend_navi.core_chart.canvas.plot_margin_x = 55;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.hide_axis_ya;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                    
                    add_chart(_trend_navi, WidgetGroups.Number04,true,false);
                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;
                }
                else if (_family == chart_family.offshore_investor)
                {
                    _trend_navi = ModuleHost.GetViewableModule(InternalKeys.Charting).CreateWidget() as ChartWidget;
                    _trend_navi.set_mask(grid_mask);
                    _trend_navi.set_series_pack("offshore_funds_pack", chart_family.none);
                    _trend_navi.core_chart.top_bar.Visibility = Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = Visibility.Collapsed;
                    // Uses the offshore_funds crossline and the same 35-unit margin as trend, but
                    // hides the secondary y-axis area.
                    grid_mask.crossline_type = cross_line_type.offshore_funds;
                    grid_mask.Visibility = Visibility.Visible;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.MinWidth = 200;
                    
                    _trend_navi.core_chart.canvas.plot_margin_x = 35;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.hide_axis_ya;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                    add_chart(_trend_navi, WidgetGroups.Number04,true,false);
                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;
                }
                else if (_family == chart_family.strength)
                {
                    _trend_navi = ModuleHost.GetViewableModule(InternalKeys.Charting).CreateWidget() as ChartWidget;
                    _trend_navi.set_mask(grid_mask);
                    // Leaves MinWidth, plot_margin_x and the y-axis area type as the new widget
                    // starts; only the vertical margin and the primary axis label mode are set.
                    _trend_navi.set_series_pack("StrengthPack", family);
                    _trend_navi.core_chart.top_bar.Visibility = Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = Visibility.Collapsed;
                    grid_mask.crossline_type = cross_line_type.strength;
                    grid_mask.Visibility = Visibility.Visible;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    add_chart(_trend_navi, WidgetGroups.Number04,true,false);
                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;
                }
                else if (_family == chart_family.invest)
                {
                    _trend_navi = ModuleHost.GetViewableModule(InternalKeys.Charting).CreateWidget() as ChartWidget;
                    _trend_navi.set_mask(grid_mask);
                    // Same layout as strength, plus normal labels on the secondary y axis.
                    _trend_navi.set_series_pack("InvestPack",family);
                    _trend_navi.core_chart.top_bar.Visibility = Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = Visibility.Collapsed;
                    grid_mask.crossline_type = cross_line_type.invest;
                    grid_mask.Visibility = Visibility.Visible;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                    add_chart(_trend_navi, WidgetGroups.Number04,true,false);
                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;
                }
                // Runs after every branch, including families that create no chart, so the time
                // axis display follows the family just chosen.
                auto_set_the_time_axis_display();
                is_first_init_family = false;
            }
        }

        /// <summary>
        /// 增加走势图及均线
        /// </summary>
        public void AddTrendMaPack(GroupGather gather)
        {
            // Replaces _trend_navi with a new chart; its pack and chart type depend on
            // _chart_style_type, chosen below.
            _trend_navi = ModuleHost.GetViewableModule(InternalKeys.Charting).CreateWidget() as ChartWidget;
            _trend_navi.set_mask(grid_mask);

            // Only the multi-period style gets a period combo box wired to the group; there the
            // pack name comes from indictorskeys.TrendAndMaPack, while the other two styles pass
            // the literal string.
            if (_chart_style_type == ChartGroupType.Mulit_Period_With_Candle)
            {
                _trend_navi.set_series_pack(indictorskeys.TrendAndMaPack, _family, true, group_id,
                    BasicChartType.mulit_period);
                // Before the drop-down opens, the guard flag is raised while the list is refreshed
                // and Periods.trend is selected, so the SelectionChanged this causes is ignored;
                // the flag is cleared afterwards.
                _trend_navi.core_chart.cb_period_menu.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
                    {
                        is_setting_period_combobox = true;
                        _trend_navi.core_chart.CheckListBox();


                        set_sel_period_by_peiod(_trend_navi.core_chart.cb_period_menu,
                            Periods.trend);

                        is_setting_period_combobox = false;
                    };
                _trend_navi.core_chart.cb_period_menu.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
                {
                    // The flag is set only during the PreviewMouseDown refresh, so programmatic
                    // selections never change the group period.
                    if (is_setting_period_combobox)
                    {
                        return;
                    }
                    if (_trend_navi.core_chart.cb_period_menu.SelectedItem == null)
                    {
                        return;
                    }

                    // The selected item is cast to ComboBoxItem and its Tag to Period; the choice
                    // sets the whole group's period and asks for focus to return to the group.
                    var combox_item = _trend_navi.core_chart.cb_period_menu.SelectedItem as ComboBoxItem;

                    set_period_by_period((Period)combox_item.Tag);
                    foucs_return_to_chart_group = true;
                };
                toggle_panel.is_mutil_period = true;
            }
            else if (_chart_style_type == ChartGroupType.Main_Trend_Danmaku)
            {
                _trend_navi.set_series_pack("TrendAndMaPack", _family, true, group_id,
                    BasicChartType.main_trend_with_danmaku);

            }
            else
            {
                _trend_navi.set_series_pack("TrendAndMaPack", _family, true, group_id,
                    BasicChartType.main_trend_candle);

            }

            // The chart is added to the group before its title bar is attached; its series pack
            // then becomes both the gather's main series and an entry in all_other_serise.
            add_chart(_trend_navi, true);
            AddTrendChartTitleBar(_trend_navi);

            gather.main_serise = _trend_navi.series_pack;
            gather.all_other_serise.Add(_trend_navi.series_pack);
            // Trend layout for the info bar, normal axis labels, and thick grid lines on the x
            // axis and the primary y axis.
            _trend_navi.core_chart.canvas.info_mine_bar_layout_type = InfoMineBarLayoutType.trend;
            _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
            _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
            _trend_navi.core_chart.canvas.axis_x.if_need_thinck_grid_line = true;
            _trend_navi.core_chart.canvas.axis_y.if_need_thinck_grid_line = true;
            // This chart reports the group summary, and the group keeps it as
            // chart_which_has_summary_reporter; a later Add call replaces both.
            _trend_navi.is_summary_reporter = true;
            chart_which_has_summary_reporter = this._trend_navi;
            // Recolour the security name whenever the colour UI command fires while the widget is
            // loaded. One handler is held, and it is removed when the widget unloads.
            OnColorUiLoaded(this, null);
            // The direct call above covers a widget that is already loaded, and removing before
            // adding keeps repeated AddTrendMaPack calls from stacking Loaded and Unloaded
            // handlers.
            this.Loaded -= OnColorUiLoaded;
            this.Loaded += OnColorUiLoaded;
            this.Unloaded -= OnColorUiUnloaded;
            this.Unloaded += OnColorUiUnloaded;
        }

        /// <summary>
        /// Remove-then-add keeps a single ChangeSecurityNameColor subscription on change_color_ui,
        /// however often the widget loads or this is called directly.
        /// </summary>
        private void OnColorUiLoaded(object sender, RoutedEventArgs e)
        {
            command_delegate_class.change_color_ui -= ChangeSecurityNameColor;
            command_delegate_class.change_color_ui += ChangeSecurityNameColor;
        }

        /// <summary>
        /// Drops the subscription, so the colour command no longer reaches the widget while it is
        /// unloaded.
        /// </summary>
        private void OnColorUiUnloaded(object sender, RoutedEventArgs e)
        {
            command_delegate_class.change_color_ui -= ChangeSecurityNameColor;
        }

        /// <summary>
        /// 仅仅用于Titlebar主力指标曲线的K线
        /// </summary>
        public void AddTradeTrendAndMaPack(GroupGather gather)
        {
            // Builds the trend chart like AddTrendMaPack, but always with the TradeTrendAndMaPack
            // pack and the main_trend_candle type, with no period combo box and no colour command
            // subscription.
            _trend_navi = ModuleHost.GetViewableModule(InternalKeys.Charting).CreateWidget() as ChartWidget;
            _trend_navi.set_mask(grid_mask);

            _trend_navi.set_series_pack(indictorskeys.TradeTrendAndMaPack, _family, true, group_id,
                BasicChartType.main_trend_candle);


            add_chart(_trend_navi, true);
            AddTrendChartTitleBar(_trend_navi);

            gather.main_serise = _trend_navi.series_pack;
            gather.all_other_serise.Add(_trend_navi.series_pack);
            // Adds an 8-unit gap below the top panel and uses the normal info bar layout instead
            // of the trend one.
            _trend_navi.core_chart.top_panel.Margin = new Thickness(0, 0, 0, 8);
            _trend_navi.core_chart.canvas.info_mine_bar_layout_type = InfoMineBarLayoutType.normal;
            _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
            _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
            _trend_navi.core_chart.canvas.axis_y.if_need_thinck_grid_line = true;
            _trend_navi.core_chart.canvas.axis_x.if_need_thinck_grid_line = true;
            // Also becomes the group's summary reporter, replacing any earlier one.
            _trend_navi.is_summary_reporter = true;
            chart_which_has_summary_reporter = this._trend_navi;
        }

        /// <summary>
        /// Requires _candle_navi to exist already, since it only sets the pack and hooks controls;
        /// the combo box wiring matches AddTrendMaPack, except that module_period is preselected
        /// instead of Periods.trend.
        /// </summary>
        void AddMultiPeriodCandlePack()
        {
            _candle_navi.set_series_pack("CandlePack", _family, true, group_id,
                BasicChartType.mulit_period);

            // The guard flag suppresses the SelectionChanged raised by preselecting module_period
            // when the drop-down opens.
            _candle_navi.core_chart.cb_period_menu.PreviewMouseDown += (object sender, MouseButtonEventArgs e) =>
                {
                    is_setting_period_combobox = true;
                    _candle_navi.core_chart.CheckListBox();


                    set_sel_period_by_peiod(_candle_navi.core_chart.cb_period_menu,
                        module_period);

                    is_setting_period_combobox = false;
                };
            _candle_navi.core_chart.cb_period_menu.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
                {
                    if (is_setting_period_combobox)
                    {
                        return;
                    }
                    if (_candle_navi.core_chart.cb_period_menu.SelectedItem == null)
                    {
                        return;
                    }

                    var combox_item = _candle_navi.core_chart.cb_period_menu.SelectedItem as ComboBoxItem;

                    set_period_by_period((Period)combox_item.Tag);
                    foucs_return_to_chart_group = true;
                };
            toggle_panel.is_mutil_period = true;
            // The multi-period candle setup ends with addChufuquanHandle, which AddNomalCandlePack
            // does not call.
            this.addChufuquanHandle();
        }
        /// <summary>
        /// Also needs _candle_navi to exist; sets the single-period candle pack and wires the zoom,
        /// refresh, lock and clear-data buttons.
        /// </summary>
        void AddNomalCandlePack()
        {
            _candle_navi.set_series_pack("CandlePack", _family, true, group_id,
                BasicChartType.main_trend_candle);

            // The tooltips name the Up and Down arrow keys because the buttons below raise those
            // same key presses.
            _candle_navi.core_chart.add_button.ToolTip = "放大K线(↑)";
            _candle_navi.core_chart.reduce_button.ToolTip = "缩小K线(↓)";
            _candle_navi.core_chart.add_button.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    // Turns the menu cross-line flag off before zooming.
                    if (this.menu_is_show_cross_line)
                    {
                        this.menu_is_show_cross_line = false;
                    }
                    // Zooming raises a synthetic KeyDown for Key.Up on this widget, sourced from
                    // the button's presentation source, so it takes the same path as pressing the
                    // Up key; the click is marked handled and one click action is reported.
                    var eess = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(_candle_navi.core_chart.add_button), 0, Key.Up);
                    eess.RoutedEvent = UIElement.KeyDownEvent;
                    this.RaiseEvent(eess);
                    e.Handled = true;
                    WeldalioBratenor.Current.SendActionOnce("candle_button_big", PageNames.QuotationPage, BratenorInputDevice.BRITEZAMouse,
                       BratenorUserInput.MouseLeftKey, BratenorBurying.Click, "K线放大");
                };
            _candle_navi.core_chart.reduce_button.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    if (this.menu_is_show_cross_line)
                    {
                        this.menu_is_show_cross_line = false;
                    }

                    // Same as the zoom-in button, but with Key.Down.
                    var eess = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(_candle_navi.core_chart.reduce_button), 0, Key.Down);
                    eess.RoutedEvent = UIElement.KeyDownEvent;
                    this.RaiseEvent(eess);
                    e.Handled = true;
                    WeldalioBratenor.Current.SendActionOnce("candle_button_small", PageNames.QuotationPage, BratenorInputDevice.BRITEZAMouse,
                       BratenorUserInput.MouseLeftKey, BratenorBurying.Click, "K线缩小");
                };
            // Unlocks the candle zoom, shows the unlocked icon and tooltip, resets every IZoomable
            // visual descendant of the group, then updates the candle series data with false.
            _candle_navi.core_chart.refresh_button.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    (_candle_navi.series_pack as CandlePack).unlock_Candle_zoom();
                    _candle_navi.core_chart.lock_zoom_button.Content = new WeldalioIcon("DrawingGroup.lock_zoom_button_unlock");
                    _candle_navi.core_chart.lock_zoom_button.ToolTip = "锁定当前K线的缩放级别";
                    var zoommables = from item in this.find_visual_children<IZoomable>()
                                     select item;
                    foreach (var item in zoommables)
                    {
                        item.zoom_reset();
                    }
                    (_candle_navi.series_pack as CandlePack).update_series_data(false);
                    e.Handled = true;
                };
            // lock_candle_zoom runs first, and the icon then follows the lock state read from
            // candle_instance, so the button shows the state after the call rather than flipping
            // on its own.
            _candle_navi.core_chart.lock_zoom_button.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    (_candle_navi.series_pack as CandlePack).lock_candle_zoom();
                    if (candle_instance.get_instance().lock_candle_zoom_info.is_lock())
                    {
                        _candle_navi.core_chart.lock_zoom_button.Content = new WeldalioIcon("DrawingGroup.lock_zoom_button_lock");
                        _candle_navi.core_chart.lock_zoom_button.ToolTip = "解除锁定K线的缩放级别";
                    }
                    else
                    {
                        _candle_navi.core_chart.lock_zoom_button.Content = new WeldalioIcon("DrawingGroup.lock_zoom_button_unlock");
                        _candle_navi.core_chart.lock_zoom_button.ToolTip = "锁定当前K线的缩放级别";
                    }

                    e.Handled = true;
                };
            // Clears the candle cache before restarting the group's data feed through the base
            // class, so the restart begins from an empty cache; this click is not marked handled.
            _candle_navi.core_chart.clear_data_button.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    (_candle_navi.series_pack as CandlePack).ClearCandleCache();
                    base.RestartDataFeed();
                    WeldalioBratenor.Current.SendActionOnce("clear_data_button_small", PageNames.QuotationPage, BratenorInputDevice.BRITEZAMouse,
                        BratenorUserInput.MouseLeftKey, BratenorBurying.Click, "k线重载");
                };
        }



    }
}
