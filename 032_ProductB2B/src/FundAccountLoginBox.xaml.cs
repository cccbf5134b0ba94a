using System.Collections.Generic;

namespace Product.B2B
{
    /// <summary>
    /// The login box of the editions whose instance factories make this shared one (CyriVio, DalteNo, JalviRen,
    /// LorroZa, QuameNo, SydeNo, TorbeVel, ZalvoTro, ZenriZo: each edition's LoginBoxContentSpecial is this box;
    /// CyraRio's, ZalmeVo's and TorlaRio's offer their older boxes' kinds): a fund account
    /// verified by the drawn code or a certificate, the pair most editions offer.
    /// </summary>
    public partial class FundAccountLoginBox : LoginContentBase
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

        public FundAccountLoginBox()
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
