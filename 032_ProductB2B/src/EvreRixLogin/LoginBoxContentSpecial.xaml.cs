/*
 * Login box for this edition: the account combo offers five account types with the client ID
 * first, and the verification combo offers a local auth code or SSL encryption. The constructor
 * builds the XAML content, runs the shared login setup and binds the verification control to
 * VerifyModel. InitUserControls adds the carousel image source after the base setup.
 */
using Product.B2B.BaseControl;
using System.Collections.Generic;

namespace Product.B2B.EvreRixLogin
{
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        /// <summary>
        /// Auto-property initializers run before any constructor body, including the base one, so
        /// both lists are already filled when the base setup reads them.
        /// </summary>
        protected override List<AccountListItem> AccountComboxItems { get; } =
            new List<AccountListItem>{
                new AccountListItem(AccountType.ClientID, "客户号"),
                new AccountListItem(AccountType.SH_A, "上证A股"),
                new AccountListItem(AccountType.SZ_A, "深证A股"),
                new AccountListItem(AccountType.SH_B, "上证B股"),
                new AccountListItem(AccountType.SZ_B, "深证B股")
            };

        protected override List<VerifyListItem> VerifyComboxItems { get; } =
            new List<VerifyListItem>{
                new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
                new VerifyListItem(VerifyType.SSLEncryption, "SSL加密"),
            };

        public LoginBoxContentSpecial()
        {
            // InitializeComponent loads the XAML content first, so the steps after it work on the
            // built control tree.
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
