/*
 * Drives the announcement pop-ups and the history window. It fetches announcements through
 * AnnouncementRequestApi, filters them by app version and by the per-account records in
 * AnnouncementRecordManager, and shows them in windows owned by the main window. Effective
 * announcements go into a queue. EffectivePopup shows the head of the queue only while no
 * effective window is open, and that window's Closed handler shows the next item, so the queue
 * drains one window after another. The history window hosts a widget whose paging and read events
 * are routed back here to fetch pages and mark items read. Each widget is created on demand and
 * disposed when its last window closes.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.B2B;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Product.B2B
{
    public class AnnouncementManager : IAnnouncementManager
    {
        /// <summary>
        /// Initialised when the type is first used. That builds the record manager, which reads the
        /// current account's record file, and the request API, which starts its URL lookup, so the
        /// account token and passport are read at that moment.
        /// </summary>
        public static IAnnouncementManager Instanse { get; set; } = new AnnouncementManager();
        private AnnouncementRecordManager RecordManager { get; } = new AnnouncementRecordManager();
        private AnnouncementRequestApi RequestApi { get; } = new AnnouncementRequestApi();
        private WeldalioWindow HistoryWindow;
        private WeldalioWindow EffectiveWindow;
        private Widget HistoryWidget;
        private Widget EffectiveWidget;
        /// <summary>
        /// Holds items waiting to be shown. StartShowEffectiveAnnouncements fills it, and
        /// EffectivePopup and EffectiveWindow_Closed take items out one at a time.
        /// </summary>
        private Queue<AnnouncementContentItem> EffectiveQueue { get; } = new Queue<AnnouncementContentItem>();
        /// <summary>
        /// 显示历史消息
        /// </summary>
        public void ShowHistoryAnnouncementWindow()
        {
            // Only one history window can be open: a call made while it is open does nothing, not
            // even bringing that window forward.
            if (HistoryWindow != null)
            {
                return;
            }
            HistoryWindow = CreateShowWindow();
            if (HistoryWidget == null)
            {
                HistoryWidget = CreateHistoryWidget();
            }
            HistoryWindow.Content = HistoryWidget;
            HistoryWindow.Show();
            HistoryWindow.Closed += HistoryWindow_Closed;
        }
        private void HistoryWindow_Closed(object sender, EventArgs e)
        {
            if (HistoryWindow != null)
            {
                HistoryWindow.Closed -= HistoryWindow_Closed;
                HistoryWindow.Content = null;
                HistoryWindow = null;
            }
            // The widget is disposed together with the window, so the next
            // ShowHistoryAnnouncementWindow call builds a fresh one and subscribes to its request
            // and read events again.
            if (HistoryWidget != null)
            {
                (HistoryWidget as IDisposable).Dispose();
                HistoryWidget = null;
            }
        }

        /// <summary>
        /// 显示可推送生效的消息
        /// </summary>
        public void ShowEffectiveAnnouncementWindow()
        {
            // The task is not awaited, so this returns before the list is fetched and before any
            // window is shown.
            StartShowEffectiveAnnouncements();
        }
        public async Task StartShowEffectiveAnnouncements()
        {
            // RequestEffectiveList has already dropped items outside the version range or already
            // handled under their popup rule, and it returns an empty list rather than null.
            var list = await RequestEffectiveList();
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    EffectiveQueue.Enqueue(item);
                }
            }
            // Called even when nothing new was queued, so items left from an earlier call can
            // still be shown; it returns at once if a window is already open.
            EffectivePopup();
        }
        private void EffectivePopup()
        {
            // While an effective window is open, further items stay queued until its Closed
            // handler calls back here.
            if (EffectiveWindow != null || !EffectiveQueue.Any())
            {
                return;
            }
            var item = EffectiveQueue.Dequeue();
            EffectiveWindow = CreateShowWindow();
            if (EffectiveWidget == null)
            {
                EffectiveWidget = CreateEffectiveWidget();
            }
            // The same widget is reused for every queued item; only its current id and remind flag
            // change, and CanRemind is true only for EveryTime items.
            EffectiveWindow.Content = EffectiveWidget;
            (EffectiveWidget as IAnnouncementSettable).CurrentItemId = item.ID;
            (EffectiveWidget as IAnnouncementSettable).CanRemind = item.PopupType == AnnouncementPopupType.EveryTime;
            EffectiveWindow.Show();
            EffectiveWindow.Closed += EffectiveWindow_Closed;
            // The popup day is recorded as soon as the window opens, so a later fetch filters out
            // an OnlyOnce item for good and an EveryDay item for the rest of today.
            SetPoped(item);
        }
        private void EffectiveWindow_Closed(object sender, EventArgs e)
        {
            if (EffectiveWindow != null)
            {
                EffectiveWindow.Closed -= EffectiveWindow_Closed;
                EffectiveWindow.Content = null;
                EffectiveWindow = null;
            }
            // The widget is kept while more items are queued and is disposed only after the last
            // window closes.
            if (EffectiveQueue.Any())
            {
                EffectivePopup();
            }
            else
            {
                if (EffectiveWidget != null)
                {
                    (EffectiveWidget as IDisposable).Dispose();
                    EffectiveWidget = null;
                }
            }
        }

        private WeldalioWindow CreateShowWindow()
        {
            var window = new WeldalioWindow() { Width = 900, Height = 640, MinWidth = 700, MinHeight = 400 };
            window.Owner = Application.Current.MainWindow;
            window.SetTitleContentByKey("Product.Announcement.System");
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            return window;
        }
        private Widget CreateHistoryWidget()
        {
            // The widget asks for history pages through RequestHistoryList and reports reads to
            // NoticeManager_ReadEventHandler.
            var widget = ModuleHost.CreateWidget(WidgetKeys.AnnouncementHistory);
            (widget as IAnnouncementRequest).RequestHistoryEventHandler += RequestHistoryList;
            (widget as IAnnouncementRead).ReadEventHandler += NoticeManager_ReadEventHandler;
            return widget;
        }
        private Widget CreateEffectiveWidget()
        {
            var widget = ModuleHost.CreateWidget(WidgetKeys.AnnouncementContent);
            (widget as IAnnouncementSettable).CanRemind = true;
            return widget;
        }
        private async Task<AnnouncementConciseList> RequestHistoryList(int begin, int count)
        {
            var ret = await RequestApi.RequestHistoryList(begin, count);
            // Read state is kept only in the local record file, so IsRead is filled in for each
            // fetched item; a null reply or a null item list is returned unchanged.
            if (ret != null && ret.ContentItems != null)
            {
                foreach (var item in ret.ContentItems)
                {
                    item.IsRead = RecordManager.IsRead(item.ID);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns true when the record does not yet show the item as handled for its rule.
        /// OnlyOnce: any pop-up day ever recorded. EveryTime: snoozed today or later.
        /// EveryDay: already popped today. Unknown popup types always pop.
        /// </summary>
        private bool IsNeedPopup(AnnouncementContentItem item)
        {
            if (item == null)
            {
                return false;
            }
            bool needPopup = false;
            switch (item.PopupType)
            {
                case AnnouncementPopupType.OnlyOnce:
                    needPopup = RecordManager.IsPopupedOnce(item.ID);
                    break;
                case AnnouncementPopupType.EveryTime:
                    needPopup = RecordManager.IsRemindToday(item.ID);
                    break;
                case AnnouncementPopupType.EveryDay:
                    needPopup = RecordManager.IsPopupedToday(item.ID);
                    break;
            }
            // The switch sets needPopup when the record shows the item as already handled, hence
            // the negation. For example, an EveryDay item last popped yesterday gets false from
            // IsPopupedToday, so this returns true.
            return !needPopup;
        }
        private async Task<List<AnnouncementContentItem>> RequestEffectiveList()
        {
            var list = await RequestApi.RequestEffectiveList();
            var effective = new List<AnnouncementContentItem>();
            if (list != null)
            {
                foreach (var item in list)
                {
                    if (Utility.Instance.IsInVersionRange(item.AppStartVersion, item.AppEndVersion)
                        && IsNeedPopup(item))
                    {
                        effective.Add(item);
                    }
                }
            }
            return effective;
        }
        private void NoticeManager_ReadEventHandler(int id)
        {
            RecordManager.SetIsRead(id);
        }

        private void SetPoped(AnnouncementContentItem item)
        {
            RecordManager.SetPopupedToday(item.ID);
        }

        public bool IsRemindToday(int id)
        {
            return RecordManager.IsRemindToday(id);
        }

        /// <summary>
        /// A remind day of today or later suppresses an EveryTime item; passing false clears it at
        /// once.
        /// </summary>
        public void SetRemindToday(int id, bool isremind)
        {
            RecordManager.SetRemindToday(id, isremind);
        }
    }
    
}
