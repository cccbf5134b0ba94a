/*
 * Builds the Level-2 parts of the bid/ask board: the extra context-menu items, and one list box
 * per side of the order book. create_single_bid_ask_list_box makes one row per price level and
 * stores each row's labels, sign panel and queue marker in map_id_to_label_struct,
 * map_id_to_sign_panel and map_id_to_rectanges, keyed by field ids from BidAskConstDefine. Other
 * code uses those keys to find and update the row controls. The menu handlers flip shared flags
 * (ShowQueueDetailsKey, ShowMoney, ShowDelegateQueue) and then call refresh methods that read
 * them. EllipseRefreshHandle walks map_id_to_rectanges, so it only changes anything once the list
 * boxes have been built with more than five levels.
 */
using System;
using System.Xml.Linq;
using Weldalio.Api.Quotes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Context.Interface.MCP;
using System.Text.Json.Nodes;
using Weldalio.Widgets.BidAskBoard;
using Weldalio.Widgets;
using System.Linq;
using Weldalio.UGC.Service;
using Weldalio.LayoutManager.Interface;
using Weldalio.Table.BaseModel;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

using IQuickTipInterface = Weldalio.Widgets.BidAskBoard.IQuickTipInterface;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using EntrustType = Weldalio.Sdk.EntrustType;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
namespace Weldalio.Plugins
{
    public partial class NewBidAskBoardMTPlugin : MTPluginBase<NewBidAskBoardMTOptions, NewBidAskBoardMTGeneralSettings, NewBidAskBoardMTSecureSettings>,
        ISecuritySettable,
        ITradeInterface,
        IBidAskDateReplyed,
        ISetFields,
        IQuickTipInterface,
        ISetHeaderVisibility,
        ISetBidAskBoardSpecial,
        IBidCountShowTypeSettable,
        IShieldFunctionSettable, //挂单屏蔽设置
        IFixedWidget,
        IMultiStockController,
        IDisposable,
        IMcpComponentInstance,
        IMcpGetDataInterface,
        IClawContext,
        IMcpCapabilityProvider
    {
        private void CreateLevel2ExContextMenu(ContextMenu contextMenu)
        {
            // The header is bound through a resource reference, so it follows resource changes at
            // run time. It is set before the item is added to the menu.
            DetailMenuItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.ShowQueueDetails");
            contextMenu.Items.Add(DetailMenuItem);
            show_money_item.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.ShowType");
            contextMenu.Items.Add(show_money_item);
            contextMenu.Items.Add(ShowDelegateQueueItem);
            full_price_item.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.ViewFullPrice");
            contextMenu.Items.Add(full_price_item);

            DetailMenuItem.Click += (sender, e) =>
            {
                // The new state is the inverse of the current check mark. The check mark is then
                // set to match, so the flag and the menu never drift apart.
                ShowQueueDetailsKey = !DetailMenuItem.IsChecked;
                // Both full-speed sides get the same flag, so their queue-detail display matches
                // the board's own markers.
                fullSpeedAsk.is_ellipse_show = ShowQueueDetailsKey;
                fullSpeedBid.is_ellipse_show = ShowQueueDetailsKey;
                DetailMenuItem.IsChecked = ShowQueueDetailsKey;
                if (ShowQueueDetailsKey)
                {
                    // A usage event is sent only when details are turned on, not when they are
                    // turned off.
                    WeldalioBratenor.Current.SendActionInPage(24948, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "显示队列明细", "level2");
                }
                // Applies the new flag to the queue markers already created in the list boxes.
                EllipseRefreshHandle();
            };

            show_money_item.Click += (sender, e) =>
            {
                // Same toggle pattern as the detail item: invert the check mark, store it, then
                // refresh.
                bool is_money = !show_money_item.IsChecked;
                show_money_item.IsChecked = is_money;
                this.ShowMoney = is_money;

                // The board is refreshed first, then each full-speed side gets the new ShowMoney
                // value passed in explicitly.
                this.RefreshByMoneyHandle();
                this.fullSpeedBid.RefreshMoneyHandle(ShowMoney);
                this.fullSpeedAsk.RefreshMoneyHandle(ShowMoney);
            };
            full_price_item.Click += (sender, e) =>
            {
                // Opens the full-price window for the current Security, with this board as the
                // owner argument.
                Level2Window.FiveHundredWindow.ShowFiveHundred(Security, this);
                WeldalioBratenor.Current.SendActionInPage(24957, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "查看完整报价", "level2");
            };

            ShowDelegateQueueItem.Click += async (sender, e) =>
            {
                // ShowDelegateQueue is updated before any dialog is shown, so the flag is on even
                // if the user closes the prompt.
                bool show = !ShowDelegateQueueItem.IsChecked;
                ShowDelegateQueueItem.IsChecked = show;
                ShowDelegateQueue = show;
                if (show)
                {
                    // The login prompt appears only when turning the queue on while the trader is
                    // not logged in. Turning it off never shows a dialog.
                    if (!trader_instance.instance.is_loging)
                    {
                        var dialog2 = new ColorSettingWindow("BidAskBoard.ShowLimitUpDelegateQueue")
                        {
                            Height = 261,
                            Width = 435
                        };
                        var dock_panel = new DockPanel();
                        var text_label = new Label()
                        {
                            Content = Helpers.GetSpecialResourceValue("Common.LimitupDelegateTips"),
                            FontSize = 14,

                        }.SetForegroundKey(BrushKeys.Gray8);
                        dock_panel.AddChild(text_label, Dock.Top);
                        dialog2.AddElement(dock_panel, 0, 0);

                        var ok_button = new WeldalioPrimaryButton
                        {
                            ContentKey = "Common.LandDeal",
                            Margin = new Thickness(12, 0, 12, 0),
                            Width = 80
                        };
                        // The confirm button opens the trading entry and closes the dialog with
                        // true. The cancel button closes it with false.
                        ok_button.Click += (sender1, e1) =>
                        {
                            trade_commands.instance.DoShowXiadan();
                            dialog2.CloseDialog(true);
                        };

                        var cancel_button = new WeldalioSecondaryButton
                        {
                            ContentKey = "Common.DialogClose",
                            Margin = new Thickness(0, 0, 12, 0),
                            Width = 80
                        };
                        cancel_button.Click += (sender1, e1) => { dialog2.CloseDialog(false); };
                        dialog2.AddButton(cancel_button, Dock.Right);
                        dialog2.AddButton(ok_button, Dock.Right);
                        dialog2.ShowDialog();
                    }
                }
                // The cache refresh runs in every case: on or off, prompt shown or not, whichever
                // button closed it.
                await RefreshDelegateQueueByCache();
            };
        }

        /// <summary>
        /// Shows or hides every queue marker created by create_single_bid_ask_list_box.
        /// </summary>
        private void EllipseRefreshHandle()
        {
            foreach (var item in map_id_to_rectanges)
            {
                if (item.Value.Content is WeldalioRoundButton ellipse)
                {
                    // A marker shows only when details are on and its Tag is set. The click
                    // handlers cast Tag to double, so a visible marker must carry a price. Hidden
                    // rather than Collapsed keeps the 12-pixel cell, so the row's columns do not
                    // shift.
                    ellipse.Visibility = ShowQueueDetailsKey && ellipse.Tag != null ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        private void InitWeiTuoWindow()
        {
            // Opens a floating order-detail widget and passes it this board's Security. If
            // creation returns null, nothing more happens.
            var win = PluginHelps.CreateFloatCustomWidget(PluginInfoFactory.GetPlugin("WeituoDetailMTPluginMT"), true);
            if (win != null)
            {
                (win as ISecuritySettable).Security = this.Security;
            }
        }

        /// <summary>
        /// Pushes one font-size string to every limit-up and every limit-down analysis entry.
        /// </summary>
        private void InitLabelFontSize(string FontSize)
        {
            foreach (var analysis in this.LimitUpAnalysis.Values)
            {
                analysis.FontSize = FontSize;
            }
            foreach (var analysis in this.LimitDownAnalysis.Values)
            {
                analysis.FontSize = FontSize;
            }

        }

        #region 全速盘口

        public void QuickXiaDanFullSpeed(string cmd, int selectIndex, bool is_sell)
        {
            // The side text plus selectIndex forms the event label; for example, a sell click on
            // level 3 sends "卖3".
            string X = string.Empty;
            if (is_sell) X = "卖";
            else X = "买";
            WeldalioBratenor.Current.SendActionNew(25210, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "盘口", "全速盘口", X + selectIndex, "快捷交易");
            // Only real rows (not the filler prices) are sent from both sides; selectIndex and
            // is_sell tell the trade command which level and side were clicked.
            trade_commands.instance.DoPKXiadan(cmd, Security, cache.BuyData.Where(it => it[QuoteFields.latest].ValueAsDouble() != double.MinValue).ToList(), cache.SellData.Where(it => it[QuoteFields.latest].ValueAsDouble() != double.MaxValue).ToList(), selectIndex, is_sell);
        }
        #endregion
        /// <summary>
        /// 创建单侧盘口的list box
        /// </summary>
        public ListBox create_single_bid_ask_list_box(Index_sorting sorting, int bid_ask_prices_and_counts)
        {
            // Scrolling is disabled and CanContentScroll is false. In WPF, CanContentScroll false
            // turns off item virtualization, so every row's controls exist and the field-id maps
            // fill completely.
            ListBox item_list = new();
            item_list.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            item_list.SetValue(ScrollViewer.CanContentScrollProperty, false);

            // Attaches the shared bid/ask context menu to this side's list box.
            BoardMenuManager.CreateBidAskContextMenu(item_list);

            // lb_config0 is for the price column, with no value colour and no number format.
            // lb_config is for the count column: Text2 colour, F2 format. all_config is for the
            // diff label: Text1 colour, F2 format, smaller font.
            var lb_config0 = new LabelConfig(double.NaN, false, FieldValueColor.None, FieldValueFormat.None, FieldValueColor.Tag_text, false)
            {
                TextAlignment = TextAlignment.Right
            };
            var lb_config = new LabelConfig(double.NaN, false, FieldValueColor.Text2, FieldValueFormat.F2, FieldValueColor.Tag_text, false)
            {
                TextAlignment = TextAlignment.Right
            };
            var all_config = new LabelConfig(double.NaN, false, FieldValueColor.Text1, FieldValueFormat.F2, FieldValueColor.Tag_text, false)
            {
                TextAlignment = TextAlignment.Right,
                fontsize = Theme.Fonts.Smaller,
                FontSizeKey = FontKeys.Smaller
            };


            // Ascending builds the bid side and counts up from 1; descending builds the ask side
            // and counts down from bid_ask_prices_and_counts. With 5 levels on the ask side, the
            // rows show 5,4,3,2,1 and map to ask ids at indexes 4 down to 0. The field-id arrays
            // must therefore hold at least that many entries.
            int index = sorting == Index_sorting.Ascending ? 1 : bid_ask_prices_and_counts;
            int sig_index = sorting == Index_sorting.Ascending ? 1 : bid_ask_prices_and_counts;
            int buy_sig_index = sorting == Index_sorting.Ascending ? 1 : bid_ask_prices_and_counts;

            // Each pass builds one price-level row.
            for (int i = 0; i < bid_ask_prices_and_counts; i++)
            {
                int colum_index = 0;

                // Six star columns in the ratio 24:64:68:12:64:64, 296 parts in all; at 296 pixels
                // wide the first column gets 24 pixels. The order is row number, price, count
                // cell, queue marker, diff, tag.
                Grid grid = new()
                {
                    ColumnDefinitions = {
                        new() { Width=new GridLength(24,GridUnitType.Star)},
                        new() { Width=new GridLength(64, GridUnitType.Star)},
                        new() { Width=new GridLength(68, GridUnitType.Star)},
                        new() { Width=new GridLength(12, GridUnitType.Star)},
                        new() { Width=new GridLength(64, GridUnitType.Star)},
                        new() { Width=new GridLength(64, GridUnitType.Star)},
                    },
                    RowDefinitions =
                    {
                        new() { Height=new GridLength(100,GridUnitType.Auto)}
                    }
                };
                // Every row reports size changes to OnItemSizeChanged.
                grid.SizeChanged += OnItemSizeChanged;
                grid.HorizontalAlignment = HorizontalAlignment.Stretch;

                var label = new Label()
                {
                    Content = (sorting == Index_sorting.Ascending ? index++ : index--),
                    Margin = new Thickness(4, 0, 0, 0),
                };
                Grid.SetColumn(label, colum_index++);
                Grid.SetRow(label, 0);
                grid.Children.Add(label);

                var price_label = new Label { Margin = new Thickness(0, 0, 4, 0), HorizontalContentAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
                var count_label = new Label { Margin = new Thickness(0, 0, 4, 0), HorizontalContentAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
                var diff2_label = new Label { Margin = new Thickness(0, 0, 4, 0), HorizontalContentAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
                var tag_label = new Label { Margin = new Thickness(0, 0, 4, 0), HorizontalContentAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };

                // The tag label uses a smaller font in C2 colour. It is later stored as the count
                // label's extra_label.
                tag_label.SetForegroundKey(BrushKeys.C2).SetFontSizeKey(FontKeys.Smaller);

                Grid.SetColumn(price_label, colum_index++);
                Grid.SetRow(price_label, 0);
                grid.Children.Add((price_label));

                // The count label and the sign panel share one grid cell and overlap. The sign
                // panel starts collapsed and is stored so other code can show it.
                var countCell = new Grid();
                countCell.Children.Add(count_label);
                var diff_lable2 = new Label { Margin = new Thickness(0, -1, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, };
                // diff_lable2 is a separate label from diff2_label. It sits inside the bordered
                // sign panel, not in the diff column.
                update_label_layout(diff_lable2, all_config);

                var bid_label = new BidAskSignPanel { MinWidth = 20, MinHeight = 16, Margin = new Thickness(0) };
                bid_label.Visibility = Visibility.Collapsed;
                bid_label.HorizontalAlignment = HorizontalAlignment.Left;
                var border = new Border()
                {
                    CornerRadius = new CornerRadius(2),
                    BorderThickness = new Thickness(1),
                    Background = Brushes.Transparent,
                    Child = diff_lable2
                };
                bid_label.AddChild(border, Dock.Right);
                // Bid rows use rise colours and the buy flag; ask rows use fall colours and the
                // sell flag. Each sign panel is keyed by that level's price field id.
                if (sorting == Index_sorting.Ascending)
                {
                    border.SetBorderBrushKey(BrushKeys.DataRise);
                    diff_lable2.SetForegroundKey(BrushKeys.DataRise);
                    bid_label.IconResource = "DrawingGroup.BuyFlag";
                    map_id_to_sign_panel[BidAskConstDefine.bid_price_filed_id[buy_sig_index - 1]] = bid_label;
                    buy_sig_index += 1;
                }
                else
                {
                    border.SetBorderBrushKey(BrushKeys.DataFall);
                    diff_lable2.SetForegroundKey(BrushKeys.DataFall);
                    bid_label.IconResource = "DrawingGroup.SellFlag";
                    map_id_to_sign_panel[BidAskConstDefine.ask_price_filed_id[buy_sig_index - 1]] = bid_label;
                    buy_sig_index -= 1;
                }
                countCell.Children.Add(bid_label);

                Grid.SetColumn(countCell, colum_index++);
                Grid.SetRow(countCell, 0);
                grid.Children.Add(countCell);

                var list_box_item = new ListBoxItem()
                {
                    HorizontalContentAlignment = HorizontalAlignment.Stretch
                };
                // Rows use the shared SpListBoxItemTemplate resource; Padding is cleared below so
                // the grid fills the item.
                list_box_item.SetResourceReference(Control.TemplateProperty, "SpListBoxItemTemplate");

                // Hovering a row raises Item_MouseEnter. Leaving the whole list box hides the
                // quick tip.
                list_box_item.MouseEnter += Item_MouseEnter;


                // Each label is paired with its config and stored under its field id, so updates
                // can find both the control and how to format it. The count entry also carries the
                // tag label.
                var price_config = new new_label_with_layout(price_label, lb_config0);
                var count_config = new new_label_with_layout(count_label, lb_config) { extra_label = tag_label };
                var diff_config = new new_label_with_layout(diff2_label, all_config);

                update_label_layout(price_label, lb_config0);
                update_label_layout(count_label, lb_config);
                update_label_layout(diff2_label, all_config);


                var markerPanel = new DockPanel();
                if (sorting == Index_sorting.Ascending)
                {

                    // Queue markers are created only for books deeper than five levels, such as a
                    // ten-level book. With five levels no marker entries exist, and
                    // EllipseRefreshHandle has nothing to act on.
                    if (bid_ask_prices_and_counts > 5)
                    {
                        var markerLabel = new Label()
                        {
                            Height = 12,
                            Width = 12,
                            VerticalContentAlignment = VerticalAlignment.Center
                        };
                        var ellipse = new WeldalioRoundButton()
                        {
                            Height = 12,
                            Width = 12,
                            InsideRoundRadius = 6,
                            OutsideRoundRadius = 12,
                            Visibility = Visibility.Hidden,
                            VerticalAlignment = VerticalAlignment.Center,
                        };
                        ellipse.SetBackgroundKey(BrushKeys.DataRise);
                        markerLabel.Content = ellipse;
                        markerLabel.PreviewMouseLeftButtonDown += (sender, e) =>
                        {
                            // Double clicks are swallowed and marked handled. A single click acts
                            // only on a visible marker, which per EllipseRefreshHandle has a Tag
                            // to cast.
                            if (e.ClickCount >= 2)
                            {
                                e.Handled = true;
                                return;
                            }
                            if (ellipse.Visibility != Visibility.Visible)
                            {
                                return;
                            }
                            // The marker's top-left point is converted to board coordinates, then
                            // to screen coordinates. It is shifted right by the marker width so
                            // the detail window opens beside the marker.
                            Point p = ellipse.TranslatePoint(new Point(0, 0), this);
                            var screenPoint = this.PointToScreen(p);
                            screenPoint.X += ellipse.Width;
                            double markerPrice = (double)ellipse.Tag;

                            WeldalioBratenor.Current.SendActionNew(28928, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股_盘口_买卖档位", "L2队列明细");
                            // Bid markers open the queue detail as a buy entrust, using the Red3
                            // brush and the clicked price.
                            Level2Window.GetLevel2WindowAndShowDetail(this, Security, EntrustType.Buy, markerPrice, BrushKeys.Red3, screenPoint);
                        };
                        // Markers are keyed by the count field id, not the price id, in
                        // map_id_to_rectanges.
                        map_id_to_rectanges[BidAskConstDefine.bid_count_filed_id[sig_index - 1]] = markerLabel;
                        markerPanel.AddChild(markerLabel, Dock.Left);
                    }

                    map_id_to_label_struct[BidAskConstDefine.bid_price_filed_id[sig_index - 1]] = price_config;
                    map_id_to_label_struct[BidAskConstDefine.bid_count_filed_id[sig_index - 1]] = count_config;
                    map_id_to_label_struct[BidAskConstDefine.bid_diff_filed_id[sig_index - 1]] = diff_config;
                    // The row's Tag holds its price field id, so row handlers can tell which level
                    // was hit.
                    list_box_item.Tag = BidAskConstDefine.bid_price_filed_id[sig_index - 1];
                    sig_index += 1;
                }
                else
                {
                    // The ask side registers labels before building its marker; the bid side does
                    // it after. Both end with the same map entries.
                    map_id_to_label_struct[BidAskConstDefine.ask_price_filed_id[sig_index - 1]] = price_config;
                    map_id_to_label_struct[BidAskConstDefine.ask_count_filed_id[sig_index - 1]] = count_config;
                    map_id_to_label_struct[BidAskConstDefine.ask_diff_filed_id[sig_index - 1]] = diff_config;
                    if (bid_ask_prices_and_counts > 5)
                    {
                        var markerLabel = new Label()
                        {
                            Height = 12,
                            Width = 12,
                            VerticalContentAlignment = VerticalAlignment.Center
                        };
                        var ellipse = new WeldalioRoundButton()
                        {
                            Height = 12,
                            Width = 12,
                            InsideRoundRadius = 6,
                            OutsideRoundRadius = 12,
                            Visibility = Visibility.Hidden,
                            VerticalAlignment = VerticalAlignment.Center,
                        };

                        markerLabel.Content = ellipse;
                        markerLabel.PreviewMouseLeftButtonDown += (sender, e) =>
                        {
                            if (e.ClickCount >= 2)
                            {
                                e.Handled = true;
                                return;
                            }
                            if (ellipse.Visibility != Visibility.Visible)
                            {
                                return;
                            }
                            Point p = ellipse.TranslatePoint(new Point(0, 0), this);
                            var screenPoint = this.PointToScreen(p);
                            screenPoint.X += ellipse.Width;
                            double markerPrice = (double)ellipse.Tag;

                            WeldalioBratenor.Current.SendActionNew(28928, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股_盘口_买卖档位", "L2队列明细");
                            // Ask markers open the queue detail as a sale entrust, using the
                            // Green3 brush.
                            Level2Window.GetLevel2WindowAndShowDetail(this, Security, EntrustType.Sale, markerPrice, BrushKeys.Green3, screenPoint);
                        };
                        ellipse.SetBackgroundKey(BrushKeys.DataFall);
                        map_id_to_rectanges[BidAskConstDefine.ask_count_filed_id[sig_index - 1]] = markerLabel;
                        markerPanel.AddChild(markerLabel, Dock.Left);
                    }
                    list_box_item.Tag = BidAskConstDefine.ask_price_filed_id[sig_index - 1];
                    // Decrementing walks the ask ids from the deepest level toward level 1.
                    sig_index -= 1;
                }

                // The marker panel is added even when empty, so the diff and tag cells keep
                // columns 4 and 5.
                Grid.SetColumn(markerPanel, colum_index++);
                Grid.SetRow(markerPanel, 0);
                grid.Children.Add(markerPanel);

                var diffPanel = new DockPanel();

                diffPanel.AddChild(diff2_label, Dock.Right);
                Grid.SetColumn(diffPanel, colum_index++);
                Grid.SetRow(diffPanel, 0);
                grid.Children.Add(diffPanel);

                // colum_index is not advanced after this, so the tag label takes the last column,
                // index 5.
                Grid.SetColumn(tag_label, colum_index);
                Grid.SetRow(tag_label, 0);
                grid.Children.Add(tag_label);

                list_box_item.Content = grid;
                list_box_item.Padding = ThickNessHelper.zero;
                item_list.Items.Add(list_box_item);
                // The bottom border is set on every pass, always to the same one-pixel value.
                item_list.BorderThickness = new Thickness(0, 0, 0, 1);
            }
            // Leaving the list box hides any quick tip shown while hovering its rows.
            item_list.MouseLeave += (sender, e) => { QuickTip.HideTip(); };
            return item_list;
        }
    }
}
