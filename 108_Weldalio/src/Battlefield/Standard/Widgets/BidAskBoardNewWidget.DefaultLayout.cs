/*
 * Builds the bid/ask board's default layout in code and appends five blocks to main_panel in
 * order: a commission row, the ask area, the ask shrink panel, the bid area and the bid shrink
 * panel. On each side, clicking an icon swaps the list panel for its shrink panel (and back). Each
 * swap writes "TRUE" or "FALSE" to personal_center under a per-side hide key, updates
 * IsAskShinkPanelVisible or IsBidShinkPanelVisible, and slides the newly shown content in with a
 * TranslateTransform animation. Double-clicking a list row either sends a location message to the
 * future helper command (IndexFuture layout) or calls QuickXiaDan with a side-specific string.
 * Size and visibility handlers tie each shrink panel's height to the list box on the opposite
 * side. The lists, icons, panels and value labels used here are class members, so they must
 * already exist on entry; the handlers reuse those same references later.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Sdk;

using Battlefield.Engine;
using Weldalio.Nano;
using Weldalio.UI;
using Weldalio.UI.Commands;
using Weldalio.Core.Protocols;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using Weldalio.UI.Controls;
using Weldalio.Sdk.ModuleModel;
using System.Reflection;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Net.Http;
using System.Windows.Interactivity;
using Weldalio.Widgets;
using Weldalio.DataModel.Business;
using ImageType = Module.BidAskBoard.ImageType;

namespace Battlefield.Standard.Widgets
{
    public partial class BidAskBoardNewWidget : NewWidget, IWeekEventListenerNode, INewSecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface, IResizeWidth, IProductTypeSettable
    {
        /// <summary>
        /// Wires controls and event handlers only and returns nothing. fields is used only to build
        /// the commission widget. _key, main_panel and every member panel, icon and label touched
        /// below must be non-null on entry, or the first access throws.
        /// </summary>
        private void InitLDefaultlayout(List<Field> fields)
        {
            // The result is also kept as INewSecuritySettable; the "as" cast yields null when the
            // widget does not implement that interface, so commision_security can be null after
            // this line.
            commission_Widget = create_commision_Widget(fields, false);
            commision_security = commission_Widget as INewSecuritySettable;

            // LastChildFill is off, so the last child, the commission widget, keeps its own width
            // instead of stretching across the row.
            DockPanel commission_panel = new DockPanel { LastChildFill = false };

            Label commission = new Label
            {
                Padding = new Thickness(4, 0, 1, 0),
                VerticalContentAlignment = VerticalAlignment.Center
            };
            commission.SetContentKey("BidAskBoard.CommissionRatio");
            commission.SetFontSizeKey(FontKeys.Smaller);

            // Captured by the click handler below and built on the first click only; every later
            // click reopens the same ContextMenu instance instead of creating a new one.
            ContextMenu menu = null;
            NormalDetialIconLab.MouseLeftButtonDown += (sender, e) =>
            {
                if (menu == null)
                {
                    menu = CreateNormalContextMenu();
                    // Placement is relative to the detail icon, so the menu opens directly under
                    // it.
                    menu.PlacementTarget = NormalDetialIconLab;
                    menu.Placement = PlacementMode.Bottom;
                }

                menu.IsOpen = true;
                // Marking the event handled stops the press from bubbling to parent elements,
                // which could otherwise react to the same click.
                e.Handled = true;
            };


            // Dock order matters: the label takes the left edge, the detail icon the right edge,
            // and the commission widget then docks left after the label. With LastChildFill off,
            // any leftover width stays empty between the widget and the icon.
            commission_panel.AddChild(commission, Dock.Left);
            commission_panel.AddChild(NormalDetialIconLab, Dock.Right);
            commission_panel.AddChild(commission_Widget, Dock.Left);

            main_panel.Children.Add(commission_panel);


            // Layouts keyed IndexFuture, compared case-insensitively, hide the whole commission
            // row. The panel is still built and added, so it keeps its slot in main_panel's child
            // order.
            if (_key.Equals("IndexFuture", StringComparison.OrdinalIgnoreCase))
            {
                commission_panel.Visibility = Visibility.Collapsed;
            }

            #region 涨停买区域

            // With LastChildFill on, the child added last to ask_panel (the ask list box) takes
            // whatever width the left column, toggle icon and jingjia panel leave.
            ask_panel.LastChildFill = true;
            ask_title = new Label
            {
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            ask_title.SetContentKey("BidAskBoard.AskOrder");


            // Body of the ask shrink panel: five stacked rows, sp_1 to sp_5, each holding one
            // horizontal label group. It is wrapped in innerPanel_border for the top and bottom
            // lines, and the LeftTrans animation later slides it horizontally.
            StackPanel innerPanel = new StackPanel()
            {
                Name = "AskMainStack",
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Center
            };

            Border innerPanel_border = new Border
            {
                Child = innerPanel,
                BorderThickness = new Thickness(0, 1, 0, 1)
            };
            innerPanel_border.SetBorderBrushKey(BrushKeys.InnerLight);

            StackPanel sp_1 = new StackPanel { Orientation = Orientation.Horizontal };
            StackPanel sp_2 = new StackPanel { Orientation = Orientation.Horizontal };
            StackPanel sp_3 = new StackPanel { Orientation = Orientation.Horizontal };
            StackPanel sp_4 = new StackPanel { Orientation = Orientation.Horizontal };
            StackPanel sp_5 = new StackPanel { Orientation = Orientation.Horizontal };


            innerPanel.Children.Add(sp_1);
            innerPanel.Children.Add(sp_2);
            innerPanel.Children.Add(sp_3);
            innerPanel.Children.Add(sp_4);
            innerPanel.Children.Add(sp_5);


            // Info icon at the start of the first row. Its tooltip comes from FindResource once at
            // build time, so it keeps the object found then, and FindResource throws if the key
            // cannot be found.
            Label Android_Tip_about_Up = new Label
            {
                Padding = new Thickness(14, 0, 0, 0),
                Height = 16,
                Width = 34,
                BorderThickness = ThickNessHelper.zero,
                Background = System.Windows.Media.Brushes.Transparent,
                ToolTip = this.FindResource("LimitupGene.Disclaimer"),
                Content = new WeldalioIcon("DrawingGroup.About")
            };



            Label lbl_First_three_Title = new Label
            {

                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(0, 0, 1, 0),
                Content = "涨停分析："
            };

            lbl_First_three_Title.SetFontSizeKey(FontKeys.Smaller);
            StackPanel sp_6 = new StackPanel();

            sp_6.Orientation = Orientation.Horizontal;

            sp_6.Children.Add(Android_Tip_about_Up);
            sp_6.Children.Add(lbl_First_three_Title);
            // lbl_First_Three_Tip, like the other value labels in these rows, is a class member
            // rather than a local, so code outside this builder can change its content after the
            // layout exists.
            sp_6.Children.Add(lbl_First_Three_Tip);
            sp_1.Children.Add(sp_6);

            // SetResourceReference makes the foreground a dynamic resource, so it follows later
            // changes to the DataMacro brush.
            lbl_First_Three_Tip.SetResourceReference(System.Windows.Controls.TextBlock.ForegroundProperty, BrushKeys.DataMacro);
            lbl_First_three_Title.SetBorderBrushKey(BrushKeys.InnerLight);

            // Rows two to four share one pattern: a 34-wide right-aligned bullet with 4 of right
            // padding, a caption, then the value label. The 34 width equals the info icon's width
            // in row one, so each caption starts where the row-one heading starts.
            StackPanel Second_Content = new StackPanel { Orientation = Orientation.Horizontal };
            Label Second_Three_Tip = new Label
            {
                Content = "·",
                Width = 34,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 0, 4, 0)
            };


            Second_Three_Tip.SetBorderBrushKey(BrushKeys.InnerLight);
            Label Second_three_Title = new Label
            {
                Content = "当前封单金额：",
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = ThickNessHelper.zero,
                VerticalAlignment = VerticalAlignment.Center
            };
            Second_Three_Tip.SetFontSizeKey(FontKeys.Smaller);
            Second_three_Title.SetFontSizeKey(FontKeys.Smaller);
            Second_Content.Children.Add(Second_Three_Tip);
            Second_Content.Children.Add(Second_three_Title);
            Second_Content.Children.Add(lbl_second_Three_Tip);
            sp_2.Children.Add(Second_Content);


            StackPanel Third_Content = new StackPanel { Orientation = Orientation.Horizontal };
            Label Third_Three_Tip = new Label
            {
                Content = "·",
                Width = 34,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 0, 4, 0)
            };

            Third_Three_Tip.SetBorderBrushKey(BrushKeys.InnerLight);
            Label Third_three_Title = new Label
            {
                Content = "封单占成交量：",
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = ThickNessHelper.zero,
                VerticalAlignment = VerticalAlignment.Center
            };
            Third_Three_Tip.SetFontSizeKey(FontKeys.Smaller);
            Third_three_Title.SetFontSizeKey(FontKeys.Smaller);
            Third_Content.Children.Add(Third_Three_Tip);
            Third_Content.Children.Add(Third_three_Title);
            Third_Content.Children.Add(lbl_third_Three_Tip);
            sp_3.Children.Add(Third_Content);


            StackPanel Forth_Content = new StackPanel { Orientation = Orientation.Horizontal };
            Label Forth_Three_Tip = new Label
            {
                Content = "·",
                Width = 34,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 0, 4, 0)
            };

            Forth_Three_Tip.SetBorderBrushKey(BrushKeys.InnerLight);
            Label lbl_Forth_three_Title = new Label
            {
                Content = "封单占流通盘：",
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = ThickNessHelper.zero,
                VerticalAlignment = VerticalAlignment.Center
            };
            Forth_Three_Tip.SetFontSizeKey(FontKeys.Smaller);
            lbl_Forth_three_Title.SetFontSizeKey(FontKeys.Smaller);
            Forth_Content.Children.Add(Forth_Three_Tip);
            Forth_Content.Children.Add(lbl_Forth_three_Title);
            Forth_Content.Children.Add(lbl_Forth_Three_Tip);
            sp_4.Children.Add(Forth_Content);


            // Row five uses a DockPanel instead of a horizontal StackPanel. The bullet is docked
            // left and the other children take the default Left dock; the value label, added last,
            // fills the remaining width.
            DockPanel Fifth_Content = new DockPanel();

            Label Fifth_Three_Tip = new Label
            {
                Content = ".",
                Width = 34,
                Padding = new Thickness(0, 0, 4, 0),
                HorizontalContentAlignment = HorizontalAlignment.Right
            };
            DockPanel.SetDock(Fifth_Three_Tip, Dock.Left);


            Label Fifth_three_Title = new Label
            {
                Content = "涨停板成交金额：",
                Padding = new Thickness(1),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Fifth_three_Title.SetBorderBrushKey(BrushKeys.InnerLight);
            lbl_Fifth_Three_Tip.SetBorderBrushKey(BrushKeys.InnerLight);

            Fifth_Three_Tip.SetFontSizeKey(FontKeys.Smaller);
            Fifth_three_Title.SetFontSizeKey(FontKeys.Smaller);

            Fifth_Content.Children.Add(Fifth_Three_Tip);
            Fifth_Content.Children.Add(Fifth_three_Title);
            Fifth_Content.Children.Add(lbl_Fifth_Three_Tip);
            sp_5.Children.Add(Fifth_Content);


            // ask_LeftImage is the toggle icon at the right edge of the ask panel. askImage is
            // kept in a local so the hover handlers act on that same icon object.
            WeldalioIcon askImage = InitRightImage(ImageType.UpperLeft);
            ask_LeftImage.Content = askImage;
            ask_LeftImage.Width = 20;
            ask_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            ask_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            ask_LeftImage.ToolTip = "涨停分析";
            ask_LeftImage.BorderThickness = new Thickness(0, 1, 0, 1);
            ask_LeftImage.SetBorderBrushKey(BrushKeys.InnerLight);

            // LeftTrans moves the analysis row stack, not the ask list, so the collapse click
            // animates the content that replaces the list.
            var LeftTrans = new TranslateTransform();
            innerPanel.RenderTransform = LeftTrans;
            ask_LeftImage.MouseLeftButtonDown += (sender, e) =>
            {
                // Widths are read before ask_panel is collapsed. Example: a 300-wide panel with a
                // 20-wide icon gives a start offset of 280, so the stack slides from 280 to 0 and
                // enters from where the list was. The values 500 and false are passed straight to
                // AnimationCacheHelper.
                DoubleAnimation leftDoubleAnimation = AnimationCacheHelper.GetDoubleAnimation(ask_panel.ActualWidth - ask_LeftImage.ActualWidth, 0, 500, false);
                ask_panel.Visibility = Visibility.Collapsed;
                ShirinkPanel.Visibility = Visibility.Visible;
                IsAskShinkPanelVisible = true;
                // Stores the ask-side shrink state in personal_center as "TRUE"; the restore click
                // writes "FALSE" under the same key.
                personal_center.instance.SetValue($"function_set/LimitAnalysis/AskShinkPanel_HideKey", "TRUE",true);
                LeftTrans.BeginAnimation(TranslateTransform.XProperty, leftDoubleAnimation);
            };


            ShirinkPanel.IsVisibleChanged += (sender, e) =>
{
    // Only the change to visible resizes the panel, to the bid list's current height plus 2.
    // Example: a 120-high bid list gives a 122-high panel.
    if ((bool)e.NewValue)
    {
        ShirinkPanel.Height = bid_list_box.ActualHeight + 2;
    }
};

            // MouseEnter and MouseLeaves here are class methods called with the icon object. They
            // are separate from the MouseEnter event being subscribed to.
            ask_LeftImage.MouseEnter += (sender, e) =>
            {
                MouseEnter(askImage);
            };

            ask_LeftImage.MouseLeave += (sender, e) =>
            {
                MouseLeaves(askImage);
            };


            ask_title.SetBorderBrushKey(BrushKeys.InnerLight);


            // The ask list is built descending with 5 levels and the bid list ascending with 5, so
            // each side has its own row order.
            ask_list_box = create_single_bid_ask_list_box(index_sorting.discending, 5);

            ask_list_box.Name = "testListBox";

            // Double-click behaviour depends on the layout key: IndexFuture layouts send a
            // location message to the future helper command, and every other layout places an
            // order through QuickXiaDan.
            if (_key.Equals(QuotationLayoutKeys.IndexFuture, StringComparison.OrdinalIgnoreCase))
            {
                ask_list_box.MouseDoubleClick += (sender, e) =>
                {
                    // Acts only when the product type is Trade, the market is a China futures
                    // market and FutureProHelper.IsForbidQuamevikOrder returns false. Otherwise
                    // the double-click does nothing.
                    if (CurProductType == ProductTypes.Trade)
                    {
                        var market = _security.Market;
                        if (market.IsChinaFutures() && !FutureProHelper.IsForbidQuamevikOrder(_security))
                        {
                            // CurrentListBox is set before the selection is examined, so it names
                            // the side last double-clicked even when no message is sent.
                            CurrentListBox = ask_list_box;
                            if (CurrentListBox != null)
                            {
                                // Only a ListBoxItem selection qualifies. The row's field comes
                                // from its Tag as a QuoteField, and rows whose field has IsBad set
                                // are skipped.
                                if (CurrentListBox.SelectedItem is ListBoxItem item)
                                {
                                    var field = item.Tag as QuoteField;
                                    if (!field.IsBad)
                                    {
                                        // Converts the row's top-left corner to screen
                                        // coordinates. It is first made relative to the main
                                        // window, then offset by the working-area origin of the
                                        // screen under the cursor when maximized, or by the
                                        // window's Left and Top otherwise. Example: a row at (10,
                                        // 40) in a normal window at Left 100, Top 50 ends at (110,
                                        // 90).
                                        Point p = item.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);
                                        if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                                        {
                                            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                                            p.X = p.X + screen.WorkingArea.X;
                                            p.Y = p.Y + screen.WorkingArea.Y;
                                        }
                                        else
                                        {
                                            p.X = p.X + Application.Current.MainWindow.Left;
                                            p.Y = p.Y + Application.Current.MainWindow.Top;
                                        }
                                        var code = _security.Code.ToString();
                                        // A missing cache entry leaves val or open at the default
                                        // of the cache's value type, and the message is still sent
                                        // with that default.
                                        lastedCache.TryGetValue(field, out var val);
                                        lastedCache.TryGetValue(QuoteFields.open, out var open);

                                        // The payload is one comma-joined string: the point text,
                                        // the security code, the selected row's cached value and
                                        // the cached open value. It is sent as the single element
                                        // of MessageArg in a Location user message.
                                        var msg = $"{p.ToString()},{code},{val},{open}";
                                        FutureHelperCommandArg arg = new FutureHelperCommandArg
                                        {
                                            CommandType = FutureCommandType.Location,
                                            MessageType = CommandMessageType.UserMessage,
                                            MessageArg = new[] { msg }
                                        };
                                        // The main window is passed as the command target.
                                        ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);
                                    }
                                }
                            }
                        }
                    }
                };
            }
            else
            {
                // CurrentListBox is set to the ask list before QuickXiaDan runs with "XD_MAIRU".
                // The bid list does the same with its own list and "XD_MAICHU".
                ask_list_box.MouseDoubleClick += (sender, e) =>
                {
                    CurrentListBox = ask_list_box;
                    QuickXiaDan("XD_MAIRU");
                };
            }

            ask_list_box.BorderThickness = new Thickness(1, 1, 0, 1);
            ask_list_box.SetBorderBrushKey(BrushKeys.InnerLight);


            // Loaded can fire more than once for the same control. The Tag check below lets the
            // template lookup succeed only until a ScrollViewer has been stored.
            ask_list_box.Loaded += (sender, e) =>
            {
                try
                {
                    // GetTemplateChild is a protected FrameworkElement method, so it is reached
                    // through reflection with the part name "Bd". The result is used only if it is
                    // a Border whose child is a ScrollViewer. scroll_viewer must already hold an
                    // object here, because its Tag is read before any assignment.
                    if (typeof(ListBox).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ask_list_box, new object[] { "Bd" }) is Border border)
                    {
                        if (border != null && border.Child != null && scroll_viewer.Tag == null)
                        {
                            if (border.Child is ScrollViewer scroll__viewer)
                            {
                                scroll_viewer = scroll__viewer;
                                // A Tag of 1 marks the viewer as captured, so the check above
                                // skips the lookup on later Loaded events.
                                scroll_viewer.Tag = 1;
                                // With horizontal scrolling disabled, the list content is laid out
                                // to the list's width instead of scrolling sideways.
                                scroll_viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;

                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Any failure, such as GetMethod returning null or the template lacking that
                    // part, is logged with its message and the handler returns without changing
                    // the list.
                    Logger.Error(string.Format("ask_list_box.Loaded:{0}", ex.Message), true);
                }


            };



            // While the bid list is hidden and the ask list visible, every height change of the
            // ask list is copied to BidShirinkPanel, so the bid shrink panel matches the ask
            // list's height.
            ask_list_box.SizeChanged += (sender, e) =>
            {
                if (!bid_list_box.IsVisible)
                {
                    if (e.HeightChanged)
                    {
                        if (ask_list_box.IsVisible)
                        {
                            BidShirinkPanel.Height = e.NewSize.Height;

                        }
                    }
                }
            };
            // Left column of the ask panel: a 1-high separator line, Money_Image and the title
            // label, docked top in that order.
            Rectangle rectangle = new Rectangle { Height = 1 };
            rectangle.SetResourceReference(Rectangle.FillProperty, BrushKeys.InnerLight);
            var panel = new DockPanel();
            panel.AddChild(rectangle, Dock.Top);
            panel.AddChild(Money_Image, Dock.Top);
            panel.AddChild(ask_title, Dock.Top);
            // Right-docked children are placed from the outside in: ask_LeftImage at the far
            // right, then ask_panel_jingjia, then the list box, which fills the rest because it is
            // added last.
            ask_panel.AddChild(panel, Dock.Left);
            ask_panel.AddChild(ask_LeftImage, Dock.Right);
            ask_panel.AddChild(ask_panel_jingjia, Dock.Right);

            ask_panel.AddChild(ask_list_box, Dock.Right);
            main_panel.Children.Add(ask_panel);
            #endregion

            #region 涨停收缩区域

            // ShirinkPanel replaces ask_panel while the ask analysis is shown. It holds the
            // restore icon on the right, and innerPanel_border, added last, fills the remaining
            // width.
            ShirinkPanel.LastChildFill = true;

            WeldalioIcon askTempImage = InitRightImage(ImageType.UpperRight);
            Shrink_LeftImage.Content = askTempImage;
            Shrink_LeftImage.Width = 20;
            Shrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            Shrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            Shrink_LeftImage.ToolTip = "涨停分析";
            Shrink_LeftImage.BorderThickness = new Thickness(0, 1, 0, 1);

            Shrink_LeftImage.SetBorderBrushKey(BrushKeys.InnerLight);

            // One animation object serves every restore click. From is reset on each click from
            // the list width at that moment.
            var TransShirkDoubleAnimation = new DoubleAnimation()
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.5))
            };
            var transShrinkform = new TranslateTransform();
            // This transform moves the ask list itself, so a restore slides the list in from the
            // left. Example: a 260-wide list starts at -260 and reaches 0 after 0.5 seconds.
            ask_list_box.RenderTransform = transShrinkform;
            // MouseDown reacts to any mouse button, unlike the left-button event used to collapse.
            // The handler reverses the collapse: it hides the shrink panel, clears the flag,
            // stores "FALSE", and shows ask_panel and its toggle icon again.
            Shrink_LeftImage.MouseDown += (sender, e) =>
            {
                ShirinkPanel.Visibility = Visibility.Collapsed;
                IsAskShinkPanelVisible = false;
                personal_center.instance.SetValue($"function_set/LimitAnalysis/AskShinkPanel_HideKey", "FALSE",true);
                ask_panel.Visibility = Visibility.Visible;
                ask_LeftImage.Visibility = Visibility.Visible;
                TransShirkDoubleAnimation.From = -ask_list_box.ActualWidth;
                TransShirkDoubleAnimation.To = 0;
                transShrinkform.BeginAnimation(TranslateTransform.XProperty, TransShirkDoubleAnimation);
            };

            Shrink_LeftImage.MouseEnter += (sender, e) =>
            {
                MouseEnter(askTempImage);


            };

            Shrink_LeftImage.MouseLeave += (sender, e) =>
            {
                MouseLeaves(askTempImage);
            };

            DockPanel.SetDock(Shrink_LeftImage, Dock.Right);
            ShirinkPanel.Children.Add(Shrink_LeftImage);
            DockPanel.SetDock(innerPanel_border, Dock.Left);
            ShirinkPanel.Children.Add(innerPanel_border);

            main_panel.Children.Add(ShirinkPanel);
            #endregion


            #region 跌停卖区域
            // The bid area mirrors the ask area, except that its title has no border and its
            // bullet column is 20 wide instead of 34.
            bid_panel.LastChildFill = true;
            bid_title = new Label
            {
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0, 0, 0, 0)
            };
            bid_title.SetContentKey("BidAskBoard.BidOrder");


            // BidInnerPanel goes straight into BidShirinkPanel, without the border wrapper used on
            // the ask side, and transformBidImage moves it.
            StackPanel BidInnerPanel = new StackPanel
            {
                Name = "BidMainStackPanel",
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Center
            };



            // These row panels keep StackPanel's default vertical orientation; each holds one
            // horizontal row group.
            StackPanel Bid_sp_1 = new StackPanel();
            StackPanel Bid_sp_2 = new StackPanel();
            StackPanel Bid_sp_3 = new StackPanel();
            StackPanel Bid_sp_4 = new StackPanel();
            StackPanel Bid_sp_5 = new StackPanel();

            BidInnerPanel.Children.Add(Bid_sp_1);
            BidInnerPanel.Children.Add(Bid_sp_2);
            BidInnerPanel.Children.Add(Bid_sp_3);
            BidInnerPanel.Children.Add(Bid_sp_4);
            BidInnerPanel.Children.Add(Bid_sp_5);


            // Heading of the first bid row. Its 20 left padding indents the text, and no info icon
            // precedes it here.
            Label BidInnerPanel_border = new Label
            {

                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(20, 0, 1, 0),
                BorderThickness = new Thickness(0, 0, 0, 0),
                Content = "跌停分析："
            };

            StackPanel Bid_First_Stack = new StackPanel();
            Bid_First_Stack.Orientation = Orientation.Horizontal;
            Bid_First_Stack.Children.Add(BidInnerPanel_border);

            // Bidlbl_First_Tip and the other Bidlbl value labels are class members, so their
            // content can be set after this layout is built.
            Bid_First_Stack.Children.Add(Bidlbl_First_Tip);
            Bidlbl_First_Tip.SetResourceReference(System.Windows.Controls.TextBlock.ForegroundProperty, BrushKeys.DataMacro);
            BidInnerPanel_border.SetFontSizeKey(FontKeys.Smaller);
            BidInnerPanel_border.SetBorderBrushKey(BrushKeys.InnerLight);
            Bid_sp_1.Children.Add(Bid_First_Stack);

            StackPanel Bid_Second_Content = new StackPanel { Orientation = Orientation.Horizontal };
            Label Bid_Second_Three_Tip = new Label
            {
                Padding = new Thickness(0, 0, 4, 0),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };
            Label Bid_Second_three_Title = new Label
            {
                Padding = ThickNessHelper.zero,
                Content = "当前封单金额：",
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Bid_Second_Three_Tip.SetFontSizeKey(FontKeys.Smaller);

            Bid_Second_three_Title.SetFontSizeKey(FontKeys.Smaller);
            Bid_Second_Content.Children.Add(Bid_Second_Three_Tip);
            Bid_Second_Content.Children.Add(Bid_Second_three_Title);
            Bid_Second_Content.Children.Add(Bidlbl_second_Three_Tip);
            Bid_sp_2.Children.Add(Bid_Second_Content);


            StackPanel Bid_Third_Content = new StackPanel { Orientation = Orientation.Horizontal };
            Label Bid_Third_Three_Tip = new Label
            {
                Padding = new Thickness(0, 0, 4, 0),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };
            Label Bid_Third_three_Title = new Label
            {
                Padding = ThickNessHelper.zero,
                Content = "封单占成交量：",
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Bid_Third_Three_Tip.SetFontSizeKey(FontKeys.Smaller);
            Bid_Third_three_Title.SetFontSizeKey(FontKeys.Smaller);
            Bid_Third_Content.Children.Add(Bid_Third_Three_Tip);
            Bid_Third_Content.Children.Add(Bid_Third_three_Title);
            Bid_Third_Content.Children.Add(Bidlbl_third_Three_Tip);
            Bid_sp_3.Children.Add(Bid_Third_Content);


            StackPanel Bid_Forth_Content = new StackPanel { Orientation = Orientation.Horizontal };
            Label Bid_Forth_Three_Tip = new Label
            {
                Padding = new Thickness(0, 0, 4, 0),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };
            Label Bid_lbl_Forth_three_Title = new Label
            {
                Padding = ThickNessHelper.zero,
                Content = "封单占流通盘：",
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Bid_Forth_Three_Tip.SetFontSizeKey(FontKeys.Smaller);
            Bid_lbl_Forth_three_Title.SetFontSizeKey(FontKeys.Smaller);
            Bid_Forth_Content.Children.Add(Bid_Forth_Three_Tip);
            Bid_Forth_Content.Children.Add(Bid_lbl_Forth_three_Title);
            Bid_Forth_Content.Children.Add(Bidlbl_Forth_Three_Tip);
            Bid_sp_4.Children.Add(Bid_Forth_Content);


            StackPanel Bid_Fifth_Content = new StackPanel { Orientation = Orientation.Horizontal };
            Label Bid_Fifth_Three_Tip = new Label
            {
                Padding = new Thickness(0, 0, 4, 0),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };
            Label Bid_lbl_Fifth_three_Title = new Label
            {
                Padding = ThickNessHelper.zero,
                Content = "跌停板成交金额：",
                HorizontalAlignment = HorizontalAlignment.Right
            };

            Bid_Fifth_Three_Tip.SetFontSizeKey(FontKeys.Smaller);

            Bid_lbl_Fifth_three_Title.SetFontSizeKey(FontKeys.Smaller);
            Bid_Fifth_Content.Children.Add(Bid_Fifth_Three_Tip);
            Bid_Fifth_Content.Children.Add(Bid_lbl_Fifth_three_Title);
            Bid_Fifth_Content.Children.Add(Bidlbl_Fifth_Three_Tip);
            Bid_sp_5.Children.Add(Bid_Fifth_Content);


            WeldalioIcon image = InitRightImage(ImageType.LowerLeft);
            bid_LeftImage.Content = image;
            bid_LeftImage.Width = 20;
            bid_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            bid_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            bid_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            // The tooltip is a resource reference, so it follows changes to the
            // BidAskBoard.LimitDownAnalysis resource. The ask icon uses a fixed string instead.
            bid_LeftImage.SetResourceReference(Control.ToolTipProperty, "BidAskBoard.LimitDownAnalysis");

            bid_LeftImage.SetBorderBrushKey(BrushKeys.InnerLight);
            var transformBidImage = new TranslateTransform();
            BidInnerPanel.RenderTransform = transformBidImage;
            // Bid-side collapse: widths are read first, BidShirinkPanel is sized to the ask list
            // height minus 2, bid_panel is hidden, the shrink panel is shown, and the flag and the
            // bid-side key are set. BidInnerPanel then slides from panel width minus icon width to
            // 0; for example, 300 and 20 give a start of 280.
            bid_LeftImage.MouseLeftButtonDown += (sender, e) =>
            {
                DoubleAnimation leftDoubleAnimation = AnimationCacheHelper.GetDoubleAnimation(bid_panel.ActualWidth - bid_LeftImage.ActualWidth, 0, 500, false);
                BidShirinkPanel.Height = ask_list_box.ActualHeight - 2;
                bid_panel.Visibility = Visibility.Collapsed;
                BidShirinkPanel.Visibility = Visibility.Visible;
                IsBidShinkPanelVisible = true;
                personal_center.instance.SetValue($"function_set/LimitAnalysis/BidShinkPanel_HideKey", "TRUE",true);
                transformBidImage.BeginAnimation(TranslateTransform.XProperty, leftDoubleAnimation);

            };

            BidShirinkPanel.IsVisibleChanged += (sender, e) =>
            {
                // Every change to visible re-sizes the panel. Example: a 120-high ask list gives
                // 118, while the ask side adds 2 instead of subtracting.
                if ((bool)e.NewValue)
                {
                    BidShirinkPanel.Height = ask_list_box.ActualHeight - 2;
                }
            };

            bid_LeftImage.MouseEnter += (sender, e) =>
            {
                MouseEnter(image);


            };

            bid_LeftImage.MouseLeave += (sender, e) =>
            {
                MouseLeaves(image);
            };



            bid_title.SetBorderBrushKey(BrushKeys.InnerLight);


            // Ascending order with 5 levels, the reverse of the ask list's descending order.
            bid_list_box = create_single_bid_ask_list_box(index_sorting.ascending, 5);

            bid_list_box.Name = "Bid_List_Box";
            bid_list_box.BorderThickness = new Thickness(1, 0, 0, 0);

            // Same split as the ask list: the IndexFuture layout sends the location message, and
            // other layouts call QuickXiaDan.
            if (_key.Equals(QuotationLayoutKeys.IndexFuture, StringComparison.OrdinalIgnoreCase))
            {
                bid_list_box.MouseDoubleClick += (sender, e) =>
                {
                    if (CurProductType == ProductTypes.Trade)
                    {
                        var market = _security.Market;
                        if (market.IsChinaFutures() && !FutureProHelper.IsForbidQuamevikOrder(_security))
                        {
                            CurrentListBox = bid_list_box;
                            if (CurrentListBox != null)
                            {
                                if (CurrentListBox.SelectedItem is ListBoxItem item)
                                {
                                    var field = item.Tag as QuoteField;
                                    if (!field.IsBad)
                                    {
                                        Point p = item.TranslatePoint(new Point(0, 0), Application.Current.MainWindow);
                                        if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                                        {
                                            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                                            p.X = p.X + screen.WorkingArea.X;
                                            p.Y = p.Y + screen.WorkingArea.Y;
                                        }
                                        else
                                        {
                                            p.X = p.X + Application.Current.MainWindow.Left;
                                            p.Y = p.Y + Application.Current.MainWindow.Top;
                                        }
                                        var code = _security.Code.ToString();
                                        lastedCache.TryGetValue(field, out var val);
                                        lastedCache.TryGetValue(QuoteFields.open, out var open);

                                        var msg = $"{p.ToString()},{code},{val},{open}";
                                        FutureHelperCommandArg arg = new FutureHelperCommandArg
                                        {
                                            CommandType = FutureCommandType.Location,
                                            MessageType = CommandMessageType.UserMessage,
                                            MessageArg = new[] { msg }
                                        };
                                        ConsoleCommands.future_helper_command.command.Execute(arg, Application.Current.MainWindow);
                                    }
                                }
                            }
                        }
                    }
                };
            }
            else
            {
                bid_list_box.MouseDoubleClick += (sender, e) =>
                {
                    CurrentListBox = bid_list_box;
                    QuickXiaDan("XD_MAICHU");
                };
            }

            // Same template lookup as for the ask list, storing into bidscroll_viewer, which must
            // already hold an object here for the Tag check to work.
            bid_list_box.Loaded += (sender, e) =>
            {
                try
                {
                    if (typeof(ListBox).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bid_list_box, new object[] { "Bd" }) is Border border)
                    {
                        if (border != null && border.Child != null && bidscroll_viewer.Tag == null)
                        {
                            if (border.Child is ScrollViewer scroll__viewer)
                            {
                                bidscroll_viewer = scroll__viewer;
                                bidscroll_viewer.Tag = 1;
                                bidscroll_viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("Tab_Loaded:{0}", ex.Message), true);
                }

            };


            // Mirror of the ask handler: while the bid list is visible and the ask list hidden,
            // height changes of the bid list are copied to ShirinkPanel.
            bid_list_box.SizeChanged += (sender, e) =>
            {
                if (bid_list_box.IsVisible)
                {
                    if (e.HeightChanged)
                    {
                        if (!ask_list_box.IsVisible)
                            ShirinkPanel.Height = e.NewSize.Height;
                    }
                }
            };

            bid_list_box.SetBorderBrushKey(BrushKeys.InnerLight);

            // Same outside-in docking as the ask panel, but bid_panel_jingjia is added last.
            // Because of LastChildFill, jingjia fills the leftover width here, while the bid list
            // box keeps its own width.
            DockPanel.SetDock(bid_title, Dock.Left);
            bid_panel.Children.Add(bid_title);

            DockPanel.SetDock(bid_LeftImage, Dock.Right);
            bid_panel.Children.Add(bid_LeftImage);

            DockPanel.SetDock(bid_list_box, Dock.Right);
            bid_panel.Children.Add(bid_list_box);

            bid_panel.AddChild(bid_panel_jingjia, Dock.Right);

            main_panel.Children.Add(bid_panel);
            #endregion


            #region 跌停收缩面板
            // BidShirinkPanel replaces bid_panel while the bid analysis is shown. BidInnerPanel,
            // added last, fills the width left of the restore icon.
            BidShirinkPanel.LastChildFill = true;

            WeldalioIcon tempImage = InitRightImage(ImageType.LowerRight);
            BidShrink_LeftImage.Content = tempImage;
            BidShrink_LeftImage.Width = 20;
            BidShrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            BidShrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            BidShrink_LeftImage.ToolTip = "跌停分析";
            BidShrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);

            BidShrink_LeftImage.SetBorderBrushKey(BrushKeys.InnerLight);

            // This transform moves the bid list itself. Unlike the ask restore, each click builds
            // a new animation through AnimationCacheHelper, from minus the list's current width to
            // 0.
            var transformBidImageShriink = new TranslateTransform();
            bid_list_box.RenderTransform = transformBidImageShriink;
            // Reacts to any mouse button. It reverses the bid collapse, clears the flag, stores
            // "FALSE" under the bid-side key, and shows bid_panel and its toggle icon.
            BidShrink_LeftImage.MouseDown += (sender, e) =>
            {
                DoubleAnimation transformBidImageShriinkAnimation = AnimationCacheHelper.GetDoubleAnimation(-bid_list_box.ActualWidth, 0, 500, false);
                BidShirinkPanel.Visibility = Visibility.Collapsed;
                IsBidShinkPanelVisible = false;
                personal_center.instance.SetValue($"function_set/LimitAnalysis/BidShinkPanel_HideKey", "FALSE",true);
                bid_panel.Visibility = Visibility.Visible;
                bid_LeftImage.Visibility = Visibility.Visible;




                transformBidImageShriink.BeginAnimation(TranslateTransform.XProperty, transformBidImageShriinkAnimation);
            };


            BidShrink_LeftImage.MouseEnter += (sender, e) =>
            {
                MouseEnter(tempImage);
            };

            BidShrink_LeftImage.MouseLeave += (sender, e) =>
            {
                MouseLeaves(tempImage);
            };

            // The restore icon is docked right and added first, so the row stack added after it
            // takes the remaining width.
            DockPanel.SetDock(BidShrink_LeftImage, Dock.Right);
            BidShirinkPanel.Children.Add(BidShrink_LeftImage);
            DockPanel.SetDock(BidInnerPanel, Dock.Left);
            BidShirinkPanel.Children.Add(BidInnerPanel);
            main_panel.Children.Add(BidShirinkPanel);
            #endregion 跌停收缩区域

        }
    }
}
