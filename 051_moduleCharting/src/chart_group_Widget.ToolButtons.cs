/*
 * Adds the toolbar and right-click behaviour of a chart group widget: a cost-line prompt, the
 * call-auction menu flag, the limit-up axis toggle for trend charts, custom-block menu items,
 * overlays, a danmaku toggle and the price-adjustment choice. The adjustment setting moves through
 * RightManager. The toolbar combo and the right-click submenu each build a RightArgs, put it into
 * each chart's series_pack.right_opt, request adjusted data for visible CandlePacks, save it under
 * "fuquan_state" and notify listeners. Visibility handlers later read the saved value back into
 * the charts and menu checks. InitSockBlockItems must run before ResetStockBlockItems, because the
 * reset indexes into the items and separator the init creates.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Misc;
using Weldalio.UI.Controls;

namespace Module.Charting
{
    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable,
        IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable,
        IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable,
        IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IWeekEventListenerNode
    {
        /// <summary>
        /// Toggles the position cost line. The draw-line reload command always runs first, whether
        /// showing or hiding. Only when showing while not logged in to trading does it open a small
        /// prompt window explaining the cost line. That window offers a login button and a close
        /// button.
        /// </summary>
        private void OnPositionLineClick(bool is_show)
        {
            ConsoleCommands.app_reload_drawline_command.command.Execute(null, Application.Current.MainWindow);
            if (is_show && !trader_instance.instance.is_loging)
            {
                // The window has its Owner set and is opened with Show rather than ShowDialog, so
                // the main window stays usable while the prompt is open.
                var module_window = new WeldalioWindow(false, false);
                var whole_panel = new DockPanel() { Margin = new Thickness(10) };
                var btn_login = new Button { Content = "登录交易", Width = 83 };
                // Login starts the trade command with three empty arguments and then closes the
                // prompt, so the prompt never stays open behind the login flow.
                btn_login.Click += (sender1, e1) =>
                    {
                        (new trade_commands()).call_xia_dan("", "", "");
                        module_window.Close();
                    };
                var btn_close_login = new Button { Content = "关闭", Width = 83, Margin = new Thickness(30, 0, 0, 0) };
                btn_close_login.Click += (sender1, e1) =>
                    {
                        module_window.Close();
                    };
                // LastChildFill is off so the last button docked right keeps its fixed width of 83
                // instead of stretching across the bar.
                var dock = new DockPanel() { LastChildFill = false };
                // Both buttons dock Right in the order they are added. The close button therefore
                // sits at the far right, with the login button to its left, separated by the close
                // button's 30-pixel left margin.
                dock.Children.Add(btn_close_login);
                dock.Children.Add(btn_login);
                DockPanel.SetDock(btn_login, Dock.Right);
                DockPanel.SetDock(btn_close_login, Dock.Right);
                var label_hit = new Label { Content = @"持仓股成本线，即将您的持仓个股成本以虚线的形式标注在
分时图和K线图上，并随着您的持仓成本更新。若持仓成本超出
分时K线的显示区域则不显示。若不登录交易账户则不显示。

成本线为您当前交易所在账户的持仓信息，我们力求成本线
数据与您的持仓数据一致，但可能由于网络等原因造成更新延迟
若发现数据不一致现象，请以当前交易账户持仓中的数据为准。" };
                // The button bar is added first and docked Bottom. The label is added last, so it
                // fills the rest of the panel because the outer panel keeps the default
                // LastChildFill.
                whole_panel.Children.Add(dock);
                DockPanel.SetDock(dock, Dock.Bottom);
                whole_panel.Children.Add(label_hit);
                DockPanel.SetDock(label_hit, Dock.Top);
                module_window.Content = whole_panel;
                module_window.Owner = Application.Current.MainWindow;
                module_window.ShowInTaskbar = false;
                module_window.Width = 430;
                module_window.Height = 261;
                module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                module_window.Focus();
                module_window.ResizeMode = ResizeMode.NoResize;

                // Title text and the hidden maximize and minimize buttons are set in Loaded, after
                // the caption bar parts exist, rather than at construction.
                module_window.Loaded += (sender1, e1) =>
                    {
                        module_window.SetTitleContent("持仓成本线");
                        module_window.CaptionBar.Title.HorizontalContentAlignment = HorizontalAlignment.Left;
                        module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                        module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                    };
                // When the prompt closes, focus is handed back to the main window.
                module_window.Closed += (sender1, e1) =>
                {
                    Application.Current.MainWindow.Focus();
                };
                module_window.Show();
            }
        }

        //根据交易日和服务器时间，更新集合竞价菜单状态
        private void update_acution_state(bool is_from_timer)
        {
            Security sec = new Security("USHI", "1A0001");
            if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(sec)))
            {
                // No cached session, so the related-block data for the fixed security is
                // requested. The reply is saved into time_zone_market_info_service before the
                // trade date is read back from it.
                var args = new BlockServerRequestReleatedBlockIdArgs(sec, BlockServerFuncType.BSFT_GET_INDTC_INRLTD_TO_CUR_SEC);
                (DataService.Current.Provider.SendRequest(args))
                    .DoneUI((Requestor sender, ReplyData e) =>
                    {
                        var data = e as BlockServerIndustyReplyData;
                        var security = (sender.request_args as BlockServerRequestReleatedBlockIdArgs).security;
                        // The finished requestor is handed to the GC timer, and the reply is
                        // stored so later calls take the cached branch below.
                        GC_Timer_Instance.GetInstance().AddNewRequest(sender);
                        time_zone_market_info_service.instance.SaveData(security, data._data);
                        // The trade date is parsed from its "yyyyMMdd" form, so "20240105" gives 5
                        // January. Comparing only the date part means any time on that day counts
                        // as today.
                        var dt = DateTime.ParseExact(time_zone_market_info_service.instance.GetTradeDate(sec), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                        if (dt.Date.CompareTo(DateTime.Now.Date) == 0)
                        {
                            var server_time = converter.to_datetime(DataService.Current.FindService<BratenorService>().GetServerTime());
                            // The minute test is only reached when Hour is 9, so the window ends
                            // at 09:32:59 and 09:33 already falls outside it.
                            if (server_time.Hour == 09 && server_time.Minute >= 14 && server_time.Minute < 33)
                            {
                                if (!menu_is_show_jihe)
                                {
                                    menu_is_show_jihe = true;
                                }
                                return;
                            }
                        }
                        // Only a non-timer call clears the flag outside the window. Periodic timer
                        // ticks never turn the menu off.
                        if (!is_from_timer)
                        {
                            if (menu_is_show_jihe)
                            {
                                menu_is_show_jihe = false;
                            }
                        }
                        return;
                    });
            }
            else
            {
                // Cached branch: the same date and time test as the reply callback, run at once
                // without a request.
                var dt = DateTime.ParseExact(time_zone_market_info_service.instance.GetTradeDate(sec), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                if (dt.Date.CompareTo(DateTime.Now.Date) == 0)
                {
                    var server_time = converter.to_datetime(DataService.Current.FindService<BratenorService>().GetServerTime());
                    if (server_time.Hour == 09 && server_time.Minute >= 14 && server_time.Minute < 33)
                    {
                        if (!menu_is_show_jihe)
                        {
                            menu_is_show_jihe = true;
                        }
                        return;
                    }
                }
                if (!is_from_timer)
                {
                    if (menu_is_show_jihe)
                    {
                        menu_is_show_jihe = false;
                    }
                }
            }
        }

        //切换分时图涨跌停坐标
        private void ChangeLimitUpAxisType()
        {
            if (_trend_navi != null)
            {
                var series_pack = _trend_navi.series_pack;
                var trend_series_pack = series_pack as TrendAndMaPack;
                if (trend_series_pack != null)
                {
                    if (series_pack.parent_canvas.axis_ya.show_type == axis_type.normal)
                    {
                        ChangeAxisType.limit_up = "true";
                        personal_center.instance.SetValue("function_set/axis_type/limit_up_type", "true", true);
                        // The setting is saved even for stocks that Misc.IsNewStock flags, but the
                        // axis on screen is switched only for other stocks.
                        if (!Misc.IsNewStock(security_name, security))
                        {
                            trend_series_pack.ChangeAxisTypeToLimitUp(axis_type.limit_up);
                        }
                    }
                    else if (series_pack.parent_canvas.axis_ya.show_type == axis_type.limit_up)
                    {
                        ChangeAxisType.limit_up = "false";
                        personal_center.instance.SetValue("function_set/axis_type/limit_up_type", "false", true);
                        if (!Misc.IsNewStock(security_name, security))
                        {
                            trend_series_pack.ChangeAxisTypeToLimitUp(axis_type.normal);
                        }
                    }
                }
            }
        }

        #region //动态添加自选板块菜单项
        //动态添加菜单项
        private void ResetStockBlockItems(object sender, RoutedEventArgs e)
        {
            int i = 0;
            for (; i < BlockStockManager.current.GetBlockList().Count; ++i)
            {
                if (i >= BlockStockManager.current.MaxCount)
                {
                    break;
                }
                var block_item = BlockStockManager.current.GetBlockList()[i];
                var stockBlockItem = StockBlockMenu.Items[i] as MenuItem;
                stockBlockItem.Visibility = Visibility.Visible;
                stockBlockItem.Header = block_item.name;
                stockBlockItem.Tag = block_item;
            }
            // The separator is second from the end because InitSockBlockItems appends it just
            // before the create-new-block item.
            var item_separotor = StockBlockMenu.Items[StockBlockMenu.Items.Count-2] as Separator;
            if (item_separotor != null)
            { 
                if(i==0)
                {
                    item_separotor.Visibility = Visibility.Collapsed;
                }
                else
                {
                    item_separotor.Visibility = Visibility.Visible;
                }

            }
            // Here i starts where the fill loop stopped, so only the leftover slots up to MaxCount
            // are collapsed.
            for (; i < BlockStockManager.current.MaxCount; ++i)
            {
                var stockBlockItem = StockBlockMenu.Items[i] as MenuItem;
                stockBlockItem.Visibility = Visibility.Collapsed;
            }
        }
        //初始化自选板块菜单项
        private void InitSockBlockItems()
        {
            for (int i = 0; i < BlockStockManager.current.MaxCount; ++i)
            {
                var stockBlockItem = new MenuItem();
                StockBlockMenu.Items.Add(stockBlockItem);
                stockBlockItem.Click += (sender, e) =>
                {
                    var menu = sender as MenuItem;
                    var block_item = menu.Tag as BlockStockItem;
                    // The security is read when the item is clicked, not when it is built, so it
                    // always uses the widget's security at that moment.
                    BlockStockManager.current.AddSecurityToBlock(block_item.id, new List<Security> { security });
                    WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.Keyboard, BratenorUserInput.Click, BratenorBurying.None, "加入板块股", "右键");
                };
            }
            var separator = new Separator()
            {
                Height = 1,
                Margin = new Thickness(0, 2, 0, 2)
            };
            separator.SetBackgroundKey("Brush.Border");
            StockBlockMenu.Items.Add(separator);
            var menuItem = new MenuItem();
            menuItem.SetResourceReference(MenuItem.HeaderProperty, "Charting.CreateNewBlock");
            menuItem.Click += (sender, e) =>
            {
                // The create-block action is deferred to an idle handler. It does nothing if the
                // tools module or its tab item widget is not available.
                RegisterOnceIdleHandler(() =>
                {
                    var tools = Get<ToolsModule>();
                    if (tools == null)
                    {
                        return;
                    }
                    var widget = tools.get_tabitem_widget();
                    if (widget == null)
                    {
                        return;
                    }
                    tools.ToMenuBlockStock("future_block_menu", "", null);
                });
            };
            StockBlockMenu.Items.Add(menuItem);
        }
        #endregion
        private void reset_cross_line()
        {
            menu_is_show_cross_line = false;
        }
        /// <summary>
        /// Sets is_first on the current jeton control, if one exists, so it starts over as if used
        /// for the first time.
        /// </summary>
        private void reset_jetoncontrol()
        {
            jeton_control is_get_controler = get_jeton_control;
            if (is_get_controler != null)
            {
                is_get_controler.is_first = true;
            }
        }
        /// <summary>
        /// Changes the Y axis type only on non-trend charts whose series pack is a CandlePack.
        /// Otherwise the call does nothing.
        /// </summary>
        public void set_ya(axis_type type)
        {
            if (family != chart_family.Trend && _candle_navi != null)
            {
                var series_pack = _candle_navi.series_pack;
                var candle_series_pack = series_pack as CandlePack;
                if (candle_series_pack != null)
                {
                    candle_series_pack.change_axis_y_type(type, null);
                }
            }
        }
        /// <summary>
        /// Routes an overlay request to the trend or candle series pack according to family. The
        /// name "change_axis_type" is a sentinel: trend charts ignore it and candle charts reset to
        /// the default axis. With reload set, the pack refreshes its current data instead of adding
        /// the overlay.
        /// </summary>
        public void add_over_lap(Security security, string name, bool reload = false)
        {
            if (family == chart_family.Trend)
            {
                if (_trend_navi != null)
                {
                    var series_pack = _trend_navi.series_pack;
                    var trend_series_pack = series_pack as TrendAndMaPack;
                    if (trend_series_pack != null)
                    {
                        if (name == "change_axis_type")
                            return;
                        if (reload)
                        {
                            // Marking the pack as on its first load before update_replied makes
                            // the refresh treat the existing data as freshly loaded.
                            trend_series_pack.is_first_load_cur_pack = true;
                            trend_series_pack.update_replied();
                            return;
                        }
                        trend_series_pack.add_over_lap(security, name);
                    }
                }
            }
            else if (family == chart_family.Candle)
            {
                if (_candle_navi != null)
                {
                    var series_pack = _candle_navi.series_pack;
                    if(name == "change_axis_type")
                    {
                        (series_pack as CandlePack).ToDefaultAxis();
                        return;
                    }
                    if (reload)
                    {
                        (series_pack as CandlePack).update_series_data(false);
                        return;
                    }
                    (series_pack as CandlePack).add_over_lap(security, name);
                }
            }

        }
        #region new requirements
        //开启工具栏弹幕
        public void add_danmaku_button()
        {
            danmmaku_button.SetFontSizeKey("FontSize.Smallest");
            danmmaku_button.Checked += (sender, e) =>
                {
                    DanmakuInstance.instance.show_danmaku(true);
                    ShowDanmuContent();
                    Bratenor.Current.SendAction("", "", "弹幕.open", Bratenor.input_mode_type.Trend, "弹幕开");
                };
            danmmaku_button.Unchecked += (sender, e) =>
                {
                    if (danmaku_widget != null)
                    {
                        danmaku_widget.Height = 0;
                        danmaku_widget.Visibility = Visibility.Collapsed;
                    }
                    DanmakuInstance.instance.hide_danmaku(true);
                    danmmaku_button.Text = "弹幕开";
                    Bratenor.Current.SendAction("", "", "弹幕.close", Bratenor.input_mode_type.Trend, "弹幕关");
                };
            // Each time the button becomes visible, it is synced from DanmakuInstance's saved user
            // choice. This keeps several chart groups consistent with a single global setting.
            danmmaku_button.IsVisibleChanged += (sender, e) =>
                {
                    if ((bool)e.NewValue)
                    {
                        if (DanmakuInstance.instance.is_user_open_danmaku)
                        {
                            ShowDanmuContent();
                        }
                        else
                        {
                            danmmaku_button.IsChecked = false;
                            danmmaku_button.Text = "弹幕开";
                        }
                    }
                };
            toggle_panel.Children.Add(danmmaku_button);
            DockPanel.SetDock(danmmaku_button, Dock.Left);
            danmmaku_button.Visibility = Visibility.Collapsed;
        }
        //显示弹幕内容
        private void ShowDanmuContent()
        {
            if (danmaku_widget != null)
            {
                danmaku_widget.Visibility = Visibility.Visible;
                danmaku_widget.Height = 40;
            }
            danmmaku_button.Text = "弹幕关";
            danmmaku_button.IsChecked = true;

        }

        //工具栏复权Combo
        public void add_chuquan_button()
        {
            if (_chart_style_type == ChartGroupType.Hold_cost)
            {
                return;
            }
            right_combo.Name = "right_combo";
            right_combo.Width = 68;
            var fuquan_state = RightManager.instance.get_key_value("fuquan_state");
            var rights = RightManager.instance.GetRight(fuquan_state);
            right_combo.SetFontSizeKey("FontSize.Smaller");
            var item_release = new ComboBoxItem { Content = "除权", FontSize = Theme.SmallestFontSize, VerticalContentAlignment = VerticalAlignment.Center };
            right_combo.Items.Add(item_release);
            var item_qian_release = new ComboBoxItem { Content = "前复权", FontSize = Theme.SmallestFontSize, VerticalContentAlignment = VerticalAlignment.Center };
            right_combo.Items.Add(item_qian_release);
            var item_hou_release = new ComboBoxItem { Content = "后复权", FontSize = Theme.SmallestFontSize, VerticalContentAlignment = VerticalAlignment.Center };
            right_combo.Items.Add(item_hou_release);
            DockPanel.SetDock(right_combo, Dock.Left);
            right_combo.SelectedIndex = (int)rights.Status;
            right_combo.SetFontSizeKey("FontSize.Smallest");
            right_combo.SelectionChanged += (sender, e) =>
            {
                // While the widget is hidden, selection changes are ignored entirely: nothing is
                // applied, saved or sent.
                if (IsVisible == false)
                {
                    return;
                }
                var sender_combo = sender as System.Windows.Controls.ComboBox;
                // Index 1 maps to Qianfuquan and index 2 to Houfuquan; any other index, including
                // -1, falls back to Release_Quantity.
                var name = RightStatus.Release_Quantity;
                if (right_combo.SelectedIndex == 1)
                {
                    name = RightStatus.Qianfuquan;
                }
                if (right_combo.SelectedIndex == 2)
                {
                    name = RightStatus.Houfuquan;
                }
                // Analytics are sent only when the mouse is over the combo. Selection changes made
                // from code, such as change_chu_quan_state setting SelectedIndex, still run this
                // handler while the widget is visible, but they skip the report.
                if (sender_combo.IsMouseOver)
                {
                    if (name == RightStatus.Release_Quantity)
                    {
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Keyboard, BratenorUserInput.Click, BratenorBurying.None, "除权");
                    }
                    else if (name == RightStatus.Qianfuquan)
                    {
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Keyboard, BratenorUserInput.Click, BratenorBurying.None, "前复权");
                    }
                    else if (name == RightStatus.Houfuquan)
                    {
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Keyboard, BratenorUserInput.Click, BratenorBurying.None, "后复权");
                    }

                }
                // The volume-adjust flag is taken from the saved setting, so switching status from
                // the combo keeps the user's volume choice.
                var right = new RightArgs
                {
                    IsVolumeExclude = RightManager.instance.GetRight(RightManager.instance.get_key_value("fuquan_state")).IsVolumeExclude,
                    Status = name
                };

                // Each chart gets the new setting, but only visible candle packs request new data
                // now. Hidden ones rely on addChufuquanHandle when the group becomes visible. The
                // setting is saved inside the loop, so with no charts nothing is written, though
                // listeners are still notified.
                foreach (ChartWidget item in chart_grid.Children)
                {
                    item.series_pack.right_opt = right;
                    if (item.IsVisible == true && item.series_pack is CandlePack)
                    {
                        ((CandlePack)item.series_pack).request_fuquan_data();
                    }
                    var key_value_right = RightManager.instance.SetRight(right);
                    RightManager.instance.write_key_value("fuquan_state", key_value_right);
                }
                RightManager.instance.notify_changed(null, right);
                // Flags that keyboard focus should go back to the chart group after the combo
                // interaction.
                foucs_return_to_chart_group = true;
            };
            right_combo.Focusable = false;
            toggle_panel.Children.Add(right_combo);
        }
        //处理复权
        public void addChufuquanHandle()
        {
            IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    var fuquan_state = RightManager.instance.get_key_value("fuquan_state");
                    var rights = RightManager.instance.GetRight(fuquan_state);
                    foreach (ChartWidget chart in chart_grid.Children)
                    {
                        // Data is requested again only when the saved setting differs from the
                        // chart's current one; charts whose setting is unchanged keep their data.
                        var isevern = chart.series_pack.right_opt.Status == rights.Status && chart.series_pack.right_opt.IsVolumeExclude == rights.IsVolumeExclude;
                        chart.series_pack.right_opt = rights;
                        if (chart.IsVisible == true && chart.series_pack is CandlePack)
                        {
                            if (!isevern)
                            {
                                ((CandlePack)chart.series_pack).request_fuquan_data();
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Copies the saved adjustment setting into every chart's series pack without requesting
        /// data. Charts therefore show the new setting only after their next data load.
        /// </summary>
        public void reset_chufuquan()
        {
            var fuquan_state = RightManager.instance.get_key_value("fuquan_state");
            var rights = RightManager.instance.GetRight(fuquan_state);
            foreach (var chart in chart_grid.Children)
            {
                (chart as ChartWidget).series_pack.right_opt = rights;
            }
        }
        #endregion

        //右键菜单复权项
        private void add_chu_quan_item(MenuItem item_chu_quan_item)
        {
            var chu_quan = new MenuItem { Header = "除权", VerticalContentAlignment = VerticalAlignment.Center };
            var item_qian_chu_quan = new MenuItem { Header = "前复权", VerticalContentAlignment = VerticalAlignment.Center };
            var item_hou_chu_quan = new MenuItem { Header = "后复权", VerticalContentAlignment = VerticalAlignment.Center };
            var item_volume_chu_quan = new MenuItem { Header = "成交量复权", VerticalContentAlignment = VerticalAlignment.Center };
            if (family == chart_family.Candle)
            {
                ContextMenu.Items.Add(item_chu_quan_item);
                item_chu_quan_item.Items.Add(item_qian_chu_quan);
                item_chu_quan_item.Items.Add(item_hou_chu_quan);
                item_chu_quan_item.Items.Add(chu_quan);
                var separator = new Separator { Background = QuickBrushes.ModuleBorder, Margin = new Thickness(2) };
                item_chu_quan_item.Items.Add(separator);
                item_chu_quan_item.Items.Add(item_volume_chu_quan);
            }
            chu_quan.IsVisibleChanged += (sender, e) =>
            {
                var rights = RightManager.instance.GetRight(RightManager.instance.get_key_value("fuquan_state"));
                chu_quan.IsChecked = rights.Status == RightStatus.Release_Quantity;
                // Volume adjustment is disabled while ex-rights is checked, since there is no
                // adjustment for the volume to follow.
                item_volume_chu_quan.IsEnabled = !chu_quan.IsChecked;
            };
            item_qian_chu_quan.IsVisibleChanged += (sender, e) =>
            {
                var rights = RightManager.instance.GetRight(RightManager.instance.get_key_value("fuquan_state"));
                item_qian_chu_quan.IsChecked = rights.Status == RightStatus.Qianfuquan;
            };
            item_hou_chu_quan.IsVisibleChanged += (sender, e) =>
            {
                var rights = RightManager.instance.GetRight(RightManager.instance.get_key_value("fuquan_state"));
                item_hou_chu_quan.IsChecked = rights.Status == RightStatus.Houfuquan;
            };
            item_volume_chu_quan.IsVisibleChanged += (sender, e) =>
            {
                var rights = RightManager.instance.GetRight(RightManager.instance.get_key_value("fuquan_state"));
                item_volume_chu_quan.IsChecked = rights.IsVolumeExclude;
            };
            chu_quan.Click += (sender, e) =>
            {
                var rights = RightManager.instance.GetRight(RightManager.instance.get_key_value("fuquan_state"));
                change_chu_quan_state(0, rights.IsVolumeExclude);
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Keyboard, BratenorUserInput.Click, BratenorBurying.None, "除权", "右键");
            };
            item_qian_chu_quan.Click += (sender, e) =>
            {
                var rights = RightManager.instance.GetRight(RightManager.instance.get_key_value("fuquan_state"));
                change_chu_quan_state(1, rights.IsVolumeExclude);
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Keyboard, BratenorUserInput.Click, BratenorBurying.None, "前复权", "右键");
            };
            item_hou_chu_quan.Click += (sender, e) =>
            {
                var rights = RightManager.instance.GetRight(RightManager.instance.get_key_value("fuquan_state"));
                change_chu_quan_state(2, rights.IsVolumeExclude);
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Keyboard, BratenorUserInput.Click, BratenorBurying.None, "后复权", "右键");
            };
            item_volume_chu_quan.Click += (sender, e) =>
            {
                var rights = RightManager.instance.GetRight(RightManager.instance.get_key_value("fuquan_state"));
                // The check is flipped by hand before use, so the new value is the one passed on.
                // The current status is passed as (int)rights.Status, which relies on the same
                // status-to-index mapping as the combo.
                item_volume_chu_quan.IsChecked = !item_volume_chu_quan.IsChecked;
                change_chu_quan_state((int)rights.Status, item_volume_chu_quan.IsChecked);
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Keyboard, BratenorUserInput.Click, BratenorBurying.None, "成交量复权", "右键");
            };
        }

        /// <summary>
        /// Applies an externally supplied adjustment setting to every chart and syncs the combo,
        /// but it neither requests data nor saves anything. Volume-pack charts with a title
        /// configuration get an "adjusted volume" title field only when volume adjustment is on and
        /// the status is not ex-rights. Any older copy of that field is removed first, so repeated
        /// calls never add it twice.
        /// </summary>
        public void change_chu_quan_state_ex(RightArgs right_Opt)
        {
            foreach (ChartWidget chart in chart_grid.Children)
            {
                if (chart.core_chart.titleConfig != null)
                    chart.core_chart.titleConfig.FieldConfigList.RemoveAll(f => f.FieldName == "is_volume_fuquan");
                var candle_pack = chart.series_pack as candle_volume_pack;
                if (candle_pack != null && chart.core_chart.titleConfig != null && right_Opt.IsVolumeExclude == true && right_Opt.Status != RightStatus.Release_Quantity)
                {
                    var field_config = new FieldConfig("is_volume_fuquan", "成交量已复权", "", true);
                    chart.core_chart.titleConfig.FieldConfigList.Add(field_config);
                }
                chart.series_pack.right_opt = right_Opt;
            }
            right_combo.SelectedIndex = (int)right_Opt.Status;
        }
        //根据菜单选项，改变除权状态
        private void change_chu_quan_state(int click_index, bool is_v_fuquan)
        {
            var name = RightStatus.Release_Quantity;
            if (click_index == 1)
            {
                name = RightStatus.Qianfuquan;
            }
            if (click_index == 2)
            {
                name = RightStatus.Houfuquan;
            }
            var right = new RightArgs
            {
                IsVolumeExclude = is_v_fuquan,//是否成交量复权
                Status = name//复权状态
            };

            foreach (ChartWidget item in chart_grid.Children)
            {
                item.series_pack.right_opt = right;
                if (item.IsVisible == true && item.series_pack is CandlePack)
                {
                    ((CandlePack)item.series_pack).request_fuquan_data();
                }
                var key_value_right = RightManager.instance.SetRight(right);
                RightManager.instance.write_key_value("fuquan_state", key_value_right);
            }
            // Setting the combo index while the widget is visible also runs the combo's selection
            // handler. Because the mouse is not over the combo, that handler skips analytics.
            right_combo.SelectedIndex = click_index;
            RightManager.instance.notify_changed(null, right);
        }

        //最后一个显示的图表使用默认纵向边距，其余图表使用固定边距
        private void auto_set_the_time_axis_display()
        {
            var show_chart_widgets_list = new List<ChartWidget>();
            for (int i = 0; i < chart_grid.Children.Count; i++)
            {
                var child = chart_grid.Children[i] as ChartWidget;
                if (child.Visibility == Visibility.Visible)
                {
                    show_chart_widgets_list.Add(child);
                }
            }
            for (int i = 0; i < show_chart_widgets_list.Count; i++)
            {
                var child_chart = show_chart_widgets_list[i].core_chart;
                // Only the bottom visible chart keeps the default margin. If it is hidden later,
                // this must run again so the new last chart gets it.
                if (i == show_chart_widgets_list.Count - 1)
                {
                    child_chart.canvas.plot_margin_y = ChartCanvas.default_plot_margin_y;
                }
                else
                {
                    child_chart.canvas.plot_margin_y = 8;
                }
            }
        }
    }
}
