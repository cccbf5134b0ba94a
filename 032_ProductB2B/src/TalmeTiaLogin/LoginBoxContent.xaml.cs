/*
 * Builds the login box content for this build. Six account types and two verification modes
 * override the base lists, with SSL encryption listed before the local auth code. The constructor
 * loads the XAML, runs the shared login setup, and then gives the verification control the
 * verification model as its data context. InitUserControls runs the base setup before adding the
 * left carousel's image resources.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Product.B2B.BaseControl;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Product.B2B.TalmeTiaLogin
{
    /// <summary>
    /// LoginBoxContent.xaml 的交互逻辑
    /// </summary>
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>
        {
            new AccountListItem(AccountType.ClientID, "客户号"),
            new AccountListItem(AccountType.SH_A, "上证A股"),
            new AccountListItem(AccountType.SZ_A, "深证A股"),
            new AccountListItem(AccountType.SH_B, "上证B股"),
            new AccountListItem(AccountType.SZ_B, "深证B股"),
            new AccountListItem(AccountType.FUND, "基金账户"),
        };
        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>
        {
            new VerifyListItem(VerifyType.SSLEncryption, "SSL加密"),
            new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
        };
        public LoginBoxContentSpecial()
        {
            InitializeComponent();
            this.InitLoginContent();
            this.VerifyCompleteControl.DataContext = VerifyModel;
        }

        protected override void InitUserControls()
        {
            base.InitUserControls();
            this.SetOperationImgResource(this.LeftCarousel);
        }
    }
}
