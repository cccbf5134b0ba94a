/*
 * Turns raw tracking callbacks into queued behaviors and keeps the queue mirrored on disk.
 * InitializeRecorderAsync must run first: it sets the producer, reloads the per-account XML cache,
 * and subscribes to WeldalioBratenor.Current.ToMe and to the producer's change events. Page
 * callbacks go through a single cached page view, which is flushed with its duration when another
 * page arrives or the app closes. Whitelisted events are queued directly. Every add or removal in
 * the producer rewrites the XML file.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Product.B2B.BehaviorAnalysis
{
    internal class BehaviorDataRecorder
    {
        private List<string> _pageBlackList;
        /// <summary>
        /// The page currently on screen; it is flushed as a completed page view when the next
        /// distinct page arrives.
        /// </summary>
        private PageViewBehavior NewViewingPageCache;

        /// <summary>
        /// Lets only one page callback at a time read and replace NewViewingPageCache.
        /// </summary>
        private readonly SemaphoreSlim PageViewSemaphore = new SemaphoreSlim(1, 1);
        private readonly UserProfileSender UserProfileSender = new UserProfileSender();

        public async Task InitializeRecorderAsync(IProducer<BaseBehavior> producer)
        {
            Producer = producer;
            LoadFileCache();
            // Each handler is removed before it is added, so a repeated initialization leaves one
            // subscription, not two.
            WeldalioBratenor.Current.ToMe -= EnqueueUserBehaviorAsync;
            WeldalioBratenor.Current.ToMe += EnqueueUserBehaviorAsync;
            Producer.ProductCreated -= SaveUserBehaviorsToFile;
            Producer.ProductCreated += SaveUserBehaviorsToFile;
            Producer.ProductRemoved -= SaveUserBehaviorsToFile;
            Producer.ProductRemoved += SaveUserBehaviorsToFile;
            await UserProfileSender.BindMacAsync();
        }
        public async Task AddDevideAsync()
        {
            await Producer.AddProductAsync(new UserProfile { type = "device_add" }, true);
        }
        public async Task RecordCurrentPageBehaviorWhenAppClosingAsync()
        {
            await RecordPageViewBehaviorAsync();
        }

        /// <summary>
        /// Built lazily, once, from BehaviorConstants.NotEndNodePages.
        /// </summary>
        private List<string> BlackListPages => _pageBlackList ?? (_pageBlackList = new List<string>().Concat(BehaviorConstants.NotEndNodePages).ToList());

        private async Task RecordPageViewBehaviorAndPrepareNowViewingPageAsync(BratenorModel newViewingPageData = null)
        {
            // A repeat of the page already cached is ignored, and so is a black-listed page.
            // Otherwise the previous page view is queued and the new one is cached, with its clock
            // starting at construction.
            var name = BehaviorCommonProperty.GetPageIdOrElementName(newViewingPageData);
            if ((NewViewingPageCache?.CommonProperty.pc_page_unicode == name))
                return;

            if (BlackListPages.Contains(name))
                return;
            await RecordPageViewBehaviorAsync();
            if (newViewingPageData != null)
                NewViewingPageCache = new PageViewBehavior(newViewingPageData);
        }

        private async Task RecordPageViewBehaviorAsync()
        {
            if (NewViewingPageCache != null)
            {
                // Elapsed server time since the page was cached: cached at 10:00:00 and flushed at
                // 10:00:05 gives 5000. A negative result leaves event_duration unset.
                var duration = (long)(DataCenter.Current.ServerTimeV2 - NewViewingPageCache.StartTime).TotalMilliseconds;
                if (duration >= 0)
                    NewViewingPageCache.CommonProperty.event_duration = duration;
                await Producer.AddProductAsync(NewViewingPageCache, true);
            }
        }

        public async Task RecordAppCloseBehaviorAsync()
        {
            var app_closeing = new AppCloseBehavior();
            // The duration runs from AppStartTime, which RecordLoginBehaviorAsync sets.
            app_closeing.CommonProperty.event_duration = (long) (DataCenter.Current.ServerTimeV2 - AppStartTime).TotalMilliseconds;
            await Producer.AddProductAsync(app_closeing, false);
        }

        private DateTime AppStartTime { get; set; }
        public async Task RecordLoginBehaviorAsync(LoginTypes loginType)
        {
            AppStartTime = DataCenter.Current.ServerTimeV2;
            var behavior = new AppStartBehavior(loginType);
            await Producer.AddProductAsync(behavior, true);
        }
        /// <summary>
        /// 添加行为数据到Local里队列
        /// </summary>
        private async Task<string> EnqueueUserBehaviorAsync(BratenorModel originalData)
        {
            // Path callbacks carrying the page id are serialized by the semaphore because they
            // update the shared page cache. Ids in EventWhiteListFilter become EventBehavior
            // items, and anything else is dropped. The same result string is returned in every
            // case.
            if (originalData.IsPath && BehaviorConstants.PageBehaviorId == originalData.Id)
            {
                await PageViewSemaphore.WaitAsync();
                try
                {
                    await EnqueuePageBehaviorAsync(originalData);
                }
                finally
                {
                    PageViewSemaphore.Release();
                }
            }
            else if (BehaviorConstants.EventWhiteListFilter.Contains(originalData.Id))
            {
                var behaviorItem = new EventBehavior(originalData);
                await Producer.AddProductAsync(behaviorItem, true);
            }

            return "Result: Uploaded";
        }
        private async Task EnqueuePageBehaviorAsync(BratenorModel originalData)
        {
            // Uses the last non-blank path segment; a null path or one with no such segment stops
            // here. End-node pages always proceed, and other pages proceed unless they are in
            // StaticPageSet.
            var pageName = originalData.Path?.LastOrDefault(i => i.IsNotNullAndNotWhiteSpace());
            if (pageName == null) return;
            if (BehaviorConstants.EndNodePageInfoSet.Contains(pageName))
                await RecordPageViewBehaviorAndPrepareNowViewingPageAsync(originalData);
            else if (!BehaviorConstants.StaticPageSet.Contains(pageName))
                await RecordPageViewBehaviorAndPrepareNowViewingPageAsync(originalData);
        }

        /// <summary>
        /// Kept in a per-account folder under the temp cache, so each account restores only its own
        /// queue.
        /// </summary>
        private string UserBehaviorCacheFile => Path.Combine(AppPath.GetAndMakeSureFolderCreated(Path.Combine(AppPath.TempCacheFolder, Weldalio.Sdk.NewProtocol.CurrentToken.Info.Account)), "UserBehaviors.xml");

        private void LoadFileCache()
        {
            // Events older than DataExpire hours are dropped on load. The file is deleted
            // afterwards and a failed delete is ignored, because the next save rewrites it anyway.
            var savedBehaviors = Utility.Instance.DeserializeWithXML(typeof(BaseBehavior[]), UserBehaviorCacheFile) as BaseBehavior[];
            // A missing or empty file loads nothing and deletes nothing. Age is the absolute
            // difference from local DateTime.Now, so with DataExpire 24 an item stamped 30 hours
            // ago is dropped, and so is one dated 30 hours ahead.
            if (savedBehaviors !=null&& savedBehaviors.Any())
            {
                if (BehaviorDynamicConfig.CurrentConfig.DataExpire == null)
                {
                    Producer.InitProducts(savedBehaviors);
                }
                else
                {
                    Func<BaseBehavior, bool> filter = e => Math.Abs((DateTime.Now - e.StartTime).TotalHours) < BehaviorDynamicConfig.CurrentConfig.DataExpire;
                    Producer.InitProducts(savedBehaviors.Where(filter));
                }

                try
                {
                    System.IO.File.Delete(UserBehaviorCacheFile);
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Writes the producer's whole current list, replacing the file; this runs after every add
        /// and removal.
        /// </summary>
        public void SaveUserBehaviorsToFile()
        {
            Utility.Instance.SerializeWithXML(typeof(BaseBehavior[]), Producer.GetProducts().ToArray(), UserBehaviorCacheFile);
        }

        private IProducer<BaseBehavior> Producer { get; set; }
    }
}
