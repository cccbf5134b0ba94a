/*
 * Builds the bid/ask board's default layout and reacts when its security changes.
 * InitLDefaultlayout fills main_panel with the ask row, the ask slide panel, the commission line,
 * the bid row and the bid slide panel. In each row, clicking an edge icon animates its analysis
 * stack or list box into view. InitInnerTradeEntry sets up the optional inner-trade title icon and
 * its tip subscription. The Security setter passes the new security to child parts, restarts the
 * feed when loaded, and then queues UpdateWidget to refresh the icon, context menu and title.
 */
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel.Business;
using Weldalio.LayoutManager.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Weldalio.Core.Protocols;
using System.Runtime.ExceptionServices;
using CommunityToolkit.Mvvm.ComponentModel;
using Weldalio.Util;
using System.Windows.Interop;
using CommunityToolkit.Mvvm.Input;
using static Weldalio.Plugins.NewBidAskBoardMTPlugin;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

using bid_count_show_type = Weldalio.Sdk.bid_count_show_type;
using IQuickTipInterface = Weldalio.Widgets.BidAskBoard.IQuickTipInterface;
using ImageType = Module.BidAskBoard.ImageType;
using PageNames = Weldalio.Context.Misc.PageNames;
using CalloutPopup = Weldalio.Sdk.Controls.CalloutPopup;
namespace Weldalio.Plugins
{
    public partial class NewBidAskBoardMTPlugin : MTPluginBase<NewBidAskBoardMTOptions, NewBidAskBoardMTGeneralSettings, NewBidAskBoardMTSecureSettings>, ISecuritySettable, ITradeInterface, IBidAskDateReplyed, ISetFields, IQuickTipInterface, ISetHeaderVisibility, ISetBidAskBoardSpecial, IBidCountShowTypeSettable, IShieldFunctionSettable
    {
    

        /// <summary>
        /// Appends the five top-level children to main_panel in a fixed order: ask_panel,
        /// ShirinkPanel, commission_line, bid_panel, BidShirinkPanel. Changing the order of the
        /// Children.Add calls changes the board's vertical arrangement.
        /// </summary>
        private void InitLDefaultlayout()
        {

            // The check mark is re-synced from ShowMoney each time the menu opens, so it stays
            // correct if ShowMoney was changed elsewhere. Handled stops the Opened event from
            // routing further.
            MTPluginContextMenu.Opened += (sender, e) =>
            {
                show_money_item.IsChecked = ShowMoney;
                e.Handled = true;
            };

            MTPluginTitleBar.TitleLabel.Content = "买卖五档";
            // The icon is created only when this config is on; otherwise InnerTradeSwitch is never
            // assigned here, which is why UpdateWidget checks it for null.
            if (Helpers.GetSpecialConfig(Functions.InnerTradeSwitch))//控制面板开启内嵌交易
            {
                InitInnerTradeEntry();
                MTPluginTitleBar.AddTailElements(InnerTradeSwitch); //增加HeaderTail
            }
            MTPluginTitleBar.Visibility = HeaderVisibility;

            // The label docks left, the icon docks right and the list box is added last, so with
            // LastChildFill the list box takes the remaining width.
            ask_panel.LastChildFill = true;
            Label label_data_area_ask = new Label() { Width = 20, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, BorderThickness = new Thickness(0, 0, 0, 0) };
            label_data_area_ask.SetContentKey("BidAskBoard.AskOrder");//就是“卖”这一侧的文字（卖五、卖十、卖笔）
            // This stack holds the limit-up analysis panels. It is placed in ShirinkPanel, not
            // ask_panel, and is also kept in _mainStackPanel.
            var ask_Grid = new StackPanel() { Name = "AskMainStack", Orientation = System.Windows.Controls.Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };

            var modelBoardAsk_border_area_ask = new Border() { Child = ask_Grid, BorderThickness = new Thickness(0, 0, 0, 0) };
            modelBoardAsk_border_area_ask.SetBorderBrushKey(BrushKeys.L2);
            _mainStackPanel = ask_Grid;
            // Each value's Panel is stacked vertically in the enumeration order of
            // LimitUpAnalysis.Values.
            foreach (var arrays in LimitUpAnalysis.Values)
            {
                ask_Grid.Children.Add(arrays.Panel);
            }
            var askImage = InitRightImage(ImageType.UpperLeft);
            ask_LeftImage.Content = askImage;
            ask_LeftImage.Width = 20;
            ask_LeftImage.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            ask_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            ask_LeftImage.ToolTip = "涨停分析";
            ask_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            ask_LeftImage.SetBorderBrushKey(BrushKeys.L2);
            // Clicking the ask icon moves this transform's X from the ask panel width minus the
            // icon width down to 0. For example, a 300-wide panel with a 20-wide icon starts the
            // stack at 280, so it slides in from the right.
            TranslateTransform askTranslateTransform = new TranslateTransform();
            ask_Grid.RenderTransform = askTranslateTransform;




            ask_LeftImage.MouseLeftButtonDown += (sender, e) =>
            {
                var doubleAnimation = AnimationCacheHelper.GetDoubleAnimation(ask_panel.ActualWidth - ask_LeftImage.ActualWidth, 0, 500, false);
                IsAskShinkPanelVisible = true;
                askTranslateTransform.BeginAnimation(TranslateTransform.XProperty, doubleAnimation);

            };

            // When the slide panel becomes visible it takes the ask list box's height, so the
            // swapped-in content fills the same vertical space.
            ShirinkPanel.IsVisibleChanged += (d, e) =>
            {
                if ((bool)e.NewValue)
                {
                    ShirinkPanel.Height = ask_list_box.ActualHeight;
                }
            };

            ask_LeftImage.MouseEnter += (d, s) => { MouseEnter(askImage); };
            ask_LeftImage.MouseLeave += (d, s) => { MouseLeaves(askImage); };
            label_data_area_ask.SetBorderBrushKey(BrushKeys.L2);
            // The ask side uses descending index sorting and the bid side uses ascending, both
            // with 5 as the count argument.
            ask_list_box = create_single_bid_ask_list_box(Index_sorting.discending, 5);

            // AskContextMenu keeps a reference to the menu built together with the list box.
            AskContextMenu = ask_list_box.ContextMenu;
            ask_list_box.Name = "testListBox";
            ask_list_box.MouseDoubleClick += Ask_list_box_MouseDoubleClick;
            ask_list_box.BorderThickness = new Thickness(1, 0, 0, 0);
            ask_list_box.SetBorderBrushKey(BrushKeys.L2);
            // Reads the ListBox template part named "Bd" through the non-public GetTemplateChild,
            // expecting a Border that wraps a ScrollViewer, and turns off horizontal scrolling.
            // Tag marks a viewer that has already been adjusted, so a repeated Loaded does
            // nothing. A failure in the reflection call is logged and reported to APM instead of
            // escaping the handler.
            ask_list_box.Loaded += (sender, e) =>
            {
                try
                {
                    var presenter = typeof(System.Windows.Controls.ListBox).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ask_list_box, new object[] { "Bd" }) as Border;
                    if (presenter != null && presenter.Child != null)
                    {
                        ScrollViewer Pres = presenter.Child as ScrollViewer;
                        if (Pres != null && Pres.Tag == null) //再triggers里加载的，所以不用判断是否加载
                        {
                            Pres.Tag = 1;//只修改一次
                            Pres.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("ask_list_box.Loaded:" + ex.Message);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = nameof(NewBidAskBoardMTPlugin), Business = "sdk_list_box.Loaded" }, ex);
                }



            };
            // While only the ask list is shown, its height changes are copied to BidShirinkPanel,
            // so the bid slide panel stays the right height. The bid list's SizeChanged handler
            // mirrors this for ShirinkPanel.
            ask_list_box.SizeChanged += (sender, e) =>
        {
            if (!bid_list_box.IsVisible && e.HeightChanged && ask_list_box.IsVisible)
            {
                BidShirinkPanel.Height = e.NewSize.Height;
            }
        };
            ask_panel.AddChild(label_data_area_ask, Dock.Left);
            ask_panel.AddChild(ask_LeftImage, Dock.Right);
            ask_panel.AddChild(ask_list_box, Dock.Right);
            main_panel.Children.Add(ask_panel);

            // The icon is docked right first, and the border holding the analysis stack is added
            // last, so it fills what is left.
            ShirinkPanel.LastChildFill = true;
            var askTempImage = InitRightImage(ImageType.UpperRight);
            Shrink_LeftImage.Content = askTempImage;
            Shrink_LeftImage.Width = 20;
            Shrink_LeftImage.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            Shrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            Shrink_LeftImage.ToolTip = "涨停分析";
            Shrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            Shrink_LeftImage.SetBorderBrushKey(BrushKeys.L2);
            // One animation instance is reused for every click, and its From is reset from the
            // current list width before each run.
            DoubleAnimation TransShirkDoubleAnimation = new DoubleAnimation { Duration = new Duration(TimeSpan.FromSeconds(0.5)) };
            TranslateTransform transShrinkform = new TranslateTransform();
            ask_list_box.RenderTransform = transShrinkform;




            // Collapses the slide panel and moves the ask list box in from the left. For a
            // 280-wide list, X runs from -280 to 0.
            Shrink_LeftImage.MouseDown += (sender, e) =>
            {
                IsAskShinkPanelVisible = false;
                TransShirkDoubleAnimation.From = -ask_list_box.ActualWidth;
                TransShirkDoubleAnimation.To = 0;
                transShrinkform.BeginAnimation(TranslateTransform.XProperty, TransShirkDoubleAnimation);
            };

            Shrink_LeftImage.MouseEnter += (d, s) => { MouseEnter(askTempImage); };
            Shrink_LeftImage.MouseLeave += (d, s) => { MouseLeaves(askTempImage); };
            DockPanel.SetDock(Shrink_LeftImage, Dock.Right);
            ShirinkPanel.Children.Add(Shrink_LeftImage);
            DockPanel.SetDock(modelBoardAsk_border_area_ask, Dock.Left);
            ShirinkPanel.Children.Add(modelBoardAsk_border_area_ask);
            main_panel.Children.Add(ShirinkPanel);
            // The commission line sits between the ask half and the bid half.
            main_panel.Children.Add(commission_line);

            bid_panel.LastChildFill = true;
            Label label_data_area_bid = new Label() { Width = 20, VerticalContentAlignment = System.Windows.VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, BorderThickness = new Thickness(0, 0, 0, 0) };
            label_data_area_bid.SetContentKey("BidAskBoard.BidOrder");//就是“买”这一侧的文字（买五、买十、买笔）
            var bid_grid = new StackPanel() { Name = "BidMainStackPanel", Orientation = System.Windows.Controls.Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center };
            var modelBoardAsk_border_area_bid = new Border() { Child = bid_grid, BorderThickness = new Thickness(0, 0, 0, 0) };
            modelBoardAsk_border_area_bid.SetBorderBrushKey(BrushKeys.L2);
            foreach (var arrays in LimitDownAnalysis.Values)
            {
                bid_grid.Children.Add(arrays.Panel);
            }

            var image = InitRightImage(ImageType.LowerLeft);
            bid_LeftImage.Content = image;
            bid_LeftImage.Width = 20;
            bid_LeftImage.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            bid_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            bid_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            // Unlike the literal ask tooltips, this tooltip is a resource reference, so it follows
            // changes to the resource dictionary.
            bid_LeftImage.SetResourceReference(FrameworkElement.ToolTipProperty, "BidAskBoard.LimitDownAnalysis");
            bid_LeftImage.SetBorderBrushKey(BrushKeys.L2);
            TranslateTransform transformBidImage = new TranslateTransform();
            bid_grid.RenderTransform = transformBidImage;
            bid_LeftImage.MouseLeftButtonDown += (sender, e) =>
            {

                // Works like the ask icon click, but also sets BidShirinkPanel's height before
                // showing it: the ask list's height minus 2.
                var doubleAnimation = AnimationCacheHelper.GetDoubleAnimation(bid_panel.ActualWidth - bid_LeftImage.ActualWidth, 0, 500, false);
                BidShirinkPanel.Height = ask_list_box.ActualHeight - 2;
                IsBidShinkPanelVisible = true;
                transformBidImage.BeginAnimation(TranslateTransform.XProperty, doubleAnimation);
            };

            // When the bid slide panel becomes visible, its height is set to the bid list box's
            // actual height.
            BidShirinkPanel.IsVisibleChanged += (d, e) =>
             {
                 if ((bool)e.NewValue)
                 {
                     BidShirinkPanel.Height = bid_list_box.ActualHeight;
                 }
             };
            bid_LeftImage.MouseEnter += (d, s) => { MouseEnter(image); };
            bid_LeftImage.MouseLeave += (d, s) => { MouseLeaves(image); };
            label_data_area_bid.SetBorderBrushKey(BrushKeys.L2);

            // The bid list box uses ascending index sorting with the same count of 5.
            bid_list_box = create_single_bid_ask_list_box(Index_sorting.ascending, 5);

            BidContextMenu = bid_list_box.ContextMenu;
            bid_list_box.Name = "Bid_List_Box";
            bid_list_box.BorderThickness = new Thickness(1, 0, 0, 0);
            bid_list_box.MouseDoubleClick += Bid_list_box_MouseDoubleClick;
            // This is the same template adjustment as the ask list box, with its own log and APM
            // labels.
            bid_list_box.Loaded += (sender, e) =>
            {
                try
                {
                    var presenter = typeof(System.Windows.Controls.ListBox).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bid_list_box, new object[] { "Bd" }) as Border;
                    if (presenter != null && presenter.Child != null)
                    {
                        ScrollViewer Pres = presenter.Child as ScrollViewer;
                        if (Pres != null && Pres.Tag == null) //再triggers里加载的，所以不用判断是否加载
                        {
                            Pres.Tag = 1;//只修改一次
                            Pres.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Tab_Loaded:" + ex.Message);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = nameof(NewBidAskBoardMTPlugin), Business = "bid_list_box.Loaded" }, ex);
                }
            };
            // While only the bid list is shown, its height changes are copied to ShirinkPanel.
            bid_list_box.SizeChanged += (sender, e) =>
           {
               if (bid_list_box.IsVisible && e.HeightChanged && !ask_list_box.IsVisible)
               {
                   ShirinkPanel.Height = e.NewSize.Height;
               }
           };
            bid_list_box.SetBorderBrushKey(BrushKeys.L2);
            DockPanel.SetDock(label_data_area_bid, Dock.Left);
            bid_panel.Children.Add(label_data_area_bid);
            DockPanel.SetDock(bid_LeftImage, Dock.Right);
            bid_panel.Children.Add(bid_LeftImage);
            DockPanel.SetDock(bid_list_box, Dock.Right);
            bid_panel.Children.Add(bid_list_box);
            main_panel.Children.Add(bid_panel);


            // The layout matches the ask slide panel: icon on the right, limit-down stack filling
            // the rest.
            BidShirinkPanel.LastChildFill = true;
            var tempImage = InitRightImage(ImageType.LowerRight);
            BidShrink_LeftImage.Content = tempImage;
            BidShrink_LeftImage.Width = 20;
            BidShrink_LeftImage.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            BidShrink_LeftImage.HorizontalContentAlignment = HorizontalAlignment.Right;
            BidShrink_LeftImage.ToolTip = "跌停分析";
            BidShrink_LeftImage.BorderThickness = new Thickness(0, 0, 0, 0);
            BidShrink_LeftImage.SetBorderBrushKey(BrushKeys.L2);
            TranslateTransform transformBidImageShriink = new TranslateTransform();
            bid_list_box.RenderTransform = transformBidImageShriink;
            BidShrink_LeftImage.MouseDown += (sender, e) =>
            {
                // Each click gets an animation from AnimationCacheHelper that moves the bid list
                // from minus its width to 0.
                var dataAnimation = AnimationCacheHelper.GetDoubleAnimation(-bid_list_box.ActualWidth, 0, 500, false);
                IsBidShinkPanelVisible = false;
                transformBidImageShriink.BeginAnimation(TranslateTransform.XProperty, dataAnimation);
            };

            BidShrink_LeftImage.MouseEnter += (d, s) => { MouseEnter(tempImage); };
            BidShrink_LeftImage.MouseLeave += (d, s) => { MouseLeaves(tempImage); };

            DockPanel.SetDock(BidShrink_LeftImage, Dock.Right);
            BidShirinkPanel.Children.Add(BidShrink_LeftImage);

            DockPanel.SetDock(modelBoardAsk_border_area_bid, Dock.Left);
            BidShirinkPanel.Children.Add(modelBoardAsk_border_area_bid);
            main_panel.Children.Add(BidShirinkPanel);
        }

        /// <summary>
        /// Creates the inner-trade icon. Clicking it flips the shared switcher state and does not
        /// touch this plugin's own state.
        /// </summary>
        private void InitInnerTradeEntry()
        {
            InnerTradeSwitch = new WeldalioIcon("DrawingGroup.InnerTrade")
            {
                Name = "WeldalioInnerTradeSwitch",
                SizePattern = IconSizePattern.S14,
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip = "内嵌交易开关",
            };

            InnerTradeSwitch.MouseDown += (object sender, MouseButtonEventArgs e) =>
            {
                VeldaFenManager.Switcher.IsSwitchOn = !VeldaFenManager.Switcher.IsSwitchOn;
            };

            // This handler subscribes to a static event while the plugin is loaded and is removed
            // on unload, so the manager holds no reference to a plugin that has left the tree.
            Loaded += (s, e) =>
            {
                // Removing before adding keeps exactly one subscription even if Loaded fires
                // several times.
                VeldaFenManager.OnEntryNeedTips -= ShowInnerTradeEntryTips;
                VeldaFenManager.OnEntryNeedTips += ShowInnerTradeEntryTips;
            };
            // Unsubscribing on Unloaded stops tips from being raised for a plugin that is not in
            // the tree.
            Unloaded += (s, e) => VeldaFenManager.OnEntryNeedTips -= ShowInnerTradeEntryTips;
            // If the plugin is already loaded when this runs, Loaded has already fired, so the
            // subscription is made here directly.
            if (IsLoaded)
            {
                VeldaFenManager.OnEntryNeedTips -= ShowInnerTradeEntryTips;
                VeldaFenManager.OnEntryNeedTips += ShowInnerTradeEntryTips;
            }
        }

        /// <summary>
        /// Shows a callout to the left of the inner-trade icon, but only while the icon is visible.
        /// A new popup is built each time, with offsets of 16 and 20 and a duration argument of 5.
        /// </summary>
        private void ShowInnerTradeEntryTips()
        {
            {
                if (InnerTradeSwitch.Visibility != Visibility.Visible) return;
                CalloutPopup toolTip = new CalloutPopup
                {
                    FinalPoint = new Point(0.9, -0.25),
                    VerticalOffset = 16,
                    HorizontalOffset = 20
                };
                toolTip.AttachControl(InnerTradeSwitch);
                toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
                toolTip.PlacementTarget = InnerTradeSwitch;
                toolTip.Show("记得来这里找我哦~", 5);
            }
        }

        /// <summary>
        /// Returns a new 14×68 icon for each call, so every host gets its own element. Any
        /// ImageType not listed falls back to the arrow icon.
        /// </summary>
        private static WeldalioIcon InitRightImage(ImageType imageType)
        {
            var width = 14; var height = 68;
            switch (imageType)
            {
                case ImageType.LowerLeft://买　左
                    return new WeldalioIcon("DrawingGroup.LowerLeft") { Height = height, Width = width };
                case ImageType.LowerRight://买 右
                    return new WeldalioIcon("DrawingGroup.LowerRight") { Height = height, Width = width };
                case ImageType.UpperLeft://卖　左
                    return new WeldalioIcon("DrawingGroup.UpperLimitLeft") { Height = height, Width = width };
                case ImageType.UpperRight://　卖　右
                    return new WeldalioIcon("DrawingGroup.UpperLimitRight") { Height = height, Width = width };
                default:
                    return new WeldalioIcon("DrawingGroup.arrow.right2") { Height = height, Width = width };
            }
        }

        /// <summary>
        /// Hover swaps the icon background between the F4 and F2 brush keys. Using resource
        /// references means theme changes still apply.
        /// </summary>
        private static void MouseEnter(WeldalioIcon tempImage)
        {
            tempImage.SetResourceReference(Border.BackgroundProperty, BrushKeys.F4);
        }

        private static void MouseLeaves(WeldalioIcon tempImage)
        {
            tempImage.SetResourceReference(Border.BackgroundProperty, BrushKeys.F2);
        }

        #region ISecuritySettable Members
        /// <summary>
        /// Setting the same security returns early, so the feed is not restarted. A new value
        /// clears the cached limit-up price to NaN and the detail marks. It then passes the
        /// security to each child part that exists.
        /// </summary>
        public Security Security
        {//改证券代码后的反应，用到了context，pane等不稳定的ui对象，必须在同一个Invoke里
            get
            {
                return _security;
            }
            set
            {
                if (_security == value)
                    return;
                _security = value;
                _curLimitUp = double.NaN;
                ClearDetialMark();
                if (BiddingWidget != null)
                    (BiddingWidget as ISecuritySettable).Security = _security;
                if (fullSpeedAsk != null)
                    fullSpeedAsk.Security = _security;
                if (fullSpeedBid != null)
                    fullSpeedBid.Security = _security;
                if (ask_security != null)
                    ask_security.Security = _security;
                if (bid_security != null)
                    bid_security.Security = _security;
                // security_part is updated only if the pointer is over the commission line at that
                // moment.
                if (commission_line.IsMouseOver)
                    security_part.Security = _security;

                // The feed is restarted only when loaded; otherwise it is left until later.
                if (IsLoaded)
                {
                    StartDataFeed();//拿到新的dataprocessor
                }

                // UpdateWidget is queued with the captured value, at Normal priority when loaded
                // and Background priority otherwise. Quick successive changes queue one update
                // each, in order.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateWidget(value);
                }), IsLoaded ? System.Windows.Threading.DispatcherPriority.Normal : System.Windows.Threading.DispatcherPriority.Background);
            }

        }

        /// <summary>
        /// The inner-trade icon is shown only when all of these hold: the config is on, the icon
        /// exists, the security is supported, the data did not come from the super-trade cache, and
        /// the top page of PageStack is not the multi-stock page. The name, context menu and title
        /// are then refreshed.
        /// </summary>
        private void UpdateWidget(Security value)
        {
            if (Helpers.GetSpecialConfig(Functions.InnerTradeSwitch) && InnerTradeSwitch != null)
            {
                if (VeldaFenConfig.IsSecuritySupport(value) && !IsDataFromSuperTradeCache && ModuleHost.Product.MainWidget.PageStack[ModuleHost.Product.MainWidget.PageStack.Count - 1].Name != PageNames.MultiStockPage)
                    InnerTradeSwitch.Visibility = Visibility.Visible;
                else
                    InnerTradeSwitch.Visibility = Visibility.Collapsed;
            }
            this.DefaultGetNameAsync();
            SetContextMenuVisibility();
            SetTitle();
        }

        /// <summary>
        /// Builds the title resource key as "BidAskBoard." plus a depth part plus a unit part. The
        /// depth is "Five" unless _key is "level2", where Ten gives "Ten" and Full gives "N". The
        /// unit is "Hand" or "Money", and Hand becomes "Denomination" for Shanghai bond, Shenzhen
        /// bond and USTD markets. For example, level2, Ten, Hand on a Shanghai bond gives
        /// "BidAskBoard.TenDenomination".
        /// </summary>
        private void SetTitle()
        {
            string title = "Five";
            if (_key == "level2")
            {
                if (ShowCount == ShowCountMode.Ten)
                {
                    title = "Ten";
                }
                else if (ShowCount == ShowCountMode.Full)
                {
                    title = "N";
                }
            }
            string location = bid_count_show_type == Sdk.bid_count_show_type.Hand ? "Hand" : "Money";
            if (bid_count_show_type == Sdk.bid_count_show_type.Hand && Security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD))
            {
                location = "Denomination";
            }
            MTPluginTitleBar.TitleLabel.SetContentKey("BidAskBoard." + title + location);
        }
        #endregion
        #region IBidAskDateReplyed

        /// <summary>
        /// UpdateWidget reads this flag to hide the inner-trade icon for cached data.
        /// </summary>
        public bool IsDataFromSuperTradeCache { get; set; }

        public DateTime CurTime
        {
            get
            {
                return _CurTime;
            }
            // Unlike Security, this setter has no equality check, so every assignment triggers
            // UpdateDataBySuperTradeCurTime.
            set
            {
                _CurTime = value;
                UpdateDataBySuperTradeCurTime();
            }
        }
        #endregion
    }
}
