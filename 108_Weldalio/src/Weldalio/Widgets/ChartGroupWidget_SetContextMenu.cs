/*
 * Builds the chart group's right-click menu once per call, choosing items from the chart family,
 * the chart style, the security's market and configuration switches. SupplyChartGroupContextMenu
 * adds each item to ContextMenu and wires its Click handler, and most handlers write a
 * personal_center setting, flip a widget flag or open a window, then report the click through
 * WeldalioBratenor.Current. Items kept in fields (the favourite, block, moving-average and auction
 * items) are shared with the rest of the partial class. Weekly charts get only the order,
 * favourite and block items, plus an opening handler that shows whichever favourite item fits the
 * security. Checked states that depend on stored settings are refreshed when an item or the menu
 * becomes visible, not when the menu is built.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using Microsoft.Scripting;
using Microsoft.Xaml.Behaviors;
using System;
using DrawLineTools_instance = Weldalio.Common.DrawLineTools_instance;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using RuntimeMonitor = Weldalio.Common.RuntimeMonitor;

namespace Weldalio.Widgets
{
    partial class ChartGroupWidget
    {
        /// <summary>
        /// Appends items to the existing ContextMenu in display order, so the order of the blocks
        /// below is the order the user sees. Everything after the block-menu setup is skipped for
        /// ByWeek charts.
        /// </summary>
        private void SupplyChartGroupContextMenu()
        {
            // The order item is added first, ahead of the favourite items, and only when the
            // IsQuamevikTradeUser special config is on.
            if (Helpers.GetSpecialConfig(Functions.IsQuamevikTradeUser))
            {
                MenuItem item_quamevik_order = MakeMenuItem("下单", ChartingConstString.QuamevikOrder);
                ContextMenu.Items.Add(item_quamevik_order);
                item_quamevik_order.Click += delegate (object sender, RoutedEventArgs e)
                {
                    // The command argument carries two strings: the market, then the code. The
                    // code gets a "TAS" suffix only when the element that raised the click has the
                    // header "TAS下单" and isTAS is true, so a code "X" becomes "XTAS"; any other
                    // click sends "X" unchanged.
                    FutureHelperCommandArg quamevik_cArg = new FutureHelperCommandArg();
                    quamevik_cArg.CommandType = FutureCommandType.OrderOrSelectToCDJF;
                    quamevik_cArg.MessageType = CommandMessageType.UserSelectChange;
                    quamevik_cArg.MessageArg = new string[]
                    {
                       _security.Market.ToString(),
                       (e.OriginalSource is MenuItem item && item.Header != null && item.Header.ToString() == "TAS下单" && isTAS) ?_security.Code.ToString() + "TAS" : _security.Code.ToString()
                    };
                    // The command runs with the main window as its target, not this widget.
                    ConsoleCommands.future_helper_command.command.Execute(quamevik_cArg, Application.Current.MainWindow);
                };
            }
            // Add and remove favourite items both go into the menu every time; for weekly charts
            // the ContextMenuOpening handler at the end collapses whichever one does not fit the
            // security.
            AddToFavoriteMenu = new MenuItem();
            AddMenuItemToContextMenu(AddToFavoriteMenu, true, true, true);
            // The QuamevikTrading config selects the ".Futures" resource key, and the same test
            // picks the header of the remove-favourite and block items below.
            if (Helpers.GetSpecialConfig(Functions.QuamevikTrading))
            {
                AddToFavoriteMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.AddToFavourite.Futures");
            }
            else
            {
                AddToFavoriteMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.AddToFavourite");
            }

            AddToFavoriteMenu.Click += AddToFavoriteMenuClick;


            RemoveFromFavouriteMenu = new MenuItem();
            AddMenuItemToContextMenu(RemoveFromFavouriteMenu, true, true, true);
            if (Helpers.GetSpecialConfig(Functions.QuamevikTrading))
            {
                RemoveFromFavouriteMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.RemoveFromFavourite.Futures");
            }
            else
            {

                RemoveFromFavouriteMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.RemoveFromFavourite");
            }
            RemoveFromFavouriteMenu.Click += RemoveFromFavouriteMenuClick;

            StockBlockMenu = new MenuItem();
            AddMenuItemToContextMenu(StockBlockMenu, true, true, true);
            if (Helpers.GetSpecialConfig(Functions.QuamevikTrading))
            {
                StockBlockMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.AddToBlock.Futures");
            }
            else
            {
                StockBlockMenu.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.AddToBlock");
            }
            // Only candle charts get a separator after the block item.
            if (family == chart_family.candle)
            {
                ContextMenu.Items.Add(new Separator());
            }
            if (StockBlockMenu != null)
            {
                // The block submenu is filled by InitSockBlockItems and refilled by
                // ResetStockBlockItems each time it opens. Detaching the handler before it is
                // attached again keeps one subscription even if this method runs more than once.
                StockBlockMenu.Items.Clear();
                StockBlockMenu.SubmenuOpened -= ResetStockBlockItems;
            }
            InitSockBlockItems();
            StockBlockMenu.SubmenuOpened += ResetStockBlockItems;

            if (chart_style_type != ChartGroupType.ByWeek)
            {
                // The moving-average show and hide items are shared fields, and their Click
                // handlers are attached here. Each handler is detached before it is attached, so
                // a rebuilt menu keeps exactly one on each item.
                if (family == chart_family.candle && !_security.IsOtcFund())
                {
                    // These items are fields created outside this method, so they are added here
                    // without being recreated.
                    AddMenuItemToContextMenu(averige_item, false, false, false);
                    averige_item.Click -= OnAverigeItemClick;
                    averige_item.Click += OnAverigeItemClick;
                    AddMenuItemToContextMenu(hide_averige_item, false, false, false);
                    hide_averige_item.Click -= OnHideAverigeItemClick;
                    hide_averige_item.Click += OnHideAverigeItemClick;
                }

                item_average_setting = new MenuItem();
                item_average_setting.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.MaLineSettings");
                // The settings item is created in every case but is added only for candle charts
                // of a quotation chart group whose security is not an OTC fund.
                if (family == chart_family.candle && is_quotation_chart_group && !_security.IsOtcFund())
                {
                    ContextMenu.Items.Add(item_average_setting);
                    item_average_setting.Click += delegate (Object sender, RoutedEventArgs e)
                    {
                        // The handler looks through the grid for the first chart whose candle pack
                        // currently shows a CandleMaPack, opens that pack's settings dialog and
                        // stops. If no chart qualifies, nothing is reported and no dialog opens.
                        foreach (ChartWidget pack in chart_grid.Children)
                        {
                            if (pack != null && pack.series_pack is CandlePack && (pack.series_pack as CandlePack).cur_show_pack is CandleMaPack)
                            {
                                WeldalioBratenor.Current.SendActionExactPage(24910, PageNames.QuotationPage, BratenorInputDevice.Click, new BratenorUserInput(), new BratenorBurying(),
                                    "均线设置", "右键");
                                pack.series_pack.show_setting_dialog();
                                break;
                            }
                        }

                    };
                }
                item_position = new MenuItem();



                // The position cost line item is left out for futures or spot, index futures,
                // options and OTC funds, and outside quotation chart groups.
                if (!_security.Market.IsFutureOrSpot() && !_security.Market.IsIndexFuture() && !_security.Market.IsOption()
                    && !_security.IsOtcFund() && is_quotation_chart_group)
                {
                    item_position.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.PositionLineNotLogined");
                    AddMenuItemToContextMenu(item_position, true, true, false);
                    item_position.Click += delegate (Object sender, RoutedEventArgs e)
                    {
                        // The candle and trend charts keep separate settings keys, picked by
                        // family. A stored "true" becomes "false" and leaves show_position_line
                        // false; any other value, a missing one included, becomes "true" and sets
                        // it, and OnPositionLineClick receives the new state.
                        bool  show_position_line=false;
                        WeldalioBratenor.Current.SendActionExactPage(24893, PageNames.QuotationPage, BratenorInputDevice.Click, new BratenorUserInput(), new BratenorBurying(),
                            "持仓成本线", "右键");
                        if (family == chart_family.candle)
                        {
                            if (personal_center.instance.GetValue("function_set/information/show_position_line_candle") == "true")
                            {
                                personal_center.instance.SetValue("function_set/information/show_position_line_candle", "false");
                            }
                            else
                            {
                                personal_center.instance.SetValue("function_set/information/show_position_line_candle", "true");
                                show_position_line = true;
                            }
                        }
                        else
                        {
                            if (personal_center.instance.GetValue("function_set/information/show_position_line_trend") == "true")
                            {
                                personal_center.instance.SetValue("function_set/information/show_position_line_trend", "false");
                            }
                            else
                            {
                                personal_center.instance.SetValue("function_set/information/show_position_line_trend", "true");
                                show_position_line = true;
                            }
                        }
                        OnPositionLineClick(show_position_line);

                    };
                }
                item_BTSShow = new MenuItem();
                // The BTS item needs a Shanghai or Shenzhen A-share, B-share, bond or fund market,
                // and on top of that a security that is not an OTC fund, in a quotation chart
                // group.
                if (MarketTypeExtension.IsOneOfShanghaiShenzhenStockA(_security.Market)
                    || MarketTypeExtension.IsOneOfStockB(_security.Market)
                    || MarketTypeExtension.IsOneofBonds(_security.Market)
                    || MarketTypeExtension.IsOneOfFund(_security.Market))
                {
                    if (!_security.IsOtcFund() && is_quotation_chart_group)
                    {
                        item_BTSShow.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.BTSShow");
                        AddMenuItemToContextMenu(item_BTSShow, false, false, false);
                        item_BTSShow.Click += BTSShowMenuClick;
                    }
                }

                item_kxyd = new MenuItem();
                item_kxyd.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.KLineAbnormalFluctuation");
                if (family == chart_family.candle && is_quotation_chart_group && !_security.IsOtcFund())
                {
                    ContextMenu.Items.Add(item_kxyd);
                    item_kxyd.Click += delegate (Object sender, RoutedEventArgs e)
                    {
                        // Each click flips menu_is_show_kxyd, and the new state decides which of
                        // the two actions is reported: 24987 after turning on, 24988 after turning
                        // off.
                        menu_is_show_kxyd = !menu_is_show_kxyd;
                        if (menu_is_show_kxyd)
                        {
                            WeldalioBratenor.Current.SendActionAnywhere(24987, PageNames.GlobalPage, BratenorInputDevice.Click,
                                new BratenorUserInput(), new BratenorBurying(), "k线异动.open", "K线图");
                        }
                        else
                        {
                            WeldalioBratenor.Current.SendActionAnywhere(24988, PageNames.GlobalPage, BratenorInputDevice.Click,
                                new BratenorUserInput(), new BratenorBurying(), "k线异动.close", "K线图");
                        }
                    };
                }






                // Every family except f10 gets this separator.
                if (family != chart_family.f10)
                {
                    Separator spliter_2 = new Separator();
                    AddMenuItemToContextMenu(spliter_2, false, false, false);
                }

                if (family == chart_family.candle)
                {
                    AddChangeAxisToMenu();

                }


                // The limit-up axis item exists only on the quotation family.
                if (chart_style_type != ChartGroupType.ByWeek && family == chart_family.quotation)
                {
                    limit_up_item = new MenuItem();
                    limit_up_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.LimitUpAxis");
                    ContextMenu.Items.Add(limit_up_item);
                    limit_up_item.Click += delegate (Object sender, RoutedEventArgs e)
                    {
                        // The axis type changes first, then app_reload_drawline_command runs
                        // against the main window.
                        ChangeLimitUpAxisType();
                        ConsoleCommands.app_reload_drawline_command.command.Execute(null, Application.Current.MainWindow);
                    };
                }


                acution_item = new MenuItem();
                kcb_item = new MenuItem();
                // The auction, STAR-board auction and overlay items are only offered inside a
                // quotation chart group, and the two auction items only for the quotation family.
                if (is_quotation_chart_group)//分时图才显示
                {
                    if (family == chart_family.quotation)
                    {
                        ContextMenu.Items.Add(acution_item);
                        acution_item.Header = "集合竞价";

                        // The three children map to the three values of the show_action setting:
                        // "auto", "true" and "false".
                        MenuItem acution_auto_hide = new MenuItem { Header = "开盘前显示，开盘后隐藏" };
                        MenuItem acution_show = new MenuItem { Header = "始终显示" };
                        MenuItem acution_hide = new MenuItem { Header = $"始终隐藏" };

                        acution_item.set_header_text("Charting.Acution");
                        acution_auto_hide.set_header_text("Charting.AcutionAutoHide");
                        acution_show.set_header_text("Charting.AcutionShow");
                        acution_hide.set_header_text("Charting.AcutionHide");

                        acution_item.Items.Add(acution_auto_hide);
                        acution_item.Items.Add(acution_show);
                        acution_item.Items.Add(acution_hide);


                        acution_show.Click += delegate (Object sender, RoutedEventArgs e)
                        {

                            // Fixed show and fixed hide both stop acution_timer, so the auto mode
                            // cannot change the auction display after the user has made a fixed
                            // choice.
                            DrawLineTools_instance.instance.acution_timer.Stop();
                            personal_center.instance.SetValue("function_set/information/show_action", "true");
                            menu_is_show_jihe = true;
                            WeldalioBratenor.Current.SendActionInPage(25123, BratenorInputDevice.Click, new BratenorUserInput(), new BratenorBurying(),
                                                                "个股.竞价_右键_始终开启");
                        };

                        acution_hide.Click += delegate (Object sender, RoutedEventArgs e)
                        {

                            DrawLineTools_instance.instance.acution_timer.Stop();
                            personal_center.instance.SetValue("function_set/information/show_action", "false");
                            menu_is_show_jihe = false;
                            WeldalioBratenor.Current.SendActionInPage(25124, BratenorInputDevice.Click, new BratenorUserInput(), new BratenorBurying(),
                                                             "个股.竞价_右键_始终隐藏");
                        };

                        acution_auto_hide.Click += delegate (Object sender, RoutedEventArgs e)
                        {
                            // Auto mode stores "auto", stops the timer, calls
                            // update_acution_state(false) to apply the current state at once, then
                            // starts the timer again. Stopping first means the timer restarts from
                            // zero rather than keeping its old interval.
                            personal_center.instance.SetValue("function_set/information/show_action", "auto");
                            DrawLineTools_instance.instance.acution_timer.Stop();
                            update_acution_state(false);
                            DrawLineTools_instance.instance.acution_timer.Start();
                            WeldalioBratenor.Current.SendActionInPage(25125, BratenorInputDevice.Click, new BratenorUserInput(), new BratenorBurying(),
                                    "个股.竞价_右键_智能开启");
                        };

                        // Checked marks are not kept in sync with the setting; they are read again
                        // from show_action whenever an item's visibility changes, which happens as
                        // the submenu opens.
                        acution_show.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
                        {
                            if (personal_center.instance.GetValue("function_set/information/show_action") == "true")
                            {
                                acution_show.IsChecked = true;
                            }
                            else
                            {
                                acution_show.IsChecked = false;
                            }

                        };

                        // Hide counts as checked for any value other than "true" or "auto", so an
                        // unset show_action shows hide as checked, while show and auto show as
                        // unchecked.
                        acution_hide.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
                        {
                            if (personal_center.instance.GetValue("function_set/information/show_action") == "true"
                                || personal_center.instance.GetValue("function_set/information/show_action") == "auto")
                            {
                                acution_hide.IsChecked = false;
                            }
                            else
                            {
                                acution_hide.IsChecked = true;
                            }

                        };

                        acution_auto_hide.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
                        {
                            if (personal_center.instance.GetValue("function_set/information/show_action") == "auto")
                            {
                                acution_auto_hide.IsChecked = true;
                            }
                            else
                            {
                                acution_auto_hide.IsChecked = false;
                            }
                        };

                        // The STAR-board auction submenu follows the same three-value scheme under
                        // the key show_kcb_action, but none of its handlers touches acution_timer.
                        ContextMenu.Items.Add(kcb_item);

                        MenuItem kcb_auto_hide = new MenuItem();
                        kcb_auto_hide.set_header_text("Charting.FixedPriceSwitch");
                        MenuItem kcb_show = new MenuItem();
                        kcb_show.set_header_text("Charting.AcutionShow");
                        MenuItem kcb_hide = new MenuItem();
                        kcb_hide.set_header_text("Charting.AcutionHide");

                        kcb_item.set_header_text("Charting.AcutionKCB");
                        kcb_item.Items.Add(kcb_auto_hide);
                        kcb_item.Items.Add(kcb_show);
                        kcb_item.Items.Add(kcb_hide);
                        kcb_show.Click += delegate (Object s, RoutedEventArgs e)
                        {
                            menu_is_show_kcb = true;
                            personal_center.instance.SetValue("function_set/information/show_kcb_action", "true");
                            WeldalioBratenor.Current.SendActionInPage(25126, BratenorInputDevice.Click, new BratenorUserInput(), new BratenorBurying(),
                                						"个股.固价_右键_始终显示");
                        };

                        kcb_hide.Click += delegate (Object s, RoutedEventArgs e)
                        {
                            menu_is_show_kcb = false;
                            personal_center.instance.SetValue("function_set/information/show_kcb_action", "false");
                            WeldalioBratenor.Current.SendActionInPage(25127, BratenorInputDevice.Click, new BratenorUserInput(), new BratenorBurying(),
                                                						"个股.固价_右键_始终隐藏");
                        };

                        // Here update_kcb_acution_state(false) runs before "auto" is stored,
                        // unlike the auction item, which stores its value first.
                        kcb_auto_hide.Click += delegate (Object s, RoutedEventArgs e)
                        {
                            update_kcb_acution_state(false);
                            personal_center.instance.SetValue("function_set/information/show_kcb_action", "auto");
                            WeldalioBratenor.Current.SendActionInPage(25128, BratenorInputDevice.Click, new BratenorUserInput(), new BratenorBurying(),
                                                						"个股.固价_右键_智能开启");
                        };

                        kcb_show.IsVisibleChanged += delegate (object s, DependencyPropertyChangedEventArgs e)
                        {
                            if (personal_center.instance.GetValue("function_set/information/show_kcb_action") == "true")
                            {
                                kcb_show.IsChecked = true;
                            }
                            else
                            {
                                kcb_show.IsChecked = false;
                            }

                        };

                        // As with the auction item, any value other than "true" or "auto", a
                        // missing one included, marks hide as checked.
                        kcb_hide.IsVisibleChanged += delegate (object s, DependencyPropertyChangedEventArgs e)
                        {
                            if (personal_center.instance.GetValue("function_set/information/show_kcb_action") == "true"
                                || personal_center.instance.GetValue("function_set/information/show_kcb_action") == "auto")
                            {
                                kcb_hide.IsChecked = false;
                            }
                            else
                            {
                                kcb_hide.IsChecked = true;
                            }

                        };

                        kcb_auto_hide.IsVisibleChanged += delegate (object s, DependencyPropertyChangedEventArgs e)
                        {
                            if (personal_center.instance.GetValue("function_set/information/show_kcb_action") == "auto")
                            {
                                kcb_auto_hide.IsChecked = true;
                            }
                            else
                            {
                                kcb_auto_hide.IsChecked = false;
                            }
                        };

                        // The STAR-board item is always added to the menu but is collapsed unless
                        // SecurityToBlock reports the security as CYB or KCB, so only those
                        // securities see it.
                        if (SecurityToBlock.instance.IsCYB_KCB(_security))
                        {
                            kcb_item.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            kcb_item.Visibility = Visibility.Collapsed;
                        }
                    }
                    
                    // Overlaying another security needs a parent window, so without one the item
                    // is not created and item_overlap keeps its previous value.
                    if (ParentWindow != null)
                    {
                        item_overlap = new MenuItem();
                        ContextMenu.Items.Add(item_overlap);
                        item_overlap.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.OverlaySecurity");
                        item_overlap.Click += delegate (Object sender, RoutedEventArgs e)
                        {
                            OnOverLap();
                        };
                    }
                }

                MenuItem item_cap = new MenuItem();
              
                MenuItem item_rise = new MenuItem();

                if (chart_style_type != ChartGroupType.ByWeek)
                {
                    // The capitalisation and rise items are filled in and placed by these helpers;
                    // item_cap and item_rise stay local to this method.
                    CreateShowCapMenu(item_cap);
                    CreateShowRiseMenu(item_rise);
                }



                if (family != chart_family.fx)
                {
                    // No separator for fx. For the quotation family it appears only when the
                    // market is neither foreign nor an option; every other family gets it. For
                    // example, a quotation chart of an option has none, while a candle chart of
                    // the same option has one.
                    if (family != chart_family.quotation || !Security.Market.IsOneOfForeign() && !Security.Market.IsOption())
                    {
                        Separator spliter_3 = new Separator
                        {
                            Margin = new Thickness(2)
                        };
                        ContextMenu.Items.Add(spliter_3);
                    }
                }

                if (family == chart_family.quotation)
                {
                    SuperTrade = new MenuItem();
                    SuperTrade.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Common.SuperHandicap");
                    ContextMenu.Items.Add(SuperTrade);
                    SuperTrade.Click += delegate (Object sender, RoutedEventArgs e)
                    {
                        // The super handicap page receives the chart's security through
                        // KeyboardElfResultCastArgs.new_security.
                        KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs
                        {
                            new_security = _security
                        };
                        WeldalioBratenor.Current.SendActionInPage(24884, BratenorInputDevice.Click, new BratenorUserInput(), new BratenorBurying(),
                                                						"超级盘口");
                        ModuleHost.Product.MainWidget.GotoPage(PageNames.SuperTradePage, args);
                    };
                }


                if (chart_style_type != ChartGroupType.ByWeek)
                {
                    MenuItem item_note = new MenuItem();
                    AddMenuItemToContextMenu(item_note, true, true, false);
                    item_note.SetResourceReference(HeaderedItemsControl.HeaderProperty, Helpers.GetSpecialResourceKey("Charting.MyNotes"));
                    item_note.Click += delegate (Object sender, RoutedEventArgs e)
                    {
                        // A missing or bad security opens no note window, and neither does one
                        // whose note window is already open. Open windows are found by the
                        // Security stored in the Tag of their widget.
                        if (Security.IsNullOrBad() || Helpers.ShowedWeldalioWindows.Any(q => q.Tag as Security == Security))
                        {
                            return;
                        }

                        // The note window is 500 by 360, owned by and centred on the main window,
                        // and can be closed with Escape.
                        WeldalioWindow note_window = new WeldalioWindow(true, false);
                        note_window.SetResourceReference(HeaderedItemsControl.HeaderProperty, Helpers.GetSpecialResourceKey("Charting.MyNotes"));
                        note_window.Width = 500;
                        note_window.Owner = Application.Current.MainWindow;
                        note_window.Height = 360;
                        note_window.EnableEscapeQuit();
                        note_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        Widget stickyNote = ModuleHost.CreateWidget(WidgetKeys.StickyNotes);
                        // Tagging the widget with the security and adding it to
                        // ShowedWeldalioWindows is what the duplicate check above looks up on the
                        // next click.
                        stickyNote.Tag = Security;

                        Helpers.ShowedWeldalioWindows.Add(stickyNote);

                        note_window.Closing += delegate (object s, System.ComponentModel.CancelEventArgs e1)
                          {
                              // On closing, the entry whose Tag matches this window's widget is
                              // removed, so the same security can open a note window again.
                              if (Helpers.ShowedWeldalioWindows.Any(q => q.Tag as Security == (note_window.Content as Widget).Tag as Security))
                              {
                                  Helpers.ShowedWeldalioWindows.Remove((note_window.Content as Widget));
                              }

                              // A window whose Tag is "IsConfirm" closes without the save prompt.
                              // Otherwise, if the note's GetIsTip asks for one and the user
                              // answers yes in TipIsClose, the Tag is set to "true" and the note
                              // is saved before the window closes.
                              if (note_window.Tag == null || (string)note_window.Tag != "IsConfirm")
                              {
                                  if ((((stickyNote as Decorator).Child as UserControl).Content as ICloseWindow).GetIsTip())//是否提示
                                  {
                                      bool? res = Helpers.TipIsClose("Common.Tip.MyNotes.IsNeedSave");
                                      if (res == true)
                                      {
                                          note_window.Tag = "true";
                                          (((stickyNote as Decorator).Child as UserControl).Content as ICloseWindow).SaveNote(stickyNote);//保存设置内容
                                      }

                                  }
                              }
                          };
                        note_window.Content = stickyNote;
                        // The security reaches the note widget only once the window has loaded,
                        // and the title is then formatted from StickyNotesTitle with an empty
                        // string.
                        note_window.Loaded += delegate (object sender1, RoutedEventArgs e1)
                          {
                              (stickyNote as ISecuritySettable).Security = Security; //设置窗体设置
                            note_window.SetTitleContent(string.Format(Helpers.StickyNotesTitle, string.Empty));
                          };
                        note_window.Show();
                        WeldalioBratenor.Current.SendActionExactPage(24926, PageNames.QuotationPage, BratenorInputDevice.Click,
                            new BratenorUserInput(), new BratenorBurying(),
                            "股市便签", "右键");
                    };
                    
                    MenuItem item_black = new MenuItem();

                    AddMenuItemToContextMenu(item_black, true, true, false);
                    item_black.SetResourceReference(HeaderedItemsControl.HeaderProperty, "Charting.OwningBlock");//所属板块
                    item_black.Click += async delegate (Object sender, RoutedEventArgs e)
                    {
                        // BelongsWindow.Current supplies the window, so repeated clicks show that
                        // window again. The header is set once right away with
                        // set_belongs_header(true), and the Loaded handler is detached before it
                        // is attached so it is registered only once.
                        WeldalioWindow window = Weldalio.Sdk.Controls.BelongsWindow.Current.getWindow();
                        window.Show();
                        await set_belongs_header(true);
                        window.Loaded -= set_belongs_header;
                        window.Loaded += set_belongs_header;
                        WeldalioBratenor.Current.SendActionExactPage(24896, PageNames.QuotationPage, BratenorInputDevice.Click, new BratenorUserInput(), new BratenorBurying(),
                            "所属板块", "右键");
                    };

                    ContextMenu.Items.Add(new Separator());
                }



                // Stock warnings are offered for every security except OTC funds; the window opens
                // on its first tab with the chart's security.
                if (!_security.IsOtcFund())
                {
                    MenuItem item_warn = new MenuItem();
                    AddMenuItemToContextMenu(item_warn, true, true, false);
                    item_warn.SetResourceReference(HeaderedItemsControl.HeaderProperty, Helpers.GetSpecialResourceKey("Charting.StockWarning"));
                    item_warn.Click += async delegate (Object sender, RoutedEventArgs e)
                    {
                        new Weldalio.Sdk.StockWarn.StockWarnWindow() { Security = Security, SelectedIndex = 0 }.Show();
                        WeldalioBratenor.Current.SendActionExactPage(24915, PageNames.QuotationPage, BratenorInputDevice.Click, new BratenorUserInput(), new BratenorBurying(),
                            "股市预警", "右键");
                    };
                   
                }

                // Warning-line items need a quotation chart group, the WarnLine special config and
                // a family other than fx.
                if (is_quotation_chart_group && Helpers.GetSpecialConfig(Functions.WarnLine) && family != chart_family.fx)
                {
                    item_warnline = new MenuItem() { Header = "画线预警" };
                    ContextMenu.Items.Add(item_warnline);
                    item_warnline.Click += delegate (Object sender, RoutedEventArgs e)
                    {
                        DrawWarnLine();
                    };

                    MenuItem show_warnline = new MenuItem();
                    ContextMenu.Items.Add(show_warnline);
                    show_warnline.Header = "预警线";
                    show_warnline.Click += delegate (Object sender, RoutedEventArgs e)
                    {
                        // The click only flips the shared HideWarningLine flag on
                        // DrawLineTools_instance; the menu shows the result the next time it
                        // opens.
                        DrawLineTools_instance.instance.HideWarningLine = !DrawLineTools_instance.instance.HideWarningLine;
                    };

                    // Each time the whole menu becomes visible, the item headed "预警线" is found by
                    // its header text, so that text and the header set above must stay identical.
                    // It is checked when warning lines are not hidden, and enabled only when
                    // WarnController already holds warning data for the security that
                    // drawline_instance reports as current, which is not necessarily _security.
                    ContextMenu.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
                    {
                        if ((bool)e.NewValue)
                        {
                            foreach (var item in ContextMenu.Items)
                            {
                                if (item is MenuItem menuItem && menuItem.Header.Equals("预警线"))
                                {
                                    menuItem.IsChecked = !DrawLineTools_instance.instance.HideWarningLine;
                                    menuItem.IsEnabled = true;
                                    Security curSecurity = drawline_instance.get_instance().get_cur_security();
                                    if (Weldalio.Sdk.StockWarn.WarnController.Instance.AddWarnDataList.Find(d => d.Security.Equals(curSecurity)) == null)
                                    {
                                        menuItem.IsEnabled = false;
                                    }
                                }
                            }
                        }
                    };



                }





                item_chu_quan_item = new MenuItem();
                item_chu_quan_item.set_header_text("Charting.Rights");
                // The adjustment item is created for every chart but is added only when the style
                // is not monthly and the market is not a fund.
                if (chart_style_type != ChartGroupType.ByMonth && !Security.Market.IsOneOfFund())
                {
                    add_chu_quan_item(item_chu_quan_item);
                }

                if (family == chart_family.candle && RuntimeMonitor.Current.IsCompanyUsers())
                {
                    MenuItem item_add = new MenuItem();
                    item_add.set_header_text("Charting.AddPack");
                    item_add.Click += delegate (Object sender, RoutedEventArgs e)
                    {
                        ShowFuncEditor(sender, null);
                    };
                }
            }

            ContextMenuOpening += delegate (Object sender, ContextMenuEventArgs eventArgs)
            {
                // Only weekly charts switch the favourite items here: a security already in
                // NewProtocol.SelfStock sees only "remove", any other sees only "add". The test
                // runs on every opening, so it follows changes to the favourites list.
                if (chart_style_type == ChartGroupType.ByWeek)
                {
                    if (ContextMenu != null)
                    {
                        if (NewProtocol.SelfStock.Contains(Security))
                        {
                            this.AddToFavoriteMenu.Visibility = Visibility.Collapsed;
                            this.RemoveFromFavouriteMenu.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.AddToFavoriteMenu.Visibility = Visibility.Visible;
                            this.RemoveFromFavouriteMenu.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            };

        }

        /// <summary>
        /// Sets menu_is_show_ma_line to show the moving-average lines; unlike the hide handler, it
        /// reports no action.
        /// </summary>
        private void OnAverigeItemClick(Object sender, RoutedEventArgs e)
        {
            menu_is_show_ma_line = true;
        }

        /// <summary>
        /// Sets menu_is_show_ma_line to hide the moving-average lines and reports the click as
        /// action 24909 on the quotation page.
        /// </summary>
        private void OnHideAverigeItemClick(Object sender, RoutedEventArgs e)
        {
            menu_is_show_ma_line = false;

            WeldalioBratenor.Current.SendActionExactPage(24909, PageNames.QuotationPage, BratenorInputDevice.Click, new BratenorUserInput(), new BratenorBurying(),
                "隐藏均线", "右键");
        }
    }
}
