/*
 * Builds a chart group's panes from a list of indicator keys and then fans display settings out to
 * every ChartWidget in chart_grid. The indicatorKeys setter walks the keys in order. Each key
 * either creates a new ChartWidget pane or overlays a pack on the candle chart. The resulting
 * toggle buttons go into list_toggle, and the series packs are collected into a GroupGather that
 * is stored in ChartGroupManager under group_id. AddIndicatorKeys later reads that stored gather
 * to append formula panes, so it needs the setter to have run first. The other members build the
 * candle title bar and its indicator combo box, move focus back to the main chart, and turn a
 * double-click into navigation to the quotation page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using CheckBox = System.Windows.Controls.CheckBox;
using Label = System.Windows.Controls.Label;
using MenuItem = System.Windows.Controls.MenuItem;
using Screen = System.Windows.Forms.Screen;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using Weldalio.UI.Controls;

namespace Module.Charting
{
    public partial class chart_group_Widget : Weldalio.Sdk.ModuleModel.Widget, Weldalio.Sdk.ModuleModel.IChartGroup,
        Weldalio.Sdk.ModuleModel.ISecuritySettable, Weldalio.Sdk.IChartGroupConfigurable, Weldalio.Sdk.IChartFamilySettable,
        Weldalio.Sdk.ModuleModel.IRelativeSecurityType, Weldalio.Sdk.ModuleModel.IPeriodSettable,
        Weldalio.Sdk.ModuleModel.i_zoominable, Weldalio.Sdk.ModuleModel.i_can_selecteable,
        Weldalio.Sdk.ModuleModel.IStatisticConfigurable, Weldalio.Sdk.ModuleModel.i_set_dock_grid,
        Weldalio.Sdk.i_jeton_control_setable, Weldalio.Sdk.ModuleModel.IChangeTrendCanldeSettable,
        Weldalio.Sdk.ModuleModel.IFunctionSettable, Weldalio.Sdk.ModuleModel.IDoubleClick, Weldalio.Sdk.i_indictorKeys_settable,
        Weldalio.Sdk.ITradeInterface, Weldalio.Sdk.ModuleModel.IHistroyCharting, Weldalio.Sdk.ModuleModel.IDateTimeConfigurable,
        Weldalio.Sdk.ModuleModel.IWeekEventListenerNode
    {
        /// <summary>
        /// Write-only and order-sensitive: keys are processed in list order, and some keys act on
        /// _candle_navi, which only the CandlePack branch assigns. Each call builds a fresh
        /// GroupGather and replaces the one ChartGroupManager holds for group_id.
        /// </summary>
        public List<string> indicatorKeys
        {

            set
            {
                // Multi-period groups pass false as the last add_chart argument for the volume,
                // function and formula panes; every other style passes true.
                bool is_multi_period = _chart_style_type == ChartGroupType.multl_period_group ? true : false;
                // Collects the main candle pack and every extra pane's pack; it is published to
                // ChartGroupManager at the end of the setter.
                var gather = new GroupGather();
                foreach (var a_indictorKey in value)
                {
                    // The TrendAndMaPack and TradeTrendAndMaPack keys delegate to helpers that
                    // receive the same gather, so those helpers can add their packs to it.
                    if (a_indictorKey == indictorskeys.TrendAndMaPack) { AddTrendMaPack(gather); }
                    else if (a_indictorKey == indictorskeys.TradeTrendAndMaPack)
                    {
                        AddTradeTrendAndMaPack(gather);
                    }
                    else if (a_indictorKey == indictorskeys.CandleCFQSet)
                    {
                        // Multi-period groups get no rights-adjustment button. For other styles
                        // the button is added, and for the k family the current adjustment state
                        // is pushed to the existing charts.
                        if (_chart_style_type != ChartGroupType.multl_period_group)
                        {
                            add_chuquan_button();
                            if (family == chart_family.k)
                            {
                                // Reads the stored "fuquan_state" key and turns it into a right
                                // object, which supplies the volume-exclusion flag shared by every
                                // chart.
                                var temp = RightManager.instance.get_key_value("fuquan_state");
                                var chuquan_btn_right = RightManager.instance.GetRight(temp);
                                RightArgs right_args = new RightArgs()
                                {
                                    IsVolumeExclude = chuquan_btn_right.IsVolumeExclude,
                                };
                                // The foreach casts every child of chart_grid to ChartWidget, so a
                                // child of any other type throws here. Only charts already in the
                                // grid receive the setting.
                                foreach (ChartWidget item in chart_grid.Children)
                                {
                                    // Maps the combo index to a status: 0 gives none, 1 gives pre,
                                    // 2 gives post. Any other index leaves Status at whatever
                                    // RightArgs starts with.
                                    if (right_combo.SelectedIndex == 0) right_args.Status = RightStatus.none;
                                    if (right_combo.SelectedIndex == 1) right_args.Status = RightStatus.pre;
                                    if (right_combo.SelectedIndex == 2) right_args.Status = RightStatus.post;
                                    item.series_pack.right_opt = right_args;
                                }
                            }
                        }
                    }
                    else if (a_indictorKey == indictorskeys.CandlePack)
                    {
                        //K线图
                        _candle_navi = ModuleHost.GetViewableModule(InternalKeys.Charting).CreateWidget() as ChartWidget;
                        // The candle chart shares grid_mask with the other panes created in this
                        // setter.
                        _candle_navi.set_mask(grid_mask);
                        // Multi-period groups use the multi-period candle setup. Other styles use
                        // the normal setup and also attach the rights-adjustment handler.
                        if (_chart_style_type == ChartGroupType.multl_period_group)
                        {
                            AddMultiPeriodCandlePack();
                        }
                        else
                        {
                            AddNomalCandlePack();
                            addChufuquanHandle();
                        }
                        // The candle pack becomes the gather's main series, and every pane added
                        // later goes into all_other_serise.
                        gather.main_serise = _candle_navi.series_pack;
                        // Completes the focus request made through foucs_return_to_chart_group.
                        // When the candle chart becomes visible while the flag is set, it takes
                        // keyboard focus and the flag is cleared, so focus is taken only once per
                        // request.
                        _candle_navi.IsVisibleChanged += (sender, e) =>
                        {
                            if (_candle_navi.IsVisible)
                            {
                                if (_foucs_return_to_chart_group)
                                {
                                    _candle_navi.Focusable = true;
                                    _candle_navi.Focus();
                                    _foucs_return_to_chart_group = false;
                                }
                            }
                        };
                        // The candle canvas uses the candle info-bar layout and normal label mode
                        // on both y axes.
                        _candle_navi.core_chart.canvas.info_mine_bar_layout_type = InfoMineBarLayoutType.candle;
                        _candle_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                        _candle_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                        // The candle chart becomes the group's summary reporter; is_mulity_trend
                        // later reads the pack of this same field.
                        _candle_navi.is_summary_reporter = true;
                        chart_which_has_summary_reporter = _candle_navi;
                        // Registers the candle chart as a pane; the set button is collapsed right
                        // after it.
                        add_chart(_candle_navi, true, false, true);
                        _candle_navi.core_chart.set_button.Visibility = System.Windows.Visibility.Collapsed;
                        FillTitleBarContent(null, GetType(), null);
                        // The trend_and_candle and candle_and_trade styles get a title bar without
                        // the indicator combo box; every other style gets the combo.
                        if (_chart_style_type == ChartGroupType.trend_and_candle || _chart_style_type == ChartGroupType.candle_and_trade)
                        {
                            set_candle_pack_title_bar(_candle_navi, false);
                        }
                        else
                        {
                            set_candle_pack_title_bar(_candle_navi, true);
                        }
                    }
                    else if (a_indictorKey == "Candle9ZhuanPack" ||
                             a_indictorKey == "CandleDkxPack")
                    {
                        // These overlays are drawn on the current _candle_navi, so CandlePack must
                        // appear earlier in the list for them to land on the chart this setter
                        // built. Here is_in_quotation is passed through.
                        var l22 = add_to_main_chart(a_indictorKey, _candle_navi, _family, false, false, false, group_id,is_in_quotation);
                        list_toggle.Add(l22);
                    }
                    else if (a_indictorKey == "CandleBollPack" ||
                             a_indictorKey == "CandleBbiPack" ||
                             a_indictorKey == "CandleExpmaPack" ||
                             a_indictorKey == "CandleEnePack")
                    {
                        // Same overlay path as above, except that the last argument is always
                        // false, whatever is_in_quotation is.
                        var l23 = add_to_main_chart(a_indictorKey, _candle_navi, _family, false,
                            false, false, group_id,false);
                        list_toggle.Add(l23);
                    }
                    else if (a_indictorKey == "candle_volume_pack")
                    {
                        // Volume and function keys each get their own pane. The pane shares
                        // grid_mask, its pack goes into the gather's other series, and its top bar
                        // uses the security-name brush.
                        ChartWidget calc_navi = ModuleHost.GetViewableModule
                            (InternalKeys.Charting).CreateWidget() as ChartWidget;
                        calc_navi.set_mask(grid_mask);
                        calc_navi.set_series_pack("candle_volume_pack", _family, false, group_id);
                        gather.all_other_serise.Add(calc_navi.series_pack);
                        ContentControlExtension.SetForegroundKey(calc_navi.core_chart.top_bar, "Brush.SecurityName");
                        // The last argument is true except in multi-period groups, where
                        // is_multi_period flips it to false.
                        var l24 = add_chart(calc_navi, true, true, !is_multi_period);
                        list_toggle.Add(l24);
                    }
                    else if (a_indictorKey == "CandleFunctionPack")
                    {
                        ChartWidget calc_navi = ModuleHost.GetViewableModule
                            (InternalKeys.Charting).CreateWidget() as ChartWidget;
                        calc_navi.set_mask(grid_mask);
                        calc_navi.set_series_pack("CandleFunctionPack", _family, false, group_id);
                        gather.all_other_serise.Add(calc_navi.series_pack);
                        ContentControlExtension.SetForegroundKey(calc_navi.core_chart.top_bar, "Brush.SecurityName");
                        var l25 = add_chart(calc_navi, true, true, !is_multi_period);
                        list_toggle.Add(l25);
                    }
                    else if (a_indictorKey == indictorskeys.CandleMaPack)
                    {
                        // The MA overlay's first flag is the inverse of is_quotation_chart_group,
                        // and its second flag is always true.
                        var l26 = add_to_main_chart(a_indictorKey, _candle_navi, _family, !is_quotation_chart_group, true,
                            false, group_id,is_in_quotation);
                        list_toggle.Add(l26);

                    }
                    else if (a_indictorKey == "TradeVolumePack")
                    {
                        // TradeVolumePack collapses both the top bar and the top panel, and always
                        // passes false as the last add_chart argument.
                        ChartWidget calc_navi = ModuleHost.GetViewableModule
                             (InternalKeys.Charting).CreateWidget() as ChartWidget;
                        calc_navi.set_mask(grid_mask);
                        calc_navi.set_series_pack(a_indictorKey, _family, false, group_id);
                        calc_navi.core_chart.top_bar.Visibility = Visibility.Collapsed;
                        calc_navi.core_chart.top_panel.Visibility = Visibility.Collapsed;

                        gather.all_other_serise.Add(calc_navi.series_pack);
                        var l25 = add_chart(calc_navi, true, true, false);
                        list_toggle.Add(l25);
                    }
                    else if (a_indictorKey == "VolumePack")
                    {
                        // VolumePack collapses only the top bar and keeps the top panel visible;
                        // it also always passes false.
                        ChartWidget calc_navi = ModuleHost.GetViewableModule
                             (InternalKeys.Charting).CreateWidget() as ChartWidget;
                        calc_navi.set_mask(grid_mask);
                        calc_navi.set_series_pack(a_indictorKey, _family, false, group_id);
                        calc_navi.core_chart.top_bar.Visibility = Visibility.Collapsed;

                        gather.all_other_serise.Add(calc_navi.series_pack);
                        var l25 = add_chart(calc_navi, true, true, false);
                        list_toggle.Add(l25);
                    }
                    else
                    {
                        // Any other key goes through the add_chart overload that takes the key and
                        // the gather directly, so that overload creates the pane itself.
                        Boolean is_main_serise_in_group = false;
                        // Worked cases: a style at or below normal gives true, multl_period_group
                        // gives false, and any other style keeps the initial false.
                        if (_chart_style_type <= ChartGroupType.normal ||
                                    _chart_style_type == ChartGroupType.multl_period_group)
                        {
                            is_main_serise_in_group = _chart_style_type == ChartGroupType.multl_period_group ? false : true;
                        }
                        var l25 = add_chart(a_indictorKey, gather, false, true,
                            is_main_serise_in_group);
                        // These two keys get a smaller icon resource, the smallest font and a 12
                        // by 12 icon on their toggle button.
                        if (a_indictorKey == indictorskeys.CandleCapitalWarehousePack || a_indictorKey == indictorskeys.CandleFundBarginHuntingPack)
                        {
                            l25.Image_Res = "DrawingGroup.L2.Small";
                            TextBlockExtension.SetFontSizeKey(l25._tb_content, "FontSize.Smallest");
                            l25._ico_const.Width = 12;
                            l25._ico_const.Height = 12;
                        }
                        list_toggle.Add(l25);
                    }

                }
                // In quotation mode, the Python formula file paths from both
                // GetFormulaPythonPathFiles calls are appended to indicatorFunctionKeys before the
                // formula panes are built.
                if (is_in_quotation)
                {
                    foreach (var path in Helpers.GetFormulaPythonPathFiles(false))
                    {
                        indicatorFunctionKeys.Add(path);
                    }
                    foreach (var item in Helpers.GetFormulaPythonPathFiles(true))
                    {
                        indicatorFunctionKeys.Add(item);

                    }
                }

                // Each function key that passes CheckKeyName becomes its own formula pane, built
                // by SetFunctionSeriesPack.
                foreach (var indicatorFunctionKey in indicatorFunctionKeys)
                {
                    if (CheckKeyName(indicatorFunctionKey))
                    {
                        ChartWidget calc_navi = ModuleHost.GetViewableModule
                            (InternalKeys.Charting).CreateWidget() as ChartWidget;
                        calc_navi.set_mask(grid_mask);
                        SetFunctionSeriesPack(calc_navi, indicatorFunctionKey, _family, false, group_id);
                        gather.all_other_serise.Add(calc_navi.series_pack);
                        ContentControlExtension.SetForegroundKey(calc_navi.core_chart.top_bar, "Brush.SecurityName");
                        var l25 = add_chart(calc_navi, true, true, !is_multi_period);

                        list_toggle.Add(l25);
                    }
                }

                // The first child of chart_grid, which is normally the main chart, supplies the
                // plot canvas that grid_mask treats as the main one.
                if (chart_grid.Children.Count != 0)
                {
                    if (chart_grid.Children[0] != null)
                    {
                        grid_mask.main_grid_plot_canvas = (chart_grid.Children[0] as ChartWidget).core_chart.canvas;
                    }
                }

                // A trend-family group whose style is at or below candle_and_trade also gets a
                // toggle button from AddToTrendChart for _trend_navi.
                if (family == chart_family.trend && _chart_style_type <= ChartGroupType.candle_and_trade)
                {
                    IconToggleButton l23 = AddToTrendChart(_trend_navi, false,false,false, -1, true);
                    list_toggle.Add(l23);
                }

                // Publishing under group_id replaces any earlier gather for this group.
                // AddIndicatorKeys looks up this same entry.
                ChartGroupManager.get_instance().m_dic_group_id_to_series_pack[group_id] = gather;
            }
        }

        /// <summary>
        /// Returns true only when no button in list_toggle already has this Name and the string is
        /// accepted as a WPF element Name.
        /// </summary>
        private bool CheckKeyName(string name)
        {
            try
            {
                // Null entries in list_toggle are skipped; a matching Name means the pane already
                // exists.
                foreach (var iconToggleButton in list_toggle)
                {
                    if (iconToggleButton != null && iconToggleButton.Name == name)
                    {
                        return false;
                    }
                }
                // WPF throws when an invalid element name is assigned to FrameworkElement.Name.
                // The throwaway control is used only for that check, and the catch turns the
                // exception into false.
                var con = new UserControl { Name = name };
                return true;

            }
            catch (System.Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Makes the given ChartWidget a formula pane whose pack is a CandleFormulaPack built from
        /// the name. Each call attaches new event handlers, so calling it twice on the same widget
        /// doubles them.
        /// </summary>
        public void SetFunctionSeriesPack(ChartWidget chart_navi, string
            series_pack_name, chart_family family, bool is_main_series_in_group = false, int group_manager_id = -1,
            BasicChartType type = BasicChartType.index)
        {
            chart_navi.core_chart.canvas.ClipToBounds = true;
            chart_navi.core_chart._BasicChartType = type;
            // The series pack name is passed for two constructor arguments.
            chart_navi.series_pack = new CandleFormulaPack(chart_navi, series_pack_name, series_pack_name,
                is_main_series_in_group, group_manager_id);
            chart_navi.series_pack.family = family;
            chart_navi.core_chart.edit_button.Width = 16;
            chart_navi.core_chart.edit_button.Height = 16;
            chart_navi.core_chart.edit_button.Content = new WeldalioIcon("DrawingGroup.EditWrite");
            // The set button docks to the right of the chart's top area.
            DockPanel.SetDock(chart_navi.core_chart.set_button, Dock.Right);
            // Clicking the 16 by 16 edit icon opens the formula editor through ShowFuncEditor.
            chart_navi.core_chart.edit_button.MouseLeftButtonDown += ShowFuncEditor;
            // The edit button is shown only while the mouse is over the chart and is collapsed
            // again when the mouse leaves.
            chart_navi.MouseEnter += (sender, e) =>
            {
                chart_navi.core_chart.edit_button.Visibility = Visibility.Visible;
            };
            chart_navi.MouseLeave += (sender, e) =>
            {
                chart_navi.core_chart.edit_button.Visibility = Visibility.Collapsed;
            };
        }

        /// <summary>
        /// Removals run before additions, so a key named in both lists ends up with a fresh pane.
        /// </summary>
        public void AddIndicatorKeys(List<string> keys, List<string> removekeys)
        {
            foreach (var remove in removekeys)
            {
                // Matches are gathered first and removed afterwards, because removing from
                // list_toggle while enumerating it would throw.
                var temp_removes = new List<IconToggleButton>();
                foreach (var toggle_button in this.list_toggle)
                {
                    if (toggle_button != null && toggle_button.Name == remove)
                    {
                        temp_removes.Add(toggle_button);
                    }
                }

                // Each matching button is unchecked before it is dropped from list_toggle.
                foreach (var iconToggleButton in temp_removes)
                {
                    iconToggleButton.IsChecked = false;
                    list_toggle.Remove(iconToggleButton);
                }
            }

            // Additions skip CheckKeyName, so a key already present gets a second pane.
            foreach (var indicatorFunctionKey in keys)
            {
                ChartWidget calc_navi = ModuleHost.GetViewableModule
                    (InternalKeys.Charting).CreateWidget() as ChartWidget;
                calc_navi.set_mask(grid_mask);
                SetFunctionSeriesPack(calc_navi, indicatorFunctionKey, _family, false, group_id);
                GroupGather gather = null;
                // A pane is registered only when ChartGroupManager holds a gather for group_id,
                // which means the indicatorKeys setter has run. Otherwise the new widget is built
                // but never added.
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(group_id, out gather))
                {
                    gather.all_other_serise.Add(calc_navi.series_pack);
                    ContentControlExtension.SetForegroundKey(calc_navi.core_chart.top_bar, "Brush.SecurityName");
                    var l25 = add_chart(calc_navi, true, true, false);
                    list_toggle.Add(l25);
                }
            }
            // The toggle panel is resized once, after every removal and addition.
            toggle_panel.resizePanel();
        }

        /// <summary>
        /// The same TitleBarConfig instance serves as the trend chart's top-bar content and as its
        /// titleConfig, and it is also kept in title_trend_config.
        /// </summary>
        void AddTrendChartTitleBar(ChartWidget trend_navi)
        {
            title_trend_config = new TitleBarConfig { FieldConfigList = TitleConfigStyle.normal_trend };
            trend_navi.core_chart.top_bar.Content = title_trend_config;
            trend_navi.core_chart.titleConfig = title_trend_config;
        }

        /// <summary>
        /// Builds the indicator combo box for the candle title bar. The first item is hidden and
        /// acts as the "nothing chosen" state.
        /// </summary>
        private WeldalioComboBox MakeCombox()
        {
            var IndexSetCombox = new WeldalioComboBox
            {
                Margin = new Thickness(12, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            ControlExtension.SetFontSizeKey(IndexSetCombox, "FontSize.Smallest");
            ControlExtension.SetForegroundKey(IndexSetCombox, "Brush.SecurityName");

            // The first item added is collapsed by AddComboxItemTop, so index 0 never shows in the
            // drop-down. The other items are plain entries with no handlers.
            AddComboxItemTop(IndexSetCombox, "指标");
            AddComboxItemTop(IndexSetCombox, "MA");

            AddComboxItemTop(IndexSetCombox, "BOLL");

            AddComboxItemTop(IndexSetCombox, "牛熊线");
            AddComboxItemTop(IndexSetCombox, "神奇九转");
            AddComboxItemTop(IndexSetCombox, "多空线");
            AddComboxItemTop(IndexSetCombox, "EXPMA");
            AddComboxItemTop(IndexSetCombox, "ENE");

            // Choosing index 0 does nothing. Any real choice hands focus back to the main chart
            // through the foucs_return_to_chart_group setter.
            IndexSetCombox.SelectionChanged += (sender, e) =>
            {
                if (IndexSetCombox.SelectedIndex == 0)
                {
                    return;
                }
                if (IndexSetCombox.SelectedItem == null)
                {
                    IndexSetCombox.SelectedIndex = 0;
                }
                // Setting this property focuses the trend or K chart at once, and it also arms the
                // flag that the candle chart's visibility handler consumes.
                foucs_return_to_chart_group = true;

            };

            // When the combo becomes visible with no selection, it falls back to the hidden first
            // item.
            IndexSetCombox.IsVisibleChanged += (sender1, e1) =>
            {
                if (IndexSetCombox.IsVisible)
                {
                    if (IndexSetCombox.SelectedItem == null)
                    {
                        IndexSetCombox.SelectedIndex = 0;
                    }

                }
            };
            // The combo itself never takes keyboard focus, so key input stays with the chart.
            IndexSetCombox.Focusable = false;
            return IndexSetCombox;
        }

        /// <summary>
        /// Adds a text item that uses the smallest theme font and the static tab-item foreground.
        /// </summary>
        void AddComboxItemTop(ComboBox IndexSetCombox, string str)
        {
            var comboBoxItem = new System.Windows.Controls.ComboBoxItem()
            {
                Content = str,
                FontSize = Theme.SmallestFontSize,
                VerticalContentAlignment = VerticalAlignment.Center

            };
            ContentControlExtension.SetForegroundKey(comboBoxItem, "TabItem.Static.Foreground");
            IndexSetCombox.Items.Add(comboBoxItem);
            // Only the item whose text equals the first string MakeCombox adds is collapsed.
            if (str == "指标")
            {
                comboBoxItem.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Unlike AddComboxItemTop, these items are not focusable and are tied to list_toggle
        /// through their Selected and Unselected events.
        /// </summary>
        void AddComboxItem(ComboBox IndexSetCombox, string str)
        {
            var comboBoxItem = new System.Windows.Controls.ComboBoxItem()
            {
                Focusable = false,
                IsTabStop = false,
                Content = str,
                FontSize = Theme.SmallestFontSize,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            IndexSetCombox.Items.Add(comboBoxItem);
            // Selecting the item checks every toggle button whose Content text equals the item's
            // text. Buttons that are already checked are left alone.
            comboBoxItem.Selected += (sender, e) =>
            {
                var temp = (sender as ComboBoxItem).Content.ToString();
                foreach (var iconToggleButton in list_toggle)
                {
                    if (iconToggleButton != null)
                    {
                        if (iconToggleButton != null)
                        {
                            var item = iconToggleButton;
                            if (item.Content.ToString().Equals(temp))
                            {
                                if (item.IsChecked == false)
                                {
                                    iconToggleButton.IsChecked = true;
                                }
                            }
                        }
                    }
                }

            };
            // Unselecting does the reverse: every matching checked button is unchecked.
            comboBoxItem.Unselected += (sender, e) =>
            {
                var temp = (sender as ComboBoxItem).Content.ToString();
                foreach (var iconToggleButton in list_toggle)
                {
                    if (iconToggleButton != null)
                    {
                        if (iconToggleButton != null)
                        {
                            var item = iconToggleButton;
                            if (item.Content.ToString().Equals(temp))
                            {
                                if (item.IsChecked == true)
                                {
                                    iconToggleButton.IsChecked = false;
                                }
                            }
                        }
                    }
                }

            };

        }

        /// <summary>
        /// Fills title_dock_panel, which becomes the candle chart's top-bar content. Children are
        /// added in a fixed left-to-right order: rights label, security name, combo, MA panel,
        /// overlap grid.
        /// </summary>
        void set_candle_pack_title_bar(ChartWidget candle_navi, bool show_index_set_combox)
        {
            candle_navi.core_chart.top_bar.Content = title_dock_panel;
            // The rights label is left out for multi-period groups, which also get no rights
            // button in the indicatorKeys setter.
            if (_chart_style_type != ChartGroupType.multl_period_group)
            {
                title_dock_panel.Children.Add(r_k_name_lab);
            }
            title_dock_panel.Children.Add(security_name_lab);
            // A new combo is made on each call and stored in IndexSetCombox, replacing the
            // previous reference.
            if (show_index_set_combox)
            {
                this.IndexSetCombox = MakeCombox();
                title_dock_panel.Children.Add(IndexSetCombox);
            }

            // title_ma_panel and title_dock_over_lap are fields, so the same elements are placed
            // in the panel every time this runs.
            title_dock_panel.Children.Add(title_ma_panel);
            title_dock_panel.Children.Add(title_dock_over_lap);
            DockPanel.SetDock(title_dock_over_lap, Dock.Left);

            // Appends three auto-width columns to the overlap grid. Each call adds three more on
            // top of any already there.
            for (int i = 0; i < 3; i++)
            {
                var col = new ColumnDefinition() { Width = GridLength.Auto };
                title_dock_over_lap.ColumnDefinitions.Add(col);
            }
        }

        /// <summary>
        /// Shows or collapses the toggle button panel.
        /// </summary>
        public bool show_tag
        {
            set { toggle_panel.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; }
        }

        /// <summary>
        /// The value sets the x grid ratio for trend packs, where the y ratio is fixed at 8, and
        /// both x counts for volume packs. Packs of other types are left untouched.
        /// </summary>
        public uint set_grid_or_axes_cout
        {
            set
            {
                foreach (ChartWidget chart_navi in chart_grid.Children)
                {
                    // The foreach casts every grid child to ChartWidget, the same rule as in the
                    // indicatorKeys setter.
                    if (chart_navi.series_pack is TrendAndMaPack)
                    {
                        (chart_navi.series_pack as TrendAndMaPack).grid_lines_x_ratios = value;
                        (chart_navi.series_pack as TrendAndMaPack).grid_lines_y_ratios = 8;
                    }

                    if (chart_navi.series_pack is VolumePack)
                    {
                        (chart_navi.series_pack as VolumePack).grid_line_x_ratio_count = value;
                        (chart_navi.series_pack as VolumePack).axex_x_ratio_count = value;

                    }
                }
            }
        }

        /// <summary>
        /// The value is always stored. Only two strings change the charts, and only trend and
        /// volume panes are affected; any other string is just kept.
        /// </summary>
        public string y_axis_style
        {

            get
            {
                return _y_axis_style;
            }
            set
            {
                _y_axis_style = value;
                // Hides both y axes on trend and volume panes.
                if (value == "axis_hide_y_and_ya")
                {
                    foreach (ChartWidget chart_navi in chart_grid.Children)
                    {
                        if (chart_navi.series_pack is TrendAndMaPack || chart_navi.series_pack is VolumePack)
                        {
                            chart_navi.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.axis_hide_y_and_ya;
                        }
                    }
                }

                else if (value == "small_helper")
                {
                    // Switches trend and volume panes to the mini layout: the pack, the y-axis
                    // area, both y axes, the x axis and the grid lines all get IsMiniApp set.
                    foreach (ChartWidget chart_navi in chart_grid.Children)
                    {
                        if (chart_navi.series_pack is TrendAndMaPack || chart_navi.series_pack is VolumePack)
                        {
                            (chart_navi.series_pack as TrendBasePack).IsMiniApp = true;
                            chart_navi.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.in_mini_app;

                            chart_navi.core_chart.canvas.axis_y.IsMiniApp = true;

                            chart_navi.core_chart.canvas.axis_ya.IsMiniApp = true;

                            chart_navi.core_chart.canvas.axis_x.IsMiniApp = true;

                            chart_navi.core_chart.canvas.grid_lines.IsMiniApp = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The setter stores the flag and immediately focuses the main chart for the current
        /// family. The candle visibility handler may also consume the flag later.
        /// </summary>
        public bool foucs_return_to_chart_group
        {
            get { return _foucs_return_to_chart_group; }
            set
            {
                _foucs_return_to_chart_group = value;
                // The trend and multi-day trend families focus _trend_navi.
                if (family == chart_family.trend || family == chart_family.mulity_trend)
                {
                    _trend_navi.Focusable = true;
                    _trend_navi.Focus();
                }
                else if (family == chart_family.k)
                {
                    // The k family looks up the candle chart by its fixed title through
                    // find_chart. Other families only store the flag.
                    var kchart = find_chart("K线");
                    kchart.Focusable = true;
                    kchart.Focus();
                }
            }
        }

        /// <summary>
        /// Returns the core chart of the trend chart for the trend family or of the candle chart
        /// for the k family. Every other family, or a chart that is not yet built, gives null.
        /// </summary>
        public object get_main_chart
        {
            get
            {
                if (family == chart_family.trend)
                {
                    if (_trend_navi != null)
                    {
                        return _trend_navi.core_chart;
                    }
                }
                else if (family == chart_family.k)
                {
                    if (_candle_navi != null)
                    {
                        return _candle_navi.core_chart;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The date shown by a trend chart. For any other family, or when no date can be found, it
        /// returns year 1, January 1, which equals DateTime.MinValue.
        /// </summary>
        public DateTime GetDate
        {
            get
            {
                if (family == chart_family.trend)
                {
                    if (_trend_navi != null)
                    {
                        // The first x-axis scale is used when the axis has any scales.
                        var nav = _trend_navi.core_chart.canvas.axis_x.get_scales();
                        if (nav.Count > 0)
                        {
                            return nav[0];
                        }
                        else
                        {
                            // With no scales yet, the market trade date is used, but only when the
                            // security has a non-empty session.
                            if (
                               !String.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(_security)))
                            {
                                string pre_close = time_zone_market_info_service.instance.GetTradeDate(_security);
                                try
                                {
                                    // The trade date must be eight digits in year, month, day
                                    // order. A parse failure is swallowed and falls through to the
                                    // default date.
                                    var ret = DateTime.ParseExact(pre_close, "yyyyMMdd",
                                   System.Globalization.CultureInfo.CurrentCulture);
                                    return ret;
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                        }

                    }
                }
                return new DateTime(1, 1, 1);
            }
        }

        public bool is_candle_db_click
        {
            get { return _is_Candle_db_click; }
            set { _is_Candle_db_click = value; }
        }

        /// <summary>
        /// For every pane, switches the bid area, the pack's actuion flag and, for trend and volume
        /// packs, the bid flag. Unlike menu_is_show_jihe, it neither restarts data feeds nor checks
        /// the multi-day count.
        /// </summary>
        public bool is_show_bid_message
        {
            set
            {
                foreach (ChartWidget chart_navi in chart_grid.Children)
                {
                    chart_navi.core_chart.canvas.has_jihe = value;
                    chart_navi.series_pack.is_need_actuion = value;
                    if (chart_navi.series_pack is TrendAndMaPack)
                    {
                        (chart_navi.series_pack as TrendAndMaPack).is_need_bid = value;
                    }
                    if (chart_navi.series_pack is VolumePack)
                    {
                        (chart_navi.series_pack as VolumePack).is_need_bid = value;
                    }
                }
            }
        }

        public bool is_have_cross_line
        {
            get
            {
                return _is_have_cross_line;
            }
            set
            {
                _is_have_cross_line = value;
            }
        }
        public bool show_unusual_button
        {
            get { return _show_unusual_button; }
            set
            {
                _show_unusual_button = value;
            }
        }

        public bool set_is_unusual_canvas
        {
            set
            {
            }
        }

        /// <summary>
        /// The getter reads the actuion flag from the trend chart found by find_chart with its
        /// fixed title. The setter applies the same flags as is_show_bid_message, with extra steps.
        /// </summary>
        public bool menu_is_show_jihe
        {
            get { return ((find_chart("分时") as ChartWidget).series_pack as TrendAndMaPack).is_need_actuion; }
            set
            {
                // Ignored for multi-day trend views: a count of 2 or more returns without changing
                // anything.
                if (((find_chart("分时") as ChartWidget).series_pack as TrendAndMaPack).mulity_day_trend_count > 1)
                {
                    return;
                }
                foreach (ChartWidget navi in chart_grid.Children)
                {
                    navi.core_chart.canvas.has_jihe = value;
                    navi.series_pack.is_need_actuion = value;
                    if (navi.series_pack is TrendAndMaPack)
                    {
                        (navi.series_pack as TrendAndMaPack).is_need_bid = value;
                        if (value)
                        {
                            // When turning the area on for a trend pane whose jihe_area is wider
                            // than 200, OnJiheAreaClick is called for that pane.
                            if (navi.core_chart.canvas.jihe_area.Width > 200)
                            {
                                this.OnJiheAreaClick(navi, true);
                            }
                        }
                    }

                    if (navi.series_pack is VolumePack)
                    {
                        (navi.series_pack as VolumePack).is_need_bid = value;
                    }
                    // Visible panes restart their data feed, stopping before starting, so the new
                    // flags take effect. Hidden panes keep their current feed.
                    if (navi.IsVisible)
                    {
                        navi.series_pack.StopDataFeed();
                        navi.series_pack.StartDataFeed();
                    }
                }
            }
        }

        /// <summary>
        /// For example, a trend pack with mulity_day_trend_count 1 gives false and one with 3 gives
        /// true; a candle summary reporter always gives false.
        /// </summary>
        public bool is_mulity_trend
        {
            get
            {
                return chart_which_has_summary_reporter.series_pack is TrendAndMaPack && (chart_which_has_summary_reporter.series_pack as TrendAndMaPack).mulity_day_trend_count > 1;
            }
        }

        /// <summary>
        /// When both charts exist, the trend chart wins, for reading as well as for writing.
        /// </summary>
        public bool menu_is_show_info_mine_bar
        {
            get
            {

                if (_trend_navi != null)
                {
                    return (_trend_navi.series_pack as TrendAndMaPack).is_need_info_mine_bar;

                }

                if (_candle_navi != null)
                {
                    return (_candle_navi.series_pack as CandlePack).IsNeedInfoMineBar;
                }
                return false;
            }
            set
            {
                if (_trend_navi != null)
                {
                    (_trend_navi.series_pack as TrendAndMaPack).set_is_show_info_mine_bar(value);
                }
                else if (_candle_navi != null)
                {
                    (_candle_navi.series_pack as CandlePack).set_is_show_info_mine_bar(value);
                }
            }
        }
        public bool IsEnableDoubleClick
        {

            get
            {
                return _IsEnableDoubleClick;
            }
            set
            {
                _IsEnableDoubleClick = value;
                // Handlers are detached first and attached again only when value is true, and only
                // to charts that exist at that time, so each chart holds at most one.
                if (_trend_navi != null)
                {
                    _trend_navi.MouseDoubleClick -= OnTrendDoubleClick;
                    if (value)
                    {
                        _trend_navi.MouseDoubleClick += OnTrendDoubleClick;
                    }
                }
                if (_candle_navi != null)
                {
                    _candle_navi.MouseDoubleClick -= OnCandleDoubleClick;
                    if (value)
                    {
                        _candle_navi.MouseDoubleClick += OnCandleDoubleClick;
                    }
                }
            }
        }

        private void OnTrendDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HandleDoubleClick(true);
        }

        private void OnCandleDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HandleDoubleClick(false);
        }

        /// <summary>
        /// Switches to the quotation page, sends the group's security through the keyboard result
        /// command, then opens either the trend tab or the group's period.
        /// </summary>
        private void HandleDoubleClick(bool IsTrend)
        {

            var args1 = new KeyboardElfResultCastArgs
            {
                new_security = security,
                from_type = (where_from_type)12
            };
            // The page switch comes first, so the commands after it act on the quotation page.
            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(args1, System.Windows.Application.Current.MainWindow);
            // A candle double-click still opens the trend tab when module_period is trend.
            if (IsTrend || module_period == Periods.trend)
            {
                //分时        
                ConsoleCommands.quotation_active_sub_page_tabitem.command.Execute(
                    new sub_page_path_args("分时", "", ""), ParentWindow);
            }

            else
            {
                // Other cases pass module_period to the period-change command, with the main
                // window as target.
                ConsoleCommands.quotation_period_change_command.command.Execute(
                    module_period, System.Windows.Application.Current.MainWindow);

            }
        }

    }

}
