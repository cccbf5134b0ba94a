/*
 * Login box for the test edition. It offers only the client-number account type and the two
 * verification options, and writes a startup log entry around each construction and setup step.
 * The order matters: the XAML must exist before InitLoginContent runs and before
 * VerifyCompleteControl gets VerifyModel as its DataContext.
 */
using Weldalio.Sdk;
using Product.B2B.BaseControl;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Product.B2B.VirtualTestLogin
{
    /// <summary>
    /// LoginBoxContentSpecial.xaml 的交互逻辑
    /// </summary>
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>
        {
            new AccountListItem(AccountType.ClientID,"客户号"),
        };

        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>
        {
            new VerifyListItem(VerifyType.LocalAuthCode,"验证码"),
            new VerifyListItem(VerifyType.SSLEncryption,"SSL加密")
        };

        public LoginBoxContentSpecial()
        {
            // Each step is bracketed by log entries, so a startup log that stops between two
            // entries shows which step did not finish.
            ProgramStartLogger.AddLog("LoginBoxContentSpecial start!");
            InitializeComponent();
            ProgramStartLogger.AddLog("after InitializeComponent!");
            InitLoginContent();
            ProgramStartLogger.AddLog("after InitLoginContent!");
            VerifyCompleteControl.DataContext = VerifyModel;
            ProgramStartLogger.AddLog("LoginBoxContentSpecial end!");
        }

        protected override void InitUserControls()
        {
            ProgramStartLogger.AddLog("InitUserControls start!");
            // Base setup runs first, and LeftCarousel is handed to SetOperationImgResource only
            // after it.
            base.InitUserControls();
            ProgramStartLogger.AddLog("before SetOperationImgResourcet!");
            SetOperationImgResource(LeftCarousel);
            ProgramStartLogger.AddLog("InitUserControls end!");
        }
    }
}
