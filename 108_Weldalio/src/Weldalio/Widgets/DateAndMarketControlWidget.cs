/*
 * Base widget that holds a selected date and market, restarts its data feed whenever either is
 * set, and schedules a daily refresh. A System.Timers.Timer first fires at the next 09:25:10
 * server time and then every 24 hours. On each tick it calls the virtual RefreshGrid, but only
 * when the static Date falls on today's server date. Date is static, so the last SetDate on any
 * instance decides that check for all instances, and other widgets read requestDateIsToday as
 * well. Dispose releases the timer.
 */
using System;
using System.Threading.Tasks;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio;
using System.Windows.Threading;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    public class DateAndMarketControlWidget : Widget, IDisposable
    {

        private bool _disposed = false;
        /// <summary>
        /// Static, so one value serves every instance. SetDate writes it.
        /// </summary>
        public static DateTime Date;

        /// <summary>
        /// Gives the next 09:25:10 on server time: today's if that moment has not passed yet,
        /// otherwise tomorrow's. At 08:00 this is today at 09:25:10; at 10:00 it is tomorrow at
        /// 09:25:10.
        /// </summary>
        public DateTime InitTime
        {
            get
            {
                var serverTime = Weldalio.Core.DataCenter.Current.ServerTimeV2;
                var timeline = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day, 9, 25, 10);
                return serverTime > timeline ? timeline.AddDays(1) : timeline;
            }
        }

        public static bool requestDateIsToday
        {
            get
            {
                var serverTime = Weldalio.Core.DataCenter.Current.ServerTimeV2;
                // Compares only the calendar day and ignores the time of day. While Date is unset
                // (DateTime.MinValue) this is false.
                return Date.Year == serverTime.Year && Date.Month == serverTime.Month && Date.Day == serverTime.Day;
            }
        }

        public DateTime SelectedDate;

        public string SelectedMarket;

        /// <summary>
        /// Writes both the instance date and the static date before restarting, so
        /// requestDateIsToday already sees the new day.
        /// </summary>
        public async Task SetDate(DateTime date)
        {
            SelectedDate = date;
            Date = date;
            this.RestartDataFeed();
        }

        public async Task SetMarket(string market)
        {
            SelectedMarket = market;
            this.RestartDataFeed();
        }
        private bool _firstLoad = true;
        /// <summary>
        /// Drives the daily refresh. It is created with the widget and disposed in Dispose(bool).
        /// </summary>
        private System.Timers.Timer pointTimer = new System.Timers.Timer();


        public DateAndMarketControlWidget(ViewableModule parent_module) : base(parent_module)
        {
            // Arms the timer during construction, so each instance runs its own schedule.
            TimePointRefresh();
        }

        /// <summary>
        /// Empty here. Subclasses override it to reload their grid when the timer fires.
        /// </summary>
        public virtual async Task RefreshGrid(bool needSetDefaultSelectItem, bool needReRequest = true)
        {
        }

        public GridLength DefaultHeight
        {
            get
            {
                return new GridLength(ParentModule.DefaultSize.Height, GridUnitType.Pixel);
            }
        }

        public GridLength DefaultWidth
        {
            get
            {
                return new GridLength(ParentModule.DefaultSize.Width, GridUnitType.Pixel);
            }
        }
        public override bool isLogicSealMember { get; set; }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        public override void MarketChanged(string market)
        {
        }
        private void TimePointRefresh()
        {
            // The first delay runs up to InitTime. At 09:00:00 server time that is 25 min 10 s,
            // i.e. 1,510,000 ms.
            pointTimer.Interval = (InitTime - Weldalio.Core.DataCenter.Current.ServerTimeV2).TotalMilliseconds;
            pointTimer.Elapsed += delegate(object sender, System.Timers.ElapsedEventArgs e)
            {
                if (_firstLoad)
                {
                    // After the first tick the period becomes 86,400,000 ms (24 hours), so later
                    // ticks land at the same time of day.
                    pointTimer.Interval = 86400000;
                    _firstLoad = false;
                }

                // Elapsed is raised on a thread-pool thread, and it refreshes only when the chosen
                // date is today.
                if (requestDateIsToday)
                {
                    RefreshGrid(true, true);
                }
            };
            pointTimer.Start();
        }

        public virtual void SetDefaultSecurity()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed guard makes repeated calls do nothing. The timer is released only on the
        /// explicit Dispose path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (pointTimer != null) { pointTimer.Dispose(); }
                }
                _disposed = true;
            }
        }

    }
}
