/*
 * Shows a scrolling list of news items and turns wheel scrolling, scrollbar dragging, keyboard
 * paging and a shared periodic timer into requests on the nearest parent NewsBoxWidget. Reaching
 * the top (positive delta at offset 0) restarts the timer and asks for the latest news, throttled
 * by RequestNewestLimit seconds. Scrolling down pauses the timer and, near the bottom, asks for
 * more. One isRequestingNews flag keeps latest and more requests from overlapping, and isResizing
 * makes scroll handling ignore events while items are added or removed. Clicks are hit-tested down
 * to a NewsBoxItem, whose hovered panel's Tag supplies the URL opened in the web dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using ITimerCallBackSettable = Weldalio.Core.ITimerCallBackSettable;
using GlobalTimers = Weldalio.Core.GlobalTimers;


namespace Weldalio.Widgets
{
    public class NewsListContainer : UserControl,ITimerCallBackSettable
    {
        #region members
        /// <summary>
        /// Optional listener, called through a null-conditional after the dialog has been opened
        /// with the final URL.
        /// </summary>
        public Action<string> OnClickNewsItemHandler { get; set;}
        /// <summary>
        /// Invoked without a null check on every click that yields a non-empty URL, so the
        /// constructor argument must not be null.
        /// </summary>
        private readonly Action<string, UserControl> actionShowWebDialog;


        public ListBox newsListBox = new ListBox { BorderThickness = ThickNessHelper.zero };
        /// <summary>
        /// Must be set before AddItem runs, because AddItem reads its columnType directly.
        /// </summary>
        internal InfoConfigItem configItem { get; set; }
        /// <summary>
        /// Used both as the synthetic delta for scrollbar and keyboard scrolling and as the
        /// tolerance for the near-bottom test.
        /// </summary>
        private const int mouseWheelDelta = 3;
        public bool isRequestingNews { get; set; } = false;

        public bool isFirstReqThisSecurity { get; set; } = true;

        public bool isResizing { get; set; } = false;
        public string newsOffset { get; set; } = "";

        /// <summary>
        /// Year 1 marks that no latest-news request has happened yet, so the first one skips the
        /// throttle check.
        /// </summary>
        public DateTime lastRequestTime = new DateTime(1, 1, 1);

        /// <summary>
        /// Minimum gap in seconds between latest-news requests.
        /// </summary>
        int RequestNewestLimit = 5;
        #endregion

        public NewsListContainer(Action<string, UserControl> onShowWebDialog)
        {
            newsListBox.SetForegroundKey(global::Weldalio.UI.BrushKeys.C2);

            var panel = new DockPanel()
            {
                LastChildFill = true
            };
            Content = panel; 

            panel.Children.Add(newsListBox);
            // With LastChildFill set, the list box is the last child and so fills the panel.
            DockPanel.SetDock(newsListBox, Dock.Bottom);


            this.actionShowWebDialog = onShowWebDialog;

            newsListBox.Margin = new Thickness(0, 1, 0, 0);

            // Registers with the shared timer at construction, so periodic refresh runs from the
            // start.
            InitTimer();
            //只能在外围PreviewLeftMouse才行！
            this.PreviewMouseLeftButtonDown += NewsListContainer_PreviewMouseLeftButtonDown;
        }

        /// <summary>
        /// Walks the list box template (Decorator, then ScrollViewer, then PART_VerticalScrollBar)
        /// and hooks wheel, drag and keyboard scrolling into HandleMouseWheel. It returns early
        /// while the list is empty, so callers should call it after items exist.
        /// </summary>
        public void InitScrollChanged()
        {
            if (newsListBox.Items.Count == 0)
                return;
            var child = VisualTreeHelper.GetChild(newsListBox, 0);
            var border = child as System.Windows.Controls.Decorator;
            if (border != null)
            {
                var scrollViewer = border.Child as ScrollViewer;
                if (scrollViewer != null)
                {
                    //鼠标滚轮//滚动条拖动
                    scrollViewer.PreviewMouseWheel += (sender, e) =>
                    {
                        if (e.Delta == 0) return;

                        HandleMouseWheel(e.Delta, scrollViewer.VerticalOffset, scrollViewer.ExtentHeight, scrollViewer.ViewportHeight);
                    };

                    var scrollBar = scrollViewer.Template.FindName("PART_VerticalScrollBar", scrollViewer) as System.Windows.Controls.Primitives.ScrollBar;
                    if (scrollBar != null)
                    {
                        // Dragging only reacts at the ends: at offset 0 it acts like wheeling up,
                        // and at the bottom it acts like wheeling down.
                        scrollBar.Scroll += (sender, e) =>
                        {
                            //TopMost
                            if (scrollViewer.VerticalOffset == 0)
                            {
                                HandleMouseWheel(mouseWheelDelta, scrollViewer.VerticalOffset, scrollViewer.ExtentHeight, scrollViewer.ViewportHeight);

                            }
                            else if (scrollViewer.VerticalOffset + scrollViewer.ViewportHeight >= scrollViewer.ExtentHeight)
                            {
                                HandleMouseWheel(-mouseWheelDelta, scrollViewer.VerticalOffset, scrollViewer.ExtentHeight, scrollViewer.ViewportHeight);
                            }
                        };
                        //键盘滚动
                        CommandManager.AddPreviewExecutedHandler(scrollBar, ExcutedPageDown);
                    }
                }
            }
        }
        /// <summary>
        /// Maps scrollbar page or line down commands to a negative delta and page or line up
        /// commands to a positive one, using the ScrollViewer above the scrollbar for its current
        /// offsets.
        /// </summary>
        private void ExcutedPageDown(object o, ExecutedRoutedEventArgs e)
        {
            if (e.Command == System.Windows.Controls.Primitives.ScrollBar.PageDownCommand ||
            e.Command == System.Windows.Controls.Primitives.ScrollBar.LineDownCommand)
            {
                var tmpParent = Helpers.get_nearest_parent_with_type<ScrollViewer>(o as System.Windows.Controls.Primitives.ScrollBar);
                if (tmpParent != null)
                {
                    HandleMouseWheel(-mouseWheelDelta, tmpParent.VerticalOffset, tmpParent.ExtentHeight, tmpParent.ViewportHeight);
                }
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.PageUpCommand ||
            e.Command == System.Windows.Controls.Primitives.ScrollBar.LineUpCommand)
            {
                var tmpParent = Helpers.get_nearest_parent_with_type<ScrollViewer>(o as System.Windows.Controls.Primitives.ScrollBar);
                if (tmpParent != null)
                {
                    HandleMouseWheel(mouseWheelDelta, tmpParent.VerticalOffset, tmpParent.ExtentHeight, tmpParent.ViewportHeight);
                }
            }
        }



        public void AddItem(string category, string title, string url, string time)
        {
            // Raised while the item is added so scroll events caused by the layout change are
            // ignored by HandleMouseWheel.
            isResizing = true;
            var item = new ListBoxItem();

            NewsBoxItem newsBoxItem = null;
            NewsBoxItemInfo info = new NewsBoxItemInfo(category, title, url, time, 200d);
            // Any column type other than one column shows the same info in both panels and uses
            // the two-column item template.
            switch(this.configItem.columnType)
            {
                case InfoColumnType.OneColumn:
                    newsBoxItem = new NewsBoxItem(info);
                    break;
                default:
                    newsBoxItem = new NewsBoxItem(info,info);
                    item.SetResourceReference(ListBoxItem.TemplateProperty, "NewsListBoxItemTemplate");
                    break;
            }
            item.Content = newsBoxItem;
            newsListBox.Items.Add(item);
            isResizing = false;
        }

        private void LeftPanel_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Removes only the last item, and only if one exists. isResizing again blocks scroll
        /// handling during the change.
        /// </summary>
        public void PopItem()
        {
            if (newsListBox.Items.Count > 0)
            {
                var lastItem = newsListBox.Items[newsListBox.Items.Count - 1];
                isResizing = true;
                newsListBox.Items.Remove(lastItem);
                isResizing = false;
            }
        }

        #region 滚动加载 
        /// <summary>
        /// Positive delta at offset 0 restarts the timer and requests the latest news. Any negative
        /// delta pauses the timer and requests more once within mouseWheelDelta of the end.
        /// Example: offset 97, viewport 100, extent 200 gives 97 + 100 + 3 = 200 &gt;= 200, so more
        /// news is requested.
        /// </summary>
        private void HandleMouseWheel(double Delta, double verticalOffset, double ScrollableHeight, double ViewportHeight)
        {
            if (isResizing)
                return;

            var sign = Math.Sign(Delta);
            if(sign == 0)
                return;

            if (Delta > 0 && verticalOffset == 0)
            {
                var parent = Helpers.get_nearest_parent_with_type<NewsBoxWidget>(this);
                if (parent != null)
                {
                    this.ReStartRequestTimer();
                    RequestLastestNewsAsync(parent);
                }
            }
            else if (Delta < 0)
            {
                var parent = Helpers.get_nearest_parent_with_type<NewsBoxWidget>(this);
                if (parent != null)
                {
                    this.StopRequestTimer();
                }

                // Runs even when no parent NewsBoxWidget was found, so parent may be null here.
                if (verticalOffset + ViewportHeight + mouseWheelDelta >= ScrollableHeight)
                {
                    RequestMoreNewsAsync(parent);
                }
            }
        }
        /// <summary>
        /// The request is sent only if none has run yet or at least 5 seconds have passed. The
        /// timestamp is refreshed on every call that passes the busy check, even when throttled, so
        /// calls 3 seconds apart keep deferring the next request.
        /// </summary>
        private async Task RequestLastestNewsAsync(NewsBoxWidget newsBoxWidget)
        {
            if (isRequestingNews)
                return;

            if (lastRequestTime.Year == 1 || (DateTime.Now - lastRequestTime).TotalSeconds >= RequestNewestLimit)
            {
                isRequestingNews = true;
                await newsBoxWidget.RequestLastestNewsAsync(this);
                isRequestingNews = false;
            }
            lastRequestTime = DateTime.Now;
        }
        /// <summary>
        /// Shares the isRequestingNews flag with latest-news requests, so only one request of
        /// either kind is in flight at a time.
        /// </summary>
        private async Task RequestMoreNewsAsync(NewsBoxWidget newsBoxWidget)
        {
            if (isRequestingNews)
                return;
            isRequestingNews = true;
            await newsBoxWidget.RequestMoreNewsAsync(this);
            isRequestingNews = false;
        }

        /// <summary>
        /// The URL comes from the Tag of whichever panel is under the mouse, checking the left
        /// panel first. Example: a tag of x becomes "x#view_type=desktop_client&amp;skin=black"
        /// before the dialog is shown.
        /// </summary>
        public void NewsBoxItemClick(NewsBoxItem newsBoxItem)
        {
            if (newsBoxItem != null)
            { 
                string url;
                if(newsBoxItem.leftPanel.IsMouseOver)
                {
                    url = newsBoxItem.leftPanel.Tag.ToString();
                }
                else if(newsBoxItem.rightPanel != null && newsBoxItem.rightPanel.IsMouseOver)
                {
                    url = newsBoxItem.rightPanel.Tag.ToString();
                }
                else
                {
                    return;
                }
    
                if (!string.IsNullOrEmpty(url))
                {
                    url = url + "#view_type=desktop_client&skin=black";

                    this.actionShowWebDialog(url, this);
                    OnClickNewsItemHandler?.Invoke(url);
                }
            }
        }
        #endregion



        #region run timer
        void InitTimer()//添加心拍
        {
            int elapsed;
            // 3 * 60 gives 180, the interval handed to the shared timer registry.
            elapsed = 3 * 60;
            GlobalTimers.Instance.Registry(this, elapsed);
        }


        /// <summary>
        /// Pauses and then unregisters, so scrolling down stops periodic refresh until
        /// ReStartRequestTimer registers again.
        /// </summary>
        public void StopRequestTimer()
        {
            GlobalTimers.Instance.PauseTimer(this);
            GlobalTimers.Instance.UnRegistry(this);
        }
        /// <summary>
        /// Registration has to come first because ContinueTimer acts on this registered callback.
        /// </summary>
        void StartRequestTimer()
        {
            InitTimer();
            GlobalTimers.Instance.ContinueTimer(this);
        }

        public void ReStartRequestTimer()
        {
            StopRequestTimer();
            StartRequestTimer();
        }

        /// <summary>
        /// Timer tick entry point; it starts the refresh without awaiting it.
        /// </summary>
        public void TimerElapedCallBack()
        {
            HandleUpdateTimerElapsed();
        }
        /// <summary>
        /// Goes through the same throttled, busy-checked path as scrolling to the top.
        /// </summary>
        async Task HandleUpdateTimerElapsed()
        {
            var newsItem = Helpers.get_nearest_parent_with_type<NewsBoxWidget>(this);
            if (newsItem != null)
            {
                await RequestLastestNewsAsync(newsItem);
            }
        }

        #endregion



        #region 处理点击
        /// <summary>
        /// Hit-tests the click point and walks up from the element found to the enclosing
        /// NewsBoxItem. Clicks outside any item do nothing.
        /// </summary>
        private void NewsListContainer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(this);
            var element = this.InputHitTest(point);
            if (element != null && element is DependencyObject)
            {
                var newsBoxItem = Helpers.get_nearest_parent_with_type<NewsBoxItem>(element as DependencyObject);
                if (newsBoxItem != null)
                {
                     NewsBoxItemClick(newsBoxItem);

                }
            }
        }
        #endregion
        
    }
}
