/*
 * Login box content for ZalvoVel. The overridden lists hand LoginContentBase one fund-account
 * entry with an empty label and three verification choices: local auth code, communication
 * password and SSL encryption.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Product.B2B.ZalvoVelLogin
{
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>() { new AccountListItem(AccountType.FundAccount, "") };

        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>() {
            new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
            new VerifyListItem(VerifyType.Communication, "通讯密码"),
            new VerifyListItem(VerifyType.SSLEncryption, "SSL加密")
        };

        public LoginBoxContentSpecial()
        {
            // InitializeComponent runs first so that VerifyCompleteControl exists when its
            // DataContext is set below.
            InitializeComponent();
            InitLoginContent();
            VerifyCompleteControl.DataContext = VerifyModel;
        }

        protected override void InitUserControls()
        {
            base.InitUserControls();

            // Gives the left carousel this product's operation images after the base setup.
            SetOperationImgResource(LeftCarousel);

        }


    }
}
