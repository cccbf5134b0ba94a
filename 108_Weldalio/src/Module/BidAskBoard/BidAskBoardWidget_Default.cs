/*
 * Builds the default layout of the bid/ask board once, appending five blocks to main_panel in
 * order: a commission row, the ask panel, the ask-side analysis panel (ShirinkPanel), the bid
 * panel, and the bid-side analysis panel (BidShirinkPanel). Each side has a five-row list box and
 * an analysis panel that replace each other. Clicking a side's toggle image hides one of the pair,
 * shows the other, slides the newly shown content in with a TranslateTransform, and saves the
 * choice as "TRUE" or "FALSE" through personal_center. Size and visibility handlers copy list box
 * heights onto the opposite side's analysis panel so both halves line up. Double-clicking a list
 * box calls QuickXiaDan unless the security's market or CDR flag rules it out.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel.Composition;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using System.Windows.Shapes;
using Req = Weldalio.Golden.Req;
using Weldalio.Core;
using System.Windows.Threading;
using WeldalioLan = Weldalio.Sdk.WeldalioLanguage;
using System.Windows.Media.Animation;
using Weldalio.UI;
namespace Module.BidAskBoard
{
    partial class BidAskBoardWidget
    {
        /// <summary>
        /// Expects the shared fields it fills or attaches handlers to (main_panel, ask_panel,
        /// bid_panel, both shrink panels, the toggle images and the tip labels) to exist already.
        /// It should run only once per widget, because WPF throws when an element that already has
        /// a parent is added to another panel.
        /// </summary>
        private void InitLDefaultlayout(List<Field> fields)
        {
            // The commission widget is built from the supplied fields; the `as` cast leaves
            // commision_security null if that widget does not implement ISecuritySettable.
            commission_Widget = create_commision_Widget(fields);
            commision_security = commission_Widget as ISecuritySettable;
            // LastChildFill is false so the commission widget, added last, keeps its natural width
            // instead of stretching across the row.
            var _first_Line_DockPanel = new DockPanel() { LastChildFill = false, };
            var _commission_ratio_label = new Label()
            {
                Padding = new Thickness(4, 0, 1, 0),
            };
            _commission_ratio_label.SetContentKey("BidAskBoard.CommissionRatio");
            // The lambda below captures this local, so the menu is built on the first click and
            // the same instance is reused on later clicks.
            ContextMenu _normalContextMenu = null;


            NormalDetialIconLab.MouseLeftButtonDown += (sender, e) =>
            {
                if (_normalContextMenu == null)
                {
                    _normalContextMenu = CreateNormalContextMenu();

                    // Placement is set only when the menu is created, because the reused instance
                    // keeps these settings.
                    _normalContextMenu.PlacementTarget = NormalDetialIconLab;
                    _normalContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;

                }
                _normalContextMenu.IsOpen = true;
                // Marking the event handled stops the click from bubbling to parent elements after
                // the menu opens.
                e.Handled = true;

            };


            // Dock order matters: the label goes left, the icon right, and the commission widget
            // then fills the space after the label.
            _first_Line_DockPanel.AddChild(_commission_ratio_label, Dock.Left);
            _first_Line_DockPanel.AddChild(NormalDetialIconLab, Dock.Right);
            _first_Line_DockPanel.AddChild(commission_Widget, Dock.Left);
            main_panel.Children.Add(_first_Line_DockPanel);
            // With LastChildFill true, ask_list_box (the last child added to ask_panel below)
            // takes whatever width the title and images leave.
            ask_panel.LastChildFill = true;
            //卖出盘口占位 
            ask_title = new Label
            {
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
            BorderThickness = new Thickness(0, 0, 0, 1),
            };
            ask_title.SetContentKey("BidAskBoard.AskOrder");
            // This vertical stack holds the limit-up analysis rows. It is placed in ShirinkPanel,
            // not in ask_panel, and is the element that slides in when the ask side collapses.
            StackPanel _ask_main_stackpanel = new StackPanel()
            {
                Name = "AskMainStack",
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Center,
            };

            var _BorderContent = new Border
            {
                Child = _ask_main_stackpanel,
                BorderThickness=new Thickness(0,1,0,1),
            };
            // The border brush is a resource key, so the colour follows theme changes rather than
            // being fixed at build time.
            _BorderContent.SetBorderBrushKey(BrushKeys.ContainerBorder);
            


            var _stackpanel1 = new StackPanel()
            {
                Orientation=Orientation.Horizontal
            };
            var _stackpanel2 = new StackPanel()
            {
                      Orientation=Orientation.Horizontal
            };
            var _stackpanel3 = new StackPanel()
            {
                      Orientation=Orientation.Horizontal
            };
            var _stackpanel4 = new StackPanel()
            {
                    Orientation=Orientation.Horizontal
            };

            // The fifth row holds the limit-up turnover line; it uses a DockPanel inside, unlike
            // the four rows above it.
            var _stackTimeTip = new StackPanel()
            {
                Orientation=Orientation.Horizontal
            };


             // Adding the five rows in this order sets their top-to-bottom order in the analysis
             // panel.
             _ask_main_stackpanel.Children.Add(_stackpanel1);
            _ask_main_stackpanel.Children.Add(_stackpanel2);
            _ask_main_stackpanel.Children.Add(_stackpanel3);
            _ask_main_stackpanel.Children.Add(_stackpanel4);
            _ask_main_stackpanel.Children.Add(_stackTimeTip);
            //第一部分占位符
            var _limit_Analyze_Label = new Label()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(20, 0, 1, 0),
                Content = "涨停分析：",
            };
            // Analysis captions use the smallest font key so the five rows fit in roughly the
            // height of the five-row list box they replace.
            _limit_Analyze_Label.SetFontSizeKey(FontKeys.Smallest);
            // Row one pairs the static caption with lbl_First_Three_Tip, a field label whose text
            // is set outside this method.
            StackPanel FirstTipPanel = new StackPanel() { Orientation = Orientation.Horizontal};
            FirstTipPanel.Children.Add(_limit_Analyze_Label);
            FirstTipPanel.Children.Add(lbl_First_Three_Tip);
            _stackpanel1.Children.Add(FirstTipPanel);
            lbl_First_Three_Tip.SetForegroundKey(BrushKeys.DataMacro);
            _limit_Analyze_Label.SetBorderBrushKey(BrushKeys.ContainerBorder);

            // Rows two to four share one pattern: a 20 px bullet label right-aligned with 4 px
            // right padding, a caption, then a field label holding the value.
            StackPanel _Limit_Money = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            var _limit_label_2 = new Label()
            {
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding=new Thickness(0,0,4,0),
            };
            _limit_label_2.SetBorderBrushKey(BrushKeys.ContainerBorder);
            var _Limit_Label_3 = new Label()
            {
                Content = "当前封单金额：",
                HorizontalAlignment = HorizontalAlignment.Right,
                 Padding = ThickNessHelper.zero,
                VerticalAlignment = VerticalAlignment.Center
            };

            _limit_label_2.SetFontSizeKey(FontKeys.Smallest);
            _Limit_Label_3.SetFontSizeKey(FontKeys.Smallest);
            _Limit_Money.Children.Add(_limit_label_2);
            _Limit_Money.Children.Add(_Limit_Label_3);
            // lbl_second_Three_Tip is the value slot for the sealed-order amount caption; it is a
            // field, so other code can update it after layout.
            _Limit_Money.Children.Add(lbl_second_Three_Tip);
            _stackpanel2.Children.Add(_Limit_Money);

            // Third row: the caption for sealed orders as a share of traded volume, followed by
            // lbl_third_Three_Tip.
            StackPanel _Limit_Thrid = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            var _limit_label_4 = new Label()
            {

                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 0, 4, 0),
            };
            _limit_label_4.SetBorderBrushKey(BrushKeys.ContainerBorder);
            var _Limit_label_5 = new Label()
            {
                Content = "封单占成交量：",
                  Padding = ThickNessHelper.zero,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };
            _limit_label_4.SetFontSizeKey(FontKeys.Smallest);
            _Limit_label_5.SetFontSizeKey(FontKeys.Smallest);


            _Limit_Thrid.Children.Add(_limit_label_4);
            _Limit_Thrid.Children.Add(_Limit_label_5);
            _Limit_Thrid.Children.Add(lbl_third_Three_Tip);
            _stackpanel3.Children.Add(_Limit_Thrid);

            // Fourth row: the caption for sealed orders as a share of tradable shares, followed by
            // lbl_Forth_Three_Tip.
            StackPanel _Limit_Four = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            var _limit_lable_6 = new Label()
            {
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(0, 0, 4, 0),
                
            };
            _limit_lable_6.SetBorderBrushKey(BrushKeys.ContainerBorder);
            var _limit_label_7 = new Label()
            {
                Content = "封单占流通盘：",
                  Padding = ThickNessHelper.zero,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };
            _limit_lable_6.SetFontSizeKey(FontKeys.Smallest);
            _limit_label_7.SetFontSizeKey(FontKeys.Smallest);


            _Limit_Four.Children.Add(_limit_lable_6);
            _Limit_Four.Children.Add(_limit_label_7);
            _Limit_Four.Children.Add(lbl_Forth_Three_Tip);
            _stackpanel4.Children.Add(_Limit_Four);

            DockPanel _Limit_TimeTip = new DockPanel();


            var _label_8 = new Label()
            {
                Content = ".",
                Width = 20,
                Padding = new Thickness(0, 0, 4, 0),
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };
            // The dock is set before the label is added, so the bullet stays at the left edge of
            // the fifth row's DockPanel.
            DockPanel.SetDock(_label_8, Dock.Left);

            _label_8.SetFontSizeKey(FontKeys.Smallest);
            lbl_Fifth_Three_Tip.SetBorderBrushKey(BrushKeys.ContainerBorder);
            var _Limit_TimeLabel = new Label()
            {
                Content = "涨停板成交金额：",
                Padding =new Thickness(1),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
            };

            _Limit_TimeLabel.SetFontSizeKey(FontKeys.Smallest);
            _Limit_TimeLabel.SetBorderBrushKey(BrushKeys.ContainerBorder);
      
            _Limit_TimeTip.Children.Add(_label_8);
            _Limit_TimeTip.Children.Add(_Limit_TimeLabel);
            // Added last to a DockPanel with the default LastChildFill, lbl_Fifth_Three_Tip fills
            // the rest of the fifth row.
            _Limit_TimeTip.Children.Add(lbl_Fifth_Three_Tip);
            _stackTimeTip.Children.Add(_Limit_TimeTip);
            
            #region 卖出收起面板

            // The ask panel's toggle shows the UpperLeft image variant; the collapsed panel's
            // toggle below uses UpperRight, so the icon differs between the two states.
            var askImage = InitRightImage(ImageType.UpperLeft);
            ask_LeftImage.Content = askImage;
            ask_LeftImage.Width = 20;
            ask_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            ask_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            ask_LeftImage.ToolTip = "涨停分析";
            ask_LeftImage.BorderThickness = new Thickness(0, 1, 0, 1);
            ask_LeftImage.SetBorderBrushKey(BrushKeys.ContainerBorder);
            // The transform is shared with the click handler below, which animates its X offset;
            // assigning it here makes the animation move the analysis stack.
            TranslateTransform transform = new TranslateTransform();
            _ask_main_stackpanel.RenderTransform = transform;

            ask_LeftImage.MouseLeftButtonDown += (sender, e) =>
                {
                    // The start offset is bid_panel width minus toggle width. For example, 300 and
                    // 20 give 280, so the analysis stack starts near the right edge and slides to
                    // 0.
                    DoubleAnimation trans_animation = AnimationCacheHelper.GetDoubleAnimation(bid_panel.ActualWidth - ask_LeftImage.ActualWidth,0, 500);

                    // Hidden, not Collapsed, is used to swap ask_panel for ShirinkPanel;
                    // IsAskShinkPanelVisible and the saved "TRUE" record that the analysis view is
                    // showing.
                    ask_panel.Visibility = Visibility.Hidden;
                    ShirinkPanel.Visibility = Visibility.Visible;
                    IsAskShinkPanelVisible = true;
                    personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "TRUE", true);
                    // The animation starts only after ShirinkPanel is visible, so the slide
                    // happens on screen.
                    transform.BeginAnimation(TranslateTransform.XProperty, trans_animation);

                };


            ShirinkPanel.IsVisibleChanged += (sender, e) =>
                {

                    // The height is refreshed on every change to visible, because the bid list box
                    // may have resized while the panel was hidden.
                    if ((bool)e.NewValue == true)
                    {


                        // The +2 matches the 1 px top and bottom borders the ask list box has and
                        // the bid list box lacks, so the analysis panel lines up with the list it
                        // replaces.
                        ShirinkPanel.Height = bid_list_box.ActualHeight + 2;

                    }
                };
            ask_LeftImage.MouseEnter += (sender, e) =>
                {


                    // Hover handlers pass the image instance built for this toggle, so each toggle
                    // changes only its own icon.
                    MouseEnter(askImage);
                };
            ask_LeftImage.MouseLeave += (sender, e) =>
                {


                    MouseLeaves(askImage);


                };

            #endregion
            ask_title.SetBorderBrushKey(BrushKeys.ContainerBorder);


            // The ask side uses descending ordering and the bid side ascending, each with 5 rows;
            // both go through the same factory.
            ask_list_box = create_single_bid_ask_list_box(index_sorting.discending, 5);
            ask_list_box.Name = "testListBox";


            ask_list_box.MouseDoubleClick += (sender, e) =>
            {
                // Double-clicks do nothing for Shanghai and Shenzhen B-share markets.
                if (security.Market == Weldalio.Core.Markets.ShanghaiStockB || security.Market == Weldalio.Core.Markets.ShenzhenStockB)
                {
                    return;
                }
                // For other securities, QuickXiaDan runs only when IsShanghaiCDR is false;
                // CurrentListBox is set first so the call knows which list was clicked.
                if (!security.IsShanghaiCDR)
                {
                    CurrentListBox = ask_list_box;
                    QuickXiaDan("XD_MAIRU");
                }
            };

            // The ask list has left, top and bottom borders but no right one; its height therefore
            // includes 2 px of border, which the ±2 height offsets elsewhere in this method
            // account for.
            ask_list_box.BorderThickness = new Thickness(1, 1, 0, 1);

            ask_list_box.SetBorderBrushKey(BrushKeys.ContainerBorder);
            ask_list_box.Loaded += new RoutedEventHandler((sender, e) =>
            {

                // GetTemplateChild is protected, so it is reached through reflection to fetch the
                // template part named "Bd" once the list box is loaded and its template applied.
                var _border = ask_list_box.GetType().GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).
                   Invoke(ask_list_box, new object[] { "Bd" }) as Border;

                // The null checks cover a template without a "Bd" Border or a Border with no
                // child; the Tag check lets the swap happen only while the current scroll_viewer
                // has no Tag.
                if (_border != null && _border.Child != null && scroll_viewer.Tag == null)
                {
                    if (_border.Child is ScrollViewer)
                    {
                        scroll_viewer = _border.Child as ScrollViewer;
                        // Setting Tag to 1 marks the captured viewer, so later Loaded events (for
                        // example after re-templating or re-parenting) skip this block.
                        scroll_viewer.Tag = 1;
                        // Turning off horizontal scrolling keeps rows inside the list box width.
                        scroll_viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    }


                }
             
            });


            ask_list_box.SizeChanged += (sender, e) => 
            {
                // The ask list height is copied only when the ask list is visible and the bid list
                // is hidden, that is, while the bid side shows its analysis panel.
                if (!bid_list_box.IsVisible&&e.HeightChanged&&ask_list_box.IsVisible)
                {
                    BidShirinkPanel.Height = e.NewSize.Height;
                }

            };
            // A 1 px rectangle at the top of the title column, filled from the Border brush key,
            // draws a divider above the money image and the ask title.
            Rectangle _rectangle = new Rectangle() { Height = 1,};
            _rectangle.SetResourceReference(Shape.FillProperty, BrushKeys.Border);
            var lableDockPanel = new DockPanel();
            lableDockPanel.AddChild(_rectangle, Dock.Top);
            lableDockPanel.AddChild(Money_Image, Dock.Top);
            lableDockPanel.AddChild(ask_title, Dock.Top);
            // Docking order inside ask_panel: title column left; toggle image, ask_panel_jingjia
            // and the list box stacked from the right; the list box fills the middle.
            ask_panel.AddChild(lableDockPanel, Dock.Left);
            ask_panel.AddChild(ask_LeftImage, Dock.Right);
            ask_panel.AddChild(ask_panel_jingjia, Dock.Right);
            ask_panel.AddChild(ask_list_box, Dock.Right);

            // Adding ask_panel before ShirinkPanel puts the ask list above its analysis panel in
            // main_panel's child order.
            main_panel.Children.Add(ask_panel);

            ShirinkPanel.LastChildFill = true;

            var askTempImage = InitRightImage(ImageType.UpperRight);
            Shrink_LeftImage.Content = askTempImage;
            Shrink_LeftImage.Width = 20;
            Shrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            Shrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            Shrink_LeftImage.ToolTip = "涨停分析";
            Shrink_LeftImage.BorderThickness = new Thickness(0, 1, 0, 1);
            Shrink_LeftImage.SetBorderBrushKey(BrushKeys.ContainerBorder);
            // One animation instance is created here and reused on every collapse click; only From
            // is recomputed per click.
            DoubleAnimation TransShirkDoubleAnimation =new DoubleAnimation(){ Duration =  new Duration( TimeSpan.FromMilliseconds(500))};
            TranslateTransform transShrinkform = new TranslateTransform();
            // This transform is on ask_list_box, not on the analysis stack, so restoring the list
            // slides the list itself.
            ask_list_box.RenderTransform = transShrinkform;
            Shrink_LeftImage.MouseDown += (sender, e) =>
                {
                    ShirinkPanel.Visibility = Visibility.Hidden;
                    IsAskShinkPanelVisible = false;
                    // The restore click reverses the collapse click: it hides the analysis panel,
                    // clears the flag, saves "FALSE", and shows ask_panel and its toggle image.
                    personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "FALSE", true);
                    ask_panel.Visibility = Visibility.Visible;
                    ask_LeftImage.Visibility = Visibility.Visible;

                    // From is the negative of the current list width. For example, a 260 px list
                    // starts at -260 and slides right to 0, entering from the left.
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
            // The toggle is docked right and added before the bordered analysis stack;
            // ShirinkPanel's LastChildFill then gives the stack the remaining width.
            DockPanel.SetDock(Shrink_LeftImage, Dock.Right);
            ShirinkPanel.Children.Add(Shrink_LeftImage);

            DockPanel.SetDock(_BorderContent, Dock.Left);
            ShirinkPanel.Children.Add(_BorderContent);
            main_panel.Children.Add(ShirinkPanel);



            #region 跌停面板

            // The bid side repeats the ask layout with limit-down captions, ascending order and
            // different border thicknesses.
            bid_panel.LastChildFill = true;
            //买入盘口占位 
            bid_title = new Label
            {
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
            BorderThickness = new Thickness(0, 0, 0, 0),
            };
            
            bid_title.SetContentKey("BidAskBoard.BidOrder");

            // This stack holds the limit-down analysis rows and goes into BidShirinkPanel, where
            // it slides in when the bid side collapses.
            StackPanel _bid_main_stackpanel = new StackPanel()
            {
                Name = "BidMainStackPanel",
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Center
            };



            // These five row containers are default vertical StackPanels; each wraps one
            // horizontal row built below, and the add order sets their order.
            StackPanel _bid_first = new StackPanel();
            StackPanel _bid_second = new StackPanel();
            StackPanel _bid_third = new StackPanel();
            StackPanel _bid_fourth = new StackPanel();
            StackPanel _bid_fifth = new StackPanel();
            _bid_main_stackpanel.Children.Add(_bid_first);
            _bid_main_stackpanel.Children.Add(_bid_second);
            _bid_main_stackpanel.Children.Add(_bid_third);
            _bid_main_stackpanel.Children.Add(_bid_fourth);
            _bid_main_stackpanel.Children.Add(_bid_fifth);

            //第一部分占位符
            var _bid_limit_analyze_label = new Label()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(20,0,1,0),
                  Content = "跌停分析：",
                BorderThickness = new Thickness(0, 0, 0, 0),
            };
            var _bid_FirstStackPanel = new StackPanel() { Orientation = Orientation.Horizontal };
            _bid_FirstStackPanel.Children.Add(_bid_limit_analyze_label);
            _bid_FirstStackPanel.Children.Add(Bidlbl_First_Tip);
            // As on the ask side, the first value label uses the DataMacro brush, while the later
            // value labels keep their default foreground.
            Bidlbl_First_Tip.SetForegroundKey(BrushKeys.DataMacro);
            _bid_limit_analyze_label.SetFontSizeKey(FontKeys.Smallest);
            _bid_limit_analyze_label.SetBorderBrushKey(BrushKeys.ContainerBorder);
            _bid_first.Children.Add(_bid_FirstStackPanel);

            var _bid_limit_label_2 = new Label()
            {
                Padding = new Thickness(0, 0, 4, 0),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };
            var _bid_label_3 = new Label()
            {
                Padding = ThickNessHelper.zero,
                Content = "当前封单金额：",
                HorizontalAlignment = HorizontalAlignment.Right,
            };

            _bid_limit_label_2.SetFontSizeKey(FontKeys.Smallest);
            _bid_label_3.SetFontSizeKey(FontKeys.Smallest);
            var _bid_Second_StackPanel = new StackPanel() { Orientation = Orientation.Horizontal };

            _bid_Second_StackPanel.Children.Add(_bid_limit_label_2);
            _bid_Second_StackPanel.Children.Add(_bid_label_3);
            _bid_Second_StackPanel.Children.Add(Bidlbl_second_Three_Tip);
            _bid_second.Children.Add(_bid_Second_StackPanel);

            var _bid_Three_StackPanel = new StackPanel() { Orientation = Orientation.Horizontal };


            var _bid_limit_label_4 = new Label()
            {
                Padding = new Thickness(0, 0, 4, 0),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };

            var _bid_label_5 = new Label()
            {
                Padding = ThickNessHelper.zero,
                Content = "封单占成交量：",
                HorizontalAlignment = HorizontalAlignment.Right
            };
            _bid_limit_label_4.SetFontSizeKey(FontKeys.Smallest);
            _bid_label_5.SetFontSizeKey(FontKeys.Smallest);

            _bid_Three_StackPanel.Children.Add(_bid_limit_label_4);
            _bid_Three_StackPanel.Children.Add(_bid_label_5);
            _bid_Three_StackPanel.Children.Add(Bidlbl_third_Three_Tip);
            _bid_third.Children.Add(_bid_Three_StackPanel);
            var _bid_forth_StackPanel = new StackPanel() { Orientation = Orientation.Horizontal };

            var _bid_limit_lable_6 = new Label()
            {
                Padding = new Thickness(0, 0, 4, 0),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };

            var _bid_label_7 = new Label()
            {
                Padding = ThickNessHelper.zero,
                Content = "封单占流通盘：",
                HorizontalAlignment = HorizontalAlignment.Right
            };
            _bid_limit_lable_6.SetFontSizeKey(FontKeys.Smallest);
            _bid_label_7.SetFontSizeKey(FontKeys.Smallest);

            _bid_forth_StackPanel.Children.Add(_bid_limit_lable_6);
            _bid_forth_StackPanel.Children.Add(_bid_label_7);
            _bid_forth_StackPanel.Children.Add(Bidlbl_Forth_Three_Tip);
            _bid_fourth.Children.Add(_bid_forth_StackPanel);

            var _bid_five_timepanel = new StackPanel() { Orientation = Orientation.Horizontal };

            var _bid_label_eight = new Label()
            {
                Padding = new Thickness(0, 0, 4, 0),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };

            var _bidlable = new Label()
            {
                Padding = ThickNessHelper.zero,
                Content = "跌停板成交金额：",
                HorizontalAlignment = HorizontalAlignment.Right,
            };

            _bid_label_eight.SetFontSizeKey(FontKeys.Smallest);
            _bidlable.SetFontSizeKey(FontKeys.Smallest);
            
            _bid_five_timepanel.Children.Add(_bid_label_eight);
            _bid_five_timepanel.Children.Add(_bidlable);
            // Bidlbl_Fifth_Three_Tip is the value slot for the limit-down turnover caption; the
            // bid side uses a StackPanel here where the ask side uses a DockPanel.
            _bid_five_timepanel.Children.Add(Bidlbl_Fifth_Three_Tip);
            _bid_fifth.Children.Add(_bid_five_timepanel);



            #region 收起左侧图片
            var image = InitRightImage(ImageType.LowerLeft);
            bid_LeftImage.Content = image;
            bid_LeftImage.Width = 20;
            bid_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            bid_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            // This tooltip is bound through a resource key, while the other toggles get literal
            // Chinese text, so only this one follows resource changes.
            bid_LeftImage.SetResourceReference(FrameworkElement.ToolTipProperty, "BidAskBoard.LimitDownAnalysis");

            bid_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            bid_LeftImage.SetBorderBrushKey(BrushKeys.ContainerBorder);

            TranslateTransform transformBidImage = new TranslateTransform();
            // The transform is on the bid analysis stack, which the collapse click below animates.
            _bid_main_stackpanel.RenderTransform =  transformBidImage;
            bid_LeftImage.MouseLeftButtonDown += (sender, e)
                =>
            {
                // The offset uses bid_panel width minus this toggle's width. For example, 300 and
                // 20 give 280, so the limit-down analysis slides in from the right to 0.
                DoubleAnimation trans_animation = AnimationCacheHelper.GetDoubleAnimation(bid_panel.ActualWidth - bid_LeftImage.ActualWidth, 0, 500);
      
                // The height is set before the panel becomes visible; the -2 removes the ask
                // list's 2 px of top and bottom border so the panel matches the border-free bid
                // list area.
                BidShirinkPanel.Height = ask_list_box.ActualHeight-2;
                bid_panel.Visibility = Visibility.Hidden;
                BidShirinkPanel.Visibility = Visibility.Visible;
                
                 IsBidShinkPanelVisible = true;
                // The collapsed state is saved under the bid key, separate from the ask key, so
                // each side keeps its own state.
                personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "TRUE", true);
                transformBidImage.BeginAnimation(TranslateTransform.XProperty, trans_animation);
            };
            BidShirinkPanel.IsVisibleChanged += (sender, e) =>
            {

                if ((bool)e.NewValue == true)
                {


                    // The visibility handler sets the same height again, covering cases where
                    // BidShirinkPanel is shown by code other than the click above.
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
            #endregion

            bid_title.SetBorderBrushKey(BrushKeys.ContainerBorder);

            // The bid list uses ascending ordering over 5 rows, the reverse of the ask list's
            // descending order.
            bid_list_box = create_single_bid_ask_list_box(index_sorting.ascending, 5);

            bid_list_box.Name = "Bid_List_Box";

            // Only a left border is drawn; the ask list's bottom border already separates the two
            // lists.
            bid_list_box.BorderThickness = new Thickness(1, 0, 0, 0);
            bid_list_box.MouseDoubleClick += (sender, e) =>
            {
                // Same guard as the ask list: B-share markets are ignored, and Shanghai CDR
                // securities skip the quick action.
                if (security.Market == Weldalio.Core.Markets.ShanghaiStockB || security.Market == Weldalio.Core.Markets.ShenzhenStockB)
                {
                    return;
                }
                if (!security.IsShanghaiCDR)
                {
                    CurrentListBox = bid_list_box;
                    // The bid list passes a different action key than the ask list, so the quick
                    // action knows which side was double-clicked.
                    QuickXiaDan("XD_MAICHU");
                }
            };
            bid_list_box.Loaded += new RoutedEventHandler((sender, e) =>
            {

                var _border = bid_list_box.GetType().GetMethod("GetTemplateChild", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).
                   Invoke(bid_list_box, new object[] { "Bd" }) as Border;

                // This mirrors the ask-side block but captures bidscroll_viewer, using its Tag as
                // the run-once marker.
                if (_border != null && _border.Child != null && bidscroll_viewer.Tag == null)
                {
                    if (_border.Child is ScrollViewer)
                    {
                        bidscroll_viewer = _border.Child as ScrollViewer;
                        bidscroll_viewer.Tag = 1;
                        bidscroll_viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    }


                }
            });




            bid_list_box.SizeChanged += (sender, e) =>
                {
                    // The mirror of the ask rule: while the ask side shows its analysis panel,
                    // ShirinkPanel follows the bid list's new height.
                    if (bid_list_box.IsVisible && e.HeightChanged && !ask_list_box.IsVisible)
                    {
                        ShirinkPanel.Height = e.NewSize.Height;
                    }

                };

            bid_list_box.SetBorderBrushKey(BrushKeys.ContainerBorder);
            // SetDock is applied before each Add so the title sits left and the toggle, list box
            // and bid_panel_jingjia stack in from the right; LastChildFill makes
            // bid_panel_jingjia, added last, fill the remaining width.
            DockPanel.SetDock(bid_title, Dock.Left);
            bid_panel.Children.Add(bid_title);
            DockPanel.SetDock(bid_LeftImage, Dock.Right);
            bid_panel.Children.Add(bid_LeftImage);
            DockPanel.SetDock(bid_list_box, Dock.Right);
            bid_panel.Children.Add(bid_list_box);
            bid_panel.AddChild(bid_panel_jingjia, Dock.Right);

            // bid_panel follows ShirinkPanel in main_panel, so the bid list sits below the ask
            // side whichever ask view is showing.
            main_panel.Children.Add(bid_panel);


            #endregion
            #region 跌停板收起面板
            // LastChildFill lets the analysis stack, added after the toggle image, take the
            // remaining width of the collapsed bid panel.
            BidShirinkPanel.LastChildFill = true;
 
      
            var tempImage = InitRightImage(ImageType.LowerRight);
            BidShrink_LeftImage.Content = tempImage;
            BidShrink_LeftImage.Width = 20;
            BidShrink_LeftImage.VerticalContentAlignment = VerticalAlignment.Center;
            BidShrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            BidShrink_LeftImage.ToolTip = "跌停分析";
            BidShrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            BidShrink_LeftImage.SetBorderBrushKey(BrushKeys.ContainerBorder);
            TranslateTransform transformBidImageShriink = new TranslateTransform();
            // The restore animation moves bid_list_box, not the analysis stack, matching the ask
            // side's restore behaviour.
            bid_list_box.RenderTransform = transformBidImageShriink;
            BidShrink_LeftImage.MouseDown += (sender, e) =>
                {
                    // The start is minus the current list width. For example, a 260 px list slides
                    // in from -260 to 0; a new animation is fetched per click, unlike the ask
                    // side's reused one.
                    DoubleAnimation shink_trans_animation = AnimationCacheHelper.GetDoubleAnimation(-bid_list_box.ActualWidth, 0, 500);
                  
                   
                    BidShirinkPanel.Visibility = Visibility.Hidden;
                  
                   IsBidShinkPanelVisible = false;
                   // Restoring saves "FALSE" under the bid key and shows bid_panel and its toggle
                   // before the slide starts, so the animation is visible.
                   personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "FALSE", true);
                    bid_panel.Visibility = Visibility.Visible;
                    bid_LeftImage.Visibility = Visibility.Visible;
                    transformBidImageShriink.BeginAnimation(TranslateTransform.XProperty, shink_trans_animation);

                };
            BidShrink_LeftImage.MouseEnter += (sender, e) =>
            {


                MouseEnter(tempImage);
            };
            BidShrink_LeftImage.MouseLeave += (sender, e) =>
            {


                MouseLeaves(tempImage);


            };
            // The toggle docks right before the analysis stack is added, so the stack fills the
            // left part of BidShirinkPanel.
            DockPanel.SetDock(BidShrink_LeftImage, Dock.Right);
            BidShirinkPanel.Children.Add(BidShrink_LeftImage);

            DockPanel.SetDock(_bid_main_stackpanel, Dock.Left);
            BidShirinkPanel.Children.Add(_bid_main_stackpanel);
            // BidShirinkPanel is the last block in main_panel, after bid_panel, matching the ask
            // side's panel-then-analysis order.
            main_panel.Children.Add(BidShirinkPanel);

            #endregion
        }
    }
}
