/*
 * Login box content for this edition. It supplies the account-type and verification choices and
 * wires XAML controls to their models in the constructor. When user controls are initialized, it
 * sets the carousel images, the branch data and the fast-link flag.
 */
using Weldalio.Sdk.ModuleModel;
using Product.B2B.BaseControl;
using System.Collections.Generic;

namespace Product.B2B.LantaZoLogin
{
    /// <summary>
    /// LoginBoxContentSpecial.xaml 的交互逻辑
    /// </summary>
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        /// <summary>
        /// Six account types, each paired with a Chinese label, in list order.
        /// </summary>
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>()
        {
            new AccountListItem(AccountType.ClientID,"客户号"),
            new AccountListItem(AccountType.FundAccount,"资金账号"),
            new AccountListItem(AccountType.SH_A,"上证A股"),
            new AccountListItem(AccountType.SZ_A,"深证A股"),
            new AccountListItem(AccountType.SH_B,"上证B股"),
            new AccountListItem(AccountType.SZ_B,"深证B股"),
        };

        /// <summary>
        /// Offers a single verification method, the local verification code.
        /// </summary>
        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>()
        {
             new VerifyListItem( VerifyType.LocalAuthCode, "验证码" ),
        };
        /// <summary>
        /// 初始化登录框
        /// </summary>
        public LoginBoxContentSpecial()
        {
            // Must come first, because it creates the XAML-named controls, such as
            // VerifyCompleteControl, that the following lines use.
            InitializeComponent();
            InitLoginContent();
            this.VerifyCompleteControl.DataContext = this.VerifyModel;
            // Sets the Level-2 login type to fund code for every box built by this constructor.
            this.L2LoginModel.L2LoginTypes = L2LoginTypes.FUND_CODE;
        }

        protected override void InitUserControls()
        {
            base.InitUserControls();
            SetOperationImgResource( this.LeftCarousel );
            InitAccountBranchSource();
            // Set after base.InitUserControls, so it replaces any value the base assigned.
            LoginModel.IsLinkFast = IsLinkFast.False;
        }

    }
}
