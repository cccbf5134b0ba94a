/*
 * Builds the board's default layout: a commission row, then for each side a quote list panel and a
 * summary panel of five caption rows, all appended to main_panel in that order. On each side the
 * list panel and the summary panel replace each other. A right-hand toggle collapses one panel,
 * shows the other, writes TRUE or FALSE to a settings key, and starts a half-second
 * TranslateTransform slide of the newly shown content. Each summary panel takes its height from
 * the other side's list box, both when it becomes visible and when that list box resizes. Handlers
 * read the list box fields only when events fire, so bid_list_box, which is created further down,
 * is already assigned when the ask-side handlers use it.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Theme = Weldalio.UI.Theme;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;
namespace Module.BidAskBoard
{
    public partial class BidAskBoardWidget : Widget, ISecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface, IResizeWidth, IWeekEventListenerNode
    {
        /// <summary>
        /// Must run only once per widget. Each call adds the shared panel fields (ask_panel,
        /// ShirinkPanel, bid_panel and others) to main_panel again, and WPF throws
        /// InvalidOperationException when an element that already has a logical parent is added a
        /// second time. The fields argument is used only to build the commission widget.
        /// </summary>
        private void InitLDefaultlayout(List<Field> fields)
        {
            
            // The same widget object is also kept as ISecuritySettable. The as-cast leaves
            // commision_security null if the widget does not implement that interface, so code
            // that uses it has to allow for null.
            commission_Widget = create_commision_Widget(fields);
            commision_security = commission_Widget as ISecuritySettable;

            #region Commission ratio
            // LastChildFill makes the last child added, commission_Widget, take the remaining
            // width, whatever Dock value it is given. The caption docks left. The two icons dock
            // right in the order they are added, so NormalDetialIconLab sits at the far right and
            // Money_Image sits just inside it.
            DockPanel mSellComissionDP = new DockPanel { LastChildFill = true };
        
            Label mLimitUpLL = new Label() { Padding = new Thickness(4, 0, 1, 0) };
            mLimitUpLL.SetContentKey("BidAskBoard.CommissionRatio");


            // This local is captured by the click handler below, so the menu is built on the first
            // click only and the same instance is reopened on later clicks.
            ContextMenu contextMenu = null;
            DockPanel.SetDock(NormalDetialIconLab, Dock.Right);
            DockPanel.SetDock(Money_Image, Dock.Right);

            NormalDetialIconLab.MouseLeftButtonDown += (sender, e) =>
            {
                if (contextMenu == null)
                {
                    contextMenu = CreateNormalContextMenu();
                    // Anchoring the menu to the icon with Bottom placement makes it open directly
                    // under the icon, not at the mouse position.
                    contextMenu.PlacementTarget = NormalDetialIconLab;
                    contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                }
                contextMenu.IsOpen = true;
                // Marking the event handled keeps the click from bubbling to the row's ancestors
                // once the menu is open.
                e.Handled = true;
            };

            mSellComissionDP.Children.Add(mLimitUpLL);
            mSellComissionDP.Children.Add(NormalDetialIconLab);
            mSellComissionDP.Children.Add(Money_Image);
            mSellComissionDP.Children.Add(commission_Widget);
            DockPanel.SetDock(mLimitUpLL, Dock.Left);
            DockPanel.SetDock(commission_Widget, Dock.Left);
            main_panel.Children.Add(mSellComissionDP);

            #endregion

            #region Ask list box
            #region ask list box title
            // With LastChildFill, ask_list_box, which is added last, fills the space between
            // Order_Star on the left and the toggle on the right.
            ask_panel.LastChildFill = true;
            //initlize title panel
            Label Order_Star = new Label()
            {
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0, 1, 0, 1),
            };

            Order_Star.SetContentKey("BidAskBoard.AskOrder");

            // The summary content is a vertical stack of five horizontal rows: a title row, then
            // four caption rows. Each caption row is a 20-wide bullet label, a literal caption and
            // a value label. The value labels (lbl_*_Three_Tip) are fields, not locals, so they
            // can be reached outside this method.
            StackPanel AskMainStackPanel = new StackPanel()
            {
                Name = "AskMainStack",
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Center
            };

            // The border draws only top and bottom lines, matching the top and bottom edges of the
            // ask list that this content replaces.
            Border AskMainBorder = new Border
            {
                Child = AskMainStackPanel,
                BorderThickness = new Thickness(0, 1, 0, 1),
            };
            AskMainBorder.SetBorderBrushKey("Brush.ContainerBorder");


            StackPanel AskSubStackPanel1 = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            StackPanel AskSubStackPanel2 = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            StackPanel AskSubStackPanel3 = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            StackPanel AskSubStackPanel4 = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            StackPanel AskSubStackPanel5 = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            AskMainStackPanel.Children.Add(AskSubStackPanel1);
            AskMainStackPanel.Children.Add(AskSubStackPanel2);
            AskMainStackPanel.Children.Add(AskSubStackPanel3);
            AskMainStackPanel.Children.Add(AskSubStackPanel4);
            AskMainStackPanel.Children.Add(AskSubStackPanel5);

            // A left padding of 20 lines the title text up with the 20-wide bullet column used by
            // the rows below.
            Label Title_lbl = new Label
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(20, 0, 1, 0),

            };

            Title_lbl.SetContentKey("BidAskBoard.LimitUpAnalysis");
            Title_lbl.SetFontSizeKey("FontSize.Smallest");

            StackPanel tittleStack = new StackPanel() { Orientation = Orientation.Horizontal };
            tittleStack.Children.Add(Title_lbl);

            // The tip label goes next to the title in the same horizontal stack and is given the
            // macro foreground brush below.
            tittleStack.Children.Add(lbl_First_Three_Tip);



            AskSubStackPanel1.Children.Add(tittleStack);

            lbl_First_Three_Tip.SetForegroundKey("Brush.Macro");


            Title_lbl.SetBorderBrushKey("Brush.ContainerBorder");


            StackPanel tipschenghaojineStack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };

            // The bullet is right-aligned inside a fixed 20-wide label with 4 units of right
            // padding, so it sits just before the caption in every row.
            Label tipschenghaojine_start = new Label
            {

                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 0, 4, 0),


            };
            tipschenghaojine_start.SetBorderBrushKey("Brush.ContainerBorder");

            Label tipschenghaojine = new Label
            {
                Content = "当前封单金额：",
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
            };
            tipschenghaojine_start.SetFontSizeKey("FontSize.Smallest");
            tipschenghaojine.SetFontSizeKey("FontSize.Smallest");

            tipschenghaojineStack.Children.Add(tipschenghaojine_start);
            tipschenghaojineStack.Children.Add(tipschenghaojine);
            tipschenghaojineStack.Children.Add(lbl_second_Three_Tip);

            AskSubStackPanel2.Children.Add(tipschenghaojineStack);


            StackPanel tipsjinlianganStack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };

            Label tipsjinlianganStart_lbl = new Label
            {
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 0, 4, 0),

            };

            tipsjinlianganStart_lbl.SetBorderBrushKey("Brush.ContainerBorder");

            Label tipsjinliangan = new Label
            {
                Content = "封单占成交量：",
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
            };

            tipsjinlianganStart_lbl.SetFontSizeKey("FontSize.Smallest");
            tipsjinliangan.SetFontSizeKey("FontSize.Smallest");
            tipsjinlianganStack.Children.Add(tipsjinlianganStart_lbl);
            tipsjinlianganStack.Children.Add(tipsjinliangan);
            tipsjinlianganStack.Children.Add(lbl_third_Three_Tip);

            AskSubStackPanel3.Children.Add(tipsjinlianganStack);



            StackPanel tipsFloatStackPanel = new StackPanel()//封单-流通盘
            {
                Orientation = Orientation.Horizontal
            };

            Label tipsFloatStart_lbl = new Label
            {
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 0, 4, 0),

            };

            tipsFloatStart_lbl.SetBorderBrushKey("Brush.ContainerBorder");

            Label tipsFloatEnd_lbl = new Label
            {
                Content = "封单占流通盘：",
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
            };

            tipsFloatStart_lbl.SetFontSizeKey("FontSize.Smallest");
            tipsFloatEnd_lbl.SetFontSizeKey("FontSize.Smallest");

            tipsFloatStackPanel.Children.Add(tipsFloatStart_lbl);
            tipsFloatStackPanel.Children.Add(tipsFloatEnd_lbl);
            tipsFloatStackPanel.Children.Add(lbl_Forth_Three_Tip);

            AskSubStackPanel4.Children.Add(tipsFloatStackPanel);

            // The last row is a DockPanel, not a StackPanel. LastChildFill defaults to true, so
            // lbl_Fifth_Three_Tip, added last, stretches over the rest of the row. tipsTotal_lbl
            // has no Dock set and therefore uses the default Left.
            DockPanel tipsTotalStackPanel = new DockPanel();


            

            Label tipsTotalStart_lbl = new Label
            {
                Content = ".",
                Width = 20,
                Padding = new Thickness(0, 0, 4, 0),
                HorizontalContentAlignment = HorizontalAlignment.Right,

            };

            DockPanel.SetDock(tipsTotalStart_lbl, Dock.Left);

            Label tipsTotal_lbl = new Label
            {
                Content = "涨停板成交金额：",
                Padding = new Thickness(1),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
            };

            tipsTotal_lbl.SetBorderBrushKey("Brush.ContainerBorder");
            lbl_Fifth_Three_Tip.SetBorderBrushKey("Brush.ContainerBorder");
            tipsTotalStart_lbl.SetFontSizeKey("FontSize.Smallest");
            tipsTotal_lbl.SetFontSizeKey("FontSize.Smallest");

            tipsTotalStackPanel.Children.Add(tipsTotalStart_lbl);
            tipsTotalStackPanel.Children.Add(tipsTotal_lbl);
            tipsTotalStackPanel.Children.Add(lbl_Fifth_Three_Tip);

            AskSubStackPanel5.Children.Add(tipsTotalStackPanel);


            // Each of the four toggles gets its own image from InitRightImage: UpperLeft here,
            // UpperRight on the ask summary, and LowerLeft and LowerRight on the bid side.
            Image askImage = InitRightImage(ImageType.UpperLeft);

            ask_LeftImage.Content = askImage;

            ask_LeftImage.Width = 20;
            ask_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            ask_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            ask_LeftImage.ToolTip = "涨停分析";
            ask_LeftImage.BorderThickness = new Thickness(0, 1, 0, 1);
            ask_LeftImage.SetBorderBrushKey("Brush.ContainerBorder");

            // The transform and the animation are created once and captured by the click handler,
            // so every click reuses them. BeginAnimation on the same property replaces a slide
            // that is still running instead of stacking a second one.
            TranslateTransform transform = new TranslateTransform();
            System.Windows.Media.Animation.DoubleAnimation TransDoubleAnimation = new System.Windows.Media.Animation.DoubleAnimation();
            TransDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));

            // The transform is on the stack inside AskMainBorder, so the border stays in place
            // while only the rows slide.
            AskMainStackPanel.RenderTransform = transform;
            // Clicking the toggle hides the ask list and shows the summary panel in its place. The
            // panel's contents slide in from the right, starting from an offset of the ask panel
            // width minus the toggle width and ending at 0.
            ask_LeftImage.MouseLeftButtonDown += (sender, e) =>
            {

                // Collapsing ask_panel frees its slot and ShirinkPanel is shown in its place. The
                // flag and the persisted TRUE value record that the summary is now the visible
                // side.
                ask_panel.Visibility = System.Windows.Visibility.Collapsed;
                ShirinkPanel.Visibility = System.Windows.Visibility.Visible;

                IsAskShinkPanelVisible = true;

                Weldalio.Sdk.personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "TRUE", true);

                // Widths are read when the click happens.
                TransDoubleAnimation.From = ask_panel.ActualWidth - ask_LeftImage.ActualWidth;
                TransDoubleAnimation.To = 0;

                // Example: with ask_panel 300 wide and the toggle 20 wide, X runs from 280 to 0
                // over half a second, so the rows glide in from the right edge.
                transform.BeginAnimation(TranslateTransform.XProperty, TransDoubleAnimation);
            };
       

            // Each time the ask summary becomes visible, its height is reset to the bid list
            // height plus 2. For example, a bid list 120 high gives 122. bid_list_box is assigned
            // later in this method, so this depends on the event firing after setup.
            ShirinkPanel.IsVisibleChanged += (sender, e) =>
            {
                var visibility = (bool)e.NewValue;
                if (visibility)
                {
                    ShirinkPanel.Height = bid_list_box.ActualHeight + 2;
                }
            };

            // Hover enter and leave pass this toggle's own image to MouseEnter and MouseLeaves.
            ask_LeftImage.MouseEnter += (sender, e) => MouseEnter(askImage);
            ask_LeftImage.MouseLeave += (sender, e) => MouseLeaves(askImage);


            Order_Star.SetBorderBrushKey("Brush.ContainerBorder");

            // The ask list is built with descending index sorting and a count of 5. The bid list
            // further down uses ascending sorting.
            ask_list_box = create_single_bid_ask_list_box(index_sorting.discending, 5);

            
            ask_list_box.Name = "testListBox";
            // A double-click on the ask list does nothing for ShanghaiStockB and ShenzhenStockB.
            // Otherwise it records this list in CurrentListBox before calling QuickXiaDan, so the
            // call can see which list was clicked. The call requires security to be set.
            ask_list_box.MouseDoubleClick += (sender, e) =>
            {
                if (security.Market != Markets.ShanghaiStockB && security.Market != Markets.ShenzhenStockB)
                {
                    CurrentListBox = ask_list_box;
                    QuickXiaDan("XD_MAIRU");
                }
            };

            ask_list_box.BorderThickness = new Thickness(1, 1, 0, 1);
            ask_list_box.SetBorderBrushKey("Brush.ContainerBorder");

            // Calls the protected GetTemplateChild through reflection to fetch the template part
            // named "Bd". Templates without that part, or with a part of another type, give null,
            // which the checks below skip. scroll_viewer must already hold an object, or reading
            // its Tag throws.
            ask_list_box.Loaded += (sender, e) =>
            {
                var border =
           typeof(ListBox).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance)
               .Invoke(ask_list_box, new object[] { "Bd" }) as Border;

                if (border != null)
                {
                    // A non-null Tag works as a once-only marker: Loaded can fire again when the
                    // list is re-attached, and the template ScrollViewer is captured only the
                    // first time.
                    if (border.Child != null && scroll_viewer.Tag == null)
                    {
                        if (border.Child is ScrollViewer)
                        {
                            scroll_viewer = border.Child as ScrollViewer;
                            scroll_viewer.Tag = 1;
                            // With horizontal scrolling disabled, the ScrollViewer limits its
                            // content to the viewport width instead of letting rows extend past
                            // it.
                            scroll_viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        }
                    }

                }
            };
            // While the bid list is hidden and the ask list is visible, the bid summary takes
            // exactly the ask list's new height. For example, 150 gives 150, not the 148 that its
            // own toggle and visibility handlers set.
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



            // DockPanel places children in the order they are added. The order label docks left
            // and the toggle docks right, and the list added last fills what is left.
            DockPanel.SetDock(Order_Star, Dock.Left);
            ask_panel.Children.Add(Order_Star);

            DockPanel.SetDock(ask_LeftImage, Dock.Right);
            ask_panel.Children.Add(ask_LeftImage);


            DockPanel.SetDock(ask_list_box, Dock.Right);
            ask_panel.Children.Add(ask_list_box);
            main_panel.Children.Add(ask_panel);

            #endregion


            #endregion

            #region ShrinkingAskPanel
            // In the ask summary, the toggle docks right and AskMainBorder, added last, fills the
            // remaining width.
            ShirinkPanel.LastChildFill = true;
            Image askTempImage = InitRightImage(ImageType.UpperRight);
            Shrink_LeftImage.Content = askTempImage;
            Shrink_LeftImage.Width = 20;
            Shrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            Shrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            Shrink_LeftImage.ToolTip = "涨停分析";
            Shrink_LeftImage.BorderThickness = new Thickness(0, 1, 0, 1);
            Shrink_LeftImage.SetBorderBrushKey("Brush.ContainerBorder");
           

            // This second animation drives ask_list_box's own transform, so restoring the list
            // slides the list itself. It is separate from the slide that runs on the summary
            // content.
            System.Windows.Media.Animation.DoubleAnimation TransShirkDoubleAnimation = new System.Windows.Media.Animation.DoubleAnimation();
            TransShirkDoubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));

            TranslateTransform transShrinkform = new TranslateTransform();
            ask_list_box.RenderTransform = transShrinkform;

            // Unlike the ask-side toggle, this handler uses MouseDown, so any mouse button
            // restores the list. It clears the flag, persists FALSE, and also forces ask_LeftImage
            // visible in case it was hidden.
            Shrink_LeftImage.MouseDown += (sender, e) =>
            {
                ShirinkPanel.Visibility = System.Windows.Visibility.Collapsed;
                IsAskShinkPanelVisible = false;

                Weldalio.Sdk.personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "FALSE", true);

                ask_panel.Visibility = System.Windows.Visibility.Visible;
                ask_LeftImage.Visibility = System.Windows.Visibility.Visible;
                // Starting at minus the list width slides the list in from the left. For example,
                // a list 260 wide moves from -260 to 0.
                TransShirkDoubleAnimation.From = -ask_list_box.ActualWidth;
                TransShirkDoubleAnimation.To = 0;

                transShrinkform.BeginAnimation(TranslateTransform.XProperty, TransShirkDoubleAnimation);
                
            };

            Shrink_LeftImage.MouseEnter += (sender, e) => MouseEnter(askTempImage);
            Shrink_LeftImage.MouseLeave += (sender, e) => MouseLeaves(askTempImage);

            DockPanel.SetDock(Shrink_LeftImage, Dock.Right);
            ShirinkPanel.Children.Add(Shrink_LeftImage);

            DockPanel.SetDock(AskMainBorder, Dock.Left);
            ShirinkPanel.Children.Add(AskMainBorder);

            main_panel.Children.Add(ShirinkPanel);
            #endregion

            #region Bid list box
            #region Bid list box title
            // With LastChildFill, bid_list_box fills the space between Bid_Order_Star and
            // bid_LeftImage.
            bid_panel.LastChildFill = true;

            //initlize title panel
            Label Bid_Order_Star = new Label()
            {
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0, 0, 0, 0),
            };

            Bid_Order_Star.SetContentKey("BidAskBoard.BidOrder");

            // The bid summary follows the ask summary's five-row structure. Its row containers are
            // default vertical StackPanels, each holding one horizontal row stack, and
            // BidMainStackPanel goes straight into BidShirinkPanel without a surrounding border.
            StackPanel BidMainStackPanel = new StackPanel()
            {
                Name = "BidMainStackPanel",
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Center
            };
            StackPanel Bid_subStackPanel1 = new StackPanel();
            StackPanel Bid_subStackPanel2 = new StackPanel();
            StackPanel Bid_subStackPanel3 = new StackPanel();
            StackPanel Bid_subStackPanel4 = new StackPanel();
            StackPanel Bid_subStackPanel5 = new StackPanel();



            BidMainStackPanel.Children.Add(Bid_subStackPanel1);
            BidMainStackPanel.Children.Add(Bid_subStackPanel2);
            BidMainStackPanel.Children.Add(Bid_subStackPanel3);
            BidMainStackPanel.Children.Add(Bid_subStackPanel4);
            BidMainStackPanel.Children.Add(Bid_subStackPanel5);


            Label Bid_Title_lbl = new Label
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(20, 0, 1, 0),
                BorderThickness = new Thickness(0, 0, 0, 0),
                Content = "跌停原因",
            };

            Bid_Title_lbl.SetContentKey("BidAskBoard.LimitDownAnalysis");

            StackPanel Title_lbl_StackPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };
            Title_lbl_StackPanel.Children.Add(Bid_Title_lbl);
            Title_lbl_StackPanel.Children.Add(Bidlbl_First_Tip);
            // The tip label next to the bid title uses the same macro foreground brush as its ask
            // counterpart.
            Bidlbl_First_Tip.SetForegroundKey("Brush.Macro");

            Bid_Title_lbl.SetFontSizeKey("FontSize.Smallest");
            Bid_Title_lbl.SetBorderBrushKey("Brush.ContainerBorder");
            Bid_subStackPanel1.Children.Add(Title_lbl_StackPanel);

            StackPanel tipsBidchenghaojineStack = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };
            // The bullet and caption labels repeat the ask-side pattern: a 20-wide right-aligned
            // bullet with 4 units of right padding, then a caption with no padding.
            Label BidchenghaojineStart_lbl = new Label
            {
                Padding = new Thickness(0, 0, 4, 0),

                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };

            Label Bidchenghaojine_lbl = new Label
            {
                Padding = new Thickness(0),
                Content = "当前封单金额：",
                HorizontalAlignment = HorizontalAlignment.Right

            };

            BidchenghaojineStart_lbl.SetFontSizeKey("FontSize.Smallest");
            Bidchenghaojine_lbl.SetFontSizeKey("FontSize.Smallest");

            tipsBidchenghaojineStack.Children.Add(BidchenghaojineStart_lbl);
            tipsBidchenghaojineStack.Children.Add(Bidchenghaojine_lbl);
            tipsBidchenghaojineStack.Children.Add(Bidlbl_second_Three_Tip);

            Bid_subStackPanel2.Children.Add(tipsBidchenghaojineStack);



            StackPanel tipsBidjinlianganStack = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };
            Label BidjinlianganStart_lbl = new Label
            {
                Padding = new Thickness(0, 0, 4, 0),

                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };

            Label Bidjinliangan_lbl = new Label
            {
                Padding = new Thickness(0),
                Content = "封单占成交量：",
                HorizontalAlignment = HorizontalAlignment.Right

            };
            BidjinlianganStart_lbl.SetFontSizeKey("FontSize.Smallest");
            Bidjinliangan_lbl.SetFontSizeKey("FontSize.Smallest");

            tipsBidjinlianganStack.Children.Add(BidjinlianganStart_lbl);
            tipsBidjinlianganStack.Children.Add(Bidjinliangan_lbl);
            tipsBidjinlianganStack.Children.Add(Bidlbl_third_Three_Tip);

            Bid_subStackPanel3.Children.Add(tipsBidjinlianganStack);


            StackPanel tipBidFloatStackPanel = new StackPanel//封单占流通盘
            {
                Orientation = Orientation.Horizontal
            };
            Label tipsBidFloatStart_lbl = new Label
            {
                Padding = new Thickness(0, 0, 4, 0),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,

            };

            Label tipsBidFloatEnd_lbl = new Label
            {
                Padding = new Thickness(0),
                Content = "封单占流通盘：",
                HorizontalAlignment = HorizontalAlignment.Right

            };

            tipsBidFloatStart_lbl.SetFontSizeKey("FontSize.Smallest");
            tipsBidFloatEnd_lbl.SetFontSizeKey("FontSize.Smallest");
            tipBidFloatStackPanel.Children.Add(tipsBidFloatStart_lbl);
            tipBidFloatStackPanel.Children.Add(tipsBidFloatEnd_lbl);
            tipBidFloatStackPanel.Children.Add(Bidlbl_Forth_Three_Tip);
            Bid_subStackPanel4.Children.Add(tipBidFloatStackPanel);

            StackPanel tipsBidTotalStackPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };
            Label tipsBidTotalStart_lbl = new Label
            {
                Padding = new Thickness(0, 0, 4, 0),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };

            Label tipsBidTotalEnd_lbl = new Label
            {
                Padding = new Thickness(0),
                Content = "跌停板成交金额：",
                HorizontalAlignment = HorizontalAlignment.Right
            };

            tipsBidTotalStart_lbl.SetFontSizeKey("FontSize.Smallest");
            tipsBidTotalEnd_lbl.SetFontSizeKey("FontSize.Smallest");

            tipsBidTotalStackPanel.Children.Add(tipsBidTotalStart_lbl);
            tipsBidTotalStackPanel.Children.Add(tipsBidTotalEnd_lbl);
            tipsBidTotalStackPanel.Children.Add(Bidlbl_Fifth_Three_Tip);
            Bid_subStackPanel5.Children.Add(tipsBidTotalStackPanel);

            // Unlike the ask toggle's literal tooltip, this tooltip is a resource reference to the
            // same key as the bid title, so it follows resource changes.
            Image image = InitRightImage(ImageType.LowerLeft);


            bid_LeftImage.Content = image;
            bid_LeftImage.Width = 20;
            bid_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            bid_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            bid_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            bid_LeftImage.SetResourceReference(ToolTipProperty, "BidAskBoard.LimitDownAnalysis");
            bid_LeftImage.SetBorderBrushKey("Brush.ContainerBorder");

            TranslateTransform transformBidImage = new TranslateTransform();
            System.Windows.Media.Animation.DoubleAnimation TransDoubleAnimationBidImage = new System.Windows.Media.Animation.DoubleAnimation();
            TransDoubleAnimationBidImage.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            // The transform sits on the bid summary rows themselves, since the bid summary has no
            // wrapping border.
            BidMainStackPanel.RenderTransform = transformBidImage;


            bid_LeftImage.MouseLeftButtonDown += (sender, e) =>
            {
                // The height is set before the panel is shown: the ask list height minus 2, so an
                // ask list 120 high gives 118. The IsVisibleChanged handler below applies the same
                // value again.
                BidShirinkPanel.Height = ask_list_box.ActualHeight - 2;

                bid_panel.Visibility = System.Windows.Visibility.Collapsed;
                BidShirinkPanel.Visibility = System.Windows.Visibility.Visible;

                IsBidShinkPanelVisible = true;
                Weldalio.Sdk.personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "TRUE", true);

                // The slide-in starts from the bid panel width minus the toggle width, as on the
                // ask side.
                TransDoubleAnimationBidImage.From = bid_panel.ActualWidth - bid_LeftImage.ActualWidth;
                TransDoubleAnimationBidImage.To = 0;

                // Example: with bid_panel 300 wide and the toggle 20 wide, the rows slide from X
                // 280 to 0 over half a second.
                transformBidImage.BeginAnimation(TranslateTransform.XProperty, TransDoubleAnimationBidImage);

            };

            // Every time the bid summary becomes visible, its height is recomputed as the ask list
            // height minus 2.
            BidShirinkPanel.IsVisibleChanged += (sender, e) =>
            {
                var visibility = (bool)e.NewValue;
                if (visibility)
                {
                    BidShirinkPanel.Height = ask_list_box.ActualHeight - 2;
                }
            };

            bid_LeftImage.MouseEnter += (sender, e) => MouseEnter(image);
            bid_LeftImage.MouseLeave += (sender, e) => MouseLeaves(image);
            #endregion

            Bid_Order_Star.SetBorderBrushKey("Brush.ContainerBorder");

            //initlize list content panel
            bid_list_box = create_single_bid_ask_list_box(index_sorting.ascending, 5);
            // The bid list was just built with ascending index sorting and a count of 5. It
            // replaces whatever bid_list_box held before, and the ask-side handlers read the new
            // value when they run.
            bid_list_box.Name = "Bid_List_Box";



            // Only a left border line is drawn, whereas the ask list has left, top and bottom
            // lines.
            bid_list_box.BorderThickness = new Thickness(1, 0, 0, 0);
            // A double-click follows the same market exclusion as the ask list, but records
            // bid_list_box and passes "XD_MAICHU".
            bid_list_box.MouseDoubleClick += (sender, e) =>
            {
                if (security.Market != Markets.ShanghaiStockB && security.Market != Markets.ShenzhenStockB)
                {
                    CurrentListBox = bid_list_box;
                    QuickXiaDan("XD_MAICHU");
                }
            };
            // This repeats the ask-side template capture into bidscroll_viewer, with its own Tag
            // marker. bidscroll_viewer must already be non-null here.
            bid_list_box.Loaded += (sender, e) =>
            {
                var border =
                typeof(ListBox).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(bid_list_box, new object[] { "Bd" }) as Border;

                if (border != null)
                {
                    if (border.Child != null && bidscroll_viewer.Tag == null)
                    {
                        if (border.Child is ScrollViewer)
                        {
                            bidscroll_viewer = border.Child as ScrollViewer;
                            bidscroll_viewer.Tag = 1;
                            bidscroll_viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        }
                    }

                }
            };

            // While the bid list is visible and the ask list is hidden, the ask summary takes the
            // bid list's new height exactly, without the plus 2 its visibility handler adds.
            bid_list_box.SizeChanged += (sender, e) =>
            {
                if (bid_list_box.IsVisible)
                {
                    if (e.HeightChanged)
                    {
                        if (!ask_list_box.IsVisible)
                        {
                            ShirinkPanel.Height = e.NewSize.Height;
                        }
                    }
                }
            };
            bid_list_box.SetBorderBrushKey("Brush.ContainerBorder");
            DockPanel.SetDock(Bid_Order_Star, Dock.Left);
            bid_panel.Children.Add(Bid_Order_Star);


            DockPanel.SetDock(bid_LeftImage, Dock.Right);
            bid_panel.Children.Add(bid_LeftImage);


            // The bid list, added last, fills between the order label and the toggle.
            DockPanel.SetDock(bid_list_box, Dock.Right);
            bid_panel.Children.Add(bid_list_box);
            main_panel.Children.Add(bid_panel);
            #endregion
            #region ShrinkingBidPanel
            // The bid summary gets a toggle on the right, and BidMainStackPanel, added last, fills
            // the rest.
            BidShirinkPanel.LastChildFill = true;
            Image tempImage = InitRightImage(ImageType.LowerRight);
            BidShrink_LeftImage.Content = tempImage;
            BidShrink_LeftImage.Width = 20;
            BidShrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            BidShrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            BidShrink_LeftImage.ToolTip = "跌停分析";
            BidShrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            BidShrink_LeftImage.SetBorderBrushKey("Brush.ContainerBorder");

            TranslateTransform transformBidImageShriink = new TranslateTransform();
            System.Windows.Media.Animation.DoubleAnimation TransDoubleAnimationBidImageShriink = new System.Windows.Media.Animation.DoubleAnimation();
            TransDoubleAnimationBidImageShriink.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            // This transform belongs to bid_list_box, so restoring the bid side slides the list
            // itself in.
            bid_list_box.RenderTransform = transformBidImageShriink;


            // Any mouse button restores the bid list: the summary is collapsed, the flag is
            // cleared, FALSE is persisted, and bid_panel and its toggle are shown.
            BidShrink_LeftImage.MouseDown += (sender, e) =>
            {
                BidShirinkPanel.Visibility = System.Windows.Visibility.Collapsed;
                IsBidShinkPanelVisible = false;

                Weldalio.Sdk.personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "FALSE", true);

                bid_panel.Visibility = System.Windows.Visibility.Visible;
                bid_LeftImage.Visibility = System.Windows.Visibility.Visible;
                // Starting at minus the bid list width slides the list in from the left. For
                // example, a list 240 wide moves from -240 to 0.
                TransDoubleAnimationBidImageShriink.From = -bid_list_box.ActualWidth;
                TransDoubleAnimationBidImageShriink.To = 0;

                transformBidImageShriink.BeginAnimation(TranslateTransform.XProperty, TransDoubleAnimationBidImageShriink);
            };

            BidShrink_LeftImage.MouseEnter += (sender, e) => MouseEnter(tempImage);
            BidShrink_LeftImage.MouseLeave += (sender, e) => MouseLeaves(tempImage);

            DockPanel.SetDock(BidShrink_LeftImage, Dock.Right);
            BidShirinkPanel.Children.Add(BidShrink_LeftImage);

            DockPanel.SetDock(BidMainStackPanel, Dock.Left);
            BidShirinkPanel.Children.Add(BidMainStackPanel);
            // Added last, the bid summary is the final child of main_panel, after bid_panel.
            main_panel.Children.Add(BidShirinkPanel);
            #endregion
        }
    }
}
