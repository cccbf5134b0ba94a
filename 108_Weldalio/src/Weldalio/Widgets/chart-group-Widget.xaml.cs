/*
 * Manages the indicator sub-charts of a chart group and fans display settings out to every chart
 * widget in chart_grid. Sub-charts are driven by toggle buttons kept in list_toggle,
 * list_all_not_main_toggle_btn and list_all_main_toggle_btn, and find_chart looks charts up by
 * name. Display names are turned into chart names by mapping "融资融券" to "RZRQ" and "W&R" to "WR",
 * and by dropping the "L2-" prefix of the two fund indicators. Adding, removing and restoring
 * indicators writes per-page flags to personal_center under
 * layout_set/layout_btn_state/<page>/candle_index and then resizes toggle_panel. The trend and
 * candle title bars are assembled here, and the properties below push axis, call-auction, info-bar
 * and double-click settings to the charts held in _trend_navi, _candle_navi and chart_grid.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO.MemoryMappedFiles;
using Weldalio.UI.Controls;
using Weldalio.UI;



namespace Weldalio.Widgets
{
    public partial class chart_group_Widget : Weldalio.Sdk.ModuleModel.Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IProductTypeSettable, IWeekEventListenerNode
    {
        /// <summary>
        /// Turns the chart's bottom index button into a dropdown that swaps the chart in this grid
        /// slot for another indicator chart. The menu is built on its first opening from
        /// list_all_not_main_toggle_btn. Later openings only refresh the visibility of the "期转现"
        /// entry, so buttons added after that first opening get no menu entry.
        /// </summary>
        private void MakeIndexContextMenu(ChartWidget chart_navi)
        {
            // The button is a fixed 20 by 20 icon docked at the left of its DockPanel.
            chart_navi.core_chart.BottomIndexSetBtn.Width = 20;
            chart_navi.core_chart.BottomIndexSetBtn.Height = 20;
            chart_navi.core_chart.BottomIndexSetBtn.Content = new WeldalioIcon("DrawingGroup.DropDown"); ;
            DockPanel.SetDock(chart_navi.core_chart.BottomIndexSetBtn, Dock.Left);
            // One menu instance is captured by both handlers, so the items and check marks persist
            // between openings.
            ContextMenu Bottom_indexContextMenu = new ContextMenu();
            // Opens the menu under the button and checks the entry whose header equals the display
            // name of the chart this menu belongs to.
            chart_navi.core_chart.BottomIndexSetBtn.MouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                Bottom_indexContextMenu.PlacementTarget = chart_navi.core_chart.BottomIndexSetBtn;
                Bottom_indexContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                Bottom_indexContextMenu.IsOpen = true;
                if (Bottom_indexContextMenu.Items.Count > 0)
                {
                    foreach (MenuItem menuitem in Bottom_indexContextMenu.Items)
                    {

                        if (menuitem.IsVisible)
                        {
                            // is_autoselect brackets the programmatic check so that the Click
                            // handler below returns at once while the flag is set.
                            is_autoselect = true;
                            menuitem.IsChecked = menuitem.Header.ToString().Equals(chart_navi.series_pack.display_name);
                            is_autoselect = false;
                        }
                    }
                }
                // Marking the mouse-down handled stops it from routing further to the chart
                // underneath.
                e.Handled = true;
            };
            // An empty menu means this is the first opening, so the else branch builds it.
            // Otherwise only the "期转现" item follows the visibility of its toggle button, which can
            // change with the security.
            Bottom_indexContextMenu.Opened += delegate (object sender, RoutedEventArgs e)
            {
                if (Bottom_indexContextMenu.Items.Count > 0)
                {
                    foreach (MenuItem menuitem in Bottom_indexContextMenu.Items)
                    {
                        // Only the first "期转现" item is synced; the loop then breaks.
                        if (menuitem.Header.Equals("期转现"))
                        {
                            var btn = from i in list_all_not_main_toggle_btn where i.Content.ToString() == "期转现" select i;
                            if (btn.Count<IconToggleButton>() > 0)
                            {
                                menuitem.Visibility = btn.First<IconToggleButton>().Visibility;
                            }

                            break;
                        }
                    }

                }
                else
                {
                    // The volume chart "成交量" gets no entry. Each other non-main button yields one
                    // item, whose header is made by AddMenuItemIndex.
                    foreach (IconToggleButton clicking_btn in this.list_all_not_main_toggle_btn)
                    {
                        if (!clicking_btn.Content.ToString().Equals("成交量"))
                        {
                            // Header normalising happens inside AddMenuItemIndex; the button text
                            // captured in clicking_btn still carries any "L2-" prefix.
                            MenuItem m_item = this.AddMenuItemIndex(Bottom_indexContextMenu, clicking_btn.Content.ToString());
                            if (clicking_btn.Content.ToString().Equals("期转现"))
                            {
                                m_item.Visibility = clicking_btn.Visibility;
                            }
                            m_item.Click += delegate (object sender1, RoutedEventArgs e1)
                            {
                                // Ignores the clicks raised while the mouse-down handler is
                                // syncing check marks.
                                if (is_autoselect)
                                {
                                    return;
                                }
                                string move_pack_name = clicking_btn.Content.ToString();
                                // find_chart uses chart names, so display names are translated;
                                // for example "W&R" is looked up as "WR".
                                if (move_pack_name == "融资融券")
                                {
                                    move_pack_name = "RZRQ";
                                }
                                if (move_pack_name == "W&R")
                                {
                                    move_pack_name = "WR";
                                }
                                UIElement clicking_btn_chart = find_chart(move_pack_name);
                                // The chosen indicator is already on screen, so there is nothing
                                // to swap.
                                if (clicking_btn_chart != null && clicking_btn_chart.IsVisible)
                                {
                                    return;
                                }
                                // Checking the toggle button is the path that brings the chart
                                // into the grid. The chart is then looked up again, and the click
                                // gives up if it still does not exist.
                                if (clicking_btn_chart == null)
                                {
                                    clicking_btn.IsChecked = true;
                                }
                                clicking_btn_chart = find_chart(move_pack_name);
                                if (clicking_btn_chart == null)
                                {
                                    return;
                                }

                                // The two charts trade grid rows. The chosen chart takes this
                                // chart's slot, and this chart moves to the chosen one's old row
                                // and is hidden.
                                int clicking_row = Grid.GetRow(chart_navi);
                                int target_row = Grid.GetRow(clicking_btn_chart);
                                Grid.SetRow(clicking_btn_chart, clicking_row);
                                Grid.SetRow(chart_navi, target_row);
                                // Hidden, not Collapsed, so this chart keeps its layout size.
                                chart_navi.Visibility = Visibility.Hidden;
                                clicking_btn_chart.Visibility = Visibility.Visible;
                                // target_row now holds the hidden chart.
                                chart_grid.RowDefinitions[target_row].Height = GridLength.Auto;
                                // Re-syncs the toggle buttons with the swap: the button of the
                                // chart that left is unchecked and the button of the chart that
                                // arrived is checked. "L2-" names are shortened to match series
                                // display names.
                                foreach (IconToggleButton l in list_all_not_main_toggle_btn)
                                {
                                    string name = l.Content.ToString();
                                    if (name == "L2-资金抄底") {
                                        name = "资金抄底";
                                    }
                                    if (name == "L2-资金仓位") {
                                        name = "资金仓位";
                                    }
                                    // Button texts are compared with series_pack.display_name, not
                                    // with the mapped chart name used by find_chart.
                                    if (name.Equals(chart_navi.series_pack.display_name))
                                    {
                                        l.IsChecked = false;
                                    }
                                    // clicking_btn_chart is assumed to be a ChartWidget here; the
                                    // cast result is dereferenced directly.
                                    if (name.Equals((clicking_btn_chart as ChartWidget).series_pack.display_name))
                                    {
                                        if (l.IsChecked == false)
                                        {
                                            // is_aotu_checked is raised before the programmatic
                                            // check so the toggle's own handling can tell it from
                                            // a user click.
                                            is_aotu_checked = true;
                                            l.IsChecked = true;
                                        }

                                    }

                                }
                                // Margin trading ("RZRQ") and "主力" sub-charts make the candle pack
                                // request its data again after the swap.
                                if ((move_pack_name == "RZRQ") || (move_pack_name == "主力"))
                                {
                                    (_candle_navi.series_pack as CandlePack).DoCandleRequest(true);
                                }
                            };
                        }
                    }
                }

            };

        }
        /// <summary>
        /// Adds an indicator sub-chart for key to this group. Keys found in key_to_display_name go
        /// through AddPackByKey. Any other key is treated as a custom formula: it gets a new chart
        /// widget and toggle button here. Nothing happens when the group has no GroupGather
        /// registered in ChartGroupManager.
        /// </summary>
        public void AddIndicatorKeys(string key, bool isSystem)
        {
            GroupGather gather;
            // group_id selects this group's collection of series packs. The new chart's pack is
            // added to that collection.
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(group_id, out gather))
            {
                string displayName = "";
                // For a known key, displayName receives the dictionary value and is used for the
                // persisted layout flag below.
                if (system_variable_instance.instance.key_to_display_name.TryGetValue(key, out displayName))
                {
                    AddPackByKey(key, gather);
                }
                else {
                    Label lab = null;
                    // WPF throws when Name is set to a string that is not a valid element name. A
                    // key that cannot be used as a name therefore aborts the add before any chart
                    // is created.
                    try
                    {
                        lab = new Label();
                        lab.Name = key;
                        displayName = key;
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // The custom chart shares the group's mask and family, and is built as an
                    // index chart for key by SetFunctionSeriesPack.
                    ChartWidget navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                    navi.set_mask(grid_mask);
                    SetFunctionSeriesPack(navi,key, _family, false, group_id, BasicChartType.index);
                    gather.all_other_serise.Add(navi.series_pack);
                    navi.core_chart.top_bar.SetForegroundKey(BrushKeys.SecurityName);
                    IconToggleButton icon_btn = AddFuncChart(key, navi, false, true, true);
                    list_toggle.Add(icon_btn);
                }
                // Only user-added indicators record a "true" layout flag. System indicators added
                // during a restore leave the stored flags to ReStoreDefaultIndicators.
                if (!isSystem)
                {
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", displayName, "true");

                }
                toggle_panel.resizePanel();
            }
            
        }
        /// <summary>
        /// Removes at most one indicator toggle button and its chart, and records the indicator as
        /// switched off for the current page. The button must match key or the mapped display name,
        /// and must be a system button exactly when type is candleSystem.
        /// </summary>
        public void RemoveIndicatorKeys(string key, WeldalioExpanderItemType type)
        {
            List<IconToggleButton> to_remove = new List<IconToggleButton>();
            string displayName = "";
            // Unknown keys fall back to the key itself, then get the same "RZRQ" and "WR" mapping
            // as the chart names.
            if (!system_variable_instance.instance.key_to_display_name.TryGetValue(key, out displayName))
            {
                displayName = key;
            }
            if (displayName == "融资融券")
            {
                displayName = "RZRQ";
            }
            if (displayName == "W&R")
            {
                displayName = "WR";
            }
            // Null entries in list_toggle are skipped.
            foreach (IconToggleButton ibtn in list_toggle)
            {
                if (ibtn != null)
                {
                    if (ibtn.Name == key || ibtn.Name == displayName)
                    {
                        // For example, a custom button with the same name as a system indicator is
                        // left alone when type is candleSystem.
                        if ((type == WeldalioExpanderItemType.candleSystem && ibtn.is_system_button) || (type != WeldalioExpanderItemType.candleSystem && !ibtn.is_system_button))
                        {
                            to_remove.Add(ibtn);
                            // Stops at the first match, so duplicates in list_toggle need one call
                            // each.
                            break;
                        }
                    }
                }
            }
            // Matches are collected first and removed afterwards because list_toggle cannot be
            // changed while the loop above enumerates it.
            foreach (IconToggleButton ibtn in to_remove) {
                ibtn.IsChecked = false;
                // Only buttons in the non-main list own a grid chart, found by the button's Name.
                // Unchecking happens before the chart is taken out of chart_grid.
                if (this.list_all_not_main_toggle_btn.IndexOf(ibtn) >= 0) {
                    UIElement elm = find_chart(ibtn.Name);
                    chart_grid.Children.Remove(elm);
                }
                this.list_all_not_main_toggle_btn.Remove(ibtn);
                list_toggle.Remove(ibtn);
                this.list_all_main_toggle_btn.Remove(ibtn);
               
            }
            // The flag is written under the mapped name, for example "WR", even when no button
            // matched.
            personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", displayName, "false");
            toggle_panel.resizePanel();
        }
        /// <summary>
        /// Replaces every indicator button with the system indicators listed in candleindicator,
        /// then saves that list for page_name. The page_name parameter is used only for saving
        /// here. AddIndicatorKeys and RemoveIndicatorKeys, called from this method, use the
        /// widget's own page_name member.
        /// </summary>
        public void ReStoreDefaultIndicators(List<string> candleindicator, string page_name)
        {
            // RemoveIndicatorKeys removes entries from list_toggle, so the loop walks a copy. Each
            // button is removed with the type that matches its own system flag.
            List<IconToggleButton> list_copy = new List<IconToggleButton>();
            list_toggle.ForEach(delegate (IconToggleButton i) { list_copy.Add(i); });
            foreach (IconToggleButton ibtn in list_copy)
            {
                if (ibtn.is_system_button)
                {
                    RemoveIndicatorKeys(ibtn.Name, WeldalioExpanderItemType.candleSystem);

                }
                else
                {
                    RemoveIndicatorKeys(ibtn.Name, WeldalioExpanderItemType.candleCustom);
                }
            }

            // Only keys known to key_to_display_name are re-added, and they are added as system
            // indicators. Unknown keys are skipped here but still reach the saved list below.
            foreach (string key in candleindicator)
            {
                string displayName = "";
                if (system_variable_instance.instance.key_to_display_name.TryGetValue(key, out displayName))
                {
                    if (displayName == "W&R")
                    {
                        displayName = "WR";
                    }
                    else if (displayName == "融资融券")
                    {
                        displayName = "RZRQ";
                    }
                    AddIndicatorKeys(key, true);
                }
          
            }
            // The first main button tagged "CandleMaPack" is switched back on.
            foreach (IconToggleButton ibtn in list_all_main_toggle_btn)
            {
                if (ibtn.Tag.ToString() == "CandleMaPack")
                {
                    ibtn.IsChecked = true;
                    break;
                }
            }
            // The saved list always starts with the candle pack and CandleCFQSet, followed by
            // candleindicator in its given order.
            List<string> self_indicator = new List<string>() { indictorskeys.CandlePack, indictorskeys.CandleCFQSet };
            self_indicator.AddRange(candleindicator);
            system_variable_instance.instance.SaveIndicatorToFile(page_name, self_indicator);
            personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", "volume,", "true");
            // One timer is created lazily and kept. Each tick stops it, so it fires once per
            // start.
            if (m_resize_timer == null)
            {
                m_resize_timer = new DispatcherTimer();
                m_resize_timer.Interval = new TimeSpan(0, 0, 1);
                m_resize_timer.Tick += delegate (object sender1, EventArgs e1)
                {
                    m_resize_timer.Stop();
                    toggle_panel.resizePanel();
                };
            }
            // Stop followed by Start restarts the one-second countdown. Several restores in quick
            // succession lead to a single panel resize one second after the last one.
            m_resize_timer.Stop();
            m_resize_timer.Start();
        }
        /// <summary>
        /// The same TitleBarConfig instance, with the normal trend field list, is both shown in the
        /// top bar and stored as the chart's titleConfig. It is also kept in title_trend_config.
        /// </summary>
        private void AddTrendChartTitleBar(ChartWidget trend_navi)
        {
            title_trend_config = new TitleBarConfig();
            title_trend_config.FieldConfigList = TitleConfigStyle.normal_trend;
            trend_navi.core_chart.top_bar.Content = title_trend_config;
            trend_navi.core_chart.titleConfig = title_trend_config;
        }


        /// <summary>
        /// Returns the date shown by the trend chart, or DateTime.MinValue when the group is not a
        /// trend group, has no trend chart, or no date can be found.
        /// </summary>
        public System.DateTime GetDate
        {
            get
            {
                // The first x-axis scale of the trend chart is taken as its date.
                if (family == chart_family.trend && _trend_navi != null)
                {
                    var scales = this._trend_navi.core_chart.canvas.axis_x.get_scales();
                    if (scales.Count > 0)
                    {
                        return scales[0];
                    }
                    else
                    {
                        // With an empty axis, the market service's trade date is used, but only
                        // when a session string exists for the security.
                        if (!String.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(_security)))
                        {
                            string dateNum = time_zone_market_info_service.instance.GetTradeDate(_security);
                            try
                            {
                                System.DateTime date;
                                // The trade date is parsed with the pattern yyyyMMdd.
                                // TryParseExact does not throw on bad input; it leaves date at
                                // DateTime.MinValue, and that value is returned.
                                System.DateTime.TryParseExact(dateNum, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out date);
                                return date;
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
                // Equals DateTime.MinValue, which callers can test for "no date".
                return new System.DateTime(1, 1, 1);
            }
        }

        public bool is_candle_db_click
        {
            get { return _is_Candle_db_click; }
            set { _is_Candle_db_click = value; }
        }


        /// <summary>
        /// Builds the overlay indicator dropdown for the candle title bar. Index 0 is the hidden
        /// placeholder "指标", shown as the caption while no real overlay is selected.
        /// </summary>
        private Weldalio.Sdk.Controls.WeldalioComboBox MakeCombox()
        {
            Weldalio.Sdk.Controls.WeldalioComboBox IndexSetCombox = new WeldalioComboBox();
            IndexSetCombox.Margin = new Thickness(12, 0, 0, 0);
            IndexSetCombox.VerticalAlignment = VerticalAlignment.Center;
            IndexSetCombox.VerticalContentAlignment = VerticalAlignment.Center;
            IndexSetCombox.SetFontSizeKey(FontKeys.Smallest);
            IndexSetCombox.SetForegroundKey(BrushKeys.SecurityName);
            // The order of these calls fixes the item indexes: "MA" is index 1, "ENE" is index 7.
            AddComboxItemTop(IndexSetCombox, "指标");
            AddComboxItemTop(IndexSetCombox, "MA");
            AddComboxItemTop(IndexSetCombox, "BOLL");
            AddComboxItemTop(IndexSetCombox, "神奇九转");
            AddComboxItemTop(IndexSetCombox, "牛熊线");
            AddComboxItemTop(IndexSetCombox, "多空线");
            AddComboxItemTop(IndexSetCombox, "EXPMA");
            AddComboxItemTop(IndexSetCombox, "ENE");
            IndexSetCombox.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                // Returning on index 0 also makes the reset below harmless, because setting
                // SelectedIndex to 0 raises this handler again and it stops here.
                if (IndexSetCombox.SelectedIndex == 0)
                {
                    return;
                }
                // A cleared selection falls back to the placeholder.
                if (IndexSetCombox.SelectedItem == null)
                {
                    IndexSetCombox.SelectedIndex = 0;
                }
                // Assigning this property sends keyboard focus back to the main chart after a
                // pick.
                foucs_return_to_chart_group = true;
            };
            // When the box becomes visible without a selection, it shows the placeholder caption.
            IndexSetCombox.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
            {
                if (IndexSetCombox.IsVisible)
                {
                    if (IndexSetCombox.SelectedItem == null)
                    {
                        IndexSetCombox.SelectedIndex = 0;
                    }
                }
            };
            // The box itself never takes keyboard focus, so keys keep going to the chart.
            IndexSetCombox.Focusable = false;
            return IndexSetCombox;
        }

        /// <summary>
        /// Adds a text item styled for the title bar. The "指标" placeholder is hidden in the
        /// drop-down list but can still be shown as the selected caption.
        /// </summary>
        private void AddComboxItemTop(ComboBox IndexSetCombox, String str)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Content = str;
            item.FontSize = Theme.SmallestFontSize;
            item.SetForegroundKey("TabItem.Static.Foreground");
            item.VerticalContentAlignment = VerticalAlignment.Center;
            IndexSetCombox.Items.Add(item);
            // Hidden, not Collapsed, so the placeholder keeps its space in the list.
            if (str == "指标") {
                item.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Appends a menu item and returns it so the caller can set its visibility and Click
        /// handler. "L2-资金抄底" and "L2-资金仓位" are shortened to the names used as series display
        /// names.
        /// </summary>
        private MenuItem AddMenuItemIndex(ContextMenu IndexSetCombox, String str)
        {
            if (str == "L2-资金抄底")
            {
                str = "资金抄底";
            }
            if (str == "L2-资金仓位")
            {
                str = "资金仓位";
            }
            MenuItem item = new WeldalioMenuItem();
            item.Header = str;
            item.VerticalContentAlignment = VerticalAlignment.Center;
            IndexSetCombox.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Adds a non-focusable item whose selection mirrors the toggle buttons. Selecting the item
        /// checks every button in list_toggle whose text equals the item text; unselecting it
        /// unchecks them.
        /// </summary>
        private void AddComboxItem(ComboBox IndexSetCombox, String str)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Focusable = false;
            item.IsTabStop = false;
            item.Content = str;
            item.FontSize = Theme.SmallestFontSize;
            item.VerticalContentAlignment = VerticalAlignment.Center;
            IndexSetCombox.Items.Add(item);
            // Only unchecked buttons are changed, so buttons already in the target state raise no
            // change of their own.
            item.Selected += delegate (object sender, RoutedEventArgs e)
            {
                string item_content = (sender as ComboBoxItem).Content.ToString();
                foreach (IconToggleButton ctrl in list_toggle)
                {
                    if (ctrl != null)
                    {
                        if (ctrl is IconToggleButton)
                        {
                            if (((IconToggleButton)ctrl).Content.ToString().Equals(item_content))
                            {
                                if (((IconToggleButton)ctrl).IsChecked == false)
                                {

                                    ctrl.IsChecked = true;
                                }
                            }
                        }
                    }
                }
            };
            // Mirror of the Selected handler: only checked buttons are unchecked.
            item.Unselected += delegate (object sender, RoutedEventArgs e)
            {
                string item_content = (sender as ComboBoxItem).Content.ToString();
                foreach (IconToggleButton ctrl in list_toggle)
                {
                    if (ctrl != null)
                    {
                        if (ctrl is IconToggleButton)
                        {
                            if (((IconToggleButton)ctrl).Content.ToString().Equals(item_content))
                            {
                                if (((IconToggleButton)ctrl).IsChecked == true)
                                {
                                    ctrl.IsChecked = false;
                                }
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Fills the candle chart's top bar with the shared title_dock_panel. Children are added in
        /// display order: name label, security name, optional overlay dropdown, MA panel, then the
        /// overlap grid docked at the left.
        /// </summary>
        private void set_candle_pack_title_bar(ChartWidget candle_navi, bool show_index_set_combox)
        {
            candle_navi.core_chart.top_bar.Content = title_dock_panel;
            // The right_likeGT style leaves out r_k_name_lab.
            if (_chart_style_type != ChartGroupType.right_likeGT)
            {
                title_dock_panel.Children.Add(r_k_name_lab);
            }
            title_dock_panel.Children.Add(security_name_lab);
            // The dropdown created here is also stored in IndexSetCombox, replacing any earlier
            // one.
            if (show_index_set_combox)
            {
                IndexSetCombox = MakeCombox();
                title_dock_panel.Children.Add(IndexSetCombox);
            }
            title_dock_panel.Children.Add(title_ma_panel);
            title_dock_panel.Children.Add(title_dock_over_lap);
            DockPanel.SetDock(title_dock_over_lap, Dock.Left);
            // The overlap grid gets three auto-sized columns. Each call appends three more.
            for (int i = 0; i < 3; i++)
            {
                ColumnDefinition column = new ColumnDefinition();
                column.Width = GridLength.Auto;
                title_dock_over_lap.ColumnDefinitions.Add(column);

            }
        }


        /// <summary>
        /// Write-only switch: false collapses toggle_panel, so it takes no layout space.
        /// </summary>
        public bool show_tag
        {
            set
            {
                toggle_panel.Visibility = value == true ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Write-only count of x-axis grid divisions, pushed to every trend and volume chart. For
        /// trend charts the y divisions are fixed at 8. Every child of chart_grid must be a
        /// ChartWidget, or the foreach cast throws.
        /// </summary>
        public uint set_grid_or_axes_cout
        {
            set
            {
                foreach (ChartWidget child in chart_grid.Children)
                {
                    // A pack can match only one branch; other pack types are left unchanged.
                    if (child.series_pack is TrendAndMaPack)
                    {
                        (child.series_pack as TrendAndMaPack).grid_lines_x_ratios = value;
                        (child.series_pack as TrendAndMaPack).grid_lines_y_ratios = 8;
                    }
                    if (child.series_pack is VolumePack)
                    {
                        (child.series_pack as VolumePack).grid_line_x_ratio_count = value;
                        (child.series_pack as VolumePack).axex_x_ratio_count = value;
                    }
                }
            }
        }
        /// <summary>
        /// Stores the style name and applies it to trend and volume charts only.
        /// "axis_hide_y_and_ya" hides both y axes. "small_helper" switches the pack, axes and grid
        /// lines into mini-app mode. Any other value is only stored, and earlier changes are not
        /// undone.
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
                if (value == "axis_hide_y_and_ya")
                {
                    foreach (ChartWidget child in chart_grid.Children)
                    {
                        if (child.series_pack is TrendAndMaPack || child.series_pack is VolumePack)
                        {
                            child.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.axis_hide_y_and_ya;
                        }
                    }
                }
                else if (value == "small_helper")
                {
                    foreach (ChartWidget child in chart_grid.Children)
                    {
                        // The pack cast expects both TrendAndMaPack and VolumePack to be
                        // TrendBasePack types.
                        if (child.series_pack is TrendAndMaPack || child.series_pack is VolumePack)
                        {
                            (child.series_pack as TrendBasePack).IsMiniApp = true;
                            child.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.in_mini_app;
                            child.core_chart.canvas.axis_y.IsMiniApp = true;
                            child.core_chart.canvas.axis_ya.IsMiniApp = true;
                            child.core_chart.canvas.axis_x.IsMiniApp = true;
                            child.core_chart.canvas.grid_lines.IsMiniApp = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any assignment, true or false, moves keyboard focus to the main chart. For trend and
        /// charting families that is _trend_navi; for candle it is the chart found as "K线". The
        /// element is made focusable first because Focus has no effect on non-focusable elements.
        /// </summary>
        public bool foucs_return_to_chart_group
        {
            get { return _foucs_return_to_chart_group; }
            set
            {

                _foucs_return_to_chart_group = value;
                if (this.family == chart_family.trend || this.family == chart_family.charting)
                {
                    this._trend_navi.Focusable = true;
                    this._trend_navi.Focus();
                }
                else if (family == chart_family.candle)
                {
                    // Assumes a "K线" chart exists in candle groups; the result is dereferenced
                    // without a null check.
                    UIElement elm = find_chart("K线");
                    elm.Focusable = true;
                    elm.Focus();

                }

            }
        }

        /// <summary>
        /// Core chart of the trend or candle main chart, chosen by family. It is null for other
        /// families or when that chart has not been created.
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
                if (family == chart_family.candle)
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
        /// Write-only call-auction switch for every chart: canvas flag, auction data flag, and the
        /// bid flag on trend and volume packs. Unlike menu_is_show_jihe, it applies in multi-day
        /// views too and does not restart data feeds.
        /// </summary>
        public bool is_show_bid_message
        {
            set
            {
                foreach (ChartWidget child in chart_grid.Children)
                {
                    child.core_chart.canvas.has_jihe = value;
                    child.series_pack.is_need_actuion = value;
                    if (child.series_pack is TrendAndMaPack)
                    {
                        (child.series_pack as TrendAndMaPack).is_need_bid = value;

                    }
                    if (child.series_pack is Weldalio.Sdk.VolumePack)
                    {
                        (child.series_pack as Weldalio.Sdk.VolumePack).is_need_bid = value;
                    }
                }
            }
        }
        #region call_auction
        /// <summary>
        /// Plain stored flags. set_is_unusual_canvas discards the value it is given.
        /// </summary>
        public bool is_have_cross_line { get { return _is_have_cross_line; } set { _is_have_cross_line = value; } }
        public bool show_unusual_button { get { return _show_unusual_button; } set { _show_unusual_button = value; } }
        public bool set_is_unusual_canvas { set { } }
        #endregion
        #region jihe

        /// <summary>
        /// 设定是否显示集合竞价
        /// </summary>
        public bool menu_is_show_jihe
        {
            // Reads the auction flag from the "分时" chart's pack. That chart must exist with a
            // TrendAndMaPack.
            get
            {
                ChartWidget trendWidget = find_chart("分时") as ChartWidget;
                if ((trendWidget.series_pack as TrendAndMaPack).is_need_actuion == true)
                {
                    return true;
                }
                return false;
            }


            set
            {
                // Multi-day trend views (count above 1, for example a five-day view) ignore this
                // switch.
                if (((find_chart("分时") as ChartWidget).series_pack as TrendAndMaPack).mulity_day_trend_count > 1)
                {
                    return;
                }
                foreach (ChartWidget child in chart_grid.Children)
                {
                    child.core_chart.canvas.has_jihe = value;
                    child.series_pack.is_need_actuion = value;
                    if (child.series_pack is TrendAndMaPack)
                    {
                        (child.series_pack as TrendAndMaPack).is_need_bid = value;
                        // Turning the area on while it is still at its initial width re-runs the
                        // area click, per the comment below.
                        if (value)
                        {
                            if (child.core_chart.canvas.jihe_area.Width > 200)
                            {//当集合竞价区大于200时（即集合竞价框恢复到初始大小）会导致集合竞价框宽度不变化
                                OnJiheAreaClick(child, true);
                            }

                        }
                    }
                    if (child.series_pack is Weldalio.Sdk.VolumePack)
                    {
                        (child.series_pack as Weldalio.Sdk.VolumePack).is_need_bid = value;
                    }
                    // Only visible charts have their feed stopped and restarted, so that they
                    // redraw the auction area.
                    if (child.IsVisible)
                    {//重绘集合竞价框
                        child.series_pack.StopDataFeed();
                        child.series_pack.StartDataFeed();
                    }
                }
            }
        }
        #endregion

        #region kcb jihe

        /// <summary>
        ///  是否显示科创板集合竞价
        /// </summary>
        public bool menu_is_show_kcb
        {
            // Same pattern as menu_is_show_jihe for the STAR Market (科创板) auction area. It reads
            // from and writes to is_need_kcb on the "分时" chart and on each trend and volume pack.
            get
            {
                ChartWidget trendWidget = find_chart("分时") as ChartWidget;
                if ((trendWidget.series_pack as TrendAndMaPack).is_need_kcb == true)
                {
                    return true;
                }
                return false;
            }


            set
            {
                // Multi-day trend views ignore this switch as well.
                if (((find_chart("分时") as ChartWidget).series_pack as TrendAndMaPack).mulity_day_trend_count > 1)
                {
                    return;
                }
                foreach (ChartWidget child in chart_grid.Children)
                {
                    child.core_chart.canvas.has_kcb_jihe = value;
                    if (child.series_pack is TrendAndMaPack)
                    {
                        (child.series_pack as TrendAndMaPack).is_need_kcb = value;
                        // An area still wider than 200 is reset through OnKcbJiheAreaClick, just
                        // as in the main auction switch.
                        if (value)
                        {
                            if (child.core_chart.canvas.KCB_jihe_area.Width > 200)
                            {//当集合竞价区大于200时（即集合竞价框恢复到初始大小）会导致集合竞价框宽度不变化
                                OnKcbJiheAreaClick(child, true);
                            }

                        }
                    }
                    if (child.series_pack is Weldalio.Sdk.VolumePack)
                    {
                        (child.series_pack as Weldalio.Sdk.VolumePack).is_need_kcb = value;
                    }
                    if (child.IsVisible)
                    {//重绘集合竞价框
                        child.series_pack.StopDataFeed();
                        child.series_pack.StartDataFeed();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// True only when the chart holding the summary reporter is a trend pack showing more than
        /// one day. For example, a count of 5 gives true and a count of 1 gives false.
        /// </summary>
        public bool is_mulity_trend
        {
            get
            {
                if (chart_which_has_summary_reporter.series_pack is TrendAndMaPack)
                {
                    if ((chart_which_has_summary_reporter.series_pack as TrendAndMaPack).mulity_day_trend_count > 1)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// The trend chart takes priority: when both charts exist, the getter reads it and the
        /// setter updates only it, leaving the candle pack unchanged.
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
                if (this._trend_navi != null)
                {
                    (this._trend_navi.series_pack as TrendAndMaPack).set_is_show_info_mine_bar(value);
                }
                else if (this._candle_navi != null)
                {
                    (this._candle_navi.series_pack as CandlePack).set_is_show_info_mine_bar(value);
                }
            }


        }

        /// <summary>
        /// Any group with a trend chart reports false, even if a candle chart also exists. The
        /// setter still updates the candle pack whenever one exists.
        /// </summary>
        public bool menu_is_show_kxyd
        {
            get
            {
                if (_trend_navi != null)
                {
                    return false;
                }
                else if (_candle_navi != null)
                {
                    return (_candle_navi.series_pack as CandlePack).IsShowKXYD;
                }
                return false;
            }
            set
            {
                if (this._candle_navi != null)
                {
                    (this._candle_navi.series_pack as CandlePack).set_is_show_kxyd(value);
                }
            }
        }

        /// <summary>
        /// Applies only to the charts present at assignment. Charts created afterwards get no
        /// handler until the property is assigned again.
        /// </summary>
        public bool IsEnableDoubleClick
        {
            get { return _IsEnableDoubleClick; }
            set
            {
                _IsEnableDoubleClick = value;
                // Handlers are detached first and attached again only when true is assigned, so
                // each chart holds at most one double-click handler.
                if (_trend_navi != null)
                {
                    _trend_navi.MouseDoubleClick -= OnTrendDoubleClick;
                }
                if (_candle_navi != null)
                {
                    _candle_navi.MouseDoubleClick -= OnCandleDoubleClick;
                }
                if (value)
                {
                    if (_trend_navi != null)
                    {
                        _trend_navi.MouseDoubleClick += OnTrendDoubleClick;
                    }
                    if (_candle_navi != null)
                    {
                        _candle_navi.MouseDoubleClick += OnCandleDoubleClick;
                    }
                }
            }
        }

        /// <summary>
        /// Named handlers, rather than anonymous delegates, let IsEnableDoubleClick detach exactly
        /// the handler it attached.
        /// </summary>
        private void OnTrendDoubleClick(object sender, MouseButtonEventArgs e)
        {
            HandleDoubleClick(true);
        }

        private void OnCandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            HandleDoubleClick(false);
        }

        /// <summary>
        /// Opens this chart's security on the quotation page: switch page, broadcast the security
        /// with a double-click origin, then choose the view.
        /// </summary>
        private void HandleDoubleClick(bool IsTrend)
        {
            KeyboardElfResultCastArgs t_args = new KeyboardElfResultCastArgs();

            t_args.new_security = this.security;
            t_args.from_type = where_from_type.quotation_chart_gouble_click;
            // The page switch runs before the security broadcast and the view command, so those
            // two act on the quotation page.
            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);

            ConsoleCommand keyboard_elf_handle = ConsoleCommands.keyboard_elf_result_cast;
            keyboard_elf_handle.command.Execute(t_args, Application.Current.MainWindow);

            // A double-click on the trend chart, or a module period of trend, activates the "分时"
            // tab. Otherwise the quotation page is switched to this module's period.
            if (IsTrend || this.module_period == Periods.trend)
            {
                ConsoleCommand action = ConsoleCommands.quotation_active_sub_page_tabitem;
                action.command.Execute(new sub_page_path_args("分时", "", ""), this.ParentWindow);
            }
            else
            {
                ConsoleCommand change_period_command = ConsoleCommands.quotation_period_change_command;
                change_period_command.command.Execute(this.module_period, Application.Current.MainWindow);
            }
        }
    }
}
