/*
 * Builds the bid/ask board's default layout: an optional header, an ask section and a bid section,
 * each with a second "shrink" view, all appended to main_panel in display order. Each side has a
 * normal panel (a caption, an arrow image and a list box) and a shrink panel holding an analysis
 * stack of caption/value rows. Clicking an arrow hides one view, shows the other, slides the newly
 * shown content with a TranslateTransform and stores the choice under function_set/LimitAnalysis
 * in personal_center. Size and visibility handlers keep each shrink panel's height in step with
 * the list boxes. The list boxes must exist before their context menus are read and their handlers
 * attached, which fixes the order of steps here.
 */
using CefSharp.DevTools.Debugger;
using CefSharp;
using Weldalio.Core.Common;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.DataVisualization;
using System.Windows.Media.Animation;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Newtonsoft.Json;
using System.Windows.Interop;
using Weldalio.Widgets.BidAskBoard;
using Path = System.IO.Path;
using System.IO;
using System.Reflection;
using Weldalio.Core.DataModel;
using CSScriptLibrary;
using System.Text.Json;
using Control = System.Windows.Controls.Control;
using UserControl = System.Windows.Controls.UserControl;
using MessageBox = System.Windows.MessageBox;
using Common;

using ImageType = Module.BidAskBoard.ImageType;
namespace Weldalio.Widgets
{
    public partial class NewBidAskBoardWidget : Widget, ISecuritySettable, ITradeInterface, IBidAskDateReplyed, ISetFields, IQuickTipInterface, ISetHeaderVisibility, ISetBidAskBoardSpecial, IBidCountShowTypeSettable, IShieldFunctionSettable
    {
        /// <summary>
        /// Handlers attached here read fields such as ask_list_box and bid_list_box when they fire,
        /// not when they are attached. A handler wired before a list box is assigned therefore
        /// still sees it once this method has finished.
        /// </summary>
        private void InitLDefaultlayout()
        {
            // Declared outside the handler so the closure keeps one menu across clicks; null means
            // it has not been built yet.
            var menu = null as ContextMenu;

            NormalDetialIconLab.MouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                // The menu is built on the first click only and then reused, and its placement
                // below NormalDetialIconLab is set just once with it.
                if (menu == null)
                {
                    menu = CreateNormalContextMenu();
                    menu.PlacementTarget = NormalDetialIconLab;
                    menu.Placement = PlacementMode.Bottom;
                }
                // Re-read on every open so the check mark follows the stored setting. Only the
                // exact lowercase string "true" checks it, so a missing key or "TRUE" leaves it
                // unchecked.
                show_money_item.IsChecked = (personal_center.instance.GetValue("basic_set/Keyboard/Money") == "true");
                menu.IsOpen = true;
                // Marks the click as handled so it does not bubble on to the icon's parent
                // elements.
                e.Handled = true;
            };

            // Feature switch read with false as its default. When it is set, InnerTradeSwitch is
            // wrapped in a centered Label and passed to ModuleBlock between the title and
            // NormalDetialIconLab.
            if (Helpers.GetSpecialConfig(Functions.双数刷新, false))
            {
                // Runs before the ModuleBlock below is built, since that block takes
                // InnerTradeSwitch as label content.
                InitInnerTradeEntry();

                this.header_title = new ModuleBlock("买卖五档", new Label { VerticalAlignment = VerticalAlignment.Center, Content = InnerTradeSwitch }, NormalDetialIconLab);
            }
            else
            {
                header_title = new ModuleBlock("买卖五档", NormalDetialIconLab);
            }

            header_title.SetFontSizeKey(FontKeys.Smaller);

            // HeaderVisibility is copied once at build time rather than bound, so a later change
            // to it does not reach header_title by itself.
            header_title.Visibility = HeaderVisibility;
            // The order of the main_panel.Children.Add calls in this method is the section order:
            // header, ask panel, ask shrink panel, commission_line, bid panel, bid shrink panel.
            this.main_panel.Children.Add(header_title);

            // LastChildFill makes the last child added below, ask_list_box, take the width left
            // over after quote_flag and ask_LeftImage.
            ask_panel.LastChildFill = true;

            var quote_flag = new Label
            {
                Width = 20,//考虑到i英文UI修改
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0, 0, 0, 0),
            };
            quote_flag.SetContentKey("BidAskBoard.AskOrder");

            // Analysis stack for the ask side: a heading row followed by four caption/value rows.
            // It is shown inside ShirinkPanel through borderask, not inside ask_panel.
            var askMainStack = new StackPanel()
            {
                Name = "AskMainStack",
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Center,
            };
            var borderask = new Border
            {
                Child = askMainStack,
                BorderThickness = new Thickness(0, 0, 0, 0),
            };
            borderask.SetBorderBrushKey(BrushKeys.L2);

            var ask_info = new DockPanel
            {

            };

            var ask_first_Three_Tip = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };

            var ask_second_Three_Tip = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };

            var ask_Third_Three_Tip = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };

            var ask_Forth_Three_Tip = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };

            // Child order sets the vertical order: the heading row first, then the rows captioned
            // InvoiceAmount, InvoiceInVolume, InvoiceInCirculation and FluctuationTurnover.
            askMainStack.Children.Add(ask_info);
            askMainStack.Children.Add(ask_first_Three_Tip);
            askMainStack.Children.Add(ask_second_Three_Tip);
            askMainStack.Children.Add(ask_Third_Three_Tip);
            askMainStack.Children.Add(ask_Forth_Three_Tip);

            var AnalysisQuestion = new Label
            {
                BorderThickness = ThickNessHelper.zero,
                Background = Brushes.Transparent,
                Content = new WeldalioIcon("DrawingGroup.About"),
                Padding = new Thickness(14, 0, 0, 0),
                Height = 16,
                Width = 34,
            };
            // FindResource resolves the key once and throws if it is missing from the reachable
            // resources. Unlike SetResourceReference, a later resource change does not update this
            // tooltip.
            AnalysisQuestion.ToolTip = FindResource("LimitupGene.Disclaimer");

            var ask_explain = new Label
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(0, 0, 0, 0),
            };

            ask_explain.set_ui_text("BidAskBoard.FluctuationAnalysis");
            ask_explain.SetFontSizeKey(FontKeys.Smaller);

            ask_info.AddChild(AnalysisQuestion);
            ask_info.AddChild(ask_explain);
            // lbl_First_Three_Tip sits in the heading row, so the value labels are offset by one
            // from the rows. The InvoiceAmount row shows lbl_second_Three_Tip, and so on down to
            // lbl_Fifth_Three_Tip in the turnover row. These value labels are class fields, so
            // other members of the class can reach them after layout.
            ask_info.AddChild(lbl_First_Three_Tip, Dock.Left);

            lbl_First_Three_Tip.SetForegroundKey(BrushKeys.DataFieldValue);

            ask_explain.SetBorderBrushKey(BrushKeys.L2);


            var First_Center = new StackPanel { Orientation = Orientation.Horizontal };

            // Bullet cell with a fixed width of 34, right alignment and 4 px of right padding, so
            // the caption that follows starts after a 34-wide column in each ask row.
            var Bidlbl_First_Three = new Label()
            {
                Content = "·",
                Width = 34,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 0, 4, 0)
            };

            Bidlbl_First_Three.SetBorderBrushKey(BrushKeys.L2);

            var Bidlbl_Invoice_Amount = new Label
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = ThickNessHelper.zero,
                VerticalAlignment = VerticalAlignment.Center,
            };

            Bidlbl_Invoice_Amount.set_ui_text("BidAskBoard.InvoiceAmount");

            Bidlbl_First_Three.SetFontSizeKey(FontKeys.Smaller);
            Bidlbl_Invoice_Amount.SetFontSizeKey(FontKeys.Smaller);

            First_Center.Children.Add(Bidlbl_First_Three);
            First_Center.Children.Add(Bidlbl_Invoice_Amount);
            First_Center.Children.Add(lbl_second_Three_Tip);

            ask_first_Three_Tip.Children.Add(First_Center);

            var Ask_Second_Center = new StackPanel { Orientation = Orientation.Horizontal };

            var Bidlbl_Second_Three = new Label()
            {
                Content = "·",
                Width = 34,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 0, 4, 0)
            };

            Bidlbl_Second_Three.SetBorderBrushKey(BrushKeys.L2);

            var bidLblInvoiceVolume = new Label
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = ThickNessHelper.zero,
                VerticalAlignment = VerticalAlignment.Center,
            };
            bidLblInvoiceVolume.set_ui_text("BidAskBoard.InvoiceInVolume");

            Bidlbl_Second_Three.SetFontSizeKey(FontKeys.Smaller);
            bidLblInvoiceVolume.SetFontSizeKey(FontKeys.Smaller);

            Ask_Second_Center.Children.Add(Bidlbl_Second_Three);
            Ask_Second_Center.Children.Add(bidLblInvoiceVolume);
            Ask_Second_Center.Children.Add(lbl_third_Three_Tip);

            ask_second_Three_Tip.Children.Add(Ask_Second_Center);

            var Ask_Third_Center = new StackPanel { Orientation = Orientation.Horizontal };

            var Bidlbl_Third_Three = new Label()
            {
                Content = "·",
                Width = 34,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 0, 4, 0)
            };
            Bidlbl_Third_Three.SetBorderBrushKey(BrushKeys.L2);

            var Bidlbl_Invoice_Volume = new Label
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = ThickNessHelper.zero,
                VerticalAlignment = VerticalAlignment.Center,
            };
            Bidlbl_Invoice_Volume.set_ui_text("BidAskBoard.InvoiceInCirculation"); ;

            Bidlbl_Third_Three.SetFontSizeKey(FontKeys.Smaller);
            Bidlbl_Invoice_Volume.SetFontSizeKey(FontKeys.Smaller);

            Ask_Third_Center.Children.Add(Bidlbl_Third_Three);
            Ask_Third_Center.Children.Add(Bidlbl_Invoice_Volume);
            Ask_Third_Center.Children.Add(lbl_Forth_Three_Tip);

            ask_Third_Three_Tip.Children.Add(Ask_Third_Center);

            // The last ask row is a DockPanel instead of a horizontal StackPanel. Its last child,
            // lbl_Fifth_Three_Tip, fills whatever width the bullet and caption leave.
            var Ask_Last_Center = new DockPanel();

            var Bidlbl_Last_Three = new Label()
            {
                Content = ".",
                Width = 34,
                Padding = new Thickness(0, 0, 4, 0),
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };
            DockPanel.SetDock(Bidlbl_Last_Three, Dock.Left);

            var lbl_Fifth_Three = new Label
            {
                Padding = new Thickness(1),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right
            };

            lbl_Fifth_Three.set_ui_text("BidAskBoard.FluctuationTurnover");
            lbl_Fifth_Three.SetBorderBrushKey(BrushKeys.L2);
            lbl_Fifth_Three_Tip.SetBorderBrushKey(BrushKeys.L2);

            Bidlbl_Last_Three.SetFontSizeKey(FontKeys.Smaller);
            lbl_Fifth_Three.SetFontSizeKey(FontKeys.Smaller);


            Ask_Last_Center.Children.Add(Bidlbl_Last_Three);
            Ask_Last_Center.Children.Add(lbl_Fifth_Three);
            Ask_Last_Center.Children.Add(lbl_Fifth_Three_Tip);

            ask_Forth_Three_Tip.Children.Add(Ask_Last_Center);

            // UpperLeft image for the arrow that collapses the ask list; the ask restore arrow
            // uses UpperRight.
            var askImage = InitRightImage(ImageType.UpperLeft);

            ask_LeftImage.Content = askImage;
            ask_LeftImage.Width = 20;
            ask_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            ask_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;

            ask_LeftImage.set_text_tooltip("Charting.FluctuationAnalysis");

            ask_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            ask_LeftImage.SetBorderBrushKey(BrushKeys.L2);

            // Created once and assigned before the click handler captures it, so each click
            // animates the transform askMainStack renders with. Replacing
            // askMainStack.RenderTransform later would leave the animation running on a transform
            // that is no longer shown.
            var transform = new TranslateTransform();
            askMainStack.RenderTransform = transform;

            ask_LeftImage.MouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                // The first value is computed on each click from current widths. For example, with
                // ask_panel 240 wide and the arrow 20 wide, the values passed are 220 and 0.
                var animation = AnimationCacheHelper.GetDoubleAnimation(ask_panel.ActualWidth - ask_LeftImage.ActualWidth, 0);
                // Collapses the whole ask panel before showing ShirinkPanel, so only one of the
                // two ask views is visible at a time.
                ask_panel.Visibility = Visibility.Collapsed;
                ShirinkPanel.Visibility = Visibility.Visible;
                IsAskShinkPanelVisible = true;
                // Stored as uppercase "TRUE"/"FALSE" strings together with IsAskShinkPanelVisible,
                // unlike the lowercase "true" compared for the money setting.
                personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "TRUE");
                transform.BeginAnimation(TranslateTransform.XProperty, animation);
            };

            // Whenever ShirinkPanel becomes visible, its height is copied from ask_list_box's
            // ActualHeight at that moment; hiding it leaves the height unchanged.
            ShirinkPanel.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
            {
                if (Convert.ToBoolean(e.NewValue) == true)
                {
                    ShirinkPanel.Height = ask_list_box.ActualHeight;
                }

            };

            // Hover effects go through MouseEnter and MouseLeaves, and each of the four arrows
            // passes its own image.
            ask_LeftImage.MouseEnter += (sender, e) => MouseEnter(askImage);

            ask_LeftImage.MouseLeave += (sender, e) =>
            {
                MouseLeaves(askImage);
            };

            quote_flag.SetBorderBrushKey(BrushKeys.L2);

            // The ask list box uses descending order and the bid list box ascending, both with 5
            // as the second argument. AskContextMenu can only be read after this call.
            ask_list_box = this.create_single_bid_ask_list_box(Index_sorting.discending, 5);

            AskContextMenu = ask_list_box.ContextMenu;

            ask_list_box.Name = "testListBox";
            ask_list_box.MouseDoubleClick += Ask_list_box_MouseDoubleClick;
            ask_list_box.BorderThickness = new Thickness(1, 0, 0, 0);
            ask_list_box.SetBorderBrushKey(BrushKeys.L2);

            // Uses reflection to call ListBox's non-public GetTemplateChild and fetch the template
            // Border named "Bd". If that Border's child is a ScrollViewer, horizontal scrolling is
            // disabled. Tag = 1 marks the viewer as done, so a repeated Loaded event skips it. A
            // missing part leaves the list unchanged, and any exception is logged and sent to
            // StatisticApmCenter instead of escaping the event.
            ask_list_box.Loaded += (sender, e) => { try { var bd = typeof(ListBox).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ask_list_box, new object[] { "Bd" }) as Border; if (bd != null && bd.Child != null) { var sc = bd.Child as ScrollViewer; if (sc != null && sc.Tag == null) { sc.Tag = 1; sc.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled; } } } catch (Exception excep) { Logger.Error("ask_list_box.Loaded:" + excep.Message); StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(NewBidAskBoardWidget), Business = "sdk_list_box.Loaded" }, excep); } };

            // While the bid list is hidden and the ask list visible, BidShirinkPanel follows the
            // ask list's height changes; the bid list box mirrors this for ShirinkPanel.
            ask_list_box.SizeChanged += (sender, e) =>
            {
                if (bid_list_box.IsVisible == false && e.HeightChanged && ask_list_box.IsVisible)
                    BidShirinkPanel.Height = e.NewSize.Height;
            };

            // quote_flag is added first and ask_list_box last; moving ask_list_box earlier would
            // stop it from being the child that fills.
            ask_panel.AddChild(quote_flag);
            ask_panel.AddChild(ask_LeftImage, Dock.Right);
            ask_panel.AddChild(ask_list_box, Dock.Right);
            this.main_panel.Children.Add(ask_panel);

            ShirinkPanel.LastChildFill = true;

            var askTempImage = InitRightImage(ImageType.UpperRight);

            Shrink_LeftImage.Content = askTempImage;
            Shrink_LeftImage.Width = 20;
            Shrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            Shrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;

            Shrink_LeftImage.set_text_tooltip("Charting.FluctuationAnalysis");

            Shrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            Shrink_LeftImage.SetBorderBrushKey(BrushKeys.L2);

            // One animation object is reused by every ask restore click. Only From and To are
            // reset before each start, and the duration stays fixed at 0.5 s.
            var TransShirkDoubleAnimation = new DoubleAnimation { Duration = TimeSpan.FromSeconds(0.5) };
            var transShrinkform = new TranslateTransform();
            ask_list_box.RenderTransform = transShrinkform;

            // MouseDown reacts to any mouse button here, unlike the left-button-only collapse
            // arrow. It reverses the collapse, stores "FALSE" and shows ask_LeftImage again.
            Shrink_LeftImage.MouseDown += (sender, e) =>
            {
                ShirinkPanel.Visibility = Visibility.Collapsed;
                IsAskShinkPanelVisible = false;
                personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "FALSE");
                ask_panel.Visibility = Visibility.Visible;
                ask_LeftImage.Visibility = Visibility.Visible;


                // Slides the list box in from one full width to the left: a list 200 px wide
                // starts at X = -200 and reaches 0 after 0.5 s.
                TransShirkDoubleAnimation.From = -ask_list_box.ActualWidth;
                TransShirkDoubleAnimation.To = 0;
                transShrinkform.BeginAnimation(TranslateTransform.XProperty, TransShirkDoubleAnimation);
            };

            Shrink_LeftImage.MouseEnter += (sender, e) => MouseEnter(askTempImage);

            Shrink_LeftImage.MouseLeave += (sender, e) =>
            {
                MouseLeaves(askTempImage);
            };

            // In ShirinkPanel the restore arrow docks right, and borderask, added last, fills the
            // rest because of LastChildFill.
            DockPanel.SetDock(Shrink_LeftImage, Dock.Right);
            ShirinkPanel.Children.Add(Shrink_LeftImage);
            DockPanel.SetDock(borderask, Dock.Left);
            ShirinkPanel.Children.Add(borderask);

            this.main_panel.Children.Add(ShirinkPanel);

            // commission_line sits between the ask sections and the bid sections in main_panel.
            this.main_panel.Children.Add(commission_line);


            bid_panel.LastChildFill = true;


            // The bid side repeats the ask layout with the BidOrder caption, the FallStop
            // resources and its own fields; differences are noted where they occur.
            var quote_flag2 = new Label
            {
                Width = 20,//考虑到i英文UI修改
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0, 0, 0, 0),
            };
            quote_flag2.SetContentKey("BidAskBoard.BidOrder");

            var bidMainStackPanel = new StackPanel()
            {
                Name = "BidMainStackPanel",
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Center,
            };

            var borderbid = new Border
            {
                Child = bidMainStackPanel,
                BorderThickness = new Thickness(0, 0, 0, 0),
            };
            borderbid.SetBorderBrushKey(BrushKeys.L2);

            var bid_info = new DockPanel
            {

            };

            // These row panels keep StackPanel's default vertical orientation, unlike the
            // horizontal ask rows. Each holds a single horizontal row built below, so the rows
            // still read left to right.
            var bid_first_Three_Tip = new StackPanel();
            var bid_second_Three_Tip = new StackPanel();
            var bid_Third_Three_Tip = new StackPanel();
            var bid_Forth_Three_Tip = new StackPanel();

            bidMainStackPanel.Children.Add(bid_info);
            bidMainStackPanel.Children.Add(bid_first_Three_Tip);
            bidMainStackPanel.Children.Add(bid_second_Three_Tip);
            bidMainStackPanel.Children.Add(bid_Third_Three_Tip);
            bidMainStackPanel.Children.Add(bid_Forth_Three_Tip);

            // The bid heading has no question icon like the ask heading's; its caption carries a
            // left padding of 20 instead.
            var bid_explain = new Label()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(20, 0, 1, 0),
                BorderThickness = new Thickness(0, 0, 0, 0)
            };

            bid_explain.set_ui_text("BidAskBoard.FallStopAnalysis");

            bid_info.AddChild(bid_explain);
            // As on the ask side, the heading row holds Bidlbl_First_Tip, and the rows below show
            // Bidlbl_second_Three_Tip through Bidlbl_Fifth_Three_Tip.
            bid_info.AddChild(Bidlbl_First_Tip, Dock.Left);

            Bidlbl_First_Tip.SetForegroundKey(BrushKeys.DataFieldValue);


            bid_explain.SetFontSizeKey(FontKeys.Smaller);


            bid_explain.SetBorderBrushKey(BrushKeys.L2);


            var bid_First_Center = new StackPanel { Orientation = Orientation.Horizontal };

            // Bid bullets are 20 wide against 34 on the ask side, so bid captions start 14 px
            // further left than ask captions.
            var lblFirstThree = new Label()
            {
                Content = "·",
                Padding = new Thickness(0, 0, 4, 0),
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };

            var bid_Invoice_Amount = new Label
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = ThickNessHelper.zero,
            };
            bid_Invoice_Amount.set_ui_text("BidAskBoard.InvoiceAmount");

            lblFirstThree.SetFontSizeKey(FontKeys.Smaller);
            bid_Invoice_Amount.SetFontSizeKey(FontKeys.Smaller);

            bid_First_Center.Children.Add(lblFirstThree);
            bid_First_Center.Children.Add(bid_Invoice_Amount);
            bid_First_Center.Children.Add(Bidlbl_second_Three_Tip);

            bid_first_Three_Tip.Children.Add(bid_First_Center);

            var bid_Second_Center = new StackPanel { Orientation = Orientation.Horizontal };

            var lblSecondThree = new Label()
            {
                Content = "·",
                Padding = new Thickness(0, 0, 4, 0),
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };

            var bidLabelInvoiceCount = new Label
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = ThickNessHelper.zero,
            };

            bidLabelInvoiceCount.set_ui_text("BidAskBoard.InvoiceInVolume");

            lblSecondThree.SetFontSizeKey(FontKeys.Smaller);
            bidLabelInvoiceCount.SetFontSizeKey(FontKeys.Smaller);

            bid_Second_Center.Children.Add(lblSecondThree);
            bid_Second_Center.Children.Add(bidLabelInvoiceCount);
            bid_Second_Center.Children.Add(Bidlbl_third_Three_Tip);

            bid_second_Three_Tip.Children.Add(bid_Second_Center);

            var bid_Third_Center = new StackPanel { Orientation = Orientation.Horizontal };

            var lblThirdThree = new Label()
            {
                Content = "·",
                Padding = new Thickness(0, 0, 4, 0),
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };

            var bidLblFlowAmount = new Label
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = ThickNessHelper.zero,
            };

            bidLblFlowAmount.set_ui_text("BidAskBoard.InvoiceInCirculation");

            lblThirdThree.SetFontSizeKey(FontKeys.Smaller);
            bidLblFlowAmount.SetFontSizeKey(FontKeys.Smaller);

            bid_Third_Center.Children.Add(lblThirdThree);
            bid_Third_Center.Children.Add(bidLblFlowAmount);
            bid_Third_Center.Children.Add(Bidlbl_Forth_Three_Tip);

            bid_Third_Three_Tip.Children.Add(bid_Third_Center);

            var bid_Last_Center = new StackPanel { Orientation = Orientation.Horizontal };

            var lblFirthThree = new Label()
            {
                Content = "·",
                Padding = new Thickness(0, 0, 4, 0),
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };

            var lbl_Sixch_Three = new Label
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = ThickNessHelper.zero,
            };

            lbl_Sixch_Three.set_ui_text("BidAskBoard.FallStopTurnover");

            lblFirthThree.SetFontSizeKey(FontKeys.Smaller);
            lbl_Sixch_Three.SetFontSizeKey(FontKeys.Smaller);

            bid_Last_Center.Children.Add(lblFirthThree);
            bid_Last_Center.Children.Add(lbl_Sixch_Three);
            bid_Last_Center.Children.Add(Bidlbl_Fifth_Three_Tip);

            bid_Forth_Three_Tip.Children.Add(bid_Last_Center);


            // LowerLeft image for the bid collapse arrow; the bid restore arrow uses LowerRight.
            var image = InitRightImage(ImageType.LowerLeft);

            bid_LeftImage.Content = image;
            bid_LeftImage.Width = 20;
            bid_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            bid_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            bid_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            // Tooltip set with SetResourceReference, so it follows later changes to the
            // BidAskBoard.LimitDownAnalysis resource; the other three arrows use set_text_tooltip.
            bid_LeftImage.SetResourceReference(FrameworkElement.ToolTipProperty, "BidAskBoard.LimitDownAnalysis");
            bid_LeftImage.SetBorderBrushKey(BrushKeys.L2);

            var transformBidImage = new TranslateTransform();
            bidMainStackPanel.RenderTransform = transformBidImage;

            bid_LeftImage.MouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                // Same width-gap values as the ask arrow, taken from bid_panel and bid_LeftImage.
                var animationBid = AnimationCacheHelper.GetDoubleAnimation(bid_panel.ActualWidth - bid_LeftImage.ActualWidth, 0);
                // Height is first taken from ask_list_box minus 2. The IsVisibleChanged handler
                // below replaces it with bid_list_box's height once the panel reports visible.
                BidShirinkPanel.Height = ask_list_box.ActualHeight - 2;
                bid_panel.Visibility = Visibility.Collapsed;
                BidShirinkPanel.Visibility = Visibility.Visible;
                IsBidShinkPanelVisible = true;
                personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "TRUE");
                // Animates bidMainStackPanel, the content of the shrink view now being shown.
                transformBidImage.BeginAnimation(TranslateTransform.XProperty, animationBid);
            };


            BidShirinkPanel.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
            {
                if (Convert.ToBoolean(e.NewValue) == true)
                {
                    BidShirinkPanel.Height = bid_list_box.ActualHeight;
                }

            };

            bid_LeftImage.MouseEnter += (sender, e) => MouseEnter(image);

            bid_LeftImage.MouseLeave += (sender, e) => MouseLeaves(image);

            quote_flag2.SetBorderBrushKey(BrushKeys.L2);

            // BidContextMenu is read right after creation, as on the ask side.
            bid_list_box = create_single_bid_ask_list_box(Index_sorting.ascending, 5);

            BidContextMenu = bid_list_box.ContextMenu;

            bid_list_box.Name = "Bid_List_Box";
            bid_list_box.BorderThickness = new Thickness(1, 0, 0, 0);

            bid_list_box.MouseDoubleClick += Bid_list_box_MouseDoubleClick;

            // Same template change as on the ask list box, logged and reported under this list
            // box's own business name.
            bid_list_box.Loaded += (sender, e) => { try { var bd = typeof(ListBox).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bid_list_box, new object[] { "Bd" }) as Border; if (bd != null && bd.Child != null) { var sc = bd.Child as ScrollViewer; if (sc != null && sc.Tag == null) { sc.Tag = 1; sc.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled; } } } catch (Exception excep) { Logger.Error("Tab_Loaded:" + excep.Message); StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(NewBidAskBoardWidget), Business = "bid_list_box.Loaded" }, excep); } };

            // Mirror of the ask handler: ShirinkPanel follows the bid list's height only while the
            // ask list is hidden and the bid list is visible.
            bid_list_box.SizeChanged += (sender, e) =>
            {
                if (bid_list_box.IsVisible && e.HeightChanged && !ask_list_box.IsVisible)
                {
                    ShirinkPanel.Height = e.NewSize.Height;
                }
            };

            bid_list_box.SetBorderBrushKey(BrushKeys.L2);

            // SetDock is called before each Children.Add; bid_list_box is added last, so
            // LastChildFill gives it the remaining width.
            DockPanel.SetDock(quote_flag2, Dock.Left);
            bid_panel.Children.Add(quote_flag2);
            DockPanel.SetDock(bid_LeftImage, Dock.Right);
            bid_panel.Children.Add(bid_LeftImage);
            DockPanel.SetDock(bid_list_box, Dock.Right);
            bid_panel.Children.Add(bid_list_box);

            this.main_panel.Children.Add(bid_panel);

            BidShirinkPanel.LastChildFill = true;

            var tempImage = InitRightImage(ImageType.LowerRight);

            BidShrink_LeftImage.Content = tempImage;
            BidShrink_LeftImage.Width = 20;
            BidShrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            BidShrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            BidShrink_LeftImage.set_text_tooltip("Charting.FallStopAnalysis");

            BidShrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            BidShrink_LeftImage.SetBorderBrushKey(BrushKeys.L2);


            // Attached to bid_list_box, so restoring the bid view slides the list box, while
            // collapsing slides bidMainStackPanel.
            var transformBidImageShriink = new TranslateTransform();
            bid_list_box.RenderTransform = transformBidImageShriink;


            // Unlike the ask restore arrow, this asks AnimationCacheHelper for an animation on
            // each click, passing -bid_list_box.ActualWidth and 0.
            BidShrink_LeftImage.MouseDown += delegate (object sender, MouseButtonEventArgs e)
            {
                var newAnimation = AnimationCacheHelper.GetDoubleAnimation(-bid_list_box.ActualWidth, 0);
                BidShirinkPanel.Visibility = Visibility.Collapsed;
                IsBidShinkPanelVisible = false;
                // Writes "FALSE" alongside IsBidShinkPanelVisible = false, so the stored state
                // matches the flag.
                personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "FALSE");
                bid_panel.Visibility = Visibility.Visible;
                bid_LeftImage.Visibility = Visibility.Visible;
                transformBidImageShriink.BeginAnimation(TranslateTransform.XProperty, newAnimation);
            };

            BidShrink_LeftImage.MouseEnter += (sender, e) => MouseEnter(tempImage);

            BidShrink_LeftImage.MouseLeave += (sender, e) => MouseLeaves(tempImage);

            DockPanel.SetDock(BidShrink_LeftImage, Dock.Right);
            BidShirinkPanel.Children.Add(BidShrink_LeftImage);
            DockPanel.SetDock(borderbid, Dock.Left);
            BidShirinkPanel.Children.Add(borderbid);
            // BidShirinkPanel is the last section added, after bid_panel.
            this.main_panel.Children.Add(BidShirinkPanel);
        }
    }
}
