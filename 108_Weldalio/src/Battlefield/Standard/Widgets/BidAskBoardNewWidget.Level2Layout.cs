/*
 * Builds the Level 2 quote board. Four parts go into main_panel in this order: a commission row, a
 * sell-side summary widget, an ask/bid depth area and a buy-side summary widget. The depth area
 * has collapsible limit-up and limit-down analysis panels, with a bidding widget laid over it.
 * Inside the depth area, Level2Dock holds four panels docked top: the ask panel, its analysis
 * panel, the bid panel and its analysis panel. Clicking a side icon swaps a list for its analysis
 * panel with a 500 ms slide, and the reverse icon swaps back; each swap updates
 * IsAskShinkPanelVisible or IsBidShinkPanelVisible and stores "TRUE" or "FALSE" under a
 * function_set/LimitAnalysis key through personal_center. An analysis panel takes its height from
 * the opposite side's list box, so the two halves keep matching sizes while one side is swapped.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Weldalio;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core.Protocols;
using Weldalio.Widgets;
using Microsoft.Scripting.Utils;
using Battlefield.Engine;
using ImageType = Module.BidAskBoard.ImageType;

namespace Battlefield.Standard.Widgets
{
    /// <summary>
    /// 新买卖盘 win10风格
    /// </summary>
    public partial class BidAskBoardNewWidget : Battlefield.Engine.NewWidget, INewSecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface, IResizeWidth, IWeekEventListenerNode, IProductTypeSettable
    {        
        /// <summary>
        /// Creates every child control and wires its handlers in a single pass. It only appends to
        /// main_panel and Level2Dock and never clears them, so it expects to run once on an empty
        /// layout. The fields argument goes only to the commission widget factory.
        /// </summary>
        public void InitLevel2layout(List<Weldalio.Core.Field> fields)
        {
             //费率面板
            commission_Widget = create_commision_Widget(fields, true);
            // The as-cast stores the commission widget as an INewSecuritySettable;
            // commision_security is null if the created widget does not implement that interface.
            commision_security = commission_Widget as INewSecuritySettable;
            
            // With LastChildFill false no child is stretched, so the label and commission widget
            // keep their natural widths and the right-docked icon and button sit against the right
            // edge.
            DockPanel commisionPanel = new DockPanel()
            {
                LastChildFill = false
            };
            Label lbl_commission = new Label()
            {
                Padding = new Thickness(4, 1, 0, 1),
                FontSize = Theme.GetFontSize(FontKeys.Smallest),
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            lbl_commission.SetContentKey("BidAskBoard.CommissionRatio");
            // PreviewMouseLeftButtonDown is a tunnelling event, so the handler runs on the press
            // itself; the analytics action is sent only after InitWeiTuoWindow returns.
            WTMXBtn.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                InitWeiTuoWindow();
                //ui埋点
                WeldalioBratenor.Current.SendActionInPage(24883, BratenorInputDevice.LeftClick, BratenorUserInput.ClickButton, BratenorBurying.Buried, "个股页面", "委托明细");

            };
            // The context menu is built once and reused; each press on the detail icon only sets
            // IsOpen, which shows the same menu directly below Level2DetialIconLab.
            var menu = CreateLevel2ExContextMenu();
            menu.PlacementTarget = this.Level2DetialIconLab;
            menu.Placement = PlacementMode.Bottom;
            Level2DetialIconLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                menu.IsOpen = true;
            };
            commisionPanel.AddChild(lbl_commission);
            commisionPanel.AddChild(commission_Widget);
            // Right-docked children fill inward from the right edge in the order they are added,
            // so Level2DetialIconLab is outermost and WTMXBtn sits just to its left.
            commisionPanel.AddChild(this.Level2DetialIconLab, Dock.Right);
            commisionPanel.AddChild(WTMXBtn, Dock.Right);
            this.main_panel.Children.Add(commisionPanel);

            //基础数据面板
            Widget board_widget = create_board_Widget(new List<Field>() { QuoteFields.avg_sell_price, QuoteFields.all_sell_count });
            // Same as-cast pattern as the commission widget: ask_security is null if the board
            // widget lacks INewSecuritySettable.
            ask_security = board_widget as INewSecuritySettable;
            this.main_panel.Children.Add(board_widget);
            // Only a top border is drawn, giving a 1 px InnerLight line between the commission row
            // and this summary.
            board_widget.BorderThickness = new Thickness(0, 1, 0, 0);
            board_widget.SetBorderBrushKey(BrushKeys.InnerLight);

            //create label  "卖盘"
            Label Ask_lbl = new Label()
            {
                Content = "卖\n盘",
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0, 0, 0, 1),
            };
            Ask_lbl.SetContentKey("BidAskBoard.AskOrder");
            // LastChildFill true makes ask_list_box, the last child added to ask_panel, take
            // whatever width the label column and the right icon leave.
            ask_panel.LastChildFill = true;
            // The analysis content is a fixed stack: a 5 px cap, a 20 px title row, four 20 px
            // data rows and a 5 px cap, so 5 + 5 × 20 + 5 = 110 px. The border adds 1 px at top
            // and bottom, for 112 px in total.
            var AskMainStack = new StackPanel() { Name = "AskMainStack", Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };
            var bdAskMainStack = new Border
            {
                Child = AskMainStack,
                BorderThickness = new Thickness(0, 1, 0, 1),
            };
            bdAskMainStack.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);

                var topCap = new DockPanel() { Height = 5 };
                // The title row is a DockPanel; its last child, lbl_First_Three_Tip, fills
                // whatever the info icon and title label leave.
                var AskStackPanelAnalyseTitle = new DockPanel() { Height = 20 };
                var AskStackPanel1 = new StackPanel() { Height = 20 };
                var AskStackPanel2 = new StackPanel() { Height = 20 };
                var AskStackPanel3 = new StackPanel() { Height = 20 };
                var AskStackPanel4 = new DockPanel() { Height = 20 };
                var bottomCap = new DockPanel() { Height = 5 };
                AskMainStack.Children.Add(topCap);
                AskMainStack.Children.Add(AskStackPanelAnalyseTitle);
                AskMainStack.Children.Add(AskStackPanel1);
                AskMainStack.Children.Add(AskStackPanel2);
                AskMainStack.Children.Add(AskStackPanel3);
                AskMainStack.Children.Add(AskStackPanel4);
                AskMainStack.Children.Add(bottomCap);

                var title_lbl = new Label()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Padding = new Thickness(0),
                    Content = "涨停分析：",
                    Height = 20,
                };

                // A 34 px wide transparent label holds the About icon, padded 14 px from the left.
                // It comes first in the title row so the caption starts to its right.
                var lbl_Down_Analysis = new Label()
                {
                    Padding = new Thickness(14, 0, 0, 3),
                    Height = 20,
                    Width = 34,

                    BorderThickness = new Thickness(0),
                    Background = System.Windows.Media.Brushes.Transparent,
                    Content = new WeldalioIcon("DrawingGroup.About"),
                };
                // FindResource resolves the disclaimer once, at build time, and throws if the key
                // is missing. Unlike the SetResourceReference call further down, the tooltip does
                // not follow later resource changes.
                lbl_Down_Analysis.ToolTip = FindResource("LimitupGene.Disclaimer");
                AskStackPanelAnalyseTitle.Children.Add(lbl_Down_Analysis);
                AskStackPanelAnalyseTitle.Children.Add(title_lbl);
                title_lbl.SetFontSizeKey(FontKeys.Smaller);
                // lbl_First_Three_Tip and the other …_Three_Tip labels are class fields. This
                // method only places them as the value at the end of each row and sets this one's
                // foreground.
                AskStackPanelAnalyseTitle.Children.Add(this.lbl_First_Three_Tip);
                this.lbl_First_Three_Tip.SetForegroundKey(Weldalio.UI.BrushKeys.DataMacro);
                // Each ask data row places a 34 px bullet, a caption and a value label side by
                // side. The bullet's width equals the 34 px info icon above, so the captions start
                // at the same offset as the title caption.
                StackPanel askSealAmountRow = new StackPanel() { Orientation = Orientation.Horizontal };
                var lbl_Point1 = new Label
                {
                    Content = "·",
                    Height = 20,
                    Width = 34,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                    Padding = new Thickness(0, 1, 4, 0)
                };
                lbl_Point1.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
                Label third_lbl = new Label()
                {
                    Content = "当前封单金额：",
                    Height = 20,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,

                    Padding = new Thickness(0, 1, 0, 0),
                };
                third_lbl.SetFontSizeKey(FontKeys.Smaller);

                
                askSealAmountRow.Children.Add(lbl_Point1);
                askSealAmountRow.Children.Add(third_lbl);
                askSealAmountRow.Children.Add(this.lbl_second_Three_Tip);
                AskStackPanel1.Children.Add(askSealAmountRow);

                StackPanel askSealToVolumeRow = new StackPanel() { Orientation = Orientation.Horizontal };
                var lbl_Point2 = new Label
                {
                    Content = "·",
                    Height = 20,
                    Width = 34,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                    Padding = new Thickness(0, 1, 4, 0)
                };
                lbl_Point2.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
                Label forth_lbl = new Label()
                {
                    Content = "封单占成交量：",
                    Height = 20,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                    Padding = new Thickness(0, 1, 0, 0),
                };
                forth_lbl.SetFontSizeKey(FontKeys.Smaller);
                askSealToVolumeRow.Children.Add(lbl_Point2);
                askSealToVolumeRow.Children.Add(forth_lbl);
                askSealToVolumeRow.Children.Add(this.lbl_third_Three_Tip);
                AskStackPanel2.Children.Add(askSealToVolumeRow);

                StackPanel askSealToFloatRow = new StackPanel() { Orientation = Orientation.Horizontal };
                var lbl_Point3 = new Label
                {
                    Content = "·",
                    Width = 34,
                    Height = 20,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                    Padding = new Thickness(0, 1, 4, 0)
                };
                lbl_Point3.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
                Label fifth_lbl = new Label
                {
                    Content = "封单占流通盘：",
                    
                    Height = 20,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                    Padding = new Thickness(0, 1, 0, 0),
                };
                fifth_lbl.SetFontSizeKey(FontKeys.Smaller);


                askSealToFloatRow.Children.Add(lbl_Point3);
                askSealToFloatRow.Children.Add(fifth_lbl);
                askSealToFloatRow.Children.Add(this.lbl_Forth_Three_Tip);
                AskStackPanel3.Children.Add(askSealToFloatRow);

                // Unlike the three rows above, the turnover row is a DockPanel. Its bullet is
                // docked left explicitly, and the value label, added last, fills the rest.
                DockPanel askLimitTurnoverRow = new DockPanel();

                var lbl_Point4 = new Label
                {
                    Content = "·",
                    Height = 20,
                    Width = 34,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                    Padding = new Thickness(0, 1, 4, 0)
                };
                DockPanel.SetDock(lbl_Point4, Dock.Left);
                Label third_lbl1 = new Label
                {
                    Content = "涨停板成交金额：",
                    Height = 20,
                    Padding = new Thickness(0, 1, 0, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Right,

                };
                third_lbl1.SetFontSizeKey(FontKeys.Smaller);

                askLimitTurnoverRow.Children.Add(lbl_Point4);
                askLimitTurnoverRow.Children.Add(third_lbl1);
                askLimitTurnoverRow.Children.Add(this.lbl_Fifth_Three_Tip);
                AskStackPanel4.Children.Add(askLimitTurnoverRow);

            // Each of the four toggle icons gets its own image from InitRightImage: UpperLeft
            // here, UpperRight for the ask restore icon, and LowerLeft and LowerRight for the bid
            // pair.
            WeldalioIcon L2AskImage = InitRightImage(ImageType.UpperLeft);
            ask_LeftImage.Content = L2AskImage;
            ask_LeftImage.Width = 20;
            ask_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            ask_LeftImage.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            ask_LeftImage.ToolTip = "涨停分析";
            ask_LeftImage.BorderThickness = new Thickness(0, 1, 0, 1);
            ask_LeftImage.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);

            // One TranslateTransform serves every click. Each BeginAnimation on its X property
            // replaces any running animation, so a repeated click restarts the slide from the
            // newly computed offset.
            TranslateTransform transform = new TranslateTransform();
            AskMainStack.RenderTransform = transform;

            ask_LeftImage.MouseLeftButtonDown += (sender, e) =>
            {
                // Slides the analysis content in from the right, starting one panel width minus
                // the icon width away (for example 300 − 20 = 280 px) and ending at 0 over 500 ms.
                DoubleAnimation doubleAnimation = AnimationCacheHelper.GetDoubleAnimation(ask_panel.ActualWidth - ask_LeftImage.ActualWidth, 0, 500, false);
                // The panel width has already been read into the animation before ask_panel is
                // collapsed. The flag and the stored "TRUE" then record that the ask side is
                // showing its analysis panel.
                ask_panel.Visibility = Visibility.Collapsed;
                ShirinkPanel.Visibility = Visibility.Visible;
                IsAskShinkPanelVisible = true;
                personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "TRUE");
                transform.BeginAnimation(TranslateTransform.XProperty, doubleAnimation);
            };

            // Each time the ask analysis panel becomes visible, its height is reset to the bid
            // list's height plus 2 px; for example, a 200 px bid list gives 202 px.
            ShirinkPanel.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    ShirinkPanel.Height = bid_list_box.ActualHeight +2;
                }

            };


            // Hover handling passes the same icon instance to the class's MouseEnter and
            // MouseLeaves helpers, so enter and leave act on one image.
            ask_LeftImage.MouseEnter += (sender, e) =>
            {
                MouseEnter(L2AskImage);
            };
            ask_LeftImage.MouseLeave += (sender, e) =>
            {
                MouseLeaves(L2AskImage);
            };

            Ask_lbl.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
            // The ask list is created with descending index sorting and the bid list with
            // ascending; both pass 10.
            ask_list_box = create_single_bid_ask_list_box(index_sorting.discending, 10);
            ask_list_box.Name = "testListBox";
            // CurrentListBox is assigned before QuickXiaDan runs, to record which list was
            // double-clicked. The ask list passes "XD_MAIRU" and the bid list passes "XD_MAICHU".
            ask_list_box.MouseDoubleClick += (sender, e) =>
            {
                CurrentListBox = ask_list_box;
                QuickXiaDan("XD_MAIRU");
            };


            // The ask list draws left, top and bottom borders but no right one; the icon to its
            // right draws its own top and bottom lines.
            ask_list_box.BorderThickness = new System.Windows.Thickness(1, 1, 0, 1);
            ask_list_box.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);

            ask_list_box.Loaded += (sender, e) =>
            {
                try
                {
                    // GetTemplateChild is protected on FrameworkElement, so reflection is used to
                    // fetch the template part named "Bd". Any exception thrown in this block is
                    // caught and logged with its message.
                    Border border = typeof(ListBox).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ask_list_box, new object[] { "Bd" }) as Border;
                    // scroll_viewer.Tag acts as a done marker. Once it is set to 1, the lookup is
                    // skipped on later Loaded events, which WPF raises again whenever the list
                    // re-enters the visual tree.
                    if (border != null && border.Child != null && scroll_viewer.Tag == null)
                    {
                        if (border.Child is ScrollViewer)
                        {
                            scroll_viewer = border.Child as ScrollViewer;
                            scroll_viewer.Tag = 1;
                            // The list's own ScrollViewer is kept in scroll_viewer, and horizontal
                            // scrolling is switched off on it.
                            scroll_viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("ask_list_box_Loaded:{0}",ex.Message),true);
                }
                
            };


            // While the bid list is hidden, which is the case when the bid side shows its analysis
            // panel, and the ask list is shown, the bid analysis panel follows every ask list
            // height change. For example, resizing the ask list to 180 px sets it to 180 px.
            ask_list_box.SizeChanged += (sender, e) =>
            {
                if (!bid_list_box.IsVisible && ask_list_box.IsVisible && e.HeightChanged)
                {
                    BidShirinkPanel.Height = e.NewSize.Height;
                }
            };
            // A 1 px rectangle, filled through a resource reference, forms the top line of the
            // left label column. Money_Image2 and Ask_lbl are stacked below it, and Ask_lbl, added
            // last, fills the remaining height.
            var RectangleAskorBid = new System.Windows.Shapes.Rectangle()
            {
                Height = 1,
            };
            RectangleAskorBid.SetResourceReference(System.Windows.Shapes.Rectangle.FillProperty, Weldalio.UI.BrushKeys.InnerLight);
            
            DockPanel ask_CentralTopPanel = new DockPanel();
            ask_CentralTopPanel.AddChild(RectangleAskorBid, Dock.Top);
            ask_CentralTopPanel.AddChild(this.Money_Image2, Dock.Top);
            ask_CentralTopPanel.AddChild(Ask_lbl, Dock.Top);
            // Order matters here: the label column is docked left, the toggle icon right, and the
            // list box, as the last child under LastChildFill, takes the space between them.
            ask_panel.AddChild(ask_CentralTopPanel, Dock.Left);
            ask_panel.AddChild(ask_LeftImage, Dock.Right);
            ask_panel.AddChild(ask_list_box, Dock.Right);
            // ask_panel is added to Level2Dock before its analysis panel; after any toggle click
            // only one of the two is visible.
            Level2Dock.AddChild(ask_panel, Dock.Top);

            //ask右边隐藏起来的布局
            ShirinkPanel.LastChildFill = true;

            WeldalioIcon L2ASKShrinkImage = InitRightImage(ImageType.UpperRight);
            Shrink_LeftImage.Content = L2ASKShrinkImage;
            Shrink_LeftImage.Width = 20;
            Shrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            Shrink_LeftImage.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            Shrink_LeftImage.ToolTip = "涨停分析";
            Shrink_LeftImage.BorderThickness = new Thickness(0, 1, 0, 1);
            Shrink_LeftImage.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
            // Unlike the other three slides, this restore animation is a single instance created
            // here and reused, with From and To reset on every click. Its duration is 0.5 s, the
            // same as the others.
            DoubleAnimation TransShirkDoubleAnimation = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.5))

            };
            TranslateTransform transShrinkform = new TranslateTransform();
            // The restore slide moves ask_list_box itself, not the analysis stack.
            ask_list_box.RenderTransform = transShrinkform;
            // Clicking reverses the swap. The analysis panel is hidden and "FALSE" is stored,
            // ask_panel and its icon are shown again, and the list slides in from the left,
            // starting at minus its current ActualWidth. For example, a 260 px list moves from
            // −260 to 0.
            Shrink_LeftImage.MouseDown += (sender, e) =>
            {
                ShirinkPanel.Visibility = Visibility.Collapsed;
                IsAskShinkPanelVisible = false;

                personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "FALSE");
                ask_panel.Visibility = Visibility.Visible;
                ask_LeftImage.Visibility = Visibility.Visible;
                TransShirkDoubleAnimation.From = -ask_list_box.ActualWidth;
                TransShirkDoubleAnimation.To = 0;
                transShrinkform.BeginAnimation(TranslateTransform.XProperty, TransShirkDoubleAnimation);
                
            };
            Shrink_LeftImage.MouseEnter += (sender, e) =>
            {
                MouseEnter(L2ASKShrinkImage);
                

            };
            Shrink_LeftImage.MouseLeave += (sender, e) =>
            {
                MouseLeaves(L2ASKShrinkImage);
            };
            //右边布局加入menupanel
            DockPanel.SetDock(Shrink_LeftImage, Dock.Right);
            ShirinkPanel.Children.Add(Shrink_LeftImage);
            DockPanel.SetDock(bdAskMainStack, Dock.Left);
            ShirinkPanel.Children.Add(bdAskMainStack);
            Level2Dock.AddChild(ShirinkPanel, Dock.Top);

            // bid 买盘
            Label bid_lbl = new Label()
            {
                Content = "买\n盘",
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0, 0, 0, 1),
            };
            // As on the ask side, the bid list box is added last, so LastChildFill gives it the
            // width between the label and the icon.
            bid_panel.LastChildFill = true;

            // The bid analysis stack uses the same 110 px arrangement as the ask one, but it has
            // no surrounding border and its title row is a StackPanel rather than a DockPanel.
            StackPanel BidMainStackPanel = new StackPanel() { Name = "BidMainStackPanel", Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };
                var bidTopH = new StackPanel() { Height = 5 };
                BidMainStackPanel.Children.Add(bidTopH);
                var BidStackPanelAnalyseTitle = new StackPanel() { Height = 20 };
                var BidStackPanel1 = new StackPanel() { Height = 20 };
                var BidStackPanel2 = new StackPanel() { Height = 20 };
                var BidStackPanel3 = new StackPanel() { Height = 20 };
                var BidStackPanel4 = new StackPanel() { Height = 20 };
                var bidBottomH = new StackPanel() { Height = 5 };
                BidMainStackPanel.Children.Add(BidStackPanelAnalyseTitle);
                BidMainStackPanel.Children.Add(BidStackPanel1);
                BidMainStackPanel.Children.Add(BidStackPanel2);
                BidMainStackPanel.Children.Add(BidStackPanel3);
                BidMainStackPanel.Children.Add(BidStackPanel4);
                BidMainStackPanel.Children.Add(bidBottomH);
                var bid_title_lbl = new Label()
                {
                    Content = "跌停分析：",
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Padding = new Thickness(20, 1, 1, 1),
                    BorderThickness = new Thickness(0, 0, 0, 0),
                };

                // The bid title row has no info icon; its caption starts after a 20 px left
                // padding, with Bidlbl_First_Tip placed directly after it.
                StackPanel bidstack_3 = new StackPanel() { Orientation = Orientation.Horizontal };
                bidstack_3.Children.Add(bid_title_lbl);
                bidstack_3.Children.Add(this.Bidlbl_First_Tip);
                bid_title_lbl.SetFontSizeKey(FontKeys.Smaller);
                this.Bidlbl_First_Tip.SetForegroundKey(Weldalio.UI.BrushKeys.DataMacro);
                bid_title_lbl.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);

                BidStackPanelAnalyseTitle.Children.Add(bidstack_3);
                StackPanel bidSealAmountRow = new StackPanel() { Orientation = Orientation.Horizontal };
                // Bid rows use 20 px bullets with 1 px padding and leave the labels without a
                // fixed height; each row's height comes from its 20 px container panel.
                Label Bidlbl_Dot1 = new Label()
                {
                    Padding = new Thickness(1),
                    Content = "·",
                    Width = 20,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                };
                Label Bidthird_lbl = new Label()
                {
                    Padding = new Thickness(1),
                    Content = "当前封单金额：",
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                };
                Bidthird_lbl.SetFontSizeKey(FontKeys.Smaller);
                bidSealAmountRow.Children.Add(Bidlbl_Dot1);
                bidSealAmountRow.Children.Add(Bidthird_lbl);
                bidSealAmountRow.Children.Add(this.Bidlbl_second_Three_Tip);
                BidStackPanel1.Children.Add(bidSealAmountRow);

                StackPanel bidSealToVolumeRow = new StackPanel() { Orientation = Orientation.Horizontal };

                Label Bidlbl_Dot2 = new Label()
                {
                    Padding = new Thickness(1),
                    Content = "·",
                    Width = 20,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                };

                Label Bidforth_lbl = new Label()
                {
                    Padding = new Thickness(1),
                    Content = "封单占成交量：",
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                };
                Bidforth_lbl.SetFontSizeKey(FontKeys.Smaller);
                bidSealToVolumeRow.Children.Add(Bidlbl_Dot2);
                bidSealToVolumeRow.Children.Add(Bidforth_lbl);
                bidSealToVolumeRow.Children.Add(this.Bidlbl_third_Three_Tip);
                BidStackPanel2.Children.Add(bidSealToVolumeRow);

                StackPanel bidSealToFloatRow = new StackPanel() { Orientation = Orientation.Horizontal };
                Label Bidlbl_Dot3 = new Label()
                {
                    Padding = new Thickness(1),
                    Content = "·",
                    Width = 20,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                };

                Label Bidfifth_lbl = new Label()
                {
                    Padding = new Thickness(1),
                    Content = "封单占流通盘：",
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                };
                Bidfifth_lbl.SetFontSizeKey(FontKeys.Smaller);
                bidSealToFloatRow.Children.Add(Bidlbl_Dot3);
                bidSealToFloatRow.Children.Add(Bidfifth_lbl);
                bidSealToFloatRow.Children.Add(this.Bidlbl_Forth_Three_Tip);
                BidStackPanel3.Children.Add(bidSealToFloatRow);


                StackPanel bidLimitTurnoverRow = new StackPanel() { Orientation = Orientation.Horizontal };
                Label Bidlbl_Dot4 = new Label()
                {
                    Padding = new Thickness(1),
                    Content = "·",
                    Width = 20,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                };

                Label Bidfourth1_lbl = new Label()
                {
                    Padding = new Thickness(1),
                    Content = "跌停板成交金额：",
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                };
                Bidfourth1_lbl.SetFontSizeKey(FontKeys.Smaller);
                bidLimitTurnoverRow.Children.Add(Bidlbl_Dot4);
                bidLimitTurnoverRow.Children.Add(Bidfourth1_lbl);
                bidLimitTurnoverRow.Children.Add(this.Bidlbl_Fifth_Three_Tip);
                BidStackPanel4.Children.Add(bidLimitTurnoverRow);

            // The bid toggle icon is set up like the ask one, except that it draws no border.
            WeldalioIcon L2bidImage = InitRightImage(ImageType.LowerLeft);
            bid_LeftImage.Content = L2bidImage;
            bid_LeftImage.Width = 20;
            bid_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            bid_LeftImage.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            bid_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            bid_LeftImage.ToolTip = "跌停分析";
            bid_LeftImage.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
            TranslateTransform transformBidImage = new TranslateTransform();
            BidMainStackPanel.RenderTransform = transformBidImage;
            bid_LeftImage.MouseLeftButtonDown += (sender, e) =>
            {
                // The bid slide offset is the bid panel width minus its icon width, read before
                // bid_panel is collapsed; for example, 300 − 20 = 280 px, sliding to 0 over 500
                // ms.
                DoubleAnimation doubleAnimation = AnimationCacheHelper.GetDoubleAnimation(bid_panel.ActualWidth - bid_LeftImage.ActualWidth, 0, 500, false);
                // The height is set here, before the panel is shown, and set again by the
                // IsVisibleChanged handler below. Both use the ask list height minus 2 px; for
                // example, 200 px gives 198 px.
                BidShirinkPanel.Height = ask_list_box.ActualHeight - 2;
                //Bid右边布局处理
                bid_panel.Visibility = Visibility.Collapsed;
                BidShirinkPanel.Visibility = Visibility.Visible;
                IsBidShinkPanelVisible = true;
                personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "TRUE");
                transformBidImage.BeginAnimation(TranslateTransform.XProperty, doubleAnimation);

            };
            BidShirinkPanel.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    BidShirinkPanel.Height = ask_list_box.ActualHeight - 2;
                }
            };
            bid_LeftImage.MouseEnter += (sender, e) =>
            {
                MouseEnter(L2bidImage);

            };
            bid_LeftImage.MouseLeave += (sender, e) =>
            {
                MouseLeaves(L2bidImage);
            };

            bid_lbl.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
            // bid_lbl gets its text through set_ui_text, whereas Ask_lbl uses SetContentKey.
            bid_lbl.set_ui_text("BidAskBoard.BidOrder");
            bid_list_box = create_single_bid_ask_list_box(index_sorting.ascending, 10);
            bid_list_box.Name = "Bid_List_Box";


            // The bid list draws only left and bottom borders.
            bid_list_box.BorderThickness = new System.Windows.Thickness(1, 0, 0, 1);
            bid_list_box.MouseDoubleClick += (sender, e) =>
            {
                CurrentListBox = bid_list_box;
                QuickXiaDan("XD_MAICHU");
            };
            // This is the same template lookup as for the ask list, but it uses the separate
            // bidscroll_viewer field and its own Tag marker, so each side is marked independently.
            // Errors are logged under "Tab_Loaded".
            bid_list_box.Loaded += (sender, e) =>
            {
                try
                {
                    Border border = typeof(ListBox).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bid_list_box, new object[] { "Bd" }) as Border;
                    if (border != null && border.Child != null && bidscroll_viewer.Tag == null)
                    {
                        if (border.Child is ScrollViewer)
                        {
                            bidscroll_viewer = border.Child as ScrollViewer;
                            bidscroll_viewer.Tag = 1;
                            bidscroll_viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(string.Format("Tab_Loaded:{0}", ex.Message), true);
                }
            };
            // This mirrors the ask handler: while the ask list is hidden and the bid list is
            // shown, the ask analysis panel takes the bid list's new height directly, without the
            // 2 px that is added when the panel becomes visible.
            bid_list_box.SizeChanged += (sender, e) =>
            {
                if (bid_list_box.IsVisible && e.HeightChanged && !ask_list_box.IsVisible)
                {
                    ShirinkPanel.Height = e.NewSize.Height;
                }
            };
            bid_list_box.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
            // The bid label is docked left, the icon right, and the list is added last, so it
            // fills the middle.
            DockPanel.SetDock(bid_lbl, Dock.Left);
            bid_panel.Children.Add(bid_lbl);
            DockPanel.SetDock(bid_LeftImage, Dock.Right);
            bid_panel.Children.Add(bid_LeftImage);
            DockPanel.SetDock(bid_list_box, Dock.Right);
            bid_panel.Children.Add(bid_list_box);
            Level2Dock.AddChild(bid_panel, Dock.Top);


            BidShirinkPanel.LastChildFill = true;
            WeldalioIcon L2BidShrinkImage = InitRightImage(ImageType.LowerRight);

            BidShrink_LeftImage.Content = L2BidShrinkImage;
            BidShrink_LeftImage.Width = 20;

            BidShrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            BidShrink_LeftImage.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            BidShrink_LeftImage.ToolTip = "跌停分析";
            BidShrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            BidShrink_LeftImage.SetBorderBrushKey(Weldalio.UI.BrushKeys.InnerLight);
            // As on the ask side, the restore slide moves the list box itself, through its own
            // TranslateTransform.
            TranslateTransform transformBidImageShriink = new TranslateTransform();
            bid_list_box.RenderTransform = transformBidImageShriink;

            // Restores the bid list: the analysis panel is hidden, "FALSE" is stored under the bid
            // key, and the list slides from minus its width to 0 using an animation from
            // AnimationCacheHelper.
            BidShrink_LeftImage.MouseDown += (sender, e) =>
            {
                DoubleAnimation doubleAnimation = AnimationCacheHelper.GetDoubleAnimation(-bid_list_box.ActualWidth, 0, 500, false);
                BidShirinkPanel.Visibility = Visibility.Collapsed;
                IsBidShinkPanelVisible = false;

                personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "FALSE");
                bid_panel.Visibility = Visibility.Visible;
                bid_LeftImage.Visibility = Visibility.Visible;
                transformBidImageShriink.BeginAnimation(TranslateTransform.XProperty, doubleAnimation);
            };
            BidShrink_LeftImage.MouseEnter += (sender, e) =>
            {
                MouseEnter(L2BidShrinkImage);

            };
            BidShrink_LeftImage.MouseLeave += (sender, e) =>
            {
                MouseLeaves(L2BidShrinkImage);
            };
            DockPanel.SetDock(BidShrink_LeftImage, Dock.Right);
            BidShirinkPanel.Children.Add(BidShrink_LeftImage);
            DockPanel.SetDock(BidMainStackPanel, Dock.Left);
            BidShirinkPanel.Children.Add(BidMainStackPanel);
            Level2Dock.AddChild(BidShirinkPanel, Dock.Top);
            // The Level2Bidding widget starts collapsed and shares a single Grid cell with
            // Level2Dock, so when it is shown it is drawn over the depth area rather than beside
            // it.
            BiddingWidget = ModuleHost.CreateWidget(WidgetKeys.Level2Bidding);
            BiddingWidget.Visibility = Visibility.Collapsed;
            BiddingWidget.CastGroup = WidgetGroups.InLayout;
            Grid containerPanel = new Grid();
            containerPanel.Children.Add(this.Level2Dock);
            containerPanel.Children.Add(BiddingWidget);
            this.main_panel.Children.Add(containerPanel);
            //铆钉面板
            Widget bidboragWidget = create_board_Widget(new List<Field>() { QuoteFields.avg_buy_price, QuoteFields.all_buy_count });
            bid_security = bidboragWidget as INewSecuritySettable;
            this.main_panel.Children.Add(bidboragWidget);
        }
    }
}
