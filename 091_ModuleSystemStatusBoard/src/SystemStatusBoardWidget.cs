/*
 * Shows the current time as HH:mm:ss in a label that a one-second timer refreshes while the data
 * feed runs. CreateDefaultLayout sets up the timer and leaves it disabled, so StartDataFeed must
 * come after it for ticks to reach the label.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Weldalio.Sdk.ModuleModel;
using Module.SystemStatusBoard;

namespace Module.SystemStatusBoard
{
    public class SystemStatusBoardWidget : Widget
    {
        private Timer timer = new Timer();
        public SystemStatusBoardWidget(ViewableModule parent_module)
            : base(parent_module)
        {
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            Label label = new Label();
            // The time is filled in now so the label is not blank before the first tick.
            label.Content = DateTime.Now.ToString("HH:mm:ss");
            label.VerticalContentAlignment = VerticalAlignment.Center;

            timer.Interval = 1000;
            timer.Enabled = false;
            timer.Elapsed += delegate (object sender, ElapsedEventArgs e)
            {
                // The timer raises Elapsed on a pool thread, so the label update is sent to the
                // widget's dispatcher thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    label.Content = DateTime.Now.ToString("HH:mm:ss");
                }), DispatcherPriority.Send);
            };

            return new WidgetLayout { Content = label };
        }

        public override void StartDataFeed()
        {
            timer.Start();
        }

        public override void StopDataFeed()
        {
            timer.Stop();
        }

        public override void MarketChanged(string market)
        {
        }
    }
}
