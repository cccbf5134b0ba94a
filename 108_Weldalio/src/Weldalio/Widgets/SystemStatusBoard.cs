/*
 * Shows a clock label that a one-second System.Timers.Timer refreshes, and uses the same tick for
 * two periodic jobs. Each tick is marshalled to the UI thread through the Dispatcher. There it
 * updates the label and, when enabled, refreshes SelfStockRecommendMng once per hour at a random
 * second within the hour's first five minutes. It also asks MarketInitial which of the SH and SZ
 * markets are still listed and, after a random delay, raises DataService market-changed events for
 * them. The timer runs only between StartDataFeed and StopDataFeed, and the hourly job runs only
 * after weldalio_func has been set to AddStockRecommendClock.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using System.Windows.Controls;
using System;
using System.Windows;
using System.Timers;
using Weldalio.Util;
using Weldalio.Sdk.Managers;
using Weldalio.Sdk.Util;
using System.Linq;
using Weldalio.Core;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets
{
    public class SystemStatusBoardWidget : Widget,IFunctionSettable
    {
        /// <summary>
        /// Created disabled in CreateDefaultLayout; only StartDataFeed and StopDataFeed start and
        /// stop it.
        /// </summary>
        private Timer timer = new Timer();
        private bool EnableRecommendClock = false;
        /// <summary>
        /// Top of the last hour in which the refresh ran or was skipped; comparing it with the
        /// current hour's stamp keeps the refresh to at most once per hour.
        /// </summary>
        private DateTime lastRecommendHour = DateTime.MinValue;

        /// <summary>
        /// Shared by all instances and seeded from the current second; it supplies the 0 to 59
        /// second delay before market-changed events.
        /// </summary>
        private static Random TimeRandom { get; set; } = new Random(DateTime.Now.Second);

        public SystemStatusBoardWidget(ViewableModule parent_module) : base(parent_module)
        {
            Child = CreateDefaultLayout();
        }

        public override bool isLogicSealMember { get => true; set { } }
        public weldalio_function weldalio_func
        {
            // The getter always returns 0. Only the AddStockRecommendClock value has any effect,
            // and once set it is never cleared.
            get => 0;
            set
            {
                if(value == weldalio_function.AddStockRecommendClock)
                {
                    EnableRecommendClock = true;
                }
            }
        }

        public bool IsNeedCollectData { get; set; }

        public UserControl CreateDefaultLayout()
        {
            Label label = new Label() { Content = DateTime.Now.ToString("HH:mm:ss") };
            label.VerticalContentAlignment = VerticalAlignment.Center;
            timer.Interval = 1000;
            timer.Enabled = false;

            Random randon = new Random();
            // Next's upper bound is exclusive, so the chosen second is 0 to 299, inside the first
            // five minutes of the hour. Example: 130 means the refresh waits until mm:ss 02:10.
            int randomTime = randon.Next(0, 5 * 60);
            // An hour whose chosen second has already passed when the panel is built gets no
            // refresh.
            DateTime built = DateTime.Now;
            if (built.Minute * 60 + built.Second >= randomTime)
            {
                lastRecommendHour = new DateTime(built.Year, built.Month, built.Day, built.Hour, 0, 0);
            }
            timer.Elapsed += (object sender, ElapsedEventArgs e) =>
            {

                // Elapsed is raised off the UI thread, so the label update and the refresh work
                // run through the Dispatcher; the async lambda returns at its first await, and
                // later ticks are queued meanwhile.
                Dispatcher.BeginInvoke(new Action(async () =>
                {
                    var now = DateTime.Now;
                    label.Content = now.ToString("HH:mm:ss");
                    var hourStamp = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);

                    // Minute*60+Second gives the second of the hour, 0 to 3599. The refresh fires
                    // once per hour, on the first tick at or after randomTime.
                    if (EnableRecommendClock && now.Minute * 60 + now.Second >= randomTime && hourStamp != lastRecommendHour)
                    {
                        lastRecommendHour = hourStamp;
                        if (SelfStockRecommendMng.Instance.IsOpen)
                        {
                            await SelfStockRecommendMng.Instance.DoUpadate();
                            SelfStockRecommendMng.Instance.NotifySecuritiesChanged();
                        }
                    }


                    var markets = MarketInitial.Current.CheckLossInitialMsg(new string[] { "SH",
                        "SZ" });
                    if (markets.Any())
                    {
                        // Waits 0 to 59 whole seconds before raising the events; the check repeats
                        // on every tick, so each tick that still finds markets schedules its own
                        // delayed raise.
                        await Task.Delay(TimeRandom.Next(0, 60) * 1000);
                        markets.ForEach(ma =>
                        {
                            DataService.RaiseMarketChangedEvent(ma);
                        });
                    }
                }));

            };

            return new UserControl() { Content = label };
        }

        public override void StartDataFeed()
        {
            timer.Start();
        }

        public override void StopDataFeed()
        {
            timer.Stop();
        }

        /// <summary>
        /// Does nothing; the label shows only the local time, which does not depend on the market.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }
    }

    public class SystemStatusBoardModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.SystemStatusBoard;

        public override Widget CreateWidget()
        {
            // Each call builds a new board with this module as its parent.
            return new SystemStatusBoardWidget(this);
        }
    }
}
