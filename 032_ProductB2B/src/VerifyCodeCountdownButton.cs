/*
 * A WPF button that disables itself for a 60-second countdown after a verification code is
 * requested. Setting DisableAMoment to true flips IsEnabled, shows the remaining seconds and
 * starts a one-second DispatcherTimer. Every tick lowers the counter and updates the text. When it
 * reaches zero the counter goes back to 60, IsEnabled flips back, the prompt text returns and the
 * timer is stopped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Product.B2B
{
    public class VerifyCodeCountdownButton : Button
    {
        private const double SmsSendIntervalSeconds = 60; //60秒

        private bool disableAWhild; //整个按钮不可用一段时间

        public VerifyCodeCountdownButton()
        {
            // Looks up the default Button style in resources, which a subclass would not get by
            // its own type.
            SetResourceReference(FrameworkElement.StyleProperty, typeof(Button));
        }

        private DispatcherTimer SmsTimer { get; set; } = new DispatcherTimer();

        private double SmsLeftSeconds = SmsSendIntervalSeconds; //验证码发送间隔时间倒计时

        /// <summary>
        /// 暂时禁用按钮或者启用按钮
        /// </summary>
        public bool DisableAMoment
        {
            get { return disableAWhild; }
            set
            {
                disableAWhild = value;
                if (disableAWhild)
                {
                    // Only a true value starts a countdown; setting false just stores the flag and
                    // leaves the button as it is.
                    DoDisableAndUpdateDisplay();
                }
            }
        }

        private void DoDisableAndUpdateDisplay()
        {
            // Flipping rather than forcing false lets the matching flip in the tick handler
            // restore the earlier enabled state.
            IsEnabled = !IsEnabled;
            Content = GetLeftTimeTip();
            RaiseSmsTimer();
        }

        /// <summary>
        /// 开始验证码发送间隔时间倒计时
        /// </summary>
        private void RaiseSmsTimer()
        {
            SmsTimer.Interval = TimeSpan.FromSeconds(1); //1秒
            // Detaching first keeps a single subscription, so repeated starts do not make one tick
            // count down twice.
            SmsTimer.Tick -= SmsTimer_Tick;
            SmsTimer.Tick += SmsTimer_Tick;
            SmsTimer.Start();
        }

        private void SmsTimer_Tick(object sender, EventArgs e)
        {
            // Example: after the first tick the counter is 59 and the text shows 59; the sixtieth
            // tick brings it to 0 and ends the countdown.
            SmsLeftSeconds--;
            Content = GetLeftTimeTip();
            if (SmsLeftSeconds == 0)
            {
                SmsLeftSeconds = SmsSendIntervalSeconds;
                IsEnabled = !IsEnabled;
                Content = "获取验证码";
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
