/*
 * Code-behind for a panel that shows either the masked phone number with sign-out and change-phone
 * actions, or a login prompt, depending on the login state when the panel is built. Its handlers
 * open modal windows: a phone-change box in the light theme, a sign-out confirmation that syncs
 * the watch list before logging out, a confirmation that restarts the application, and the phone
 * login window.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using MessageBox = Weldalio.Sdk.Controls.NotifyBox;
using MessageBoxType = Weldalio.Sdk.Controls.NotifyType;
using HAlignment = System.Windows.HorizontalAlignment;
using VAlignment = System.Windows.VerticalAlignment;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using B2BProduct;

namespace Product.B2B
{
    public partial class ServiceNumberLoginStateBox : UserControl
    {
        public ServiceNumberLoginStateBox()
        {
            this.InitializeComponent();
            this.SetBackgroundKey("Brush.F2");
            this.SetBorderBrushKey("Brush.L3");
            this.PhoneBoard.SetBackgroundKey("Brush.F1");
            this.TipIco.Content = new WeldalioIcon("DrawingGroup.About");
            var toolTip = new TextBlock() { TextWrapping = TextWrapping.WrapWithOverflow, MaxWidth = 200 };
            toolTip.ui_text("LoginPhoneNumber.ChangePhoneNumberPermissionTips2");
            this.TipIco.ToolTip = toolTip;

            // The state is read once here; the panel does not listen for later login changes.
            // Hidden, unlike Collapsed, keeps the layout space of the unused parts.
            if (ServiceNumberCenter.Current != null && ServiceNumberCenter.Current.IsLogined)
            {
                this.UserPhone.Text = ServiceNumberCenter.Current.CurrentPhoneNumberWithSecretMark;
                this.PhoneBoard.Visibility = Visibility.Visible;
                SignOutBlock.Visibility = Visibility.Visible;
                ChangePhoneStack.Visibility = Visibility.Visible;
                LoginPhonePanel.Visibility = Visibility.Hidden;
            }
            else
            {
                this.PhoneBoard.Visibility = Visibility.Hidden;
                SignOutBlock.Visibility = Visibility.Hidden;
                ChangePhoneStack.Visibility = Visibility.Hidden;
                LoginPhonePanel.Visibility = Visibility.Visible;
            }
        }
        private void ChangMobileClick(object sender, RoutedEventArgs e)
        {
            var contrl = new ChangServiceNumberMobileBox();
            var w = new WeldalioWindow() { WindowStartupLocation = WindowStartupLocation.CenterScreen, Height = 300, Width = 577 };
            w.HideMaxAndMinBtn();
            w.Content = contrl;

            // If the light scheme is found, its resources replace the window's, so the box shows
            // in that theme whatever the current one is; otherwise the window keeps its default
            // resources.
            var scheme = Theme.CloneColorScheme("ThemeLight");
            if (scheme != null)
                w.Resources = scheme.ResourceDictionary;

            w.ShowDialog();
        }

        private async void SignOutClick(object sender, MouseButtonEventArgs e)
        {
            // Closes the hosting popup first so it does not stay open behind the confirmation
            // dialog.
            if (this.Parent is Popup p)
            {
                p.IsOpen = false;
            }

            var message = new MessageBox() { Mode = MessageBoxType.YesOrNo };
            message.MessageContent.Text = Theme.Languages.GetCurrentLanguageText("您确定要退出当前手机号(" + ServiceNumberCenter.Current.CurrentPhoneNumberWithSecretMark + ")", true);
            message.LeftButton.ui_text("Common.Sure");
            message.RightButton.ui_text("Common.Cancel");
            var infoIcon = new WeldalioIcon("DrawingGroup.About") { SizePattern = IconSizePattern.Middle };
            message.ImageLabel.Content = infoIcon;
            Window notifyWindow = message.MakeNotifyWindow(message, 400, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "退出手机号");
            var isSingOut = notifyWindow.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true goes on, while false or
            // null cancels.
            if (isSingOut != null && isSingOut.Value)
            {
                // SyncNow is awaited before OnLogOut runs, so the sync finishes while the current
                // login is still in place.
                await SelfStock.SyncNow(SelfStockOptions.SyncNormal);
                B2BWatchListService.OnLogOut();
            }
        }

        private void ChangFinanceAccount(object sender, RoutedEventArgs e)
        {
            var message = new MessageBox() { Mode = MessageBoxType.YesOrNo };
            message.MessageContent.ui_text("LoginPhoneNumber.ChangFinanceAccount");
            message.LeftButton.ui_text("Common.Yes");
            message.RightButton.ui_text("Common.No");
            var infoIcon = new WeldalioIcon("DrawingGroup.About") { SizePattern = IconSizePattern.Middle };
            message.ImageLabel.Content = infoIcon;
            Window notifyWindow = message.MakeNotifyWindow(message, 400, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示");
            var isSingOut = notifyWindow.ShowDialog();
            if (isSingOut != null && isSingOut.Value)
            {
                // Application.Restart starts a new instance of the executable, then the WPF
                // application is shut down so the current process ends.
                System.Windows.Forms.Application.Restart();
                System.Windows.Application.Current.Shutdown();
            }
        }

        private void LoginNewPhone(object sender, RoutedEventArgs e)
        {
            // Modal; this handler returns only after the login window closes.
            LoginPhoneControlWindow w = LoginPhoneControlWindow.MakeLoginPhoneWindow();
            w.ShowDialog();
        }
    }
}
