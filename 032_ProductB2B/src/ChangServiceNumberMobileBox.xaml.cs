/*
 * Runs a three-step wizard that changes the phone number bound to the current service-number
 * account. The constructor refuses to build the control unless a phone number is logged in, shows
 * the masked bound number, adds three progress markers to ProcessStatue and opens step one. In
 * step one the user gets an SMS code on the bound number and logs in with it; success moves to
 * step two. In step two the user gets a code on the new number and submits both; success shows a
 * result image, notifies ServiceNumberCenter and moves to step three. Text-changed handlers enable
 * buttons only at set input lengths.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Product.B2B
{
    /// <summary>
    /// ChangServiceNumberMobileBox.xaml 的交互逻辑
    /// </summary>
    public partial class ChangServiceNumberMobileBox : UserControl
    {
        public ChangServiceNumberMobileBox()
        {
            InitializeComponent();

            // 登录手机号前, 不应显示修改手机号组件
            if (ServiceNumberCenter.Current?.CurrentPhoneNumber == null)
            {
                // The check also covers a null ServiceNumberCenter.Current, so the handlers below
                // can read CurrentPhoneNumber without further checks.
                throw new NotSupportedException("登录手机号前, 不应显示修改手机号组件");
            }
            // The masked number is shown, not the raw one, and the whole prefixed string goes
            // through the language lookup.
            startPhone.Text = Languages.GetCurrentLanguageText("已绑定手机号 " + ServiceNumberCenter.Current.CurrentPhoneNumberWithSecretMark, true);

            // All three markers share one GroupName, so checking one unchecks the others. They are
            // disabled so a click cannot jump steps; only the Set*UI methods check them.
            this.firstStepRadioButton = new ArrowRadioButton
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = 174,
                ArrowType = ArrowRadioButtonType.Left,
                GroupName = "服务号进度",
                IsEnabled = false
            };
            this.secondStepRadioButton = new ArrowRadioButton
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = 174,
                ArrowType = ArrowRadioButtonType.Both,
                GroupName = "服务号进度",
                IsEnabled = false,
                Margin = new Thickness(10, 0, 0, 0)
            };
            this.thirdStepRadioButton = new ArrowRadioButton
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = 124,
                ArrowType = ArrowRadioButtonType.Right,
                GroupName = "服务号进度",
                IsEnabled = false,
                Margin = new Thickness(10, 0, 0, 0)
            };
            // These are localization keys, not display text.
            firstStepRadioButton.set_ui_text("LoginPhoneNumber.Step.VerifyIdentidy");
            secondStepRadioButton.set_ui_text("LoginPhoneNumber.Step.ChangeRegisteredNumber");
            thirdStepRadioButton.set_ui_text("LoginPhoneNumber.Step.Finish");
            this.ProcessStatue.Children.Add(firstStepRadioButton);
            this.ProcessStatue.Children.Add(secondStepRadioButton);
            this.ProcessStatue.Children.Add(thirdStepRadioButton);

            SetFirstStepUI();
        }

        /// <summary>
        /// Progress markers are created in the constructor and checked one at a time by
        /// SetFirstStepUI, SetStepSecondUI and SetStepThirdUI.
        /// </summary>
        private ArrowRadioButton firstStepRadioButton;
        private ArrowRadioButton secondStepRadioButton;
        private ArrowRadioButton thirdStepRadioButton;


        private async void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            // Logging in with the code sent to the bound number proves the user owns it before the
            // number may be changed.
            var result = await TransportProtocol.LoginToWatchListServiceNumberAsync(SmsTb.Text, ServiceNumberCenter.Current.CurrentPhoneNumber);
            //超时，访问失败，或者登录失败
            if (result == null || !result.flag)
            {
                // On failure the control stays on step one, shows the message in the old-number
                // tip and also logs it.
                OldLoginErrorTip.Text = Languages.GetCurrentLanguageText(result?.message, true);
                Logger.Error("服务号修改手机号，登录旧手机号码失败，" + result?.message, true);
            }
            else
            {
                SetStepSecondUI();
            }


        }

        /// <summary>
        /// Each Set*UI method shows exactly one panel and uses Hidden rather than Collapsed, so the
        /// hidden panels keep their layout space.
        /// </summary>
        void SetFirstStepUI()
        {
            //第一步隐藏
            FirstPanel.Visibility = Visibility.Visible;
            SecondPanel.Visibility = Visibility.Hidden;
            ThirdPanel.Visibility = Visibility.Hidden;
            //显示提示
            FirstTip.Visibility = Visibility.Visible;
            SecondTip.Visibility = Visibility.Hidden;
            //第一步单选框
            firstStepRadioButton.IsChecked = true;
        }
        void SetStepSecondUI()
        {
            //第二步隐藏
            FirstPanel.Visibility = Visibility.Hidden;
            SecondPanel.Visibility = Visibility.Visible;
            ThirdPanel.Visibility = Visibility.Hidden;
            //显示提示
            FirstTip.Visibility = Visibility.Hidden;
            SecondTip.Visibility = Visibility.Visible;
            //第二步步单选框
            secondStepRadioButton.IsChecked = true;
        }

        /// <summary>
        /// Step three shows neither tip, so only the result panel is visible.
        /// </summary>
        void SetStepThirdUI()
        {
            //第三步隐藏
            FirstPanel.Visibility = Visibility.Hidden;
            SecondPanel.Visibility = Visibility.Hidden;
            ThirdPanel.Visibility = Visibility.Visible;
            //显示提示
            FirstTip.Visibility = Visibility.Hidden;
            SecondTip.Visibility = Visibility.Hidden;
            //第三步步单选框
            thirdStepRadioButton.IsChecked = true;
        }

        private async void SendSms_Click(object sender, RoutedEventArgs e)
        {
            // The code goes to the already bound number as a Login SMS, for use by
            // LoginButton_Click.
            var result = await TransportProtocol.SendSms(ServiceNumberCenter.Current.CurrentPhoneNumber, SmsType.Login);
            if (!result.IsSuccess)
            {
                OldLoginErrorTip.Text = Languages.GetCurrentLanguageText(result?.Message, true);
            }
            else
            {
                // DisableAMoment is set only after a successful send.
                OldPhoneSmsSendButton.DisableAMoment = true;
            }
        }


        private async void ChangToNewPhone_Click(object sender, RoutedEventArgs e)
        {
            var phone = NewPhoneTb.Text;
            var sms = NewPhoneSms.Text;

            // Both fields are required, and whitespace-only input counts as empty.
            if (string.IsNullOrWhiteSpace(phone) || string.IsNullOrWhiteSpace(sms))
            {
                Utility.Instance.ShowModalOKMessage("请检查输入", "确定", "提示", null, true);
                return;
            }
            var result = await TransportProtocol.ChangeToNewPhone(phone, sms);
            if (result.IsSuccess)
            {
                ResultImg.Source = new BitmapImage(new Uri(Utility.Instance.GetPath("ProductRes/ServiceNumber/成功.png")));
                ResultTip.set_ui_text("LoginPhoneNumber.ChangePhoneNumberSuccess");
                // Listeners are notified of the changed login before the UI switches to the finish
                // step.
                ServiceNumberCenter.Current.RaiseLoginedChanged();
                SetStepThirdUI();
            }
            else
            {
                NewLoginErrorTip.Text = Languages.GetCurrentLanguageText(result?.Message, true);
            }
        }

        private async void SendSmsToNewPhone(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(NewPhoneTb.Text))
            {
                Utility.Instance.ShowModalOKMessage("请检查输入", "确定", "提示", null, true);
                return;
            }
            // The new number gets a ChangMob SMS, unlike the Login SMS sent in step one.
            var result = await TransportProtocol.SendSms(NewPhoneTb.Text, SmsType.ChangMob);
            if (!result.IsSuccess)
            {
                NewLoginErrorTip.Text = Languages.GetCurrentLanguageText(result?.Message, true);
            }
            else
            {
                NewPhoneSmsSendButton.DisableAMoment = true;
            }
        }


        /// <summary>
        /// Closes only when the control is the direct content of a Window; otherwise nothing
        /// happens.
        /// </summary>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            if (Parent is Window window)
            {
                window.Close();
            }
        }


        /// <summary>
        /// Rejects typed text that int.TryParse cannot read, e.g. "7" passes and "a" or "-" is
        /// blocked by marking the event handled.
        /// </summary>
        void CheckNumberHandler(object sender, TextCompositionEventArgs e)
        {
            if (!int.TryParse(e.Text, out _))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Next is enabled only at exactly 6 characters; 5 or 7 disable it again.
        /// </summary>
        private void SmsTextChangedHandler(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox tb)
            {
                if (tb.Text.Length != 6)
                {
                    OldPhoneLoginNextStepBtn.IsEnabled = false;
                    return;
                }
                OldPhoneLoginNextStepBtn.IsEnabled = true;
            }
        }

        private void NewPhoneSmsTextChangedHandler(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox tb)
            {
                if (tb.Text.Length != 6)
                {
                    ChangToNewPhoneBtn.IsEnabled = false;
                    return;
                }
                ChangToNewPhoneBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sending a code needs exactly 11 characters; any other length disables the button.
        /// </summary>
        private void NewPhoneTextChangedHandler(object sender, TextChangedEventArgs e)
        {

            if (NewPhoneTb.Text.Length == 11)
            {
                NewPhoneSmsSendButton.IsEnabled = true;
            }
            else
            {
                NewPhoneSmsSendButton.IsEnabled = false;
            }
        }
    }
}
