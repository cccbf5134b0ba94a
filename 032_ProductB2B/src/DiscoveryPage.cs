/*
 * Hosts a browser-style tab strip with a fixed home tab, tabs the user or other code opens, and an
 * add tab that always stays last and is never left selected. New tabs come from AddTab and are
 * inserted just before the add tab; when a URL is known, AddLoadingButton gives the tab a browser
 * whose page title later renames it. The add tab, a console command and OpenNewUrl share a tab
 * limit: when it is reached they show a short popup instead of inserting. Tab widths are kept
 * inside the strip, and a still click closes a tab. CreationPlatformPage builds its browser on
 * first display.
 */
using System;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using CefSharp;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;
using LightweightJsonConverter;
using Weldalio.Context.Misc;
using PageNames = Weldalio.Context.Misc.PageNames;
using Border = System.Windows.Controls.Border;
using UserControl = System.Windows.Controls.UserControl;

namespace Product.B2B
{
    public class DiscoveryPage : WidgetLayout, IOpenNewWebPage, IDiscoveryModifyNotity
    {
        private WeldalioTabControl tabControl;
        private TabItem tabAddItem;
        /// <summary>
        /// Home tab built in the constructor; its "首页" title is what OpenNewUrl checks to decide
        /// whether to open a new tab.
        /// </summary>
        private TabItem FirstItem;
        /// <summary>
        /// Last selected tab other than the add tab; the selection handler restores it whenever the
        /// add tab becomes selected.
        /// </summary>
        private TabItem CurrentSelectItem;
        private WeldalioWindow weldalio;

        public double _realWidth;
        /// <summary>
        /// Space left for the DiyTabItems: for example, a 900 wide strip with a 25 wide add tab
        /// leaves 900 - 25 - 5 = 870.
        /// </summary>
        public double RealWidth => tabControl.ActualWidth - tabAddItem.ActualWidth - 5; //05.21减去springboard的5个单位宽是为了让其他标签右滚动成为可能
        /// <summary>
        /// Count of tabs other than the add tab; this holds only while the add tab stays the last
        /// item.
        /// </summary>
        public int RealItemCount
        {
            get
            {
                return tabControl.Items.Count - 1;
            }
        }
        /// <summary>
        /// Limit tip. With StaysOpen false, a click elsewhere closes it early; otherwise
        /// m_tip_timer closes it.
        /// </summary>
        private readonly Popup m_popup = new Popup
        {
            Focusable = true,
            Height = 30,
            AllowsTransparency = true,
            Placement = PlacementMode.RelativePoint,
            VerticalAlignment = VerticalAlignment.Top,
            StaysOpen = false,
            IsOpen = false
        };
        /// <summary>
        /// Compared with Items.Count, which includes the add tab. A new tab is refused once Count
        /// is above 12, that is, when 12 real tabs already exist.
        /// </summary>
        int TotalTabPageCount = 12;

        DragDiscoveryWebBrowserMoveBehavior dragHandle = new DragDiscoveryWebBrowserMoveBehavior();
        Point DownPoint = new Point(0, 0);

        /// <summary>
        /// Used as a one-shot timer that hides the limit tip.
        /// </summary>
        System.Windows.Threading.DispatcherTimer m_tip_timer = new System.Windows.Threading.DispatcherTimer();

        public DiscoveryPage()
        {
            WebAppManager.instance.InitWebItems();
            if (tabControl == null)
            {
                tabControl = new WeldalioTabControl() { TabItemMinWidth = 32 };
                var tabAddItemIcon = new WeldalioIcon(WebIcon.AddNewBrower, "Brush.AddNewBoader", "WeldalioIcon.MouseOver.Fill")
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(3,0,0,0)
                };

                // WPF clamps Width between MinWidth and MaxWidth, so the add tab lays out 25 wide
                // despite Width 2.
                tabAddItem = new TabItem() { Header = tabAddItemIcon, Width = 2, MinWidth = 25, MaxWidth = 25, MinHeight = 27 };
                FirstItem = AddTab("首页");
                (FirstItem as DiyTabItem).SetIconImage(4, WebIcon.Home);
                tabControl.Items.Add(FirstItem);
                // The add tab goes in last; every later insert uses Count - 1 or RealItemCount so
                // that it stays last.
                tabControl.Items.Add(tabAddItem);
                m_tip_timer.Interval = new TimeSpan(0, 0, 2);
                // Hides the tip and stops itself, so each limit hit shows the tip for about two
                // seconds.
                m_tip_timer.Tick += (sender, e) =>
                {
                    m_popup.IsOpen = false;
                    m_tip_timer.Stop();
                };


                // Because placement is RelativePoint, the offsets set when the tip is shown are
                // measured from the tab control.
                m_popup.PlacementTarget = tabControl;
                var label = new Label()
                {
                    Content = "已到达最大标签数量",
                    Padding = new Thickness(5, 2, 5, 2),
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                };
                var border = new Border()
                {
                    CornerRadius = new CornerRadius(3),
                    Child = label
                };
                border.SetBackgroundKey(Weldalio.UI.BrushKeys.Border);
                m_popup.Child = border;
            }
            //禁止最后一个item的选中(也可以通过覆盖itemcontainerstyle实现，但是这里使用事件处理了)
            //同时，保存cureent的selectitem，以应对当前选中的恰好是最后一个item时的情况
            tabControl.SelectionChanged += (sender, e) =>
            {
                if (tabControl.SelectedIndex == tabControl.Items.Count - 1)
                {
                    tabControl.SelectedItem = CurrentSelectItem;
                }
                else
                {
                    CurrentSelectItem = tabControl.SelectedItem as TabItem;
                }
            };
            tabAddItem.PreviewMouseLeftButtonUp += DiscoverAddItemMouseUp;
            tabControl.SizeChanged += TabControl_SizeChanged;
            dragHandle.Attach(tabControl);
            tabControl.MouseLeftButtonUp += TabControl_MouseLeftButtonUp;
            tabControl.MouseLeftButtonDown += TabControl_MouseLeftButtonDown;
            this.Loaded += (sender, e) =>
            {
                // The parent window is used only to center the limit tip; until Loaded runs, the
                // tip keeps its default offsets.
                weldalio = WeldalioWindow.GetParentWindow(this);
                (FirstItem as DiyTabItem).SetIconImage(4, WebIcon.Home);
            };
            Content = tabControl;

            // Lets other modules open a URL in a new tab through a routed command with a string
            // parameter.
            ConsoleCommands.Discoverpage_url_change_cast.command_binding.Executed += ExecutedDiscoverPageUrl;
        }

        /// <summary>
        /// Opens the command parameter as a URL in a new tab, selects it, gives it a browser and
        /// the research-report icon, then shrinks the tabs if needed. A null or empty parameter is
        /// ignored.
        /// </summary>
        void ExecutedDiscoverPageUrl(object sender, ExecutedRoutedEventArgs e)
        {
            var param = e.Parameter as string;
            if (string.IsNullOrEmpty(param)) return;
            try
            {
                // Same limit rule as the add button: the tip shows and nothing is inserted. Any
                // exception while adding is logged and the command does nothing more.
                if (tabControl.Items.Count > TotalTabPageCount)
                {
                    m_popup.IsOpen = true;
                    if (weldalio != null)
                    {
                        m_popup.VerticalOffset = 45;
                        // Centers a tip about 200 wide in the window: a 1000 wide window gives an
                        // offset of (1000 - 200) / 2 = 400.
                        m_popup.HorizontalOffset = (weldalio.ActualWidth - 200) / 2;
                    }
                    m_tip_timer.Start();
                    return;
                }
                // The tab title starts as the URL; the browser's TitleChanged handler replaces it
                // once the page reports a title.
                var newTabItem = AddTab(param);
                tabControl.Items.Insert(tabControl.Items.Count - 1, newTabItem);
                tabControl.SelectedItem = newTabItem;
                // If AddLoadingButton returns null (a malformed URL or a failed creation), the tab
                // is left without content.
                newTabItem.Content = AddLoadingButton(param);
                newTabItem.IsSelected = true;
                (tabControl.SelectedItem as DiyTabItem).SetIconImage(2, WebIcon.ResearchReportCenter);
                ResizeDiyTabWidth();
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error("ExecutedDiscoverPageUrl failed: " + ex, true);
            }
        }

        /// <summary>
        /// Add-tab click. Unless the limit is reached, it opens a tab titled "新增" that shows
        /// DefaultPage and has no browser.
        /// </summary>
        private void DiscoverAddItemMouseUp(object sender, RoutedEventArgs e)
        {
            if (tabControl.Items.Count > TotalTabPageCount)
            {
                m_popup.IsOpen = true;
                if (weldalio != null)
                {
                    m_popup.VerticalOffset = 45;
                    m_popup.HorizontalOffset = (weldalio.ActualWidth - 200) / 2;
                }
                m_tip_timer.Start();
                return;
            }
            var newTabItem = AddTab("新增");
            // RealItemCount equals Count - 1, so the new tab lands just before the add tab.
            tabControl.Items.Insert(RealItemCount, newTabItem);
            newTabItem.IsSelected = true;
            this.ResizeDiyTabWidth();//新增了DiyTabItem,应该调整宽度
            // Marking the preview event handled also marks the bubbling MouseLeftButtonUp handled,
            // so TabControl_MouseLeftButtonUp does not treat this click as a click on a tab.
            e.Handled = true;
        }

        #region tabcontrol鼠标事件
        private void TabControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var tc = sender as TabControl;
            // Recorded relative to the tab control so the release handler can compare it with the
            // release point.
            DownPoint = e.GetPosition(tc);
        }
        #endregion tabcontrol鼠标事件

        /// <summary>
        /// Only shrinks tabs. If all real tabs at DiyMaxWidth would not fit in RealWidth, each gets
        /// an equal share; for example, 6 tabs in 870 get 145 each. Otherwise widths are left alone
        /// and grow back only in TabControl_SizeChanged.
        /// </summary>
        private void ResizeDiyTabWidth()
        {
            if (RealWidth < RealItemCount * DiyTabItem.DiyMaxWidth)
            {
                foreach (var item in tabControl.Items)
                {
                    if (item is DiyTabItem)
                    {
                        (item as DiyTabItem).Width = RealWidth / RealItemCount;
                        (item as DiyTabItem).MainTabGrid.Width = (item as DiyTabItem).Width;
                    }
                }
            }
        }
        private void TabControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Whole number of tabs that fit at DiyMaxWidth; the cast truncates, so 5.8 becomes 5.
            var maxTitemCount = (int)(RealWidth / DiyTabItem.DiyMaxWidth);
            // If every real tab fits at full width, all are set to DiyMaxWidth; otherwise all
            // share RealWidth equally. Each item and its MainTabGrid always get the same width.
            if (RealItemCount <= maxTitemCount)
            {
                foreach (var item in tabControl.Items)
                {
                    if (item is DiyTabItem)
                    {
                        (item as DiyTabItem).Width = DiyTabItem.DiyMaxWidth;
                        (item as DiyTabItem).MainTabGrid.Width = (item as DiyTabItem).Width;
                    }
                }
            }
            else
            {
               var newTabItemWidth = (RealWidth) / (RealItemCount);
                foreach (var item in tabControl.Items)
                {
                    if (item is DiyTabItem)
                    {
                        (item as DiyTabItem).Width = newTabItemWidth;
                        (item as DiyTabItem).MainTabGrid.Width = (item as DiyTabItem).Width;
                    }
                }
            }
        }
        /// <summary>
        /// Every new tab starts with DefaultPage as its content; callers that know a URL replace it
        /// with a browser widget.
        /// </summary>
        TabItem AddTab(string Title)
        {
            return new DiyTabItem(Title)
            {
                Content = new DefaultPage(),//为Item添加content
            };
        }

        #region tabcontrol鼠标事件
        /// <summary>
        /// Closes a tab only on a click that did not move: the release point must exactly equal the
        /// press point, so any drag is ignored. The point is hit-tested and walked up to the
        /// enclosing DiyTabItem, which is closed only if it reports IsClickClosing.
        /// </summary>
        private void TabControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //如果是插入新标签的过程中点击了旧标签,会误判为点击了旧标签关闭按钮, 会出现DiyTabItem闪烁的现象
            var tc = sender as TabControl;
            var upPoint = e.GetPosition(tc);
            if (!DownPoint.Equals(upPoint))
            {
                return;
            }
            if (tc == null)
            {
                return;
            }
            var originalSource = tc.InputHitTest(upPoint);
            if (originalSource == null)
            {
                return;
            }
            var dob = originalSource as DependencyObject;
            if (dob == null)
            {
                return;
            }
            var targetItem = dob.GetNearestParentWithType<DiyTabItem>();
            if (targetItem != null)
            {
                if (targetItem.IsClickClosing)
                {
                    targetItem.CloseTabItem();
                }
            }
        }
        #endregion tabcontrol鼠标事件

        /// <summary>
        /// Opens a URL in a new tab just before the add tab and selects it. This path does not
        /// consult TotalTabPageCount, set an icon or resize the tabs.
        /// </summary>
        public void InsertNewWeb(string url)
        {
            var newTabItem = AddTab(url);
            tabControl.Items.Insert(tabControl.Items.Count - 1, newTabItem);
            tabControl.SelectedItem = newTabItem;
            newTabItem.Content = AddLoadingButton(url);
            newTabItem.IsSelected = true;
        }
        #region IOpenNewWebPage接口方法
        /// <summary>
        /// Opens a new tab only when the selected tab's title contains "首页", and that path is
        /// subject to the tab limit; any other selected tab has its title and browser replaced.
        /// Because WebTitle follows page titles, any page whose title contains that text also takes
        /// the new-tab path. Both paths then take the icon from AppItem.
        /// </summary>
        public void OpenNewUrl(WebAppItem AppItem)
        {
            //覆盖逻辑:固定Item是首页, 不被替换, 而自己创建的可以被新创建的浏览器替换
            try
            {
                if ((tabControl.SelectedItem as DiyTabItem).WebTitle.Contains("首页"))
                {
                    if (tabControl.Items.Count > TotalTabPageCount)
                    {
                        m_popup.IsOpen = true;
                        if (weldalio != null)
                        {
                            m_popup.VerticalOffset = 45;
                            m_popup.HorizontalOffset = (weldalio.ActualWidth - 200) / 2;
                        }
                        m_tip_timer.Start();
                        return;
                    }
                    var newTabItem = AddTab(AppItem.Url);
                    tabControl.Items.Insert(tabControl.Items.Count - 1, newTabItem);
                    tabControl.SelectedItem = newTabItem;
                    newTabItem.Content = AddLoadingButton(AppItem.Url);
                    newTabItem.IsSelected = true;
                }
                else
                {
                    (tabControl.SelectedItem as DiyTabItem).WebTitle = AppItem.Url;
                    (tabControl.SelectedItem as DiyTabItem).Content = AddLoadingButton(AppItem.Url);
                }
                (tabControl.SelectedItem as DiyTabItem).SetIconImage(AppItem.apptype, AppItem.thumbnail);
                // Any failure, for example a selected item that is not a DiyTabItem, is logged
                // and the tabs are not adjusted further.
                ResizeDiyTabWidth();
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error("OpenNewUrl failed: " + ex, true);
            }
        }
        #endregion IOpenNewWebPage接口方法

        /// <summary>
        /// Builds a DiscoveryWebBrower widget and starts navigating to the URL. An empty URL goes
        /// to a fixed fallback page. A string that is not a well-formed absolute URI returns null,
        /// and so does any exception, which is logged.
        /// </summary>
        public Widget AddLoadingButton(string Url)
        {
            try
            {
                //针对传入url的非法检查
                //针对链接变更时, 传入的是多个Url堆砌在一起的情况, eg."http://www.a.comhttp://www.b.comhttp://www.c.com"
                if (string.IsNullOrEmpty(Url))
                {
                    Url = "http://www.portal.example/weldalio/404";
                }
                else if (!Uri.IsWellFormedUriString(Url, UriKind.Absolute))
                {
                    return null;
                }
                //开始创建临时browser
                var NewWebBrower = ModuleHost.CreateWidget(WidgetKeys.DiscoveryWebBrower);
                NewWebBrower.CastGroup = WidgetGroups.InLayout;
                (NewWebBrower as IGetCefWebControl).GetCefWebControl().nagevite(Url);
                (NewWebBrower as IGetCefWebControl).GetCefWebControl().webBrowser.TitleChanged += (sender, e) =>
                 {
                     var currentItem = ((NewWebBrower as FrameworkElement).Parent as TabItem);
                     if (currentItem != null && !string.IsNullOrEmpty(e.Title))
                     {
                         (currentItem as DiyTabItem).WebTitle = e.Title;
                    }
                 };
                return NewWebBrower;
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error("AddLoadingButton failed: " + ex, true);
                return null;
            }
        }
        #region IDiscoveryModifyNotity接口
        /// <summary>
        /// Passes the refresh on to each IDiscoveryModifyRec returned by FindLogicChildren.
        /// </summary>
        public void NotifyToDefault(RefreshType type, object data)//异常页面发送命令:通知浏览器页面刷新
        {
            foreach (var widget in this.FindLogicChildren<IDiscoveryModifyRec>())
            {
                widget.RefreshDefault(type, data);
            }
        }
        /// <summary>
        /// Same broadcast as NotifyToDefault, but calls RefreshControl with the operation type.
        /// </summary>
        public void NotifyToControl(OpType type, object data)//之前逻辑委托给这里, 需要根据传过来的参数进行转换, 发送新的refresh命令给widget
        {
            foreach (var widget in this.FindLogicChildren<IDiscoveryModifyRec>())
            {
                widget.RefreshControl(type, data);
            }
        }
        #endregion IDiscoveryModifyNotity接口
    }

    /// <summary>
    /// Page that shows one browser for a fixed URL inside a border.
    /// </summary>
    public class CreationPlatformPage : UserControl
    {
        private CefWinformBrowser cefWinform;
        private Border boder = new Border();
        private string url = "http://t.portal.example/newcircle/creation/index/"; //创作平台的URL(PD文档中给出)
        public CreationPlatformPage()
        {
            IsVisibleChanged += (sender, e) =>
            {
                // The browser is built the first time the page becomes visible and kept
                // afterwards; later visibility changes do nothing.
                if ((bool)e.NewValue && cefWinform == null)
                {
                    cefWinform = new CefWinformBrowser
                        (
                            DispatchType.SYSTEM_ORDER
                        )
                        {
                            Background = Brushes.White,
                            Url = url
                        };
                    boder.Child = cefWinform;
                }
            };
            Content = boder;
        }
    }
}
