/*
 * Shows the news history of the selected recommendation block as a vertical list of dated items,
 * each with tags for the securities it names, and keeps those tags' rise percentages live. Setting
 * RecommendBlockData starts Render. Render fetches the items over HTTP (DoRequest), resolves their
 * security strings (DealWithData), rebuilds the list, requests a quote snapshot and subscribes to
 * pushes. The SecuritiesRisePercent dictionary is filled by each TopicTrackingItem as it builds
 * its tags and maps a security to every tag showing it. It is the state shared between rendering
 * and push handling, guarded by rwLocker, and updates arriving off the UI thread go through the
 * Dispatcher.
 */
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;

using Weldalio.Widgets;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Context;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System.Threading;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Api.Quotes;
using Weldalio.UI.Controls;
using Weldalio.Table.BaseModel;
using System.Text.Json;
using JsonHelper = Weldalio.Sdk.Util.JsonHelper;
using static Weldalio.Table.PushJobsExtension;
namespace Weldalio.Widgets
{
    public class TopicTracking : Widget, IRecommendBlockDataSettable
    {
        /// <summary>
        /// Managed thread id captured in the constructor; IsUi compares against it to decide
        /// whether tags can be updated directly or must be dispatched.
        /// </summary>
        private int UiThread;
        private bool IsUi
        {
            get { return Thread.CurrentThread.ManagedThreadId == UiThread; }
        }
        private LoadingWrapper Wrapper;
        private DockPanel dock_main = new DockPanel() { LastChildFill = false, Margin = new Thickness(0,4,0,0) };
        private ScrollViewer viewer = new ScrollViewer();
        private RecommendBlockData _recommendBlockData;
        /// <summary>
        /// The snapshot also asks for names so tags can show them, while subscriptions ask only for
        /// the percentage, so names are set once per render.
        /// </summary>
        private static List<Weldalio.Core.QuoteField> requestFields = new List<Weldalio.Core.QuoteField> { Weldalio.Core.QuoteFields.rise_percentage, Weldalio.Core.QuoteFields.security_name };
        private static List<Weldalio.Core.QuoteField> subscribeFields = new List<Weldalio.Core.QuoteField> { Weldalio.Core.QuoteFields.rise_percentage };
        /// <summary>
        /// Jobs from the latest subscription, kept so they can be stopped before resubscribing or
        /// when the feed stops.
        /// </summary>
        private List<Weldalio.Core.Protocols.DataPushJob> RealtimePushSecuritiesJobs = new List<Weldalio.Core.Protocols.DataPushJob>();
        /// <summary>
        /// Render holds the upgradeable read lock across its awaits and upgrades to write while
        /// rebuilding, and Item_Pushed takes the read lock, so a push never reads the dictionary
        /// mid-rebuild.
        /// </summary>
        private ReaderWriterLockSlim rwLocker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        /// <summary>
        /// Maps a security to every tag that displays it; a security named by several items has
        /// several tags in its list.
        /// </summary>
        private Dictionary<Core.Security, List<SecurityTag>> SecuritiesRisePercent = new Dictionary<Core.Security, List<SecurityTag>>();
        private const string ZXBaseUrl = "http://topics.example";
        public TopicTracking()
        {
            UiThread = Thread.CurrentThread.ManagedThreadId;
            Init();
        }


        void Init()
        {
            viewer.Content = dock_main;
            viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            // The wrapper holds the scroll viewer and shows its own empty-state text when NoResult
            // is called.
            Wrapper = new LoadingWrapper(viewer, "暂无追踪信息", false);
            Wrapper.SetDefaultFontConfig();

            this.Child = Wrapper;
        }

        /// <summary>
        /// Always reports false and ignores assignments.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public RecommendBlockData RecommendBlockData
        {
            get
            {
                return this._recommendBlockData;
            }
            set
            {
                // A null value or a block without an id is ignored, leaving the current block and
                // its list in place.
                if (value == null || string.IsNullOrEmpty(value.BlockId))
                {
                    return;
                }
                // The same instance again does nothing, so reassigning it does not refetch; a
                // different instance with the same id does.
                if (_recommendBlockData == value)
                {
                    return;
                }
                _recommendBlockData = value;
                StartDataFeed();
                viewer.ScrollToTop();
            }
        }

        /// <summary>
        /// async void: callers cannot await it, and any exception ends in the catch below, which
        /// releases the locks.
        /// </summary>
        private async void Render(string blockId)
        {
            rwLocker.EnterUpgradeableReadLock();
            try
            {
            
            List < ThisNewsItem > items =await DoRequest(blockId);
            List<ThisNewsItem> tracking = await DealWithData(items);
            // Fetching can take a while; if another block was selected meanwhile, this result is
            // dropped so an older response cannot overwrite the newer list.
            if (blockId!= this.RecommendBlockData.BlockId)
            {
                rwLocker.ExitUpgradeableReadLock();
                return;
            }
            rwLocker.EnterWriteLock();
            // Clearing under the write lock discards the old list's tags, and the new
            // TopicTrackingItem instances register theirs while the lock is still held.
            SecuritiesRisePercent.Clear();
            dock_main.Children.Clear();
            // tracking is the same list object as items, filled in place, so this check covers
            // both; an empty fetch shows the wrapper's empty state and skips quoting.
            if (items.Count == 0)
            {
                Wrapper.NoResult();
                rwLocker.ExitWriteLock();
                rwLocker.ExitUpgradeableReadLock();
                return;
            }
            foreach (var item in tracking)
            {
                TopicTrackingItem it = new TopicTrackingItem(this,item, SecuritiesRisePercent) { Margin = new Thickness( 4, 0, 4, 4) };
                dock_main.AddChild(it, Dock.Top);
            }
            // The write lock is released before the network calls, so pushes can read the rebuilt
            // dictionary while the snapshot is awaited.
            rwLocker.ExitWriteLock();
            List<Core.Security> securities = SecuritiesRisePercent.Keys.ToList();
            // Snapshot first, so tags get names and current values, then a subscription for later
            // changes.
            await RequestSecurities(securities);
            DoSubScribe(securities);
            rwLocker.ExitUpgradeableReadLock();
            Wrapper.Show();
            }
            catch (Exception)
            {
                // Release whatever this call still holds so later renders and push handlers are
                // not blocked.
                if (rwLocker.IsWriteLockHeld)
                {
                    rwLocker.ExitWriteLock();
                }
                if (rwLocker.IsUpgradeableReadLockHeld)
                {
                    rwLocker.ExitUpgradeableReadLock();
                }
            }
        }

        /// <summary>
        /// Fetches names and rise percentages once for all listed securities and applies each row
        /// to the tags registered for that security; securities missing from the dictionary are
        /// ignored.
        /// </summary>
        async Task RequestSecurities(List<Core.Security> securities)
        {
            RealtimeReplyDataWithCache reply = new RealtimeReplyDataWithCache(
                await NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, requestFields),
                requestFields);
            if (reply.Data == null) return;
            foreach (KeyValuePair<Core.Security, Dictionary<Weldalio.Core.Field, object>> pair in reply.Data)
            {
                if (SecuritiesRisePercent.TryGetValue(pair.Key, out var list))
                {
                    // On the UI thread tags are updated at once; otherwise the update is queued on
                    // this control's Dispatcher at Loaded priority.
                    if (IsUi)
                    {
                        UpdateTags(list, pair.Value);
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action<Dictionary<Weldalio.Core.Field, object>>(data => UpdateTags(list, data)), pair.Value);
                    }
                }
            }
            
        }

        /// <summary>
        /// Applies one quote row to every tag in list: the name only if the row has security_name,
        /// the percentage only if it has rise_percentage, so a partial row leaves the other field
        /// as it was.
        /// </summary>
        internal static void UpdateTags(List<SecurityTag> list, Dictionary<Weldalio.Core.Field, object> item)
        {
            if (item.TryGetValue(QuoteFields.security_name, out var security_name_value))
            {
                foreach (SecurityTag tag in list)
                {
                    tag.SetSecurityName(security_name_value.ValueAsString());
                }
            }
            if (item.TryGetValue(QuoteFields.rise_percentage, out var rise_percentage_value))
            {
                foreach (SecurityTag tag in list)
                {
                    tag.SetData(QuoteFields.rise_percentage, rise_percentage_value.ValueAsDouble(), item);
                }
            }
        }

        void DoSubScribe(List<Weldalio.Core.Security> securities)
        {
            // Nothing is subscribed while hidden; otherwise earlier jobs are stopped and dropped
            // before new ones are made, so pushes for an older list stop arriving.
            if (IsVisible == false)
            {
                return;
            }
            RealtimePushSecuritiesJobs.Stop();
            RealtimePushSecuritiesJobs.Clear();
            if (IsVisible == false)
            {
                return;
            }
            // Each returned job gets Item_Pushed and is kept so StopDataFeed and the next call can
            // stop it.
            IEnumerable<DataPushJob> jobs2 = NewProtocol.DataCenter.SubscribeRealtimeV2(securities, subscribeFields);
            foreach (DataPushJob job2 in jobs2)
            {
                job2.Pushed += Item_Pushed;
                this.RealtimePushSecuritiesJobs.Add(job2);
            }
        }

        /// <summary>
        /// Handles push data, which may arrive off the UI thread. Rows lacking full_code or
        /// rise_percentage are skipped. For the rest, the security is rebuilt from its code and
        /// looked up under the read lock, and each matching tag's update is posted to the
        /// Dispatcher.
        /// </summary>
        private void Item_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            (data_response as DataResponseV2).AsPushChanged();
            GenericSubscribePushData pushData = new GenericSubscribePushData(data_response as Core.Protocols.DataResponseV2, subscribeFields);
            foreach (Dictionary<Weldalio.Core.Field, object> item in pushData.data)
            {
                if (item.TryGetValue(QuoteFields.full_code, out var full_code_value))
                {
                    Weldalio.Core.Security security = Weldalio.Core.Security.FromString(full_code_value.ValueAsString());
                    if (item.TryGetValue(QuoteFields.rise_percentage, out var rise_percentage_value))
                    {
                        //更新数据
                        rwLocker.EnterReadLock();
                        try
                        {
                            if (SecuritiesRisePercent.TryGetValue(security, out var list))
                            {
                                foreach (SecurityTag tb in list)
                                {
                                    // Only the BeginInvoke happens under the lock; the tag update
                                    // itself runs later on the UI thread with the pushed value and
                                    // row.
                                    Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action<object, Dictionary<Weldalio.Core.Field, object>>((value, data) => tb.SetData(QuoteFields.rise_percentage, value, data)), rise_percentage_value, item);
                                }
                            }
                        }
                        finally
                        {
                            rwLocker.ExitReadLock();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves each item's raw security strings with one awaited fuzzy-search request per
        /// item, in sequence, and stores the result in Securities; the same list is returned,
        /// changed in place.
        /// </summary>
        async Task<List<ThisNewsItem>> DealWithData(List<ThisNewsItem> items)
        {
            foreach (ThisNewsItem item in items)
            {
                SearchLikeSecurityReplyData reply =new Core.SearchLikeSecurityReplyData(await NewProtocol.DataCenter.RequestFuzzySecurityV2(item.SecurityStringArray, ""));
                item.Securities = reply.securities;
            }
            return items;
        }

        async Task<List<ThisNewsItem>> DoRequest(string blockId)
        {
            // Requests the block's news history as JSON; each property of the top-level object is
            // read as one news item.
            JsonElement j = await JsonHelper.GetWebJsonResult(Singleton<HttpClientCore>.GetInstance().MakeClient(new Uri(ZXBaseUrl)), $"{ZXBaseUrl}/hotevent/api/gethisnews?blockid={blockId}");
            var result= new List<ThisNewsItem> ();
            // If the response is not an object or enumerating it fails, the empty list is
            // returned, which Render shows as no result.
            try
            {
                result = j.EnumerateObject().Select(it => {
                    ThisNewsItem item = new ThisNewsItem();
                    // A failure inside one item keeps the fields set before it: a bad pub_time,
                    // for example, leaves Time at DateTime.MinValue while stocks and Title are
                    // kept.
                    try
                    {
                        // stocks is an object whose property values are the security strings, and
                        // pub_time must be eight digits of year, month and day.
                        item.SecurityStringArray = it.Value.GetProperty("stocks").EnumerateObject().Select(a => a.Value.ToString()).ToList();
                        item.Title = it.Value.GetProperty("title").ToString();
                        item.Time = DateTime.ParseExact(it.Value.GetProperty("pub_time").ToString(), "yyyyMMdd", null,System.Globalization.DateTimeStyles.AllowWhiteSpaces);
                    }
                    catch
                    {

                    }
                    return item;
                }).ToList();
            }
            catch { }
            
            return result;
        }

        /// <summary>
        /// Restarts the feed only while visible; a hidden widget is left as it is.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (IsVisible)
            {
                StopDataFeed();
                StartDataFeed();
            }

        }
        public override void StartDataFeed()
        {
            // With no block selected there is nothing to fetch.
            if (this.RecommendBlockData == null)
            {
                return;
            }
            Render(this.RecommendBlockData.BlockId);
        }
        public override void StopDataFeed()
        {
            // Only push subscriptions end here; the rendered list and the dictionary stay.
            this.RealtimePushSecuritiesJobs.Stop();
            this.RealtimePushSecuritiesJobs.Clear();
        }
    }


    /// <summary>
    /// One news entry: SecurityStringArray comes from the JSON and Securities is only set from it
    /// by DealWithData.
    /// </summary>
    public class ThisNewsItem
    {
        public DateTime Time { get; set; }
        public string Title { get; set; }
        public List<Core.Security> Securities { get; set; }
        public List<string> SecurityStringArray { get; set; }
    }
}
