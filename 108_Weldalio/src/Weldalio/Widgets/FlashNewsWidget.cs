/*
 * Shows a scrolling feed of flash news fetched over HTTP as JSON and filtered by a tag chosen in a
 * combo box, and keeps the rise percentage shown for securities tagged in each item up to date.
 * Choosing a filter or starting the data feed clears the list and the push jobs, then fetches page
 * one. It then restarts a timer whose ticks fetch items newer than the top one, and reaching the
 * bottom of the scroll viewer fetches the next page. AddFlashNews drops ids already shown and
 * inserts each item by date at the same index in AllDataList and in the panel. It also indexes the
 * item's security tags in a shared dictionary, which a one-off realtime request and then push
 * subscriptions update, with updates marshalled to the UI dispatcher.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using static Weldalio.UI.Controls.WeldalioWindow;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using Weldalio.Core.Extension;
using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.Widgets
{
    public partial class FlashNewsWidget : Widget, ISecuritySettable, IFlashNewsInterface
    {
        #region Fields

        private DockPanel ContentDock;
        private DockPanel TopContentPanel;
        private DockPanel BottomContentPanel;
        private ScrollViewerNonSpace MainScrollViewer;
        /// <summary>
        /// Holds one FlashNewsItemBox per entry of AllDataList, at the same index.
        /// </summary>
        private StackPanel FlashNewsListPanle;
        private Label FilterSelectedLabel;

        /// <summary>
        /// Fields for the one-off realtime request; pushes carry only the fields in
        /// subscribeFields.
        /// </summary>
        private static readonly List<QuoteField> requestFields = new List<QuoteField>()
        {
            QuoteFields.rise_percentage,
            QuoteFields.security_name
        };

        private static readonly List<QuoteField> subscribeFields = new List<QuoteField>()
        {
             QuoteFields.rise_percentage
        };

        /// <summary>
        /// Managed thread id that IsUi compares against, to decide whether quote values can be
        /// applied directly or must go through the Dispatcher.
        /// </summary>
        private int UiThread;

        /// <summary>
        /// Push jobs from the latest subscription; they are stopped and cleared before each
        /// resubscribe, on a filter change and in StopDataFeed.
        /// </summary>
        private List<DataPushJob> RealtimePushSecuritiesJobs = new List<DataPushJob>();

        /// <summary>
        /// Items currently shown, newest date first. The first item's Ctime is the cursor for timer
        /// polling, and the list's count picks the next page.
        /// </summary>
        private List<FlashNewsDataItem> AllDataList = new List<FlashNewsDataItem>();
        /// <summary>
        /// Every filter already added to the combo box, checked by Id so a filter is added only
        /// once.
        /// </summary>
        private List<FlashNewsFilter> AllFilterList = new List<FlashNewsFilter>();

        /// <summary>
        /// Maps each security tagged in a shown item to all of its tag controls. Each inner list is
        /// locked when AddFlashNews adds to it and when Item_Pushed copies it.
        /// </summary>
        private ConcurrentDictionary<Security, List<SecurityTag>> RecommendSecuritiesRisePercent
            = new ConcurrentDictionary<Security, List<SecurityTag>>();

        /// <summary>
        /// Drives TimerTicker polling; it is stopped while a filter switch rebuilds the list and
        /// started again afterwards.
        /// </summary>
        private DispatcherTimer RequestTimer;

        /// <summary>
        /// Null until a selection sets it, or until RefreshFilter picks the first filter the server
        /// returns.
        /// </summary>
        private FlashNewsFilter CurrentFilter = null;

        public ComboBox FilterSelectButton { get; set; }

        private bool IsUi => Thread.CurrentThread.ManagedThreadId == UiThread;
        #endregion Fields

        #region Init Ui

        public Security _security;
        CefWinformBrowser cefWinform = null;

        /// <summary>
        /// The setter keeps the old value when the new one is equal or fails Security.IsNullOrBad.
        /// </summary>
        public Security Security
        {
            get => _security;
            set
            {
                if (Security != value && !Security.IsNullOrBad(value))
                {
                    _security = value;
                }
            }
        }

        /// <summary>
        /// Raised after every successfully parsed response, once any new filters are in the combo
        /// box, so it can fire many times.
        /// </summary>
        public event ComboxInitFinishedDelegate OnComboxInitFinished;

        /// <summary>
        /// Reloads only when the selected item's Tag holds a filter other than CurrentFilter.
        /// </summary>
        private async void FilterSelectButton_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = (sender as ComboBox).SelectedItem as ComboBoxItem;
            var filter = item.Tag as FlashNewsFilter;
            if (filter != null && filter != CurrentFilter)
            {
                await RequestNewestFlashNews(filter);
            }
        }

        /// <summary>
        /// Polls for news newer than the top item by sending its Ctime with page 1, or an empty
        /// ctime when the list is empty. auto_scroll is read before the insert, so the view follows
        /// new items only if the user was already at the top.
        /// </summary>
        private async void TimerTicker(object sender, EventArgs e)
        {
            try
            {
                bool auto_scroll = MainScrollViewer.VerticalOffset == 0;
                // 1、请求数据
                var ctime = AllDataList.FirstOrDefault()?.Ctime ?? string.Empty;
                var iteminfos = await RequestMoreFlashNews(CurrentFilterItemName, 1, ctime);
                // 2、追加内容
                if (iteminfos != null && iteminfos.Any())
                {
                    await AddFlashNews(iteminfos);
                    if (auto_scroll)
                    {
                        MainScrollViewer.ScrollToHome();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged here because an async void handler has no caller to
                // observe them.
                Logger.Error($"TimerTicker Error: " + ex.ToString(), true);
            }
        }

        /// <summary>
        /// Being at the bottom, where the offset equals the scrollable height, loads the next page;
        /// this is also true when both are 0.
        /// </summary>
        private async void MainScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (MainScrollViewer.VerticalOffset == MainScrollViewer.ScrollableHeight)
            {
                await FillMoreFlashNews();
            }
        }

        /// <summary>
        /// Filter name sent as the tag query parameter and matched against item tags; it is empty
        /// when no filter is set.
        /// </summary>
        private string CurrentFilterItemName => CurrentFilter?.ToString() ?? string.Empty;
        private async Task FillMoreFlashNews()
        {
            if (AllDataList.Count == 0)
            {
                return;
            }
            // The page comes from the number of items shown: with PageSize 20 and 45 items, 45 /
            // 20 + 1 = 3. PageSize must be non-zero here. AddFlashNews drops ids that overlap with
            // items already shown.
            int page = AllDataList.Count / PageSize + 1;
            var news_data_list = await RequestMoreFlashNews(CurrentFilterItemName, page);
            await AddFlashNews(news_data_list);
        }

        /// <summary>
        /// Copies the wheel event and raises it as a MouseWheel event from FlashNewsListPanle, with
        /// the original sender as Source, so it bubbles up from the list panel.
        /// </summary>
        private void BlockListPanle_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = UIElement.MouseWheelEvent;
            eventArg.Source = sender;
            FlashNewsListPanle.RaiseEvent(eventArg);
        }

        /// <summary>
        /// The filter is stored in Tag, where FilterSelectButton_SelectionChanged reads it back;
        /// the shown text is the filter name localized through Languages.
        /// </summary>
        private void AddFilterToMenu(FlashNewsFilter filter)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Tag = filter;
            item.Content = Languages.GetCurrentLanguageText(filter.ToString(), true);
            FilterSelectButton.Items.Add(item);
        }

        /// <summary>
        /// CurrentFilter is set first so that the label and the request use the new name, and the
        /// timer is stopped so that no new tick polls while the list is rebuilt.
        /// </summary>
        private async Task RequestNewestFlashNews(FlashNewsFilter filter)
        {
            CurrentFilter = filter;
            UpdateFilterSelectedLabelContent();
            RequestTimer.Stop();
            // The clear runs on the dispatcher and is awaited, so old items, tags and push jobs
            // are gone before the first page is fetched and inserted.
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                RealtimePushSecuritiesJobs.Stop();
                RealtimePushSecuritiesJobs.Clear();
                RecommendSecuritiesRisePercent.Clear();
                AllDataList.Clear();
                FlashNewsListPanle.Children.Clear();
            }));
            var newest_list = await RequestMoreFlashNews(CurrentFilterItemName);
            await AddFlashNews(newest_list);
            MainScrollViewer.ScrollToHome();
            RequestTimer.Start();
        }

        private void UpdateFilterSelectedLabelContent()
        {
            // The literal 全部 stands in when no filter is set; the name is localized and wrapped in
            // parentheses.
            var current_name = CurrentFilterItemName;
            if (string.IsNullOrEmpty(current_name))
            {
                current_name = "全部";
            }
            FilterSelectedLabel.Content = "( " + Languages.GetCurrentLanguageText(current_name, true) + " )";
        }

        #endregion Init Ui

        #region Network

        private UserControl CreateDefaultLayout()
        {
            UserControl userControl = new UserControl();
            userControl.Content = this.ContentDock;
            userControl.SetDefaultFontConfig();
            return userControl;
        }

        /// <summary>
        /// Items per request, and also the divisor FillMoreFlashNews uses to turn the shown count
        /// into a page number.
        /// </summary>
        private int PageSize { get; set; }

        private string FlashNewsRequestUrl { get; set; }

        /// <summary>
        /// 请求更多快讯
        /// </summary>
        /// <param name="page">位置标示</param>
        /// <param name="ctime">分页获取更多</param>
        /// <param name="tag">标签过滤</param>
        /// <returns></returns>
        private async Task<List<FlashNewsDataItem>> RequestMoreFlashNews(string tag = "", int page = 1, string ctime = "")
        {
            // Returns null while the widget is hidden, without sending any request; every caller
            // treats null as no items.
            if (!IsVisible)
            {
                return null;
            }
            // For example, tag empty, page 2 and ctime empty give
            // ?tag=&page=2&pagesize=N&ctime=&trace=website&format=json&callback= after the base
            // URL.
            var url = $"{FlashNewsRequestUrl}?tag={tag}&page={page}&pagesize={PageSize}&ctime={ctime}&trace=website&format=json&callback=";
            var result = await Globals.HttpGetStringAsync(url, false);
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            try
            {
                var json_serializer_options = new JsonSerializerOptions()
                {
                    PropertyNameCaseInsensitive = true
                };
                // Property names match case-insensitively, and only a code of "200" counts as
                // success; any other code is logged with its msg and yields null.
                var json = JsonSerializer.Deserialize<FlashNewsCallBack>(result, json_serializer_options);
                if (json == null || json.code != "200")
                {
                    Logger.Error($"RequestMoreFlashNews code: {json?.code} , msg: {json?.msg}", true);
                    return null;
                }
                // Each successful response can add filters and sets CurrentFilter if it is still
                // null, so a first request made with no filter both fills the menu and chooses a
                // filter.
                RefreshFilter(json.data.Filter);
                OnComboxInitFinished?.Invoke();
                return json.data.List;
            }
            catch (Exception e)
            {
                // Errors while parsing the response are logged, and the method falls through to
                // return null.
                Logger.Error($"RequestMoreFlashNews Error: " + e.ToString(), true);
            }
            return null;
        }

        private async Task AddFlashNews(List<FlashNewsDataItem> news_data_list)
        {
            if (news_data_list == null || !news_data_list.Any())
            {
                return;
            }
            // Items whose Id is already shown are removed from the batch, so overlapping pages and
            // repeated polls do not add them again.
            var intersectIds = AllDataList.Select(r => r.Id).Intersect(news_data_list.Select(r => r.Id));
            if (intersectIds!=null && intersectIds.Any())
            {
                news_data_list.RemoveAll(r => intersectIds.Contains(r.Id));
            }
            // For a named filter other than the literals 全部 and 重要, only items whose Tag contains
            // the filter name are kept; those two names and the empty name keep the whole batch.
            if (!string.IsNullOrWhiteSpace(CurrentFilterItemName) && CurrentFilterItemName != "全部"
                && CurrentFilterItemName != "重要")
            {
                news_data_list.RemoveAll(r => !r.Tag.Contains(CurrentFilterItemName));
            }
            // Each item goes after every shown item with a later Date, which keeps the list newest
            // first. For example, shown dates 10:05, 10:03 and 10:01 with a new 10:02 give two
            // later items, so the new item goes in at index 2. An item whose date equals a shown
            // one goes before it.
            foreach (var itemsDate in news_data_list.OrderByDescending(r => r.Date))
            {
                var earlyNewsList = AllDataList.Where(r => r.Date.CompareTo(itemsDate.Date) > 0);
                var insertIndex = earlyNewsList == null || !earlyNewsList.Any() ? 0 : earlyNewsList.Count();

                FlashNewsItemBox FlashNewsItemBox = new FlashNewsItemBox(itemsDate, on_show_web_dialog);
                Logger.Debug($"按序插入快讯 id:{itemsDate.Id}---Title:{itemsDate.Title}---Rtime:{itemsDate.Ctime}", true);

                // The panel and AllDataList get the same index so that the two stay aligned.
                FlashNewsListPanle.Children.Insert(insertIndex, FlashNewsItemBox);
                AllDataList.Insert(insertIndex, itemsDate);
                // Each valid tag is filed under its security, so a security named in several items
                // collects several tags, and one quote updates them all.
                foreach (var securityTag in FlashNewsItemBox.SercurityTagList)
                {
                    var security = securityTag.Security;
                    if (Security.IsNullOrBad(security))
                    {
                        // 跳过错误的证券
                        continue;
                    }
                    if (!RecommendSecuritiesRisePercent.ContainsKey(security))
                    {
                        RecommendSecuritiesRisePercent[security] = new List<SecurityTag>();
                    }
                    var tagList = RecommendSecuritiesRisePercent[security];
                    // This lock pairs with the copy made in Item_Pushed.
                    lock (tagList)
                    {
                        tagList.Add(securityTag);
                    }
                }
            }

            // All known securities, not just this batch's, are requested and subscribed, because
            // DoSubScribe replaces every existing push job.
            var securities = RecommendSecuritiesRisePercent.Select(t => t.Key).ToList();

            await RequestRealtime(securities);
            DoSubScribe(securities);
        }

        private async Task RequestRealtime(List<Security> securities)
        {
            // Fetches current values once, so new tags show a rise percentage before any push
            // arrives.
            var realtimeReply = new RealtimeReplyDataWithCache(await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, requestFields), requestFields);

            if (realtimeReply.Data == null)
            {
                return;
            }
            foreach (var item in realtimeReply.Data)
            {
                if (RecommendSecuritiesRisePercent.TryGetValue(item.Key, out var list))
                {
                    // On the UI thread the values are set directly; otherwise they are queued at
                    // Loaded priority, with the row passed as the argument.
                    if (IsUi)
                    {
                        Set(list, item.Value);
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action<Dictionary<Field, object>>((Dictionary<Field, object> i) =>
                        {
                            Set(list, i);
                        }), item.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all push jobs with one fresh subscription for the given securities, and does
        /// nothing while the widget is hidden.
        /// </summary>
        private void DoSubScribe(List<Security> securities)
        {
            if (IsVisible)
            {
                RealtimePushSecuritiesJobs.Stop();
                RealtimePushSecuritiesJobs.Clear();
                if (IsVisible)
                {
                    foreach (var push_job in NewProtocol.DataCenter.SubscribeRealtimeV2(securities, subscribeFields))
                    {
                        push_job.Pushed += Item_Pushed;
                        RealtimePushSecuritiesJobs.Add(push_job);
                    }
                }
            }
        }

        /// <summary>
        /// Each pushed row is matched to tags by its full_code. Rows without full_code or
        /// rise_percentage, or for securities no longer in the dictionary, are ignored.
        /// </summary>
        private void Item_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            (data_response as DataResponseV2).AsPushChanged();
            var data = new GenericSubscribePushData(data_response as DataResponseV2, subscribeFields).data;
            foreach (var dict in data)
            {
                if (dict.TryGetValue(QuoteFields.full_code, out var value))
                {
                    var security = Security.FromString(value.ValueAsString());
                    if (dict.TryGetValue(QuoteFields.rise_percentage, out var risePercetage))
                    {
                        if (RecommendSecuritiesRisePercent.TryGetValue(security, out var list))
                        {
                            SecurityTag[] tags;
                            lock (list)
                            {
                                // The tag list is copied under its lock so AddFlashNews can go on
                                // adding while the updates are queued. Each tag then gets the raw
                                // pushed value and the whole row at Loaded priority.
                                tags = list.ToArray();
                            }
                            foreach (var item in tags)
                            {
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded,
                                         new Action<object, Dictionary<Field, object>>((object o, Dictionary<Field, object> d) =>
                                         {
                                             item.SetData(QuoteFields.rise_percentage, o, d);
                                         }), risePercetage, dict);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the row's rise percentage, as a double, to every tag of one security; a row
        /// without that field changes nothing.
        /// </summary>
        private void Set(List<SecurityTag> list, Dictionary<Field, object> item)
        {
            if (item.TryGetValue(QuoteFields.rise_percentage, out var value))
            {
                foreach (var securityTag in list)
                {
                    securityTag.SetData(QuoteFields.rise_percentage, value.ValueAsDouble(), item);
                }
            }
        }

        /// <summary>
        /// Filters with an Id already known are skipped so that repeated responses add no duplicate
        /// menu entries. CurrentFilter becomes the first returned filter only while it is still
        /// null, even if that filter was left out of the menu.
        /// </summary>
        private void RefreshFilter(List<FlashNewsFilter> filterList)
        {
            if (filterList == null)
            {
                return;
            }
            foreach (var filterItem in filterList)
            {
                // 过滤已经存在的
                if (!AllFilterList.Any(t => t.Id == filterItem.Id))
                {
                    // 过滤 双向机会 即 机会
                    if (filterItem.Name != "机会")
                    {
                        AllFilterList.Add(filterItem);
                        AddFilterToMenu(filterItem);
                    }
                }
            }
            if (CurrentFilter == null && filterList.Count > 0)
            {
                CurrentFilter = filterList[0];
            }
        }

        #endregion Network

        /// <summary>
        /// Always reads true; assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember { get => true; set { } }

        /// <summary>
        /// Rebuilds the list with the current filter, which may be null on the first start; the
        /// call is not awaited, so this method returns before any news arrives.
        /// </summary>
        public override void StartDataFeed()
        {
            RequestNewestFlashNews(CurrentFilter);
        }

        /// <summary>
        /// Stops pushes and polling and drops the tagged securities, but leaves the shown items in
        /// place.
        /// </summary>
        public override void StopDataFeed()
        {
            RealtimePushSecuritiesJobs.Stop();
            RealtimePushSecuritiesJobs.Clear();
            RecommendSecuritiesRisePercent.Clear();
            RequestTimer.Stop();
        }

        public override void MarketChanged(string market) { }
    }
}
