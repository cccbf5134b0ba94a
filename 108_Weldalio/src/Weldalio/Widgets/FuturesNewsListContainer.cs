/*
 * Shows news items in a ListBox and asks the owner for more pages through the GetAndFillData
 * callback once the user scrolls to the bottom. _currentPage goes up on each such request. The
 * owner calls SetCurrentPage to undo that step when a request adds nothing, and RefreshScroll sets
 * it back to 1. Clicking an item with a URL passes the URL to the dialog callback given to the
 * constructor. It also sends a click-tracking action. AddItem and PopItem attach and detach that
 * click handler, and Dispose removes the scroll handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using Jalsavan.Sdk;
using Module.NewsBox;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;

namespace Weldalio.Widgets
{
    public class FuturesNewsListContainer : UserControl, IDisposable
    {
        /// <summary>
        /// This is the page number of the latest request and is always at least 1.
        /// </summary>
        private int _currentPage = 1;
        /// <summary>
        /// This fixed page size is sent with every page request.
        /// </summary>
        private int _pageSize = 20;
        private int _pageMax = 200;
        internal Weldalio.Core.InfoConfigItem InfoConfigItem { get; set; }
        private readonly Action<string> _onShowWebDialog;
        public ListBox NewsListBox;
        /// <summary>
        /// Set while the list waits for its first page of a newly set security.
        /// </summary>
        public bool IsFirstReqThisSecurity { get; set; } = true;
        /// <summary>
        /// A value of 20 or less falls back to 200. For example, setting 15 stores 200 and setting
        /// 50 stores 50.
        /// </summary>
        public int PageMax
        {
            get
            {
                return _pageMax;
            }
            set
            {
                if (value <= 20)
                {
                    _pageMax = 200;
                }
                else
                {
                    _pageMax = value;
                }
            }
        }
        /// <summary>
        /// The callback receives the next page number, the page size and the page cap.
        /// </summary>
        public Action<int, int, int> GetAndFillData;
        public FuturesNewsListContainer(Action<string> onShowWebDialog)
        {
            NewsListBox = new ListBox { BorderThickness = ThickNessHelper.zero };
            NewsListBox.SetForegroundKey(BrushKeys.C2);
            NewsListBox.SizeChanged += NewsListBox_SizeChanged;

            var panel = new DockPanel { LastChildFill = true };
            Content = panel;
            panel.Children.Add(NewsListBox);
            NewsListBox.Margin = new Thickness(0, 1, 0, 0);
            DockPanel.SetDock(NewsListBox, Dock.Bottom);

            // AddHandler catches the ScrollChanged event that bubbles up from the ListBox's inner
            // ScrollViewer.
            NewsListBox.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(ScrollChanged));
            _onShowWebDialog = onShowWebDialog;
        }


        /// <summary>
        /// Each item's width is set to the list width minus 32, clamped at zero. For example, a
        /// width of 300 gives 268 and a width of 20 gives 0.
        /// </summary>
        private void NewsListBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            foreach (news_item item in (sender as ListBox).Items)
            {
                item.Width = Math.Max(0, e.NewSize.Width-32);
            }
        }

        /// <summary>
        /// Nothing happens for an item with an empty URL. Tracking is sent only when the category
        /// text block's Tag is a non-empty string.
        /// </summary>
        private void news_itemClickHandled(object sender, EventArgs e)
        {
            var url = (sender as news_item).url;
            if (!string.IsNullOrEmpty(url))
            {
                _onShowWebDialog.Invoke(url);
                var label = ((sender as news_item).category_text_block).Tag as string;
                if (!string.IsNullOrEmpty(label))
                {
                    // 1.8需求：点击率，U4个股详情-新闻资讯
                    BratenorControl.SendActionInPage(25001, BratenorBurying.CLICK, new string[] { "个股" + label, "资讯模块" });
                }
            }
        }

        void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = e.OriginalSource as ScrollViewer;
            // A page is requested only at the bottom of the scroll range while the list holds at
            // least one item and fewer than PageMax items. An empty list never requests a page.
            if (scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight
                && NewsListBox.Items!=null 
                && NewsListBox.Items.Count < PageMax 
                && NewsListBox.Items.Count > 0)
            {
                _currentPage++;
                GetAndFillData?.Invoke(_currentPage, _pageSize, _pageMax);
            }
            // Marking the event handled stops it from bubbling further up.
            e.Handled = true;
        }

        /// <summary>
        /// The caller passes the item count from before the request. If the count has not grown,
        /// the increment is undone. For example, page 3 with 40 items both before and after goes
        /// back to page 2, and the page never drops below 1.
        /// </summary>
        public void SetCurrentPage(int oriDataCount)
        {
            if (NewsListBox.Items.Count <= oriDataCount)
            {
                if (_currentPage > 1)
                {
                    _currentPage--;
                }
                else
                {
                    _currentPage = 1;
                }
            }
        }
        /// <summary>
        /// Scrolls back to the first item and resets paging so the next request starts from page 1
        /// again.
        /// </summary>
        public void RefreshScroll()
        {
            if (NewsListBox.Items?.Count > 0)
            {
                NewsListBox.ScrollIntoView(NewsListBox.Items[0]);
            }
            _currentPage = 1;
        }
        public void AddItem(string category, DateTime dateTime, string title, string url)
        {
            var item = new news_item(category, dateTime, title, url);
            item.PreviewMouseLeftButtonDown += news_itemClickHandled;
            NewsListBox.Items.Add(item);
        }

        /// <summary>
        /// Removes the last item and first detaches its click handler, which mirrors what AddItem
        /// attached.
        /// </summary>
        public void PopItem()
        {
            if (NewsListBox.Items.Count > 0)
            {
                var lastItem = NewsListBox.Items[NewsListBox.Items.Count - 1];
                if (lastItem is news_item)
                {
                    (lastItem as news_item).PreviewMouseLeftButtonDown -= news_itemClickHandled;
                }
                NewsListBox.Items.Remove(lastItem);
            }
        }

        public void Dispose()
        {
            NewsListBox.RemoveHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(ScrollChanged));
        }
    }
}
