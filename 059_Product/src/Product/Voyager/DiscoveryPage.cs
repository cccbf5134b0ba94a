/*
 * Hosts a browser-like tab strip: a home tab, page tabs up to a limit, and a trailing plus tab
 * that only creates new tabs. New tabs come from the plus button, a console command carrying a
 * URL, or the OpenNewUrl and InsertNewWeb calls. Each new tab is inserted before the plus tab and
 * selected, and most paths then recompute tab widths so the row fits RealWidth. When the limit is
 * hit, a small tip popup opens and a two-second timer closes it. Tab closing is detected by
 * comparing mouse-down and mouse-up points, and refresh notices are broadcast to logical children.
 */
using CefSharp;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.UI.Controls;

namespace Product.Voyager
{
    public partial class DiscoveryPage : WidgetLayout, IOpenNewWebPage,IDiscoveryModifyNotity
    {
        /// <summary>
        /// 发现界面最初宽度
        /// </summary>
        public double _realWidth;
        /// <summary>
        /// Diy标签内容
        /// </summary>
        WeldalioDiyTabControl tabControl;
        /// <summary>
        /// 新标签加号菜单
        /// </summary>
        TabItem tabAddItem;
        TabItem FirstItem;//首页
        /// <summary>
        /// Last selected page tab, kept so a selection of the plus tab can be undone.
        /// </summary>
        TabItem CurrentSelectItem;
        /// <summary>
        /// Window used to centre the limit popup; it stays null until Loaded runs.
        /// </summary>
        WeldalioWindow weldalio;
        public double RealWidth
        {
            get
            {
                // Width left for page tabs: the strip's width minus the plus tab and a 5-unit gap,
                // e.g. 1000 - 25 - 5 = 970.
                return this.tabControl.ActualWidth - tabAddItem.ActualWidth - 5;
            }
        }
        /// <summary>
        ///除加号菜单栏外,实际页面标签数量
        /// </summary>
        public int RealItemCount//计算加号前的其它标签个数
        {
            get
            {
                // Counts only page tabs, on the rule that the plus tab is the single extra item
                // and always stays last.
                return tabControl.Items.Count - 1;
            }
        }

        /// <summary>
        /// Tip popup for the tab limit; StaysOpen false lets an outside click close it before the
        /// timer does.
        /// </summary>
        Popup m_popup = new Popup()
        {
            Focusable = true,
            Height = 30,
            AllowsTransparency = true,
            Placement = PlacementMode.RelativePoint,

            VerticalAlignment = System.Windows.VerticalAlignment.Top,
            StaysOpen = false,
            IsOpen = false,
        };

        /// <summary>
        /// Compared against Items.Count, which includes the plus tab: an insert is refused only
        /// once Count exceeds 12. Count 12 (11 page tabs) still allows one more, giving at most 12
        /// page tabs.
        /// </summary>
        int TotalTabPageCount = 12; //最多生成的标签页面数
        DragDiscoveryWebBrowserMoveBehavior dragHandle = new DragDiscoveryWebBrowserMoveBehavior();
        public DiscoveryPage()
        {
            Weldalio.Sdk.WebAppManager.instance.init_WebItems();//获取最新的浏览器图标	
            if (tabControl == null)
            {
                //添加TabControl
                tabControl = new WeldalioDiyTabControl();

                //添加新标签按钮
                WeldalioIcon weldalioIcon = new WeldalioIcon(WebIcon.AddNewBrower, "Brush.AddNewBoader", "WeldalioIcon.MouseOver.Fill")
                {
                    Width = 16,
                    Height = 16,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(3, 0, 0, 0)
                };
                // In WPF layout MinWidth wins over Width, so this tab lays out 25 wide despite
                // Width 2.
                tabAddItem = new DiyAddTabItem()
                {
                    Header = weldalioIcon,
                    Width = 2,
                    MinWidth = 25,
                    MaxWidth = 25,
                    MinHeight = 27
                };
                FirstItem = AddTab("首页");
                (FirstItem as DiyTabItem).SetIconImage(4, WebIcon.Home);//设置首页默认icon
                tabControl.Items.Add(FirstItem);
                tabControl.Items.Add(tabAddItem);//添加加号菜单栏
                // Each tip stays up for two seconds; the tick closes the popup and stops the timer
                // so it fires only once per tip.
                m_tip_timer.Interval = new TimeSpan(0, 0, 2);
                m_tip_timer.Tick += (sender, e) =>
                {
                    m_popup.IsOpen = false;
                    m_tip_timer.Stop();
                };
                // Offsets set later are measured from the tab control.
                m_popup.PlacementTarget = tabControl;
                Label labelTip = new Label()
                {
                    Content = "已到达最大标签数量",
                    Padding = new Thickness(5, 2, 5, 2),
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center
                };
                Border boder = new System.Windows.Controls.Border() { CornerRadius = new CornerRadius(3) };
                boder.Child = labelTip;
                boder.SetBackgroundKey("Brush.Border");
                m_popup.Child = boder;
            }
            //标签切换事件
            tabControl.SelectionChanged += (sender, e) =>
            {
                    // Selecting the plus tab, always the last item, is undone by reselecting the
                    // previous page tab, so the plus tab never shows as a page. New tabs come from
                    // its mouse-up handler instead.
                    if (tabControl.SelectedIndex == tabControl.Items.Count - 1)
                    {
                        tabControl.SelectedItem = CurrentSelectItem;
                    }
                    else
                    {
                        CurrentSelectItem = tabControl.SelectedItem as TabItem;
                    }
            };
            // Preview event, so this runs before the tab control's own mouse-up handling.
            tabAddItem.PreviewMouseLeftButtonUp += DiscoverAddItemMouseUp;
            tabControl.SizeChanged += TabControl_SizeChanged;
            // Attaches the drag behaviour to the tab strip.
            dragHandle.Attach(this.tabControl);

            tabControl.MouseLeftButtonUp += TabControl_MouseLeftButtonUp;
            tabControl.MouseLeftButtonDown += TabControl_MouseLeftButtonDown;
            this.Content = tabControl;
            this.Loaded += (sender, e) =>
            {
                // Looked up on Loaded, when the page sits in the logical tree; while it is null
                // the popup opens without new offsets.
                weldalio = this.get_nearest_logical_parent_with_type<WeldalioWindow>();
                (FirstItem as DiyTabItem).SetIconImage(4, WebIcon.Home);//设置首页默认icon
            };
            // Tabs can also be opened by this console command, whose parameter is the URL.
            ConsoleCommands.Discoverpage_url_change_cast.command_binding.Executed += ExecutedDiscoverPageUrl; //修改标签栏当前页面的web url
        }

        private void ExecutedDiscoverPageUrl(object sender, ExecutedRoutedEventArgs e)
        {

            var url = e.Parameter as string;

            // A null or empty parameter opens nothing.
            if (string.IsNullOrEmpty(url)) return;

            try
            {
                if (tabControl.Items.Count > TotalTabPageCount)
                {
                    this.m_popup.IsOpen = true;
                    if(weldalio !=null)
                    {
                        this.m_popup.VerticalOffset = 45;
                        // Centres a popup about 200 wide on the window, e.g. (1200 - 200) / 2 =
                        // 500.
                        this.m_popup.HorizontalOffset = (this.weldalio.ActualWidth-200) / 2;
                    }
                    m_tip_timer.Start();
                    return;
                }
                var newItem = AddTab(url);
                // Inserting at Count - 1 keeps the plus tab last.
                tabControl.Items.Insert(tabControl.Items.Count - 1, newItem);
                tabControl.SelectedItem = newItem;
                // Replaces the DefaultPage set by AddTab with the view AddLoadingButton builds for
                // the URL.
                newItem.Content = AddLoadingButton(url);
                newItem.IsSelected = true;
                (tabControl.SelectedItem as DiyTabItem).SetIconImage(2, WebIcon.ResearchReportCenter);//设置标签icon
                ResizeDiyTabWidth();
            }
            catch { }
        }

        private void DiscoverAddItemMouseUp(object sender, RoutedEventArgs e)
        {

            if (tabControl.Items.Count > TotalTabPageCount)
            {
                this.m_popup.IsOpen = true;
                if (weldalio != null)
                {
                    this.m_popup.VerticalOffset = 45;
                    this.m_popup.HorizontalOffset = (this.weldalio.ActualWidth - 200) / 2;
                }
                m_tip_timer.Start();
                return;
            }

            var diytabItem=AddTab("新增");
            // RealItemCount equals Count - 1 here, so the new tab lands just before the plus tab.
            tabControl.Items.Insert(RealItemCount, diytabItem);

            diytabItem.IsSelected = true;
            ResizeDiyTabWidth();
            // Marks the click handled so the tab control does not process it further.
            e.Handled = true;
        }

        /// <summary>
        /// Set on mouse-down and compared on mouse-up to tell a click from a drag.
        /// </summary>
        private Point DownPoint = new Point(0, 0);
        private void TabControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TabControl c = sender as TabControl;
            this.DownPoint = e.GetPosition(c);
        }
        /// <summary>
        /// 自适应标签大小
        /// </summary>
        private void ResizeDiyTabWidth()
        {
            // Only shrinks tabs: when page tabs at MaxWidth would overflow RealWidth, each gets an
            // equal share, e.g. 970 over 8 tabs gives 121.25. Growing back to MaxWidth is left to
            // TabControl_SizeChanged. The inner grid's width is kept equal to the tab's.
            if(RealWidth < RealItemCount * DiyTabItem.MaxWidth)
            {
                foreach (var c in this.tabControl.Items)
                {
                    if (c is DiyTabItem)
                    {
                        (c as DiyTabItem).Width = RealWidth / RealItemCount;
                        (c as DiyTabItem).MainTabGrid.Width = (c as DiyTabItem).Width;
                    }
                }
            }
        }
        /// <summary>
        /// 大小改变时，调整标签宽度
        /// </summary>
        private void TabControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Truncated count of MaxWidth tabs that fit; e.g. 970 / 150 gives 6.
            int ShowAllItemCount = (int)(RealWidth / DiyTabItem.MaxWidth);
            // If all page tabs fit, each gets MaxWidth. Otherwise they share RealWidth equally.
            if (RealItemCount <= ShowAllItemCount)
            {
                foreach (var c in this.tabControl.Items)
                {
                    if (c is DiyTabItem)
                    {
                        (c as DiyTabItem).Width = DiyTabItem.MaxWidth;
                        (c as DiyTabItem).MainTabGrid.Width = (c as DiyTabItem).Width;
                    }
                }
            }
            else
            {
                double itemWidth = RealWidth / RealItemCount;
                foreach (var c in this.tabControl.Items)
                {
                    if (c is DiyTabItem)
                    {
                        (c as DiyTabItem).Width = itemWidth;
                        (c as DiyTabItem).MainTabGrid.Width = (c as DiyTabItem).Width;
                    }
                }
            }
        }
        /// <summary>
        /// 添加新标签页
        /// </summary>
        TabItem AddTab(string Title)
        {
            // Every tab starts with a DefaultPage and the given title; callers that open a URL
            // replace the content afterwards.
            return new DiyTabItem(Title)
            {
                Content = new DefaultPage()
            };
        }
        DispatcherTimer m_tip_timer = new DispatcherTimer();
        private void TabControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TabControl c = sender as TabControl;
            Point MousePoint = e.GetPosition(c);
            // Exact equality means any movement between press and release, such as a drag, is not
            // treated as a click.
            if (this.DownPoint.Equals(MousePoint))
            {
                //鼠标按下和鼠标释放的位置一样，则认为点击
                IInputElement ClickedElement = c.InputHitTest(MousePoint);
                if (ClickedElement != null)
                {
                    DependencyObject o = ClickedElement as DependencyObject;
                    if (o != null)
                    {
                        // Walks up from the hit element to the tab containing it.
                        DiyTabItem dTabItem = o.get_nearest_parent_with_type<DiyTabItem>();
                        if (dTabItem != null)
                        {
                            // Closes only when the tab's IsClickClosing flag is set.
                            if (dTabItem.IsClickClosing)
                            {
                                dTabItem.CloseTabItem();
                            }
                        }
                    }
                }
            }
        }

        public void InsertNewWeb(string url)
        {
            // Same insertion as ExecutedDiscoverPageUrl, but sets no icon and does not resize
            // tabs.
            var newItem = AddTab(url);
            tabControl.Items.Insert(tabControl.Items.Count - 1, newItem);
            tabControl.SelectedItem = newItem;
            newItem.Content = AddLoadingButton(url);
            newItem.IsSelected = true;
        }
        /// <summary>
        /// 当前为首页时生成新标签，否则只刷新当前标签内容及标题
        /// </summary>
        /// <param name="AppItem"></param>
        public void OpenNewUrl(WebAppItem AppItem)
        {
            try
            {
                
                // When the selected tab's title contains the home label, a new tab is opened. Any
                // other selected tab is reused in place, with its title and content swapped for
                // the app's URL.
                if ((tabControl.SelectedItem as DiyTabItem).WebTitle.Contains("首页"))
                {
                    if (tabControl.Items.Count > TotalTabPageCount)
                    {
                        this.m_popup.IsOpen = true;
                        if (weldalio != null)
                        {
                            this.m_popup.VerticalOffset = 45;
                            this.m_popup.HorizontalOffset = (this.weldalio.ActualWidth - 200) / 2;
                        }
                        m_tip_timer.Start();
                        return;
                    }
                    var newItem = AddTab(AppItem.Url);
                    tabControl.Items.Insert(tabControl.Items.Count - 1, newItem);
                    tabControl.SelectedItem = newItem;

                    //添加跳转，以及导航栏
                    newItem.Content = AddLoadingButton(AppItem.Url);
                    newItem.IsSelected = true;
                }
                else
                {
                    (tabControl.SelectedItem as DiyTabItem).WebTitle = AppItem.Url;
                    (tabControl.SelectedItem as DiyTabItem).Content = AddLoadingButton(AppItem.Url);
                }
                (tabControl.SelectedItem as DiyTabItem).SetIconImage(AppItem.apptype, AppItem.thumbnail);//设置标签icon
                // Runs after either branch, so widths follow both new and reused tabs.
                ResizeDiyTabWidth();
            }
            catch { }
        }

        /// <summary>
        /// 通知所有子组件，进行更新
        /// </summary>
        /// <param name="type"></param>
        /// <param name="data"></param>
        public void NotifyToDefault(RefreshType type, object data)
        {
            // Every logical descendant implementing IDiscoveryModifyRec receives the same type and
            // data.
            var controls = this.find_logic_children<IDiscoveryModifyRec>();
            foreach (var item in controls)
            {
                item.RefreshDefault(type, data);
            }
        }

        public void NotifyToControl(OpType type, object data)
        {
            // Same broadcast as NotifyToDefault, but calls RefreshControl.
            var controls = this.find_logic_children<IDiscoveryModifyRec>();
            foreach (var item in controls)
            {
                item.RefreshControl(type, data);
            }
        }
    }
}
