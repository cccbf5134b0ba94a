/*
 * Builds the panes of a chart group from a set of indicator keys. The indicatorKeys setter creates
 * one GroupGather and passes each key to AddPackByKey. That method either builds a main chart
 * (trend, trade trend or candle), creates a separate chart widget for a volume or formula pane, or
 * lays an overlay onto the existing candle chart. Each step records series packs in the gather and
 * toggle buttons in list_toggle. The trend and candle widgets are kept in _trend_navi and
 * _candle_navi, so the candle-based overlay keys and CandleCFQSet depend on CandlePack having been
 * handled first in the set. When every key is done, the setter stores the gather in
 * ChartGroupManager under group_id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Microsoft.Win32;
using System.Windows.Threading;
using Weldalio.Core;
using Microsoft.Scripting.Hosting;
using IronPython.Hosting;
using Microsoft.Scripting.Utils;
using System.Windows.Interop;
using Microsoft.Scripting;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IProductTypeSettable, IWeekEventListenerNode
    {
        /// <summary>
        /// 根据行情页的分时菜单去添加指数
        /// </summary>
        /// <param name="gather"></param>
        public void AddTrendMaPack(GroupGather gather)
        {
            // Creates a new trend chart widget and replaces any earlier _trend_navi, so later
            // calls in this class act on this instance.
            _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;

            _trend_navi.set_mask(grid_mask);
            BasicChartType chart_style_type;
            // The chart style of the group picks the BasicChartType. Only the multi-period style
            // also wires up the period combo box and marks toggle_panel as multi-period.
            if (_chart_style_type == ChartGroupType.mulit_period)
            {
                chart_style_type = BasicChartType.mulit_period;
                _trend_navi.set_series_pack(indictorskeys.TrendAndMaPack, _family, true, group_id, chart_style_type);

                // Before the drop-down opens, the current selection is set to the trend period in
                // code. The is_setting_period_combobox flag is raised around this so the
                // SelectionChanged handler below ignores the change made by the code.
                _trend_navi.core_chart.cb_period_menu.PreviewMouseDown += (sender, e) =>
                {
                    is_setting_period_combobox = true;
                    _trend_navi.core_chart.CheckListBox();

                    set_sel_period_by_peiod(_trend_navi.core_chart.cb_period_menu, Periods.trend);

                    is_setting_period_combobox = false;
                };

                _trend_navi.core_chart.cb_period_menu.SelectionChanged += (sender, e) =>
                {
                    // Returns when the change came from the code (flag set) or the selection was
                    // cleared. Only a real user choice reaches set_period_by_period, using the
                    // Period stored in the item's Tag.
                    if (is_setting_period_combobox || _trend_navi.core_chart.cb_period_menu.SelectedItem == null)
                        return;

                    set_period_by_period((Period)(_trend_navi.core_chart.cb_period_menu.SelectedItem as ComboBoxItem).Tag);
                    foucs_return_to_chart_group = true;
                };

                toggle_panel.is_mutil_period = true;
            }
            else if (_chart_style_type == ChartGroupType.main_trend_with_danmaku)
            {
                chart_style_type = BasicChartType.main_trend_with_danmaku;
                _trend_navi.set_series_pack("TrendAndMaPack", _family, true, group_id, chart_style_type);
            }
            else
            {
                chart_style_type = BasicChartType.main_trend_candle;
                _trend_navi.set_series_pack("TrendAndMaPack", _family, true, group_id, chart_style_type);
            }

            // Adds the chart as a main pane under the fixed key "TrendAndMaPack". The trade
            // variant below uses the same key.
            AddMainChart("TrendAndMaPack", _trend_navi, true, false, false);
            AddTrendChartTitleBar(_trend_navi);

            // The trend pack becomes the gather's main series. If a later key also sets
            // main_serise, the builder that runs last decides the value.
            gather.main_serise = _trend_navi.series_pack;
            gather.all_other_serise.Add(_trend_navi.series_pack);
            _trend_navi.core_chart.canvas.info_mine_bar_layout_type = InfoMineBarLayoutType.trend;
            _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
            _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
            _trend_navi.core_chart.canvas.axis_x.if_need_thinck_grid_line = true;
            _trend_navi.core_chart.canvas.axis_y.if_need_thinck_grid_line = true;

            // Marks this chart as the one that reports the summary. Each main-chart builder in
            // this file reassigns chart_which_has_summary_reporter, so the last one built keeps
            // the role.
            _trend_navi.is_summary_reporter = true;
            chart_which_has_summary_reporter = _trend_navi;
            // This subscribes to a static event while the widget is loaded. One handler refreshes
            // the security name color on every theme change and is removed when the widget unloads.
            OnColorUiLoaded(this, null);
            this.Loaded -= OnColorUiLoaded;
            this.Loaded += OnColorUiLoaded;
            this.Unloaded -= OnColorUiUnloaded;
            this.Unloaded += OnColorUiUnloaded;

            // Only for an index product on the IndexFuture page in the stock family: position and
            // resting data are requested again whenever the y-axis range changes or the trend
            // chart is resized.
            if (_currenttype == ProductTypes.Index && page_name == QuotationLayoutKeys.IndexFuture && family == chart_family.stock)
            {
                _trend_navi.core_chart.canvas.axis_y.RangeChanged += new Action(RequestPositionAndResting);
                ((FrameworkElement)_trend_navi).SizeChanged += (sender, e) =>
                {
                    RequestPositionAndResting();
                };
            }
        }

        private void OnColorUiLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps the static event at no more than one
            // ChangeSecurityNameColor subscription, because removing a delegate that is not
            // subscribed has no effect.
            Weldalio.Sdk.command_delegate_class.change_color_ui -= ChangeSecurityNameColor;
            Weldalio.Sdk.command_delegate_class.change_color_ui += ChangeSecurityNameColor;
        }

        private void OnColorUiUnloaded(object sender, RoutedEventArgs e)
        {
            Weldalio.Sdk.command_delegate_class.change_color_ui -= ChangeSecurityNameColor;
        }

        /// <summary>
        /// Builds the trade-page trend chart. It always uses the main_trend_candle style and has no
        /// period combo box or theme-color subscription.
        /// </summary>
        public void AddTradeTrendAndMaPack(GroupGather gather)
        {
            _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
            _trend_navi.set_mask(grid_mask);
            _trend_navi.set_series_pack(indictorskeys.TradeTrendAndMaPack, _family, true, group_id, BasicChartType.main_trend_candle);


            AddMainChart("TrendAndMaPack", _trend_navi, true, false, false);
            AddTrendChartTitleBar(_trend_navi);

            gather.main_serise = _trend_navi.series_pack;
            gather.all_other_serise.Add(_trend_navi.series_pack);

            _trend_navi.core_chart.top_panel.Margin = new Thickness(0, 0, 0, 8);//为了，柱状显示更加紧凑而不过长

            _trend_navi.core_chart.canvas.info_mine_bar_layout_type = InfoMineBarLayoutType.normal;
            _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
            _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
            _trend_navi.core_chart.canvas.axis_y.if_need_thinck_grid_line = true;
            _trend_navi.core_chart.canvas.axis_x.if_need_thinck_grid_line = true;



            _trend_navi.is_summary_reporter = true;
            chart_which_has_summary_reporter = _trend_navi;
        }
        /// <summary>
        /// Expects _candle_navi to exist already, since AddPackByKey creates it before calling
        /// this. Its period combo box works like the trend version, but the preselected item comes
        /// from module_period.
        /// </summary>
        void AddMultiPeriodCandlePack()
        {
            _candle_navi.set_series_pack("CandlePack", _family, true, group_id, BasicChartType.mulit_period);
            _candle_navi.core_chart.cb_period_menu.PreviewMouseDown += (sender, e) =>
            {
                is_setting_period_combobox = true;
                _candle_navi.core_chart.CheckListBox();

                set_sel_period_by_peiod(_candle_navi.core_chart.cb_period_menu, module_period);

                is_setting_period_combobox = false;
            };

            _candle_navi.core_chart.cb_period_menu.SelectionChanged += (sender, e) =>
            {
                if (is_setting_period_combobox || _candle_navi.core_chart.cb_period_menu.SelectedItem == null)
                    return;

                set_period_by_period((Period)(_candle_navi.core_chart.cb_period_menu.SelectedItem as ComboBoxItem).Tag);
                foucs_return_to_chart_group = true;
            };

            toggle_panel.is_mutil_period = true;

            // The chufuquan handler is added here for the multi-period case. The normal case adds
            // it in AddPackByKey after AddNomalCandlePack.
            addChufuquanHandle();
        }
        void AddNomalCandlePack()
        {
            // Builds the single-period candle chart and wires its zoom, refresh, lock and reload
            // buttons.
            _candle_navi.set_series_pack("CandlePack", _family, true, group_id, BasicChartType.main_trend_candle);

            _candle_navi.core_chart.add_button.ToolTip = "放大K线(↑)";
            _candle_navi.core_chart.reduce_button.ToolTip = "缩小K线(↓)";
            _candle_navi.core_chart.add_button.MouseLeftButtonDown += (sender, e) =>
            {
                //不等到鼠标松开，直接隐藏
                if (menu_is_show_cross_line == true)
                {
                    menu_is_show_cross_line = false;
                }

                // A click on the zoom-in button is turned into a KeyDown for Key.Up raised on the
                // group, so the same key handling as the keyboard shortcut in the tooltip does the
                // zooming. Marking the mouse event handled stops it from travelling further.
                var key_args = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(_candle_navi.core_chart.add_button), 0, Key.Up);
                key_args.RoutedEvent = UIElement.KeyDownEvent;
                this.RaiseEvent(key_args);
                e.Handled = true;

                WeldalioBratenor.Current.SendActionOnce(24959, "candle_button_big", PageNames.QuotationPage
                , BratenorInputDevice.mouse, BratenorUserInput.left_button, BratenorBurying.user_action, new string[] { "K线放大" });
            };

            _candle_navi.core_chart.reduce_button.MouseLeftButtonDown += (sender, e) =>
            {
                //不等到鼠标松开，直接隐藏
                if (menu_is_show_cross_line == true)
                {
                    menu_is_show_cross_line = false;
                }

                // Same as zoom-in, but raises Key.Down, the shortcut for shrinking the candles.
                var key_args = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(_candle_navi.core_chart.reduce_button), 0, Key.Down);
                key_args.RoutedEvent = UIElement.KeyDownEvent;
                this.RaiseEvent(key_args);
                e.Handled = true;

                WeldalioBratenor.Current.SendActionOnce(24994, "candle_button_small", PageNames.QuotationPage
                , BratenorInputDevice.mouse, BratenorUserInput.left_button, BratenorBurying.user_action, new string[] { "K线缩小" });

            };

            // Refresh removes the zoom lock, shows the unlocked icon again and resets zoom on
            // every IZoomable visual descendant of the group. It then reloads the candle series
            // for the current security.
            _candle_navi.core_chart.refresh_button.MouseLeftButtonDown += (sender, e) =>
            {
                (_candle_navi.series_pack as CandlePack).unlock_Candle_zoom();
                _candle_navi.core_chart.lock_zoom_button.Content = new WeldalioIcon("DrawingGroup.lock_zoom_button_unlock");
                _candle_navi.core_chart.lock_zoom_button.ToolTip = "锁定当前K线的缩放级别";

                foreach (IZoomable dock in Weldalio.Sdk.Helpers.find_visual_children<IZoomable>(this))
                {
                    dock.zoom_reset();
                }
                (_candle_navi.series_pack as CandlePack).update_series_data(false, _security);
                e.Handled = true;

            };

            _candle_navi.core_chart.lock_zoom_button.MouseLeftButtonDown += (sender, e) =>
            {
                (_candle_navi.series_pack as CandlePack).lock_candle_zoom();
                // After lock_candle_zoom, the icon and tooltip follow the lock state read back
                // from the shared candle instance, not an assumed state, so a click that unlocks
                // shows the unlocked icon.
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

            //清空数据，重新加载
            _candle_navi.core_chart.clear_data_button.MouseLeftButtonDown += (sender, e) =>
            {
                (_candle_navi.series_pack as CandlePack).ClearCandleCache();
                // The candle cache is cleared first, so the restarted data feed reloads the
                // candles instead of reusing cached bars.
                RestartDataFeed();

                WeldalioBratenor.Current.SendActionOnce(24964, "clear_data_button_small", PageNames.QuotationPage
                , BratenorInputDevice.mouse, BratenorUserInput.left_button, BratenorBurying.user_action, new string[] { "k线重载" });
            };
        }

        /// <summary>
        /// Dispatches one indicator key. Main keys (trend, trade trend, candle) build main charts.
        /// Overlay keys need _candle_navi from an earlier CandlePack. Volume and formula keys each
        /// get a new chart widget. A key missing from list_system_packname is treated as a user
        /// formula, and any other key falls to AddIndexChart.
        /// </summary>
        public void AddPackByKey(string key, GroupGather gather, bool is_multi_period)
        {
            if (key == indictorskeys.TrendAndMaPack)
            {
                AddTrendMaPack(gather);
            }
            else if (key == indictorskeys.TradeTrendAndMaPack)
            {
                AddTradeTrendAndMaPack(gather);
            }
            else if (key == indictorskeys.CandlePack)
            {
                // The candle chart is created before either builder runs, because both expect
                // _candle_navi to be set.
                _candle_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                _candle_navi.set_mask(grid_mask);

                if (_chart_style_type == ChartGroupType.mulit_period)
                    AddMultiPeriodCandlePack();
                else
                {
                    AddNomalCandlePack();
                    addChufuquanHandle();
                }

                // Only in the future family does a preview click on the visible index-manager
                // button open the formula editor.
                if (family == chart_family.future)
                    toggle_panel.IndexManagerBtn.PreviewMouseLeftButtonDown += (sender, e) =>
                    {
                        if (toggle_panel.IndexManagerBtn.IsVisible)
                            ShowFuncEditor(null, e);
                    };

                gather.main_serise = _candle_navi.series_pack;

                // When the candle chart becomes visible while _foucs_return_to_chart_group is set,
                // the chart takes keyboard focus once and then clears the flag, so later
                // visibility changes do not take focus.
                _candle_navi.IsVisibleChanged += (sender, e) =>
                {
                    if (_candle_navi.IsVisible && _foucs_return_to_chart_group)
                    {
                        _candle_navi.Focusable = true;
                        _candle_navi.Focus();

                        _foucs_return_to_chart_group = false;
                    }
                };

                _candle_navi.core_chart.canvas.info_mine_bar_layout_type = InfoMineBarLayoutType.candle;
                _candle_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                _candle_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                _candle_navi.is_summary_reporter = true;
                chart_which_has_summary_reporter = _candle_navi;

                AddMainChart(key, _candle_navi, true, false, true);
                _candle_navi.core_chart.set_button.Visibility = System.Windows.Visibility.Collapsed;

                FillTitleBarContent(null, GetType(), null);
                // Groups with two or four periods call set_candle_pack_title_bar with false. All
                // other styles pass true.
                if (_chart_style_type == ChartGroupType.two_period || _chart_style_type == ChartGroupType.four_period)
                    set_candle_pack_title_bar(_candle_navi, false);
                else
                    set_candle_pack_title_bar(_candle_navi, true);
            }
            else if (key == indictorskeys.CandleCFQSet)
            {
                // The restoration-rights setting is not applied to multi-period groups. If no
                // candle chart was built earlier in the key set, it returns without adding
                // anything.
                if (_chart_style_type != ChartGroupType.mulit_period)
                {
                    if (_candle_navi == null)
                        return;

                    // 在图外加上 前复权窗口按钮
                    add_chuquan_button();
                    if (family == chart_family.future)
                    {
                        // For futures, the saved fuquan state key selects a RightArgs. Only
                        // IsVolumeExclude and Status are copied into one new RightArgs, and that
                        // same instance is assigned to every chart in the grid.
                        string right_code = RightManager.instance.get_key_value("fuquan_state");
                        RightArgs right = RightManager.instance.GetRight(right_code);

                        RightArgs right_arg = new RightArgs();
                        right_arg.IsVolumeExclude = right.IsVolumeExclude;
                        right_arg.Status = right.Status;

                        foreach (ChartWidget chart in chart_grid.Children)
                        {
                            chart.series_pack.right_opt = right_arg;
                        }
                    }
                }
            }
            else if (key == "Candle9ZhuanPack" || key == "CandleDkxPack")
            {
                // These keys draw onto the existing candle chart instead of creating their own
                // pane. They pass is_in_quotation, while the Boll/BBI/EXPMA/ENE branch below
                // passes false.
                IconToggleButton dkx_toggle = add_to_main_chart(key, _candle_navi
                    , _family
                    , false, false, false, group_id, is_in_quotation);
                list_toggle.Add(dkx_toggle);
            }
            else if (key == "CandleBollPack" || key == "CandleBbiPack" || key == "CandleExpmaPack" || key == "CandleEnePack")
            {
                IconToggleButton main_toggle;
                main_toggle = add_to_main_chart(key, _candle_navi
                    , _family
                    , false, false, false, group_id, false);

                list_toggle.Add(main_toggle);
            }
            else if (key == "candle_volume_pack")
            {
                var v = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                v.set_mask(grid_mask);

                // The volume pane gets its own widget that is not a main series. It is given the
                // group security directly.
                v.set_series_pack("candle_volume_pack", _family, false, group_id, BasicChartType.index);
                v.security = _security;
                gather.all_other_serise.Add(v.series_pack);
                v.core_chart.top_bar.SetForegroundKey(BrushKeys.SecurityName);
                // The last argument is the inverse of is_multi_period, so it is false in
                // multi-period groups.
                IconToggleButton volume_toggle = AddMainChart(key, v, true, true, !is_multi_period);
                list_toggle.Add(volume_toggle);
            }
            else if (key == "CandleFunctionPack")
            {
                var v = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                v.set_mask(grid_mask);

                // Same layout as the volume pane, but the series pack is a formula pack built by
                // SetFunctionSeriesPack.
                SetFunctionSeriesPack(v
                    , key
                    , _family
                    , false, group_id, BasicChartType.index);
                v.security = _security;
                gather.all_other_serise.Add(v.series_pack);
                v.core_chart.top_bar.SetForegroundKey(BrushKeys.SecurityName);
                IconToggleButton volume_toggle = AddMainChart(key, v, true, true, false);
                list_toggle.Add(volume_toggle);
            }
            else if (key == indictorskeys.CandleMaPack)
            {
                IconToggleButton ma_toggle;
                bool is_auto_add_boll_bbi = false;
                // Boll/BBI are added to the MA overlay automatically only when this is not a
                // quotation chart group.
                if (is_quotation_chart_group)
                    is_auto_add_boll_bbi = false;
                else
                    is_auto_add_boll_bbi = true;

                ma_toggle = add_to_main_chart(key, _candle_navi
                    , _family
                    , is_auto_add_boll_bbi, true, false, group_id, is_in_quotation);


                list_toggle.Add(ma_toggle);
            }
            else if (key == "TradeVolumePack")
            {
                var v = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                v.set_mask(grid_mask);

                // The trade volume pane hides both the top bar and the top panel. The plain
                // VolumePack branch below hides only the top bar.
                v.set_series_pack(key, _family, false, group_id, BasicChartType.index);
                v.core_chart.top_bar.Visibility = System.Windows.Visibility.Collapsed;
                v.core_chart.top_panel.Visibility = System.Windows.Visibility.Collapsed;
                gather.all_other_serise.Add(v.series_pack);
                IconToggleButton volume_toggle = AddMainChart(key, v, true, true, false);
                list_toggle.Add(volume_toggle);
            }
            else if (key == "VolumePack")
            {
                var v = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                v.set_mask(grid_mask);

                v.set_series_pack(key, _family, false, group_id, BasicChartType.index);
                v.core_chart.top_bar.Visibility = System.Windows.Visibility.Collapsed;

                gather.all_other_serise.Add(v.series_pack);
                IconToggleButton volume_toggle = AddMainChart(key, v, true, true, false);
                list_toggle.Add(volume_toggle);
            }
            else if (!list_system_packname.Contains(key))
            {
                try
                {
                    // Setting Name on a WPF element throws for a string that is not a valid
                    // element name. The try block uses this as a check: for an invalid key the
                    // method returns and nothing is added.
                    Label uc = new Label();
                    uc.Name = key;
                }
                catch (System.Exception e)
                {
                    return;
                }

                var v = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                v.set_mask(grid_mask);

                SetFunctionSeriesPack(v
                    , key
                    , _family
                    , false, group_id, BasicChartType.index);
                gather.all_other_serise.Add(v.series_pack);
                v.core_chart.top_bar.SetForegroundKey(BrushKeys.SecurityName);
                // User formulas go through AddFuncChart instead of AddMainChart.
                IconToggleButton user_pack_toggle = AddFuncChart(key, v, false, true, true, false);
                list_toggle.Add(user_pack_toggle);
            }
            else
            {
                IconToggleButton special_toggle;

                bool is_auto_add_boll_bbi = false;
                // Traced: a multi-period group gives false, a group whose enum value is 0 or 1
                // gives true, and any other style keeps false. CandleRZRQPack then forces false
                // whatever the style.
                if ((int)_chart_style_type <= 1 || _chart_style_type == ChartGroupType.mulit_period)
                    is_auto_add_boll_bbi = _chart_style_type == ChartGroupType.mulit_period ? false : true;
                if (key == indictorskeys.CandleRZRQPack)
                {
                    is_auto_add_boll_bbi = false;
                }

                special_toggle = AddIndexChart(key, gather, false, true, is_auto_add_boll_bbi);
                if (key == indictorskeys.CandleCapitalWarehousePack
                    || key == indictorskeys.CandleFundBarginHuntingPack
                    )
                {
                    // These two keys get fixed toggle labels instead of whatever label
                    // AddIndexChart gives them.
                    special_toggle.Text = key == indictorskeys.CandleCapitalWarehousePack ? "L2-资金仓位" : "L2-资金抄底";
                }
                list_toggle.Add(special_toggle);
            }
        }

        /// <summary>
        /// True when the number of open indicator toggles has reached the limit. For example, with
        /// max_open_toggle_button_count 3, a count of 3 or more gives true and 2 gives false.
        /// </summary>
        public bool IsFullIndicators
        {
            get
            {
                int value = get_cur_open_toggle_button_count();
                if (value >= max_open_toggle_button_count)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Write-only. Each assignment runs every key through AddPackByKey with a new GroupGather,
        /// in the set's enumeration order, which decides which main chart is built first.
        /// </summary>
        public HashSet<string> indicatorKeys
        {
            set
            {
                bool is_mulit_period = _chart_style_type == ChartGroupType.mulit_period ? true : false;
                GroupGather gather = new GroupGather();
                foreach (string key in value)
                    AddPackByKey(key, gather, is_mulit_period);
                if (chart_grid.Children != null && chart_grid.Children.Count > 0)
                {
                    // The first child of the grid supplies the canvas the shared mask uses as its
                    // main plot area.
                    if (chart_grid.Children[0] != null)
                        grid_mask.main_grid_plot_canvas = (chart_grid.Children[0] as ChartWidget).core_chart.canvas;
                }

                // The cast compares enum values, so every group style with a value up to
                // four_period gets the video toggle on the trend chart.
                if (family == chart_family.stock && ((int)_chart_style_type <= (int)ChartGroupType.four_period))
                {
                    //关联的视频按钮 

                    IconToggleButton vedio_toggle = null;

                    vedio_toggle = AddToTrendChart(_trend_navi, false, false, false, -1, true);
                    list_toggle.Add(vedio_toggle);
                }

                // When the group's security is valid, each chart whose own security is still bad
                // receives the group's security. Charts that already have a valid one keep it.
                if (!_security.IsBad)
                {
                    foreach (var c in chart_grid.Children)
                    {
                        if (c != null)
                        {
                            if ((c as ChartWidget).security.IsBad == true)
                            {
                                (c as ChartWidget).security = _security;
                            }
                        }
                    }
                }
                // Stores the gather under group_id and replaces any gather stored earlier for the
                // same id.
                ChartGroupManager.get_instance().m_dic_group_id_to_series_pack[group_id] = gather;
            }

        }

        /// <summary>
        /// 判断指标名称是否重名
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool CheckKeyName(string name)
        {
            // Returns false when any existing toggle button already has this Name, or when the
            // name is not a valid WPF element name: the Name setter throws and the catch falls
            // through to false. Only a unique, valid name gives true.
            try
            {
                foreach (IconToggleButton button in list_toggle)
                {
                    if (button != null && button.Name == name)
                        return false;
                }
                UserControl uc = new UserControl();
                uc.Name = name;
                return true;
            }
            catch (Exception e)
            {
            }
            return false;
        }
        //设置公式指标的SeriesPack
        public void SetFunctionSeriesPack(ChartWidget chart_navi,
            string series_pack_name,
            chart_family family,
            bool is_main_series_in_group = false
            , int group_manager_id = -1, BasicChartType type = BasicChartType.index)
        {
            // Clipping keeps the formula drawing inside the canvas, so content outside its bounds
            // is hidden whatever the axis settings.
            chart_navi.core_chart.canvas.ClipToBounds = true; //在行情页显示的窗体超出它本身界限，隐藏掉溢出的内容，忽略轴设置
            chart_navi.core_chart._BasicChartType = type;
            // The series pack name is passed twice to CandleFormulaPack, for both its name
            // parameters.
            chart_navi.series_pack = new CandleFormulaPack(chart_navi, series_pack_name, series_pack_name, is_main_series_in_group, group_manager_id);
            chart_navi.series_pack.family = family;
            chart_navi.security = _security;

            chart_navi.core_chart.edit_button.Width = 16;
            chart_navi.core_chart.edit_button.Height = 16;

            chart_navi.core_chart.edit_button.Content = new WeldalioIcon("DrawingGroup.EditWrite");
            DockPanel.SetDock(chart_navi.core_chart.set_button, Dock.Right);
            // The edit button opens the formula editor. It is shown only while the mouse is over
            // the chart and collapsed when the mouse leaves.
            chart_navi.core_chart.edit_button.MouseLeftButtonDown += ShowFuncEditor;
            chart_navi.MouseEnter += (sender, e) =>
            {
                chart_navi.core_chart.edit_button.Visibility = System.Windows.Visibility.Visible;
            };
            chart_navi.MouseLeave += (sender, e) =>
            {
                chart_navi.core_chart.edit_button.Visibility = System.Windows.Visibility.Collapsed;
            };

            // Adds the index context menu last, once the series pack and security are set on the
            // chart.
            MakeIndexContextMenu(chart_navi);
        }
    }
}
