/*
 * Builds the chart group's right-click menu, keeps its items in step with the current security,
 * and handles several of its item clicks. init_context_menu creates the menu once and hooks
 * ContextMenuOpening. That handler fills the items on the first open through
 * SupplyChartGroupContextMenu, then on each open resets item visibility, checked state, enabled
 * state and gesture text from the security's market, the chart family, the trade login and
 * personal_center settings. The favourite, buy/sell point and position line handlers send an
 * action through WeldalioBratenor.Current or reload lines, and open a small login prompt when
 * trading is not logged in. The auction and KCB helpers set the menu_is_show_jihe and
 * menu_is_show_kcb flags from server time or a status sign.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.DataModel.Business;
using CefSharp;
using Weldalio.Api.Quotes;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.UI.Controls;
using IronPython.Hosting;
using IronPython.Runtime;
using IronPython.Runtime.Types;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Brushes = System.Windows.Media.Brushes;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataObject = System.Windows.DataObject;
using DragEventArgs = System.Windows.DragEventArgs;
using DragEventHandler = System.Windows.DragEventHandler;
using DragDropEffects = System.Windows.DragDropEffects;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using UserControl = System.Windows.Controls.UserControl;
using FontFamily = System.Windows.Media.FontFamily;
using Newtonsoft.Json.Linq;

namespace Weldalio.Widgets
{
    public partial class ChartGroupWidget: Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable,
        IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid,
        i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable,
        ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IBTSDateReplyed, ICancelDrawWarnLine,
        INewThemeColorChangedInterface, ISmallWindowConfig, ISmallWindowIndicatorConfig, IUSATradingStateSettable,
        ITempChartGroupForMultiPeriod
    {
        /// <summary>
        /// Creates the menu at most once per widget. It returns at once when a ContextMenu already
        /// exists, or when y_axis_style is "small_helper", so that style gets no menu from this
        /// method. is_show_rise_type is decided here, once, rather than on each open. It is true
        /// only for day-period candle charts of China futures with the IsShowRiseType config on.
        /// </summary>
        private void init_context_menu()
        {
            if (ContextMenu != null)
                return;
            if (y_axis_style == "small_helper")
                return;
            if (family == chart_family.candle &&
                _module_period == Periods.day &&
                Helpers.GetSpecialConfig(Functions.IsShowRiseType) && Security.Market.IsChinaFutures())
            {
                is_show_rise_type = true;
            }
            else
            {
                is_show_rise_type = false;
            }

            // The same instance goes into ChartGroupContextMenu and into ContextMenu, so the null
            // check at the top of this method sees it on later calls and no second menu or handler
            // is added.
            ChartGroupContextMenu = new ContextMenu();
            ContextMenu = ChartGroupContextMenu;
            // Runs on every open, so all state below reflects the security, family and login at
            // the moment the menu opens, not when it was created.
            ContextMenuOpening += (sender, e) =>
            {
                if (ContextMenu != null)
                {
                    // Items are built lazily on the first open. An empty item list is taken to
                    // mean SupplyChartGroupContextMenu has not run, so it would also run again if
                    // the items were ever cleared.
                    if (ContextMenu.Items.Count == 0)
                    {
                        SupplyChartGroupContextMenu();
                    }

                    // With QuamevikSinglePlace on, the QuamevikOrder item gets two sub-items while
                    // isTAS is true and none otherwise. The Count == 0 check keeps repeated opens
                    // from adding the pair twice.
                    if (Helpers.GetSpecialConfig(Functions.QuamevikSinglePlace))
                    {
                        if (MenuItemsDictionay.ContainsKey(ChartingConstString.QuamevikOrder))
                        {
                            if (isTAS)
                            {
                                if (MenuItemsDictionay[ChartingConstString.QuamevikOrder].Items.Count == 0)
                                {
                                    MenuItemsDictionay[ChartingConstString.QuamevikOrder].Items.Add(new MenuItem
                                    { Header = "普通下单" });
                                    MenuItemsDictionay[ChartingConstString.QuamevikOrder].Items.Add(new MenuItem
                                    { Header = "TAS下单" });
                                }
                            }
                            else
                            {
                                MenuItemsDictionay[ChartingConstString.QuamevikOrder].Items.Clear();
                            }
                        }
                        // Visibility is set whether or not the dictionary holds the key. Any
                        // handling of a missing key is up to SetMenuItemVisibility.
                        SetMenuItemVisibility(ChartingConstString.QuamevikOrder, Jalsavan.Sdk.SecurityHelper.IsForbidQuamevikOrder(_security) ? Visibility.Collapsed : Visibility.Visible);
                    }

                    // Exactly one of the add and remove favourite items is shown, chosen by
                    // whether the security is already in the self-stock list.
                    if (NewProtocol.SelfStock.Contains(Security))
                    {
                        AddToFavoriteMenu.Visibility = Visibility.Collapsed;
                        RemoveFromFavouriteMenu.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        AddToFavoriteMenu.Visibility = Visibility.Visible;
                        RemoveFromFavouriteMenu.Visibility = Visibility.Collapsed;
                    }

                    // The OneHalf layout stops here, so buy/sell points, auction, KCB, MA line,
                    // overlap, position line and hotkey text are left as they were for that
                    // layout.
                    if (_chart_style_type == ChartGroupType.OneHalf)
                        return;


                    // The check mark needs both a trade login and IsTradeEnable. Trade points
                    // enabled while logged out still show as unchecked.
                    if (trader_instance.instance.is_loging && TradePointManager.instance.IsTradeEnable)
                    {
                        item_BTSShow.IsChecked = true;
                    }
                    else
                    {
                        item_BTSShow.IsChecked = false;
                    }

                    // These items may be absent, hence the null checks. The limit-up item shows
                    // only for the seven listed markets. Its check mark follows
                    // ChangeAxisType.limit_up being exactly the string "true".
                    if (limit_up_item != null)
                    {
                        limit_up_item.Visibility = Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA,
                            Markets.ShanghaiStockB, Markets.ShenzhenStockB, Markets.ShanghaiRisk,
                            Markets.QuitArrange, Markets.ShanghaiCDR)
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                        limit_up_item.IsChecked = (ChangeAxisType.limit_up == "true");
                    }

                    if (acution_item != null)
                    {
                        // The auction item uses the same market list as limit-up, plus any
                        // security found in GetSecurityIndexList. It is disabled, not hidden,
                        // while is_mulity_trend is set.
                        if (Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiStockB,
                            Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.QuitArrange, Markets.ShanghaiCDR))
                        {
                            acution_item.Visibility = Visibility.Visible;
                        }
                        else if (Weldalio.Core.SecurityExtension.GetSecurityIndexList().Contains(Security))
                        {
                            acution_item.Visibility = Visibility.Visible;
                        }
                        else

                        {
                            acution_item.Visibility = Visibility.Collapsed;
                        }

                        acution_item.IsEnabled = !is_mulity_trend;
                    }

                    if (kcb_item != null)
                    {
                        // Visibility depends only on IsCYB_KCB for the current security. Like the
                        // auction item, it is disabled in multi-trend mode.
                        if (!SecurityToBlock.instance.IsCYB_KCB(_security))
                            kcb_item.Visibility = Visibility.Collapsed;
                        else
                            kcb_item.Visibility = Visibility.Visible;
                        kcb_item.IsEnabled = !is_mulity_trend;
                    }
                    // item_kxyd is only touched on candle charts. On other families it keeps
                    // whatever state it had.
                    if (item_kxyd != null && family == chart_family.candle)
                    {
                        if(_candle_navi != null)
                        {
                            if (Security.Market.IsOneOfShanghaiShenzhenStockA() ||
                                Security.Market.IsOneOfStockB() || SecurityToBlock.instance.IsCdrSecurity(Security) ||
                                Security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.JalsavanTreeIndustry))
                            {
                                // Enabled only when the navigator's series pack is a CandlePack at
                                // day period. If the cast yields null, IsEnabled keeps its
                                // previous value and the check below uses that.
                                var series_pack = _candle_navi.series_pack as CandlePack;
                                if (series_pack != null)
                                {
                                    item_kxyd.IsEnabled = (series_pack.candle_period == Periods.day);

                                }
                                // A disabled item is forced unchecked even when menu_is_show_kxyd
                                // is true, so a week chart, for example, shows no check mark.
                                if (item_kxyd.IsEnabled)
                                {
                                    item_kxyd.IsChecked = menu_is_show_kxyd;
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
                        else
                        {
                            item_kxyd.Visibility = Visibility.Collapsed;
                        }
                    }

                    if (SuperTrade != null)
                    {
                        // Starts collapsed and becomes visible only for the eight listed A/B
                        // share, CDR, risk, off and quit markets.
                        Visibility superVisibility = Visibility.Collapsed;
                        if (Security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiStockB, Markets.ShanghaiCDR, Markets.ShanghaiRisk, Markets.ShenzhenStockB, Markets.StockOff, Markets.QuitArrange))
                        {
                            superVisibility = Visibility.Visible;
                        }

                        SuperTrade.Visibility = superVisibility;
                    }

                    if (item_overlap != null)
                    {
                        Visibility overVisibility = Visibility.Visible;
                        // Overlap is hidden for foreign, option and IsNeedReveal markets, and for
                        // every trend chart regardless of market.
                        if (Security.Market.IsOneOfForeign() || Security.Market.IsOption() || Security.Market.IsNeedReveal() || family == chart_family.trend)
                        {
                            overVisibility = Visibility.Collapsed;
                        }

                        item_overlap.Visibility = overVisibility;
                    }

                    // Headers are bound to resource keys on each open, so they track changes to
                    // those resources.
                    averige_item.SetResourceReference(MenuItem.HeaderProperty, "Charting.ShowMaLine");
                    hide_averige_item.SetResourceReference(MenuItem.HeaderProperty, "Charting.HideMaLine");

                    // Both MA items are hidden on non-candle charts of the three listed index
                    // markets, or of foreign markets that need reveal. Otherwise exactly one of
                    // show and hide is visible, according to menu_is_show_ma_line. Candle charts
                    // therefore always take the else branch.
                    if (_family != chart_family.candle && ((_security.Market.IsOneOf(Markets.JalsavanIndex, Markets.UsaIndex, Markets.JalsavanTreeIndustry))
                      || (_family != chart_family.candle && _security.Market.IsOneOfForeign() && _security.Market.IsNeedReveal())))
                    {
                        averige_item.Visibility = hide_averige_item.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        hide_averige_item.Visibility = menu_is_show_ma_line ? Visibility.Visible : Visibility.Collapsed;
                        averige_item.Visibility = menu_is_show_ma_line ? Visibility.Collapsed : Visibility.Visible;
                    }

                    if (item_BTSShow != null)
                    {
                        // The buy/sell point item is offered only on trend charts.
                        item_BTSShow.Visibility = ((_family == chart_family.trend))
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                    }

                    // The MA setting item is usable only while the MA line is shown.
                    item_average_setting.IsEnabled = menu_is_show_ma_line;

                    if (item_chu_quan_item != null)
                    {
                        // item_chu_quan_item is shown unless the market is one of the listed
                        // index, FX, bond and US markets, or is a future/spot, precious metal,
                        // option or IsNeedReveal market.
                        var item_chu_quan = _security.Market.IsNotOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.HongkongIndex,
                            Markets.UsaIndex, Markets.JalsavanIndex, Markets.JalsavanTreeIndustry, Markets.BasicForeignExchange,
                            Markets.CrossForeignExchange, Markets.ReverseForeignExchange, Markets.ShanghaiBond, Markets.ShenzhenBond,
                            Markets.USTD, Markets.USKI, Markets.UZKI) && !_security.Market.IsFutureOrSpot() &&
                                             !_security.Market.Equals(Markets.PreciousMetal) && !_security.Market.IsOption() &&
                                             !_security.Market.IsNeedReveal();

                        item_chu_quan_item.Visibility = item_chu_quan ? Visibility.Visible : Visibility.Collapsed;
                    }

                    // The header's resource key differs with trade login. SetItemPositionVisable
                    // can still hide the item for B shares and CDR, in which case the header is
                    // not rebound.
                    if (trader_instance.instance.is_loging)
                    {
                        SetItemPositionVisable("Charting.PositionLine");
                    }
                    else
                    {
                        SetItemPositionVisable("Charting.PositionLineNotLogined");
                    }

                    // Candle and trend charts read separate personal_center keys. Any value other
                    // than the exact string "true", null included, leaves the item unchecked.
                    string show_position;
                    if (family == chart_family.candle)
                    {
                        show_position = personal_center.instance.GetValue(
                            "function_set/information/show_position_line_candle");
                    }
                    else
                    {
                        show_position = personal_center.instance.GetValue(
                            "function_set/information/show_position_line_trend");
                    }

                    if (show_position == "true")
                    {
                        item_position.IsChecked = true;
                    }
                    else
                    {
                        item_position.IsChecked = false;
                    }
                    // With duokeHotkey on, these texts only label the items in the menu.
                    // InputGestureText does not register any key binding.
                    if (Helpers.GetSpecialConfig(Functions.duokeHotkey))
                    {
                        AddToFavoriteMenu.InputGestureText = "Insert";
                        RemoveFromFavouriteMenu.InputGestureText = "Delete";
                        item_kxyd.InputGestureText = "Alt + 空格";
                        averige_item.InputGestureText = "Tab";
                        hide_averige_item.InputGestureText = "Tab";
                        item_overlap.InputGestureText = "Alt + P";
                        if (item_warnline != null)
                        {
                            item_warnline.InputGestureText = "Ctrl+F12";
                        }
                    }

                }
            };
        }

        /// <summary>
        /// Hides the position item for Shenzhen B, Shanghai B and CDR. For any other market it
        /// shows the item and binds its header to the given resource key.
        /// </summary>
        private void SetItemPositionVisable(string resourceName)
        {
            if (Security.Market == Markets.ShenzhenStockB || Security.Market == Markets.ShanghaiStockB ||
                Security.Market == Markets.ShanghaiCDR)
            {
                item_position.Visibility = Visibility.Collapsed;
            }
            else
            {
                item_position.Visibility = Visibility.Visible;
                item_position.SetResourceReference(MenuItem.HeaderProperty, resourceName);
            }
        }

        /// <summary>
        /// The flag flips when trade points are off or the user is logged in. When it is on and the
        /// user is logged out, the click leaves it on. For example, on plus logged out stays true,
        /// so OnBTSShowClick(true) opens the login prompt instead of switching off. The action sent
        /// next reports the state after this step.
        /// </summary>
        private void BTSShowMenuClick(object obj, EventArgs e)
        {
            if (!TradePointManager.instance.IsTradeEnable ||
                trader_instance.instance.is_loging)
            {
                TradePointManager.instance.IsTradeEnable = !TradePointManager.instance.IsTradeEnable;
            }

            if (TradePointManager.instance.IsTradeEnable)
            {
                WeldalioBratenor.Current.SendActionExactPage(24893, PageNames.QuotationPage, BratenorInputDevice.KeyboardMouse, BratenorUserInput.Mouse, BratenorBurying.Active,
                    "显示买卖点", "右键.显示");
            }
            else
            {
                WeldalioBratenor.Current.SendActionExactPage(24893, PageNames.QuotationPage, BratenorInputDevice.KeyboardMouse, BratenorUserInput.Mouse, BratenorBurying.Active,
                    "显示买卖点", "右键.关闭");
            }

            OnBTSShowClick(TradePointManager.instance.IsTradeEnable);
        }

        /// <summary>
        /// Refuses the add once the self-stock count reaches GetMaxCount and shows a tip instead.
        /// The action is sent before the IsNullOrBad check, so it goes out even when a bad security
        /// is then skipped.
        /// </summary>
        private void AddToFavoriteMenuClick(object obj, EventArgs e)
        {

            if (NewProtocol.SelfStock.CurrentSecuities.Count >= NewProtocol.SelfStock.GetMaxCount)
            {
                TippBox.Show("Common.TipBox.NoMoreSelfStock", "", this, PlacementMode.Center, 1);
                return;
            }

            // Row layout and other layouts send different action ids, and only the latter names
            // the quotation page.
            if (chart_style_type == ChartGroupType.Row)
            {
                WeldalioBratenor.Current.SendActionInPage(24979, BratenorInputDevice.KeyboardMouse, BratenorUserInput.Mouse, BratenorBurying.Active,
                    "加自选", "多股同列");
            }
            else
            {
                WeldalioBratenor.Current.SendActionExactPage(24966, PageNames.QuotationPage, BratenorInputDevice.KeyboardMouse, BratenorUserInput.Mouse, BratenorBurying.Active,
                    "添加自选股", "右键");
            }

            if (Weldalio.Core.Security.IsNullOrBad(Security)) return;

            Weldalio.Sdk.SelfStockExtention.SelfStockHelper.AddSecurity(Security);
        }

        /// <summary>
        /// Works like the add handler but has no count limit. It removes through
        /// NewProtocol.SelfStock.Remove directly, while adding goes through
        /// SelfStockHelper.AddSecurity.
        /// </summary>
        private void RemoveFromFavouriteMenuClick(object obj, EventArgs e)
        {
            if (chart_style_type == ChartGroupType.Row)
            {
                WeldalioBratenor.Current.SendActionInPage(25025, BratenorInputDevice.KeyboardMouse, BratenorUserInput.Mouse, BratenorBurying.Active,
                    "删自选", "多股同列");
            }
            else
            {
                WeldalioBratenor.Current.SendActionExactPage(24879, PageNames.QuotationPage, BratenorInputDevice.KeyboardMouse, BratenorUserInput.Mouse, BratenorBurying.Active,
                    "删除自选股", "右键");
            }

            if (Weldalio.Core.Security.IsNullOrBad(Security)) return;

            NewProtocol.SelfStock.Remove(Security);
        }

        /// <summary>
        /// There are three cases. Showing while logged out opens a login prompt and returns without
        /// any replay. Hiding replays history for candle charts, or trend otherwise, for the
        /// current code. Showing while logged in first calls DoBSTShowXiadan, then replays the same
        /// way.
        /// </summary>
        private void OnBTSShowClick(bool is_show)
        {
            if (is_show && !trader_instance.instance.is_loging)
            {
                // The prompt is built in code: a tip label docked at the top and a bottom row
                // holding the close and login buttons.
                WeldalioWindow module_window = new WeldalioWindow(false, false);
                DockPanel dkp = new DockPanel();
                dkp.Margin = new Thickness(10);

                Button login_button = new Button
                {
                    Content = "登录交易",
                    Width = 83
                };
                // The login button runs the same DoBSTShowXiadan call as the logged-in path, then
                // closes the prompt. No replay follows from here.
                login_button.Click += (sender1, e1) =>
                {
                    trade_commands.instance.DoBSTShowXiadan(_security);
                    module_window.Close();
                };

                Button close_button = new Button
                {
                    Content = "关闭",
                    Width = 83,
                    Margin = new Thickness(30, 0, 0, 0)
                };
                close_button.Click += (sender1, e1) => { module_window.Close(); };

                DockPanel dkp1 = new DockPanel();
                dkp1.LastChildFill = false;
                // Both buttons dock right in the order they were added, so close, added first,
                // sits at the far right with login to its left.
                dkp1.Children.Add(close_button);
                dkp1.Children.Add(login_button);
                DockPanel.SetDock(login_button, Dock.Right);
                DockPanel.SetDock(close_button, Dock.Right);

                Label tips_label = new Label {Content = Helpers.GetSpecialResourceValue("Common.BTSLoginTips") };
                dkp.Children.Add(dkp1);
                DockPanel.SetDock(dkp1, Dock.Bottom);
                dkp.Children.Add(tips_label);
                DockPanel.SetDock(tips_label, Dock.Top);
                module_window.Content = dkp;
                // The prompt is owned by the main window and kept out of the taskbar. Show() does
                // not block, so this method returns while the prompt stays open.
                module_window.Owner = Application.Current.MainWindow;
                module_window.ShowInTaskbar = false;
                module_window.Width = 420;
                module_window.Height = 120;
                module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                module_window.Focus();
                module_window.ResizeMode = ResizeMode.NoResize;
                // Title text, its alignment and the hidden minimise and maximise buttons are
                // applied when the window raises Loaded.
                module_window.Loaded += (sender1, e1) =>
                {
                    module_window.SetTitleContent("显示买卖点");
                    module_window.CaptionBar.Title.HorizontalContentAlignment = HorizontalAlignment.Left;
                    module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                    module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                };

                // Focus goes back to the main window when the prompt closes, whichever button
                // closed it.
                module_window.Closed += (sender1, e1) => { Application.Current.MainWindow.Focus(); };
                module_window.Show();
                return;
            }

            if (!is_show)
            {
                if (family == chart_family.candle)
                    HistoryReply(new string[] {Security.Code.ToString()});
                else
                    TrendReply(new string[] {Security.Code.ToString()});
            }
            else
            {
                trade_commands.instance.DoBSTShowXiadan(_security);
                if (family == chart_family.candle)
                    HistoryReply(new string[] {Security.Code.ToString()});
                else
                    TrendReply(new string[] {Security.Code.ToString()});
            }
        }

        /// <summary>
        /// Drawn lines are reloaded through app_reload_drawline_command first, on both show and
        /// hide. Only showing while logged out adds a prompt, whose login button calls call_xia_dan
        /// with three empty strings.
        /// </summary>
        private void OnPositionLineClick(bool is_show)
        {
            ConsoleCommands.app_reload_drawline_command.command.Execute(null, Application.Current.MainWindow);
            if (is_show && !trader_instance.instance.is_loging)
            {
                WeldalioWindow module_window = new WeldalioWindow(false, false);

                DockPanel dkp = new DockPanel();
                dkp.Margin = new Thickness(10);

                Button login_button = new Button
                {
                    Content = "登录交易",
                    Width = 83
                };
                login_button.Click += (sender1, e1) =>
                {
                    trade_commands.instance.call_xia_dan("", "", "");
                    module_window.Close();
                };

                Button close_button = new Button
                {
                    Content = "关闭",
                    Width = 83,
                    Margin = new Thickness(30, 0, 0, 0)
                };
                close_button.Click += (sender1, e1) => { module_window.Close(); };

                DockPanel dkp1 = new DockPanel();
                dkp1.LastChildFill = false;
                dkp1.Children.Add(close_button);
                dkp1.Children.Add(login_button);
                DockPanel.SetDock(login_button, Dock.Right);
                DockPanel.SetDock(close_button, Dock.Right);

                // Unlike the buy/sell prompt, which reads its tip from a resource, this text is
                // inline. The window is made 261 high to fit its six lines.
                Label tips_label = new Label
                {
                    Content = "持仓股成本线，即将您的持仓个股成本以虚线的形式标注在\r\n" +
                              "分时图和K线图上，并随着您的持仓成本更新。若持仓成本超出\r\n" +
                              "分时K线的显示区域则不显示。若不登录交易账户则不显示。\r\n\r\n" +
                              "成本线为您当前交易所在账户的持仓信息，我们力求成本线\r\n" +
                              "数据与您的持仓数据一致，但可能由于网络等原因造成更新延迟\r\n" +
                              "若发现数据不一致现象，请以当前交易账户持仓中的数据为准。"
                };
                dkp.Children.Add(dkp1);
                DockPanel.SetDock(dkp1, Dock.Bottom);
                dkp.Children.Add(tips_label);
                DockPanel.SetDock(tips_label, Dock.Top);
                module_window.Content = dkp;
                module_window.Owner = Application.Current.MainWindow;
                module_window.ShowInTaskbar = false;
                module_window.Width = 430;
                module_window.Height = 261;
                module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                module_window.Focus();
                module_window.ResizeMode = ResizeMode.NoResize;
                module_window.Loaded += (sender1, e1) =>
                {
                    module_window.SetTitleContent("持仓成本线");
                    module_window.CaptionBar.Title.HorizontalContentAlignment = HorizontalAlignment.Left;
                    module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                    module_window.MinimizeButton.Visibility = Visibility.Collapsed;
                };

                module_window.Closed += (sender1, e1) => { Application.Current.MainWindow.Focus(); };
                module_window.Show();
            }
        }
        /// <summary>
        /// Sets menu_is_show_jihe from the trade date and server time of the fixed security built
        /// below. When no session string is cached, one is requested and saved first; both branches
        /// then run the same check. On today's trade date with server time from 9:14 to 9:32, the
        /// flag turns on and the method returns. Otherwise, a non-timer call turns the flag off and
        /// a timer call leaves it. For example, a timer tick at 9:40 keeps it true, while a menu
        /// call at 9:40 clears it.
        /// </summary>
        private async void update_acution_state(bool is_from_timer)
        {
            Weldalio.Core.Security sec = new Weldalio.Core.Security("USHI", "1A0001");
            string last_update_js = time_zone_market_info_service.instance.GetSession(sec);

            if (string.IsNullOrEmpty(last_update_js))
            {
                // The response is stored as a string in the service, and the trade date is then
                // read back from that same service rather than from resp.
                DataResponseV2 resp = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(sec);
                time_zone_market_info_service.instance.SaveData(sec, resp.AsString());
                DateTime trade_date;
                // A trade date that fails the yyyyMMdd parse returns with menu_is_show_jihe
                // unchanged.
                if (!DateTime.TryParseExact(time_zone_market_info_service.instance.GetTradeDate(sec), "yyyyMMdd",
                    CultureInfo.CurrentCulture, DateTimeStyles.None, out trade_date))
                {
                    return;
                }

                var now = DateTime.Now;
                // The cached trade date is compared with the local date. Any other day falls
                // through to the off branch.
                if (trade_date.Date.CompareTo(now.Date) == 0)
                {
                    var im = NewProtocol.DataCenter.ServerTimeV2;
                    // The two Hour == 9 clauses reduce to 9:14 <= time < 9:33, measured on
                    // ServerTimeV2 rather than the local clock.
                    if ((im.Hour == 9 && im.Minute >= 14) && (im.Hour == 9 && im.Minute < 33))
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
            else
            {
                DateTime trade_date;
                if (!DateTime.TryParseExact(time_zone_market_info_service.instance.GetTradeDate(sec), "yyyyMMdd",
                    CultureInfo.CurrentCulture, DateTimeStyles.None, out trade_date))
                {
                    return;
                }

                var now = DateTime.Now;
                if (trade_date.Date.CompareTo(now.Date) == 0)
                {
                    var im = NewProtocol.DataCenter.ServerTimeV2;
                    if ((im.Hour == 9 && im.Minute >= 14) && (im.Hour == 9 && im.Minute < 33))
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

        /// <summary>
        /// IsKCBTrading is true for sign 'A' or 'H' and false for any other character. The menu
        /// flag is updated only when the show_kcb_action setting is exactly "auto"; any other value
        /// leaves it as set by the user.
        /// </summary>
        public void UpdateActionStateByStopBrand(char sign, bool is_from_timer = false)
        {
            if (sign == 'A' || sign == 'H')
            {
                IsKCBTrading = true;
            }
            else
            {
                IsKCBTrading = false;
            }

            if (personal_center.instance.GetValue("function_set/information/show_kcb_action") == "auto")
            {
                update_kcb_acution_state(is_from_timer);

            }
        }

        /// <summary>
        /// Any caller can turn the flag on once IsKCBTrading is true, but turning it off needs a
        /// non-timer call. For example, with the flag true and IsKCBTrading false, a timer call
        /// keeps true and the next non-timer call sets false.
        /// </summary>
        public void update_kcb_acution_state(bool is_from_timer)
        {
            if (!menu_is_show_kcb)
            {
                if (IsKCBTrading)
                {
                    menu_is_show_kcb = true;
                }
            }
            else
            {
                if (!is_from_timer)
                {
                    if (!IsKCBTrading)
                    {
                        menu_is_show_kcb = false;
                    }
                }
            }
        }
    }
}
