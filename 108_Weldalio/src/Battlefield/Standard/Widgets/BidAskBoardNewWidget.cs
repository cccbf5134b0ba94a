/*
 * Builds the parts of a bid/ask board widget: brief sub-widgets that show pairs of fields,
 * right-click menus, pop-up windows for full-depth and order-detail views, label font sizing, and
 * the quick-order entry point. Each trade item in CreateBidAskContextMenu passes a command string
 * to QuickXiaDan. QuickXiaDan checks the security's market against trade support flags, then hands
 * the command, the security and the selected row's field id to trade_commands and may send a
 * tracking event. The pop-up windows are held in fields, so a second call restores the open window
 * instead of opening another. Those fields are cleared when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using System.Windows.Shapes;
using System.Windows.Documents;
using Weldalio.Core;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.MarketData;
using System.Windows.Interactivity;
using Weldalio.UI.Controls;
using static Weldalio.Bratenor.WeldalioBratenor;
using System.Windows.Input;
using System.Linq.Expressions;
using Weldalio.Nano;
using Battlefield.Engine;
using Weldalio.Widgets;
using web_windows_show = Weldalio.Common.web_windows_show;
using RankControl = Weldalio.CompositeControl.RankControl;
using Weldalio.UI;
using Weldalio.DataModel.Business;
using Weldalio.Context.Misc;
using Functions = Weldalio.Sdk.Functions;

namespace Battlefield.Standard.Widgets
{
    #region BidAskBoardNewWidget
    public partial class BidAskBoardNewWidget : NewWidget, INewSecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface, IResizeWidth, IWeekEventListenerNode, IProductTypeSettable
    {
        /// <summary>
        /// Creates a SecurityBrief widget that shows the given fields as one row of two label
        /// columns, styled in the tertiary font colour. The first label uses the default format and
        /// the second uses FieldValueFormat.春节彩蛋. With IsLevel2 both labels also get the Smaller
        /// font key and size 12, while the other branch keeps the default size.
        /// </summary>
        private Widget create_commision_Widget(List<Field> fields, bool IsLevel2)
        {
            Widget widget = ModuleHost.CreateWidget(WidgetKeys.SecurityBrief);
            widget.Margin = new Thickness(0, 0, 4, 0);
            // The cache flag is copied onto the child so the brief reads its data from the same
            // source as this board.
            if (_IsDataFromSuperTradeCache)
            {
                (widget as ITradeInterface).IsDataFromSuperTradeCache = true;
            }
            // The widget created for WidgetKeys.SecurityBrief is expected to implement
            // IFieldLayoutsSettable, because the layout is assigned through this cast further
            // down.
            var layoutsSettable = widget as IFieldLayoutsSettable;
            var fieldsAndLayouts = new SecurityFieldAndLayouts()
            {
                Fields = fields,
                isWhereFrom = BriefBoardType.BidAskBoard
            };
            // Two columns and one row means the first field goes to the left label and the second
            // to the right, matching the two label_configs entries by position.
            fieldsAndLayouts.LabelLayout.column_count = 2;
            fieldsAndLayouts.LabelLayout.row_count = 1;
            if (IsLevel2)
            {
                fieldsAndLayouts.LabelLayout.label_configs = new List<LabelConfig>
                {
                    new LabelConfig(color: FieldValueColor.TertiaryFontColor)
                    {
                        // Both branches use the same padding, so switching IsLevel2 changes only
                        // the font settings, not the spacing.
                        fieldvalue_right_padding = new Thickness(6, 1, 0, 1),
                        FontSizeKey = FontKeys.Smaller,
                        fontsize = 12
                    },
                    new LabelConfig(color: FieldValueColor.TertiaryFontColor, format: FieldValueFormat.春节彩蛋)
                    {
                        fieldvalue_right_padding = new Thickness(6, 1, 0, 1),                            
                        FontSizeKey = FontKeys.Smaller,
                        fontsize=12
                    }
                };
            }
            else
            {
                fieldsAndLayouts.LabelLayout.label_configs = new List<LabelConfig>
                {
                    new LabelConfig(color: FieldValueColor.TertiaryFontColor)
                    {
                        fieldvalue_right_padding = new Thickness(6, 1, 0, 1)
                    },
                    new LabelConfig(color: FieldValueColor.TertiaryFontColor, format: FieldValueFormat.春节彩蛋)
                    {
                        fieldvalue_right_padding = new Thickness(6, 1, 0, 1)
                    }
                };
            }

            // The layout is applied last, after Fields and every label config are filled in, so
            // the widget receives one complete description.
            layoutsSettable.fields_and_layouts = fieldsAndLayouts;
            return widget;
        }

        /// <summary>
        /// Creates a SecurityBrief widget for one bid/ask row. It lays out two labels side by side:
        /// the left is coloured BidAskUp with MillionVolume format, and the right is coloured
        /// BidAskDown with MillionPcsStd format. Unlike create_commision_Widget, this one reads the
        /// IsDataFromSuperTradeCache property rather than the backing field, and it sets Padding
        /// instead of Margin.
        /// </summary>
        private Widget create_board_Widget(List<Field> fields)
        {
            Widget widget = ModuleHost.CreateWidget(WidgetKeys.SecurityBrief);
            if (IsDataFromSuperTradeCache)
            {
                (widget as Weldalio.Sdk.ITradeInterface).IsDataFromSuperTradeCache = true;
            }
            widget.Padding = new Thickness(4, 0, 4, 0);
            var layoutsSettable = widget as IFieldLayoutsSettable;
            var fieldsAndLayouts = new SecurityFieldAndLayouts()
            {
                Fields = fields,
                isWhereFrom = BriefBoardType.BidAskBoard
            };
            fieldsAndLayouts.LabelLayout.column_count = 2;
            fieldsAndLayouts.LabelLayout.row_count = 1;
            // Entries are matched to columns by index, so swapping them would swap the up and down
            // colours and formats.
            fieldsAndLayouts.LabelLayout.label_configs = new List<LabelConfig>
            {
                new LabelConfig(color: FieldValueColor.BidAskUp, format: FieldValueFormat.MillionVolume)
                {
                    margin_th = new Thickness(4, 0, 4, 0)
                },
                new LabelConfig(color: FieldValueColor.BidAskDown, format: FieldValueFormat.MillionPcsStd)
                {
                    margin_th = new Thickness(4, 0, 4, 0)
                }
            };
            layoutsSettable.fields_and_layouts = fieldsAndLayouts;
            return widget;
        }

        void SetFieldsLayout()
        {            
        }

        /// <summary>
        /// 二级买入卖出栏
        /// </summary>
        /// <returns></returns>
        public ContextMenu CreateBidAskContextMenu()
        {
            // Builds the trade right-click menu. Quick buy and quick sell are always present. The
            // market-price, bulk, margin and cancel groups are added only when the
            // ShiJiaWeiTuoOutside special config is on, and each inner group also needs its own
            // trade_commands support flag. Every group after the first starts with a
            // Border-coloured separator.
            ContextMenu menu = new ContextMenu();


            MenuItem quickBidItem = new MenuItem();
            quickBidItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.QuickBid");
            
            quickBidItem.Click += new RoutedEventHandler((sender, e) =>
                    {
                        // The menu item's header comes from the resource key
                        // "BidAskBoard.QuickBid", and clicking it sends the command string
                        // "XD_MAIRU" through QuickXiaDan, which applies the market guards before
                        // any order is placed.
                        QuickXiaDan("XD_MAIRU");
                    });
            menu.Items.Add(quickBidItem);

            MenuItem quickAskItem = new MenuItem();
            quickAskItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.QuickAsk");
            quickAskItem.Click += new RoutedEventHandler((sender, e) =>
                    {
                        QuickXiaDan("XD_MAICHU");
                    });
            menu.Items.Add(quickAskItem);
            #region 市价买入卖出
            // All of the remaining groups sit inside this check, so when the config is off the
            // menu holds only the two quick items.
            if (Weldalio.Sdk.Helpers.GetSpecialConfig(Functions.ShiJiaWeiTuoOutside))
            {
                #region 市价买入
                Separator marketSeparator = new Separator();
                SeparatorExtension.SetBackgroundKey(marketSeparator, BrushKeys.Border);
                menu.Items.Add(marketSeparator);
                MenuItem marketBidItem = new MenuItem();
                marketBidItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.ShijiaBid");
                marketBidItem.Click += new RoutedEventHandler((sender, e) =>
                {
                    QuickXiaDan("XD_SJMAIRU");
                });
                menu.Items.Add(marketBidItem);
                #endregion

                #region 市价卖出
                MenuItem marketAskItem = new MenuItem();
                marketAskItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.ShijiaAsk");

                marketAskItem.Click += new RoutedEventHandler((sender, e) =>
                {
                    QuickXiaDan("XD_SJMAICHU");
                });
                menu.Items.Add(marketAskItem);
                #endregion

                
                // Bulk items also need IsSupportBulkTrade. They are nested under the market-price
                // config, so the flag alone is not enough to show them.
                if (Weldalio.Sdk.trade_commands.instance.IsSupportBulkTrade)
                {
                    #region 批量买入
                    Separator bulkSeparator = new Separator();
                    SeparatorExtension.SetBackgroundKey(bulkSeparator, BrushKeys.Border);
                    menu.Items.Add(bulkSeparator);

                    MenuItem bulkBidItem = new MenuItem();
                    bulkBidItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.PiLiangBid");

                    bulkBidItem.Click += new RoutedEventHandler((sender, e) =>
                    {
                        QuickXiaDan("XD_PLMAIRU");
                    });
                    menu.Items.Add(bulkBidItem);
                    #endregion

                    #region 批量卖出
                    MenuItem bulkAskItem = new MenuItem();
                    bulkAskItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.PiLiangAsk");

                    bulkAskItem.Click += new RoutedEventHandler((sender, e) =>
                    {
                        QuickXiaDan("XD_PLMAICHU");
                    });
                    menu.Items.Add(bulkAskItem);
                    #endregion
                }
                // When IsSupportRZRQ is set, four groups are added, each after its own separator:
                // financing/short-sell, credit buy/sell, the two repay items (MaiQuanHK and
                // MaiQuanHQ) and plain buy/sell.
                if (Weldalio.Sdk.trade_commands.instance.IsSupportRZRQ)
                {
                    #region 融资融券买入卖出
                    #region 融资买入
                    Separator financingSeparator = new Separator();
                    SeparatorExtension.SetBackgroundKey(financingSeparator, BrushKeys.Border);
                    menu.Items.Add(financingSeparator);

                    MenuItem financingBidItem = new MenuItem();
                    financingBidItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.RongZiBid");

                    financingBidItem.Click += new RoutedEventHandler((sender, e) =>
                    {
                        QuickXiaDan("XD_RZMAIRU");
                    });
                    menu.Items.Add(financingBidItem);
                    #endregion

                    #region 融券卖出
                    MenuItem shortSellAskItem = new MenuItem();
                    shortSellAskItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.RongQuanAsk");

                    shortSellAskItem.Click += new RoutedEventHandler((sender, e) =>
                    {
                        QuickXiaDan("XD_RQMAICHU");
                    });
                    menu.Items.Add(shortSellAskItem);
                    #endregion

                    #region 信用买入
                    Separator creditSeparator = new Separator();
                    SeparatorExtension.SetBackgroundKey(creditSeparator, BrushKeys.Border);
                    menu.Items.Add(creditSeparator);

                    MenuItem creditBidItem = new MenuItem();
                    creditBidItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.XingYongBid");

                    creditBidItem.Click += new RoutedEventHandler((sender, e) =>
                    {
                        QuickXiaDan("XD_XYMAIRU");
                    });
                    menu.Items.Add(creditBidItem);
                    #endregion

                    #region 信用卖出
                    MenuItem creditAskItem = new MenuItem();
                    creditAskItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.XingYongAsk");
                    creditAskItem.Click += new RoutedEventHandler((sender, e) =>
                    {
                        QuickXiaDan("XD_XYMAICHU");
                    });
                    menu.Items.Add(creditAskItem);
                    #endregion
                    #endregion

                    #region 卖券买券还款
                    Separator repaySeparator = new Separator();
                    SeparatorExtension.SetBackgroundKey(repaySeparator, BrushKeys.Border);
                    menu.Items.Add(repaySeparator);
                    #region 卖券还款
                    MenuItem sellToRepayItem = new MenuItem();
                    sellToRepayItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.MaiQuanHK");

                    sellToRepayItem.Click += new RoutedEventHandler((sender, e) =>
                    {
                        // "XD_MQHK" contains neither "MAICHU" nor "MAIRU", so QuickXiaDan places
                        // the order but sends no tracking event for it.
                        QuickXiaDan("XD_MQHK");
                    });
                    menu.Items.Add(sellToRepayItem);
                    #endregion

                    #region 买券还券
                    MenuItem buyToReturnItem = new MenuItem();
                    buyToReturnItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.MaiQuanHQ");

                    buyToReturnItem.Click += new RoutedEventHandler((sender, e) =>
                    {
                        QuickXiaDan("XD_MQHQ");
                    });
                    menu.Items.Add(buyToReturnItem);
                    #endregion
                    #endregion

                    #region 普通买入卖出
                    Separator plainSeparator = new Separator();
                    SeparatorExtension.SetBackgroundKey(plainSeparator, BrushKeys.Border);
                    menu.Items.Add(plainSeparator);
                    #region 普通买入
                    MenuItem plainBidItem = new MenuItem();
                    plainBidItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.PuTongBid");

                    plainBidItem.Click += new RoutedEventHandler((sender, e) =>
                    {
                        QuickXiaDan("XD_PTMAIRU");
                    });
                    menu.Items.Add(plainBidItem);
                    #endregion

                    #region 普通卖出
                    MenuItem plainAskItem = new MenuItem();
                    plainAskItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.PuTongAsk");

                    plainAskItem.Click += new RoutedEventHandler((sender, e) =>
                    {
                        QuickXiaDan("XD_PTMAICHU");
                    });
                    menu.Items.Add(plainAskItem);
                    #endregion
                    #endregion
                }

                // "XD_CHEDAN" is routed through the same QuickXiaDan path as orders, so it also
                // depends on a valid selected row in CurrentListBox.
                if (Weldalio.Sdk.trade_commands.instance.IsSupportOrderCancel)
                {
                    #region 撤单
                    Separator cancelSeparator = new Separator();
                    SeparatorExtension.SetBackgroundKey(cancelSeparator, BrushKeys.Border);
                    menu.Items.Add(cancelSeparator);
                    MenuItem cancelOrderItem = new MenuItem();
                    cancelOrderItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.CheDan");
                    cancelOrderItem.Click += new RoutedEventHandler((sender, e) =>
                    {
                        QuickXiaDan("XD_CHEDAN");
                    });
                    menu.Items.Add(cancelOrderItem);
                    #endregion
                }
            }
            #endregion

            // The menu is closed again as soon as it opens for B-share securities when B-share
            // trading is unsupported. This mirrors the B-share guard in QuickXiaDan, so the menu
            // never shows for a market where its items would do nothing.
            menu.Opened += new RoutedEventHandler((sender, e) =>
            {
                if (security.Market.IsOneOfStockB() && !Weldalio.Sdk.trade_commands.instance.IsSupportMarketB)
                {
                    (sender as ContextMenu).IsOpen = false;
                }
            });

            return menu;
        }
        /// <summary>
        /// 任意盘口的右键菜单
        /// </summary>
        /// <returns></returns>
        private ContextMenu CreateNormalContextMenu()
        {
            #region 根据设置显示价格和数量

            // The menu holds only show_money_item, the price/amount display toggle that
            // CreateLevel2ExContextMenu also adds.
            ContextMenu menu = new ContextMenu
            {
                Items = { show_money_item }
            };
            #endregion
            return menu;
        }

        /// <summary>
        /// level2盘口新的右键菜单
        /// </summary>
        /// <returns></returns>
        public ContextMenu CreateLevel2ExContextMenu()
        {
            // Builds the Level-2 right-click menu with three items: a queue-detail toggle,
            // full_price_item and show_money_item. It also creates new ShowDetial and
            // DetialControl instances on each call, and DetialControl receives SetPosition as its
            // callback.
            ShowDetial = new web_windows_show();
            DetialControl = new RankControl(SetPosition);

            ContextMenu menu = new ContextMenu();

            //设置买二卖二明细(买卖五档) 4a弹窗

            #region 增加菜单项 设置买二卖二明细
            DetailMenuItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.ShowQueueDetails");
            // The checked state is read from the personal setting, which is stored as lower-case
            // "true" or "false". Only the exact string "true" counts as checked.
            DetailMenuItem.IsChecked = personal_center.instance.GetValue("basic_set/Keyboard/Detail") == "true";
            DetailMenuItem.Click += new RoutedEventHandler((sender, e) =>
            {
                // The new state is computed from the current check mark and written back manually,
                // then saved to the same key in lower case, so the next read at menu creation sees
                // it.
                var m_show_detail = !DetailMenuItem.IsChecked;
                DetailMenuItem.IsChecked = m_show_detail;

                #region 右键菜单埋点【买卖五档开关】
                if (m_show_detail)
                {
                    // The tracking event is sent only when detail is turned on, never when it is
                    // turned off.
                    WeldalioBratenor.Current.SendActionInPage(24948, BratenorInputDevice.MouseR, BratenorUserInput.Click, BratenorBurying.ElementID, new string[] { "显示队列明细", "level2" });
                }
                #endregion

                personal_center.instance.SetValue("basic_set/Keyboard/Detail", m_show_detail.ToString().ToLower(), true);

                // Queue-detail dots are only shown for Shenzhen A-share securities.
                var if_sz = security.Market.IsOneOf(Markets.ShenzhenStockA);

                // Each entry's Content is expected to be an Ellipse. A dot becomes visible only
                // when detail is on, the market is Shenzhen A and its Tag is set; every other
                // Ellipse is collapsed. For example, with detail on for a Shanghai security, all
                // dots collapse. Entries whose Content is not an Ellipse are left untouched.
                foreach (var item_col in map_id_to_rectanges)
                {
                    var row_item = (item_col.Value.Content as Ellipse);
                    if (m_show_detail && if_sz && null != row_item && row_item.Tag != null)
                    {
                        row_item.Visibility = Visibility.Visible;
                    }
                    else if (row_item != null)
                    {
                        row_item.Visibility = Visibility.Collapsed;
                    }

                }
            });
            #endregion 

            #region 添加  右键处 的菜单项
            menu.Items.Add(DetailMenuItem);
            menu.Items.Add(full_price_item);
            #endregion 

            #region 根据设置显示价格和数量
            menu.Items.Add(show_money_item);
            #endregion

            return menu;
        }

        /// <summary>
        /// 五档逐笔
        /// </summary>
        private void InitWindow()
        {
            // Opens the full-depth tick window, or brings the existing one back to the normal
            // state. Closed clears FiveHundredWindow, so the next call builds a new window.
            // FiveHundred_Widget is not cleared and is reused as the new window's content.
            // Whichever path runs, the widget's security is reset afterwards to this board's
            // current security.
            if (FiveHundredWindow == null)
            {
                FiveHundredWindow = new WeldalioWindow(true, false);
                FiveHundredWindow.EnableEscapeQuit();
                FiveHundredWindow.Focus();
                if (FiveHundred_Widget == null)
                {
                    FiveHundred_Widget = ModuleHost.CreateWidget(WidgetKeys.FiveHundredPrice);
                    (FiveHundred_Widget as INewSecuritySettable).security = security;

                }
                FiveHundredWindow.Content = FiveHundred_Widget;
                FiveHundredWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                FiveHundredWindow.Owner = Window.GetWindow(this);
                FiveHundredWindow.ShowInTaskbar = true;
                FiveHundredWindow.Title = "全档逐笔盘口";


                // The stored size is applied only when both values are positive. Before the first
                // resize they stay unset and the window keeps its default size.
                if (FiveHundredWindowHeight > 0 && FiveHundredWindowWidth > 0)
                {
                    FiveHundredWindow.Width = FiveHundredWindowWidth;
                    FiveHundredWindow.Height = FiveHundredWindowHeight;
                }
                FiveHundredWindow.Loaded += new RoutedEventHandler((sender2, e2) =>
                {
                    FiveHundredWindow.CaptionBar.Visibility = Visibility.Collapsed;
                    FiveHundredWindow.BorderThickness = new Thickness(1);
                });

                FiveHundredWindow.Closing += new System.ComponentModel.CancelEventHandler((sender, e) =>
                    {
                        // Clearing Content on Closing detaches the reused widget from this window.
                        // In WPF an element can have only one parent, so this lets it be placed
                        // into the next window.
                        FiveHundredWindow.Content = null;
                    });

                FiveHundredWindow.Closed += new EventHandler((sender, e) =>
                {
                    FiveHundredWindow = null;

                });

                //监听窗口大小变化 记忆打开窗口大小
                FiveHundredWindow.SizeChanged += new SizeChangedEventHandler((sender, e) =>
                {
                    // Every resize records the new size so a reopened window starts at the last
                    // size the user chose.
                    FiveHundredWindowHeight = e.NewSize.Height;
                    FiveHundredWindowWidth = e.NewSize.Width;
                });
                FiveHundredWindow.Show();
            }
            else
            {
                // Restoring WindowState un-minimises the existing window instead of creating a
                // second one.
                FiveHundredWindow.WindowState = WindowState.Normal;
            }

            if (FiveHundred_Widget != null)
            {
                (FiveHundred_Widget as INewSecuritySettable).security = security;
            }
        }
        /// <summary>
        /// 委托明细  窗口
        /// </summary>
        private void InitWeiTuoWindow()
        {
            // Opens the order-detail window at a fixed 954 by 600 size, or restores the existing
            // one. It uses the same create-once pattern as InitWindow. StopBrand and the widget's
            // security are assigned only when the window or widget is created, not when an open
            // window is restored.
            if (WeiTuoDetailWindow == null)
            {
                WeiTuoDetailWindow = new WeldalioWindow(true, false);
                WeiTuoDetailWindow.EnableEscapeQuit();
                WeiTuoDetailWindow.Focus();
                if (WeiTuoDetail_Widget == null)
                {
                    WeiTuoDetail_Widget = ModuleHost.CreateWidget(WidgetKeys.WeiTuoDetail);
                    (WeiTuoDetail_Widget as INewSecuritySettable).security = security;
                }
                (WeiTuoDetail_Widget as IWeiTuoDetailSetJiHeable).StopBrand = StopBrandStr;//20890  新加参数
                WeiTuoDetailWindow.Content = WeiTuoDetail_Widget;
                WeiTuoDetailWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                WeiTuoDetailWindow.Owner = Window.GetWindow(this);
                WeiTuoDetailWindow.ShowInTaskbar = true;

                WeiTuoDetailWindow.Title = "委托明细";
                WeiTuoDetailWindow.Width = 954;
                WeiTuoDetailWindow.Height = 600;
                WeiTuoDetailWindow.Loaded += new RoutedEventHandler((sender2, e2) =>
                {
                    WeiTuoDetailWindow.CaptionBar.Visibility = Visibility.Collapsed;
                    WeiTuoDetailWindow.BorderThickness = new Thickness(1);
                    // Resizing is disabled once loaded, and double-clicks on the caption bar are
                    // marked handled so they do not reach the window's own caption handling.
                    WeiTuoDetailWindow.ResizeMode = ResizeMode.NoResize;
                    WeiTuoDetailWindow.CaptionBar.PreviewMouseDoubleClick += new MouseButtonEventHandler((sender, e) =>
                    {
                        e.Handled = true;
                    });
                });

                WeiTuoDetailWindow.Closing += new System.ComponentModel.CancelEventHandler((sender, e) =>
                {
                    // Content is detached on closing so the kept WeiTuoDetail_Widget can be hosted
                    // by the next window; Closed then clears the window field.
                    WeiTuoDetailWindow.Content = null;
                });

                WeiTuoDetailWindow.Closed += new EventHandler((sender, e) =>
                {
                    WeiTuoDetailWindow = null;

                });

                WeiTuoDetailWindow.Show();
            }
            else
            {
                WeiTuoDetailWindow.WindowState = WindowState.Normal;
            }
        }


        public void initLabelFontSize(string FontSize)
        {
            // Applies one font-size key to all ten tip labels, five on the ask side and five on
            // the bid side. Only the first label of each side is capped to size.Width.
            lbl_First_Three_Tip.SetFontSizeKey(FontSize);
            lbl_second_Three_Tip.SetFontSizeKey(FontSize);
            lbl_third_Three_Tip.SetFontSizeKey(FontSize);
            lbl_Forth_Three_Tip.SetFontSizeKey(FontSize);
            lbl_Fifth_Three_Tip.SetFontSizeKey(FontSize);
            Bidlbl_First_Tip.SetFontSizeKey(FontSize);
            Bidlbl_second_Three_Tip.SetFontSizeKey(FontSize);
            Bidlbl_third_Three_Tip.SetFontSizeKey(FontSize);
            Bidlbl_Forth_Three_Tip.SetFontSizeKey(FontSize);
            Bidlbl_Fifth_Three_Tip.SetFontSizeKey(FontSize);
            lbl_First_Three_Tip.MaxWidth = size.Width;
            Bidlbl_First_Tip.MaxWidth = size.Width;

        }

        /// <summary>
        /// Creates a Grid with column_count columns of equal star width (each 100*, so three
        /// columns get a third each) and row_count rows that size to content. With zero for either
        /// count no definitions are added.
        /// </summary>
        private Grid make_blank_gridNormal(uint column_count, uint row_count)
        {
            var grid = new Grid();
            for (int column_index = 0; column_index < column_count; column_index++)
            {
                ColumnDefinition col = new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) };
                grid.ColumnDefinitions.Add(col);
            }
            for (int row_index = 0; row_index < row_count; row_index++)
            {
                RowDefinition row = new RowDefinition() { Height = GridLength.Auto };
                grid.RowDefinitions.Add(row);
            }
            return grid;
        }

        #region 快捷下单_Func  从二档，五档下单 QuickXiaDan  快捷下单  
        /// <summary>
        /// Entry point for every quick-order command. It returns without action for Shanghai Gold,
        /// B-share or Shanghai CDR securities when the matching trade_commands support flag is
        /// false. Otherwise it places the order only when CurrentListBox has a selected ListBoxItem
        /// whose Tag is a QuoteField that is not IsBad, and passes that field's id as the price
        /// level.
        /// </summary>
        public void QuickXiaDan(string cmd)
        {
            //商品期货 上海金交所合约展示，非一般户隐藏上海金交所快捷买卖
            if (security.Market.Equals(Markets.ShangHaiGold) && !trade_commands.instance.IsSupportShangHaiGold)
            {
                return;
            }
            //B股行情支持一般户产品类型调整，非一般户按照行情优先显示，无法交易  //20948 产品类型调整，非一般户隐藏B股快捷买卖(B股支持快捷买卖仅针对一般户)
            if (security.Market.IsOneOfStockB() && !trade_commands.instance.IsSupportMarketB)
            {
                return;
            }
            //20965
            if (security.IsShanghaiCDR() && !trade_commands.instance.IsSupportCDR)
            {
                return;
            }
            #region 快捷交易 增加埋点数据  CurrentListBox全局变量
            if (CurrentListBox != null)
            {
                var temp = CurrentListBox.SelectedItem as ListBoxItem;
                if (temp != null)
                {
                    var item = temp.Tag as QuoteField; // 当前选中的listboxitem
                    if (!item.IsBad)
                    {
                        // The order is sent before the tracking data is worked out, so a row that
                        // yields no score or side still places the order.
                        trade_commands.instance.DoPKXiadan(cmd, security, (int)item.FieldID);
                        int score = 0;
                        string option_str = string.Empty;
                        if (CurrentListBox.Name.Equals("testListBox"))
                        {
                            // The ask list is ordered with the highest level at the top, so the
                            // score counts from the bottom. For example, with 5 items and index 0
                            // selected, the score is 5 - 0 = 5, which is ask level five.
                            score = CurrentListBox.Items.Count - CurrentListBox.SelectedIndex;
                        }
                        else if (CurrentListBox.Name.Equals("Bid_List_Box"))
                        {
                            // The bid list counts from the top, so index 0 gives score 1, which is
                            // bid level one. A list with any other name keeps score 0, and no
                            // event is sent.
                            score = CurrentListBox.SelectedIndex + 1;
                        }
                        // "MAICHU" is tested first. Market-price, credit and plain variants such
                        // as "XD_SJMAIRU" still match by substring and are logged as buy or sell.
                        if (cmd.Contains("MAICHU"))
                        {
                            option_str = "卖";
                        }
                        else if (cmd.Contains("MAIRU"))
                        {
                            option_str = "买";
                        }

                        // The event label joins the side and the level, for example "买" plus 1
                        // gives "买1". It is sent only when both the side and a non-zero score are
                        // known.
                        if (!string.IsNullOrEmpty(option_str) && score != 0)
                        {
                            //行情报价列表埋点修改 #16570
                            //点击买、卖盘快捷交易埋点（买一-买五、卖一-卖五）with score:(买一-买五、卖一-卖五)(买卖+档位)，cmccID:24952
                         WeldalioBratenor.Current.SendActionExactPage(24952, PageNames.QuotationPage, BratenorInputDevice.MouseR, BratenorUserInput.Click, BratenorBurying.ElementID, new string[] { option_str + score, "快捷交易" });
                        }
                    }
                }
            }
            #endregion
        }
        #endregion

    }
    #endregion
}
