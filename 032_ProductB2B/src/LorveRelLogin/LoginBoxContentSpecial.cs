/*
 * Builds login box content with one fund-account entry and two verification modes, wired to its
 * XAML part and to the shared setup in LoginContentBase.
 */
using System.Collections.Generic;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using Product.B2B.BaseControl;

namespace Product.B2B.LorveRelLogin
{
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        /// <summary>
        /// The single account entry has an empty label, so the account combo holds only the fund
        /// account type.
        /// </summary>
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>()
        {
            new AccountListItem(AccountType.FundAccount,""),

        };

        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>()
        {
            new VerifyListItem(VerifyType.Communication,"通讯密码"),
            new VerifyListItem(VerifyType.SSLEncryption,"SSL加密")
        };


        public LoginBoxContentSpecial()
        {
            // Runs first so that named XAML elements such as VerifyCompleteControl exist before
            // the later steps use them.
            InitializeComponent();
            InitLoginContent();
            VerifyCompleteControl.DataContext = VerifyModel;
        }

        protected override void InitUserControls()
        {
            // Base setup runs before the carousel images are set on LeftCarousel.
            base.InitUserControls();
            SetOperationImgResource(LeftCarousel);
        }
    }
}
