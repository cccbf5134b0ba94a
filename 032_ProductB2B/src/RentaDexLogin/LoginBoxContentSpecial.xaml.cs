/*
 * Login panel for RentaDex with a single fund-account type and three verify options. The left
 * carousel is filled after the base controls initialize.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Product.B2B.BaseControl;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Forms;

namespace Product.B2B.RentaDexLogin
{
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        /// <summary>
        /// The account type gets an empty label.
        /// </summary>
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>()
        {
            new AccountListItem(AccountType.FundAccount,"")
        };
        /// <summary>
        /// Verification code is listed first, then communication password, then SSL encryption.
        /// </summary>
        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>() 
        {
            new VerifyListItem(VerifyType.LocalAuthCode,"验证码"),
            new VerifyListItem(VerifyType.Communication,"通讯密码"),
            new VerifyListItem(VerifyType.SSLEncryption,"SSL加密")
        };
        /// <summary>
        /// Unlike the MelleTor panel, only the verify control's data context is set, and no
        /// certificate-management button is bound.
        /// </summary>
        public LoginBoxContentSpecial()
        {
            InitializeComponent();
            InitLoginContent();
            VerifyCompleteControl.DataContext = VerifyModel;
        }
        protected override void InitUserControls()
        {
            base.InitUserControls();
            //初始化轮播
            SetOperationImgResource(LeftCarousel);
        }
    }
}
