/*
 * Builds the Hong Kong level-2 bid/ask board by appending four children to main_panel in order:
 * the ask panel, ShirinkPanel, the bid panel and BidShirinkPanel. The ask and bid sides each pair
 * a side label with a list box. Double-clicking a list records it as CurrentListBox and calls
 * QuickXiaDan, and loading a list pulls out its template ScrollViewer. An image on the bid side
 * swaps the bid panel for a shrink panel of limit-down analysis rows, slides that content in and
 * saves the choice through personal_center. A second image inside the shrink panel reverses the
 * swap, and size and visibility handlers tie the shrink panels' heights to the visible list.
 */
namespace Battlefield.Standard.Widgets
{
    using Battlefield.Engine;

    using Weldalio.Core;
    using Weldalio.Core.Protocols;
    using Weldalio.Nano;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.UI;
    using Weldalio.UI.Controls;
    using Weldalio.Widgets;

    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using ImageType = Module.BidAskBoard.ImageType;

    public partial class BidAskBoardNewWidget : NewWidget
    {
        /// <summary>
        /// 初始化港股的买卖盘布局
        /// </summary>
        public void InitHongKongLevel2Layout(List<Weldalio.Core.Field> fields)
        {
            // Side caption for the ask rows; its bottom border of 1 matches the bottom border
            // given to ask_list_box below, so the two form one continuous line.
            Label LeftLabel = new Label()
            {
                Content = "卖\n盘",
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            // With LastChildFill on, the last child added (ask_list_box) takes all width left over
            // after LeftLabel, so its Dock.Right setting has no visible effect.
            ask_panel.LastChildFill = true;

            LeftLabel.SetContentKey("BidAskBoard.AskOrder");
            LeftLabel.SetBorderBrushKey(BrushKeys.InnerLight);
            // The ask list is built with index_sorting.discending; the bid list further down uses
            // ascending, and both pass the same 10.
            ask_list_box = create_single_bid_ask_list_box(index_sorting.discending, 10);
            ask_list_box.Name = "testListBox";
            // CurrentListBox is assigned first so that it already names this list when QuickXiaDan
            // runs; the bid list's handler does the same with its own argument.
            ask_list_box.MouseDoubleClick += (x, y) =>
            {
                CurrentListBox = ask_list_box;
                QuickXiaDan("XD_MAIRU");
            };
            ask_list_box.BorderThickness = new Thickness(1, 0, 0, 1);
            ask_list_box.SetBorderBrushKey(BrushKeys.InnerLight);
            ask_list_box.Loaded += delegate
            {
                try
                {
                    // GetTemplateChild is protected, so it is reached through reflection and
                    // invoked on ask_list_box to fetch the template part named "Bd"; the cast
                    // yields null if that part is missing or is not a Border.
                    var border = (typeof(ListBox).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance
                   | System.Reflection.BindingFlags.NonPublic))
                      .Invoke(ask_list_box, new object[] { "Bd" }) as Border;
                    // The Tag on the stored scroll viewer serves as a once-only marker: Loaded can
                    // fire again when the list re-enters the visual tree, and a non-null Tag skips
                    // the lookup on those later passes.
                    if (border != null && border.Child != null && scroll_viewer.Tag == null)
                    {
                        if (border.Child is ScrollViewer)
                        {
                            this.scroll_viewer = border.Child as ScrollViewer;
                            scroll_viewer.Tag = 1; 
                            // Turning off horizontal scrolling makes wide row content clip to the
                            // list width instead of showing a horizontal bar.
                            scroll_viewer.HorizontalScrollBarVisibility= ScrollBarVisibility.Disabled;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, such as reflection not finding the method or the template part,
                    // is logged with its message and the layout carries on without the stored
                    // scroll viewer.
                    Logger.Error(String.Format("ask_list_box Loaded:{0}", ex.Message), true);
                }
            };
            // Only while the ask list shows and the bid list does not (the bid side has been
            // swapped out) does BidShirinkPanel track the ask list's height; for example, a new
            // ask height of 220 sets BidShirinkPanel.Height to 220.
            ask_list_box.SizeChanged += delegate (object sender, SizeChangedEventArgs e)
            {
                if (!bid_list_box.IsVisible && ask_list_box.IsVisible && e.HeightChanged)
                {
                    BidShirinkPanel.Height = e.NewSize.Height;
                }
            };
            // Dock only takes effect for children of a DockPanel, so it is set before each child
            // is added to ask_panel.
            DockPanel.SetDock(LeftLabel, Dock.Left);
            ask_panel.Children.Add(LeftLabel);

            DockPanel.SetDock(ask_list_box, Dock.Right);
            ask_panel.Children.Add(ask_list_box);
            // The order of these Add calls fixes the vertical order: asks on top, then
            // ShirinkPanel, then the bid panel and, last, BidShirinkPanel.
            main_panel.Children.Add(ask_panel);
            main_panel.Children.Add(ShirinkPanel);
            Label RightLabel = new Label()
            {
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0, 0, 0, 0)
            };
            bid_panel.LastChildFill = true;
            // TipStackPanel stacks seven fixed-height rows, 5, 20, 20, 20, 20, 20 and 5, for 110
            // in total. The first and last rows stay empty as padding, and the five 20-high rows
            // hold a header and four figure lines; stackpanelEndBlank carries the last figure line
            // despite its name.
            StackPanel TipStackPanel = new StackPanel()
            {
                Name = "BidMainStackPanel",
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Center
            };
            StackPanel stackpanel = new StackPanel()
            {
                Height = 5
            };
            StackPanel stackpanel1 = new StackPanel()
            {
                Height = 20
            };
            StackPanel stackpanel2 = new StackPanel()
            {
                Height = 20
            };
            StackPanel stackpanel3 = new StackPanel()
            {
                Height = 20
            };
            StackPanel stackpanel4 = new StackPanel()
            {
                Height = 20
            };
            StackPanel stackpanelEndBlank = new StackPanel()
            {
                Height = 20
            };
            StackPanel stackpanelLastBlank = new StackPanel()
            {
                Height = 5
            };
            TipStackPanel.Children.Add(stackpanel);
            TipStackPanel.Children.Add(stackpanel1);
            TipStackPanel.Children.Add(stackpanel2);
            TipStackPanel.Children.Add(stackpanel3);
            TipStackPanel.Children.Add(stackpanel4);
            TipStackPanel.Children.Add(stackpanelEndBlank);
            TipStackPanel.Children.Add(stackpanelLastBlank);
            // The left padding of 20 matches the 20-wide bullet column in the rows below, so the
            // header text starts near where the captions do.
            Label BidFirst_Tip = new Label()
            {
                Content = "跌停分析：",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(20, 1, 1, 1),
                BorderThickness = new Thickness(0, 0, 0, 0)
            };
            StackPanel panel1 = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };
            panel1.Children.Add(BidFirst_Tip);
            // Bidlbl_First_Tip and the other Bidlbl_*_Three_Tip labels are fields of the class
            // rather than locals, so they stay reachable after this method returns; here they are
            // only placed and styled.
            panel1.Children.Add(Bidlbl_First_Tip);

            Bidlbl_First_Tip.SetForegroundKey(BrushKeys.DataMacro);
            BidFirst_Tip.SetFontSizeKey(FontKeys.Smaller);
            BidFirst_Tip.SetBorderBrushKey(BrushKeys.InnerLight);
            stackpanel1.Children.Add(panel1);


            StackPanel panel2 = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };
            // Each figure row is a horizontal StackPanel of a 20-wide right-aligned bullet, a
            // caption label in the smaller font and a value label field; the next three rows
            // repeat this pattern.
            Label icon1 = new Label()
            {
                Padding = new Thickness(1),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };


            Label Bidlbl_second_One_Tip = new Label()
            {
                Padding = new Thickness(1),
                Content = "当前封单金额：",
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Bidlbl_second_One_Tip.SetFontSizeKey(FontKeys.Smaller);
            panel2.Children.Add(icon1);
            panel2.Children.Add(Bidlbl_second_One_Tip);
            panel2.Children.Add(Bidlbl_second_Three_Tip);
            stackpanel2.Children.Add(panel2);


            StackPanel panel3 = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };
            Label icon2 = new Label()
            {
                Padding = new Thickness(1),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };


            Label Bidlbl_third_One_Tip = new Label()
            {
                Padding = new Thickness(1),
                Content = "封单占成交量：",
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Bidlbl_third_One_Tip.SetFontSizeKey(FontKeys.Smaller);
            panel3.Children.Add(icon2);
            panel3.Children.Add(Bidlbl_third_One_Tip);
            panel3.Children.Add(Bidlbl_third_Three_Tip);
            stackpanel3.Children.Add(panel3);

            StackPanel panel4 = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };
            Label icon3 = new Label()
            {
                Padding = new Thickness(1),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };


            Label Bidlbl_Forth_One_Tip = new Label()
            {
                Padding = new Thickness(1),
                Content = "封单占流通盘：",
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Bidlbl_Forth_One_Tip.SetFontSizeKey(FontKeys.Smaller);
            panel4.Children.Add(icon3);
            panel4.Children.Add(Bidlbl_Forth_One_Tip);
            panel4.Children.Add(Bidlbl_Forth_Three_Tip);
            stackpanel4.Children.Add(panel4);



            StackPanel panellast = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };
            Label icon4 = new Label()
            {
                Padding = new Thickness(1),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };

            Label Bidlbl_Fifth_One_Tip = new Label()
            {
                Padding = new Thickness(1),
                Content = "跌停板成交金额：",
                HorizontalAlignment = HorizontalAlignment.Right
            };
            Bidlbl_Fifth_One_Tip.SetFontSizeKey(FontKeys.Smaller);
            panellast.Children.Add(icon4);
            panellast.Children.Add(Bidlbl_Fifth_One_Tip);
            panellast.Children.Add(Bidlbl_Fifth_Three_Tip);
            stackpanelEndBlank.Children.Add(panellast);
            //买盘跌停分析的图标
            var L2bidImage = InitRightImage(ImageType.LowerLeft);
            bid_LeftImage.Content = L2bidImage;
            bid_LeftImage.Width = 20;
            bid_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            bid_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            bid_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            bid_LeftImage.ToolTip = "跌停分析";
            bid_LeftImage.SetBorderBrushKey(BrushKeys.InnerLight);
            //买盘动画变换
            var transformBidImage = new TranslateTransform();
            TipStackPanel.RenderTransform = transformBidImage;
            bid_LeftImage.MouseLeftButtonDown += delegate
            {
                // The slide starts one panel width away and ends at 0; for example, with ask_panel
                // 300 wide and the image 20 wide, TipStackPanel starts offset by 280 and moves to
                // 0, with the arguments 500 and false passed to the helper.
                var slideInAnimation =
                    AnimationCacheHelper.GetDoubleAnimation(
                                    ask_panel.ActualWidth - bid_LeftImage.ActualWidth, 0, 500, false);
                // The shrink panel takes the ask list's height minus 2; for example, an ask list
                // 202 high gives 200.
                BidShirinkPanel.Height = ask_list_box.ActualHeight - 2;
                // Hidden keeps bid_panel's layout space and makes bid_list_box.IsVisible false,
                // which is the condition the ask list's SizeChanged handler needs before it
                // resizes BidShirinkPanel.
                bid_panel.Visibility = Visibility.Hidden;
                BidShirinkPanel.Visibility = Visibility.Visible;
                IsBidShinkPanelVisible = true;
                // Stores the shown state under this key with "TRUE"; the shrink image's handler
                // writes "FALSE" under the same key.
                personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "TRUE", true);
                transformBidImage.BeginAnimation(TranslateTransform.XProperty, slideInAnimation);
            };
            // Repeats the height sizing whenever BidShirinkPanel becomes visible by any route, not
            // only through the click above, so it also matches the ask list when shown elsewhere.
            BidShirinkPanel.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
            {
                if ((bool)e.NewValue)
                {
                    BidShirinkPanel.Height = ask_list_box.ActualHeight - 2;
                }
            };
            // Hover enter and leave both go to the same icon instance that is displayed, keeping
            // its enter and leave effects paired.
            bid_LeftImage.MouseEnter += (sender, e) =>
            {
                MouseEnter(L2bidImage);
            };

            bid_LeftImage.MouseLeave += (sender, e) =>
            {
                MouseLeaves(L2bidImage);
            };
            RightLabel.SetBorderBrushKey(BrushKeys.InnerLight);
            RightLabel.set_ui_text("BidAskBoard.BidOrder");
            // Built the same way as the ask list but with ascending ordering; its left border of 1
            // and no bottom border differ from the ask list.
            bid_list_box = create_single_bid_ask_list_box(index_sorting.ascending, 10);
            bid_list_box.Name = "Bid_List_Box";
            bid_list_box.BorderThickness = new Thickness(1, 0, 0, 0);
            bid_list_box.MouseDoubleClick += (x, y) =>
            {
                CurrentListBox = bid_list_box;
                QuickXiaDan("XD_MAICHU");
            };

            // Same template lookup as for the ask list, storing the result in bidscroll_viewer and
            // using its Tag as the once-only marker.
            bid_list_box.Loaded += delegate
            {
                try
                {
                    var border = (typeof(ListBox).GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance
     | System.Reflection.BindingFlags.NonPublic))
        .Invoke(bid_list_box, new object[] { "Bd" }) as Border;
                    if (border != null && border.Child != null && bidscroll_viewer.Tag == null)
                    {
                        if (border.Child is ScrollViewer)
                        {
                            this.bidscroll_viewer = border.Child as ScrollViewer;
                            this.bidscroll_viewer.Tag = 1;
                            //关闭横向滚动条
                            this.bidscroll_viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(String.Format("bid_list_box_Loaded:{0}", ex.Message), true);
                }
            };
            // Mirror of the ask handler: while the bid list shows and the ask list does not,
            // ShirinkPanel follows the bid list's new height.
            bid_list_box.SizeChanged += delegate (object sender, SizeChangedEventArgs e)
            {
                if (bid_list_box.IsVisible && e.HeightChanged && !ask_list_box.IsVisible)
                {
                    ShirinkPanel.Height = e.NewSize.Height;
                }
            };
            bid_list_box.SetBorderBrushKey(BrushKeys.InnerLight);
            DockPanel.SetDock(RightLabel, Dock.Left);
            bid_panel.Children.Add(RightLabel);

            // bid_LeftImage is docked right before bid_list_box is added, so the image keeps the
            // right edge and the list, added last, fills the space between RightLabel and the
            // image.
            DockPanel.SetDock(bid_LeftImage, Dock.Right);
            bid_panel.Children.Add(bid_LeftImage);
            DockPanel.SetDock(bid_list_box, Dock.Right);
            bid_panel.Children.Add(bid_list_box);
            main_panel.Children.Add(bid_panel);
            // TipStackPanel is added after BidShrink_LeftImage, so with LastChildFill it fills
            // everything left of the image.
            BidShirinkPanel.LastChildFill = true;
            WeldalioIcon L2BidShrinkImage = InitRightImage(ImageType.LowerRight);
            BidShrink_LeftImage.Content = L2BidShrinkImage;
            BidShrink_LeftImage.Width = 20;
            BidShrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            BidShrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            BidShrink_LeftImage.ToolTip = "跌停分析";
            BidShrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            BidShrink_LeftImage.SetBorderBrushKey(BrushKeys.InnerLight);
            // This transform sits on bid_list_box, so the return animation slides the restored
            // list rather than the analysis rows.
            var transformBidImageShriink = new TranslateTransform();
            bid_list_box.RenderTransform = transformBidImageShriink;
            //收缩后的动画
            BidShrink_LeftImage.MouseDown += delegate
            {
                // The list starts one list width to the left and slides to 0; for example, a list
                // 260 wide starts at -260.
                var animPanelShrink
                    = AnimationCacheHelper.GetDoubleAnimation(
                                                - bid_list_box.ActualWidth, 0,
                                                    500, false);
                // Reverses the show handler: hide the shrink panel, clear the flag, save "FALSE",
                // then show the bid panel again.
                BidShirinkPanel.Visibility = Visibility.Hidden;
                IsBidShinkPanelVisible = false;
                personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "FALSE", true);
                bid_panel.Visibility = Visibility.Visible;
                // The image is made visible explicitly so the bid panel always comes back with its
                // toggle in place.
                bid_LeftImage.Visibility = Visibility.Visible;
                transformBidImageShriink.BeginAnimation(TranslateTransform.XProperty, animPanelShrink);
            };
            BidShrink_LeftImage.MouseEnter += (sender, e) =>
            {
                MouseEnter(L2BidShrinkImage);
            };
            BidShrink_LeftImage.MouseLeave += (sender, e) =>
            {
                MouseLeaves(L2BidShrinkImage);
            };
            // Docked right and added before TipStackPanel, so the image keeps the right edge of
            // the shrink panel.
            DockPanel.SetDock(BidShrink_LeftImage, Dock.Right);
            BidShirinkPanel.Children.Add(BidShrink_LeftImage);
            DockPanel.SetDock(TipStackPanel, Dock.Left);
            BidShirinkPanel.Children.Add(TipStackPanel);
            // Added last, so BidShirinkPanel sits below the bid panel in main_panel.
            main_panel.Children.Add(BidShirinkPanel);
        }
    }
}
