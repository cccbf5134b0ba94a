/*
 * A WPF button that locks itself for a 60-second countdown after a verification code is sent.
 * Setting DisableAMoment to true flips IsEnabled and shows the remaining-time text. It then starts
 * a one-second DispatcherTimer. Each tick counts down and refreshes the text, and at zero the
 * counter resets, IsEnabled flips back, the prompt text returns and the timer stops.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Product.B2B
{
    public class VerifyCodeCountdownButton : Button
    {
        private const double SmsSendIntervalSeconds = 60;
        private bool disableAWhild = false;
        private DispatcherTimer SmsTimer { get; set; } = new DispatcherTimer();
        private double SmsLeftSeconds = SmsSendIntervalSeconds;
        public VerifyCodeCountdownButton()
        {
            // Picks up the default Button style from resources, since a derived class would not
            // otherwise get it by type.
            SetResourceReference(StyleProperty, typeof(Button));
        }

        public bool DisableAMoment
        {
            get
            {
                return disableAWhild;
            }
            set
            {
                disableAWhild = value;
                if (disableAWhild)
                {
                    DoDisableAndUpdateDisplay();
                }
            }
        }

        private void DoDisableAndUpdateDisplay()
        {
            // Flips rather than forcing false; the tick handler's second flip then restores the
            // state the button had before the countdown.
            this.IsEnabled = !this.IsEnabled;
            this.Content = GetLeftTimeTip();
            RaiseSmsTimer();
        }

        private void RaiseSmsTimer()
        {
            SmsTimer.Interval = TimeSpan.FromSeconds(1);
            // Removing before adding keeps exactly one handler attached however often the
            // countdown is started.
            SmsTimer.Tick -= SmsTimer_Tick;
            SmsTimer.Tick += SmsTimer_Tick;
            SmsTimer.Start();
        }

        private void SmsTimer_Tick(object sender, EventArgs e)
        {
            var vcb = this;
            SmsLeftSeconds--;
            vcb.Content = GetLeftTimeTip();
            // Starting from 60, the sixtieth tick reaches exactly 0, since whole numbers are exact
            // in a double, so this branch runs once per countdown.
            if (SmsLeftSeconds == 0)
            {
                SmsLeftSeconds = SmsSendIntervalSeconds;
                vcb.IsEnabled = !vcb.IsEnabled;
                vcb.Content = "获取验证码";
                SmsTimer.Tick -= SmsTimer_Tick;
                SmsTimer.Stop();
            }
        }

        private string GetLeftTimeTip()
        {
            return string.Format("重新获取{0}秒", SmsLeftSeconds);
        }
    }
}
