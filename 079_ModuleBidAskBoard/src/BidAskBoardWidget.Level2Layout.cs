/*
 * Builds the Level-2 bid/ask board inside main_panel, adding children in a fixed order: the
 * commission-ratio row, the sell-side summary widget, the ask list panel, the limit-up analysis
 * panel, the bid list panel, the limit-down analysis panel and the buy-side summary widget. Each
 * side switches between its price list and an analysis view through two arrow labels. One arrow
 * hides the list panel and shows the analysis panel. The other collapses the analysis panel and
 * brings the list back. Each switch slides its content in with a half-second TranslateTransform
 * animation, sets IsAskShinkPanelVisible or IsBidShinkPanelVisible, and stores TRUE or FALSE in
 * personal_center under a function_set/LimitAnalysis key. Size and visibility handlers tie each
 * analysis panel's height to the list box of the other side, and double-clicking either list
 * starts a quick order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;

using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System.Timers;

using System.Windows.Media.Animation;
using System.Windows.Threading;

using Theme = Weldalio.UI.Theme;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;
namespace Module.BidAskBoard
{
    public partial class BidAskBoardWidget
    {
        #region 涨停分析/跌停分析 一级
        /// <summary>
        /// The method only configures and parents field controls it does not create:
        /// Level2DetialIconLab, Money_Image2, ask_panel, bid_panel, ShirinkPanel, BidShirinkPanel,
        /// the four arrow labels and the lbl_/Bidlbl_ tip labels. All of them must already exist
        /// when it runs. It adds those fields to panels, so a second call would try to give
        /// already-parented elements a second parent, which WPF rejects with an exception.
        /// </summary>
        public void InitLevel2layout(List<Field> fields)
        {
            // The five-hundred-price widget is created from the host's FiveHundredPrice module and
            // kept in FiveHundred_Widget. Nothing in this method adds it to main_panel.
            FiveHundred_Widget = ModuleHost.GetViewableModule(InternalKeys.FiveHundredPrice).CreateWidget();
            commission_Widget = create_commision_Widget(fields);
            // The as-cast yields null when the commission widget does not implement
            // ISecuritySettable, so commision_security can be null after this line.
            commision_security = commission_Widget as ISecuritySettable;

            // In the commission row, the ratio caption docks left. The two right-docked icons
            // stack inward from the right edge in add order, so Level2DetialIconLab is outermost
            // and Money_Image2 sits to its left. commission_Widget is added last, so with
            // LastChildFill its Dock.Right is ignored and it fills the remaining width.
            DockPanel difPanel = new DockPanel()
            {
                LastChildFill = true,
 
            };
            Label comlabel = new Label()
            {
                Padding = new Thickness(4, 0, 0, 0),
            };
            comlabel.SetContentKey("BidAskBoard.CommissionRatio");
            DockPanel.SetDock(comlabel, Dock.Left);
            DockPanel.SetDock(commission_Widget, Dock.Right);
            DockPanel.SetDock(Level2DetialIconLab, Dock.Right);
            DockPanel.SetDock(Money_Image2, Dock.Right);

            // The menu is built once and reused on every open. Anchoring it to Level2DetialIconLab
            // with Bottom placement drops it below the icon. The Preview event tunnels, so it
            // fires before any bubbling handler on the icon can mark the press handled.
            ContextMenu menu = CreateLevel2ExContextMenu();
            menu.PlacementTarget = Level2DetialIconLab;
            menu.Placement = PlacementMode.Bottom;
            Level2DetialIconLab.PreviewMouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
            {
                menu.IsOpen = true;
            };
            difPanel.Children.Add(comlabel);
            difPanel.Children.Add(Level2DetialIconLab);
            difPanel.Children.Add(Money_Image2);
            difPanel.Children.Add(commission_Widget);
            difPanel.LastChildFill = true;
            main_panel.Children.Add(difPanel);

            // This sell-side summary widget is bound to avg_sell_price and all_sell_count. Its
            // top-only border draws the divider above it. ask_security is null if the widget does
            // not implement ISecuritySettable.
            var widget = create_board_Widget(new List<Weldalio.Core.Field>() { Weldalio.Core.QuoteField.avg_sell_price, Weldalio.Core.QuoteField.all_sell_count });
            ask_security = widget as ISecuritySettable;

            main_panel.Children.Add(widget);
            widget.BorderThickness = new Thickness(0, 1, 0, 0);
            widget.SetBorderBrushKey("Brush.ContainerBorder");
            // The newline in the literal stacks the two characters vertically inside the 20-wide
            // caption column. The top and bottom border lines it up with the ask list box's own
            // top and bottom edges.
            Label label = new Label()
            {
                Content = "卖\n盘",
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0,1,0,1),
            };
            label.SetContentKey("BidAskBoard.AskOrder");

            #region  Level-2左侧卖方区域
            ask_panel.LastChildFill = true;

            // The limit-up analysis column holds seven stacked rows: a 5-high spacer, five 20-high
            // rows and a closing 5-high spacer. Its natural height is therefore 5 + 5×20 + 5 =
            // 110. It is vertically centred, so extra height given to the enclosing panel becomes
            // equal margins above and below.
            StackPanel templeftStack = new StackPanel()
            {
                Name = "AskMainStack",
                Orientation = Orientation.Vertical,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };

            // This border wraps the analysis column with top and bottom lines only, matching the
            // edges drawn by the ask list box it replaces.
            Border ShinkPanelMain = new Border()
            {
                Child = templeftStack,
                BorderThickness = new Thickness(0, 1, 0, 1),
            };

            ShinkPanelMain.SetBorderBrushKey("Brush.ContainerBorder");

            DockPanel undistancePanel = new DockPanel()
            {
                Height = 5,
            };
            DockPanel firstTimeLengthPanel = new DockPanel()
            {
                Height = 20,
            };
            StackPanel sealsumcountPanel = new StackPanel()
            {
                Height = 20,
            };
            StackPanel currentsealperPanel = new StackPanel()
            {
                Height = 20,
            };
            StackPanel berecentsessionPanel = new StackPanel()
            {
                Height = 20,
            };
            DockPanel nextsessionPanel = new DockPanel()
            {
                Height = 20,
            };
            DockPanel downDistancePanel = new DockPanel()
            {
                Height = 5,
            };
            // Add order is display order in a vertical StackPanel, so the spacers must stay first
            // and last to frame the five text rows.
            templeftStack.Children.Add(undistancePanel);
            templeftStack.Children.Add(firstTimeLengthPanel);
            templeftStack.Children.Add(sealsumcountPanel);
            templeftStack.Children.Add(currentsealperPanel);
            templeftStack.Children.Add(berecentsessionPanel);
            templeftStack.Children.Add(nextsessionPanel);
            templeftStack.Children.Add(downDistancePanel);

            // 涨停原因
            Label FirstTimelable = new Label()
            {
                Content = "涨停原因：",
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(20, 1, 1, 1),
            };

            // The caption and lbl_First_Three_Tip both dock left, so the tip starts right after
            // the caption. As the last child of a DockPanel, whose LastChildFill defaults to true,
            // the tip also takes the remaining width.
            DockPanel.SetDock(FirstTimelable, Dock.Left);
            DockPanel.SetDock(lbl_First_Three_Tip, Dock.Left);
            firstTimeLengthPanel.Children.Add(FirstTimelable);
            FirstTimelable.SetFontSizeKey("FontSize.Smallest");
            firstTimeLengthPanel.Children.Add(lbl_First_Three_Tip);
            lbl_First_Three_Tip.SetForegroundKey("Brush.Macro");

            // Each of the next three rows is a horizontal StackPanel with the same three parts: a
            // 20-wide right-aligned bullet, a caption, and the matching lbl_…_Three_Tip label.
            // Because every bullet has the same width, all captions start at the same indent.
            StackPanel Seallabel1Stack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };
            Label Sealtemplb_01 = new Label()
            {
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(1),
            };
            Sealtemplb_01.SetBorderBrushKey("Brush.ContainerBorder");

            // 封单金额
            Label Sealtemplb = new Label()
            {
                Content = "当前封单金额：",
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(1),
            };
            Sealtemplb.SetFontSizeKey("FontSize.Smallest");
            Seallabel1Stack.Children.Add(Sealtemplb_01);
            Seallabel1Stack.Children.Add(Sealtemplb);
            Seallabel1Stack.Children.Add(lbl_second_Three_Tip);
            // The row's own StackPanel is 20 high, which fixes the line height no matter what text
            // the tip label holds.
            sealsumcountPanel.Children.Add(Seallabel1Stack);

            // 封单占成交量
            StackPanel Seallabel2Stack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };
            Label Sealtemplb_02 = new Label()
            {
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(1),
            };
            Sealtemplb_02.SetBorderBrushKey("Brush.ContainerBorder");

            Label Sealtemplb2 = new Label()
            {
                Content = "封单占成交量：",
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(1),
            };
            Sealtemplb2.SetFontSizeKey("FontSize.Smallest");
            Seallabel2Stack.Children.Add(Sealtemplb_02);
            Seallabel2Stack.Children.Add(Sealtemplb2);
            Seallabel2Stack.Children.Add(lbl_third_Three_Tip);
            currentsealperPanel.Children.Add(Seallabel2Stack);

            // 封单占流通盘
            StackPanel Seallabel3Stack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };
            Label Sealtemplb_03 = new Label()
            {
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(1),
            };
            Sealtemplb_03.SetBorderBrushKey("Brush.ContainerBorder");

            Label Sealtemplb3 = new Label()
            {
                Content = "封单占流通盘：",
                HorizontalAlignment = HorizontalAlignment.Right,
                Padding = new Thickness(1),
            };
            Sealtemplb3.SetFontSizeKey("FontSize.Smallest");
            Seallabel3Stack.Children.Add(Sealtemplb_03);
            Seallabel3Stack.Children.Add(Sealtemplb3);
            Seallabel3Stack.Children.Add(lbl_Forth_Three_Tip);
            berecentsessionPanel.Children.Add(Seallabel3Stack);

            // 涨停板成交金额
            DockPanel Seallabel4Stack = new DockPanel();

            // The fourth row uses a DockPanel instead of a StackPanel. The bullet docks left and
            // lbl_Fifth_Three_Tip, added last, fills whatever width remains, so long content has
            // the full row width instead of being sized to itself.
            Label Sealtemplb_04 = new Label()
            {
                Content = "·",
                Width = 20,
                Padding = new Thickness(1),
                HorizontalContentAlignment = HorizontalAlignment.Right
            };

            DockPanel.SetDock(Sealtemplb_04, Dock.Left);

            Label Sealtemplb4 = new Label()
            {
                Content = "涨停板成交金额：",
                Padding = new Thickness(1),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right
            };
            Sealtemplb4.SetFontSizeKey("FontSize.Smallest");
            Seallabel4Stack.Children.Add(Sealtemplb_04);
            Seallabel4Stack.Children.Add(Sealtemplb4);
            Seallabel4Stack.Children.Add(lbl_Fifth_Three_Tip);
            nextsessionPanel.Children.Add(Seallabel4Stack);


            // ask_LeftImage is the arrow that switches the ask side to limit-up analysis. Its
            // width of 20 and its top and bottom borders match the caption label on the opposite
            // edge of ask_panel.
            Image L2AskImage = InitRightImage(ImageType.UpperLeft);
            ask_LeftImage.Content = L2AskImage;
            ask_LeftImage.Width = 20;
            ask_LeftImage.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            ask_LeftImage.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            ask_LeftImage.ToolTip = "涨停分析";
            ask_LeftImage.BorderThickness = new Thickness(0, 1, 0, 1);
            ask_LeftImage.SetBorderBrushKey("Brush.ContainerBorder");

            // The transform is attached to templeftStack rather than to ShirinkPanel, so only the
            // analysis text slides while the panel and its arrow stay put. A RenderTransform moves
            // pixels without starting a new layout pass.
            TranslateTransform transform = new TranslateTransform();
            DoubleAnimation TransDoubleAnimation = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.5))
            };
            templeftStack.RenderTransform = transform;
            // Switching to analysis makes ask_panel Hidden rather than Collapsed, so it keeps the
            // layout space it had while ShirinkPanel is shown. From is recomputed on every click
            // from current widths. For example, with bid_panel 300 wide and the arrow 20 wide, the
            // text starts 280 units to the right and slides to 0 over 0.5 s.
            ask_LeftImage.MouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
                {
                    ask_panel.Visibility = System.Windows.Visibility.Hidden;
                    ShirinkPanel.Visibility = System.Windows.Visibility.Visible;
                    IsAskShinkPanelVisible = true;

                    // TRUE under AskShinkPanel_HideKey records that the analysis view is showing.
                    // The restore handler writes FALSE under the same key, so the two handlers
                    // must stay paired.
                    personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "TRUE", true);

                    TransDoubleAnimation.From = bid_panel.ActualWidth - ask_LeftImage.ActualWidth;
                    TransDoubleAnimation.To = 0;
                    transform.BeginAnimation(TranslateTransform.XProperty, TransDoubleAnimation);
                };


            // Each time ShirinkPanel turns visible, its height is set to the bid list's height
            // plus 2. After that, the bid list's SizeChanged handler keeps it equal to the bid
            // list height for as long as the ask list stays hidden.
            ShirinkPanel.IsVisibleChanged += (sender, e) =>
            {
                if (( bool )e.NewValue)
                {
                    ShirinkPanel.Height = bid_list_box.ActualHeight + 2;
                }
            };

            // The hover handlers pass the arrow's own Image to MouseEnter and MouseLeaves. The
            // same pair is wired to each of the four arrows, each with its own image.
            ask_LeftImage.MouseEnter += (sender, e) =>
                {
                    MouseEnter(L2AskImage);
                };

            ask_LeftImage.MouseLeave += (sender, e) =>
                {
                    MouseLeaves(L2AskImage);
                };

            label.SetBorderBrushKey("Brush.ContainerBorder");
            // The ask list is created with index_sorting.discending and 10, and the bid list with
            // index_sorting.ascending and 10. The two lists therefore use opposite orderings.
            ask_list_box = this.create_single_bid_ask_list_box(index_sorting.discending, 10);
            ask_list_box.Name = "testListBox";
            // A double-click does nothing when security.Market.IsOneOfStockB() is true. Otherwise
            // CurrentListBox is assigned before QuickXiaDan is called with the XD_MAIRU key, so it
            // names the clicked list while that call runs.
            ask_list_box.MouseDoubleClick += (sender, e) =>
                {
                    if (!security.Market.IsOneOfStockB())
                    {
                        CurrentListBox = ask_list_box;
                        this.QuickXiaDan("XD_MAIRU");
                    }
                };

            ask_list_box.BorderThickness = new Thickness(1, 1, 0, 1);
            ask_list_box.SetBorderBrushKey("Brush.ContainerBorder");

            // On Loaded, reflection calls ListBox's non-public GetTemplateChild to fetch the
            // template part named Bd. If that part is a Border whose child is a ScrollViewer, the
            // viewer is stored in scroll_viewer and its horizontal scroll bar is disabled. Tag = 1
            // marks the capture, so later Loaded events, which WPF raises again whenever the
            // control is re-attached, leave it alone. The handler reads scroll_viewer.Tag before
            // any assignment, so scroll_viewer must already hold an instance.
            ask_list_box.Loaded += delegate(object sender, RoutedEventArgs e)
                {
                    Border border = typeof(ListBox).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ask_list_box, new object[] { "Bd" }) as Border;
                    if (border != null && border.Child != null)
                    {
                        if (scroll_viewer.Tag == null)
                        {
                            if (border.Child is ScrollViewer)
                            {
                                scroll_viewer = border.Child as ScrollViewer;
                                scroll_viewer.Tag = 1;
                                scroll_viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                            }
                        }
                    }
                };

            // This fires only while the bid list is not visible and the ask list is, meaning the
            // bid side shows its analysis panel. Each height change of the ask list is then copied
            // to BidShirinkPanel, so the bid analysis panel grows and shrinks with it.
            ask_list_box.SizeChanged += (sender, e) =>
                {
                    if (bid_list_box.IsVisible == false && ask_list_box.IsVisible == true)
                    {
                        if (e.HeightChanged == true)
                        {
                            BidShirinkPanel.Height = e.NewSize.Height;
                        }
                    }
                };

            // Dock order matters here. The caption docks left, the arrow docks right, and
            // ask_list_box, added last, fills the middle regardless of its Dock.Right.
            DockPanel.SetDock(label, Dock.Left);
            ask_panel.Children.Add(label);
            DockPanel.SetDock(ask_LeftImage, Dock.Right);
            ask_panel.Children.Add(ask_LeftImage);
            DockPanel.SetDock(ask_list_box, Dock.Right);
            ask_panel.Children.Add(ask_list_box);
            main_panel.Children.Add(ask_panel);
            #endregion

            #region  Level-2左侧卖方收缩区域
            // In the limit-up panel, the restore arrow docks right and ShinkPanelMain, added last,
            // fills the rest, so its Dock.Left has no effect.
            ShirinkPanel.LastChildFill = true;
            // The UpperRight image marks the restore direction, distinct from the UpperLeft image
            // on the arrow that opens this panel.
            Image ShPanelImage = InitRightImage(ImageType.UpperRight);
            Shrink_LeftImage.Content = ShPanelImage;
            Shrink_LeftImage.Width = 20;
            Shrink_LeftImage.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            Shrink_LeftImage.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            Shrink_LeftImage.ToolTip = "涨停分析";
            Shrink_LeftImage.BorderThickness = new Thickness(0, 1, 0, 1);
            Shrink_LeftImage.SetBorderBrushKey("Brush.ContainerBorder");

            // The restore animation moves ask_list_box, not ask_panel. With From = -ActualWidth
            // the list starts one full width to the left, for example at -260 for a 260-wide list,
            // and slides back to 0.
            DoubleAnimation TransShirkDoubleAnimation = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.5))
            };
            TranslateTransform transShrinkform = new TranslateTransform();
            ask_list_box.RenderTransform = transShrinkform;
            // This uses MouseDown, so any mouse button restores the list, while the arrow that
            // opens the panel reacts only to the left button. ShirinkPanel is Collapsed and gives
            // up its space, unlike the Hidden state used for ask_panel. The flag and stored value
            // are reset before ask_panel and its arrow are made visible and the slide starts.
            Shrink_LeftImage.MouseDown += (sender, e) =>
                {
                    ShirinkPanel.Visibility = System.Windows.Visibility.Collapsed;
                    IsAskShinkPanelVisible = false;

                    personal_center.instance.SetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey", "FALSE", true);

                    ask_panel.Visibility = System.Windows.Visibility.Visible;
                    ask_LeftImage.Visibility = System.Windows.Visibility.Visible;
                    TransShirkDoubleAnimation.From = -ask_list_box.ActualWidth;
                    TransShirkDoubleAnimation.To = 0;
                    transShrinkform.BeginAnimation(TranslateTransform.XProperty, TransShirkDoubleAnimation);
                };

            Shrink_LeftImage.MouseEnter += (sender, e) =>
                {
                    MouseEnter(ShPanelImage);
                };

            Shrink_LeftImage.MouseLeave += (sender, e) =>
                {
                    MouseLeaves(ShPanelImage);
                };


            DockPanel.SetDock(Shrink_LeftImage, Dock.Right);
            ShirinkPanel.Children.Add(Shrink_LeftImage);

            DockPanel.SetDock(ShinkPanelMain, Dock.Left);
            ShirinkPanel.Children.Add(ShinkPanelMain);
            main_panel.Children.Add(ShirinkPanel);
            #endregion

            #region  Level-2右侧买方区域
            // 左侧标签
            Label bidlb = new Label()
            {
                Content = "买\n盘",
                Width = 20,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0,0,0,0),
            };
            // The bid side repeats the ask-side structure: caption, limit-down analysis column,
            // two arrows and a list box. Its caption, arrows and analysis rows use zero-thickness
            // borders where the ask side uses top and bottom lines.
            bid_panel.LastChildFill = true;
            // The limit-down column has the same 5 + 5×20 + 5 = 110 layout as the limit-up column,
            // but every row here is a StackPanel, including the last one.
            StackPanel backStack = new StackPanel()
            {
                Name = "BidMainStackPanel",
                Orientation = Orientation.Vertical,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };

            StackPanel bidundistancePanel = new StackPanel()
            {
                Height = 5,
            };
            StackPanel bidfirstTimeLengthPanel= new StackPanel()
            {
                Height = 20,
            };
            StackPanel bidsealsumcountPanel = new StackPanel()
            {
                Height = 20,
            };
            StackPanel bidcurrentsealperPanel = new StackPanel()
            {
                Height = 20,
            };
            StackPanel bidberecentsessionPanel = new StackPanel()
            {
                Height = 20,
            };
            StackPanel bidnextsessionPanel = new StackPanel()
            {
                Height = 20,
            };
            StackPanel biddownDistancePanel = new StackPanel()
            {
                Height = 5,
            };
            backStack.Children.Add(bidundistancePanel);
            backStack.Children.Add(bidfirstTimeLengthPanel);
            backStack.Children.Add(bidsealsumcountPanel);
            backStack.Children.Add(bidcurrentsealperPanel);
            backStack.Children.Add(bidberecentsessionPanel);
            backStack.Children.Add(bidnextsessionPanel);
            backStack.Children.Add(biddownDistancePanel);

            //跌停解析
            Label bidFirstTimelable = new Label()
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(20, 1, 1, 1),
                BorderThickness = new Thickness(0, 0, 0, 0),
            };
            // The limit-down caption and Bidlbl_First_Tip share a horizontal StackPanel, so the
            // tip is sized to its content instead of filling the row as lbl_First_Three_Tip does
            // on the ask side.
            StackPanel FirttimelableStack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };
            bidFirstTimelable.SetContentKey("BidAskBoard.LimitDownAnalysis");
            FirttimelableStack.Children.Add(bidFirstTimelable);
            FirttimelableStack.Children.Add(Bidlbl_First_Tip);
            Bidlbl_First_Tip.SetForegroundKey("Brush.Macro");

            bidFirstTimelable.SetFontSizeKey("FontSize.Smallest");
            bidFirstTimelable.SetBorderBrushKey("Brush.ContainerBorder");

            bidfirstTimeLengthPanel.Children.Add(FirttimelableStack);

            // The next rows repeat the bullet, caption and tip pattern of the ask side, using the
            // Bidlbl_…_Three_Tip labels.
            StackPanel Bidlabel1Stack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };
            Label Bidtemplb_01 = new Label()
            {
                Padding = new Thickness(1),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };
            Label Bidtemplb = new Label()
            {
                Padding = new Thickness(1),
                Content = "当前封单金额：",
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            Bidtemplb.SetFontSizeKey("FontSize.Smallest");
            Bidlabel1Stack.Children.Add(Bidtemplb_01);
            Bidlabel1Stack.Children.Add(Bidtemplb);
            Bidlabel1Stack.Children.Add(Bidlbl_second_Three_Tip);
            bidsealsumcountPanel.Children.Add(Bidlabel1Stack);

            StackPanel Bidlabel2Stack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };

            Label Bidtemplb_02 = new Label()
            {
                Padding = new Thickness(1),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };
            Label Bidtemplb2 = new Label()
            {
                Padding = new Thickness(1),
                Content = "封单占成交量：",
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            Bidtemplb2.SetFontSizeKey("FontSize.Smallest");
            Bidlabel2Stack.Children.Add(Bidtemplb_02);
            Bidlabel2Stack.Children.Add(Bidtemplb2);
            Bidlabel2Stack.Children.Add(Bidlbl_third_Three_Tip);
            bidcurrentsealperPanel.Children.Add(Bidlabel2Stack);

            StackPanel Bidlabel3Stack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };

            Label Bidtemplb_03 = new Label()
            {
                Padding = new Thickness(1),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };
            Label Bidtemplb3 = new Label()
            {
                Padding = new Thickness(1),
                Content = "封单占流通盘：",
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            Bidtemplb3.SetFontSizeKey("FontSize.Smallest");
            Bidlabel3Stack.Children.Add(Bidtemplb_03);
            Bidlabel3Stack.Children.Add(Bidtemplb3);
            Bidlabel3Stack.Children.Add(Bidlbl_Forth_Three_Tip);
            bidberecentsessionPanel.Children.Add(Bidlabel3Stack);

            // Unlike the ask side's fourth row, this one is a StackPanel, so
            // Bidlbl_Fifth_Three_Tip is sized to its content rather than stretched.
            StackPanel Bidlabel4Stack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
            };

            Label Bidtemplb_04 = new Label()
            {
                Padding = new Thickness(1),
                Content = "·",
                Width = 20,
                HorizontalContentAlignment = HorizontalAlignment.Right,
            };
            Label Bidtemplb4 = new Label()
            {
                Padding = new Thickness(1),
                Content = "跌停板成交金额：",
                HorizontalAlignment = HorizontalAlignment.Right,
            };
            Bidtemplb4.SetFontSizeKey("FontSize.Smallest");
            Bidlabel4Stack.Children.Add(Bidtemplb_04);
            Bidlabel4Stack.Children.Add(Bidtemplb4);
            Bidlabel4Stack.Children.Add(Bidlbl_Fifth_Three_Tip);
            bidnextsessionPanel.Children.Add(Bidlabel4Stack);

            // bid_LeftImage is the arrow that switches the bid side to limit-down analysis. It
            // uses the LowerLeft image and, like its caption, no border thickness.
            Image L2bidImage = InitRightImage(ImageType.LowerLeft);
            bid_LeftImage.Content = L2bidImage;
            bid_LeftImage.Width = 20;
            bid_LeftImage.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            bid_LeftImage.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            bid_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            bid_LeftImage.ToolTip = "跌停分析";
            bid_LeftImage.SetBorderBrushKey("Brush.ContainerBorder");

            TranslateTransform transformBidImage = new TranslateTransform();
            DoubleAnimation TransDoubleAnimationBidImage = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.5))
            };
            backStack.RenderTransform = transformBidImage;
            // Switching to analysis sets BidShirinkPanel's height to the ask list height minus 2
            // before showing it. bid_panel becomes Hidden, the flag is set and TRUE is stored. The
            // text slides from ask_panel.ActualWidth minus the arrow width to 0. For example, 300
            // − 20 = 280.
            bid_LeftImage.MouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
                {
                    BidShirinkPanel.Height = ask_list_box.ActualHeight - 2;
                    bid_panel.Visibility = System.Windows.Visibility.Hidden;
                    BidShirinkPanel.Visibility = System.Windows.Visibility.Visible;
                    IsBidShinkPanelVisible = true;

                    personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "TRUE", true);

                    TransDoubleAnimationBidImage.From = ask_panel.ActualWidth - bid_LeftImage.ActualWidth;
                    TransDoubleAnimationBidImage.To = 0;
                    transformBidImage.BeginAnimation(TranslateTransform.XProperty, TransDoubleAnimationBidImage);
                };

            // The same minus-2 height rule runs on every change to visible, whichever code makes
            // the panel visible, not just the arrow click above.
            BidShirinkPanel.IsVisibleChanged += (sender, e) =>
            {
                if (( bool )e.NewValue)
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


            bidlb.SetBorderBrushKey("Brush.ContainerBorder");
            // The bid caption's text comes from the BidAskBoard.BidOrder key through set_ui_text,
            // while the ask caption uses SetContentKey.
            bidlb.set_ui_text("BidAskBoard.BidOrder");

            // The bid list's top border is zero, so only its left edge is drawn, unlike the ask
            // list's top, left and bottom border.
            bid_list_box = this.create_single_bid_ask_list_box(index_sorting.ascending, 10);
            bid_list_box.Name = "Bid_List_Box";
            bid_list_box.BorderThickness = new Thickness(1, 0, 0, 0);
            // This mirrors the ask double-click, but with the XD_MAICHU key, and it is likewise
            // skipped when IsOneOfStockB() is true.
            bid_list_box.MouseDoubleClick += (sender, e) =>
                {
                    if (!security.Market.IsOneOfStockB())
                    {
                        CurrentListBox = bid_list_box;
                        this.QuickXiaDan("XD_MAICHU");
                    }
                };
            

            // This is the same template capture as for the ask list, stored in bidscroll_viewer,
            // which must likewise hold an instance before Loaded fires because its Tag is read
            // first.
            bid_list_box.Loaded += delegate(object sender, RoutedEventArgs e)
                {
                    Border border = typeof(ListBox).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bid_list_box, new object[] { "Bd" }) as Border;
                    if (border != null && border.Child != null)
                    {
                        if (bidscroll_viewer.Tag == null)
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

            // This fires only while the bid list is visible and the ask list is not, meaning the
            // ask side shows its limit-up panel. Each bid list height change is then copied to
            // ShirinkPanel.
            bid_list_box.SizeChanged += (sender, e) =>
            {
                if (bid_list_box.IsVisible == true && ask_list_box.IsVisible == false)
                {
                    if (e.HeightChanged == true)
                    {
                        ShirinkPanel.Height = e.NewSize.Height;
                    }
                }
            };
            bid_list_box.SetBorderBrushKey("Brush.ContainerBorder");
            DockPanel.SetDock(bidlb, Dock.Left);
            bid_panel.Children.Add(bidlb);
            DockPanel.SetDock(bid_LeftImage, Dock.Right);
            bid_panel.Children.Add(bid_LeftImage);
            DockPanel.SetDock(bid_list_box, Dock.Right);
            bid_panel.Children.Add(bid_list_box);
            main_panel.Children.Add(bid_panel);
            #endregion

            #region  Level-2右侧买方收缩区域
            // In the limit-down panel, the restore arrow docks right and backStack, added last,
            // fills the remaining width.
            BidShirinkPanel.LastChildFill = true;
            Image ShrinkImage = InitRightImage(ImageType.LowerRight);
            BidShrink_LeftImage.Content = ShrinkImage;
            BidShrink_LeftImage.Width = 20;
            BidShrink_LeftImage.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            BidShrink_LeftImage.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            BidShrink_LeftImage.ToolTip = "跌停分析";
            BidShrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            BidShrink_LeftImage.SetBorderBrushKey("Brush.ContainerBorder");

            // The restore animation moves bid_list_box in from minus its own width to 0. For
            // example, a 260-wide list starts at -260.
            TranslateTransform transformBidImageShriink = new TranslateTransform();
            DoubleAnimation TransDoubleAnimationBidImageShriink = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromSeconds(0.5))
            };
            bid_list_box.RenderTransform = transformBidImageShriink;
            // This uses MouseDown, so any button restores the bid list. BidShirinkPanel is
            // Collapsed, the flag is cleared, FALSE is stored under BidShinkPanel_HideKey, and
            // bid_panel and its arrow become visible before the slide.
            BidShrink_LeftImage.MouseDown += (sender, e) =>
                {
                    BidShirinkPanel.Visibility = System.Windows.Visibility.Collapsed;
                    IsBidShinkPanelVisible = false;

                    personal_center.instance.SetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey", "FALSE", true);

                    bid_panel.Visibility = System.Windows.Visibility.Visible;
                    bid_LeftImage.Visibility = System.Windows.Visibility.Visible;
                    TransDoubleAnimationBidImageShriink.From = -bid_list_box.ActualWidth;
                    TransDoubleAnimationBidImageShriink.To = 0;
                    transformBidImageShriink.BeginAnimation(TranslateTransform.XProperty, TransDoubleAnimationBidImageShriink);
                };

            BidShrink_LeftImage.MouseEnter += (sender, e) =>
                {
                    MouseEnter(ShrinkImage);
                };

            BidShrink_LeftImage.MouseLeave += (sender, e) =>
                {
                    MouseLeaves(ShrinkImage);
                };

            DockPanel.SetDock(BidShrink_LeftImage, Dock.Right);
            BidShirinkPanel.Children.Add(BidShrink_LeftImage);

            DockPanel.SetDock(backStack, Dock.Left);
            BidShirinkPanel.Children.Add(backStack);
            main_panel.Children.Add(BidShirinkPanel);
            #endregion

            // The buy-side summary widget, bound to avg_buy_price and all_buy_count, is added
            // last, so it closes the board below the bid panels. bid_security is null if the
            // widget does not implement ISecuritySettable.
            var widget1 = create_board_Widget(new List<Weldalio.Core.Field>() { Weldalio.Core.QuoteField.avg_buy_price, Weldalio.Core.QuoteField.all_buy_count });
            bid_security = widget1 as ISecuritySettable;

            main_panel.Children.Add(widget1);
            widget1.BorderThickness = new Thickness(0, 1, 0, 0);
            widget1.SetBorderBrushKey("Brush.ContainerBorder");
        }
        #endregion
    }
}
