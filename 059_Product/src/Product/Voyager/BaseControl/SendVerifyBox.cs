/*
 * Holds the state of a verification-code input: country code, phone number, the text box whose
 * text is the code, and a send button that is enabled only for a positive number while no
 * countdown runs. StartLock disables the button and starts a 60-step countdown on stopTimer.
 * HandleStockTimer moves each tick onto the UI thread, shows the seconds left, and at zero stops
 * the timer and re-applies PhoneNumber to recompute the button state. phoneButton, TextBox and
 * stopTimer are dereferenced directly, so they must be assigned before PhoneNumber, VerifyCode or
 * StartLock are used.
 */
using Weldalio.Core.Auth.V1;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Weldalio.CompositeControl;

namespace Product.Voyager.BaseControl
{
    class SendVerifyBox : UserControl
    {
        /// <summary>
        /// 区号
        /// </summary>
        public int CountryCode { get; set; }

        private long _PhoneNumber;
        /// <summary>
        /// 设置的值 会影响 发送按钮
        /// </summary>
        public long PhoneNumber
        {
            get
            {
                return _PhoneNumber;
            }
            set
            {
                _PhoneNumber = value;
                // For example PhoneNumber = 0 or a negative value disables the button, and so does
                // any value set while the countdown is running.
                phoneButton.IsEnabled = _PhoneNumber > 0 && isStartLock == false;
                // The enabled button uses brush C4 and the disabled one C2, so the colour always
                // follows IsEnabled.
                phoneButton.SetForegroundKey(phoneButton.IsEnabled && isStartLock == false ? BrushKeys.C4 : BrushKeys.C2);
            }
        }
        /// <summary>
        /// AuthPublicKeyV1
        /// </summary>
        public AuthPublicKeyV1 publicKey;
        /// <summary>
        /// 真正用户输入值的文本框
        /// </summary>
        public WaterMarkTextBox TextBox;
        /// <summary>
        /// 获取/重新获取 验证码按钮 全局调用
        /// </summary>
        public Button phoneButton;
        /// <summary>
        /// 验证码
        /// </summary>
        public string VerifyCode
        {
            get
            {
                return TextBox.Text;
            }
        }

        /// <summary>
        /// 锁定当前按钮
        /// </summary>
        public void StartLock()
        {
            phoneButton.IsEnabled = false;
            // The counter is reset on every lock, so each lock runs the full 60 ticks even if a
            // previous countdown was interrupted.
            currentSeconds = 60;
            isStartLock = true;
            stopTimer.Start();
        }
        /// <summary>
        /// 防次数 + 点击事件防点击再记录检测
        /// </summary>
        private bool isStartLock;
        /// <summary>
        /// 计数器
        /// </summary>
        private int currentSeconds = 60;
        /// <summary>
        /// 计时器
        /// </summary>
        private Timer stopTimer;
        /// <summary>
        /// 计时器回调函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void HandleStockTimer(object sender, EventArgs e)
        {
            // The timer callback can arrive off the UI thread, so the counter and button updates
            // are queued to the control's Dispatcher.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                currentSeconds -= 1;

                // Traced from StartLock: the first tick shows "59s", the 59th shows "1s" and the
                // 60th reaches 0 and unlocks.
                if (currentSeconds <= 0)
                {
                    stopTimer.Stop();
                    isStartLock = false;
                    phoneButton.Content = "获取验证码";
                    // Assigning the same number again reruns the setter, which re-enables the
                    // button now that isStartLock is false, provided the number is still positive.
                    PhoneNumber = _PhoneNumber;
                }
                else
                {
                    phoneButton.Content = string.Format("{0}s", currentSeconds);
                }
            }));
        }

    }
}
