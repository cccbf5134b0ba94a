/*
 * Code-behind for this product's login box. The constructor loads the XAML, runs the base login
 * setup and tells BlazerService which language to use, based on the current UI language. The
 * agreement and privacy links open PDF addresses built from WebUrlConfig, and the forgot-account
 * link shows a contact message. The forgot-password link opens a reset window and reports its
 * outcome through CreateMessage, which builds every themed modal message box this control shows.
 */
using Base;
using Product.B2B.BaseControl;
using static Weldalio.UI.Theme;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Auth;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ZenveFen.NET.SDK;
using Weldalio.UI;
using CefSharp;
using Product.B2B.GaltaLia;

namespace Product.B2B.GaltaLiaLogin
{
    public partial class LoginBoxContentSpecial
    {
        /// <summary>
        /// The account list offers only the fund account, with the caption for trade account, and
        /// verification offers only the local auth code.
        /// </summary>
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>
        {
            new AccountListItem(AccountType.FundAccount, "交易账号")
        };

        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>
        {
            new VerifyListItem(VerifyType.LocalAuthCode,"验证码")
        };
        /// <summary>
        /// Login theme, also merged into each message window by CreateMessage so its brush keys
        /// resolve there.
        /// </summary>
        protected override ResourceDictionary ThemeResource { get; } = new ResourceDictionary()
        {
            Source = new Uri("pack://Application:,,,/Product.B2B;component/Special/GaltaLia/LoginBox/LoginTheme.xaml", UriKind.Absolute)
        };

        public LoginBoxContentSpecial()
        {
            InitializeComponent();
            InitLoginContent();
            VerifyCompleteControl.DataContext = VerifyModel;

            // Only zh_tw and en_us are mapped; any other language ID falls back to simplified
            // Chinese.
            BlazerService.Instance.Language = Weldalio.UI.Theme.Languages.CurrentLanguageID switch
            {
                "zh_tw" => Base.Language.ZhTw,
                "en_us" => Base.Language.EnUs,
                _ => Base.Language.ZhCn
            };

            // The trade-record entry is keyed by the enum name in lower case and takes a
            // culture-style code; for example, en_us gives "en".
            BlazerService.Instance.TradeRecordData[TransferDataType.Record.ToString().ToLower()] = Weldalio.UI.Theme.Languages.CurrentLanguageID switch
            {
                "zh_tw" => "zh-TW",
                "en_us" => "en",
                _ => "zh-CN"
            };
        }

        protected override void InitUserControls()
        {
            base.InitUserControls();
            SetOperationImgResource(LeftCarousel);
            L2LoginModel.L2LoginTypes = L2LoginTypes.直连登录ETF;
        }
        protected override void QuickLoginUseDefaultPassword()
        {
            // Acts only when Z, left Ctrl and left Shift are all held at the moment of the call;
            // it then fills a random password and logs in straight away.
            if (Keyboard.IsKeyDown(Key.Z) && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift))
            {
                InputRandomPassword();
                OnClickLoginButton(LoginTypes.Login);
            }
        }
        string UserAgreementUrl
        {
            get
            {
                string url = "Customer_Agreement_{0}.pdf";
                string param = WebUrlConfig.Instance.Agreement + url;
                // Only zh_tw gets the hk file and every other language gets zh; for en_us the
                // result is Agreement + "Customer_Agreement_zh.pdf".
                return Weldalio.UI.Theme.Languages.CurrentLanguageID != "zh_tw" ? string.Format(param, "zh") : string.Format(param, "hk");
            }
        }
        string PrivacyPolicyUrl
        {
            get
            {
                string url = "Pricacy_Policy_{0}.pdf";
                string param = WebUrlConfig.Instance.Policy + url;
                // Same rule as the agreement link, with the Policy prefix and the
                // Pricacy_Policy_{0}.pdf name.
                return Weldalio.UI.Theme.Languages.CurrentLanguageID != "zh_tw" ? string.Format(param, "zh") : string.Format(param, "hk");
            }
        }
        private void UserAgreement_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Utility.Instance.StartWebProcess(UserAgreementUrl);
            // Marking the event handled stops the mouse-down from reaching further handlers once
            // the browser has been launched.
            e.Handled = true;
        }

        private void PrivacyPolicy_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Utility.Instance.StartWebProcess(PrivacyPolicyUrl);
            e.Handled = true;
        }
        /// <summary>
        ///   忘记账号
        /// </summary>
        private void ForgetAccount_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var tag1 = TryFindResource("Product.PuLun.CallAgent") as string;
            var tag2 = TryFindResource("Product.PuLun.AgentNumber") as string;
            // Passing a short message switches CreateMessage to its centred two-line layout.
            CreateMessage(Window.GetWindow(this), tag1, tag2);
        }
        /// <summary>
        ///   重置密码
        /// </summary>
        private void ForgetPassword_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var resetWindow = new ResetPasswordWindow();
            // The reset window passes itself as the owner of any message, so results appear over
            // it rather than over the login box.
            resetWindow.HandleResetPassword += async (b, model) =>
            {
                var result = await BlazerService.Instance.ResetPassword(model.Account, model.Certificate, model.Email, model.Phone);
                // There are three outcomes. Ok shows the reply bytes as UTF-8 text, and any other
                // result parses the reply as an ErrorDetail and shows its message. No result at
                // all shows the service's last error, or the localized reset-failure text when
                // there is none.
                if (result != null)
                {
                    if (result.Result == OperationResult.Ok)
                    {
                        var message = result.ReplyData.ToStringUtf8();
                        CreateMessage(b, message);
                    }
                    else
                    {
                        var detail = ErrorDetail.Parser.ParseFrom(result.ReplyData);
                        var message = detail.ErrorMessage;
                        CreateMessage(b, message);
                    }
                }
                else
                {
                    var message = BlazerService.Instance.ErrorDetail?.ErrorMessage ?? TryFindResource("Product.PuLun.ResetFail") as string;
                    CreateMessage(b, message);
                }
            };
            // ShowDialog blocks until the reset window closes; the handler above may show messages
            // while it is still open.
            resetWindow.ShowDialog();
        }

        void CreateMessage(Window owner, string message, string shortMessage = null)
        {
            var messageWindow = new LoginMessageWindow(message, string.Empty, shortMessage)
            {
                Width = 400,
                MinHeight = 155,
                SizeToContent = SizeToContent.Height,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize
            };
            // The owner is set only if that window is loaded; otherwise the message window opens
            // without an owner.
            if (owner.IsLoaded) messageWindow.Owner = owner;
            if (shortMessage != null)
            {
                messageWindow.MessageTbk2.FontSize = 15;
                messageWindow.MessageTbk2.Opacity = 1.0;
                messageWindow.MessageTbk.TextAlignment = System.Windows.TextAlignment.Center;
                messageWindow.MessageTbk2.TextAlignment = System.Windows.TextAlignment.Center;
                messageWindow.MainDpn.Margin = new Thickness(0, 24, 0, 0);
            }
            messageWindow.SetForegroundKey(LoginBrushKeys.Foreground4);
            messageWindow.Padding = ThickNessHelper.zero;
            messageWindow.EnableDragging();
            // Gives the window this control's resources plus the login theme, so the brush keys
            // set below can be looked up.
            messageWindow.Resources = this.Resources;
            messageWindow.Resources.MergedDictionaries.Add(ThemeResource);
            messageWindow.SetBorderBrushKey(LoginBrushKeys.Foreground4);
            messageWindow.SetTitleContentByKey("Common.Tip");
            messageWindow.Image.Visibility = Visibility.Collapsed;
            // Caption-bar colours and the hiding of the minimise and maximise buttons are applied
            // once the window has loaded.
            messageWindow.Loaded += (o, e) =>
            {
                messageWindow.Activate();
                messageWindow.CaptionBar.Title.SetForegroundKey(LoginBrushKeys.Foreground4);
                messageWindow.CaptionBar.SetForegroundKey(LoginBrushKeys.Foreground4);
                messageWindow.CaptionBar.SetBackgroundKey(LoginBrushKeys.Background3);
                messageWindow.CaptionBar.SetBorderBrushKey(LoginBrushKeys.Background4);
                messageWindow.MinimizeButton.Visibility = Visibility.Collapsed;
                messageWindow.MaximizeButton.Visibility = Visibility.Collapsed;
            };
            var button = new BaseControl.OkButton("LoginBox.DialogOK");
            messageWindow.ButtonDpn.LastChildFill = false;
            messageWindow.ButtonDpn.AddChild(button, System.Windows.Controls.Dock.Right);
            // Setting DialogResult closes the modal window, which lets ShowDialog below return.
            button.Click += (sender, e) =>
            {
                messageWindow.DialogResult = true;
            };
            messageWindow.ShowDialog();
        }
    }
}
