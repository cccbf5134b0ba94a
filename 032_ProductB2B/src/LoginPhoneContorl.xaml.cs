/*
 * Shows a phone-number and SMS-code login panel, hosted in the fixed-size window that
 * LoginPhoneControlWindow builds. An 11-character number enables the send-code button, which
 * requests a Login SMS. Login checks both fields, calls the service and, on success, stores the
 * returned data in ServiceNumberCenter, closes the host window and then notifies the watch-list
 * service. Choosing not to log in clears today's login prompt flag and closes the window.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static Weldalio.UI.Theme;

namespace Product.B2B
{
    /// <summary>
    /// LoginPhoneContorl.xaml 的交互逻辑
    /// </summary>
    public partial class LoginPhoneContorl : UserControl
    {
        public LoginPhoneContorl()
        {
            InitializeComponent();
            // SetResourceReference keeps the background bound to "Brush.F1", so it follows later
            // theme resource changes.
            inputArea.SetResourceReference(BackgroundProperty, "Brush.F1");
            QRCodeWeiRentetia.Source = new BitmapImage(new Uri(Utility.Instance.GetPath("ProductRes/ServiceNumber/微信二维码.png")));
            QRCodeDownload.Source = new BitmapImage(new Uri(Utility.Instance.GetPath("ProductRes/ServiceNumber/下载二维码.png")));
            // UniformToFill makes the ad cover the left area, cropping whatever does not fit.
            var adImg = Helpers.GetExitResImage(Utility.Instance.GetPath("ProductRes/ServiceNumber/login_AD.png"));
            adImg.Stretch = Stretch.UniformToFill;
            LeftStack.Children.Add(adImg);
        }


        private async void SendSmsClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(PhoneTB.Text))
            {
                oldPhoneErrorTip.Text = Languages.GetCurrentLanguageText("请输入正确手机号", true);
                return;
            }
            // Clears any earlier error before the request.
            oldPhoneErrorTip.Text = "";

            var result = await TransportProtocol.SendSms(PhoneTB.Text, SmsType.Login);
            if (!result.IsSuccess)
            {
                oldPhoneErrorTip.Text = Languages.GetCurrentLanguageText(result.Message, true);
            }
            else
            {
                ButtonGetSmsCode.DisableAMoment = true;
            }
        }

        private async void LoginToWatchListServerNoClockAsync(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(PhoneTB.Text))
            {
                oldPhoneErrorTip.Text = Languages.GetCurrentLanguageText("请输入正确手机号", true);
                return;
            }
            if (string.IsNullOrWhiteSpace(SmsText.Text))
            {
                oldPhoneErrorTip.Text = Languages.GetCurrentLanguageText("请输入短信验证码", true);
                return;
            }
            oldPhoneErrorTip.Text = "";

            // The argument order is code first, then phone number.
            var result = await TransportProtocol.LoginToWatchListServiceNumberAsync(SmsText.Text, PhoneTB.Text);

            // A null result is shown as a network failure, separate from a login the server
            // refused.
            if (result == null)
            {
                oldPhoneErrorTip.Text = Languages.GetCurrentLanguageText("网络连接失败, 请检查本地连接或稍后再试", true);
                return;
            }
            if (!result.flag)
            {
                oldPhoneErrorTip.Text = Languages.GetCurrentLanguageText(result?.message, true);
            }
            else
            {
                // The login is stored before the window closes and before the watch-list service
                // is notified.
                ServiceNumberCenter.Current.LogIn(result.data);
                if ((Parent as Window) is Window window)
                {
                    window.Close();
                }
                //走到这里的时候已经是登录成功的，不可能为null
                await B2BProduct.B2BWatchListService.OnFinanceAccountOrWatchListAccountLogInAsync();

            }
        }

        private void DontLoginTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing IsTodayAlertLogin before closing marks that the user declined to log in for
            // today.
            ServiceNumberCenter.Current.IsTodayAlertLogin = false;
            if (Parent is Window window)
            {
                window.Close();
            }
        }

        void CheckNumberHandler(object sender, TextCompositionEventArgs e)
        {
            if (!int.TryParse(e.Text, out _))
            {
                e.Handled = true;
            }
        }

        private void PhoneTbChanged(object sender, TextChangedEventArgs e)
        {
            // The send-code button is enabled only at exactly 11 characters.
            if (PhoneTB.Text.Length == 11)
            {
                ButtonGetSmsCode.IsEnabled = true;
            }
            else
            {
                ButtonGetSmsCode.IsEnabled = false;
            }
        }
    }

    /// <summary>
    /// Builds the window that hosts LoginPhoneContorl.
    /// </summary>
    static class LoginPhoneControlWindow
    {

        /// <summary>
        /// 创建登录账号问询窗口
        /// </summary>
        public static WeldalioWindow MakeLoginPhoneWindow()
        {
            LoginPhoneContorl content = new LoginPhoneContorl();

            // The window is centred, owned by the main window and fixed at 820 by 460 with no
            // resizing.
            WeldalioWindow window = new WeldalioWindow
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = content,
                Width = 820,
                Height = 460,
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.NoResize
            };
            window.HideMaxAndMinBtn();
            window.SetTitleContentByKey("LoginPhoneNumber.NormeVikTitle");
            // The light scheme is applied only when CloneColorScheme returns one; otherwise the
            // window keeps its own resources.
            var color = Theme.CloneColorScheme("ThemeLight");
            if (color != null)
            {
                window.Resources = color.ResourceDictionary;
            }
            return window;

        }
    }
}
