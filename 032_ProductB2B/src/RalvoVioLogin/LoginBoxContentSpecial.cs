/*
 * Login box for this edition. It supplies the account types (client number plus four A/B share
 * accounts) and two verification options to the base login content's combo boxes. The constructor
 * must build the XAML components before InitLoginContent runs. The verify control gets VerifyModel
 * as its DataContext last.
 */
using Weldalio.Sdk;
using Product.B2B.BaseControl;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Product.B2B.RalvoVioLogin
{
    /// <summary>
    /// LoginBoxContentSpecial.xaml 的交互逻辑
    /// </summary>
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>
        {
            new AccountListItem(AccountType.ClientID,"客户号"),
            new AccountListItem(AccountType.SH_A,"上证A股"),
            new AccountListItem(AccountType.SZ_A,"深证A股"),
            new AccountListItem(AccountType.SH_B,"上证B股"),
            new AccountListItem(AccountType.SZ_B,"深证B股")
        };

        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>
        {
            new VerifyListItem(VerifyType.LocalAuthCode,"验证码"),
            new VerifyListItem(VerifyType.SSLEncryption,"SSL加密")
        };

        public LoginBoxContentSpecial()
        {
            InitializeComponent();
            InitLoginContent();
            // VerifyCompleteControl is defined in the XAML, so this line needs InitializeComponent
            // to have run first.
            VerifyCompleteControl.DataContext = VerifyModel;
        }

        protected override void InitUserControls()
        {
            base.InitUserControls();
            // Runs after the base setup and hands the XAML's LeftCarousel to
            // SetOperationImgResource.
            SetOperationImgResource(LeftCarousel);
        }
    }
}
