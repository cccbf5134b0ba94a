/*
 * Shows a scrolling feed of unusual market events for Shanghai and Shenzhen A shares in a grid of
 * WatchPanel cells, plus a settings dialog that picks which event kinds appear and sets the volume
 * and percent thresholds. Loading runs as a chain: a Shanghai snapshot request, then from its
 * reply a Shenzhen request, then from that reply the table is filled and live subscriptions open
 * for both markets. Every raw event that passes the field checks goes into OrginalDataList.
 * AllDataList keeps those that pass the enabled-kind and threshold filters, and FavourteDataList
 * and SingleDataList hold its favourite and current-security subsets. The FirstIndex setter
 * chooses the active list, clamps the scroll offset and repaints the visible panels, so almost
 * every data, filter, size or security change ends by assigning it.
 */
using MiniAppDelegate = Weldalio.Sdk.MiniAppDelegate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using Weldalio.Core;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.DataModel.Business;
using Theme = Weldalio.UI.Theme;

namespace Module.WatchAssist
{
    /// <summary>
    /// Widget that owns the event lists, the panel grid and the settings dialog. It routes security
    /// changes from the ISecuritySettable interface and exposes the mini-app configuration members.
    /// </summary>
    public class WatchAssistWidget : Widget, ISecuritySettable, ISummaryRankAndWatchAssistConfigurable, IMiniAppConfig
    {
        /// <summary>
        /// subscriptor_sha holds the ShanghaiStockA push subscription and subscriptor_sza the
        /// ShenzhenStockA one. DoAllSubscribe opens both, and only after both snapshot replies are
        /// in. cancle_all_request_and_subscriptor cancels both and sets them to null.
        /// </summary>
        protected Subscriptor subscriptor_sha;
        protected Subscriptor subscriptor_sza;
        /// <summary>
        /// unusual_event_requestor is the Shanghai snapshot request sent by do_all_request.
        /// shenzhen_unusual_event_requestor is the Shenzhen request that handle_requestor sends
        /// after the first reply. Both are kept so that a stop in the middle of the chain can
        /// cancel whichever one is still pending.
        /// </summary>
        private Requestor unusual_event_requestor;
        private Requestor shenzhen_unusual_event_requestor;
        /// <summary>
        /// Settings window. The tree item handlers built in MakeConfigTreeView change its Height
        /// through this field when they are clicked, not when they are built. They therefore act on
        /// whichever window ShowSetDialog assigned most recently.
        /// </summary>
        private WeldalioWindow set_window;

        /// <summary>
        /// Event types whose transaction_amount is divided by 100 before it is stored; for example,
        /// 40000 is stored as 400. GetStringNumber shows the same twelve kinds as whole board-lot
        /// counts, and the single-trade kinds compare the stored value against SEL_Volume.
        /// </summary>
        private List<int> VolumeIdList = new List<int> { UnusualSubIDs.BigBuy, UnusualSubIDs.BigSell, UnusualSubIDs.SuperBigBuyInitiative,
                                    UnusualSubIDs.SuperBigBuyPassive, UnusualSubIDs.SuperBigSellInitiative, UnusualSubIDs.SuperBigSellPassive,
                                    UnusualSubIDs.SuperBigBidPassive, UnusualSubIDs.SuperBigAskInitiative, UnusualSubIDs.TractorBid,
                                    UnusualSubIDs.TractorAsk, UnusualSubIDs.VeryLowBid, UnusualSubIDs.VeryHighAsk
                                    };

        /// <summary>
        /// Minimum stored amount for the single-trade buy and sell kinds (dbmr, dbmc). It is loaded
        /// from text_node/sel_volume and is 0 when that text is missing or does not parse, and a
        /// threshold of 0 lets every such event through.
        /// </summary>
        private double SEL_Volume = 0; //现手大于这个的单笔成交主买和成交主卖的数值设定

        private readonly int BUYMLDY_IN = UnusualSubIDs.BigBuy; // 买盘买入
        private readonly int SELL_OUT = UnusualSubIDs.BigSell; //卖盘卖出

        /// <summary>
        /// Minimum percent for the quick rise and fall kinds (jsls, mldy). The comparison uses
        /// Math.Abs, so a fall of -2.0 passes a threshold of 1.8.
        /// </summary>
        private double SEL_Percent = 0; // 涨幅或者跌幅

        private readonly double watch_width = 230;//盯盘助手单个控件的宽度
        /// <summary>
        /// Number of rows asked for in each market's snapshot request.
        /// </summary>
        private readonly int row_count = 100; //订阅的数量
        /// <summary>
        /// Number of panels shown at once, rows times columns, set by the size handler. It is 0
        /// until the first layout, and while it is 0 ShowDataToView paints nothing.
        /// </summary>
        private int ViewCount = 0; //一次可以查看的数量


        /// <summary>
        /// Favourite securities. The change handler replaces this list as a whole, and both the
        /// swap and the filters that read the list take _sync.
        /// </summary>
        private List<Security> my_favourite_list = new List<Security>();
        /// <summary>
        /// Every event that passed the field checks, before any filtering, and guarded by _sync. It
        /// is kept across settings changes so fill_data_to_table can filter it again with new
        /// settings, and it is cleared only when the feed is cancelled.
        /// </summary>
        private List<item_data> OrginalDataList = new List<item_data>();
        /// <summary>
        /// OrginalDataList after the enabled-kind and threshold filters, in time order when
        /// rebuilt. Push updates append new rows at the end.
        /// </summary>
        private List<item_data> AllDataList = new List<item_data>();
        /// <summary>
        /// Subsets of AllDataList: the rows whose code is a favourite, and the rows whose code
        /// matches the current security.
        /// </summary>
        private List<item_data> FavourteDataList = new List<item_data>();
        private List<item_data> SingleDataList = new List<item_data>();

        /// <summary>
        /// Security whose events the CurrentSecurity filter shows; it starts as
        /// Security.BadSecurity.
        /// </summary>
        private Security _current_security = Security.BadSecurity;
        /// <summary>
        /// Explicit interface member that forwards to the public security property, so setting it
        /// through the interface refreshes the view in the same way.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        /// <summary>
        /// Setting a security hides the new-events tip, rebuilds SingleDataList for that security
        /// and jumps to the newest rows. All of this happens whichever filter is active.
        /// </summary>
        public Security security
        {
            get
            {
                return _current_security;
            }
            set
            {
                _current_security = value;
                Tipborder.Visibility = Visibility.Collapsed;
                UpdataSingleData();
                // Assigning Count minus ViewCount, then clamped by the setter, is how this code
                // shows the newest rows.
                FirstIndex = GetCurrentDataCount() - ViewCount;
            }
        }

        /// <summary>
        /// Lock shared by OrginalDataList, the favourites list and parts of the AllDataList
        /// updates.
        /// </summary>
        private object _sync = new object();

        private int _FirstIndex = 0;
        /// <summary>
        /// Scroll offset into the active filter's list. The setter clamps the value to the range 0
        /// to Count minus ViewCount and repaints at once. For example, with 120 items and ViewCount
        /// 30, assigning 100 stores 90 and assigning -5 stores 0. With only 10 items, every value
        /// becomes 0.
        /// </summary>
        private int FirstIndex
        {
            get
            {
                return _FirstIndex;
            }
            set
            {
                // Each branch clamps against its own list, so after a filter switch the offset can
                // never point past the end of the new list.
                if (CurrentFilter == DisplayFilter.MyFavourite)
                {
                    _FirstIndex = Math.Max(0, Math.Min(value, FavourteDataList.Count - ViewCount));
                    ShowDataToView(_FirstIndex, FavourteDataList);
                }
                else if (CurrentFilter == DisplayFilter.CurrentSecurity)
                {
                    _FirstIndex = Math.Max(0, Math.Min(value, SingleDataList.Count - ViewCount));
                    ShowDataToView(_FirstIndex, SingleDataList);
                }

                else if (CurrentFilter == DisplayFilter.FullMarket)
                {
                    _FirstIndex = Math.Max(0, Math.Min(value, AllDataList.Count - ViewCount));
                    ShowDataToView(_FirstIndex, AllDataList);
                }
            }
        }

        /// <summary>
        /// Paints ViewCount panels starting at DataList[CacheIndex] and clears panels that have no
        /// row. It stops at the number of panels created so far, so a ViewCount larger than that is
        /// harmless. Once the view sits at the bottom, the tip is hidden, so reaching the newest
        /// rows by any route dismisses it.
        /// </summary>
        private void ShowDataToView(int CacheIndex, List<item_data> DataList)
        {
            // No panels means the first size pass has not run yet, so there is nothing to paint.
            if (PanelesList.Count <= 0)
            {
                return;
            }

            int max_count = DataList.Count;

            for (int i = 0; i < ViewCount; i++)
            {
                if (i >= PanelesList.Count)
                {
                    return;
                }
                WatchPanel panel = PanelesList[i];
                if (i < max_count)
                {
                    UpdatePanel(DataList[i + CacheIndex], panel);
                }
                else
                {
                    panel.ClearAll();
                }
            }
            // FirstIndex already holds the clamped offset here because the setter stores it before
            // calling this method.
            if (FirstIndex == GetCurrentDataCount() - ViewCount)
            {
                Tipborder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Dialog buttons. make_content_panel replaces them with new ones each time the dialog is
        /// built.
        /// </summary>
        private Button selectall_btn = new Button();
        private Button unselectall_btn = new Button();
        private Button yes_btn = new Button();
        private Button cancel_btn = new Button();
        private Button recover_btn = new Button();

        /// <summary>
        /// Threshold text boxes, replaced by the spinner builders each time the dialog opens. The
        /// reset and OK handlers work on whichever boxes were built last.
        /// </summary>
        private TextBox sel_volume_box = new TextBox();
        private TextBox sel_percent_box = new TextBox();

        /// <summary>
        /// Panels created on demand by the size handler and never removed. Panels beyond ViewCount
        /// are collapsed with Index -1, and visible panels carry Index equal to their position.
        /// </summary>
        List<WatchPanel> PanelesList = new List<WatchPanel>();

        /// <summary>
        /// Vertical wrap panel, so panels fill column by column. It is focusable so it receives the
        /// keyboard, wheel and focus-loss handlers.
        /// </summary>
        private WrapPanel WrapMainPanel = new WrapPanel { Orientation = Orientation.Vertical, Focusable = true };
        private DockPanel MainPanle = new DockPanel();
        /// <summary>
        /// Target column width: the size handler fits as many 250-pixel columns as the width
        /// allows, with a minimum of one.
        /// </summary>
        private double SigWidth = 250;

        /// <summary>
        /// Title bar filter button. Its text is later set from a resource key that depends on the
        /// active filter.
        /// </summary>
        private ComboxButton filter_button = new ComboxButton { BorderThickness = new Thickness(0), Background = Brushes.Transparent, Height = 22, Content = "短线精灵全市场", FontSize = Theme.SmallestFontSize, Padding = new Thickness(5, 0, 0, 0) };

        /// <summary>
        /// Title bar icons: the first opens the mini window and the second opens the settings
        /// dialog.
        /// </summary>
        private System.Windows.Controls.Label mini_helper_label = new System.Windows.Controls.Label { Width = 18, Height = 18, Background = System.Windows.Media.Brushes.Transparent, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 5, 0), BorderThickness = new Thickness(0) };
        private System.Windows.Controls.Label set_button = new System.Windows.Controls.Label { Width = 16, Height = 16, Background = System.Windows.Media.Brushes.Transparent, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 5, 0), BorderThickness = new Thickness(0) };


        private DockPanel title_dock = new DockPanel { Margin = new Thickness(5), LastChildFill = false };

        /// <summary>
        /// Bottom-centred notice that ShowTipMessage shows when rows arrive while the view is away
        /// from the newest rows. Clicking it jumps to the newest rows.
        /// </summary>
        private Border Tipborder = new Border { CornerRadius = new CornerRadius(3), HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom, Visibility = System.Windows.Visibility.Collapsed };

        private Security _security = Security.BadSecurity;
        public List<double> list_width = new List<double> { 60, 54, 66, 60 };

        /// <summary>
        /// A measured glyph in the smallest font; its height plus 2 pixels is the row height used
        /// to count how many panel rows fit.
        /// </summary>
        private static System.Windows.Media.FormattedText max_size = OS.make_formatted_text("国", System.Windows.Media.Brushes.White, Theme.GetFontSize("FontSize.Smallest"));
        private static double row_height = max_size.Height + 2;

        /// <summary>
        /// Makes the tip visible and slides it up to its place over one second, starting from an
        /// offset equal to its ActualHeight. If the tip is already visible the method returns, so a
        /// stream of pushes does not restart the animation.
        /// </summary>
        private void ShowTipMessage()
        {
            if (Tipborder.Visibility == System.Windows.Visibility.Visible)
            {
                return;
            }
            Tipborder.Visibility = System.Windows.Visibility.Visible;

            TranslateTransform up_transform = new TranslateTransform();
            DoubleAnimation rise_animation = new DoubleAnimation();
            Duration one_second = new Duration(TimeSpan.FromSeconds(1));
            Tipborder.RenderTransform = up_transform;
            up_transform.Y = Tipborder.ActualHeight;

            rise_animation.To = 0;
            rise_animation.Duration = one_second;
            up_transform.BeginAnimation(TranslateTransform.YProperty, rise_animation);

        }

        /// <summary>
        /// Loads the favourites and builds the title bar, thresholds and enabled-kind map through
        /// init_watch, then wires the events. Settings saves refill the table, favourite changes
        /// rebuild their subset and keyboard-elf results set the security. Size changes rebuild the
        /// grid, and mouse and keys drive panel focus and scrolling.
        /// </summary>
        public WatchAssistWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            my_favourite_list = Weldalio.Sdk.DataService.Current.Provider.selfstock.query();
            init_watch();
            // WatchAssistManager raises this after the settings dialog saves, so every widget
            // registered here filters its data again.
            WatchAssistManager.instance.change_dic_check_event += new WatchAssistManager.change_dic_check_delegate(fill_data_to_table);

            // The list swap happens under _sync. The subset rebuild and repaint go through
            // Dispatcher.BeginInvoke so they run on the widget's own dispatcher thread.
            Weldalio.Sdk.DataService.Current.Provider.selfstock.changed += (sender, e) =>
            {
                lock (_sync)
                {
                    my_favourite_list.Clear();
                    my_favourite_list = Weldalio.Sdk.DataService.Current.Provider.selfstock.query();
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdataFavouriteData();
                    // After the favourites change, the view jumps to the newest rows of the active
                    // list.
                    FirstIndex = GetCurrentDataCount() - ViewCount;

                }));
            };

            ConsoleCommands.keyboard_elf_result_cast.command_binding.Executed += (object sender, ExecutedRoutedEventArgs e) =>
            {
                // The command parameter is cast with as, and its new_security becomes the current
                // security, which rebuilds the CurrentSecurity view.
                Security new_security = (e.Parameter as KeyboardElfResultCastArgs).new_security;
                this.security = new_security;
            };

            SizeChanged += WatchAssistWidget_SizeChanged;

            // The mini-window button is shown only when the widget becomes visible inside the
            // application's main window, and is collapsed in any other window.
            this.IsVisibleChanged += (sender, e) =>
                {
                    if ((bool)e.NewValue == true)
                    {
                        if (Window.GetWindow(this) == Application.Current.MainWindow)
                        {
                            mini_helper_label.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            mini_helper_label.Visibility = Visibility.Collapsed;
                        }
                    }
                };

            // Double clicks are detected from ClickCount on the bubbling event. The preview
            // handler runs first and moves the panel focus to the panel under the mouse.
            MouseLeftButtonDown += (sender, e) => { if (e.ClickCount == 2) OnMouseDoubleClick(sender, e); };
            PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;

            WrapMainPanel.PreviewKeyDown += new KeyEventHandler(WrapMainPanel_PreviewKeyDown);
            WrapMainPanel.PreviewMouseWheel += new MouseWheelEventHandler(WrapMainPanel_PreviewMouseWheel);
            // Losing focus removes the highlight from the focused panel.
            WrapMainPanel.LostFocus += WatchAssistWidget_LostFocus;
            // The tip's text comes from a resource key, and its brushes follow theme keys.
            BorderExtension.SetBackgroundKey(Tipborder, "Brush.ControlPressed");
            TextBlock textBlock = new TextBlock { Padding = new Thickness(5, 2, 5, 2) };
            TextBlockExtension.SetForegroundKey(textBlock, "Brush.Text");
            textBlock.SetResourceReference(TextBlock.TextProperty, "WatchAssist.NewNotify");
            Tipborder.Child = textBlock;
            Tipborder.PreviewMouseDown += Tipborder_PreviewMouseDown;
        }

        /// <summary>
        /// Clicking the tip jumps to the newest rows, and ShowDataToView then hides the tip.
        /// </summary>
        private void Tipborder_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            FirstIndex = GetCurrentDataCount() - ViewCount;
        }

        /// <summary>
        /// Removes the focus highlight from the focused panel, if any, and marks the event handled.
        /// </summary>
        void WatchAssistWidget_LostFocus(object sender, RoutedEventArgs e)
        {
            int i = GetIndex();
            if (i >= 0)
            {
                PanelesList[i].UnFocus();
            }
            e.Handled = true;
        }

        /// <summary>
        /// A negative delta scrolls down and a positive delta scrolls up, by the system wheel line
        /// count capped at ViewCount-1 so one notch never turns a whole page. For example, 3 lines
        /// with ViewCount 30 moves 3, but with ViewCount 2 it moves 1.
        /// </summary>
        void WrapMainPanel_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Key SignalKey = e.Delta < 0 ? Key.Down : Key.Up;
            int MoveDelta = Weldalio.Sdk.Helpers.system_scrollwheel_length;
            if (MoveDelta >= ViewCount)
            {
                MoveDelta = ViewCount - 1;
            }
            if (SignalKey == Key.Up)
            {
                DoKeyUp(MoveDelta, true);
            }
            else
            {
                DoKeyDown(MoveDelta, true);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Up and Down move one panel, and Page Up and Page Down (Key.Prior and Key.Next) move a
        /// whole page. Every key reaching this handler is marked handled, including keys that do
        /// nothing here.
        /// </summary>
        void WrapMainPanel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }
            if (e.Key == Key.Prior)
            {
                DoKeyUp(ViewCount);
            }
            else if (e.Key == Key.Next)
            {
                DoKeyDown(ViewCount);
            }
            else if (e.Key == Key.Up)
            {
                DoKeyUp(1);
            }
            else if (e.Key == Key.Down)
            {
                DoKeyDown(1);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Moves focus count panels back. It needs a focused panel and does nothing without one. If
        /// the target is still on screen, only the focus moves. Otherwise the list scrolls back by
        /// count and the first panel takes focus; for example, focus at 2 with count 5 scrolls up 5
        /// and focuses panel 0.
        /// </summary>
        private void DoKeyUp(int count, bool IsMouseWheel = false)
        {
            int i = GetIndex();
            if (i < 0)
            {
                return;
            }
            // index can be negative, and a negative value sends control to the scroll branch.
            int index = i - count;

            if (index >= 0 && index < PanelesList.Count)
            {
                PanelesList[i].UnFocus();
                PanelesList[index].SetFocus();
            }
            else
            {
                // Near the top the clamp keeps FirstIndex at 0, so pressing Up there only moves
                // the focus to the first panel.
                FirstIndex = FirstIndex - count;
                PanelesList[i].UnFocus();
                PanelesList[0].SetFocus();
            }
        }



        /// <summary>
        /// Mirror of DoKeyUp. If i plus count is still below ViewCount, only the focus moves.
        /// Otherwise the list scrolls forward by count and the last visible panel takes focus; for
        /// example, focus 28, count 5 and ViewCount 30 scrolls by 5 and focuses panel 29. At the
        /// end of the list, the clamp holds the view on the newest rows.
        /// </summary>
        private void DoKeyDown(int count, bool IsMouseWheel = false)
        {
            int i = GetIndex();
            if (i < 0)
            {
                return;
            }

            int index = i + count;

            // The limit is ViewCount, not the panel count, because panels past ViewCount exist but
            // are collapsed.
            if (index < ViewCount)
            {
                PanelesList[i].UnFocus();
                PanelesList[index].SetFocus();
            }
            else
            {
                FirstIndex = FirstIndex + count;
                PanelesList[i].UnFocus();
                PanelesList[ViewCount - 1].SetFocus();
            }

        }

        private double min_width = 235.5;
        /// <summary>
        /// Title bar, 22 pixels high; its actual height is subtracted from the space left for rows.
        /// </summary>
        private DockPanel TitlePanel = new DockPanel { Margin = new Thickness(0, 0, 0, 0), Height = 22 };

        /// <summary>
        /// Resource keys for the filter menu headers. The filter button uses the same key with DXJL
        /// appended, so a new filter needs both resources.
        /// </summary>
        private Dictionary<DisplayFilter, string> MenuHeadersKeys = new Dictionary<DisplayFilter, string>
        {
            { DisplayFilter.FullMarket, "WatchAssist.FullMarket" },
            { DisplayFilter.MyFavourite, "WatchAssist.MyFavourite" },
            { DisplayFilter.CurrentSecurity, "WatchAssist.CurrentSecurity" }
        };

        /// <summary>
        /// Rebuilds the grid on resize. The local named Width holds the height left below the title
        /// bar, and Height holds the widget's width. For example, ActualHeight 300 minus a 22-pixel
        /// title leaves 277, and with row_height 18 that gives 15 rows. ActualWidth 600 divided by
        /// 250 gives 2 columns, so ViewCount is 30 and each item is 300 by about 18.5.
        /// </summary>
        void WatchAssistWidget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double Width = this.ActualHeight - TitlePanel.ActualHeight - 1;
            double Height = this.ActualWidth;
            // Before the first layout the sizes are 0; returning here leaves ViewCount and the
            // panels as they were.
            if (Width <= 0 || Height <= 0)
            {
                return;
            }
            int CountLine = (int)(Width / WatchAssistWidget.row_height);//计算有几行
            // A width under 250 still gives one column.
            int CountColumn = ((int)(Height / SigWidth) == 0 ? 1 : (int)(Height / SigWidth));//计算有几列
            if (CountLine <= 0 || CountColumn <= 0)
            {
                return;
            }
            ViewCount = (int)(Width / WatchAssistWidget.row_height);// 一屏显示数 行*列
            // Cells share the space evenly, so every row and column stretches slightly beyond its
            // minimum size.
            double ItemWidth = Height / (CountColumn);
            double ItemHeight = Width / (CountLine);

            ViewCount = CountLine * CountColumn;

            WrapMainPanel.ItemWidth = ItemWidth;
            WrapMainPanel.ItemHeight = ItemHeight;
            if (ViewCount >= 0)
            {
                if (ViewCount > PanelesList.Count)
                {
                    // Panels are only ever added; when the view shrinks later, the extra panels
                    // are collapsed.
                    Helpers.LoopAction(ViewCount - PanelesList.Count, () =>
                        {
                            WatchPanel panel = new WatchPanel();
                            PanelesList.Add(panel);
                            WrapMainPanel.Children.Add(panel);
                        });
                }
                int i = 0;
                // Indexes are reassigned on every pass, so GetIndex always reports positions in
                // the current layout.
                foreach (WatchPanel panel in PanelesList)
                {
                    if (i < ViewCount)
                    {
                        panel.Visibility = Visibility.Visible;
                        panel.Index = i;

                        // In a mini window, each visible panel also gets its mini background.
                        if (this.IsMiniApp == true)
                            panel.SetBackGroundBrush();
                    }
                    else
                    {
                        panel.Visibility = Visibility.Collapsed;
                        panel.Index = -1;
                    }
                    i++;
                }
            }
            // Repaints with the new ViewCount at the newest rows.
            FirstIndex = GetCurrentDataCount() - ViewCount;
        }

        /// <summary>
        /// Which list the view shows: every filtered event, those of favourite securities, or those
        /// of the current security.
        /// </summary>
        enum DisplayFilter
        {
            FullMarket,
            MyFavourite,
            CurrentSecurity,
        }

        /// <summary>
        /// 获取当前筛选条件数据的数目，筛选条件为全市场，自选股，和当前个股
        /// </summary>
        /// <returns></returns>

        private int GetCurrentDataCount()
        {
            if (CurrentFilter == DisplayFilter.MyFavourite)
            {
                return FavourteDataList.Count;
            }

            if (CurrentFilter == DisplayFilter.CurrentSecurity)
            {
                return SingleDataList.Count;
            }

            return AllDataList.Count;
        }

        /// <summary>
        /// Builds the title bar, with the filter button on the left and the settings and
        /// mini-window icons on the right, above the panel area. It then sets the full-market
        /// filter, loads the saved thresholds and loads the enabled-kind map.
        /// </summary>
        private void init_watch()
        {
            DockPanelExtension.SetBackgroundKey(TitlePanel, "Brush.Control");
            DockPanel.SetDock(TitlePanel, Dock.Top);
            DockPanel.SetDock(WrapMainPanel, Dock.Bottom);

            DockPanel.SetDock(filter_button, Dock.Left);
            UiTextExtension.set_ui_text(filter_button, "WatchAssist.WatchAssistAllMarket");
            DockPanel.SetDock(set_button, Dock.Right);
            mini_helper_label.SetResourceReference(ToolTipProperty, "WatchAssist.MiniAssist");

            DockPanel.SetDock(mini_helper_label, Dock.Right);

            TitlePanel.Children.Add(filter_button);

            TitlePanel.Children.Add(set_button);
            TitlePanel.Children.Add(mini_helper_label);

            mini_helper_label.Content = new WeldalioIcon("DrawingGroup.MiniBoard.Mined");
            set_button.Content = new WeldalioIcon("DrawingGroup.Settings");

            // If the mini window's title differs from the one checked here, a new mini window is
            // created with the watch assist flag set. Otherwise the existing window is shown,
            // moved back to Top 10 if it sits above the screen, switched to the watch assist tab
            // and restored if minimized. An already visible window is left alone.
            mini_helper_label.MouseLeftButtonDown += (sender, e) =>
            {
                if (MiniApp.AppWindow.Title != "小窗助手")
                {
                    creatWindow = new InitMiniAppWindow();
                    // The flag is set before CreatWindow runs, so it is already in place while the
                    // window is created.
                    MiniApp.is_cast_watchassist = true;
                    creatWindow.CreatWindow();
                    UserControlExtension.SetBackgroundKey(MiniApp.AppWindow.CaptionBar, "MiniApp.Title");
                }
                else
                {
                    if (MiniApp.AppWindow.IsVisible)
                    {
                        return;
                    }
                    if (MiniApp.AppWindow.Top < 0)
                    {
                        MiniApp.AppWindow.Top = 10;
                    }
                    MiniApp.AppWindow.Show();
                    // If the window content is not a MiniAppBoard, the tab switch and the restore
                    // are skipped.
                    if (!(MiniApp.AppWindow.Content is MiniAppBoard))
                    {
                        return;
                    }
                    (MiniApp.AppWindow.Content as MiniAppBoard).ShowApp(MinAppType.WatchAssistTab, string.Empty, null);
                    if (MiniApp.AppWindow.WindowState == WindowState.Minimized)
                    {
                        MiniApp.AppWindow.WindowState = WindowState.Normal;
                    }

                }
                // Reached only when the window was created or shown; the early returns above skip
                // these two reporting calls.
                Bratenor.Current.SendAction("", "", "小窗短线精灵.content", Bratenor.input_mode_type.action_mini_app_watch_assist, "");
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.Normal,
                   "调出小窗助手", "盯盘助手");
            };
            set_button.MouseLeftButtonDown += (sender, e) =>
            {
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.Normal,
                    "短线精灵设置", "盯盘助手");
                ShowSetDialog();
            };

            MainPanle.Children.Add(TitlePanel);
            MainPanle.Children.Add(WrapMainPanel);

            CurrentFilter = DisplayFilter.FullMarket;

            // The menu is built on the first click. Later clicks only refresh the check marks,
            // because choosing a menu item changes CurrentFilter without updating them.
            filter_button.Click += (sender, e) =>
            {
                if (FilterMenu == null)
                {
                    FilterMenu = MakeFilterMenu();
                }
                else
                {
                    UpdateContextMenuState();
                }

                FilterMenu.PlacementTarget = filter_button;
                FilterMenu.Placement = PlacementMode.Bottom;
                FilterMenu.IsOpen = true;
            };

            // The thresholds are stored as text, and string_to_double turns missing or unreadable
            // text into 0.
            string sel_volume = WatchAssistManager.instance.GetValue("text_node/sel_volume");
            string sel_percent = WatchAssistManager.instance.GetValue("text_node/sel_percent");

            SEL_Volume = string_to_double(sel_volume);
            SEL_Percent = string_to_double(sel_percent);

            // dic_check is static and shared by every instance. It must contain every short name
            // in name_to_watchkeys before get_need_item_data_list runs, because that method reads
            // it with the indexer, which throws KeyNotFoundException for a missing key.
            dic_check.Clear();

            GetCheckItemInfos();

            dic_check = WatchAssistManager.instance.GetAllCheckValue();
        }

        private void GetCheckItemInfos()
        {
            string CJYD = WatchAssistManager.instance.GetValue("check_node/cjyd");
            string ZSYD = WatchAssistManager.instance.GetValue("check_node/zsyd");
            string GDYD = WatchAssistManager.instance.GetValue("check_node/gdyd");
            string DBMR = WatchAssistManager.instance.GetValue("check_node/dbmr");
            string DBMC = WatchAssistManager.instance.GetValue("check_node/dbmc");

            string TDZDBUY = WatchAssistManager.instance.GetValue("check_node/tdzdbuy");
            string TDBDBUY = WatchAssistManager.instance.GetValue("check_node/tdbdbuy");
            string TDZDSELL = WatchAssistManager.instance.GetValue("check_node/tdzdsell");
            string TDBDSELL = WatchAssistManager.instance.GetValue("check_node/tdbdsell");


            string FZTB = WatchAssistManager.instance.GetValue("check_node/fztb");
            string DKZTB = WatchAssistManager.instance.GetValue("check_node/dkztb");
            string FDTB = WatchAssistManager.instance.GetValue("check_node/fdtb");
            string DKDTB = WatchAssistManager.instance.GetValue("check_node/dkdtb");


            string JSLS = WatchAssistManager.instance.GetValue("check_node/jsls");
            string MLDY = WatchAssistManager.instance.GetValue("check_node/mldy");

            string BIGBUY = WatchAssistManager.instance.GetValue("check_node/bigbuy");
            string BIGSELL = WatchAssistManager.instance.GetValue("check_node/bigsell");
            string TRACTORBUY = WatchAssistManager.instance.GetValue("check_node/tractorbuy");
            string TRACTORSELL = WatchAssistManager.instance.GetValue("check_node/tractorsell");
            string YJWDD = WatchAssistManager.instance.GetValue("check_node/yjwdd");
            string YJWYD = WatchAssistManager.instance.GetValue("check_node/yjwyd");
        }

        /// <summary>
        /// Parses with double.TryParse, which leaves 0 on failure, so null, empty text and "abc"
        /// all give 0 while "400" gives 400. Without a provider argument, the current culture
        /// decides the decimal separator.
        /// </summary>
        private double string_to_double(string value)
        {
            double res = 0;
            double.TryParse(value, out res);
            return res;
        }

        /// <summary>
        /// Maps each event type id to the resource key shown as its name. init_data and
        /// push_initdata drop events whose type is not listed here, and the key is stored as
        /// item_data.unusual_name.
        /// </summary>
        private static Dictionary<int, String> id_name_map = new Dictionary<int, String>(){
           {UnusualSubIDs.LockTopRise,"WatchAssist.LockTopRise"}, // 封涨停板
           {UnusualSubIDs.UnlockTopRise,"WatchAssist.UnlockTopRise"}, // 打开涨停板
           {UnusualSubIDs.LockTopFall,"WatchAssist.LockTopFall"}, // 封跌停板
           {UnusualSubIDs.UnlockTopFall,"WatchAssist.UnlockTopFall"}, // 打开跌停板
           {UnusualSubIDs.BigBuy,"WatchAssist.BigBuy"}, // 买盘买入
           {UnusualSubIDs.BigSell,"WatchAssist.BigSell"}, //卖盘卖出
           {UnusualSubIDs.RiseQuickly,"WatchAssist.RiseQuickly"}, // 快速上涨
           {UnusualSubIDs.FallQuickly,"WatchAssist.FallQuickly"}, // 快速下跌
           {UnusualSubIDs.SuperBigBuyInitiative,"WatchAssist.SuperBigBuyInitiative"}, //特大单主买
           {UnusualSubIDs.SuperBigBuyPassive,"WatchAssist.SuperBigBuyPassive"}, //特大单被买
           {UnusualSubIDs.SuperBigSellInitiative,"WatchAssist.SuperBigSellInitiative"}, //特大单主卖
           {UnusualSubIDs.SuperBigSellPassive,"WatchAssist.SuperBigSellPassive"}, //特大单被卖
           {UnusualSubIDs.SuperBigBidPassive,"WatchAssist.SuperBigBidPassive"}, //特大买盘
           {UnusualSubIDs.SuperBigAskInitiative,"WatchAssist.SuperBigAskInitiative"}, //特大卖盘
           {UnusualSubIDs.TractorBid,"WatchAssist.TractorBid"}, //牵引买盘
           {UnusualSubIDs.TractorAsk,"WatchAssist.TractorAsk"}, // 牵引卖盘
           {UnusualSubIDs.VeryLowBid,"WatchAssist.VeryLowBid"}, // 疑似挖地
           {UnusualSubIDs.VeryHighAsk,"WatchAssist.VeryHighAsk"} // 疑似压顶 
        };//从订阅返回的Id到盯盘助手显示的文字的map

        /// <summary>
        /// Maps display keys to the short names used by dic_check and the saved check_node
        /// settings. It covers every value of id_name_map, so every stored event kind has a setting
        /// to look up.
        /// </summary>
        private static Dictionary<string, string> name_to_watchkeys = new Dictionary<string, string>() {
            {"WatchAssist.BigBuy","dbmr"}, // 单笔买入
            {"WatchAssist.BigSell","dbmc"}, // 单笔卖出
            {"WatchAssist.LockTopRise","fztb"}, // 封涨停板
            {"WatchAssist.UnlockTopRise","dkztb"}, // 打开涨停
            {"WatchAssist.LockTopFall","fdtb"}, // 封跌停板
            {"WatchAssist.UnlockTopFall","dkdtb"}, // 打开跌停
            {"WatchAssist.RiseQuickly","jsls"}, // 急速拉升
            {"WatchAssist.FallQuickly","mldy"}, // 急速打压
            {"WatchAssist.SuperBigBuyInitiative","tdzdbuy"}, // 特大单主动买入
            {"WatchAssist.SuperBigBuyPassive","tdbdbuy"},// 特大单被动买入
            {"WatchAssist.SuperBigSellInitiative","tdzdsell"}, //特大单主动卖出
            {"WatchAssist.SuperBigSellPassive","tdbdsell"}, //特大单被动卖出
            {"WatchAssist.SuperBigBidPassive","bigbuy"}, // 特大买盘
            {"WatchAssist.SuperBigAskInitiative","bigsell"}, // 特大卖盘
            {"WatchAssist.TractorBid","tractorbuy"}, // 牵引买盘
            {"WatchAssist.TractorAsk","tractorsell"}, // 牵引卖盘
            {"WatchAssist.VeryLowBid","yjwdd"}, // 疑似挖地
            {"WatchAssist.VeryHighAsk","yjwyd"} // 疑似压顶
        };//显示到盯盘助手上面的文字和真实的筛选词的映射map

        /// <summary>
        /// Orders DateTime values by Ticks, earliest first, and ignores DateTimeKind.
        /// </summary>
        public class date_compare : IComparer<DateTime>
        {
            public date_compare()
            {
            }
            public virtual int Compare(DateTime x, DateTime y)
            {
                long xTicks = x.Ticks;
                long yTicks = y.Ticks;
                if (xTicks > yTicks)
                {
                    return 1;
                }
                if (xTicks < yTicks)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Turns a snapshot reply into item_data rows in OrginalDataList. An item is kept only if
        /// it has a non-zero type, a non-empty code, an amount, a non-empty name, a type listed in
        /// id_name_map and a non-zero colour. Filtering by the user's settings happens later, in
        /// get_need_item_data_list.
        /// </summary>
        public void init_data(Weldalio.Sdk.Quotes.UnusualEventReplyData reply)
        {
            foreach (Weldalio.Sdk.Quotes.UnusualEventReplyDataItem item in reply.data)
            {
                FieldValue type_value = FieldValue.bad_value;
                item.field_values.TryGetValue(QuoteField.unusual_type, out type_value);
                // The type is checked first, so a zero or missing type skips the item before any
                // other field is read.
                if (!type_value.Equals(FieldValue.bad_value) && type_value.ValueAs<int>() != 0 && !double.IsNaN(type_value.ValueAs<int>()))
                {
                    string show_time = item.date_time.ToString("HH:mm:ss");
                    FieldValue full_code_value = FieldValue.bad_value;
                    item.field_values.TryGetValue(QuoteField.full_code, out full_code_value);
                    string full_code = full_code_value.ValueAs<string>();

                    if (!full_code_value.Equals(FieldValue.bad_value) && full_code.Length > 0)//去掉一些非A股的品种
                    {
                        FieldValue amount_value = FieldValue.bad_value;
                        item.field_values.TryGetValue(QuoteField.transaction_amount, out amount_value);
                        float amount = amount_value.ValueAs<float>();
                        if (!amount_value.Equals(FieldValue.bad_value))
                        {
                            int type_id = type_value.ValueAs<int>();
                            // For example, a BigBuy amount of 40000 is stored as 400, which is the
                            // value compared with SEL_Volume.
                            if (VolumeIdList.Contains(type_id))
                            {
                                amount = amount / 100;
                            }
                            FieldValue name_value = FieldValue.bad_value;
                            item.field_values.TryGetValue(QuoteField.security_name, out name_value);
                            string name = name_value.ValueAs<string>();
                            if (!name_value.Equals(FieldValue.bad_value) && name.Length > 0)
                            {
                                string unusual_name = string.Empty;
                                // TryGetValue leaves null for an unknown type, and the check below
                                // treats null the same as empty.
                                id_name_map.TryGetValue(type_value.ValueAs<int>(), out unusual_name);
                                if (unusual_name == null || unusual_name == string.Empty)
                                {
                                    continue;
                                }


                                FieldValue color_value = FieldValue.bad_value;
                                item.field_values.TryGetValue(QuoteField.unusual_color, out color_value);
                                int color_id = color_value.ValueAs<int>();
                                // A missing colour or a colour id of 0 drops the item.
                                if (!double.IsNaN(color_id) && color_id != 0 && !color_value.Equals(FieldValue.bad_value))
                                {
                                    // The append takes _sync because the push path and the feed
                                    // reset also change this list.
                                    lock (_sync)
                                    {
                                        OrginalDataList.Add(new item_data(item.date_time, amount, name, unusual_name, full_code_value.ToString(), color_id));
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns the items whose kind is enabled in dic_check and that meet the thresholds, in
        /// time order. The input list is sorted in place, so passing OrginalDataList reorders it,
        /// and List.Sort may swap items with equal times. With SEL_Volume 400, a single-trade item
        /// of 350 is dropped and one of 400 is kept.
        /// </summary>
        private List<item_data> get_need_item_data_list(List<item_data> orginal_ist)
        {
            lock (_sync)
            {
                List<item_data> temp_item_data_list = new List<item_data>();
                //截取出启用的盯盘助手
                orginal_ist.Sort(new Comparison<item_data>((first_item, second_item) => first_item.time > second_item.time ? 1 : first_item.time == second_item.time ? 0 : -1));

                // Each item's display key is looked up in name_to_watchkeys to find its short
                // name, which dic_check is keyed by.
                foreach (item_data item in orginal_ist)
                {
                    string watch_code = string.Empty;
                    if (name_to_watchkeys.TryGetValue(item.unusual_name, out watch_code))
                    {
                        // Only the exact lowercase text "true" enables a kind.
                        bool is_checked = dic_check[watch_code] == "true" ? true : false; //要筛选的
                        if (is_checked)
                        {
                            // Only these two kinds use the volume threshold, and the comparison is
                            // inclusive.
                            if (watch_code == "dbmr" || watch_code == "dbmc")//单笔买入和单笔卖出
                            {
                                if (item.number >= SEL_Volume)
                                {
                                    temp_item_data_list.Add(item);
                                }
                            }
                            else if (watch_code == "jsls" || watch_code == "mldy")//快速拉升 和 急速打压
                            {
                                // Quick rise and fall use the absolute value, so a -1.8 fall
                                // passes a 1.8 threshold.
                                if (Math.Abs(item.number) >= SEL_Percent)
                                {
                                    temp_item_data_list.Add(item);
                                }
                            }
                            else
                            {
                                // Every other enabled kind passes without a threshold.
                                temp_item_data_list.Add(item);
                            }
                        }
                    }
                }
                return temp_item_data_list;
            }
        }

        /// <summary>
        /// Returns the shared list itself, not a copy.
        /// </summary>
        private List<item_data> GetOrginalList()
        {
            lock (_sync)
            {
                return OrginalDataList;
            }
        }

        /// <summary>
        /// Rebuilds everything from the raw list: the filtered list, both subsets, and then a jump
        /// to the newest rows. It runs after the Shenzhen snapshot and after each settings save, so
        /// new settings also apply to events already received.
        /// </summary>
        public void fill_data_to_table()
        {
            AllDataList.Clear();
            AllDataList = get_need_item_data_list(GetOrginalList());
            UpdataFavouriteData();
            UpdataSingleData();
            FirstIndex = GetCurrentDataCount() - ViewCount;

        }

        /// <summary>
        /// Fills one panel with the time as HH:mm:ss, the name, the kind key, the formatted number,
        /// the code and the rise or fall brush key.
        /// </summary>
        public void UpdatePanel(item_data data, WatchPanel watch_panel)
        {
            string brush = get_brush(data.unusual_name);
            watch_panel.SetData(data.time.ToString("HH:mm:ss"), data.name, data.unusual_name, GetStringNumber(data.unusual_name, data.number), data.fullcode, brush);
        }

        /// <summary>
        /// Focus moves to the wrap panel so that later key and wheel events reach its handlers. The
        /// mouse point is then translated into each visible panel's coordinates and hit tested. The
        /// first panel hit gets the focus, and every other panel is cleared.
        /// </summary>
        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool panelFocused = false;
            int i = GetIndex();
            if (i >= 0)
            {
                PanelesList[i].UnFocus();
            }
            WrapMainPanel.Focus();
            Point p = Mouse.GetPosition(this);

            foreach (WatchPanel panel in PanelesList)
            {
                if (panel.Visibility == Visibility.Visible)
                {
                    Point ps = panel.TranslatePoint(new Point(0, 0), this);
                    // The !panelFocused check keeps a second overlapping hit from also taking
                    // focus.
                    if (panel.InputHitTest(new Point(p.X - ps.X, p.Y - ps.Y)) != null && !panelFocused)
                    {
                        panel.SetFocus();
                        panelFocused = true;
                    }
                    else
                    {
                        panel.UnFocus();
                    }
                }
            }
        }

        /// <summary>
        /// Double-clicking a panel that shows another security asks MiniAppCastWindow whether to
        /// continue. If it may, the main widget goes to the quotation page and the keyboard-elf
        /// result cast command runs on the main window with the panel's code. A panel of the
        /// current security does nothing.
        /// </summary>
        void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Point p = Mouse.GetPosition(this);
            foreach (WatchPanel panel in PanelesList)
            {
                if (panel.Visibility == Visibility.Visible)
                {
                    Point ps = panel.TranslatePoint(new Point(0, 0), this);
                    if (panel.InputHitTest(new Point(p.X - ps.X, p.Y - ps.Y)) != null)
                    {
                        WrapMainPanel.Focus();
                        KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                        args.new_security = Security.FromString(panel.FullCode);
                        // The panel's code text is compared with the current security's string
                        // form.
                        if (panel.FullCode != _current_security.ToString())
                        {
                            if (MiniAppCastWindow(args.new_security) == false)
                            {
                                return;
                            }
                            // The page switch comes before the command executes.
                            ModuleHost.Current.Product.MainWidget.GotoPage(Weldalio.Context.Misc.PageNames.QuotationPage, null);
                            ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
                        }
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Position of the focused panel, or -1 if no panel has focus.
        /// </summary>
        private int GetIndex()
        {
            foreach (WatchPanel panel in PanelesList)
            {
                if (panel.IsFocus == true)
                {
                    return panel.Index;
                }
            }
            return -1;
        }

        /// <summary>
        /// The first group of kinds maps to Brush.Rise, the second group to Brush.Fall, and any
        /// other key to Brush.SecurityName.
        /// </summary>
        public string get_brush(string unusual_name)
        {
            switch (unusual_name)
            {
                case "WatchAssist.LockTopRise":
                case "WatchAssist.UnlockTopRise":
                case "WatchAssist.RiseQuickly":
                case "WatchAssist.BigBuy":
                case "WatchAssist.SuperBigBuyInitiative":
                case "WatchAssist.SuperBigBuyPassive":
                case "WatchAssist.SuperBigBidPassive":
                case "WatchAssist.TractorBid":
                case "WatchAssist.VeryLowBid":
                    return "Brush.Rise";
                case "WatchAssist.LockTopFall":
                case "WatchAssist.UnlockTopFall":
                case "WatchAssist.FallQuickly":
                case "WatchAssist.BigSell":
                case "WatchAssist.SuperBigSellInitiative":
                case "WatchAssist.SuperBigSellPassive":
                case "WatchAssist.SuperBigAskInitiative":
                case "WatchAssist.TractorAsk":
                case "WatchAssist.VeryHighAsk":
                    return "Brush.Fall";
                default:
                    return "Brush.SecurityName";
            }
        }

        /// <summary>
        /// The twelve volume kinds show the amount cut to an integer plus the board lot unit
        /// resource, so 412.7 shows 412 with that unit. Quick rise and fall show two decimals and a
        /// percent sign, so 1.8 gives 1.80%. All other kinds show two decimals.
        /// </summary>
        public string GetStringNumber(string unusual_name, double number)
        {
            switch (unusual_name)
            {
                case "WatchAssist.BigBuy":
                case "WatchAssist.BigSell":
                case "WatchAssist.SuperBigBuyInitiative":
                case "WatchAssist.SuperBigBuyPassive":
                case "WatchAssist.SuperBigSellInitiative":
                case "WatchAssist.SuperBigSellPassive":
                case "WatchAssist.SuperBigBidPassive":
                case "WatchAssist.SuperBigAskInitiative":
                case "WatchAssist.TractorBid":
                case "WatchAssist.TractorAsk":
                case "WatchAssist.VeryLowBid":
                case "WatchAssist.VeryHighAsk":

                    return ((Int32)number).ToString() + this.FindResource("Common.Unit.BoardLot");
                case "WatchAssist.RiseQuickly":
                case "WatchAssist.FallQuickly":
                    return number.ToString("F2") + "%";
                default:
                    return number.ToString("F2");
            }
        }

        /// <summary>
        /// Puts the tip in the same grid cell as the main panel, so it floats at the bottom centre
        /// above the panels.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();

            Grid grid = new Grid();
            grid.Children.Add(MainPanle);
            grid.Children.Add(Tipborder);
            layout.Content = grid;
            return layout;
        }


        /// <summary>
        /// Rebuilds the favourites subset from AllDataList, reading the favourites list under
        /// _sync.
        /// </summary>
        private void UpdataFavouriteData()
        {
            FavourteDataList.Clear();
            List<item_data> temp_list;
            lock (_sync)
            {
                // Contains compares Security values built from each row's code with the
                // favourites.
                temp_list = AllDataList.Where(item => my_favourite_list.Contains(Security.FromString(item.fullcode))).ToList();
            }
            int i = 0;
            foreach (item_data data in temp_list)
            {
                i++;
                FavourteDataList.Add(data);
            }
        }


        /// <summary>
        /// Rebuilds the current-security subset by comparing each row's code with the security's
        /// string form.
        /// </summary>
        public void UpdataSingleData()
        {
            SingleDataList.Clear();
            List<item_data> temp_list = AllDataList.Where(item => item.fullcode == _current_security.ToString()).ToList();
            int i = 0;
            foreach (item_data data in temp_list)
            {
                SingleDataList.Add(data);
                i++;
            }
        }


        /// <summary>
        /// Static list that links each settings tree item to its check_node key. It is cleared and
        /// refilled each time the tree is built, and the dialog buttons read it to select, reset
        /// and save.
        /// </summary>
        public static List<TreeItemData> TreeItemData_list = new List<TreeItemData>();

        /// <summary>
        /// Static map from kind short names to "true" or "false", loaded from WatchAssistManager.
        /// Every instance shares it, and it is reloaded after each save.
        /// </summary>
        static private Dictionary<string, string> dic_check = new Dictionary<string, string>();


        /// <summary>
        /// Builds the content and shows it as a modal window centred on screen. ShowDialog blocks
        /// until OK, Cancel, Escape or the close button ends the window.
        /// </summary>
        private void ShowSetDialog()
        {
            var dock_panel = make_content_panel();

            // The dialog uses the widget's own resource dictionary, so resource keys resolve the
            // same way inside it.
            set_window = new WeldalioWindow(false, false)
            {
                Height = 340,
                Width = 427,
                Content = dock_panel,

                Owner = ParentWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                Resources = this.Resources
            };

            // Escape closes the dialog without saving.
            set_window.EnableEscapeQuit();

            // Clicking anywhere moves focus to the content. This makes the percent box lose focus,
            // which clamps its value.
            set_window.PreviewMouseDown += (sender, e) =>
            {
                (set_window.Content as UIElement).Focus();
            };

            // On Loaded, the title is set, minimize and maximize are hidden and caption double
            // clicks are swallowed, so the fixed-size window cannot be maximized that way.
            set_window.Loaded += (loaded_sender, loaded_args) =>
            {
                set_window.SetTitleContentByKey("WatchAssist.Settings");
                set_window.MinimizeButton.Visibility = Visibility.Collapsed;
                set_window.MaximizeButton.Visibility = Visibility.Collapsed;

                set_window.CaptionBar.PreviewMouseDoubleClick += (sender, e) =>
                {
                    e.Handled = true;
                };

                set_window.CloseButton.Click += (sender, e) =>
                {
                };
            };

            set_window.ShowDialog();
        }


        /// <summary>
        /// Lays out a four-column grid with the tree and the buttons, above a bottom area holding
        /// the two threshold panels that the tree items show or hide.
        /// </summary>
        private DockPanel make_content_panel()
        {
            var dock_panel = new DockPanel { LastChildFill = true, Focusable = true };

            var grid = new Grid { Margin = new Thickness(0, 10, 0, 0) };
            DockPanel.SetDock(grid, Dock.Top);

            // Columns 0 and 3 are equal star-sized margins, column 1 holds the tree at 297 pixels
            // and column 2 holds the buttons at 100 pixels.
            for (int i = 0; i < 4; i++)
            {
                ColumnDefinition col = new ColumnDefinition();
                if (i == 0 || i == 3)
                {
                    col.Width = new GridLength(15, GridUnitType.Star);
                }
                else if (i == 2)
                {
                    col.Width = new GridLength(100, GridUnitType.Pixel);
                }
                else
                {
                    col.Width = new GridLength(297, GridUnitType.Pixel);
                }
                grid.ColumnDefinitions.Add(col);
            }

            var config_panel = new DockPanel { LastChildFill = true, MinHeight = 270 };

            var dock_panel_A = new DockPanel { LastChildFill = true };//整个右边的panel
            var dock_panel_buy = make_buy_panle();
            var dock_panel_jsls = make_jsls_panle();
            // The tree receives both threshold panels so that its items can show and hide them.
            var treeview = MakeConfigTreeView(dock_panel_buy, dock_panel_jsls);
            DockPanel.SetDock(treeview, Dock.Top);
            DockPanel.SetDock(dock_panel_buy, Dock.Top);
            DockPanel.SetDock(dock_panel_jsls, Dock.Top);
            DockPanel.SetDock(dock_panel_A, Dock.Bottom);
            config_panel.Children.Add(treeview);
            dock_panel_A.Children.Add(dock_panel_buy);
            dock_panel_A.Children.Add(dock_panel_jsls);
            Grid.SetColumn(config_panel, 1);

            var button_panel = new DockPanel { LastChildFill = false, HorizontalAlignment = HorizontalAlignment.Center };
            Grid.SetColumn(button_panel, 2);

            selectall_btn = make_button_by_key("Common.SelectAll");
            unselectall_btn = make_button_by_key("Common.SelectNone");
            recover_btn = make_button_by_key("Common.ResetDefault");
            yes_btn = new OkButton();
            cancel_btn = new DialogButton("Common.DialogCancel");
            
            
            yes_btn.VerticalAlignment = VerticalAlignment.Bottom;
            cancel_btn.VerticalAlignment = VerticalAlignment.Bottom;

            DockPanel.SetDock(yes_btn, Dock.Bottom);
            DockPanel.SetDock(cancel_btn, Dock.Bottom);

            cancel_btn.Margin = new Thickness(0, 10, 0, 0);
            // Checks every item in TreeItemData_list, root items included.
            selectall_btn.Click += (sender, e) =>
            {
                foreach (TreeItemData treeitemdata in TreeItemData_list)
                {
                    treeitemdata.treeviewitem.IsChecked = true;
                }
            };
            // Unchecks every item, then passes each root item present in the list to
            // TreeViewCheckItem.all_items_checked.
            unselectall_btn.Click += (sender, e) =>
            {
                foreach (TreeItemData treeitemdata in TreeItemData_list)
                {

                    treeitemdata.treeviewitem.IsChecked = false;
                    if (treeitemdata.ItemKey == "check_node/cjyd" || treeitemdata.ItemKey == "check_node/zsyd" || treeitemdata.ItemKey == "check_node/gdyd")
                    {
                        TreeViewCheckItem.all_items_checked(treeitemdata.treeviewitem);
                    }
                }

                foreach (TreeItemData treeitemdata in TreeItemData_list)
                    {
                        if (treeitemdata.ItemKey == "check_node/cjyd" || treeitemdata.ItemKey == "check_node/zsyd" || treeitemdata.ItemKey == "check_node/gdyd")
                        {
                            TreeViewCheckItem.all_items_checked(treeitemdata.treeviewitem);
                        }
                }
            };
            // Restores the defaults. The single-trade buy and sell items and the tractor and
            // very-low or very-high items are unchecked, and every other item is checked. The
            // roots are then passed to all_items_checked, and the thresholds become 400 lots and
            // 1.8 percent. Nothing is saved until OK.
            recover_btn.Click += (sender, e) =>
            {
                foreach (TreeItemData treeitemdata in TreeItemData_list)
                {
                    string header = treeitemdata.treeviewitem.HeaderRefKey;
                    // Items are identified by their header resource key, looked up through
                    // id_name_map.
                    if (header == id_name_map[UnusualSubIDs.BigBuy] || header == id_name_map[UnusualSubIDs.BigSell])
                    {
                        treeitemdata.treeviewitem.IsChecked = false;
                    }
                    else if (header == id_name_map[UnusualSubIDs.TractorBid] || header == id_name_map[UnusualSubIDs.TractorAsk] || header == id_name_map[UnusualSubIDs.VeryLowBid] || header == id_name_map[UnusualSubIDs.VeryHighAsk])
                    {
                        treeitemdata.treeviewitem.IsChecked = false;
                    }
                    else
                    {
                        treeitemdata.treeviewitem.IsChecked = true;
                    }
                }
                foreach (TreeItemData treeitemdata in TreeItemData_list)
                {
                    if (treeitemdata.ItemKey == "check_node/cjyd" || treeitemdata.ItemKey == "check_node/zsyd" || treeitemdata.ItemKey == "check_node/gdyd")
                    {
                        TreeViewCheckItem.all_items_checked(treeitemdata.treeviewitem);
                    }
                }
                // The reset values are written as text; 400 passes the volume box check, and 1.8
                // is the lower end of the percent box's 1.8 to 10 range.
                sel_volume_box.Text = "400";
                sel_percent_box.Text = "1.8";
            };

            // Applies and saves the thresholds and every tree item's state, closes the window,
            // reloads dic_check and raises ChangeDicCheckEvent, which makes each registered widget
            // call fill_data_to_table. The values must be saved before the reload, or the new
            // choices would not be seen.
            yes_btn.Click += (sender, e) =>
            {
                SEL_Volume = string_to_double(sel_volume_box.Text);
                SEL_Percent = string_to_double(sel_percent_box.Text);

                // The box text is saved as typed, and the next widget construction parses it again
                // in init_watch.
                WatchAssistManager.instance.SetValue("text_node/sel_volume", sel_volume_box.Text);
                WatchAssistManager.instance.SetValue("text_node/sel_percent", sel_percent_box.Text);

                foreach (TreeItemData treeitemdata in TreeItemData_list)
                {
                    // ToLower turns True into the "true" text that MakeConfigTreeView and
                    // get_need_item_data_list compare against.
                    WatchAssistManager.instance.SetValue(treeitemdata.ItemKey, treeitemdata.treeviewitem.IsChecked.ToString().ToLower());
                }

                set_window.Close();
                // dic_check is static, so the reloaded map is visible to every instance before the
                // event fires.
                dic_check.Clear();
                dic_check = WatchAssistManager.instance.GetAllCheckValue();
                WatchAssistManager.instance.ChangeDicCheckEvent();
            };

            // Closes without saving. The boxes are rebuilt from SEL_Volume and SEL_Percent the
            // next time the dialog opens.
            cancel_btn.Click += (sender, e) =>
            {
                set_window.Close();
            };

            button_panel.Children.Add(selectall_btn);
            button_panel.Children.Add(unselectall_btn);
            button_panel.Children.Add(recover_btn);
            button_panel.Children.Add(cancel_btn);
            button_panel.Children.Add(yes_btn);

            grid.Children.Add(config_panel);
            grid.Children.Add(button_panel);

            dock_panel.Children.Add(grid);
            dock_panel.Children.Add(dock_panel_A);

            return dock_panel;
        }

        /// <summary>
        /// Plain fixed-width button docked to the top.
        /// </summary>
        private Button make_button(string content, double width, bool flag = false)
        {
            var b = new Button()
            {
                Width = width,
                Content = content,
                Margin = new Thickness(0, 10, 0, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };
            DockPanel.SetDock(b, Dock.Top);
            return b;
        }

        /// <summary>
        /// Small button whose text comes from the given resource key.
        /// </summary>
        private Button make_button_by_key(string content_key)
        {
            var b = new Button()
            {
                Height = 22,
                FontSize = 13,
                Padding = new Thickness(7, 0, 7, 0),
                Margin = new Thickness(0, 10, 0, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            b.SetContentKey(content_key);
            DockPanel.SetDock(b, Dock.Top);
            return b;
        }

        /// <summary>
        /// Builds the check tree from the saved values. The trade and quote roots are always
        /// present. The four super-big-order items and the whole bid-ask root are added only when
        /// the permission check passes. Every item is recorded in TreeItemData_list with its key,
        /// so only items built here are saved.
        /// </summary>
        private TreeView MakeConfigTreeView(DockPanel buypanle, DockPanel julspanle)
        {
            // Checked once per tree build; the same result gates the super-big-order items and the
            // bid-ask root.
            var level2_enable = DataService.Current.auth_info.IsServicePermission(36, 1);

            // Cleared first, because the list is static and the tree is rebuilt every time the
            // dialog opens.
            TreeItemData_list.Clear();

            var tree_view = new TreeView
            {
                BorderThickness = new Thickness(1),
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 5, 0, 5),
                MaxHeight = 275
            };


            tree_view.SetBackgroundKey("Brush.Module");
            tree_view.SetForegroundKey("Brush.Text");
            tree_view.SetBorderBrushKey("Brush.Mask");

            // Stored flags are compared as exact text, so any value other than "true", including a
            // missing one, reads as unchecked.
            var success_str = "true";

            TreeViewCheckItem trade_root = new TreeViewCheckItem
            {
                HeaderRefKey = "WatchAssist.TradeUnusualAction",
                IsExpanded = true,
                IsChecked = WatchAssistManager.instance.GetValue("check_node/cjyd") == success_str ? true : false,
                Margin = new Thickness(0)
            };
            TreeViewCheckItem quote_root = new TreeViewCheckItem
            {
                HeaderRefKey = "WatchAssist.QuoteUnusualAction",
                IsExpanded = true,
                IsChecked = WatchAssistManager.instance.GetValue("check_node/zsyd") == success_str ? true : false,
                Margin = new Thickness(0, 10, 0, 0)
            };

            TreeViewCheckItem bid_ask_root = new TreeViewCheckItem
            {
                HeaderRefKey = "WatchAssist.BidAskUnusualAction",
                IsExpanded = true,
                IsChecked = WatchAssistManager.instance.GetValue("check_node/gdyd") == success_str ? true : false,
                Margin = new Thickness(0, 10, 0, 0)
            };

            // Collapsing the trade root hides the volume panel, and shrinks the window only if the
            // percent panel is already hidden.
            trade_root.Collapsed += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Collapsed;
                if (julspanle.Visibility == Visibility.Collapsed)
                {
                    // 340 is the height with no threshold panel, and 430 the height with one.
                    set_window.Height = 340;
                }
            };
            // A click on a root item hides both threshold panels.
            trade_root.Click += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Collapsed;
                julspanle.Visibility = Visibility.Collapsed;
                set_window.Height = 340;
            };

            // A press on an item's label switches the threshold panels and is marked handled, so
            // routing stops there.
            trade_root.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Collapsed;
                julspanle.Visibility = Visibility.Collapsed;
                set_window.Height = 340;
                e.Handled = true;
            };

            quote_root.Collapsed += (sender, e) =>
            {
                julspanle.Visibility = Visibility.Collapsed;
                if (buypanle.Visibility == Visibility.Collapsed)
                {
                    set_window.Height = 340;
                }
            };
            quote_root.Click += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Collapsed;
                julspanle.Visibility = Visibility.Collapsed;
                set_window.Height = 340;
            };
            quote_root.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Collapsed;
                julspanle.Visibility = Visibility.Collapsed;
                set_window.Height = 340;
                e.Handled = true;
            };   

            tree_view.Items.Add(trade_root);
            tree_view.Items.Add(quote_root);

            // The single-trade items are the ones that open the volume threshold panel.
            TreeViewCheckItem DBMR = new TreeViewCheckItem()
            {
                HeaderRefKey = id_name_map[UnusualSubIDs.BigBuy],
                IsChecked = WatchAssistManager.instance.GetValue("check_node/dbmr") == success_str ? true : false,
                Margin = new Thickness(0, 6, 0, 0)
            };

            TreeViewCheckItem DBMC = new TreeViewCheckItem()
            {
                HeaderRefKey = id_name_map[UnusualSubIDs.BigSell],
                IsChecked = WatchAssistManager.instance.GetValue("check_node/dbmc") == success_str ? true : false,
                Margin = new Thickness(0, 6, 0, 0)
            };

            DBMR.Click += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Visible;
                julspanle.Visibility = Visibility.Collapsed;
                set_window.Height = 430;
                e.Handled = true;
            };
            DBMR.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Visible;
                julspanle.Visibility = Visibility.Collapsed;
                set_window.Height = 430;
                e.Handled = true;
            };
            DBMC.Click += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Visible;
                julspanle.Visibility = Visibility.Collapsed;
                set_window.Height = 430;
                e.Handled = true;
            };
            DBMC.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Visible;
                julspanle.Visibility = Visibility.Collapsed;
                set_window.Height = 430;
                e.Handled = true;
            };          

            trade_root.Items.Add(DBMR);
            trade_root.Items.Add(DBMC);

            // These four items exist only when the permission check passed; without it their saved
            // values are neither shown nor written.
            if (level2_enable)
            {
                var TDZDBUY = new TreeViewCheckItem()
                {
                    HeaderRefKey = id_name_map[UnusualSubIDs.SuperBigBuyInitiative],
                    IsChecked = WatchAssistManager.instance.GetValue("check_node/tdzdbuy") == success_str ? true : false,
                    Margin = new Thickness(0, 6, 0, 0)
                };

                var TDBDBUY = new TreeViewCheckItem()
                {
                    HeaderRefKey = id_name_map[UnusualSubIDs.SuperBigBuyPassive],
                    IsChecked = WatchAssistManager.instance.GetValue("check_node/tdbdbuy") == success_str ? true : false,
                    Margin = new Thickness(0, 6, 0, 0)
                };

                var TDZDSELL = new TreeViewCheckItem()
                {
                    HeaderRefKey = id_name_map[UnusualSubIDs.SuperBigSellInitiative],
                    IsChecked = WatchAssistManager.instance.GetValue("check_node/tdzdsell") == success_str ? true : false,
                    Margin = new Thickness(0, 6, 0, 0)
                };

                var TDBDSELL = new TreeViewCheckItem()
                {
                    HeaderRefKey = id_name_map[UnusualSubIDs.SuperBigSellPassive],
                    IsChecked = WatchAssistManager.instance.GetValue("check_node/tdbdsell") == success_str ? true : false,
                    Margin = new Thickness(0, 6, 0, 0)
                };

                trade_root.Items.Add(TDZDBUY);
                trade_root.Items.Add(TDBDBUY);
                trade_root.Items.Add(TDZDSELL);
                trade_root.Items.Add(TDBDSELL);

                // Kinds without a threshold hide both panels and restore the short window.
                TDZDBUY.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    buypanle.Visibility = Visibility.Collapsed;
                    julspanle.Visibility = Visibility.Collapsed;
                    set_window.Height = 340;
                    e.Handled = true;
                };
                TDBDBUY.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    buypanle.Visibility = Visibility.Collapsed;
                    julspanle.Visibility = Visibility.Collapsed;
                    set_window.Height = 340;
                    e.Handled = true;
                };
                TDZDSELL.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    buypanle.Visibility = Visibility.Collapsed;
                    julspanle.Visibility = Visibility.Collapsed;
                    set_window.Height = 340;
                    e.Handled = true;
                };
                TDBDSELL.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    buypanle.Visibility = Visibility.Collapsed;
                    julspanle.Visibility = Visibility.Collapsed;
                    set_window.Height = 340;
                    e.Handled = true;
                };

                TreeItemData_list.Add(new TreeItemData(TDZDBUY, "check_node/tdzdbuy"));
                TreeItemData_list.Add(new TreeItemData(TDBDBUY, "check_node/tdbdbuy"));
                TreeItemData_list.Add(new TreeItemData(TDZDSELL, "check_node/tdzdsell"));
                TreeItemData_list.Add(new TreeItemData(TDBDSELL, "check_node/tdbdsell"));
            }

            var FZTB = new TreeViewCheckItem()
            {
                HeaderRefKey = id_name_map[UnusualSubIDs.LockTopRise],
                IsChecked = WatchAssistManager.instance.GetValue("check_node/fztb") == success_str ? true : false,
                Margin = new Thickness(0, 6, 0, 0)
            };

            var DKZTB = new TreeViewCheckItem()
            {
                HeaderRefKey = id_name_map[UnusualSubIDs.UnlockTopRise],
                IsChecked = WatchAssistManager.instance.GetValue("check_node/dkztb") == success_str ? true : false,
                Margin = new Thickness(0, 6, 0, 0)
            };

            var FDTB = new TreeViewCheckItem()
            {
                HeaderRefKey = id_name_map[UnusualSubIDs.LockTopFall],
                IsChecked = WatchAssistManager.instance.GetValue("check_node/fdtb") == success_str ? true : false,
                Margin = new Thickness(0, 6, 0, 0)
            };

            var DKDTB = new TreeViewCheckItem()
            {
                HeaderRefKey = id_name_map[UnusualSubIDs.UnlockTopFall],
                IsChecked = WatchAssistManager.instance.GetValue("check_node/dkdtb") == success_str ? true : false,
                Margin = new Thickness(0, 6, 0, 0)
            };

            // Quick rise and fall are the items that open the percent threshold panel.
            var JSLS = new TreeViewCheckItem()
            {
                HeaderRefKey = id_name_map[UnusualSubIDs.RiseQuickly],
                IsChecked = WatchAssistManager.instance.GetValue("check_node/jsls") == success_str ? true : false,
                Margin = new Thickness(0, 6, 0, 0)
            };

            var MLDY = new TreeViewCheckItem()
            {
                HeaderRefKey = id_name_map[UnusualSubIDs.FallQuickly],
                IsChecked = WatchAssistManager.instance.GetValue("check_node/mldy") == success_str ? true : false,
                Margin = new Thickness(0, 6, 0, 0)
            };

            FZTB.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Collapsed;
                julspanle.Visibility = Visibility.Collapsed;
                set_window.Height = 340;
                e.Handled = true;
            };
            DKZTB.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Collapsed;
                julspanle.Visibility = Visibility.Collapsed;
                set_window.Height = 340;
                e.Handled = true;
            };
            FDTB.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Collapsed;
                julspanle.Visibility = Visibility.Collapsed;
                set_window.Height = 340;
                e.Handled = true;
            };
            DKDTB.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Collapsed;
                julspanle.Visibility = Visibility.Collapsed;
                set_window.Height = 340;
                e.Handled = true;
            };

            JSLS.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Collapsed;
                julspanle.Visibility = Visibility.Visible;
                set_window.Height = 430;
                e.Handled = true;
            };
            JSLS.Click += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Collapsed;
                julspanle.Visibility = Visibility.Visible;
                set_window.Height = 430;
                e.Handled = true;
            };
            MLDY.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Collapsed;
                julspanle.Visibility = Visibility.Visible;
                set_window.Height = 430;
                e.Handled = true;
            };
            MLDY.Click += (sender, e) =>
            {
                buypanle.Visibility = Visibility.Collapsed;
                julspanle.Visibility = Visibility.Visible;
                set_window.Height = 430;
                e.Handled = true;
            };

            quote_root.Items.Add(FZTB);
            quote_root.Items.Add(DKZTB);
            quote_root.Items.Add(FDTB);
            quote_root.Items.Add(DKDTB);
            quote_root.Items.Add(JSLS);
            quote_root.Items.Add(MLDY);

            // Called after the children are added, so the call sees all of them.
            TreeViewCheckItem.all_items_checked(trade_root);
            TreeViewCheckItem.all_items_checked(quote_root);

            // The bid-ask root and its six items exist only when the permission check passed, and
            // only then is its root key gdyd saved.
            if (level2_enable)
                {
                var BIGMR = new TreeViewCheckItem()
                {
                    HeaderRefKey = id_name_map[UnusualSubIDs.SuperBigBidPassive],
                    IsChecked = WatchAssistManager.instance.GetValue("check_node/bigbuy") == success_str ? true : false,
                    Margin = new Thickness(0, 6, 0, 0)
                };

                var BIGMC = new TreeViewCheckItem()
                {
                    HeaderRefKey = id_name_map[UnusualSubIDs.SuperBigAskInitiative],
                    IsChecked = WatchAssistManager.instance.GetValue("check_node/bigsell") == success_str ? true : false,
                    Margin = new Thickness(0, 6, 0, 0)
                };

                var TRACTORMR = new TreeViewCheckItem()
                {
                    HeaderRefKey = id_name_map[UnusualSubIDs.TractorBid],
                    IsChecked = WatchAssistManager.instance.GetValue("check_node/tractorbuy") == success_str ? true : false,
                    Margin = new Thickness(0, 6, 0, 0)
                };
                var TRACTORMC = new TreeViewCheckItem()
                {
                    HeaderRefKey = id_name_map[UnusualSubIDs.TractorAsk],
                    IsChecked = WatchAssistManager.instance.GetValue("check_node/tractorsell") == success_str ? true : false,
                    Margin = new Thickness(0, 6, 0, 0)
                };
                var YJWDD = new TreeViewCheckItem()
                {
                    HeaderRefKey = id_name_map[UnusualSubIDs.VeryLowBid],
                    IsChecked = WatchAssistManager.instance.GetValue("check_node/yjwdd") == success_str ? true : false,
                    Margin = new Thickness(0, 6, 0, 0)
                };
                var YJWYD = new TreeViewCheckItem()
                {
                    HeaderRefKey = id_name_map[UnusualSubIDs.VeryHighAsk],
                    IsChecked = WatchAssistManager.instance.GetValue("check_node/yjwyd") == success_str ? true : false,
                    Margin = new Thickness(0, 6, 0, 0)
                };
                bid_ask_root.Items.Add(BIGMR);
                bid_ask_root.Items.Add(BIGMC);
                bid_ask_root.Items.Add(TRACTORMR);
                bid_ask_root.Items.Add(TRACTORMC);
                bid_ask_root.Items.Add(YJWDD);
                bid_ask_root.Items.Add(YJWYD);

                TreeViewCheckItem.all_items_checked(bid_ask_root);

                // Added after the quote root, as the third top-level item.
                tree_view.Items.Add(bid_ask_root);

                BIGMR.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    buypanle.Visibility = Visibility.Collapsed;
                    julspanle.Visibility = Visibility.Collapsed;
                    set_window.Height = 340;
                    e.Handled = true;
                };
                BIGMC.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    buypanle.Visibility = Visibility.Collapsed;
                    julspanle.Visibility = Visibility.Collapsed;
                    set_window.Height = 340;
                    e.Handled = true;
                };

                TRACTORMR.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    buypanle.Visibility = Visibility.Collapsed;
                    julspanle.Visibility = Visibility.Collapsed;
                    set_window.Height = 340;
                    e.Handled = true;
                };
                TRACTORMC.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    buypanle.Visibility = Visibility.Collapsed;
                    julspanle.Visibility = Visibility.Collapsed;
                    set_window.Height = 340;
                    e.Handled = true;
                };
                YJWDD.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    buypanle.Visibility = Visibility.Collapsed;
                    julspanle.Visibility = Visibility.Collapsed;
                    set_window.Height = 340;
                    e.Handled = true;
                };
                YJWYD.ContentLab.PreviewMouseLeftButtonDown += (sender, e) =>
                {
                    buypanle.Visibility = Visibility.Collapsed;
                    julspanle.Visibility = Visibility.Collapsed;
                    set_window.Height = 340;
                    e.Handled = true;
                };

                TreeItemData_list.Add(new TreeItemData(bid_ask_root, "check_node/gdyd"));
                TreeItemData_list.Add(new TreeItemData(BIGMR, "check_node/bigbuy"));
                TreeItemData_list.Add(new TreeItemData(BIGMC, "check_node/bigsell"));
                TreeItemData_list.Add(new TreeItemData(TRACTORMR, "check_node/tractorbuy"));
                TreeItemData_list.Add(new TreeItemData(TRACTORMC, "check_node/tractorsell"));
                TreeItemData_list.Add(new TreeItemData(YJWDD, "check_node/yjwdd"));
                TreeItemData_list.Add(new TreeItemData(YJWYD, "check_node/yjwyd"));
            }

            // The always-present roots and items are appended last, after any permission-gated
            // ones.
            TreeItemData_list.Add(new TreeItemData(trade_root, "check_node/cjyd"));
            TreeItemData_list.Add(new TreeItemData(DBMR, "check_node/dbmr"));
            TreeItemData_list.Add(new TreeItemData(DBMC, "check_node/dbmc"));
            TreeItemData_list.Add(new TreeItemData(quote_root, "check_node/zsyd"));
            TreeItemData_list.Add(new TreeItemData(FZTB, "check_node/fztb"));
            TreeItemData_list.Add(new TreeItemData(DKZTB, "check_node/dkztb"));
            TreeItemData_list.Add(new TreeItemData(FDTB, "check_node/fdtb"));
            TreeItemData_list.Add(new TreeItemData(DKDTB, "check_node/dkdtb"));
            TreeItemData_list.Add(new TreeItemData(JSLS, "check_node/jsls"));
            TreeItemData_list.Add(new TreeItemData(MLDY, "check_node/mldy"));

            return tree_view;
        }

        /// <summary>
        /// Hidden panel for the single-trade volume threshold: a bold heading, a row with a radio
        /// button, the spinner and the lot unit, and a note below.
        /// </summary>
        private DockPanel make_buy_panle()
        {
            var dock_panel = new DockPanel { Visibility = Visibility.Collapsed, Margin = new Thickness(10, 0, 0, 0) };

            var up_panel = new DockPanel { Margin = new Thickness(10, 5, 0, 0) };

            var notify_txt = new TextBlock
            {
                Text = "注：个股现手必须满足占0.1%流通盘以上才会预警",
                Margin = new Thickness(10, 10, 20, 0),
                TextWrapping = TextWrapping.Wrap
            };

            var num_set_label = new Label { Content = "数值设置", FontWeight = FontWeights.Bold, Margin = new Thickness(5, 10, 0, 0) };
            var num_unit_label = new Label();
            num_unit_label.SetContentKey("Common.Unit.BoardLot");

            DockPanel.SetDock(num_set_label, Dock.Top);
            // The only radio choice, already checked and not focusable.
            var radio = new RadioButton
            {
                Content = "单笔成交现手大于",
                IsChecked = true,
                Focusable = false,
                Background = Brushes.Red,
            };

            var small_control = make_small_control_for_buy();

            DockPanel.SetDock(radio, Dock.Left);
            DockPanel.SetDock(small_control, Dock.Left);
            DockPanel.SetDock(num_unit_label, Dock.Left);

            up_panel.Children.Add(radio);
            up_panel.Children.Add(small_control);
            up_panel.Children.Add(num_unit_label);

            DockPanel.SetDock(num_set_label, Dock.Top);
            DockPanel.SetDock(notify_txt, Dock.Top);

            DockPanel.SetDock(up_panel, Dock.Top);

            

            dock_panel.Children.Add(num_set_label);
            dock_panel.Children.Add(up_panel);
            
            dock_panel.Children.Add(notify_txt);

            return dock_panel;
        }


        /// <summary>
        /// Hidden panel for the quick rise or fall percent threshold, laid out like the volume
        /// panel but with a percent sign and a range note.
        /// </summary>
        private DockPanel make_jsls_panle()
        {

            var dock_panel = new DockPanel { Visibility = Visibility.Collapsed, Margin = new Thickness(10, 0, 0, 0) };

            var up_panel = new DockPanel { Margin = new Thickness(10, 5, 0, 0) };

            var pre_txt = new TextBlock
            {
                Text = "2分钟内涨幅或跌幅超过"               
            };

            var end_txt = new TextBlock
            {
                Text = "（数值介于1.8至10之间）",
                Margin = new Thickness(10, 10, 0, 0)
            };

            var num_set_label = new Label { Content = "数值设置", FontWeight = FontWeights.Bold, Margin = new Thickness(5, 10, 0, 0) };
            var percent_label = new Label { Content = "%" };

            DockPanel.SetDock(num_set_label, Dock.Top);

            var small_control = make_small_control_for_jsls();

            DockPanel.SetDock(pre_txt, Dock.Left);
            DockPanel.SetDock(small_control, Dock.Left);
            DockPanel.SetDock(percent_label, Dock.Left);

            up_panel.Children.Add(pre_txt);
            up_panel.Children.Add(small_control);
            up_panel.Children.Add(percent_label);

            DockPanel.SetDock(num_set_label, Dock.Top);
            DockPanel.SetDock(end_txt, Dock.Top);
            DockPanel.SetDock(up_panel, Dock.Top);


            dock_panel.Children.Add(num_set_label);
            dock_panel.Children.Add(up_panel);
            
            dock_panel.Children.Add(end_txt);

            return dock_panel;
        }

        /// <summary>
        /// Spinner for the volume threshold. The text box spans both rows of column 0, and the up
        /// and down buttons are stacked in column 1, stepping by 100 and filling 100 into an empty
        /// box.
        /// </summary>
        private Grid make_small_control_for_buy()
        {
            var grid = init_blank_grid(2, 2, 30);
            grid.ColumnDefinitions[0].Width = new GridLength(70, GridUnitType.Pixel);
            grid.ColumnDefinitions[1].Width = new GridLength(27, GridUnitType.Pixel);


            // Built from the applied SEL_Volume, so reopening the dialog shows the last applied
            // value rather than an edit that was cancelled.
            sel_volume_box = make_text_box(SEL_Volume.ToString(), 70, HorizontalAlignment.Right);
            // Runs on every change, so the text is corrected while typing: any value below 1, such
            // as 0.5, becomes "0", and unparsable text is cleared.
            sel_volume_box.TextChanged += (sender, e) =>
            {
                double num = -1;
                if (double.TryParse(sel_volume_box.Text, out num))
                {
                    if (num < 1)
                    {
                        sel_volume_box.Text = "0";
                    }
                }
                else
                {
                    sel_volume_box.Text = "";
                }

            };

            // Space is blocked here because a TextBox does not report Space through
            // PreviewTextInput.
            sel_volume_box.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
            };

            // Only input accepted by formulas.isNumberic reaches the box.
            sel_volume_box.PreviewTextInput += (sender, e) =>
            {
                if (!Weldalio.Sdk.Misc.formulas.isNumberic(e.Text))
                {
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            };

            Grid.SetRow(sel_volume_box, 0);
            Grid.SetColumn(sel_volume_box, 0);
            Grid.SetRowSpan(sel_volume_box, 2);


            grid.Children.Add(sel_volume_box);
            var plus_button = make_button("+", sel_volume_box, 100, true);
            var minus_button = make_button("-", sel_volume_box, 100, true);


            Grid.SetRow(plus_button, 0);
            Grid.SetColumn(plus_button, 1);
            Grid.SetRow(minus_button, 1);
            Grid.SetColumn(minus_button, 1);

            grid.Children.Add(plus_button);
            grid.Children.Add(minus_button);

            return grid;
        }

        /// <summary>
        /// Spinner for the percent threshold, stepping by 0.1 and filling 1.8 into an empty box.
        /// MaxLength 4 allows texts such as 10.0 or 1.85.
        /// </summary>
        private Grid make_small_control_for_jsls()
        {
            var grid = init_blank_grid(2, 2, 30);
            grid.ColumnDefinitions[0].Width = new GridLength(50, GridUnitType.Pixel);
            grid.ColumnDefinitions[1].Width = new GridLength(27, GridUnitType.Pixel);


            sel_percent_box = make_text_box(SEL_Percent.ToString(), 50, HorizontalAlignment.Right);
            sel_percent_box.MaxLength = 4;
            // Clamping waits for focus loss, so text is not rewritten while it is being typed. On
            // focus loss, 12 becomes 10, 0.5 becomes 1.8, and unparsable text is cleared.
            sel_percent_box.LostFocus += (sender, e) =>
                {
                    double num = -1;
                    if (double.TryParse(sel_percent_box.Text, out num))
                    {
                        if (num > 10)
                        {
                            sel_percent_box.Text = "10";
                        }
                        if (num < 1.8)
                        {
                            sel_percent_box.Text = "1.8";
                        }
                    }
                    else
                    {
                        sel_percent_box.Text = "";
                    }

                };

            sel_percent_box.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                }
            };

            // A dot is let through explicitly; any other input must pass OS.IsNumberic.
            sel_percent_box.PreviewTextInput += (sender, e) =>
            {
                if (e.Text == ".")
                {
                }
                else if (!Weldalio.Sdk.Misc.OS.IsNumberic(e.Text))
                {
                    e.Handled = true;
                }
            };

            Grid.SetRow(sel_percent_box, 0);
            Grid.SetColumn(sel_percent_box, 0);
            Grid.SetRowSpan(sel_percent_box, 2);


            grid.Children.Add(sel_percent_box);
            var plus_button = make_button("+", sel_percent_box, 0.1, false);
            var minus_button = make_button("-", sel_percent_box, 0.1, false);


            Grid.SetRow(plus_button, 0);
            Grid.SetColumn(plus_button, 1);
            Grid.SetRow(minus_button, 1);
            Grid.SetColumn(minus_button, 1);

            grid.Children.Add(plus_button);
            grid.Children.Add(minus_button);

            return grid;
        }

        /// <summary>
        /// Centred, fixed-height text box used by both spinners.
        /// </summary>
        private TextBox make_text_box(string text, double width, HorizontalAlignment alignment)
        {
            var t = new TextBox()
            {
                Text = text,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Width = width,
                HorizontalAlignment = alignment,
                VerticalAlignment = VerticalAlignment.Center,
                Height = 30,
                BorderThickness = new Thickness(1),
            };

            return t;

        }

        /// <summary>
        /// A RepeatButton keeps firing Click while held, so holding it steps the value repeatedly.
        /// Plus adds step and minus subtracts it; for example, 400 plus one volume step gives 500.
        /// An empty box instead gets 100 when flag is true or 1.8 otherwise. Unparsable text is
        /// left unchanged.
        /// </summary>
        private RepeatButton make_button(string content, TextBox text_box, double step, bool flag)
        {
            var b = new RepeatButton()
            {
                Width = 20,
                Height = 15,
                BorderThickness = content.Equals("+") ? new Thickness(0, 1, 1, 0) : new Thickness(0, 0, 1, 1),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                FontSize = 10
            };

            WeldalioIcon hevoicon = null;

            if (content.Equals("+"))
            {
                hevoicon = new WeldalioIcon("DrawingGroup.Up");
                var label = new Label { Width = 16, Content = hevoicon };
                b.Content = label;
                b.Click += (sender, e) =>
                {
                    // An empty box receives a starting value instead of a step.
                    if (string.IsNullOrEmpty(text_box.Text))
                    {
                        if (flag)
                        {
                            text_box.Text = "100";
                        }
                        else
                        {
                            text_box.Text = "1.8";
                        }
                        return;
                    }
                    double num = -1;
                    if (double.TryParse(text_box.Text, out num))
                    {
                        double tmp = num + step;
                        text_box.Text = tmp.ToString();
                    }
                };
            }
            else
            {
                hevoicon = new WeldalioIcon("DrawingGroup.Down");
                var label = new Label { Width = 16, Content = hevoicon };
                b.Content = label;
                b.Click += (sender, e) =>
                {
                    if (string.IsNullOrEmpty(text_box.Text))
                    {
                        if (flag)
                        {
                            text_box.Text = "100";
                        }
                        else
                        {
                            text_box.Text = "1.8";
                        }
                        return;
                    }
                    double num = -1;
                    if (double.TryParse(text_box.Text, out num))
                    {
                        text_box.Text = (num - step).ToString();
                    }
                };
            }
            return b;
        }

        /// <summary>
        /// Grid of Auto-sized columns and rows at a fixed total height, with a -10 top margin.
        /// </summary>
        private Grid init_blank_grid(uint column_count, uint row_count, double grid_height)
        {
            var g = new Grid { Margin = new Thickness(5, -10, 1, 0), VerticalAlignment = VerticalAlignment.Center }; ;
            g.Height = (double)grid_height;
            for (int i = 0; i < column_count; i++)
            {
                ColumnDefinition cd = new ColumnDefinition { Width = GridLength.Auto };
                g.ColumnDefinitions.Add(cd);
            }
            for (int i = 0; i < row_count; i++)
            {
                RowDefinition cd = new RowDefinition { Height = GridLength.Auto };
                g.RowDefinitions.Add(cd);
            }
            return g;
        }

        /// <summary>
        /// Starts the chain with the Shanghai snapshot; the Shenzhen request and the subscriptions
        /// follow from the reply handlers.
        /// </summary>
        public override void StartDataFeed()
        {
            do_all_request(Markets.ShanghaiStockA, row_count);
        }

        /// <summary>
        /// Opens the Shenzhen and then the Shanghai subscription, each with a push handler
        /// registered through SetPushHandlerByUiThread. Each push is parsed by push_initdata and
        /// passed to update_PushData only when at least one item was accepted.
        /// </summary>
        private void DoAllSubscribe()
        {
            subscriptor_sza = subscribe(Markets.ShenzhenStockA);
            if (subscriptor_sza != null)
            {
                subscriptor_sza.SetPushHandlerByUiThread((sub, data) =>
                    {
                        var replied = data as Weldalio.Sdk.Quotes.UnusualSubscribeData;
                        var item_list = push_initdata(replied);
                        if (item_list.Count > 0)
                        {
                            update_PushData(item_list);
                        }
                    });
            }
            subscriptor_sha = subscribe(Markets.ShanghaiStockA);
            if (subscriptor_sha != null)
            {
                subscriptor_sha.SetPushHandlerByUiThread((sub, data) =>
                    {
                        var replied = data as Weldalio.Sdk.Quotes.UnusualSubscribeData;
                        var item_list = push_initdata(replied);
                        if (item_list.Count > 0)
                        {
                            update_PushData(item_list);
                        }
                    });
            }
        }

        /// <summary>
        /// Applies the same field checks and amount scaling as init_data. Each accepted item is
        /// appended to OrginalDataList, so later refills include it, and is also returned for the
        /// incremental update.
        /// </summary>
        public List<item_data> push_initdata(Weldalio.Sdk.Quotes.UnusualSubscribeData replied)
        {
            List<item_data> item_list = new List<item_data>();
            foreach (var item in replied.data)
            {
                FieldValue type_value = FieldValue.bad_value;
                item.field_values.TryGetValue(QuoteField.unusual_type, out type_value);
                if (type_value.ValueAs<int>() != 0 && !type_value.Equals(FieldValue.bad_value) && !double.IsNaN(type_value.ValueAs<int>()))
                {
                    string show_time = item.date_time.ToString("HH:mm:ss");
                    FieldValue full_code_value = FieldValue.bad_value;
                    item.field_values.TryGetValue(QuoteField.full_code, out full_code_value);
                    string full_code = full_code_value.ValueAs<string>();

                    if (!full_code_value.Equals(FieldValue.bad_value) && full_code.Length > 0)//去掉一些非A股的品种
                    {
                        FieldValue amount_value = FieldValue.bad_value;
                        item.field_values.TryGetValue(QuoteField.transaction_amount, out amount_value);
                        float amount = amount_value.ValueAs<float>();
                        if (!amount_value.Equals(FieldValue.bad_value))
                        {
                            int type_id = type_value.ValueAs<int>();
                            if (VolumeIdList.Contains(type_id))
                            {
                                amount = amount / 100;
                            }

                            FieldValue name_value = FieldValue.bad_value;
                            item.field_values.TryGetValue(QuoteField.security_name, out name_value);
                            string name = name_value.ValueAs<string>();
                            if (!name_value.Equals(FieldValue.bad_value) && name.Length > 0)
                            {
                                string unusual_name = string.Empty;
                                id_name_map.TryGetValue(type_value.ValueAs<int>(), out unusual_name);
                                if (unusual_name == null || unusual_name == string.Empty)
                                {
                                    continue;
                                }
                                FieldValue color_value = FieldValue.bad_value;
                                item.field_values.TryGetValue(QuoteField.unusual_color, out color_value);
                                int color_id = color_value.ValueAs<int>();
                                if (!double.IsNaN(color_id) && color_id != 0 && !color_value.Equals(FieldValue.bad_value))
                                {
                                    lock (_sync)
                                    {
                                        OrginalDataList.Add(new item_data(item.date_time, amount, name, unusual_name, full_code_value.ToString(), color_id));
                                    }
                                    item_list.Add(new item_data(item.date_time, amount, name, unusual_name, full_code_value.ToString(), color_id));
                                }
                            }
                        }
                    }
                }
            }
            return item_list;
        }
        /// <summary>
        /// Adds a push batch without a full rebuild. It filters the batch, appends it to
        /// AllDataList and the matching subsets, then decides whether to scroll. count is how many
        /// rows the active list gained. For example, with 100 rows, ViewCount 30, FirstIndex 70 and
        /// 5 new rows, the old bottom was 105-30-5=70, so the view scrolls to 75. At FirstIndex 40
        /// the tip shows instead.
        /// </summary>
        private void update_PushData(List<item_data> data_list)
        {
            List<item_data> temp_list = get_need_item_data_list(data_list);

            foreach (item_data data in temp_list)
            {
                lock (_sync)
                {
                    AllDataList.Add(data);
                }
            }

            List<item_data> fav_list;
            lock (_sync)
            {
                // Favourite matching takes _sync because the favourites list can be swapped by its
                // change handler.
                fav_list = temp_list.Where(item => my_favourite_list.Contains(Security.FromString(item.fullcode))).ToList();
            }
            foreach (item_data fav_data in fav_list)
            {
                FavourteDataList.Add(fav_data);
            }

            // Rows for the current security, matched by code string as in UpdataSingleData.
            List<item_data> sig_list = temp_list.Where(item => item.fullcode == _current_security.ToString()).ToList();
            foreach (item_data single_data in sig_list)
            {
                SingleDataList.Add(single_data);
            }

            int count = temp_list.Count;//默认是全市场的

            if (CurrentFilter == DisplayFilter.MyFavourite)
            {
                count = fav_list.Count;
            }
            else if (CurrentFilter == DisplayFilter.CurrentSecurity)
            {
                count = sig_list.Count;
            }
            int OldIndex = FirstIndex;

            int IndexCount = GetCurrentDataCount();
            int showcount = IndexCount - ViewCount;

            // The view follows new rows when the list barely exceeds one screen or when it was at
            // the old bottom.
            if (showcount <= 1 || FirstIndex == Math.Max(0, IndexCount-ViewCount-count))
            {
                FirstIndex = GetCurrentDataCount() - ViewCount;
            }
            else
            {
                // Otherwise the user's scroll position is kept and the tip appears.
                ShowTipMessage();
            }

        }
        /// <summary>
        /// Cancels all requests and subscriptions and clears the data lists.
        /// </summary>
        public override void StopDataFeed()
        {
            cancle_all_request_and_subscriptor();
        }

        /// <summary>
        /// Cancels anything running and empties the lists, then asks for row_count rows of the
        /// given market, registering handle_requestor through DoneUI.
        /// </summary>
        private void do_all_request(Market m_market, int row_count)
        {
            cancle_all_request_and_subscriptor();
            var request_args = new Weldalio.Sdk.Quotes.UnusualEventRequestArgs(m_market, (UInt32)row_count);
            unusual_event_requestor = Weldalio.Sdk.DataService.Current.Provider.SendRequest(request_args);
            unusual_event_requestor.DoneUI(handle_requestor);
        }

        /// <summary>
        /// First reply: store the Shanghai rows, pass the requestor to GC_Timer_Instance, then ask
        /// for Shenzhen. A reply of another type ends the chain here, so no subscriptions are
        /// opened.
        /// </summary>
        void handle_requestor(Requestor req, ReplyData data)
        {
            var replied = data as Weldalio.Sdk.Quotes.UnusualEventReplyData;
            if (replied != null)
            {
                init_data(replied);
                GC_Timer_Instance.GetInstance().AddNewRequest(req);
                var shenzhen_request_args = new Weldalio.Sdk.Quotes.UnusualEventRequestArgs(Markets.ShenzhenStockA, (UInt32)row_count);
                shenzhen_unusual_event_requestor = Weldalio.Sdk.DataService.Current.Provider.SendRequest(shenzhen_request_args);
                shenzhen_unusual_event_requestor.DoneUI(handle_shenzhen_requestor);
            }
        }

        /// <summary>
        /// Second reply: store the Shenzhen rows, filter and show everything, then open the
        /// subscriptions. The requestor is passed to GC_Timer_Instance whatever type the reply has.
        /// </summary>
        void handle_shenzhen_requestor(Requestor req, ReplyData data)
        {
            var replied = data as Weldalio.Sdk.Quotes.UnusualEventReplyData;
            if (replied != null)
            {
                init_data(replied);
                fill_data_to_table();
                DoAllSubscribe();
            }

            GC_Timer_Instance.GetInstance().AddNewRequest(req);
        }

        public Subscriptor subscribe(Market m_market)
        {
            // Subscribes to the unusual events of a whole market and returns the subscriptor.
            var subscription_args = new Weldalio.Sdk.Quotes.UnusualEventSubscriptionArgs(m_market);
            return Weldalio.Sdk.DataService.Current.Provider.SendSubscription(subscription_args);
        }

        /// <summary>
        /// Hides the tip, cancels and forgets both requests and both subscriptions, and clears
        /// every data list. The panels keep their contents until the next repaint.
        /// </summary>
        private void cancle_all_request_and_subscriptor()
        {
            Tipborder.Visibility = Visibility.Collapsed;
            if (unusual_event_requestor != null)
            {
                unusual_event_requestor.Cancel();
                unusual_event_requestor = null;
            }
            if (shenzhen_unusual_event_requestor != null)
            {
                shenzhen_unusual_event_requestor.Cancel();
                shenzhen_unusual_event_requestor = null;
            }
            if (subscriptor_sha != null)
            {
                subscriptor_sha.Cancel();
                subscriptor_sha = null;
            }
            if (subscriptor_sza != null)
            {
                subscriptor_sza.Cancel();
                subscriptor_sza = null;
            }
            AllDataList.Clear();
            FavourteDataList.Clear();
            SingleDataList.Clear();
            lock (_sync)
            {
                OrginalDataList.Clear();
            }
        }

        /// <summary>
        /// Acts only when the argument is two characters long, the current security is valid, and
        /// that security's market text contains the argument starting at position 1. In that case
        /// it clears the panels and restarts the feed.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2)
            {
                if (!_current_security.IsBad)
                {
                    if (_current_security.Market.ToString().IndexOf(market) == 1)
                    {
                        ClearAllRowData();
                        RestartDataFeed();
                    }
                }
            }
        }

        /// <summary>
        /// Blanks every panel, visible or collapsed.
        /// </summary>
        private void ClearAllRowData()
        {
            foreach (WatchPanel panel in PanelesList)
            {
                panel.ClearAll();
            }
        }
        /// <summary>
        /// Raised by MiniAppCastWindow to hand a security to the mini window instead of navigating
        /// the main one.
        /// </summary>
        public event MiniAppDelegate MiniAppEvent;

        /// <summary>
        /// Holds the last InitMiniAppWindow created by the mini-window button.
        /// </summary>
        private InitMiniAppWindow creatWindow = null;

        /// <summary>
        /// Filter menu, built on the first click and reused after that.
        /// </summary>
        private ContextMenu FilterMenu;

        /// <summary>
        /// Active filter; init_watch starts it at FullMarket, and afterwards only the menu changes
        /// it.
        /// </summary>
        private DisplayFilter CurrentFilter;

        /// <summary>
        /// Creates one item per MenuHeadersKeys entry, tagged with its filter. A click sets the
        /// filter, relabels the button, jumps to the newest rows of the new list and reports the
        /// choice with a label chosen per filter.
        /// </summary>
        private ContextMenu MakeFilterMenu()
        {
            ContextMenu menu = new ContextMenu();
            string CbsStr = string.Empty;
            foreach (KeyValuePair<DisplayFilter, string> kvp in MenuHeadersKeys)
            {
                MenuItem item = new MenuItem();
                DisplayFilter filter = kvp.Key;
                string key = kvp.Value;

                // The tag is what UpdateContextMenuState compares against CurrentFilter.
                item.Tag = filter;
                item.SetResourceReference(MenuItem.HeaderProperty, key);

                menu.Items.Add(item);

                if (CurrentFilter == filter)
                {
                    item.IsChecked = true;
                }

                item.Click += (sender, e) =>
                {
                    if (filter == DisplayFilter.FullMarket)
                    {
                        CurrentFilter = DisplayFilter.FullMarket;
                        CbsStr = "短线精灵全市场";
                    }
                    else if (filter == DisplayFilter.MyFavourite)
                    {
                        CurrentFilter = DisplayFilter.MyFavourite;
                        CbsStr = "短线精灵自选股";
                    }
                    else if (filter == DisplayFilter.CurrentSecurity)
                    {
                        CurrentFilter = DisplayFilter.CurrentSecurity;
                        CbsStr = "短线精灵当前个股";
                    }

                    // The button label key is the menu key with DXJL appended.
                    filter_button.SetContentKey(MenuHeadersKeys[CurrentFilter] + "DXJL");
                    FirstIndex = GetCurrentDataCount() - ViewCount;

                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.Normal,
                      CbsStr, "盯盘助手");
                };

            }
            return menu;
        }

        /// <summary>
        /// Checks only the item whose tag equals CurrentFilter and unchecks the rest.
        /// </summary>
        public void UpdateContextMenuState()
        {
            foreach (object item in FilterMenu.Items)
            {
                MenuItem mi = item as MenuItem;
                if ((DisplayFilter)mi.Tag == CurrentFilter)
                {
                    mi.IsChecked = true;
                }
                else
                {
                    mi.IsChecked = false;
                }

            }
        }

        public void MiniAppTitleMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        /// <summary>
        /// Decides whether a double click may drive the main window. Only in a mini window, with
        /// window_set equal to "only" and the main window minimized, does it raise MiniAppEvent and
        /// return false. In a mini window with any other setting, it restores a minimized main
        /// window first. Outside a mini window it always returns true.
        /// </summary>
        private bool MiniAppCastWindow(Security security)
        {
            if (IsMiniApp == true)
            {
                if (MiniAppManager.instance.get_key_value("window_set").Equals("only"))
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        if (MiniAppEvent != null)
                        {
                            // The security goes to MiniAppEvent subscribers with type_minimap, and
                            // the caller then returns without navigating.
                            MiniAppEvent(MiniAppType.type_minimap, security, "");
                        }
                        return false;
                    }

                }
                else
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        // A minimized main window is restored before the caller navigates it.
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }
                }
            }
            return true;
        }

        #region ISummaryRankAndWatchAssistConfigurable
        public bool is_descending { set { } }
        #endregion ISummaryRankAndWatchAssistConfigurable

        #region IMiniAppConfig
        /// <summary>
        /// Always reports true, and assignments are ignored.
        /// </summary>
        public bool is_show_set_combobox
        {
            get { return true; }
            set { }
        }
        public bool set_border_thickness { set { } }

        private bool _is_mini_app = false;
        /// <summary>
        /// Turning mini mode on switches the title bar background. The panels get their mini
        /// background on the next size pass.
        /// </summary>
        public bool IsMiniApp
        {
            get
            {
                return _is_mini_app;
            }
            set
            {
                _is_mini_app = value;
                if (IsMiniApp == true)
                {
                    TitlePanel.SetBackgroundKey("MiniApp.Title");
                }
            }
        }
        #endregion

    }
}
