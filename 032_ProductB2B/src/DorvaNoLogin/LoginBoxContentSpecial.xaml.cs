/*
 * Code-behind for this product's login box, offering only fund-account login and either a local
 * verification code or SSL encryption, then binding the verify control to its model.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;

namespace Product.B2B.DorvaNoLogin
{
    public partial class LoginBoxContentSpecial
    {
        protected override List<AccountListItem> AccountComboxItems { get; } = new()
        {
            new AccountListItem(AccountType.FundAccount, "资金账号")
        };

        protected override List<VerifyListItem> VerifyComboxItems { get; } = new()
        {
            new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
            new VerifyListItem(VerifyType.SSLEncryption, "SSL加密")
        };

        public LoginBoxContentSpecial()
        {
            // Must come first: it loads the XAML and assigns named elements such as
            // VerifyCompleteControl.
            InitializeComponent();
            InitLoginContent();
            VerifyCompleteControl.DataContext = VerifyModel;
        }
        protected override void InitUserControls()
        {
            base.InitUserControls();
            SetOperationImgResource(LeftCarousel);
        }
    }
}
