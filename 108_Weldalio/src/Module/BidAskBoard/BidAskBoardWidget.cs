/*
 * Builds the child widgets, context menus and pop-up windows for a bid/ask board widget, and
 * places quick orders from its price lists. Two factory methods configure widgets from the
 * SecurityBrief module with a two-column, one-row label layout in trade mode. The menus read the
 * current `security` when they are used, so the menu for a security's market is decided at click
 * time, not when the menu is built. The two pop-up windows are each kept as a single instance in a
 * field that is cleared on close, so the next call builds a fresh window. The quick-order path
 * sends the selected row's field to the trade commands and then reports a tracking action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Trade;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Module.BidAskBoard
{
    public partial class BidAskBoardWidget : Widget, ISecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface 
        ,IResizeWidth, IWeekEventListenerNode
    {
        /// <summary>
        /// Builds a brief widget showing two fields side by side. `IsLevel2` chooses only the font
        /// key: Level2 uses `FontKeys.Smallest`, otherwise an empty key is passed. The second label
        /// trims trailing zeros and the first does not. The cache flag is copied only when it is
        /// set, so the new widget keeps its own default otherwise.
        /// </summary>
        Widget create_commision_Widget(List<Field> fields, bool IsLevel2)
        {            
            var w = ModuleHost.GetViewableModule(InternalKeys.SecurityBrief).CreateWidget();
            w.Margin = new Thickness(0, 0, 4, 0);
            if (_IsDataFromSuperTradeCache)
            {
                (w as ITradeInterface).IsDataFromSuperTradeCache = true;
            }
            // `fields` is passed through unchanged. The label configs below are matched to it by
            // position in the two-column layout, so callers are expected to pass two fields.
            var layouts = new security_field_and_layouts
            {
                fields = fields,
                isWhereFrom = brief_board_mode_type.trade
            };
            layouts.label_layout.column_count = 2;
            layouts.label_layout.row_count = 1;
            if (IsLevel2)
            {
                layouts.label_layout.label_configs = new List<LabelConfig>{
                         new LabelConfig(
                             double.NaN, double.NaN, false, FieldValueColor.auto, FieldValueFormat.auto, HorizontalAlignment.Center, VerticalAlignment.Center, FontKeys.Smallest, false, false,false, FieldValueColor.normal  
                            )
                         {
                            fieldvalue_right_padding = new Thickness(6, 1, 0, 1), 
                         },    new LabelConfig(
                             double.NaN, double.NaN, false, FieldValueColor.auto, FieldValueFormat.auto_remove_tail_zero, HorizontalAlignment.Center, VerticalAlignment.Center, FontKeys.Smallest, false, false,false, FieldValueColor.normal  
                            )
                         {
                             fieldvalue_right_padding = new Thickness(6, 1, 0, 1), 
                         }  };
            }
            else
            {
                layouts.label_layout.label_configs = new List<LabelConfig>{
                         new LabelConfig(
                             double.NaN, double.NaN, false, FieldValueColor.auto, FieldValueFormat.auto, HorizontalAlignment.Center, VerticalAlignment.Center, string.Empty, false, false,false, FieldValueColor.normal  
                            )
                         {
                            fieldvalue_right_padding = new Thickness(6, 1, 0, 1), 
                         },    new LabelConfig(
                             double.NaN, double.NaN, false, FieldValueColor.auto, FieldValueFormat.auto_remove_tail_zero, HorizontalAlignment.Center, VerticalAlignment.Center, string.Empty, false, false,false, FieldValueColor.normal  
                            )
                         {
                             fieldvalue_right_padding = new Thickness(6, 1, 0, 1), 
                         }  };
            }            
            (w as IFieldLayoutsSettable).fields_and_layouts = layouts;
            return w;
        }
        /// <summary>
        /// Builds the board-style brief widget. Both labels are right-aligned with 4-unit side
        /// margins. The first label uses the new-high color rule with big-number formatting, and
        /// the second uses the new-low rule with a sign prefix.
        /// </summary>
        Widget create_board_Widget(List<Field> fields)
        {
            var w = ModuleHost.GetViewableModule(InternalKeys.SecurityBrief).CreateWidget();
            // Reads the `IsDataFromSuperTradeCache` member, whereas `create_commision_Widget`
            // reads the `_IsDataFromSuperTradeCache` field.
            if (IsDataFromSuperTradeCache)
            {
                (w as ITradeInterface).IsDataFromSuperTradeCache = true;
            }
            w.Padding = new Thickness(4, 0, 4, 0);
            var layouts = new security_field_and_layouts
            {
                fields = fields,
                isWhereFrom = brief_board_mode_type.trade
            };
            layouts.label_layout.column_count = 2;
            layouts.label_layout.row_count = 1;
            layouts.label_layout.label_configs = new List<LabelConfig>{
                new LabelConfig(
                             double.NaN, double.NaN, true, FieldValueColor.new_hign, FieldValueFormat.auto_big_number, HorizontalAlignment.Right, VerticalAlignment.Center, string.Empty, false, false,false, FieldValueColor.normal
                            )
                         {
                             margin_th = new Thickness(4, 0, 4, 0), 
                         },    
                new LabelConfig(
                             double.NaN, double.NaN, true, FieldValueColor.new_low, FieldValueFormat.auto_with_sign, HorizontalAlignment.Right, VerticalAlignment.Center, string.Empty, false, false,false, FieldValueColor.normal
                            )
                         {
                             margin_th = new Thickness(4, 0, 4, 0), 
                         }  
            };
            (w as IFieldLayoutsSettable).fields_and_layouts = layouts;
            return w;
        }
        void SetFieldsLayout()
        { }
        /// <summary>
        /// Builds the two-item quick-order menu. Each item and the Opened handler check
        /// `IsOneOfStockB` at the moment they run, so the menu follows whatever security is
        /// current.
        /// </summary>
        public ContextMenu CreateBidAskContextMenu()
        {
            var ContentM=new ContextMenu();
            WeldalioMenuItem m1 = new WeldalioMenuItem();
            m1.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.QuickBid");
            m1.Click += (sender, e) => {
                Market market=security.Market;
                bool ID=market.IsOneOfStockB;
                // For markets that match `IsOneOfStockB` a click does nothing; the Opened handler
                // below also closes the menu for them.
                if (!ID)
                {
                    QuickXiaDan("XD_MAIRU");
                }
            };            
            ContentM.Items.Add(m1);
            
            WeldalioMenuItem m2 = new WeldalioMenuItem();
            m2.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.QuickAsk");
            m2.Click += (sender, e) => {
                Market market=security.Market;
                bool ID=market.IsOneOfStockB;
                if (!ID)
                {
                    QuickXiaDan("XD_MAICHU");
                }
            };           
            ContentM.Items.Add(m2);
            // Closes the menu as soon as it opens when the security's market matches
            // `IsOneOfStockB`, so no order item can be seen there.
            ContentM.Opened += (sender, e) => {
                Market market=security.Market;
                bool ID=market.IsOneOfStockB;
                if (ID)
                {
                    (sender as ContextMenu).IsOpen = false;
                }
            };
            return ContentM;
        }
        ContextMenu CreateNormalContextMenu()
        {
            // Contains only the shared `show_money_item` instance, which the Level2 menu also
            // adds.
            return new ContextMenu { Items = { show_money_item } };
        }
        /// <summary>
        /// Builds the Level2 menu from the queue-detail toggle plus the shared full-price and money
        /// items. It also replaces `ShowDetial` and `DetialControl` with new instances on every
        /// call. The toggle's starting state is read from the `basic_set/Keyboard/Detail` setting.
        /// </summary>
        public ContextMenu CreateLevel2ExContextMenu()
        {
            ShowDetial = new web_windows_show();
            DetialControl = new RankControl(SetPosition);
            var c = new ContextMenu();
            DetailMenuItem.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.ShowQueueDetails");
            DetailMenuItem.IsChecked = (personal_center.instance.GetValue("basic_set/Keyboard/Detail") == "true");
            DetailMenuItem.Click += (sender, e) => {
                // The checked state is flipped by hand here rather than by the menu item, and the
                // new value drives the tracking event, the saved setting and the ellipse
                // visibility below.
                var b = !DetailMenuItem.IsChecked;
                DetailMenuItem.IsChecked = b;
                if (b)
                {
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Custom, "显示队列明细", "level2");
                }
                // Saved as lowercase "true" or "false", which matches the `== "true"` comparison
                // used when the menu is built.
                personal_center.instance.SetValue("basic_set/Keyboard/Detail", b.ToString().ToLower(), true);
                bool ID;
                Market market=security.Market;
                ID=market.IsOneOf(Markets.ShenzhenStockA);
                // An ellipse is shown only when all of these hold: details are on, the market is
                // ShenzhenStockA, the label's content is an Ellipse, and that Ellipse has a
                // non-null Tag. Every other Ellipse is collapsed, and labels whose content is not
                // an Ellipse are left alone.
                foreach(KeyValuePair<Field, Label> pair in map_id_to_rectanges)
                {
                    var child_ellipse = (pair.Value.Content as Ellipse);
                    if(b && ID && child_ellipse != null && child_ellipse.Tag != null)
                    {
                        child_ellipse.Visibility = Visibility.Visible;
                    }
                    else if (child_ellipse != null)
                    {
                        child_ellipse.Visibility = Visibility.Collapsed;
                    }
                }
            };
            c.Items.Add(DetailMenuItem);
            c.Items.Add(full_price_item);
            c.Items.Add(show_money_item);
            return c;
        }
        /// <summary>
        /// Shows the full-depth window, or restores it from minimized if one is already open. The
        /// inner widget outlives the window: it is created once and reused by later windows, and it
        /// receives the current security on every call.
        /// </summary>
        void InitWindow()
        {
            if (FiveHundredWindow == null)
            {
                FiveHundredWindow = new WeldalioWindow(true, false);                
                FiveHundredWindow.EnableEscapeQuit();
                FiveHundredWindow.Focus();
                if (FiveHundred_Widget == null)
                {
                    FiveHundred_Widget = ModuleHost.GetViewableModule(InternalKeys.FiveHundredPrice).CreateWidget();
                    (FiveHundred_Widget as ISecuritySettable).security = security;
                }
                FiveHundredWindow.Content = FiveHundred_Widget;
                FiveHundredWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                FiveHundredWindow.Owner = Window.GetWindow(this);
                FiveHundredWindow.ShowInTaskbar = true;
                FiveHundredWindow.Title = "全档逐笔盘口";
                // Reapplies the size remembered from the last window, but only once both
                // dimensions have been recorded as positive. Before any SizeChanged event the
                // window keeps its default size.
                if (FiveHundredWindowHeight > 0 && FiveHundredWindowWidth > 0)
                {
                    FiveHundredWindow.Width = FiveHundredWindowWidth;
                    FiveHundredWindow.Height = FiveHundredWindowHeight;
                }
                FiveHundredWindow.Loaded += (sender2, e2) => {
                    FiveHundredWindow.CaptionBar.Visibility = Visibility.Hidden;
                    FiveHundredWindow.BorderThickness = new Thickness(1);
                };
                // Clearing Content on closing detaches the reused widget. WPF lets an element have
                // only one parent, so without this the widget could not become the content of the
                // next window.
                FiveHundredWindow.Closing += (sender, e) => {
                    FiveHundredWindow.Content = null;
                };
                // Clearing the field is what lets the next call build a new window instead of
                // trying to restore a closed one.
                FiveHundredWindow.Closed += (sender3, e3) => {
                    FiveHundredWindow = null;
                };
                FiveHundredWindow.SizeChanged += (sender, e) => {
                    FiveHundredWindowHeight = e.NewSize.Height;
                    FiveHundredWindowWidth = e.NewSize.Width;
                };
                FiveHundredWindow.Show();
            }
            else
            {
                FiveHundredWindow.WindowState = WindowState.Normal;
            }
            // Runs for both new and existing windows, so restoring a window also moves it to the
            // current security.
            if (FiveHundred_Widget != null)
            {
                (FiveHundred_Widget as ISecuritySettable).security = security;
            }
        }
        /// <summary>
        /// Shows the order-detail window at a fixed 954×600 with resizing turned off. Unlike
        /// `InitWindow`, the security and `StopBrand` are pushed to the widget only when a new
        /// window is created. An already open window is only restored and keeps its earlier values.
        /// </summary>
        void InitWeiTuoWindow()
        {
            if (WeiTuoDetailWindow == null)
            {
                WeiTuoDetailWindow = new WeldalioWindow(true, false);
                WeiTuoDetailWindow.EnableEscapeQuit();
                WeiTuoDetailWindow.Focus();
                if (WeiTuoDetail_Widget == null)
                {
                    WeiTuoDetail_Widget = ModuleHost.GetViewableModule(InternalKeys.WeiTuoDetail).CreateWidget();
                }
                (WeiTuoDetail_Widget as ISecuritySettable).security = security;
                (WeiTuoDetail_Widget as IWeiTuoDetailSetJiHeable).StopBrand = StopBrandStr;
                WeiTuoDetailWindow.Content = WeiTuoDetail_Widget;
                WeiTuoDetailWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                WeiTuoDetailWindow.Owner = Window.GetWindow(this);
                WeiTuoDetailWindow.ShowInTaskbar = true;
                WeiTuoDetailWindow.Title = "委托明细";
                WeiTuoDetailWindow.Width = 954;
                WeiTuoDetailWindow.Height = 600;
                WeiTuoDetailWindow.Loaded += (sender2, e2) => {
                    WeiTuoDetailWindow.CaptionBar.Visibility = Visibility.Hidden;
                    WeiTuoDetailWindow.BorderThickness = new Thickness(1);
                    WeiTuoDetailWindow.ResizeMode = ResizeMode.NoResize;
                    // Marks caption-bar double-clicks as handled in the preview phase, so they
                    // never reach the caption bar's own handlers.
                    WeiTuoDetailWindow.CaptionBar.PreviewMouseDoubleClick+=(sender4,e4)=>{
                        e4.Handled=true;
                    };
                };
                // Detaches the reused widget for the same reason as in `InitWindow`.
                WeiTuoDetailWindow.Closing += (sender, e) => {
                    WeiTuoDetailWindow.Content = null;
                };
                WeiTuoDetailWindow.Closed += (sender3, e3) => {
                    WeiTuoDetailWindow = null;
                };
                WeiTuoDetailWindow.Show();
            }
            else
            {                
                WeiTuoDetailWindow.WindowState = WindowState.Normal;            
            }
        }
        /// <summary>
        /// Applies one font-size resource key to the ten tip labels, five on each side. Only the
        /// first label on each side is then capped to the current `size.Width`.
        /// </summary>
        public void initLabelFontSize(string FontSize)
        {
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
            lbl_First_Three_Tip.MaxWidth=size.Width;  
            Bidlbl_First_Tip.MaxWidth=size.Width;         
        }
        /// <summary>
        /// Builds an empty grid. Every column gets the same star weight, so the columns share the
        /// width equally; for example, three columns each take a third. Rows size to their content,
        /// and a count of zero leaves that dimension with no definitions.
        /// </summary>
        Grid make_blank_gridNormal(uint column_count, uint row_count)
        {
            Grid grid = new Grid();
            for (int i = 0; i < column_count; ++i)
            {
                var colu = new ColumnDefinition();
                colu.Width = new GridLength(100, GridUnitType.Star);
                grid.ColumnDefinitions.Add(colu);
            }
            for (int i = 0; i < row_count; ++i)
            {
                var row = new RowDefinition();
                row.Height = GridLength.Auto;
                grid.RowDefinitions.Add(row);
            }
            return grid;
        }  
        /// <summary>
        /// Sends a quick order for the price row selected in `CurrentListBox`, then reports a
        /// tracking action. Nothing happens for ShangHaiGold, or when there is no list, no
        /// selection, or the selection is not a ListBoxItem.
        /// </summary>
        public void QuickXiaDan(string cmd)
        {
            Market market=security.Market;
            if (market.Equals(Markets.ShangHaiGold))
            {
                return;
            }
            if(CurrentListBox!=null)
                if(CurrentListBox.SelectedItem!=null)
                    if(CurrentListBox.SelectedItem is ListBoxItem)
                    {
                        // The item's Tag is expected to be a QuoteField; its `FieldID` tells the
                        // trade command which price level was chosen.
                        Field qf=(CurrentListBox.SelectedItem as ListBoxItem).Tag as QuoteField;
                        if(!qf.IsBad)
                        {
                            // The tracking block below runs after this call on every path that
                            // reaches it. It depends only on the list and the command string, not
                            // on what this call returns.
                            trade_commands.instance.DoPKXiadan(cmd,security,(int)(qf as QuoteField).FieldID);
                            {
                                int iType=0;
                                string strName=string.Empty;
                                if (CurrentListBox.Name.Equals("testListBox"))
                                {
                                    // The level number counts from the bottom of this list. For
                                    // example, with 5 items and index 0 selected the level is 5,
                                    // and with index 4 selected it is 1.
                                    iType=CurrentListBox.Items.Count-CurrentListBox.SelectedIndex;
                                }
                                else if (CurrentListBox.Name.Equals("Bid_List_Box"))
                                {
                                    // Levels count from the top of the bid list: index 0 gives 1,
                                    // index 2 gives 3. A list with any other name keeps level 0,
                                    // so no tracking event is sent for it.
                                    iType=CurrentListBox.SelectedIndex+1;
                                }
                                // The side marker comes from a substring of the command. Any
                                // command containing neither substring leaves the marker empty,
                                // which also suppresses the event.
                                if (cmd.Contains("MAICHU"))
                                {
                                    strName="卖";
                                }
                                else if(cmd.Contains("MAIRU"))
                                {
                                    strName="买";
                                }
                                if (!string.IsNullOrEmpty(strName)&&iType!=0)
                                {
                                    // The action name is the marker with the level number
                                    // appended, for example the bid marker followed by "3" for the
                                    // third bid row.
                                    WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Custom, strName + iType, "快捷交易");
                                }
                            }
                        }
                    }
        }
    }
}
