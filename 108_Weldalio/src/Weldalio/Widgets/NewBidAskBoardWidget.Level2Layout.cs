/*
 * Builds the level-2 order-book panel by hand: a header with detail, level-count and order-detail
 * buttons, then ask and bid sections that each have a full list view and a collapsed summary
 * strip, followed by two summary board widgets. Each section swaps between its full panel and its
 * strip on a click, animates the newly shown content in, and records the choice under a
 * personal_center key. The count and detail settings are read from personal_center at build time,
 * and the context-menu check marks are refreshed from the same keys each time a menu opens.
 * Finally the cache's two update events are wired to CacheSend and to both full-speed views, so
 * later data updates reach the panel built here.
 */
using CefSharp.WinForms;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Extension;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using IronPython.Runtime;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using ImageType = Module.BidAskBoard.ImageType;
namespace Weldalio.Widgets
{
    public partial class NewBidAskBoardWidget : Widget, ISecuritySettable, ITradeInterface, IBidAskDateReplyed, ISetFields, BidAskBoard.IQuickTipInterface, ISetHeaderVisibility, ISetBidAskBoardSpecial, IBidCountShowTypeSettable, IShieldFunctionSettable
    {
        /// <summary>
        /// Builds the whole level-2 visual tree under main_panel and Level2Dock and attaches every
        /// handler it needs. It uses fields that must already exist, such as the labels, the shrink
        /// panels, fullSpeedAsk and fullSpeedBid, commission_line and cache. Each call subscribes
        /// to the cache events again and adds the shared controls to new parents, so it is written
        /// to run once per widget.
        /// </summary>
        void InitLevel2layout()
        {
            // With LastChildFill off, no button is stretched to fill the panel. The three buttons
            // keep their natural widths and pack against the right edge.
            DockPanel detail_panel = new DockPanel { LastChildFill = false };
            // PreviewMouseLeftButtonDown is a tunnelling event, so the order-detail window opens
            // before the button handles the click itself. The tracking call after it records the
            // click against the quote-detail page.
            this.WTMXBtn.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                this.InitWeiTuoWindow();
                WeldalioBratenor.Current.SendActionInPage((int)UiPage.QuoteDetail, BratenorInputDevice.UnKown, BratenorUserInput.LeftClick, BratenorBurying.HomeSiteLess, new string[] { "个股页面", "委托明细" });
            };
            // The menu is created on the first click only. It is kept in a captured local, so
            // later clicks reopen the same instance instead of building a new one.
            ContextMenu menu1 = null;
            // This is a one-time snapshot of the detail setting, taken when the layout is built.
            // It is passed to both full-speed views below. Later changes to the setting reach the
            // menu check state but not this field.
            this.is_ellipse_show = personal_center.instance.GetValue("basic_set/Keyboard/Detail") == "true";
            this.Level2DetialIconLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                if (menu1 == null)
                {
                    menu1 = CreateLevel2ExContextMenu();
                    menu1.PlacementTarget = Level2DetialIconLab;
                    menu1.Placement = PlacementMode.Bottom;
                }
                menu1.IsOpen = true;
                // The check marks are re-read from personal_center every time the menu opens. This
                // keeps them in step with the settings even if the settings were changed somewhere
                // else after the menu was first built.
                show_money_item.IsChecked = personal_center.instance.GetValue("basic_set/Keyboard/Money") == "true";
                this.DetailMenuItem.IsChecked = personal_center.instance.GetValue("basic_set/Keyboard/Detail") == "true";
            };
            //档位按钮和弹出菜单
            ContextMenu menu2 = null;
            // The level-count menu is also created lazily and reused, anchored below the count
            // label in the same way as the detail menu.
            this.Level2CountLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                if (menu2 == null)
                {
                    menu2 = CreateLevel2CountContextMenu();
                    menu2.PlacementTarget = Level2CountLab;
                    menu2.Placement = PlacementMode.Bottom;
                }
                menu2.IsOpen = true;
                // A show event is sent on every open, not only the first one.
                WeldalioBratenor.Current.SendShow((int)UiShow.QuoteStockSwitch, new string[] { "个股", "盘口", "买卖档位", "档位金额" });

                // Only the exact strings "5", "10" and "500" tick an item. If show_count holds any
                // other value, all three items are left unchecked.
                five_count_item.IsChecked = show_count == "5";
                ten_count_item.IsChecked = show_count == "10";
                n_count_item.IsChecked = show_count == "500";


            };
            // In a DockPanel, children docked Right are laid out from the right edge inward in the
            // order they are added. The detail icon therefore ends up rightmost, the count label
            // sits left of it, and the order-detail button sits furthest left.
            detail_panel.AddChild(this.Level2DetialIconLab, Dock.Right);
            detail_panel.AddChild(this.Level2CountLab, Dock.Right);
            detail_panel.AddChild(this.WTMXBtn, Dock.Right);
            this.Level2CountLab.Margin = new Thickness(4, 0, 4, 1);
            this.Level2DetialIconLab.Margin = new Thickness(0, 0, 0, 1);
            WTMXBtn.SetContentKey("BidAskBoard.WTMX");
            Label detail_lab = new Label
            {
                Content = detail_panel,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            // When the special config is on, the header holds the inner-trade switch as well as
            // the button row. InitInnerTradeEntry must run first because it prepares
            // InnerTradeSwitch, which is wrapped in a label on the next line.
            if (Helpers.GetSpecialConfig(Functions.QuotationInnerTradeShowHide))
            {
                InitInnerTradeEntry();
                this.header_title = new ModuleBlock("买卖十档", new[] { new Label { Content = this.InnerTradeSwitch, VerticalContentAlignment = VerticalAlignment.Center }, detail_lab });
            }
            else
            {
                this.header_title = new ModuleBlock("买卖十档", new[] { detail_lab });
            }
            detail_lab.VerticalAlignment = VerticalAlignment.Center;
            this.header_title.SetFontSizeKey(FontKeys.Smaller);
            // The header starts with the widget's current HeaderVisibility value.
            this.header_title.Visibility = HeaderVisibility;

            this.main_panel.Children.Add(this.header_title);

            Label ask_title = new Label
            {
                Content = "卖\n盘",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                BorderThickness = new Thickness(0, 0, 0, 0)
            };
            ask_title.SetContentKey("BidAskBoard.AskOrder");
            ask_title.SetBorderBrushKey(BrushKeys.L2);

            this.ask_panel.LastChildFill = true;
            // This builds the collapsed ask strip: five rows of height 20, for 100 units in total,
            // stacked vertically. Its border and the ask_panel share BrushKeys.L2, so both
            // sections draw lines of the same colour.
            StackPanel AskMainStack = new StackPanel { Name = "AskMainStack", Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };
            Border AskMainStackBorder = new Border { Child = AskMainStack, BorderThickness = new Thickness(0, 0, 0, 0) };
            AskMainStackBorder.SetBorderBrushKey(BrushKeys.L2);
            DockPanel ask1 = new DockPanel { Height = 20 };
            StackPanel ask2 = new StackPanel { Height = 20 };
            StackPanel ask3 = new StackPanel { Height = 20 };
            StackPanel ask4 = new StackPanel { Height = 20 };
            DockPanel ask5 = new DockPanel { Height = 20 };
            AskMainStack.Children.Add(ask1);
            AskMainStack.Children.Add(ask2);
            AskMainStack.Children.Add(ask3);
            AskMainStack.Children.Add(ask4);
            AskMainStack.Children.Add(ask5);

            Label ask_fluctuation_analysis_title = new Label
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(0),
                Height = 20,
            };
            ask_fluctuation_analysis_title.set_ui_text("BidAskBoard.FluctuationAnalysis");
            Label ask_fluctuation_analysis_img = new Label
            {
                Padding = new Thickness(14, 0, 0, 3),
                Height = 20,
                Width = 34,
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent,
                Content = new WeldalioIcon("DrawingGroup.About"),
            };
            // FindResource throws if the key cannot be resolved from this widget's resources, so
            // the disclaimer resource must be available when this runs.
            ask_fluctuation_analysis_img.ToolTip = this.FindResource("LimitupGene.Disclaimer");
            // Docking Left packs children from the left edge in the order they are added. The
            // sequence is the info icon, then the analysis title, then the first tip label.
            ask1.AddChild(ask_fluctuation_analysis_img, Dock.Left);
            ask1.AddChild(ask_fluctuation_analysis_title, Dock.Left);

            ask_fluctuation_analysis_title.SetFontSizeKey(FontKeys.Smaller);
            ask1.AddChild(lbl_First_Three_Tip, Dock.Left);
            lbl_First_Three_Tip.SetForegroundKey(BrushKeys.DataFieldValue);
            // Rows 2 to 4 share one pattern: a right-aligned bullet label 34 wide, a caption taken
            // from a UI text key, and a tip label field placed after it in a horizontal
            // StackPanel.
            StackPanel ask_Amount_Panel = new StackPanel { Orientation = Orientation.Horizontal };
            Label ask_Amount_Panel_lbl = new Label
            {
                Content = "·",
                Height = 20,
                Width = 34,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 1, 4, 0)
            };
            ask_Amount_Panel_lbl.SetBorderBrushKey(BrushKeys.L2);
            Label ask_Amount_Panel_rlbl = new Label
            {
                Height = 20,
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 1, 0, 0)
            };
            ask_Amount_Panel_rlbl.set_ui_text("BidAskBoard.InvoiceAmount");
            ask_Amount_Panel_rlbl.SetFontSizeKey(FontKeys.Smaller);
            ask_Amount_Panel.Children.Add(ask_Amount_Panel_lbl);
            ask_Amount_Panel.Children.Add(ask_Amount_Panel_rlbl);
            ask_Amount_Panel.Children.Add(lbl_second_Three_Tip);
            ask2.Children.Add(ask_Amount_Panel);
            StackPanel ask_Volume_Panel = new StackPanel { Orientation = Orientation.Horizontal };
            Label ask_Volume_Panel_lbl = new Label
            {
                Content = "·",
                Height = 20,
                Width = 34,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 1, 4, 0)
            };
            ask_Volume_Panel_lbl.SetBorderBrushKey(BrushKeys.L2);
            Label ask_Volume_Panel_rlbl = new Label
            {
                Height = 20,
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 1, 0, 0)
            };
            ask_Volume_Panel_rlbl.set_ui_text("BidAskBoard.InvoiceInVolume");
            ask_Volume_Panel_rlbl.SetFontSizeKey(FontKeys.Smaller);
            ask_Volume_Panel.Children.Add(ask_Volume_Panel_lbl);
            ask_Volume_Panel.Children.Add(ask_Volume_Panel_rlbl);
            ask_Volume_Panel.Children.Add(lbl_third_Three_Tip);
            ask3.Children.Add(ask_Volume_Panel);

            StackPanel ask_Circumference_Panel = new StackPanel { Orientation = Orientation.Horizontal };
            Label ask_Circumference_Panel_lbl = new Label
            {
                Content = "·",
                Width = 34,
                Height = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 1, 4, 0)
            };
            ask_Circumference_Panel_lbl.SetBorderBrushKey(BrushKeys.L2);

            Label ask_Circumference_Panel_rlbl = new Label
            {
                Height = 20,
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 1, 0, 0)
            };
            ask_Circumference_Panel_rlbl.set_ui_text("BidAskBoard.InvoiceInCirculation");
            ask_Circumference_Panel_rlbl.SetFontSizeKey(FontKeys.Smaller);
            ask_Circumference_Panel.Children.Add(ask_Circumference_Panel_lbl);
            ask_Circumference_Panel.Children.Add(ask_Circumference_Panel_rlbl);
            ask_Circumference_Panel.Children.Add(lbl_Forth_Three_Tip);
            ask4.Children.Add(ask_Circumference_Panel);
            // The fifth row uses a DockPanel so the bullet label can be docked Left explicitly.
            // The caption and tip follow it.
            DockPanel ask_rate = new DockPanel();
            Label arrow = new Label
            {
                Content = "·",
                Height = 20,
                Width = 34,
                Padding = new Thickness(0, 1, 4, 0),
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };
            DockPanel.SetDock(arrow, Dock.Left);
            Label rate = new Label
            {
                Height = 20,
                Padding = new Thickness(0, 1, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            rate.set_ui_text("BidAskBoard.FluctuationTurnover");
            rate.SetFontSizeKey(FontKeys.Smaller);
            ask_rate.Children.Add(arrow);
            ask_rate.Children.Add(rate);
            ask_rate.Children.Add(lbl_Fifth_Three_Tip);
            ask5.Children.Add(ask_rate);
            // The same image instance is kept in L2AskImage and passed to the hover helpers below.
            // This way the hover effect acts on the image that is actually displayed.
            var L2AskImage = InitRightImage(ImageType.UpperLeft);
            ask_LeftImage.Content = L2AskImage;
            ask_LeftImage.Width = 20;
            ask_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            ask_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            ask_LeftImage.set_text_tooltip("Charting.FluctuationAnalysis");
            ask_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            ask_LeftImage.SetBorderBrushKey(BrushKeys.L2);
            // The transform sits on AskMainStack, the content of the collapsed strip. The collapse
            // animation therefore slides the strip's rows, not the whole panel.
            TranslateTransform transform = new TranslateTransform();
            AskMainStack.RenderTransform = transform;
            // The widths are read before ask_panel is collapsed so that the offset uses the sizes
            // currently on screen. For example, a 300-wide panel with a 20-wide image starts the
            // rows at X = 280 and slides them to 0.
            ask_LeftImage.MouseLeftButtonDown += (sender, e) =>
            {
                // Animates the strip contents in from the right edge over 500 ms; the start offset
                // is the panel width less the toggle image.
                var da = AnimationCacheHelper.GetDoubleAnimation(this.ask_panel.ActualWidth - this.ask_LeftImage.ActualWidth, 0, 500);
                this.ask_panel.Visibility = Visibility.Collapsed;
                ShirinkPanel.Visibility = Visibility.Visible;
                IsAskShinkPanelVisible = true;
                // Records the collapsed state as "TRUE" under the ask key. The restore handler
                // writes "FALSE" to the same key.
                personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "TRUE", true);
                transform.BeginAnimation(TranslateTransform.XProperty, da);
            };
            // When the strip becomes visible, its height is set to ask_title's height so that it
            // takes up the same vertical space as the ask header it replaces.
            ShirinkPanel.IsVisibleChanged += (a, b) =>
            {
                if ((bool)b.NewValue)
                {
                    ShirinkPanel.Height = ask_title.ActualHeight;

                }

            };
            // Mouse enter and mouse leave are passed to the widget's hover helpers together with
            // the specific image shown on this toggle.
            ask_LeftImage.MouseEnter += (sender, e) =>
            {
                this.MouseEnter(L2AskImage);
            };
            ask_LeftImage.MouseLeave += (sender, e) =>
            {
                this.MouseLeaves(L2AskImage);
            };
            // The ask list uses the descending index order and the bid list uses ascending. Its
            // ContextMenu is kept in AskContextMenu, so the menu must already exist when
            // create_single_bid_ask_list_box returns.
            this.ask_list_box = create_single_bid_ask_list_box(Index_sorting.discending, 10);
            AskContextMenu = ask_list_box.ContextMenu;
            this.ask_list_box.Name = "testListBox";

            this.ask_list_box.MouseDoubleClick += Ask_list_box_MouseDoubleClick;
            ask_list_box.BorderThickness = new Thickness(1, 0, 0, 0);

            ask_list_box.SetBorderBrushKey(BrushKeys.L2);
            // The non-public GetTemplateChild is called through reflection to reach the template
            // part named "Bd". If that part is missing or is not a Border, the cast gives null and
            // nothing is changed.
            ask_list_box.Loaded += (X, Y) =>
            {
                try
                {
                    var ListBoxBord = typeof(ListBox).GetMethod("GetTemplateChild",
                    BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ask_list_box, new object[] { "Bd" }) as Border;
                    if (ListBoxBord != null && ListBoxBord.Child != null)
                    {
                        var sv = ListBoxBord.Child as ScrollViewer;
                        // Tag is used as a done-marker, because Loaded can fire more than once
                        // when the list is re-attached to the tree. Setting Tag ensures horizontal
                        // scrolling is disabled only once per ScrollViewer.
                        if (sv != null && sv.Tag == null)
                        {
                            sv.Tag = 1;
                            sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any reflection or template failure is logged and reported to the APM centre
                    // but not rethrown, so the list still loads, only without the scroll change.
                    Logger.Error("ask_list_box_Loaded:" + ex.Message, true);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(NewBidAskBoardWidget), Business = nameof(ask_list_box) + ".Loaded" }, ex);
                }
            };
            // ask_panel has LastChildFill set, so after the title is docked Left and the image
            // docked Right, AskStack, which is added last, fills the space between them.
            this.ask_panel.AddChild(ask_title, Dock.Left);
            this.ask_panel.AddChild(this.ask_LeftImage, Dock.Right);
            StackPanel AskStack = new StackPanel() { Orientation = Orientation.Vertical };

            // The full-speed view gets a back-reference to this widget and the same ellipse flag
            // snapshot that was passed to the other view.
            fullSpeedAsk.BidAskBoard = this;
            fullSpeedAsk.is_ellipse_show = is_ellipse_show;
            AskStack.Children.Add(this.ask_list_box);
            AskStack.Children.Add(fullSpeedAsk);
            DockPanel.SetDock(AskStack, Dock.Right);
            this.ask_panel.Children.Add(AskStack);
            // All five Level2Dock children are docked Top in the order they are added. From top to
            // bottom this gives the ask panel, the ask strip, commission_line, the bid panel and
            // the bid strip.
            this.Level2Dock.AddChild(this.ask_panel, Dock.Top);
            ShirinkPanel.LastChildFill = true;
            var L2ASKShrinkImage = InitRightImage(ImageType.UpperRight);

            Shrink_LeftImage.Content = L2ASKShrinkImage;
            Shrink_LeftImage.Width = 20;
            Shrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            Shrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            Shrink_LeftImage.set_text_tooltip("Charting.FluctuationAnalysis");
            Shrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            Shrink_LeftImage.SetBorderBrushKey(BrushKeys.L2);
            // A single animation object is created here and reused on every restore click. Only
            // its From and To values are reset each time, and its duration is fixed at half a
            // second.
            var TransShirkDoubleAnimation = new DoubleAnimation();
            TransShirkDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            var transShrinkform = new TranslateTransform();
            AskStack.RenderTransform = transShrinkform;
            // MouseDown fires for any mouse button, unlike the collapse handler, which responds
            // only to the left button.
            Shrink_LeftImage.MouseDown += (sender, e) =>
            {
                ShirinkPanel.Visibility = Visibility.Collapsed;
                IsAskShinkPanelVisible = false;
                personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "FALSE", true);
                ask_panel.Visibility = Visibility.Visible;
                ask_LeftImage.Visibility = Visibility.Visible;
                // The list slides in from the left by the title's width. For example, a 20-wide
                // title animates AskStack from X = -20 to 0. The width is read at click time, so
                // it follows the current layout.
                TransShirkDoubleAnimation.From = -ask_title.ActualWidth;

                TransShirkDoubleAnimation.To = 0;
                transShrinkform.BeginAnimation(TranslateTransform.XProperty, TransShirkDoubleAnimation);


            };
            Shrink_LeftImage.MouseEnter += (sender, e) =>
            {
                this.MouseEnter(L2ASKShrinkImage);
            };
            Shrink_LeftImage.MouseLeave += (sender, e) =>
            {
                this.MouseLeaves(L2ASKShrinkImage);
            };

            // The toggle image is docked Right and the summary border Left. With LastChildFill on,
            // the border, which is added last, fills the remaining width.
            DockPanel.SetDock(Shrink_LeftImage, Dock.Right);
            ShirinkPanel.Children.Add(Shrink_LeftImage);
            DockPanel.SetDock(AskMainStackBorder, Dock.Left);
            ShirinkPanel.Children.Add(AskMainStackBorder);
            this.Level2Dock.AddChild(ShirinkPanel, Dock.Top);
            // commission_line is docked between the ask strip and the bid panel. This is the
            // dividing line between the ask and bid sections.
            this.Level2Dock.AddChild(commission_line, Dock.Top);

            //买盘区域买盘栏
            Label bid_title = new Label
            {
                Content = "买盘",
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0, 0, 0, 0)
            };
            // The bid section mirrors the ask section. Its caption comes from a UI text key rather
            // than the literal Content set just above.
            bid_title.SetBorderBrushKey(BrushKeys.L2);
            bid_title.set_ui_text("BidAskBoard.BidOrder");
            this.bid_panel.LastChildFill = true;
            // The bid strip is also five rows of height 20 each, 100 in total. Its bullet labels
            // are 20 wide with padding of 1, instead of the 34-wide labels used on the ask side.
            StackPanel MainStackPanel = new StackPanel { Name = "BidMainStackPanel", Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };
            Border BidMainStackPanelBor = new Border { Child = MainStackPanel, BorderThickness = new Thickness(0, 0, 0, 0) };
            BidMainStackPanelBor.SetBorderBrushKey(BrushKeys.L2);
            DockPanel bid1 = new DockPanel { Height = 20 };
            StackPanel bid2 = new StackPanel { Height = 20 };
            StackPanel bid3 = new StackPanel { Height = 20 };
            StackPanel bid4 = new StackPanel { Height = 20 };
            StackPanel bid5 = new StackPanel { Height = 20 };
            MainStackPanel.Children.Add(bid1);
            MainStackPanel.Children.Add(bid2);
            MainStackPanel.Children.Add(bid3);
            MainStackPanel.Children.Add(bid4);
            MainStackPanel.Children.Add(bid5);

            // The left padding of 20 indents the bid title, taking the place of the info icon that
            // the ask row has in that position.
            Label bid_fluctuation_analysis_title = new Label
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(20, 1, 1, 1),
                BorderThickness = new Thickness(0)
            };
            bid_fluctuation_analysis_title.set_ui_text("BidAskBoard.FluctuationAnalysis");
            bid1.AddChild(bid_fluctuation_analysis_title, Dock.Left);
            bid1.AddChild(Bidlbl_First_Tip, Dock.Left);
            Bidlbl_First_Tip.SetForegroundKey(BrushKeys.DataFieldValue);

            bid_fluctuation_analysis_title.SetFontSizeKey(FontKeys.Smaller);
            bid_fluctuation_analysis_title.SetBorderBrushKey(BrushKeys.L2);

            StackPanel bid_Amount_Panel = new StackPanel { Orientation = Orientation.Horizontal };
            Label bid_Amount_Panel_lbl = new Label
            {
                Content = "·",
                Padding = new Thickness(1),
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };
            Label bid_Amount_Panel_rlbl = new Label
            {
                Padding = new Thickness(1),
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            bid_Amount_Panel_rlbl.set_ui_text("BidAskBoard.InvoiceAmount");
            bid_Amount_Panel_rlbl.SetFontSizeKey(FontKeys.Smaller);
            bid_Amount_Panel.Children.Add(bid_Amount_Panel_lbl);
            bid_Amount_Panel.Children.Add(bid_Amount_Panel_rlbl);
            bid_Amount_Panel.Children.Add(Bidlbl_second_Three_Tip);
            bid2.Children.Add(bid_Amount_Panel);

            StackPanel bid_Volume_Panel = new StackPanel { Orientation = Orientation.Horizontal };
            Label bid_Volume_Panel_lbl = new Label
            {
                Content = "·",
                Padding = new Thickness(1),
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };
            Label bid_Volume_Panel_rlbl = new Label
            {
                Padding = new Thickness(1),
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            bid_Volume_Panel_rlbl.set_ui_text("BidAskBoard.InvoiceInVolume");
            bid_Volume_Panel_rlbl.SetFontSizeKey(FontKeys.Smaller);
            bid_Volume_Panel.Children.Add(bid_Volume_Panel_lbl);
            bid_Volume_Panel.Children.Add(bid_Volume_Panel_rlbl);
            bid_Volume_Panel.Children.Add(Bidlbl_third_Three_Tip);
            bid3.Children.Add(bid_Volume_Panel);

            StackPanel bid_Circumference_Panel = new StackPanel { Orientation = Orientation.Horizontal };
            Label bid_Circumference_Panel_lbl = new Label
            {
                Content = "·",
                Padding = new Thickness(1),
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };

            Label bid_Circumference_Panel_rlbl = new Label
            {
                Padding = new Thickness(1),
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            bid_Circumference_Panel_rlbl.set_ui_text("BidAskBoard.InvoiceInCirculation");
            bid_Circumference_Panel_rlbl.SetFontSizeKey(FontKeys.Smaller);
            bid_Circumference_Panel.Children.Add(bid_Circumference_Panel_lbl);
            bid_Circumference_Panel.Children.Add(bid_Circumference_Panel_rlbl);
            bid_Circumference_Panel.Children.Add(Bidlbl_Forth_Three_Tip);
            bid4.Children.Add(bid_Circumference_Panel);


            StackPanel bid_rate = new StackPanel { Orientation = Orientation.Horizontal };
            Label bidarrow = new Label
            {
                Content = "·",
                Width = 20,
                Padding = new Thickness(1),
                HorizontalContentAlignment = HorizontalAlignment.Right
            };
            Label bidrate = new Label
            {
                Padding = new Thickness(1),
                HorizontalAlignment = HorizontalAlignment.Right
            };
            // The fifth bid row uses the FallStopTurnover caption, where the matching ask row uses
            // FluctuationTurnover.
            bidrate.set_ui_text("BidAskBoard.FallStopTurnover");
            bidrate.SetFontSizeKey(FontKeys.Smaller);
            bid_rate.Children.Add(bidarrow);
            bid_rate.Children.Add(bidrate);
            bid_rate.Children.Add(Bidlbl_Fifth_Three_Tip);
            bid5.Children.Add(bid_rate);
            var L2bidImage = InitRightImage(ImageType.LowerLeft);

            bid_LeftImage.Content = L2bidImage;
            bid_LeftImage.Width = 20;
            bid_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            bid_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            bid_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            bid_LeftImage.set_text_tooltip("Charting.FallStopAnalysis");
            bid_LeftImage.SetBorderBrushKey(BrushKeys.L2);
            // The transform sits on the bid strip's content, so the collapse animation slides its
            // rows in from the right.
            TranslateTransform transformBidImage = new TranslateTransform();
            MainStackPanel.RenderTransform = transformBidImage;
            bid_LeftImage.MouseLeftButtonDown += (sender, e) =>
            {
                // This gives the same start offset as on the ask side: the panel width minus the
                // toggle image width, read before the panel collapses.
                var da = AnimationCacheHelper.GetDoubleAnimation(this.bid_panel.ActualWidth - this.bid_LeftImage.ActualWidth, 0, 500);
                // The strip height is set to two less than bid_title's current height before the
                // strip is shown.
                this.BidShirinkPanel.Height = bid_title.ActualHeight - 2;
                this.bid_panel.Visibility = Visibility.Collapsed;
                BidShirinkPanel.Visibility = Visibility.Visible;
                IsBidShinkPanelVisible = true;
                personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "TRUE", true);
                transformBidImage.BeginAnimation(TranslateTransform.XProperty, da);
            };
            // When the strip becomes visible, its height is set to bid_title's full ActualHeight.
            BidShirinkPanel.IsVisibleChanged += (a, b) =>
            {
                if ((bool)b.NewValue)
                {
                    BidShirinkPanel.Height = bid_title.ActualHeight;

                }

            };
            bid_LeftImage.MouseEnter += (sender, e) =>
            {
                this.MouseEnter(L2bidImage);
            };
            bid_LeftImage.MouseLeave += (sender, e) =>
            {
                this.MouseLeaves(L2bidImage);
            };
            // The bid list starts collapsed and is not made visible anywhere in this method. Its
            // ContextMenu is kept in BidContextMenu in the same way as on the ask side.
            bid_list_box = create_single_bid_ask_list_box(Index_sorting.ascending, 10);
            this.bid_list_box.Visibility = Visibility.Collapsed;
            BidContextMenu = bid_list_box.ContextMenu;
            this.bid_list_box.Name = "Bid_List_Box";
            bid_list_box.BorderThickness = new Thickness(1, 0, 0, 0);
            this.bid_list_box.MouseDoubleClick += Bid_list_box_MouseDoubleClick;
            // This uses the same reflection step as the ask list, and the same once-only Tag
            // marker on the ScrollViewer, to turn off horizontal scrolling.
            this.bid_list_box.Loaded += (X, Y) =>
            {
                try
                {
                    var ListBoxBord = typeof(ListBox).GetMethod("GetTemplateChild",
                    BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bid_list_box, new object[] { "Bd" }) as Border;
                    if (ListBoxBord != null && ListBoxBord.Child != null)
                    {
                        var sv = ListBoxBord.Child as ScrollViewer;
                        if (sv != null && sv.Tag == null)
                        {
                            sv.Tag = 1;
                            sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Tab_Loaded:" + ex.Message, true);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(NewBidAskBoardWidget), Business = nameof(bid_list_box) + ".Loaded" }, ex);
                }
            };
            // While the ask header is hidden and the bid header is shown, the ask strip copies the
            // bid title's new height. The hidden ask title cannot be measured, so the visible bid
            // title serves as the reference.
            bid_title.SizeChanged += (sender, e) =>
            {
                if (bid_title.IsVisible && e.HeightChanged && !ask_title.IsVisible)
                {
                    this.ShirinkPanel.Height = e.NewSize.Height;
                }

            };
            // This is the mirror case: while only the ask title is visible, the bid strip copies
            // the ask title's new height.
            ask_title.SizeChanged += (sender, e) =>
            {
                if (!bid_title.IsVisible && ask_title.IsVisible && e.HeightChanged)
                {
                    this.BidShirinkPanel.Height = e.NewSize.Height;
                }
            };
            bid_list_box.SetBorderBrushKey(BrushKeys.L2);
            DockPanel.SetDock(bid_title, Dock.Left);
            this.bid_panel.Children.Add(bid_title);
            DockPanel.SetDock(this.bid_LeftImage, Dock.Right);
            this.bid_panel.Children.Add(this.bid_LeftImage);
            // BidStack holds the bid list and the full-speed bid view. It is docked Right and
            // added last, so with LastChildFill on it fills the middle of bid_panel.
            StackPanel BidStack = new StackPanel() { Orientation = Orientation.Vertical };
            fullSpeedBid.BidAskBoard = this;
            fullSpeedBid.is_ellipse_show = is_ellipse_show;
            BidStack.Children.Add(this.bid_list_box);
            BidStack.Children.Add(fullSpeedBid);
            DockPanel.SetDock(BidStack, Dock.Right);
            this.bid_panel.Children.Add(BidStack);
            this.Level2Dock.AddChild(this.bid_panel, Dock.Top);
            BidShirinkPanel.LastChildFill = true;
            var L2BidShrinkImage = InitRightImage(ImageType.LowerRight);


            BidShrink_LeftImage.Content = L2BidShrinkImage;
            BidShrink_LeftImage.Width = 20;
            BidShrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            BidShrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            BidShrink_LeftImage.set_text_tooltip("Charting.FallStopAnalysis");
            BidShrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            BidShrink_LeftImage.SetBorderBrushKey(BrushKeys.L2);
            // This transform is on BidStack, so restoring the bid panel slides its content in from
            // the left.
            TranslateTransform transformBidImageShriink = new TranslateTransform();
            BidStack.RenderTransform = transformBidImageShriink;
            BidShrink_LeftImage.MouseDown += (sender, e) =>
            {
                // The start offset is the negative title width. For example, a 20-wide title
                // animates BidStack from X = -20 to 0 over 500.
                var da = AnimationCacheHelper.GetDoubleAnimation(-bid_title.ActualWidth, 0, 500);
                this.BidShirinkPanel.Visibility = Visibility.Collapsed;
                IsBidShinkPanelVisible = false;
                personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "FALSE", true);
                this.bid_panel.Visibility = Visibility.Visible;
                this.bid_LeftImage.Visibility = Visibility.Visible;
                transformBidImageShriink.BeginAnimation(TranslateTransform.XProperty, da);
            };
            BidShrink_LeftImage.MouseEnter += (sender, e) =>
            {
                this.MouseEnter(L2BidShrinkImage);
            };
            BidShrink_LeftImage.MouseLeave += (sender, e) =>
            {
                this.MouseLeaves(L2BidShrinkImage);
            };
            DockPanel.SetDock(BidShrink_LeftImage, Dock.Right);
            BidShirinkPanel.Children.Add(BidShrink_LeftImage);
            DockPanel.SetDock(BidMainStackPanelBor, Dock.Left);
            BidShirinkPanel.Children.Add(BidMainStackPanelBor);
            this.Level2Dock.AddChild(BidShirinkPanel, Dock.Top);
            // The bidding widget starts collapsed. Level2Dock and the bidding widget are both
            // placed in one Grid with no row or column definitions, so they share a single cell,
            // and the bidding widget is drawn over Level2Dock whenever it is shown.
            this.BiddingWidget = ModuleHost.CreateWidget(WidgetKeys.Level2Bidding);
            this.BiddingWidget.Visibility = Visibility.Collapsed;
            this.BiddingWidget.CastGroup = WidgetGroups.InLayout;
            var Level2panel = new Grid();
            Level2panel.Children.Add(this.Level2Dock);
            Level2panel.Children.Add(this.BiddingWidget);
            this.main_panel.Children.Add(Level2panel);
            // Two summary board widgets are added below the order book. The bid widget shows
            // average buy price and total buy count, and the ask widget shows the sell
            // equivalents.
            this.bid_Widget = this.create_board_Widget(new List<Field> { QuoteFields.avg_buy_price, QuoteFields.all_buy_count });
            // The "as" cast leaves bid_security null if the created widget does not implement
            // ISecuritySettable.
            this.bid_security = this.bid_Widget as ISecuritySettable;
            bid_Widget.BorderThickness = new Thickness(0, 1, 0, 0);

            this.main_panel.Children.Add(bid_Widget);
            this.ask_Widget = this.create_board_Widget(new List<Field> { QuoteFields.avg_sell_price, QuoteFields.all_sell_count });
            this.ask_security = this.ask_Widget as ISecuritySettable;
            this.main_panel.Children.Add(ask_Widget);
            ask_Widget.BorderThickness = new Thickness(0, 1, 0, 1);
            ask_Widget.SetBorderBrushKey(BrushKeys.L2);
            // The saved count setting is used as a key into WeldalioIcons. A missing or unknown
            // value falls back to the "10" icon, and show_count is overwritten with "10" so the
            // value and the icon agree.
            show_count = personal_center.instance.GetValue("basic_set/Keyboard/Count");
            if (WeldalioIcons.TryGetValue(show_count, out WeldalioIcon weldalio_icon))
            {
                this.Level2CountLab.Content = weldalio_icon;
            }
            else
            {
                this.Level2CountLab.Content = WeldalioIcons["10"];
                show_count = "10";
            }

            // If show_count is not a valid integer, TryParse sets count to 0 and ResetItemsShow
            // receives 0. For example, "500" gives 500 and "10" gives 10.
            int.TryParse(show_count, out int count);
            this.ResetItemsShow(count);

            // CacheSend is attached to both the regular and the push update events, so it runs for
            // either kind of update. Each full-speed view attaches its own pair of handlers in the
            // same way.
            this.cache.UpdateUIChanged += CacheSend;
            this.cache.UpdateUIPushChanged += CacheSend;

            this.cache.UpdateUIChanged += this.fullSpeedBid.Cache_UpdateUIChanged;
            this.cache.UpdateUIPushChanged += this.fullSpeedBid.Cache_UpdateUIPushChanged;

            this.cache.UpdateUIChanged += this.fullSpeedAsk.Cache_UpdateUIChanged;
            this.cache.UpdateUIPushChanged += this.fullSpeedAsk.Cache_UpdateUIPushChanged;

        }
    }
}
