/*
 * Login box content for this product. It sets the account and verification choices for
 * LoginContentBase and points VerifyCompleteControl at the shared VerifyModel. The XAML has to be
 * loaded before InitLoginContent and the DataContext assignment.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Api.Quotes;
using Product.B2B.BaseControl;
using Weldalio.Core.DataModel;
using Newtonsoft.Json.Linq;

namespace Product.B2B.GaldaTiaLogin
{
    /// <summary>
    /// LoginBoxContent.xaml 的交互逻辑
    /// </summary>
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        #region Views
        /// <summary>
        /// Five account types: the fund account plus A-share and B-share accounts for the two
        /// listed exchanges.
        /// </summary>
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>()
        {
            new AccountListItem(AccountType.FundAccount, "资金账号"),
            new AccountListItem(AccountType.SH_A, "上证A股"),
            new AccountListItem(AccountType.SZ_A, "深证A股"),
            new AccountListItem(AccountType.SH_B, "上证B股"),
            new AccountListItem(AccountType.SZ_B, "深证B股"),
        };
        /// <summary>
        /// Three verification options: local code, dynamic token and SSL encryption.
        /// </summary>
        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>()
        {
            new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
            new VerifyListItem(VerifyType.DynamicToken, "动态口令"),
            new VerifyListItem(VerifyType.SSLEncryption, "SSL加密")
        };
        #endregion

        public LoginBoxContentSpecial()
        {
            // Creates the named XAML elements that InitLoginContent and the next line rely on.
            this.InitializeComponent();
            InitLoginContent();
            // VerifyCompleteControl binds against VerifyModel, so it needs VerifyModel as its
            // DataContext.
            this.VerifyCompleteControl.DataContext = this.VerifyModel;
        }

        protected override void InitUserControls()
        {
            // Base initialization first, then the left carousel receives its operation images.
            base.InitUserControls();

            SetOperationImgResource(LeftCarousel);
        }
    }
}
