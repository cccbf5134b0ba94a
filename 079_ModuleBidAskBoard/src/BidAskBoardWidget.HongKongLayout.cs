/*
 * Builds the Hong Kong level-2 quote layout inside main_panel, stacking four parts in this order:
 * an ask row, ShirinkPanel, a bid row and a collapsible analysis panel (BidShirinkPanel).
 * InitHongKongLevel2Layout fills shared widget fields (ask_panel, bid_panel, both list boxes, both
 * scroll viewers, the tip labels and the image buttons) and attaches their event handlers.
 * Clicking the image on the bid row hides that row and slides the analysis panel in; clicking the
 * image on the analysis panel reverses this, and each toggle saves its state through
 * personal_center. SizeChanged and IsVisibleChanged handlers keep the panel that takes a hidden
 * row's place as tall as the visible list.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;

using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Media.Animation;


using Theme = Weldalio.UI.Theme;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;
namespace Module.BidAskBoard
{
    public partial class BidAskBoardWidget : Widget, IItemsCountSettable, ISetFields, ITradeInterface, ISecuritySettable, IResizeWidth, IWeekEventListenerNode
    {
        /// <summary>
        /// Appends ask_panel, ShirinkPanel, bid_panel and BidShirinkPanel to main_panel. These are
        /// shared fields, so a second call would try to add the same elements again, which WPF
        /// rejects for an element that already has a parent.
        /// </summary>
        public void InitHongKongLevel2Layout(List<Field> fields)
        {
            // Narrow 20-unit side caption for the ask list; the newline in its content stacks the
            // two characters vertically within that width.
            Label ask_title = new Label
                                {
                                    Content = "卖\n盘",
                                    Width = 20,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    HorizontalContentAlignment = HorizontalAlignment.Center,
                                    BorderThickness = new Thickness(0, 0, 0, 1)
                                };

            // With LastChildFill the last child added to ask_panel, the list box, takes all
            // remaining width even though it is docked right.
            ask_panel.LastChildFill = true;

            ask_title.SetBorderBrushKey("Brush.ContainerBorder");

        
                    // The ask and bid list boxes are built by the same helper with the same count
                    // and differ only in sort direction (descending here, ascending for bids).
                    ask_list_box = create_single_bid_ask_list_box(
                        index_sorting.discending, 10);

                    ask_list_box.Name = "testListBox";

                    // Double-clicking a row opens the quick order action unless
                    // security.Market.IsOneOfStockB() is true. CurrentListBox is set first so that
                    // QuickXiaDan can tell which box the click came from.
                    ask_list_box.MouseDoubleClick += (sender, e) => 
                    { 
                        if (!security.Market.IsOneOfStockB())
                        {
                            CurrentListBox = ask_list_box;
                            QuickXiaDan("XD_MAIRU"); 
                        }
                    };

                    // Left and bottom borders only; the bid list below uses a left border only, so
                    // the two boxes share a single line where they meet.
                    ask_list_box.BorderThickness = new Thickness(1, 0, 0, 1);

                    ask_list_box.SetBorderBrushKey("Brush.ContainerBorder");

                    // Loaded can fire more than once, for example after the control is
                    // re-parented. The Tag check makes the ScrollViewer capture run only once, and
                    // scroll_viewer must already point to a ScrollViewer when this runs, because
                    // its Tag is read before it is replaced.
                    ask_list_box.Loaded += (sender, e) =>
                    {
                        // GetTemplateChild is protected, so it is called through reflection to
                        // reach the template part named "Bd". The result is null if the template
                        // has no Border with that name, and the guard below then skips the work.
                        Border listbox_border = typeof(ListBox).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ask_list_box, new object[] { "Bd" }) as Border;

                        if (listbox_border != null && listbox_border.Child != null)
                        {
                            if (scroll_viewer.Tag == null && listbox_border.Child is ScrollViewer)
                            {
                                scroll_viewer = listbox_border.Child as ScrollViewer;

                                // Tag = 1 only marks the viewer as configured so that later Loaded
                                // events do nothing.
                                scroll_viewer.Tag = 1;

                                //disable only horizontal scroll bar.
                                scroll_viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                            }
                        }  
                    };

                    // When the bid list is hidden and the ask list is showing, BidShirinkPanel
                    // occupies the bid row's place, so its height follows the ask list's new
                    // height.
                    ask_list_box.SizeChanged += (sender, e) =>
                                                    {
                                                        if (!bid_list_box.IsVisible && ask_list_box.IsVisible)
                                                        {
                                                            if (e.HeightChanged)
                                                            {
                                                                BidShirinkPanel.Height = e.NewSize.Height;
                                                            }
                                                        }
                                                    };

                    // Title docks left and the list fills the rest, so each row reads as caption
                    // followed by quotes.
                    ask_title.SetValue(DockPanel.DockProperty, Dock.Left);
                    ask_panel.Children.Add(ask_title);
                    ask_list_box.SetValue(DockPanel.DockProperty, Dock.Right);

                    ask_panel.Children.Add(ask_list_box);

                    // Fixed order in main_panel: ask row, ShirinkPanel, bid row, then
                    // BidShirinkPanel, which is added at the end of the method.
                    main_panel.Children.Add(ask_panel);
                    main_panel.Children.Add(ShirinkPanel);

           

            #region hongkong first bid

            // Bid caption with no border and no Content; its text comes from the
            // BidAskBoard.BidOrder key set further down.
            Label bid_title = new Label
                                {
                                    Width = 20,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    HorizontalContentAlignment = HorizontalAlignment.Center,
                                    BorderThickness = new Thickness(0, 0, 0, 0)
                                    
                                };

            bid_panel.LastChildFill = true;

            // Content of the analysis panel: a 5-unit spacer, five 20-unit rows and a 5-unit
            // spacer, 5 + 5×20 + 5 = 110 units, centred vertically in BidShirinkPanel.
            StackPanel BidMainStackPanel = new StackPanel { Name = "BidMainStackPanel", Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };

            StackPanel BidEmptyStackPanelhead = new StackPanel { Height = 5 };
            StackPanel BidStackPanel = new StackPanel { Height = 20 };
            StackPanel BidStackPanelSecond = new StackPanel { Height = 20 };
            StackPanel BidStackPanelThree = new StackPanel { Height = 20 };
            StackPanel BidStackPanelFour = new StackPanel { Height = 20 };
            StackPanel BidStackPanelFive = new StackPanel { Height = 20 };

            StackPanel BidEmptyStackPanelBottom = new StackPanel { Height = 5 };

            BidMainStackPanel.Children.Add(BidEmptyStackPanelhead);
            BidMainStackPanel.Children.Add(BidStackPanel);
            BidMainStackPanel.Children.Add(BidStackPanelSecond);
            BidMainStackPanel.Children.Add(BidStackPanelThree);
            BidMainStackPanel.Children.Add(BidStackPanelFour);
            BidMainStackPanel.Children.Add(BidStackPanelFive);
            BidMainStackPanel.Children.Add(BidEmptyStackPanelBottom);

            // Header of the first analysis row; the literal Content is followed by SetContentKey
            // below, which supplies the text from the resource key.
            Label head_Label = new Label
                                    {
                                        Content = "跌停原因"
                                        ,VerticalAlignment = VerticalAlignment.Center,
                                        HorizontalAlignment = HorizontalAlignment.Stretch,
                                        Padding = new Thickness(20, 1, 1, 1),
                                        BorderThickness = new Thickness(0, 0, 0, 0)
                                    };


            StackPanel Bid_first_first_Three_Backup = new StackPanel { Orientation = Orientation.Horizontal };
            head_Label.SetContentKey("BidAskBoard.LimitDownAnalysis");
            Bid_first_first_Three_Backup.Children.Add(head_Label);
            // Bidlbl_First_Tip and the later Bidlbl_*_Tip labels are shared fields placed beside
            // fixed captions, so the quote-update code elsewhere can fill in values without
            // rebuilding this layout.
            Bid_first_first_Three_Backup.Children.Add(Bidlbl_First_Tip);
            Bidlbl_First_Tip.SetForegroundKey("Brush.Macro");
            head_Label.SetFontSizeKey("FontSize.Smallest");
            BidStackPanel.Children.Add(Bid_first_first_Three_Backup);

            head_Label.SetBorderBrushKey("Brush.ContainerBorder");

            StackPanel Bid_second_second_Three_Backup = new StackPanel { Orientation = Orientation.Horizontal };

            // Each of the four metric rows has the same three parts: a right-aligned bullet 20
            // units wide, a small-font caption and a value label, so the bullets line up with the
            // 20-unit title column.
            Label head_Label1 = new Label { Padding = new Thickness(1), Content = "·" ,Width = 20, HorizontalContentAlignment = HorizontalAlignment.Right };
            Label head_Label2 = new Label { Padding = new Thickness(1), Content = "当前封单金额：", HorizontalAlignment = HorizontalAlignment.Right };
            head_Label2.SetFontSizeKey("FontSize.Smallest");

            Bid_second_second_Three_Backup.Children.Add(head_Label1);
            Bid_second_second_Three_Backup.Children.Add(head_Label2);
            Bid_second_second_Three_Backup.Children.Add(Bidlbl_second_Three_Tip);
            BidStackPanelSecond.Children.Add(Bid_second_second_Three_Backup);

            StackPanel Bid_Forth_Second_Backup = new StackPanel { Orientation = Orientation.Horizontal };
            Label head_Label10 = new Label { Padding = new Thickness(1), Content = "·", Width = 20, HorizontalContentAlignment = HorizontalAlignment.Right };
            Label head_Label11 = new Label { Padding = new Thickness(1), Content = "封单占成交量：", HorizontalAlignment = HorizontalAlignment.Right };
            head_Label11.SetFontSizeKey("FontSize.Smallest");
            Bid_Forth_Second_Backup.Children.Add(head_Label10);
            Bid_Forth_Second_Backup.Children.Add(head_Label11);
            Bid_Forth_Second_Backup.Children.Add(Bidlbl_third_Three_Tip);
            BidStackPanelThree.Children.Add(Bid_Forth_Second_Backup);

            StackPanel Bid_Fifth_Second_Backup = new StackPanel { Orientation = Orientation.Horizontal };
            Label head_Label15 = new Label { Padding = new Thickness(1), Content = "·", Width = 20, HorizontalContentAlignment = HorizontalAlignment.Right };
            Label head_Label16 = new Label { Padding = new Thickness(1), Content = "封单占流通盘：", HorizontalAlignment = HorizontalAlignment.Right };
            head_Label16.SetFontSizeKey("FontSize.Smallest");
            Bid_Fifth_Second_Backup.Children.Add(head_Label15);
            Bid_Fifth_Second_Backup.Children.Add(head_Label16);
            Bid_Fifth_Second_Backup.Children.Add(Bidlbl_Forth_Three_Tip);
            BidStackPanelFour.Children.Add(Bid_Fifth_Second_Backup);
            
            StackPanel Bid_Sixth_Second_Backup = new StackPanel { Orientation = Orientation.Horizontal };
            Label head_Label12 = new Label { Padding = new Thickness(1), Content = "·", Width = 20, HorizontalContentAlignment = HorizontalAlignment.Right };
            Label head_Label13 = new Label { Padding = new Thickness(1), Content = "跌停板成交金额：", HorizontalAlignment = HorizontalAlignment.Right };
            head_Label13.SetFontSizeKey("FontSize.Smallest");
            Bid_Sixth_Second_Backup.Children.Add(head_Label12);
            Bid_Sixth_Second_Backup.Children.Add(head_Label13);
            Bid_Sixth_Second_Backup.Children.Add(Bidlbl_Fifth_Three_Tip);
            BidStackPanelFive.Children.Add(Bid_Sixth_Second_Backup);

            // The same image instance goes into the button and into the hover handlers further
            // down, so those handlers change the image the user sees.
            Image L2bidImage = InitRightImage(ImageType.LowerLeft);

            bid_LeftImage.Content = L2bidImage;

            bid_LeftImage.Width = 20;
            bid_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            bid_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            bid_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            bid_LeftImage.ToolTip = "跌停分析";
            bid_LeftImage.SetBorderBrushKey("Brush.ContainerBorder");
            // The transform is attached to BidMainStackPanel, not to the image button, so clicking
            // the button animates the contents of the analysis panel.
            TranslateTransform transformBidImage = new TranslateTransform(); 
            DoubleAnimation TransDoubleAnimationBidImage = new DoubleAnimation { Duration = new Duration(TimeSpan.FromSeconds(0.5))}; 
            BidMainStackPanel.RenderTransform = transformBidImage;
            bid_LeftImage.MouseLeftButtonDown += (sender, e) =>
                                                     {
                                                         #region
                                                         // Matches the ask list height minus 2 before showing
                                                         // the panel; for example, an ask list 202 units tall
                                                         // gives a 200-unit panel.
                                                         BidShirinkPanel.Height = ask_list_box.ActualHeight - 2;
                                                         bid_panel.Visibility = Visibility.Collapsed;
                                                         BidShirinkPanel.Visibility = Visibility.Visible;
                                                         IsBidShinkPanelVisible = true;

                                                         // Saves the collapsed state under this key; the
                                                         // final true argument is passed to personal_center's
                                                         // SetValue unchanged.
                                                         personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "TRUE", true);

                                                         // Slides the analysis contents in from the right.
                                                         // With ask_panel 300 wide and the button 20 wide, X
                                                         // moves from 280 to 0 in 0.5 s.
                                                         TransDoubleAnimationBidImage.From = ask_panel.ActualWidth - bid_LeftImage.ActualWidth;
                                                         TransDoubleAnimationBidImage.To = 0;
                                                         transformBidImage.BeginAnimation(TranslateTransform.XProperty, TransDoubleAnimationBidImage);
                                                         #endregion
                                                     };

            // Resets the height every time the panel becomes visible, not only after a click, so
            // the panel matches the ask list whichever path showed it.
            BidShirinkPanel.IsVisibleChanged += (sender, e) =>
                                                    {
                                                        if ((bool)(e.NewValue))
                                                        {
                                                            BidShirinkPanel.Height = ask_list_box.ActualHeight - 2;
                                                        }
                                                    };

            // Hover handlers call the widget's MouseEnter and MouseLeaves methods, passing in the
            // shared image.
            bid_LeftImage.MouseEnter += (sender, e) => MouseEnter(L2bidImage);
            bid_LeftImage.MouseLeave += (sender, e) => MouseLeaves(L2bidImage);

 

            bid_title.SetBorderBrushKey("Brush.ContainerBorder");

            // Sets the bid caption text from a resource key instead of a literal, unlike the ask
            // caption.
            bid_title.set_ui_text("BidAskBoard.BidOrder");

            bid_list_box = create_single_bid_ask_list_box(
                        index_sorting.ascending, 10);

            bid_list_box.Name = "Bid_List_Box";

            bid_list_box.BorderThickness = new Thickness(1, 0, 0, 0);

            // Same as the ask box, but with the other order code passed to QuickXiaDan.
            bid_list_box.MouseDoubleClick += (sender, e) =>
            {
                if (!security.Market.IsOneOfStockB())
                {
                    CurrentListBox = bid_list_box;
                    this.QuickXiaDan("XD_MAICHU");
                }
            };
   
            bid_list_box.Loaded += (sender, e) =>
            {
                Border listbox_border = typeof(ListBox).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bid_list_box, new object[] { "Bd" }) as Border;

                if (listbox_border != null && listbox_border.Child != null)
                {
                    // Same once-only capture as for the ask list, stored in the separate
                    // bidscroll_viewer field, which must also be non-null beforehand.
                    if (bidscroll_viewer.Tag == null && listbox_border.Child is ScrollViewer)
                    {
                        bidscroll_viewer = listbox_border.Child as ScrollViewer;

                        bidscroll_viewer.Tag = 1;

                        //disable only horizontal scroll bar.
                        bidscroll_viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    }
                }
            };

            // The reverse of the ask handler: when only the bid list is showing, ShirinkPanel
            // takes the bid list's height.
            bid_list_box.SizeChanged += (sender, e) =>
            {
                if (bid_list_box.IsVisible && (e.HeightChanged == true) && !ask_list_box.IsVisible)
                {
                    ShirinkPanel.Height = e.NewSize.Height;
                }
            };

            bid_list_box.SetBorderBrushKey("Brush.ContainerBorder");

            // Docking order gives caption on the left, then the image button at the far right, and
            // the list box, added last, filling the space between.
            bid_title.SetValue(DockPanel.DockProperty, Dock.Left);
            bid_panel.Children.Add(bid_title);
            bid_LeftImage.SetValue(DockPanel.DockProperty, Dock.Right);
            bid_panel.Children.Add(bid_LeftImage);
            bid_list_box.SetValue(DockPanel.DockProperty, Dock.Right);
            bid_panel.Children.Add(bid_list_box);


            main_panel.Children.Add(bid_panel);
           

        #endregion

            #region dragdrop_border_bid

            // The shrink image button is docked right and BidMainStackPanel, added last, fills the
            // rest of BidShirinkPanel.
            BidShirinkPanel.LastChildFill = true;

            // Uses ImageType.LowerRight, while the bid row button uses LowerLeft, so each of the
            // two buttons gets its own image from InitRightImage.
            Image L2BidShrinkImage = InitRightImage(ImageType.LowerRight);

            BidShrink_LeftImage.Content = L2BidShrinkImage;
            BidShrink_LeftImage.Width = 20;

            BidShrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            BidShrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            BidShrink_LeftImage.ToolTip = "跌停分析";

            BidShrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            BidShrink_LeftImage.SetBorderBrushKey("Brush.ContainerBorder");

            TranslateTransform transformBidImageShriink = new TranslateTransform(); 
            DoubleAnimation TransDoubleAnimationBidImageShriink = new DoubleAnimation { Duration = new Duration(TimeSpan.FromSeconds(0.5)) }; 
            // This transform moves the bid list itself, so restoring the bid row animates the list
            // and not the analysis contents.
            bid_list_box.RenderTransform = transformBidImageShriink;
            BidShrink_LeftImage.MouseDown += (sender, e) =>
                                                 {
                                                     #region

                                                     // Undoes the bid-row click in reverse: hides the
                                                     // analysis panel, clears the flag, saves FALSE under
                                                     // the same key, then shows the bid row and its image
                                                     // button.
                                                     BidShirinkPanel.Visibility = Visibility.Collapsed;
                                                     IsBidShinkPanelVisible = false;

                                                     personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "FALSE", true);

                                                     bid_panel.Visibility = Visibility.Visible;
                                                     bid_LeftImage.Visibility = Visibility.Visible;

                                                     // Slides the bid list in from the left by its own
                                                     // width; a list 250 wide moves X from -250 to 0 in
                                                     // 0.5 s.
                                                     TransDoubleAnimationBidImageShriink.From = -1 * bid_list_box.ActualWidth;
                                                     TransDoubleAnimationBidImageShriink.To = 0;
                                                     transformBidImageShriink.BeginAnimation(TranslateTransform.XProperty, TransDoubleAnimationBidImageShriink);

                                                     #endregion
                                                 };

            BidShrink_LeftImage.MouseEnter += (sender, e) => MouseEnter(L2BidShrinkImage);
            BidShrink_LeftImage.MouseLeave += (sender, e) => MouseLeaves(L2BidShrinkImage);

            BidShrink_LeftImage.SetValue(DockPanel.DockProperty, Dock.Right);
            BidShirinkPanel.Children.Add(BidShrink_LeftImage);

            // The Dock value has no effect on the last child because LastChildFill makes it fill
            // the space left of the button.
            BidMainStackPanel.SetValue(DockPanel.DockProperty, Dock.Left);

            BidShirinkPanel.Children.Add(BidMainStackPanel);

            // Added last, so the analysis panel comes after bid_panel in main_panel; only one of
            // the two is visible at a time because of the click handlers.
            main_panel.Children.Add(BidShirinkPanel);
     
        }

        #endregion

    }
}
