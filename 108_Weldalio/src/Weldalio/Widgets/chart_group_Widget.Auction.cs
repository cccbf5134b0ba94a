/*
 * Builds and maintains the chart group's right-click menu, and applies the menu-driven settings it
 * controls. init_context_menu creates the menu once and attaches a ContextMenuOpening handler that
 * fills it lazily and, on every opening, re-derives each item's visibility, enabled and checked
 * state from the current security's market, chart family, login state and stored personal_center
 * values. The other methods serve individual items: the position-line dialog, the limit-up axis
 * toggle, the block submenu, the rights (chu_quan) submenu, overlap and axis forwarding to the
 * trend or candle pack, and the menu_is_show_jihe and menu_is_show_kcb flags that timers or
 * callers refresh. Item fields such as limit_up_item, item_kxyd and item_position are read here,
 * so SupplyChartGroupContextMenu must have created them before the handler's later steps run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;

using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IProductTypeSettable,IWeekEventListenerNode
    {
        /// <summary>
        /// Creates the menu at most once per widget and only wires state refresh here; the items
        /// themselves are built by SupplyChartGroupContextMenu on the first opening.
        /// </summary>
        void init_context_menu()
        {

            // An existing ContextMenu, whether built here or assigned elsewhere, is kept, so
            // calling this repeatedly never adds a second ContextMenuOpening handler.
            if (ContextMenu != null)
                return;
            // Widgets with the "small_helper" y-axis style get no menu at all.
            if (y_axis_style == "small_helper")
                return;
            ChartGroupContextMenu = new ContextMenu();
            ContextMenu = ChartGroupContextMenu;
            this.ContextMenuOpening += (sender, e) =>
            {
                if (ContextMenu != null)
                {
                    // An empty item list means this is the first opening, so items are created
                    // lazily; later openings only refresh state on the items that already exist.
                    if (ContextMenu.Items.Count == 0)
                    {
                        SupplyChartGroupContextMenu();
                    }
                    // Only one of the add/remove favourite items is shown, chosen by whether the
                    // current security is already in NewProtocol.SelfStock.
                    if (NewProtocol.SelfStock.Contains(this.security))
                    {
                        AddToFavoriteMenu.Visibility = Visibility.Collapsed;
                        RemoveFromFavouriteMenu.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        AddToFavoriteMenu.Visibility = Visibility.Visible;
                        RemoveFromFavouriteMenu.Visibility = Visibility.Collapsed;
                    }

                      if (limit_up_item != null)
                      {
                          // The limit-up axis item shows only for the listed stock markets, and
                          // its check mirrors the shared ChangeAxisType.limit_up string, which
                          // ChangeLimitUpAxisType writes.
                          limit_up_item.Visibility = this.security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiStockB,
                                                                                Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.ShanghaiCDR) ? Visibility.Visible : Visibility.Collapsed;
                          limit_up_item.IsChecked = ChangeAxisType.limit_up == "true";
                      }
                      if (acution_item != null)
                      {
                          acution_item.Visibility = this.security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiStockB,
                                                                                Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.ShanghaiCDR) ? Visibility.Visible : Visibility.Collapsed;
                      }
                      if (item_kxyd != null)
                      {
                          // item_kxyd is only touched for the candle family; in other families it
                          // keeps whatever state it had.
                          if ( this.family == chart_family.Candle)
                          {
                              // The item is shown for A-shares, B-shares, CDR securities and the
                              // listed index markets, and only when a candle navigator exists;
                              // otherwise it is collapsed.
                              if (_candle_navi != null && ((security.Market.IsOneOfShanghaiShenzhenStockA  || security.Market.IsOneOfStockB 
                                    || SecurityToBlock.instance.IsCdrSecurity(security) )
                                    || security.Market.IsOneOf( Markets.ShanghaiIndex,Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.JalsavanTreeIndustry)))
                              {
                                  
                                  // If the pack is not a CandlePack, IsEnabled is left at its
                                  // previous value. Otherwise it is enabled only on the day
                                  // period, e.g. a weekly chart disables it and forces it
                                  // unchecked below.
                                  var pack = _candle_navi.series_pack as CandlePack;
                                  if (pack != null)
                                  {
                                      item_kxyd.IsEnabled = (pack.candle_period == Periods.day);
                                  }
                                  if (item_kxyd.IsEnabled)
                                  {
                                      item_kxyd.IsChecked = this.menu_is_show_kxyd;
                                  }
                                  else
                                  {
                                      item_kxyd.IsChecked = false;
                                  }
                                  item_kxyd.Visibility = Visibility.Visible;
                                  
                              }
                              else
                              {
                                  item_kxyd.Visibility = Visibility.Collapsed;
                              }
                          }

                      }

                    if (SuperTrade != null)
                    {
                        // Starts collapsed and is switched on only for the listed markets, so
                        // markets outside this list never show the trade entry.
                        var visible = Visibility.Collapsed;
                        //2022-05-07产品需求，KCB和RISK板块增加融资融券交易入口
                        if (security.Market.IsOneOf(Markets.ShanghaiStockA,Markets.ShenzhenStockA,Markets.ShanghaiStockB,Markets.ShanghaiCDR,
                            Markets.ShanghaiRisk,Markets.ShenzhenStockB,Markets.StockOff,Markets.QuitArrange))
                           visible= Visibility.Visible;
                        SuperTrade.Visibility =visible;

                    }

                    // Overlap is offered for every market except those flagged IsOneOfForeign.
                    if (item_overlap != null)
                    {
                        var visible = Visibility.Visible;
						if(security.Market.IsOneOfForeign)
						{
							visible = Visibility.Collapsed;
						}
                        item_overlap.Visibility = visible;
                    }

                    // Headers are rebound to resource keys on each opening so they follow the
                    // current resource dictionary.
                    this.averige_item.SetResourceReference(MenuItem.HeaderProperty, "Charting.ShowMaLine");
                    this.hide_averige_item.SetResourceReference(MenuItem.HeaderProperty, "Charting.HideMaLine");

                    //分时新闻页面跟分时图共享分时菜单，菜单复用，所以要做特殊处理
            if ((_family != chart_family.Candle && (_security.Market.IsOneOf(Markets.JalsavanIndex, Markets.UsaIndex, Markets.JalsavanTreeIndustry)))
                        || (_family != chart_family.Candle && _security.Market.IsOneOfForeign))
            {
                // Non-candle charts of the listed index markets or any foreign market hide both MA
                // items, because this menu is shared with the trend news page.
                averige_item.Visibility = hide_averige_item.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Otherwise exactly one of show/hide MA is visible, e.g. with menu_is_show_ma_line
                // true only "hide" is shown.
                hide_averige_item.Visibility = (menu_is_show_ma_line) ? Visibility.Visible : Visibility.Collapsed;
                averige_item.Visibility = (menu_is_show_ma_line) ? Visibility.Collapsed : Visibility.Visible;
            }

                    // The average-line settings item is enabled only while the MA line is shown.
                    item_average_setting.IsEnabled = menu_is_show_ma_line;

                    if (item_chu_quan_item != null)
                    {

                        // Rights options are hidden for index, futures, gold, foreign-exchange and
                        // bond markets, and visible for every other market.
                        item_chu_quan_item.Visibility = (_security.Market.IsNotOneOf(Markets.IndexFuture, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.HongkongIndex, Markets.UsaIndex,
                                                                                  Markets.JalsavanIndex, Markets.JalsavanTreeIndustry, Markets.BasicForeignExchange,
                                                                                  Markets.CrossForeignExchange, Markets.ReverseForeignExchange,
                                                                                  Markets.ShangHaiGold, Markets.ShangHaiFutures, Markets.DaLianFutures,
                                                                                  Markets.ZhengZhouFutures, Markets.ForeignFutures, Markets.ShanghaiBond, Markets.ShenzhenBond))
                                                                                  ? Visibility.Visible : Visibility.Collapsed;

                    }

                    // Both branches hide the position item for the two B-share markets and CDR;
                    // login state only selects which header resource is shown.
                    if (trader_instance.instance.is_loging)
                    {
                        if (security.Market == Markets.ShenzhenStockB || security.Market == Markets.ShanghaiStockB || security.Market == Markets.ShanghaiCDR)
                        {
                            item_position.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            item_position.Visibility = Visibility.Visible;
                            item_position.SetResourceReference(MenuItem.HeaderProperty, "Charting.PositionLine");
                        }
                    }
                    else
                    {
                        if (security.Market == Markets.ShenzhenStockB || security.Market == Markets.ShanghaiStockB || security.Market == Markets.ShanghaiCDR)
                        {
                            item_position.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            item_position.Visibility = Visibility.Visible;
                            item_position.SetResourceReference(MenuItem.HeaderProperty, "Charting.PositionLineNotLogined");
                        }
                    }
                    // The checked state comes from a separate stored setting per family, so candle
                    // and trend charts can differ; any value other than "true", including an empty
                    // string, leaves it unchecked.
                    string cur_this_show_cost_line = "";
                    if (this.family == chart_family.Candle)
                    {
                        cur_this_show_cost_line = personal_center.instance.GetValue("function_set/information/show_position_line_candle");
                    }
                    else
                    {
                        cur_this_show_cost_line = personal_center.instance.GetValue("function_set/information/show_position_line_trend");
                    }
                    if (cur_this_show_cost_line == "true")
                    {
                        item_position.IsChecked = true;
                    }
                    else
                    {
                        item_position.IsChecked = false;
                    }


                }
            };

            return;


        }

        /// <summary>
        /// Always triggers the drawline reload command first; the explanatory dialog is shown only
        /// when turning the line on while not logged in to trading.
        /// </summary>
        private void OnPositionLineClick(bool is_show)
        {
            ((ConsoleCommand)ConsoleCommands.app_reload_drawline_command).command.Execute(null, Application.Current.MainWindow);
            if (is_show  && !trader_instance.instance.is_loging)
            {
                // A new modeless window is built on each such click; nothing here prevents several
                // from being open at once.
                WeldalioWindow module_window = new WeldalioWindow(false,false);

                DockPanel button_panel = new DockPanel() { Margin = new Thickness(10) };

                // The login button starts the order/login flow with three empty arguments and then
                // closes the dialog.
                Button button_login = new Button() { Content = "登录交易",  Width = 83 };
                button_login.Click += (sender1, e1) =>
                {
                    trade_commands.instance.call_xia_dan("", "", "");
                    module_window.Close();
                };

                Button button_close = new Button() { Content = "关闭",  Width =83, Margin = new Thickness(30, 0, 0, 0) };
                button_close.Click += (sender1, e1) =>
                {
                    module_window.Close();
                };

                // Both buttons dock right in insertion order, so the close button sits at the far
                // right and login to its left, separated by close's 30-pixel left margin;
                // LastChildFill is off so login keeps its 83-pixel width.
                DockPanel dock_panel = new DockPanel() { LastChildFill = false };
                dock_panel.Children.Add(button_close);
                dock_panel.Children.Add(button_login);
                DockPanel.SetDock(button_login, Dock.Right);
                DockPanel.SetDock(button_close, Dock.Right);
                Label label2 = new Label()
                {
                    Content = "持仓股成本线，即将您的持仓个股成本以虚线的形式标注在\r\n分时图和K线图上，并随着您的持仓成本更新。若持仓成本超出\r\n分时K线的显示区域则不显示。若不登录交易账户则不显示。\r\n\r\n成本线为您当前交易所在账户的持仓信息，我们力求成本线\r\n数据与您的持仓数据一致，但可能由于网络等原因造成更新延迟\r\n若发现数据不一致现象，请以当前交易账户持仓中的数据为准。"
                };



                // The button row docks at the bottom of the outer panel, and the label, added
                // last, fills the rest because the outer panel keeps the default LastChildFill.
                button_panel.Children.Add(dock_panel);
                DockPanel.SetDock(dock_panel, Dock.Bottom);

                button_panel.Children.Add(label2);
                DockPanel.SetDock(label2, Dock.Top);
                module_window.Content = button_panel;
               
                // Owned by the main window, fixed at 430×261, not resizable and kept out of the
                // taskbar.
                module_window.Owner = Application.Current.MainWindow;
                module_window.ShowInTaskbar = false;
                module_window.Width = 430;
                module_window.Height = 261;
                module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                module_window.Focus();
                module_window.ResizeMode = ResizeMode.NoResize;
                // Title text and caption buttons are adjusted in Loaded, i.e. once the window has
                // loaded.
                module_window.Loaded += (sender1, e1) =>
                {
                    module_window.SetTitleContent("持仓成本线");
                     module_window.CaptionBar.Title.HorizontalContentAlignment = HorizontalAlignment.Left;
                    module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                    module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                };

                // Closing the dialog returns focus to the main window.
                module_window.Closed += (sender1, e1) =>
                {
                    Application.Current.MainWindow.Focus();
                };

                module_window.Show();

            }

        }

        /// <summary>
        /// Sets menu_is_show_jihe to true while the server time is between 09:14 and 09:32 on the
        /// current trade date, and clears it otherwise unless the call came from the timer. The
        /// reference security's session data is fetched and cached first if the market info service
        /// has none.
        /// </summary>
        private async void update_acution_state(bool is_from_timer)
        {
            Security sec = new Security("USHI", "1A0001");
            // An empty session means nothing is cached yet, so today's time info is requested and
            // saved before the trade date is read.
            if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(sec)))
            {
                DataResponseV2 dr2 = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(sec);
                time_zone_market_info_service.instance.SaveData(sec, dr2.AsString());
                DateTime trade_date;
                // A missing or malformed trade date (not yyyyMMdd) exits without touching the
                // flag.
                if (!DateTime.TryParseExact(time_zone_market_info_service.instance.GetTradeDate(sec), "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out trade_date))
                    return;

                // The time window only applies when the trade date equals the local date; on a
                // non-trading day the flag falls through to the clearing step.
                if (trade_date.Date.CompareTo(DateTime.Now.Date) == 0)
                {
                    DateTime DateTimeNow = NewProtocol.DataCenter.ServerTimeV2;
                    // Uses server time, not local time. E.g. 09:20 sets the flag and returns;
                    // 09:33 or 10:05 falls through.
                    if (DateTimeNow.Hour == 9 && DateTimeNow.Minute >= 14 && DateTimeNow.Minute < 33)
                    {
                       
                        if (!this.menu_is_show_jihe)
                        {
                            this.menu_is_show_jihe = true;
                        }
                        return;
                    }
                }
                // Timer calls never clear the flag, so only an explicit call can switch it off
                // once set.
                if (!is_from_timer)
                {
                  
                    if (this.menu_is_show_jihe)
                    {
                        this.menu_is_show_jihe = false;
                    }

                }
            }
            else
            {
                // Same decision as the branch above, using the session data already cached.
                DateTime trade_date;
                if (!DateTime.TryParseExact(time_zone_market_info_service.instance.GetTradeDate(sec), "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out trade_date))
                    return;
                if (trade_date.Date.CompareTo(DateTime.Now.Date) == 0)
                {
                    DateTime DateTimeNow = NewProtocol.DataCenter.ServerTimeV2;
                    if (DateTimeNow.Hour == 9 && DateTimeNow.Minute >= 14 && DateTimeNow.Minute < 33)
                    {
                      
                        if (!this.menu_is_show_jihe)
                        {
                            this.menu_is_show_jihe = true;
                        }
                        return;
                    }
                }

                if (!is_from_timer)
                {
                
                    if (this.menu_is_show_jihe)
                    {
                        this.menu_is_show_jihe = false;
                    }

                }
            }


        }
        /// <summary>
        /// Derives IsKCBTrading from the status sign ('A' or 'H' means true, any other char false),
        /// then refreshes the kcb menu flag only when the stored show_kcb_action setting is "auto".
        /// </summary>
        public  void UpdateActionStateByStopBrand(char  sign,bool is_from_timer)
        {
            if (sign == 'A' || sign== 'H')
            {
                IsKCBTrading = true;
            }
            else
            {
                IsKCBTrading = false;
            }

            //判断科创板价格笼子是自动更新状态还是开关状态
            if (personal_center.instance.GetValue("function_set/information/show_kcb_action") == "auto")
            {
                update_kcb_acution_state(is_from_timer);
            }
           
        }
        /// <summary>
        /// Turns menu_is_show_kcb on whenever IsKCBTrading is true. It turns the flag off only for
        /// a non-timer call while not trading, so a timer can set the flag but never clear it.
        /// </summary>
        public void update_kcb_acution_state(bool is_from_timer)
        {
            if (!this.menu_is_show_kcb)
            {
                if (IsKCBTrading)
                {
                    this.menu_is_show_kcb = true;
                }
                return;
            }
            else
            {
                // E.g. flag on, IsKCBTrading false: from a timer nothing changes; from a direct
                // call the flag is cleared.
                if (!is_from_timer && !IsKCBTrading)
                {
                    this.menu_is_show_kcb = false;
                }
                return;
            }

        }

        /// <summary>
        /// Toggles the trend chart's y-axis between plain and limit_up, storing the new choice in
        /// both ChangeAxisType.limit_up and personal_center so the menu check and later sessions
        /// agree. Any other axis type, or a missing trend pack, leaves everything unchanged.
        /// </summary>
        void ChangeLimitUpAxisType()
        {
            if (_trend_navi != null)
            {
                var pack = _trend_navi.series_pack as TrendAndMaPack;
                if (pack != null)
                {
                    if (pack.parent_canvas.axis_ya.show_type == AxisYType.plain)
                    {
                        ChangeAxisType.limit_up = "true";
                        personal_center.instance.SetValue("function_set/axis_type/limit_up_type", "true", true);
                        pack.ChangeAxisTypeToLimitUp(AxisYType.limit_up);
                        // Returning here matters: without it the second check would see the new
                        // limit_up type and switch straight back to plain.
                        return;
                    }
                    if (pack.parent_canvas.axis_ya.show_type == AxisYType.limit_up)
                    {
                        ChangeAxisType.limit_up = "false";
                        personal_center.instance.SetValue("function_set/axis_type/limit_up_type", "false", true);
                        pack.ChangeAxisTypeToLimitUp(AxisYType.plain);
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Fills the first block slots with the current block list, stored in order with each block
        /// kept in Tag for the click handler. It then collapses the unused slots up to MaxCount and
        /// hides the separator when there are no blocks.
        /// </summary>
        private void ResetStockBlockItems(object sender, RoutedEventArgs e)
        {
            int i = 0;
            foreach (var blockStock in BlockStockManager.current.GetBlockList())
            {
                // Lists longer than MaxCount are cut off, since only MaxCount slots exist.
                if (i >= BlockStockManager.current.MaxCount)
                {
                    break;
                }

                var menuItem = (StockBlockMenu.Items[i] as MenuItem);
                menuItem.Visibility = Visibility.Visible;
                menuItem.Header = blockStock.name;
                menuItem.Tag = blockStock;
                i++;
            }

            //计算当前板块数目和是否需要分割线
            Separator s = StockBlockMenu.Items[StockBlockMenu.Items.Count - 2] as Separator;
            // Items.Count - 2 is the separator when the menu was filled by InitSockBlockItems,
            // e.g. MaxCount 3 gives slots 0–2, separator 3, new-block item 4, Count 5, and Count -
            // 2 = 3.
            if (s != null)
            {
                if (i == 0)
                {
                    s.Visibility = Visibility.Collapsed;
                }
                else
                {
                    s.Visibility = Visibility.Visible;
                }
            }

            //剩下的隐藏
            while (i < BlockStockManager.current.MaxCount)
            {
                // Starts where the fill loop stopped, so only slots left without a block are
                // collapsed.
                var menuItem = (StockBlockMenu.Items[i] as MenuItem);
                if (menuItem != null)
                {
                    menuItem.Visibility = Visibility.Collapsed;
                }

                i++;
            }
        }

        /// <summary>
        /// Adds MaxCount empty slots, a separator and a "create block" item in that fixed order,
        /// which ResetStockBlockItems relies on when it indexes by position.
        /// </summary>
        private void InitSockBlockItems()
        {
            for (int i = 0; i < BlockStockManager.current.MaxCount; i++)
            {
                WeldalioMenuItem menuitem = new WeldalioMenuItem();
                StockBlockMenu.Items.Add(menuitem);

                // The handler reads the block from Tag, which ResetStockBlockItems sets, so slots
                // must be reset before they are clicked.
                menuitem.Click += (sender, e) =>
                {
                    // The current security is added to the clicked block, then a tracking action
                    // is sent.
                    var blockStockItem = (sender as MenuItem).Tag as BlockStockSubItem;
                    BlockStockManager.current.AddSecurityToBlock(blockStockItem.id, new List<Security>() { this.security });
                    WeldalioBratenor.Current.SendActionExactPage(24998, PageNames.QuotationPage, BratenorInputDevice.Touch, BratenorUserInput.Click, BratenorBurying.None, "加入板块股", "右键");
                };
            }

            Separator line = new Separator() { Height = 1, Margin = new Thickness(0, 2, 0, 2) };
            line.SetBackgroundKey(BrushKeys.Border);
            StockBlockMenu.Items.Add(line);

            WeldalioMenuItem newBlockMenuItem = new WeldalioMenuItem();
            newBlockMenuItem.SetResourceReference(MenuItem.HeaderProperty, "Charting.CreateNewBlock");

            newBlockMenuItem.Click += (sender, e) =>
            {
                // Creation is refused with a tip once the total block count reaches MaxCount, e.g.
                // MaxCount 10 with 10 blocks shows the tip.
                if (BlockStockManager.current.GetAllBlockListCount() >= BlockStockManager.current.MaxCount)
                {
                    Helpers.ShowMaxBlockTip(WeldalioWindow.GetParentWindow(this));
                    return;
                }

                var block = Helpers.ShowCreateNewBlockWindow(WeldalioWindow.GetParentWindow(this));
                // A block marked IsBad from the dialog is not added.
                if (!block.IsBad)
                {
                    BlockStockManager.current.AddBlock(block.name, block.id);
                    WeldalioBratenor.Current.SendActionInPage(25017, BratenorInputDevice.Touch, BratenorUserInput.Click, BratenorBurying.None, "新建板块", "右键");
                }
            };

            StockBlockMenu.Items.Add(newBlockMenuItem);
        }

        /// <summary>
        /// Switching the cross line off goes through the property setter, not a field.
        /// </summary>
        void reset_cross_line()
        {
            this.menu_is_show_cross_line = false;
        }

        /// <summary>
        /// Marks the jeton control to be treated as first use again; nothing happens when there is
        /// no control.
        /// </summary>
        void reset_jetoncontrol()
        {
            var c = this.get_jeton_control;
            if (c != null)
            {
                c.is_first = true;
            }
        }

        /// <summary>
        /// Forwards the y-axis type to the candle pack only when the family is not Trend and a
        /// candle navigator holds a CandlePack, passing null as the second argument and the pack's
        /// own security.
        /// </summary>
        public void set_ya (AxisYType type)
        {
            //K线联动
            if (this.family != chart_family.Trend && _candle_navi != null)
            {
                var pack = _candle_navi.series_pack as CandlePack;
                if (pack != null)
                {
                    pack.change_axis_y_type(type, null, pack.security);
                }
            }
        }

        /// <summary>
        /// Routes overlap requests to the active family's pack. The special name "change_axis_type"
        /// is ignored for trend but resets the candle axis to default, and reload=true re-reads
        /// data instead of adding an overlap.
        /// </summary>
        public void add_over_lap(Security security, string name, bool reload = false)
        {
            if (this.family == chart_family.Trend && _trend_navi != null)
            {
                var pack = _trend_navi.series_pack as TrendAndMaPack;
                if (pack != null)
                {
                    if (name == "change_axis_type")
                    {
                        return;
                    }
                    else
                    {
                        // On trend reload, is_first_load_cur_pack is set before update_replied so
                        // the pack treats the refresh as a first load.
                        if(reload)
                        {
                            pack.is_first_load_cur_pack = true;
                            pack.update_replied();
                        }
                        else
                        pack.add_over_lap(security, name);
                    }
                }
            }
            else if (this.family == chart_family.Candle && _candle_navi != null)
            {
                var pack = _candle_navi.series_pack;
                // For candles, "change_axis_type" means returning to the default axis, with no
                // overlap added.
                if (name == "change_axis_type")
                {
                    (pack as CandlePack).ToDefaultAxis();
                    return;
                }
                else
                {
                    // Candle reload re-requests series data for the widget's own _security, not
                    // the security argument.
                    if (reload)
                        (pack as CandlePack).update_series_data(false,this._security);
                    else
                    (pack as CandlePack).add_over_lap(security, name);
                }
            }
        }

        /// <summary>
        /// Builds the four rights items; they are attached to the passed parent and the menu only
        /// for the candle family, but handlers are wired in every case.
        /// </summary>
        void add_chu_quan_item(MenuItem item_chu_quan_item)
        {
            MenuItem chu_quan = new WeldalioMenuItem() { Header = "除权", VerticalContentAlignment = VerticalAlignment.Center };
            MenuItem item_qian_chu_quan = new WeldalioMenuItem() { Header = "前复权", VerticalContentAlignment = VerticalAlignment.Center };
            MenuItem item_hou_chu_quan = new WeldalioMenuItem() { Header = "后复权", VerticalContentAlignment = VerticalAlignment.Center };
            MenuItem item_volume_chu_quan = new WeldalioMenuItem() { Header = "成交量复权", VerticalContentAlignment = VerticalAlignment.Center };
            if (this.family == chart_family.Candle)
            {
                ContextMenu.Items.Add(item_chu_quan_item);
                item_chu_quan_item.Items.Add(item_qian_chu_quan);
                item_chu_quan_item.Items.Add(item_hou_chu_quan);
                item_chu_quan_item.Items.Add(chu_quan);
                Separator sep = new Separator() { Background = QuickBrushes.ModuleBorder, Margin = new Thickness(2) };
                item_chu_quan_item.Items.Add(sep);
                item_chu_quan_item.Items.Add(item_volume_chu_quan);
            }
            // Each item recomputes its check from RightManager's stored "fuquan_state" whenever
            // its visibility changes, e.g. when the submenu opens, so the checks follow changes
            // made elsewhere.
            chu_quan.IsVisibleChanged += (sender, e) =>
            {
                var fuquan_state = RightManager.instance.get_key_value("fuquan_state");
                RightArgs right_Opt = RightManager.instance.GetRight(fuquan_state);
                chu_quan.IsChecked = right_Opt.Status == RightStatus.FullClipped;
                // Full clipping disables volume rights; any other status enables it.
                if (chu_quan.IsChecked)
                {
                    item_volume_chu_quan.IsEnabled = false;
                }
                else
                {
                    item_volume_chu_quan.IsEnabled = true;
                }
            };
            item_qian_chu_quan.IsVisibleChanged += (sender, e) =>
            {
                var fuquan_state = RightManager.instance.get_key_value("fuquan_state");
                RightArgs right_Opt = RightManager.instance.GetRight(fuquan_state);
                item_qian_chu_quan.IsChecked = right_Opt.Status == RightStatus.FrontClipped;

            };
            item_hou_chu_quan.IsVisibleChanged += (sender, e) =>
            {
                var fuquan_state = RightManager.instance.get_key_value("fuquan_state");
                RightArgs right_Opt = RightManager.instance.GetRight(fuquan_state);
                item_hou_chu_quan.IsChecked = right_Opt.Status == RightStatus.BackClipped;
            };
            item_volume_chu_quan.IsVisibleChanged += (sender, e) =>
            {
                var fuquan_state = RightManager.instance.get_key_value("fuquan_state");
                RightArgs right_Opt = RightManager.instance.GetRight(fuquan_state);
                item_volume_chu_quan.IsChecked = right_Opt.IsVolumeExclude;
            };
            // Status clicks keep the current volume-rights flag and change only the status; each
            // also sends a tracking action.
            chu_quan.Click += (sender, e) =>
            {
                var fuquan_state = RightManager.instance.get_key_value("fuquan_state");
                RightArgs right_Opt = RightManager.instance.GetRight(fuquan_state);
                change_chu_quan_state((int)RightStatus.FullClipped, right_Opt.IsVolumeExclude);
                WeldalioBratenor.Current.SendActionInPage(24886, BratenorInputDevice.Touch, BratenorUserInput.Click, BratenorBurying.None, "除权", "右键");
            };
            item_qian_chu_quan.Click += (sender, e) =>
            {
                var fuquan_state = RightManager.instance.get_key_value("fuquan_state");
                RightArgs right_Opt = RightManager.instance.GetRight(fuquan_state);
                change_chu_quan_state((int)RightStatus.FrontClipped, right_Opt.IsVolumeExclude);
                WeldalioBratenor.Current.SendActionInPage(24996, BratenorInputDevice.Touch, BratenorUserInput.Click, BratenorBurying.None, "前复权", "右键");
            };
            item_hou_chu_quan.Click += (sender, e) =>
            {
                var fuquan_state = RightManager.instance.get_key_value("fuquan_state");
                RightArgs right_Opt = RightManager.instance.GetRight(fuquan_state);
                change_chu_quan_state((int)RightStatus.BackClipped, right_Opt.IsVolumeExclude);
                WeldalioBratenor.Current.SendActionInPage(24887, BratenorInputDevice.Touch, BratenorUserInput.Click, BratenorBurying.None, "后复权", "右键");
            };
            item_volume_chu_quan.Click += (sender, e) =>
            {
                var fuquan_state = RightManager.instance.get_key_value("fuquan_state");
                RightArgs right_Opt = RightManager.instance.GetRight(fuquan_state);
                // The volume item toggles its own check first, then reapplies the current status
                // with the new flag. E.g. FrontClipped with volume off gives FrontClipped with
                // volume on.
                item_volume_chu_quan.IsChecked = !item_volume_chu_quan.IsChecked;
                change_chu_quan_state((int)right_Opt.Status, item_volume_chu_quan.IsChecked);
                WeldalioBratenor.Current.SendActionInPage(24967, BratenorInputDevice.Touch, BratenorUserInput.Click, BratenorBurying.None, "成交量复权", "右键");
            };
        }

        /// <summary>
        /// Pushes the rights option to every chart in chart_grid and keeps the "is_volume_fuquan"
        /// title field in sync with it.
        /// </summary>
        public void change_chu_quan_state_ex(RightArgs right_Opt)
        {
            // The foreach casts each child to ChartWidget, so any other child type in chart_grid
            // would throw InvalidCastException.
            foreach (ChartWidget cr in chart_grid.Children)
            {
                // Removing the field first means repeated calls never add it twice.
                if (cr.core_chart.titleConfig != null)
                    cr.core_chart.titleConfig.FieldConfigList.RemoveAll(f => f.FieldName == "is_volume_fuquan");
                // The title field is re-added only on the volume pack when volume rights are on
                // and the status is not FullClipped.
                if ((cr.series_pack is candle_volume_pack) && right_Opt.IsVolumeExclude && right_Opt.Status != RightStatus.FullClipped)
                {
                    if (cr.core_chart.titleConfig != null)
                        cr.core_chart.titleConfig.FieldConfigList.Add(new FieldConfig("is_volume_fuquan", "成交量已复权", "", true));
                }
                // Every chart's pack gets the same RightArgs instance, whether or not it showed
                // the title field.
                cr.series_pack.right_opt = right_Opt;
            }
        }
    }
}
