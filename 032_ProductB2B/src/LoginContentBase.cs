using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Product.B2B.BaseControl;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Protocols;
using Weldalio.Core.Proxy;
using Weldalio.Sdk;
using Weldalio.Sdk.Abstractions;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    /// <summary>
    /// The sign-in screen that every edition's login box derives from. The edition's view holds the
    /// named controls (AccountCombox, AccountBranchCombox, UserNameTextBox, VerifyCompleteControl,
    /// process) and the lists of account kinds and verify methods; this class joins them to the
    /// login models and signs in through the auth centre. LoginSuccess is raised only when the auth
    /// centre has handed back a sound token and the data centre has started on it. A view whose box
    /// has a password field names it PasswordTextBox, and only there is a password asked for; a view
    /// without one (an account box and a verify control) signs in with the account and the verify
    /// method's code.
    /// </summary>
    public abstract class LoginContentBase : UserControl, ILoginable
    {
        private int signingIn;

        private readonly CancellationTokenSource loginCts = new CancellationTokenSource();

        /// <summary>The account kinds the edition offers, in the order shown.</summary>
        protected abstract List<AccountListItem> AccountComboxItems { get; }

        /// <summary>The verify methods the edition offers, in the order shown.</summary>
        protected abstract List<VerifyListItem> VerifyComboxItems { get; }

        /// <summary>An edition's own look, merged into the box's resources; none by default.</summary>
        protected virtual ResourceDictionary ThemeResource { get; } = null;

        protected LoginViewModel LoginModel { get; } = new LoginViewModel();

        protected VerifyViewModel VerifyModel { get; } = new VerifyViewModel();

        protected L2LoginViewModel L2LoginModel { get; } = new L2LoginViewModel();

        public string UserName => LoginModel.AccountText ?? string.Empty;

        public string Password => LoginModel.PasswordText ?? string.Empty;

        public event LoginOkHandler LoginSuccess;

        public bool IsCancelling() => loginCts.IsCancellationRequested;

        private ComboBox AccountComboxControl => FindName("AccountCombox") as ComboBox;

        private ComboBox BranchComboxControl => FindName("AccountBranchCombox") as ComboBox;

        private NewUserNameTextBox UserNameControl => FindName("UserNameTextBox") as NewUserNameTextBox;

        private LoadingProcess ProcessControl => FindName("process") as LoadingProcess;

        private bool HasPasswordBox => FindName("PasswordTextBox") is NewPasswordTextBox;

        /// <summary>
        /// Called by the edition's constructor once its view is made: reads the saved accounts, joins
        /// the view's controls to the models, lets the edition set up its own controls, then shows the
        /// last signed-in account.
        /// </summary>
        protected void InitLoginContent()
        {
            if (!(NewProtocol.UserRecordHistory is UserRecordHistoryB2B))
            {
                NewProtocol.UserRecordHistory = new UserRecordHistoryB2B();
            }
            AuthCenter.AuthAsync = AuthCenterB2BManager.Manager.AuthAsync;
            try
            {
                UserRecordStorage.ImportB2BUserRecord();
            }
            catch (Exception ex)
            {
                Logger.Warning(ex.Message);
            }
            if (ThemeResource != null)
            {
                Resources.MergedDictionaries.Add(ThemeResource);
            }
            DataContext = LoginModel;
            LoginModel.AccountComboxItemsSource = AccountComboxItems;
            LoginModel.AccountComboxSelectedItem = AccountComboxItems.FirstOrDefault();
            VerifyModel.AllVerifyTypeItems = VerifyComboxItems;
            BindControls();
            KeyDown += HandleKeyDown;
            InitUserControls();
            LoginBoxContent_RevertWindowValue(this, NewProtocol.UserRecordHistory.GetActiveUser() as UserRecordB2B);
        }

        private void BindControls()
        {
            if (AccountComboxControl is ComboBox accounts)
            {
                accounts.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(LoginViewModel.AccountComboxItemsSource)));
                accounts.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(LoginViewModel.AccountComboxSelectedItem)) { Mode = BindingMode.TwoWay });
                // A single fund account needs no choice: the box's hint names it instead.
                if (AccountComboxItems.Count == 1 && AccountComboxItems[0].type == AccountType.FundAccount)
                {
                    accounts.Visibility = Visibility.Collapsed;
                }
            }
            if (BranchComboxControl is ComboBox branches)
            {
                branches.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(LoginViewModel.BranchComboxItemsSource)));
                branches.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(LoginViewModel.BranchComboxSelectedItem)) { Mode = BindingMode.TwoWay });
                branches.SetBinding(VisibilityProperty, new Binding(nameof(LoginViewModel.BranchComboxVisibility)));
            }
            if (UserNameControl is NewUserNameTextBox userName)
            {
                userName.SetBinding(NewUserNameTextBox.TextProperty, new Binding(nameof(LoginViewModel.AccountText)) { Mode = BindingMode.TwoWay });
                userName.SetBinding(NewUserNameTextBox.EnabelPasswordModeProperty, new Binding(nameof(LoginViewModel.HiddenBoxChecked)));
                userName.SetBinding(NewUserNameTextBox.YWLBTypeProperty, new Binding(nameof(LoginViewModel.YWLBTypesSelectedValue)));
                userName.SetBinding(NewUserNameTextBox.InputBoxFocusProperty, new Binding(nameof(LoginViewModel.AccountInputBoxFocus)));
                userName.RevertWindowValue += LoginBoxContent_RevertWindowValue;
                userName.MarkContent = AccountMark(LoginModel.AccountComboxSelectedItem);
            }
            if (FindName("PasswordTextBox") is NewPasswordTextBox password)
            {
                password.SetBinding(NewPasswordTextBox.TextProperty, new Binding(nameof(LoginViewModel.PasswordText)) { Mode = BindingMode.TwoWay });
                password.SetBinding(NewPasswordTextBox.InputBoxFocusProperty, new Binding(nameof(LoginViewModel.PasswordInputBoxFocus)));
            }
            if (FindName("VerifyCompleteControl") is VerifyCompleteControl verify)
            {
                verify.SetBinding(VerifyCompleteControl.AllVerifyItemsProperty, new Binding(nameof(VerifyViewModel.AllVerifyTypeItems)));
                verify.SetBinding(VerifyCompleteControl.AccountTextProperty, new Binding(nameof(LoginViewModel.AccountText)) { Source = LoginModel });
            }
            if (FindName("HiddenCheckBox") is CheckBox hidden)
            {
                hidden.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(LoginViewModel.HiddenBoxChecked)) { Mode = BindingMode.TwoWay });
            }
            if (FindName("RememberCheckbox") is CheckBox remember)
            {
                remember.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(LoginViewModel.RememberBoxChecked)) { Mode = BindingMode.TwoWay });
            }
        }

        /// <summary>The edition's own set-up of its controls, after the common one.</summary>
        protected virtual void InitUserControls()
        {
            LoginModel.RememberBoxChecked = true;
        }

        /// <summary>Shows the login pictures of the operation settings in the view's picture strip.</summary>
        protected void SetOperationImgResource(Carousel carousel)
        {
            var pictures = B2BProduct.OperationInfoHelper?.Info?.LoginSubImage?.Data ?? new List<OperationInfoItem>();
            carousel?.SetItems(pictures.Select(it => (it.LocalPath, it.JumpUrl)));
        }

        /// <summary>
        /// Offers the branches that the trade client's settings list, the saved one selected; the
        /// list shows only when there are branches.
        /// </summary>
        protected void InitAccountBranchSource()
        {
            var branches = DeptManager.GetBranchInfos();
            LoginModel.BranchComboxItemsSource = branches;
            LoginModel.BranchComboxVisibility = branches.Any() ? Visibility.Visible : Visibility.Collapsed;
            LoginModel.BranchComboxSelectedItem = DeptManager.GetSelectedBranch(branches, NewProtocol.UserRecordHistory.GetActiveUser() as UserRecordB2B);
        }

        /// <summary>
        /// A business kind chosen: a radio button stands for its tag, else for its place among its
        /// siblings (normal, credit, option); the last account signed in for that kind is shown.
        /// </summary>
        protected virtual void YWLBTypesChanged(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radio)
            {
                if (radio.Tag is YWLBTypes tagged)
                {
                    LoginModel.YWLBTypesSelectedValue = tagged;
                }
                else if (radio.Parent is Panel panel)
                {
                    int index = panel.Children.OfType<RadioButton>().ToList().IndexOf(radio);
                    LoginModel.YWLBTypesSelectedValue = index == 1 ? YWLBTypes.Xinyong : index == 2 ? YWLBTypes.Qiquan : YWLBTypes.Putong;
                }
            }
            var record = NewProtocol.UserRecordHistory.FindUserhistoryRecord("", LoginModel.YWLBTypesSelectedValue) as UserRecordB2B;
            LoginBoxContent_RevertWindowValue(this, record);
        }

        /// <summary>
        /// Puts a saved account's values back in the box (a history entry picked, a business kind
        /// changed); no record clears the account and password.
        /// </summary>
        protected void LoginBoxContent_RevertWindowValue(object sender, UserRecordB2B record)
        {
            LoginModel.PasswordText = string.Empty;
            VerifyModel.VerifyControlTextValue = string.Empty;
            if (record == null)
            {
                LoginModel.AccountText = string.Empty;
                return;
            }
            var account = AccountComboxItems.FirstOrDefault(it => it.text == record.AccountTypes || it.ToString() == record.AccountTypes);
            if (account.text != null)
            {
                LoginModel.AccountComboxSelectedItem = account;
            }
            if (VerifyModel.VerifyComboxItemsSource?.FirstOrDefault(it => it.text == record.VerifyTypes || it.ToString() == record.VerifyTypes) is VerifyListItem verify
                && verify.text != null)
            {
                VerifyModel.VerifyComboxSelectedItem = verify;
            }
            LoginModel.HiddenBoxChecked = record.HiddenAccout;
            LoginModel.RememberBoxChecked = record.RememberAccout;
            LoginModel.AgreementChecked = record.AgreementChecked;
            LoginModel.AutoLoginPtjy = record.AutoLoginPtjy;
            LoginModel.AutoLoginRzrq = record.AutoLoginRzrq;
            if (record.RoutingTypes != TradeRoutingTypes.UnKnow)
            {
                LoginModel.RoutingTypesSelectedValue = record.RoutingTypes;
            }
            VerifyModel.SSLDefaultChecked = record.SSLEncryptionDefault;
            LoginModel.AccountText = record.RememberAccout ? record.InputedUserName : string.Empty;
            if (LoginModel.BranchComboxItemsSource != null)
            {
                LoginModel.BranchComboxSelectedItem = DeptManager.GetSelectedBranch(LoginModel.BranchComboxItemsSource, record);
            }
        }

        protected void AccountCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UserNameControl is NewUserNameTextBox userName && (sender as ComboBox)?.SelectedItem is AccountListItem item)
            {
                userName.MarkContent = AccountMark(item);
            }
        }

        private static string AccountMark(AccountListItem item)
        {
            return $"请输入{item}账号".Replace("账号账号", "账号").Replace("客户号账号", "客户号");
        }

        protected void RememberAccountCheckBox_Click(object sender, RoutedEventArgs e)
        {
            LoginModel.RememberBoxChecked = (sender as ToggleButton)?.IsChecked == true;
        }

        /// <summary>
        /// The machine's information that the sign-in reports (network card, program version, system), in a
        /// message over the login box.
        /// </summary>
        protected void HardwareBtnsClick(object sender, RoutedEventArgs e)
        {
            var text = "MAC: " + Utility.Instance.GetMacAddress("-") + "\n版本: " + Helpers.GetExeVersion() + "\n系统: " + Helpers.GetWindowsVersionName();
            Utility.Instance.ShowModalOKMessage(text, "确定", "硬件信息", Window.GetWindow(this), true);
        }

        /// <summary>The network settings (proxy, servers), in a window over the login box.</summary>
        protected void SettingBtnsClick(object sender, RoutedEventArgs e)
        {
            var window = new WeldalioWindow(false, false, false, false)
            {
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Width = 535,
                Height = 335,
            };
            window.SetTitleContentByKey("LoginBoxWidget.NetSetting");
            window.EnableDragging();
            var widget = ModuleHost.CreateWidget(WidgetKeys.NetworkSettings);
            if (widget is INetworkConfiguarable settings)
            {
                settings.Ok += (o, args) =>
                {
                    window.DialogResult = true;
                    NetworkManager.Current.CreateProxyProvider();
                    ProxyProvider.Current.HttpGlobalProxy();
                };
                settings.Cancel += (o, args) => window.DialogResult = false;
                settings.Owner = this;
            }
            window.Content = widget;
            window.ShowDialog();
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (string.IsNullOrEmpty(UserName) || (HasPasswordBox && string.IsNullOrEmpty(Password)))
                {
                    (Keyboard.FocusedElement as UIElement)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                else
                {
                    OnClickLoginButton(LoginTypes.HQAndWeituo);
                }
                e.Handled = true;
            }
            if (ProductEditionConfig.IsTestEdition)
            {
                QuickLoginUseDefaultPassword();
            }
        }

        /// <summary>A test edition's shortcut (Ctrl+Shift+Z): fill the test password and sign in.</summary>
        protected virtual void QuickLoginUseDefaultPassword()
        {
            if (Keyboard.IsKeyDown(Key.Z) && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift))
            {
                InputRandomPassword();
                OnClickLoginButton(LoginTypes.HQAndWeituo);
            }
        }

        /// <summary>Fills an empty password with the test one and the drawn code into its box.</summary>
        protected void InputRandomPassword()
        {
            if (string.IsNullOrWhiteSpace(LoginModel.PasswordText))
            {
                LoginModel.PasswordText = "123456";
            }
            if (VerifyModel.VerifyComboxSelectedItem.type == VerifyType.LocalAuthCode)
            {
                VerifyModel.VerifyControlTextValue = VerifyModel.TargetVerifyTextValue;
            }
        }

        /// <summary>
        /// Checks what was typed, then signs in through the auth centre; only a sound token on which
        /// the data centre starts raises LoginSuccess. One sign-in at a time.
        /// </summary>
        public async void OnClickLoginButton(LoginTypes type)
        {
            var record = CreateUserRecord(type);
            if (record == null || Interlocked.Exchange(ref signingIn, 1) != 0)
            {
                return;
            }
            try
            {
                ProcessControl?.Processing(new Dictionary<double, double> { { 270, 500 }, { 360, 60000 } });
                Cursor = Cursors.AppStarting;
                NewProtocol.UserName = record.InputedUserName;
                NewProtocol.Password = LoginModel.PasswordText;
                record.Helper = GetLoginInfo(type);
                AuthCenterB2BManager.Manager.Helper = record.Helper;
                AuthTokenV1 token = null;
                try
                {
                    token = await AuthCenter.AuthAsync(new AuthLoginTokenV1
                    {
                        Account = record.InputedUserName,
                        AccountToken = LoginModel.PasswordText,
                        LoginMode = Utility.Instance.GetRequestType(),
                    });
                }
                catch (Exception ex)
                {
                    Logger.Error("sign-in: " + ex.Message);
                }
                if (!IsSound(token, out int code, out string message))
                {
                    ShowError(code, message);
                    return;
                }
                NewProtocol.CurrentToken = token;
                NewProtocol.DataCenter.UserToken = token;
                record.Token = token;
                record.SavedPassword = record.IsPasswordSaved ? Convert.ToBase64String(Encoding.ASCII.GetBytes(LoginModel.PasswordText)) : string.Empty;
                UserRecordStorage.SaveB2BUserRecord(record);
                if (!await NewProtocol.DataCenter.TryStartAsync())
                {
                    ShowError(-100, "服务连接失败");
                    return;
                }
                ProcessControl?.Completed(0);
                LoginSuccess?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                Cursor = Cursors.Arrow;
                Interlocked.Exchange(ref signingIn, 0);
            }
        }

        private static bool IsSound(AuthTokenV1 token, out int code, out string message)
        {
            code = -100;
            message = "认证中心连接失败";
            if (token == null)
            {
                return false;
            }
            if (token.AuthPublicKey == null || token.Info == null || token.AuthPassport == null)
            {
                message = "未知错误";
                return false;
            }
            var bad = token.AuthPublicKey.IsBad ? (token.AuthPublicKey.ErrorCode, token.AuthPublicKey.ErrorMessage)
                : token.Info.IsBad ? (token.Info.ErrorCode, token.Info.ErrorMessage)
                : token.AuthPassport.IsBad ? (token.AuthPassport.ErrorCode, token.AuthPassport.ErrorMessage)
                : ((int, string)?)null;
            if (bad.HasValue)
            {
                (code, message) = bad.Value;
                return false;
            }
            return true;
        }

        /// <summary>The record of this sign-in, or null (with a message) while something is missing or wrong.</summary>
        private UserRecordB2B CreateUserRecord(LoginTypes type)
        {
            if (string.IsNullOrEmpty(UserName))
            {
                ShowMessage("请输入账号");
                LoginModel.SetAccountInputBoxFocus();
                return null;
            }
            if (HasPasswordBox && string.IsNullOrEmpty(Password))
            {
                ShowMessage("密码不能为空");
                LoginModel.SetPasswordInputBoxFocus();
                return null;
            }
            var verify = VerifyModel.VerifyComboxSelectedItem;
            string code = VerifyModel.VerifyControlTextValue ?? string.Empty;
            if (verify.type == VerifyType.SSLEncryption)
            {
                if (!VerifyModel.SSLDefaultChecked && code.Length < 6)
                {
                    ShowMessage("PIN码不能少于6位，请重新输入！");
                    VerifyModel.SetVerifyInputBoxFocus();
                    return null;
                }
            }
            else if (string.IsNullOrWhiteSpace(code))
            {
                ShowMessage($"{verify}不能为空");
                VerifyModel.SetVerifyInputBoxFocus();
                return null;
            }
            else if (verify.type == VerifyType.LocalAuthCode && code != VerifyModel.TargetVerifyTextValue)
            {
                ShowMessage("请输入正确验证码");
                VerifyModel.SetVerifyInputBoxFocus();
                return null;
            }
            return new UserRecordB2B(UserName, Password, LoginModel.RememberBoxChecked, false, false, string.Empty)
            {
                YWLBTypes = LoginModel.YWLBTypesSelectedValue,
                RoutingTypes = LoginModel.RoutingTypesSelectedValue,
                AccountTypes = LoginModel.AccountComboxSelectedItem.text ?? string.Empty,
                VerifyTypes = verify.text ?? string.Empty,
                YYBID = LoginModel.BranchComboxSelectedItem?.BranchId ?? string.Empty,
                YYBName = LoginModel.BranchComboxSelectedItem?.BranchName ?? string.Empty,
                HiddenAccout = LoginModel.HiddenBoxChecked,
                RememberAccout = LoginModel.RememberBoxChecked,
                AgreementChecked = LoginModel.AgreementChecked,
                SSLEncryptionDefault = VerifyModel.SSLDefaultChecked,
                AutoLoginPtjy = LoginModel.AutoLoginPtjy,
                AutoLoginRzrq = LoginModel.AutoLoginRzrq,
            };
        }

        /// <summary>What the trading sign-in sends besides the account and password.</summary>
        private WeituoHelper GetLoginInfo(LoginTypes type)
        {
            return new WeituoHelper
            {
                account = UserName,
                trade_pwd = Password,
                account_type = LoginModel.AccountComboxSelectedItem.type,
                LoginType = type,
                comm_type = VerifyModel.VerifyComboxSelectedItem.type,
                comm_pwd = VerifyModel.VerifyControlTextValue,
                default_pincode = VerifyModel.SSLDefaultChecked,
                ywlb = LoginModel.YWLBTypesSelectedValue,
                RoutingType = LoginModel.RoutingTypesSelectedValue,
                deptid = LoginModel.BranchComboxSelectedItem?.BranchId ?? string.Empty,
                deptname = LoginModel.BranchComboxSelectedItem?.BranchName ?? string.Empty,
                login_ptjy = LoginModel.AutoLoginPtjy,
                login_rzrq = LoginModel.AutoLoginRzrq,
                link_fast = LoginModel.IsLinkFast,
                IsMaskAccount = LoginModel.HiddenBoxChecked,
                EnableLevel2 = L2LoginModel.EnableLoginLevel2,
                Level2LoginType = L2LoginModel.L2LoginTypes,
            };
        }

        private void ShowMessage(string message)
        {
            MakeLoginWindow(message, "DrawingGroup.LoginError.Big", "Common.Tip").ShowDialog();
        }

        private void ShowError(int code, string message)
        {
            ProcessControl?.Reset();
            LoginModel.SetProcessReset();
            var window = MakeLoginWindow(message, "DrawingGroup.LoginError.Big", "LoginBoxWidget.LoginError.Title", showOk: false);
            window.TextSpn.Children.Add(new TextBlock { Text = $"错误码: 0x{code:X8}", Margin = new Thickness(0, 2, 0, 0) });
            window.ShowDialog();
        }

        public LoginMessageWindow MakeLoginWindow(string message, string picKey, string title, bool showOk = true, bool showCancel = false)
        {
            var window = new LoginMessageWindow(message, picKey, string.Empty)
            {
                MinWidth = 320,
                MinHeight = 155,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
            };
            if (Window.GetWindow(this) is Window owner && owner.IsLoaded)
            {
                window.Owner = owner;
            }
            window.EnableDragging();
            window.SetTitleContentByKey(title);
            window.ButtonDpn.LastChildFill = false;
            if (showCancel)
            {
                var cancel = new BaseControl.CancelButton("LoginBox.DialogCancel");
                window.ButtonDpn.AddChild(cancel, Dock.Right);
                cancel.Click += (sender, e) => window.DialogResult = false;
            }
            if (showOk)
            {
                var ok = new BaseControl.OkButton("LoginBox.DialogOK");
                window.ButtonDpn.AddChild(ok, Dock.Right);
                ok.Click += (sender, e) => window.DialogResult = true;
            }
            return window;
        }
    }
}
