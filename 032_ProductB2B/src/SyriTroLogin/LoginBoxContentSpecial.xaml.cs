/*
 * SyriTro login box: the account combo offers only a fund account, and the verification combo
 * offers a local auth code or SSL encryption. The constructor loads the XAML, runs the shared
 * login setup and binds the verification control to VerifyModel. InitUserControls adds the
 * carousel image after the base setup.
 */
using Product.B2B.BaseControl;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Product.B2B.SyriTroLogin
{
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        protected override List<AccountListItem> AccountComboxItems { get; } =
            new List<AccountListItem>{
                new AccountListItem(AccountType.FundAccount, "资金账号"),
            };

        protected override List<VerifyListItem> VerifyComboxItems { get; } =
            new List<VerifyListItem>{
                new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
                new VerifyListItem(VerifyType.SSLEncryption, "SSL加密"),
            };

        public LoginBoxContentSpecial()
        {
            InitializeComponent();
            InitLoginContent();
            //专属验证
            VerifyCompleteControl.DataContext = VerifyModel;
        }

        protected override void InitUserControls()
        {
            base.InitUserControls ();
            SetOperationImgResource(LeftCarousel);
        }
    }
}
