/*
 * Builds and manages the toggle buttons that switch overlay packs on the main candle chart and the
 * nine-turn marker on the trend chart, and finds, resizes and removes the sub-charts held in
 * chart_grid. Each add method creates a pack or flag and registers its button in
 * list_all_main_toggle_btn and toggle_panel. It binds the button two-way to the IndexSetCombox
 * item with the same text and wires Checked/Unchecked handlers that enforce
 * max_open_toggle_button_count_zhutu, save the state under the page's layout keys and refresh the
 * main pack. The handlers share is_setting_btn_state: while it is true, changes they make to
 * IsChecked skip the handler bodies. The overrides request the code name to start the feed and
 * stop the limit tags on the trend chart.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.CompositeControl;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Weldalio.Widgets
{
    public partial class ChartGroupWidget : Weldalio.Sdk.ModuleModel.Widget, Weldalio.Sdk.ModuleModel.IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, Weldalio.Sdk.ModuleModel.i_zoominable, Weldalio.Sdk.ModuleModel.i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IBTSDateReplyed, ICancelDrawWarnLine, INewThemeColorChangedInterface, ISmallWindowConfig, ISmallWindowIndicatorConfig, IUSATradingStateSettable, ITempChartGroupForMultiPeriod
    {
        /// <summary>
        /// Flips the KCB_jihe_area width on every chart in chart_grid between 100 and 250, using
        /// the clicked chart's width to choose. A width of 100 or less becomes 250 and sends the
        /// enlarge action; anything wider becomes 100 and sends the zoom action. With reset set,
        /// the width is forced to 100 after the action for the computed direction has already been
        /// sent.
        /// </summary>
        private void OnKcbJiheAreaClick(ChartWidget chart_navi, bool reset = false)
        {
            // Only chart_navi's area is read, so the chart that was clicked decides the new width
            // for all the others.
            double kcb_width = chart_navi.series_pack.parent_canvas.KCB_jihe_area.Width;
            if (kcb_width <= 100)
            {
                kcb_width = 250;
                WeldalioBratenor.Current.SendActionInPage(BratenorAction.QuotationPage_Kcb_Kind_Chart_Enlarge, property: new string[] { "个股.盘后固价_放大" });
            }
            else
            {
                kcb_width = 100;
                WeldalioBratenor.Current.SendActionInPage(BratenorAction.QuotationPage_Kcb_Kind_Chart_Zoom, property: new string[] { "个股.盘后固价_缩小" });
            }
            if (reset)
            {
                kcb_width = 100;
            }

            // Each child is cast to ChartWidget by the foreach, so every child of chart_grid is
            // expected to be a chart here.
            foreach (ChartWidget item in chart_grid.Children)
            {
                if (item != null)
                {
                    // The area is rebuilt with height zero; only its Width is read back, by the
                    // check above.
                    item.series_pack.parent_canvas.KCB_jihe_area = new Rect(0, 0, kcb_width, (double)0.00M);
                    // Only TrendAndMaPack charts get StartDataFeed after the change; other pack
                    // types just receive the new rect.
                    if (item.series_pack is TrendAndMaPack)
                    {
                        (item.series_pack as TrendAndMaPack).StartDataFeed();
                    }
                }
            }
        }

        /// <summary>
        /// Lays out the sub-chart rows from the state of their toggle buttons. A checked button
        /// makes its chart visible and refreshes it from the main series for Security, and gives
        /// its row a weight of 3*. An unchecked one collapses the chart, and its Auto row then
        /// takes no height. Example: two checked rows both weighted 3* split the free height half
        /// and half.
        /// </summary>
        private void reset_indicator_row_height()
        {
            foreach (IconToggleButton icon_toggle_button in list_all_not_main_toggle_btn)
            {
                // The chart is found by the button's Name, so a button whose name matches no chart
                // is skipped.
                UIElement chart_item = find_chart(icon_toggle_button.Name);
                if (chart_item != null)
                {
                    int row = Grid.GetRow(chart_item);

                    if (icon_toggle_button.IsChecked.Value)
                    {
                        chart_item.Visibility = System.Windows.Visibility.Visible;
                        // IsNeedReSize is set before the refresh so that
                        // UpdateSeriseFromMainSeries runs with the resize request already in
                        // place.
                        if (chart_item is ChartWidget)
                        {
                            (chart_item as ChartWidget).series_pack.IsNeedReSize = true;
                            (chart_item as ChartWidget).series_pack.UpdateSeriseFromMainSeries(Security, false, true);
                        }
                        // Every visible row gets the same star weight, so visible sub-charts share
                        // the remaining height equally.
                        chart_grid.RowDefinitions[row].Height = new GridLength(3.0, GridUnitType.Star);
                    }
                    else
                    {
                        chart_item.Visibility = System.Windows.Visibility.Collapsed;
                        chart_grid.RowDefinitions[row].Height = GridLength.Auto;
                    }
                }

            }
        }
        /// <summary>
        /// Restarts every checked sub-chart backed by a CandleFormulaPack after clearing its
        /// is_loaded_python flag, so the pack loads again. Unchecked charts and other pack types
        /// are left as they are.
        /// </summary>
        public void UpdateMelvinexIndex()
        {
            foreach (IconToggleButton icon_toggle_button in list_all_not_main_toggle_btn)
            {
                UIElement chart_item = find_chart(icon_toggle_button.Name);
                if (chart_item != null && icon_toggle_button.IsChecked.Value && chart_item is ChartWidget)
                {
                    SecuritySeriesPack series_pack0 = (chart_item as ChartWidget).series_pack;
                    if (series_pack0 is CandleFormulaPack)
                    {
                        (series_pack0 as CandleFormulaPack).is_loaded_python = false;
                        (series_pack0 as CandleFormulaPack).RestartCandlePack();
                    }
                }
            }
        }

        /// <summary>
        /// Binds the button's IsChecked two-way to IsSelected of the first IndexSetCombox item
        /// whose Content text equals the button's Content text. Selecting that item in the combo
        /// box then checks the button, and checking the button selects the item. If no item
        /// matches, no binding is made.
        /// </summary>
        private void bingdingComboBox(IconToggleButton toggle_button)
        {
            string value_str = toggle_button.Content.ToString();
            {
                // add_to_main_chart adds its matching item before calling this; the other two add
                // methods create no item, so they bind only to an item that is already in the
                // combo box.
                foreach (ComboBoxItem combobox_item in IndexSetCombox.Items)
                {
                    if (combobox_item.Content.ToString().Equals(value_str))
                    {
                        //设置绑定
                        Binding binding = new Binding()
                        {
                            Source = combobox_item,
                            Path = new PropertyPath("IsSelected"),
                            Mode = BindingMode.TwoWay,
                        };
                        // After this, setting IsChecked on the button also pushes the value to the
                        // combo item, which is why the add methods set IsChecked only after
                        // calling this method.
                        BindingOperations.SetBinding(toggle_button, ToggleButton.IsCheckedProperty, binding);//双向绑定
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Creates one built-in candle overlay pack on main_navi from the key series_pack_name and
        /// records pack_name under that key in both name dictionaries. It adds the pack to the main
        /// CandlePack's AllMainSerise and makes a toggle button and a matching combo item. The
        /// button's handlers then show, hide and save the overlay. is_in_quotation reaches only
        /// CandleMaPack and, for two keys, turns on the new-feature badge.
        /// </summary>
        public IconToggleButton add_to_main_chart(string series_pack_name, ChartWidget main_navi, chart_family family, bool is_check, bool is_show, bool is_main_series_in_group = false, int group_manager_id = -1, bool is_in_quotation = false)
        {
            IconToggleButton toggle_button = new IconToggleButton();
            CandleBasePack series_pack = null;
            // The key chooses the pack class; the eight cases differ only in the class built,
            // except CandleMaPack, which also takes is_in_quotation.
            switch (series_pack_name)
            {
                case "CandleBollPack":
                    series_pack = new CandleBollPack(main_navi, is_main_series_in_group: is_main_series_in_group, main_chart_group_manager: group_manager_id);
                    break;
                case "CandleEnePack":
                    series_pack = new CandleEnePack(main_navi, is_main_series_in_group: is_main_series_in_group, main_chart_group_manager: group_manager_id);
                    break;
                case "CandleExpmaPack":
                    series_pack = new CandleExpmaPack(main_navi, is_main_series_in_group: is_main_series_in_group, main_chart_group_manager: group_manager_id);
                    break;
                case "Candle9ZhuanPack":
                    series_pack = new Candle9ZhuanPack(main_navi, is_main_series_in_group: is_main_series_in_group, main_chart_group_manager: group_manager_id);
                    break;
                case "CandleMaPack":
                    series_pack = new CandleMaPack(main_navi, is_main_series_in_group: is_main_series_in_group, main_chart_group_manager: group_manager_id, param_is_in_quotation:is_in_quotation);
                    break;
                case "CandleDkxPack":
                    series_pack = new CandleDkxPack(main_navi, is_main_series_in_group: is_main_series_in_group, main_chart_group_manager: group_manager_id);
                    break;
                case "CandleBbiPack":
                    series_pack = new CandleBbiPack(main_navi, is_main_series_in_group: is_main_series_in_group, main_chart_group_manager: group_manager_id);
                    break;
                case "CandleWuXianPuPack":
                    series_pack = new CandleWuXianPuPack(main_navi, is_main_series_in_group: is_main_series_in_group, main_chart_group_manager: group_manager_id);
                    break;
            }

            series_pack.family = family;
            system_variable_instance.instance.DicKeyToMainPackName[series_pack_name] = series_pack.pack_name;
            system_variable_instance.instance.DicKeyToPackName[series_pack_name] = series_pack.pack_name;

            (main_navi.series_pack as CandlePack).AllMainSerise.Add(series_pack);
            // With is_show the new pack becomes the displayed overlay, replacing whichever pack an
            // earlier call had set.
            if (is_show)
            {
                (main_navi.series_pack as CandlePack).cur_show_pack = series_pack;
            }

            // Text and Name both come from display_name; Name is what the MA checks below and
            // remove_chart compare against, while Tag keeps the original key.
            toggle_button.Text = series_pack.display_name;
            SetToggleButtonWidth(toggle_button, series_pack.display_name);
            toggle_button.Name = series_pack.display_name;
            toggle_button.Tag = series_pack_name;

            ComboBoxItem item = new ComboBoxItem();
            item.Content = series_pack.display_name;
            item.FontSize = Theme.Fonts.Smaller;
            item.VerticalContentAlignment = VerticalAlignment.Center;
            // Reports the text of the combo box's selected item as a tracking action; nothing is
            // sent while no item is selected.
            item.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                if (IndexSetCombox.SelectedItem != null)
                {
                    WeldalioBratenor.Current.SendActionExactPage(BratenorAction.QuotationPage_SelectIndicator_MainChart_Indicator, PageNames.QuotationPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, (IndexSetCombox.SelectedItem as ComboBoxItem).Content.ToString(), "主图", "指标");
                }
            };
            item.SetForegroundKey(BrushKeys.C2);
            IndexSetCombox.Items.Add(item);
            if (is_in_quotation)
            {
                // Only these two keys get the badge, and it is checked again each time the button
                // becomes visible, so it disappears once set_adorner finds the stored flag.
                if (series_pack_name == "Candle9ZhuanPack" || series_pack_name == "CandleWuXianPuPack")
                {

                    toggle_button.IsVisibleChanged += (s1, e1) =>
                    {
                        if ((bool)e1.NewValue)
                        {
                            set_adorner(series_pack_name, toggle_button);

                        }
                        else
                        {
                            set_has_adorner(toggle_button, false);
                        }
                    };
                }

            }


            // Adding to list_all_main_toggle_btn makes this button count toward the main-chart
            // limit; docking left lines the buttons up in the order they are added.
            list_all_main_toggle_btn.Add(toggle_button);
            DockPanel.SetDock(toggle_button, Dock.Left);
            toggle_panel.Children.Add(toggle_button);
            bingdingComboBox(toggle_button);
            // IsChecked is set before the Checked and Unchecked handlers are attached, so the
            // starting state is neither limit-checked nor saved to the layout.
            toggle_button.IsChecked = is_check;

            // For guests on these two keys the message box is shown and the press is marked
            // handled, so the button does not toggle.
            toggle_button.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                if (series_pack_name == "Candle9ZhuanPack" || series_pack_name == "CandleBbiPack")
                {
                    if (Helpers.GetSpecialConfig(Functions.user_guest, true) && NewProtocol.CurrentToken.IsGuest)
                    {
                        Helpers.ShowGuestUserMessageBox(new List<string>()
                    {
                    "尊敬的用户：",
                    "    您好，同花顺小秘提醒您正式注册登录之后可获得更多看盘特权，提升看盘体验\r\n",
                    "用户特权：",
                    "1.毫秒级的行情数据传输速度",
                    "2.同花顺深一度特色指标牛熊线、神奇九转等",
                    "3.新增核心功能抢先体验。",
                    "......",
                    }, 518, 516);
                        e.Handled = true;
                    }
                }
            };

            // On a user check: roll back if the limit is exceeded, otherwise report, save the
            // layout state, align the period and show this pack as the current overlay.
            toggle_button.Checked += (sender, e) =>
            {
                is_aotu_checked = false;

                if (is_setting_btn_state)
                {
                    return;
                }

                // The count already includes this button, since it is checked when the event
                // fires. Example: with a limit of 3 and three buttons on, checking a fourth gives
                // 4 > 3 and it is turned off again.
                if (get_cur_open_toggle_button_count_zhutu() > max_open_toggle_button_count_zhutu)
                {
                    // This reset is wrapped in is_setting_btn_state, so the Unchecked handler
                    // below does not run for it.
                    is_setting_btn_state = true;
                    toggle_button.IsChecked = false;
                    is_setting_btn_state = false;

                    // The tip appears only when the change came from the mouse or the menu, not
                    // from a check made in code.
                    if (toggle_button.IsMouseOver || toggle_button.IsMenuButtonClicked)
                    {
                        TippBox.Show("Common.TipBox.MainReachMaxIndexNum", this, PlacementMode.Center, times: 1);
                    }
                    return;

                }

                if (toggle_button.IsMouseOver)
                {
                    WeldalioBratenor.Current.SendActionInPage(BratenorAction.QuotationPage_GuPage_Select_Category, property: new string[] { (sender as ToggleButton).Name, "指标" });
                }

                // Saving happens only for the Main family, after the first init, and for Main or
                // Mutil group types; the value is stored under the page's candle_index key with
                // display_name as the item.
                if (this.family == chart_family.Main && !this.is_first_init && this.IsTypeCanSetLayout(this.chart_style_type))
                {
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + this.page_name + "/candle_index", series_pack.display_name, "true");

                    // With this config on, the MA button's state is also mirrored into
                    // show_candle_ave.
                    if (Helpers.GetSpecialConfig(Functions.IndicatorShowAveHjUseGeren, false))
                    {
                        if (toggle_button.Name == "MA")
                        {
                            personal_center.instance.SetValue("function_set/information/show_candle_ave", "true", true);
                        }
                    }
                }

                // The overlay takes the main pack's candle period so it matches the bars it is
                // drawn over.
                CandlePack candle_pack = main_navi.series_pack as CandlePack;
                if (candle_pack != null)
                {
                    series_pack.candle_period = candle_pack.candle_period;
                }

                this.is_first_load_main_title_bar = true;

                this.SetShowMaPanel(true, series_pack: series_pack);

                if (series_pack != null)
                {
                    (main_navi.series_pack as CandlePack).cur_show_pack = series_pack;
                }

                // IsChecked is already true, so this guarded assignment raises no further Checked
                // event; menu_is_show_ma_line is cleared in the same guarded step.
                is_setting_btn_state = true;
                menu_is_show_ma_line = false;
                toggle_button.IsChecked = true;
                is_setting_btn_state = false;
            };

            // On a user uncheck: clear the nine-turn marks if the nine-turn pack is showing, save
            // false to the layout, and clear cur_show_pack.
            toggle_button.Unchecked += (sender, e) =>
            {
                if (is_setting_btn_state)
                {
                    return;
                }
                // This tests the pack currently shown, not the pack behind this button.
                if ((main_navi.series_pack as CandlePack).cur_show_pack is Candle9ZhuanPack)
                {
                    NineControl nc = main_navi.core_chart.FindNineControl() as NineControl;
                    if (nc != null)
                    {
                        nc.Clear();
                    }
                }

                if (this.family == chart_family.Main && !this.is_first_init && this.IsTypeCanSetLayout(this.chart_style_type))
                {
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + this.page_name + "/candle_index", series_pack.display_name, "false");

                    if (Helpers.GetSpecialConfig(Functions.IndicatorShowAveHjUseGeren, false))
                    {
                        if (toggle_button.Name == "MA")
                        {
                            personal_center.instance.SetValue("function_set/information/show_candle_ave", "False", true);
                        }
                    }
                }

                (main_navi.series_pack as CandlePack).cur_show_pack = null;
            };

            return toggle_button;
        }

        /// <summary>
        /// Only Main and Mutil chart groups save button states to the layout.
        /// </summary>
        private bool IsTypeCanSetLayout(ChartGroupType chart_style_type)
        {
            if (chart_style_type == ChartGroupType.Main || chart_style_type == ChartGroupType.Mutil)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds a formula-based overlay (CandleMainFormulaPack) named by pack_name and
        /// display_name, tracked in gather.all_main_serise instead of AllMainSerise. Checking it
        /// adds the pack to gather and restarts the main candle feed; unchecking removes every
        /// gather entry with the same pack_name and restarts the feed again. The dictionaries are
        /// keyed by display_name here, while add_to_main_chart keys them by its pack key.
        /// </summary>
        public IconToggleButton add_funcpack_to_main_chart(string pack_name, string display_name, bool is_system, GroupGather gather, ChartWidget main_navi, chart_family family, bool is_check, bool is_show, bool is_main_series_in_group = false, int group_manager_id = -1, bool is_in_quotation = false)
        {
            IconToggleButton toggle_button = new IconToggleButton();

            CandleBasePack series_pack = new CandleMainFormulaPack(main_navi, pack_name, display_name, is_system, true, is_main_series_in_group: is_main_series_in_group, main_chart_group_manager: group_manager_id);

            series_pack.family = family;

            system_variable_instance.instance.DicKeyToMainPackName[display_name] = series_pack.pack_name;
            system_variable_instance.instance.DicKeyToPackName[display_name] = series_pack.pack_name;

            // With is_show false the pack only joins gather when its button is checked later.
            if (is_show)
            {
                gather.all_main_serise.Add(series_pack);
            }

            toggle_button.Text = series_pack.display_name;
            SetToggleButtonWidth(toggle_button, series_pack.display_name);
            toggle_button.Name = series_pack.display_name;
            toggle_button.Tag = pack_name;
            // IsSystemButton is false to mark this as a formula button rather than a built-in one.
            toggle_button.IsSystemButton = false;


            list_all_main_toggle_btn.Add(toggle_button);
            DockPanel.SetDock(toggle_button, Dock.Left);
            toggle_panel.Children.Add(toggle_button);
            bingdingComboBox(toggle_button);

            if (is_in_quotation)
            {
                // The badge applies to the nine-turn pack under either of its two names.
                if (pack_name == "Candle9ZhuanPack" || pack_name == "神奇九转")
                {

                    toggle_button.IsVisibleChanged += (s1, e1) =>
                    {
                        if ((bool)e1.NewValue)
                        {
                            set_adorner(pack_name, toggle_button);

                        }
                        else
                        {
                            set_has_adorner(toggle_button, false);
                        }

                    };
                }

            }


            // Same guest gate as the built-in variant; the press is marked handled so the button
            // does not toggle.
            toggle_button.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                if (pack_name == "神奇九转" || pack_name == "Candle9ZhuanPack")
                {
                    if (Helpers.GetSpecialConfig(Functions.user_guest, true) && NewProtocol.CurrentToken.IsGuest)
                    {
                        Helpers.ShowGuestUserMessageBox(new List<string>()
                    {
                    "尊敬的用户：",
                    "    您好，同花顺小秘提醒您正式注册登录之后可获得更多看盘特权，提升看盘体验\r\n",
                    "用户特权：",
                    "1.毫秒级的行情数据传输速度",
                    "2.同花顺深一度特色指标牛熊线、神奇九转等",
                    "3.新增核心功能抢先体验。",
                    "......",
                    }, 518, 516);
                        e.Handled = true;
                    }
                }
            };

            // Set after the preview handler but before Checked and Unchecked are attached, so the
            // starting state triggers no save and no feed restart.
            toggle_button.IsChecked = is_check;

            toggle_button.Checked += (sender, e) =>
            {
                is_aotu_checked = false;
                if (is_setting_btn_state)
                {
                    return;
                }

                if (get_cur_open_toggle_button_count_zhutu() > max_open_toggle_button_count_zhutu)
                {
                    // As in the built-in variant, this rollback is guarded, so Unchecked does not
                    // run and persist a false state.
                    is_setting_btn_state = true;
                    toggle_button.IsChecked = false;
                    is_setting_btn_state = false;

                    if (toggle_button.IsMouseOver || toggle_button.IsMenuButtonClicked)
                    {
                        // The menu flag is cleared once the tip is shown, so it does not carry
                        // over to the next check.
                        toggle_button.IsMenuButtonClicked = false;
                        TippBox.Show("Common.TipBox.MainReachMaxIndexNum", this, PlacementMode.Center, times: 1);
                    }

                    return;
                }

                this.is_first_load_main_title_bar = true;

                if (toggle_button.IsMouseOver)
                {
                    WeldalioBratenor.Current.SendActionInPage(BratenorAction.QuotationPage_GuPage_Select_Category, property: new string[] { (sender as ToggleButton).Name, "指标" });
                }

                if (this.family == chart_family.Main && !this.is_first_init && this.IsTypeCanSetLayout(this.chart_style_type))
                {
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + this.page_name + "/candle_index", series_pack.display_name, "true");
                    if (Helpers.GetSpecialConfig(Functions.IndicatorShowAveHjUseGeren, false))
                    {
                        if (toggle_button.Name == "MA")
                        {
                            personal_center.instance.SetValue("function_set/information/show_candle_ave", "true", true);
                        }
                    }
                }

                // The overlay takes the main pack's period and Security and is added to gather;
                // the feed is then stopped and started so the main pack runs again with the
                // overlay included.
                CandlePack candle_pack = main_navi.series_pack as CandlePack;
                if (candle_pack != null)
                {
                    series_pack.candle_period = candle_pack.candle_period;
                    series_pack.Security = candle_pack.Security;
                    gather.all_main_serise.Add(series_pack);
                    candle_pack.hold_event_bar = true;
                    candle_pack.StopDataFeed();
                    candle_pack.StartDataFeed();
                }

                is_setting_btn_state = true;
                toggle_button.IsChecked = true;
                is_setting_btn_state = false;
            };

            // On a user uncheck: clear nine-turn marks, save false, drop this pack from gather,
            // clear the drawings and restart the main feed.
            toggle_button.Unchecked += (sender, e) =>
            {
                if (is_setting_btn_state)
                {
                    return;
                }

                if ((main_navi.series_pack as CandlePack).cur_show_pack is Candle9ZhuanPack)
                {
                    NineControl nc = main_navi.core_chart.FindNineControl() as NineControl;
                    if (nc != null)
                    {
                        nc.Clear();
                    }
                }

                if (this.family == chart_family.Main && !this.is_first_init && this.IsTypeCanSetLayout(this.chart_style_type))
                {
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + this.page_name + "/candle_index", series_pack.display_name, "false");
                    if (Helpers.GetSpecialConfig(Functions.IndicatorShowAveHjUseGeren, false))
                    {
                        if (toggle_button.Name == "MA")
                        {
                            personal_center.instance.SetValue("function_set/information/show_candle_ave", "False", true);
                        }
                    }
                }

                this.is_first_load_main_title_bar = true;

                // Matching is by pack_name, so any entry sharing the name is dropped too. Every
                // formula pack in gather has its drawing cleared, kept or not. Example: gather {A,
                // B}, uncheck B: the set becomes {A}, A and B are both cleared, and the restart
                // below draws A again.
                HashSet<SecuritySeriesPack> temp_set = new HashSet<SecuritySeriesPack>();

                foreach (SecuritySeriesPack p in gather.all_main_serise)
                {
                    if (p.pack_name != series_pack.pack_name)
                    {
                        temp_set.Add(p);
                    }

                    if (p is CandleMainFormulaPack)
                    {
                        (p as CandleMainFormulaPack).ClearReDraw();
                    }
                }

                // From here on, all_main_serise holds a HashSet, so adding the same pack object
                // again on a later check does not duplicate it.
                gather.all_main_serise = temp_set;

                // This pack is cleared as well, in case it was not in gather.
                series_pack.ClearReDraw();
                CandlePack candle_pack = main_navi.series_pack as CandlePack;
                if (candle_pack != null)
                {
                    candle_pack.hold_event_bar = true;
                    candle_pack.StopDataFeed();
                    candle_pack.StartDataFeed();
                }
            };

            return toggle_button;
        }

        /// <summary>
        /// Adds the single nine-turn button for the trend chart, whose main_navi.series_pack must
        /// be a TrendAndMaPack. The handlers switch is_show_9zhuan on the pack and save the state
        /// under the page's trend_index key. is_show writes _is_show_9zhuan directly, while the
        /// handlers write is_show_9zhuan.
        /// </summary>
        public IconToggleButton AddToTrendChart(ChartWidget main_navi, bool is_check, bool is_show, bool is_main_series_in_group = false, int group_manager_id = -1, bool is_in_quotation = false)
        {
            IconToggleButton toggle_button = new IconToggleButton();

            toggle_button.Text = "分时九转";
            toggle_button.Name = "分时九转";


            // This button goes into the main-chart list, so it counts toward
            // get_cur_open_toggle_button_count_zhutu, although its own Checked handler does not
            // apply the limit.
            list_all_main_toggle_btn.Add(toggle_button);
            DockPanel.SetDock(toggle_button, Dock.Left);
            toggle_panel.Children.Add(toggle_button);
            SetToggleButtonWidth(toggle_button, "分时九转");

            bingdingComboBox(toggle_button);

            // Set before the handlers are attached, so the starting state is not saved.
            toggle_button.IsChecked = is_check;
            if (is_show)
            {
                (main_navi.series_pack as TrendAndMaPack)._is_show_9zhuan = true;
            }

            toggle_button.Checked += (sender, e) =>
            {
                is_aotu_checked = false;

                if (is_setting_btn_state)
                {
                    return;
                }

                // Guests cannot turn the marker on: the button is turned off and the message box
                // is shown.
                if (Helpers.GetSpecialConfig(Functions.user_guest, true) && NewProtocol.CurrentToken.IsGuest)
                {
                    // This reset is not wrapped in is_setting_btn_state, so the Unchecked handler
                    // below runs for it, setting is_show_9zhuan false and saving false after the
                    // first init.
                    toggle_button.IsChecked = false;
                    Helpers.ShowGuestUserMessageBox(new List<string>()
                    {
                    "尊敬的用户：",
                    "    您好，同花顺小秘提醒您正式注册登录之后可获得更多看盘特权，提升看盘体验\r\n",
                    "用户特权：",
                    "1.毫秒级的行情数据传输速度",
                    "2.同花顺深一度特色指标牛熊线、神奇九转等",
                    "3.新增核心功能抢先体验。",
                    "......",
                    }, 518, 516);
                    return;
                }

                (main_navi.series_pack as TrendAndMaPack).is_show_9zhuan = true;

                // Saving on check skips RedGreenPositive groups, while the Unchecked handler saves
                // for any group type.
                if (!this.is_first_init && this.chart_style_type != ChartGroupType.RedGreenPositive)
                {
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + this.page_name + "/trend_index", "分时九转", "true");
                }
                toggle_button.IsChecked = true;
                is_setting_btn_state = false;
            };


            toggle_button.Unchecked += (sender, e) =>
            {
                if (is_setting_btn_state)
                {
                    return;
                }
                (main_navi.series_pack as TrendAndMaPack).is_show_9zhuan = false;

                if (!this.is_first_init)
                {
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + this.page_name + "/trend_index", "分时九转", "false");
                }
            };
            // The badge is evaluated each time the button becomes visible, under the fixed key for
            // this button.
            if (is_in_quotation)
            {

                toggle_button.IsVisibleChanged += (s1, e1) =>
                {
                    if ((bool)e1.NewValue)
                    {
                        set_adorner("分时九转", toggle_button);

                    }
                    else
                    {
                        set_has_adorner(toggle_button, false);
                    }
                };
            }

            return toggle_button;
        }

        /// <summary>
        /// Both attached flags always receive the same value, so the badge is either present and
        /// shown or absent and hidden.
        /// </summary>
        private void set_has_adorner(DependencyObject obj, bool is_has)
        {
            AdornerHelper.SetHasAdorner(obj, is_has);
            AdornerHelper.SetIsShowAdorner(obj, is_has);
        }

        /// <summary>
        /// Records the buttons that already carry the badge's Click handler, so repeated visibility
        /// changes do not attach it again.
        /// </summary>
        private readonly HashSet<IconToggleButton> adorner_click_attached_buttons = new HashSet<IconToggleButton>();

        /// <summary>
        /// Shows the new-feature badge until the user clicks the button once. The click stores "1"
        /// under the pack's key so the badge never returns. The click handler is attached only
        /// once per button.
        /// </summary>
        private void set_adorner(String series_pack_name, IconToggleButton toggle_button)
        {
            // Any stored value other than the string "1" keeps the badge on.
            if (Weldalio.Sdk.personal_center.instance.GetValue("new_func_tip/" + series_pack_name.ToString()) != "1")
            {
                set_has_adorner(toggle_button, true);
                if (adorner_click_attached_buttons.Add(toggle_button))
                toggle_button.Click += (s2, e2) =>
                {
                    Weldalio.Sdk.personal_center.instance.SetValue("new_func_tip/" + series_pack_name.ToString(), "1", true);
                    set_has_adorner(toggle_button, false);
                };
            }
            else
            {
                set_has_adorner(toggle_button, false);
            }
        }
        /// <summary>
        /// Counts checked sub-chart buttons in list_all_not_main_toggle_btn.
        /// </summary>
        private int get_cur_open_toggle_button_count()
        {
            int count = 0;
            foreach (IconToggleButton icon_toggle_button in list_all_not_main_toggle_btn)
            {
                if (icon_toggle_button.IsChecked.Value)
                {
                    count += 1;
                }
            }
            return count;
        }

        /// <summary>
        /// Counts checked buttons in list_all_main_toggle_btn, the count that the main-chart
        /// Checked handlers compare with max_open_toggle_button_count_zhutu.
        /// </summary>
        private int get_cur_open_toggle_button_count_zhutu()
        {
            int count = 0;
            foreach (IconToggleButton icon_toggle_button in list_all_main_toggle_btn)
            {
                if (icon_toggle_button.IsChecked.Value)
                {
                    count += 1;
                }
            }
            return count;
        }



        /// <summary>
        /// Returns the first ChartWidget in chart_grid whose Name matches, or null. The two L2
        /// names are first mapped to their plain names, for example "L2-资金仓位" to "资金仓位". Two names
        /// also accept an alternate chart name, "position" for "持仓量" and "ZDJS" for "涨跌家数".
        /// Children that are not ChartWidget are skipped.
        /// </summary>
        public UIElement find_chart(string name)
        {
            if (name == "L2-资金仓位")
            {
                name = "资金仓位";
            }
            if (name == "L2-资金抄底")
            {
                name = "资金抄底";
            }
            foreach (UIElement item in chart_grid.Children)
            {
                if (item is ChartWidget)
                {
                    if ((item as ChartWidget).Name == name)
                    {
                        return item;
                    }
                    // The alternate names are checked per child after the exact match, so the
                    // first child matching either name wins.
                    if (name.Equals("持仓量"))
                    {
                        if ((item as ChartWidget).Name.Equals(name) || (item as ChartWidget).Name.Equals("position"))
                        {
                            return item;
                        }
                    }

                    if (name.Equals("涨跌家数"))
                    {
                        if ((item as ChartWidget).Name.Equals(name) || (item as ChartWidget).Name.Equals("ZDJS"))
                        {
                            return item;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Matches by exact Name only, with no alternate names, and returns null for every name
        /// unless is_quotation_chart_group is set.
        /// </summary>
        public UIElement find_chart_nogrid(string name)//兼容页面框架没有grid布局的情况，只是遍历chart_grid而已
        {
            foreach (UIElement item in chart_grid.Children)
            {
                if (this.is_quotation_chart_group)
                {
                    var chart = item as ChartWidget;
                    if (chart != null)
                    {
                        if ((item as ChartWidget).Name == name)
                        {
                            return item;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the chart found by find_chart, then every button in toggle_panel whose Name
        /// equals the name as passed; the button match does not apply find_chart's alternate names.
        /// The children are copied with ToList so they can be removed while looping.
        /// </summary>
        public void remove_chart(string name)
        {
            chart_grid.Children.Remove(find_chart(name));
            foreach (UIElement item in toggle_panel.Children.OfType<UIElement>().ToList())
            {
                if ((item as IconToggleButton)?.Name == name)
                {
                    toggle_panel.Children.Remove(item);
                }
            }
        }

        #region Overrides

        /// <summary>
        /// The feed starts only for a usable security, and the start is just the request for the
        /// code name; base.StartDataFeed is not called.
        /// </summary>
        public override void StartDataFeed()
        {
            if (!Security.IsNullOrBad(_security))
            {
                request_code_name();
            }
        }

        /// <summary>
        /// Restarts only when market is two characters long and occurs at index 1 of the security's
        /// market text. Example: market "AB" against market text "xABy" gives IndexOf 1 and
        /// restarts; against "ABxy" it gives 0 and does nothing.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2 && !Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
            {
                base.RestartDataFeed();
            }
        }

        /// <summary>
        /// Stops only the limit-up and limit-low tags on the trend chart, each after being given
        /// this widget's ParentModule; nothing is done when there is no trend chart.
        /// </summary>
        public override void StopDataFeed()
        {
            if (_trend_navi == null)
            {
                return;
            }


            if (_trend_navi.core_chart.LimitUpTag != null)
            {
                _trend_navi.core_chart.LimitUpTag.ParentModule = this.ParentModule;
                _trend_navi.core_chart.LimitUpTag.StopDataFeed();
            }

            if (_trend_navi.core_chart.LimitLowTag != null)
            {
                _trend_navi.core_chart.LimitLowTag.ParentModule = this.ParentModule;
                _trend_navi.core_chart.LimitLowTag.StopDataFeed();
            }
        }

        #endregion

    }

}
