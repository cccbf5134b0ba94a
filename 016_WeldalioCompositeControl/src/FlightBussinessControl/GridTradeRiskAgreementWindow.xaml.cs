/*
 * Shows the grid-strategy risk agreement as a fixed-size, centred dialog. If the agreement is not
 * yet signed, the Agree button stays hidden until a countdown finishes. The countdown is driven by
 * DateTimeService.DataTimeChange ticks: each tick lowers the number stored in btnTimer.Tag. When
 * it reaches zero, the subscription is removed and the timer button is swapped for the Agree
 * button. Agreeing stores the signed flag through PersonConfigManage, raises the static
 * SignedSucceed event and closes the window. Closing the window by any path also removes the tick
 * subscription.
 */
using Flight.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.CompositeControl.FlightBussinessControl
{
    public partial class GridTradeRiskAgreementWindow : TradeWindow
    {
        public GridTradeRiskAgreementWindow() : base(false)
        {
            InitializeComponent();
            HideMaxAndMinBtn();
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Removing the tick handler on close stops later ticks from updating this window's
            // buttons after it is gone.
            Closing += RiskAgreementWindow_Closing;
            Loaded += RiskAgreementWindow_Loaded;
        }

        #region 事件

        private void RiskAgreementWindow_Closing(object sender, CancelEventArgs e)
        {
            DateTimeService.DataTimeChange -= DataTimeChange;
        }

        private void RiskAgreementWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SetTitleContent("网格策略使用风险协议");

            // When the flag is already stored as signed, no countdown starts and the buttons keep
            // their XAML state.
            if (HasSigned())
            {
                return;
            }

            DateTimeService.DataTimeChange += DataTimeChange;
            EnableAgreeButton(false);
        }

        private void btnAgree_Click(object sender, RoutedEventArgs e)
        {
            // A ShowDialog caller receives this true value; assigning DialogResult requires the
            // window to have been opened with ShowDialog.
            DialogResult = true;
            // Signing comes before SignedSucceed, so any handler that calls HasSigned already sees
            // true.
            Sign();
            SignedSucceed?.Invoke();
            Close();

            BratenorCenter.SendBratenor(4096, FKeyInput.Tick, FMouseInput.None, new[]{"使用风险协议", "同意"});
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void DataTimeChange(DateTime dateTime)
        {
            // The update is queued on the window's dispatcher so the buttons are only touched on
            // the UI thread, whatever thread raises the tick.
            Dispatcher.InvokeAsync(new Action(() =>
            {
                // btnTimer.Tag holds the remaining count. For example, Tag 5 becomes 4 and the
                // button shows "同意（4）". When it reaches 0 the text is just "同意", ticks are
                // unsubscribed and the Agree button appears.
                int timerNum = Convert.ToInt32(btnTimer.Tag) - 1;
                btnTimer.Tag = timerNum;
                btnTimer.Content = "同意" + (timerNum == 0 ? "" : $"（{timerNum}）");
                if (timerNum == 0)
                {
                    DateTimeService.DataTimeChange -= DataTimeChange;
                    EnableAgreeButton(true);
                }
            }));
        }
        #endregion

        /// <summary>
        /// A static event, so subscribers are shared by every window instance and stay attached
        /// after this window closes.
        /// </summary>
        public static event Action SignedSucceed;

        public static bool HasSigned()
        {
            // Read from the "0"/"IsSignedGridStrategy" entry. A blank value writes "False" and
            // returns false, exactly "False" returns false, and any other value counts as signed.
            string value = PersonConfigManage.Instance.GetValue("0", "IsSignedGridStrategy");
            if (string.IsNullOrWhiteSpace(value))
            {
                PersonConfigManage.Instance.SetValue("0", "IsSignedGridStrategy", "False");
                return false;
            }
            if (value == "False")
            {
                return false;
            }
            return true;
        }

        private void Sign()
        {
            PersonConfigManage.Instance.SetValue("0", "IsSignedGridStrategy", "True");
        }

        /// <summary>
        /// true shows Agree and hides the timer button; false disables the timer button and hides
        /// Agree, so only the countdown is visible.
        /// </summary>
        private void EnableAgreeButton(bool enable)
        {
            if (enable)
            {
                btnAgree.Visibility = Visibility.Visible;
                btnTimer.Visibility = Visibility.Hidden;
            }
            else
            {
                btnTimer.IsEnabled = false;
                btnAgree.Visibility = Visibility.Hidden;
            }
        }
    }
}
