using System.Collections.Generic;

namespace Product.B2B.ZalvoTroLogin
{
    /// <summary>
    /// The ZalvoTro edition's login box, which its instance factory makes and no file held: a fund
    /// account verified by the drawn code or a certificate, the pair most editions offer.
    /// </summary>
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>
        {
            new AccountListItem(AccountType.FundAccount, "资金账号"),
        };

        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>
        {
            new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
            new VerifyListItem(VerifyType.SSLEncryption, "SSL加密"),
        };

        public LoginBoxContentSpecial()
        {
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
