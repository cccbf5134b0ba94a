/*
 * Modal service-agreement window for the account analysis feature, plus the static gate that
 * decides whether a broker account may use that feature. TryGetAccountAnalyzeAuth runs its checks
 * in order: the feature switch, the counter type, the in-progress flag, the server permission, and
 * then the agreement. It opens this window in agree mode when the agreement is missing. In agree
 * mode the buttons sign or refuse; in withdraw mode a confirmation dialog comes before unsigning.
 * Each closing branch sets DialogResult, which becomes ShowDialog's return value, and reports the
 * action through BratenorCenter.SendBratenor.
 */
using Jalsavan.Sdk;
using Flight.Sdk;
using Weldalio.UI;
using System.Windows;
using Weldalio.UI.StandardWindows;
using Weldalio.Sdk.FuturePro;
using Weldalio.Sdk.ModuleModel;
using static Weldalio.Sdk.NewProtocol;
using Flight.API;
using Weldalio.Sdk;
using Flight.Base;
using Flight.Company;
using System.Collections.Generic;
using System.Threading.Tasks;
using FlightState = Weldalio.Sdk.FuturePro.FlightState;
using CounterType = Flight.Base.CounterType;


namespace Weldalio.CompositeControl
{
    public partial class AccountAnalyzeAgreementWindow : TradeWindow
    {
        /// <summary>
        /// Confirmation dialog of the current withdraw attempt. Both of its button handlers read
        /// this field, so it is assigned before ShowDialog.
        /// </summary>
        private DialogWindow _dialogWindow;

        public AccountAnalyzeAgreementWindow(bool isAgree, Window ownerWindow) : base(true)
        {
            InitializeComponent();
            // When isAgree is true, Agree and Refuse are shown; when it is false, only the
            // withdraw button is shown.
            if (isAgree)
            {
                this.btnUnAgree.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.btnAgree.Visibility = System.Windows.Visibility.Collapsed;
                this.btnRefuse.Visibility = System.Windows.Visibility.Collapsed;
            }
            HideMaxAndMinBtn();
            this.Owner = ownerWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.SetTitleContent("服务协议");
        }

        private async void btnAgree_Click(object sender, RoutedEventArgs e)
        {
            var counter = CompanyCollection.GetCounter(TradeCallerManager.Main?.BrokerAccount);
            // The local "Agreement" flag is written only after the sign request completes, and
            // TryGetAccountAnalyzeAuth requires both this flag and the server flag.
            await AccountAnalyzeWebHelper.AccountAnalyzeSign(CurrentToken.Info.UserID, TradeCallerManager.Main?.BrokerAccount?.AccountID, counter?.OutCompanyID, counter?.OutCounterID);
            AccountAnalyzeConfig.Instance.SetValue("Agreement", "true");
            // Setting DialogResult closes the window, and in WPF it requires the window to have
            // been opened with ShowDialog.
            this.DialogResult = true;
            BratenorCenter.SendBratenor((int)BratenorMouldID.SettingInfo, FKeyInput.FKEY_INPUT_SYSTEM_SETTING, FMouseInput.FMOUSE_INPUT_UNKNOWED, "账户分析", "协议同意");
        }

        private void btnRefuse_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            BratenorCenter.SendBratenor((int)BratenorMouldID.SettingInfo, FKeyInput.FKEY_INPUT_SYSTEM_SETTING, FMouseInput.FMOUSE_INPUT_UNKNOWED, "账户分析", "协议拒绝");
        }

        private void btnUnAgree_Click(object sender, RoutedEventArgs e)
        {
            BratenorCenter.SendBratenor((int)BratenorMouldID.SettingInfo, FKeyInput.FKEY_INPUT_SYSTEM_SETTING, FMouseInput.FMOUSE_INPUT_UNKNOWED, "账户分析", "撤回同意");
            var modelDialog = new DialogWindowViewModel()
            {
                ContentText = "撤回同意后将无法提供账户分析服务",
                LeftButtonText = "继续使用",
                RightButtonText = "确定撤回",
                Title = "撤回同意"
            };
            // A new dialog and new handlers are created on each click. The left button keeps the
            // agreement and the right button withdraws it.
            _dialogWindow = new DialogWindow(DialogWindowType.OkCancel, modelDialog);
            _dialogWindow.Owner = (Window)WidgetExtension.GetOwnerWindow(this);
            _dialogWindow.OnLeftButtonClick += OnMessageOkClick;
            _dialogWindow.OnRightButtonClick += OnMessageCancelClick;
            _dialogWindow.ShowDialog();
        }

        /// <summary>
        /// Left button: keeps the agreement, closes only the confirmation dialog and leaves this
        /// window open.
        /// </summary>
        private void OnMessageOkClick()
        {
            _dialogWindow.DialogResult = StandardDialogResult.Ok;
            _dialogWindow.Close();
            BratenorCenter.SendBratenor((int)BratenorMouldID.SettingInfo, FKeyInput.FKEY_INPUT_SYSTEM_SETTING, FMouseInput.FMOUSE_INPUT_UNKNOWED, "账户分析", "撤回同意", "继续使用");
        }

        /// <summary>
        /// Right button: unsigns, closes this window with true, and for a logged-in account sets
        /// its CandleBSMarkSwitchs entry to false. It then raises OtherMarkInfoVisibleChange so
        /// listeners pick up the change.
        /// </summary>
        private async void OnMessageCancelClick()
        {
            _dialogWindow.DialogResult = StandardDialogResult.Cancel;
            _dialogWindow.Close();
            var counter = CompanyCollection.GetCounter(TradeCallerManager.Main?.BrokerAccount);
            await AccountAnalyzeWebHelper.AccountAnalyzeUnSign(CurrentToken.Info.UserID, TradeCallerManager.Main?.BrokerAccount?.AccountID, counter?.OutCompanyID, counter?.OutCounterID);
            this.DialogResult = true;
            if (FlightCache.flightState == FlightState.Logined)
            {
                var accountID = TradeCallerManager.Main?.BrokerAccount?.AccountID;
                if (!string.IsNullOrEmpty(accountID))
                {
                    ChartConfigManager.ChartShowConfig.CandleBSMarkSwitchs[accountID] = false;
                    ChartConfigManager.ExecuteEvent(ChartConfigEunm.OtherMarkInfoVisibleChange);
                }
            }
            BratenorCenter.SendBratenor((int)BratenorMouldID.SettingInfo, FKeyInput.FKEY_INPUT_SYSTEM_SETTING, FMouseInput.FMOUSE_INPUT_UNKNOWED, "账户分析", "撤回同意", "确定撤回");
        }

        /// <summary>
        /// 检查账户权限
        /// </summary>
        /// <param name="account"></param>
        /// <param name="ownerWindow"></param>
        /// <returns></returns>
        public async static Task<AccountAuth> TryGetAccountAnalyzeAuth(BrokerAccount account, Window ownerWindow, bool needSwitch = true)
        {
            //异步检查配置
            if (!await AccountAnalyzeWebHelper.HandleAccountAnalyzeSwitch(account, needSwitch))
            {
                // When the switch check fails, the method warns and returns null; every refusal
                // below also returns null.
                MessageTip.SetWarn("暂不支持账户分析功能", "详情请咨询所在开户期货公司");
                return null;
            }
            var counter = CompanyCollection.GetCounter(account);
            // Only these counter types support the feature.
            List<CounterType> effectiveCounter = new List<CounterType>() { CounterType.GoldStock, CounterType.MiniStock, CounterType.SimnowStock, CounterType.StdStock, CounterType.TTSimS};
            if (!effectiveCounter.Contains(counter.CounterType))
            {
                MessageTip.SetWarn("账户分析", "当前柜台暂不支持");
                return null;
            }
            //正在处理时，直接返回
            if (AccountAnalyzeManager.Instance.IsProcessing)
            {
                // A run already in progress returns null without showing any message.
                return null;
            }
            var userid = CurrentToken.Info.UserID;
            var accountid = account.AccountID;
            var auth = await AccountAnalyzeWebHelper.GetUserAuth(userid, accountid, counter?.OutCompanyID, counter?.OutCounterID);
            if (auth == null)
            {
                MessageTip.SetError("账户分析", "获取用户权限失败");
                return null;
            }
            // Accounts for which CompanyCollection.IsMoNi is true skip the agreement step.
            if (!CompanyCollection.IsMoNi(account))
            {
                var cacheAgreement = AccountAnalyzeConfig.Instance.GetValue("Agreement");
                // Both flags must hold. A server agreement of 1 without the cached "true" still
                // opens the window.
                if (auth.agreement != 1 || cacheAgreement != "true")
                {
                    var result = new AccountAnalyzeAgreementWindow(true, ownerWindow).ShowDialog();
                    // Only an explicit false stops here; in WPF, ShowDialog also returns false
                    // when a window closes without a result being set.
                    if (result == false)
                    {
                        //未同意协议，则无法使用账户分析
                        return null;
                    }
                }
            }
            // After agreement, the auth object fetched earlier is returned unchanged.
            return auth;
        }
    }
}
