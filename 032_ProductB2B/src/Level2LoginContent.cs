/*
 * Provides the content page of a Level2 login dialog and signs the account in before the dialog
 * closes. A static delegate creates the control, and the control binds to its own view model. Its
 * buttons close the hosting window with a DialogResult. When saving by account, the inputs are
 * checked for emptiness and sent through AuthCenter.AuthB2CAsync, and each part of the returned
 * token is checked. Any exception thrown along the way becomes a tip message raised through the
 * ShowTipMessageHandler event. A caller can seed the form with SetViewModel before it is shown.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Auth;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Product.B2B
{
    /// <summary>
    /// 用于登陆界面的level2内容页
    /// </summary>
    class Level2Login
    {
        /// <summary>
        /// 用于生成level2登陆界面的委托
        /// </summary>
        public static CreateLevel2ContentDelegate CreateLevel2Content { get; set; } = () => new Level2LoginContent();
    }

    /// <summary>
    /// Level2LoginContent.xaml 的交互逻辑
    /// </summary>
    public partial class Level2LoginContent : UserControl
    {
        public Level2LoginContent()
        {
            InitializeComponent();

            // Model has no setter, so the DataContext stays the same object for the control's
            // lifetime; SetViewModel therefore copies into it instead of replacing it.
            this.DataContext = Model;

            Loaded += Level2LoginContent_Loaded;
        }

        private void Level2LoginContent_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself so the username box gets focus only on the first Loaded,
            // since WPF raises Loaded again whenever the control is re-added to the visual tree.
            Loaded -= Level2LoginContent_Loaded;

            this.user_name_box.InputBoxFocus = true;
        }

        private L2LoginViewModel TempModel { get; set; }

        public void SetViewModel(L2LoginViewModel model)
        {
            // The passed model is kept in TempModel, and its values are copied into the bound
            // Model so existing bindings keep working.
            this.TempModel = model;
            Model.CopyFrom(TempModel);
        }

        public event ShowTipMessageHandler ShowTipMessageHandler;

        public L2LoginViewModel Model { get; } = new L2LoginViewModel();

        protected void BackBtn_Click(object sender, RoutedEventArgs e)
        {
            // Back cancels the dialog with DialogResult false; if no parent window is found,
            // nothing happens.
            var window = WeldalioWindow.GetParentWindow(sender as DependencyObject);
            if (window != null)
            {
                window.DialogResult = false;
                window.Close();
            }
        }

        protected async void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Any mode other than the sign-in by account (LoginByAccount) closes the dialog with
            // DialogResult true and never checks the credentials.
            if (this.Model.L2LoginTypes != L2LoginTypes.LoginByAccount)
            {
                CloseWindow();
                return;
            }

            // Validation runs only in account mode, after the early return above.
            if (!IsInputLegal())
            {
                ShowErrorMessage("账号和密码不能为空！");
                return;
            }
            try
            {
                // authLevel2InfoAsync reports every failure by throwing, so reaching CloseWindow
                // means the token passed all checks; the exception's Message is appended to the
                // error text below.
                await authLevel2InfoAsync();

                CloseWindow();
            }
            catch (Exception err)
            {
                ShowErrorMessage($"Level2账号信息验证失败！错误信息:{err.Message}");
            }
        }

        protected bool IsInputLegal()
        {
            // Only null or empty values fail here; a password made of spaces passes.
            if (string.IsNullOrEmpty(this.Model.Username) || string.IsNullOrEmpty(this.Model.Password))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindow()
        {
            try
            {
                var window = WeldalioWindow.GetParentWindow(this);
                // DialogResult is set only when the window is visible; setting it on a window not
                // opened with ShowDialog throws InvalidOperationException in WPF, and the catch
                // below logs that.
                if (window != null && window.IsVisible)
                {
                    window.DialogResult = true;
                    window.Close();
                }
            }
            catch (Exception e)
            {
                Logger.Error("CloseWindow Error " + e.ToString(), true);
            }
        }

        /// <summary>
        /// 显示错误信息
        /// </summary>
        /// <param name="message"></param>
        private void ShowErrorMessage(string message)
        {
            try
            {
                var window = WeldalioWindow.GetParentWindow(this);
                if (window != null && window.IsVisible)
                {
                    // The tip appears only if the parent window is found and visible and the event
                    // has a subscriber; focus then returns to the username box for a retry.
                    ShowTipMessageHandler?.Invoke(message, window);
                    this.user_name_box.Focus();
                }
            }
            catch (Exception e)
            {
                Logger.Error("ShowErrorMessage Error " + e.ToString(), true);
            }
        }

        private async Task authLevel2InfoAsync()
        {
            // The request sends Md5EncryPassword instead of Password, with the login mode taken
            // from Level2UserInfo.GetRequestType().
            var authToken = await AuthCenter.AuthB2CAsync(new Weldalio.Core.Auth.V1.AuthLoginTokenV1() { Account = this.Model.Username, AccountToken = this.Model.Md5EncryPassword, LoginMode = Level2UserInfo.GetRequestType() });

            if (authToken == null)
            {
                throw new Exception("认证中心连接失败！");
            }

            // The parts are checked in a fixed order: public key, then info, then passport, and
            // the first bad part's ErrorMessage becomes the exception text.
            if (authToken.AuthPublicKey.IsBad || authToken.Info.IsBad || authToken.AuthPassport.IsBad)
            {
                if (authToken.AuthPublicKey.IsBad) throw new Exception(authToken.AuthPublicKey.ErrorMessage);
                if (authToken.Info.IsBad) throw new Exception(authToken.Info.ErrorMessage);
                if (authToken.AuthPassport.IsBad) throw new Exception(authToken.AuthPassport.ErrorMessage);
                throw new Exception("未知错误！");
            }

            // A token whose parts are all valid is still rejected unless its passport passes
            // IsLevel2.
            if (!Weldalio.Core.Auth.V1.AuthTokenExtension.IsLevel2(authToken.AuthPassport))
            {
                throw new Exception("该账号没有Level2权限");
            }
        }
    }
}
