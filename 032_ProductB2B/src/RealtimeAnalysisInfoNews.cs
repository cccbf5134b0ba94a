/*
 * Polls for realtime tape-reading news on a fixed security and raises a desktop notification for a
 * new item. Init arms a one-shot timer. Each run checks the subscription setting, requests news
 * newer than the last notified time, picks one item, posts it to NotificationManager on the UI
 * dispatcher if it is recent, and then restarts the timer.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using NotificationTypes = Weldalio.Context.Misc.NotificationTypes;
using System;
using System.IO;
using System.Timers;
using System.Windows;

namespace Product.B2B
{
    class RealtimeAnalysisInfoNews : IInfoNews
    {
        /// <summary>
        /// Starts at the minimum DateTime, so the first request and the first freshness check
        /// accept any item time.
        /// </summary>
        DateTime jiepan_lasetest_date_time = new DateTime(1, 1, 1);
        Timer timer_request_jiepan { get; } = new Timer() { AutoReset = false };
        Weldalio.Core.Security RequestSecurity { get; } = new Weldalio.Core.Security("USHI", "1A0001");
        public int NotificationType => NotificationTypes.RealtimeAnalysis;

        public bool Init()
        {
            // A marker file in the base directory shortens polling to 10 seconds; otherwise it is
            // 2 minutes.
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "jiepan_test.jiepan_test"))
            {
                timer_request_jiepan.Interval = 10 * 1000;
            }
            else
            {
                timer_request_jiepan.Interval = 2 * 60 * 1000;
            }
            timer_request_jiepan.Stop();
            timer_request_jiepan.Start();
            timer_request_jiepan.Elapsed += Timer_request_jiepan_Elapsed;
            return true;
        }

        private async void Timer_request_jiepan_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (!NotificationSetManger.Current.GetValue(NotificationTypes.RealtimeAnalysis, "Subscrip")) return;
                var news = await NewsCenter.Instanse.RequestJalsavanTapeReadingNews(RequestSecurity, jiepan_lasetest_date_time);
                update_jiepan(news);
            }
            catch (Exception ex)
            {
                Logger.Error("timer_request_jiepan Tick Error " + ex.ToString(), true);
            }
            finally
            {
                // With AutoReset off, restarting here schedules the next run one interval after
                // this one ends, even when the setting is off or the request failed.
                timer_request_jiepan.Stop();
                timer_request_jiepan.Start();
            }
        }

        private void update_jiepan(InfoReplyData reply)
        {
            if (reply.data.Count == 0)
            {
                return;
            }
            // i ends at the last index whose time is later than the item before it; for items
            // sorted oldest first that is the newest, and a single item keeps index 0.
            int i = 0;
            if (reply.data.Count > 1)
            {
                for (int j = 1; j < reply.data.Count; j++)
                {
                    var item = reply.data[j];
                    if (item.time.CompareTo(reply.data[j - 1].time) > 0)
                    {
                        i = j;
                    }
                }
            }
            bool test = false;
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "jiepan_test.jiepan_test"))
            {
                test = true;
            }
            var now = DateTime.Now;
            var notice = reply.data[i];
            var item_date = notice.time;
            // Outside test mode an item is shown only if it is newer than the last notified time
            // and at most 10 minutes old, so later polls do not repeat it.
            if (test || (item_date.CompareTo(jiepan_lasetest_date_time) > 0 && now.Subtract(item_date).TotalMinutes <= 10))
            {
                jiepan_lasetest_date_time = item_date;
                var ndata = new NotifyData(NotificationType, notice.title, notice.summary, $"{notice.url}#view_type=desktop_client", "", "none", "", "", "", "");
                // The timer fires on a thread-pool thread, so the notification is marshalled onto
                // the WPF dispatcher.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    NotificationManager.NotifyIncomeFirst?.Invoke(reply, new NotifyIncomeArgs { data = ndata, IsPopu = true });
                }));
            }
        }
    }
}
