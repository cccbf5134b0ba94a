/*
 * Login box for the JalbeRio edition: it offers one account type and one verify method, then wires
 * up the verify control and the carousel.
 */
using System.Collections.Generic;
using System.Windows;
using Weldalio.NanoApps;
using System.Windows.Controls;
using Newtonsoft.Json;
using Product.B2B;
using Product.B2B.BaseControl;

namespace Product.B2B.JalbeRioLogin
{
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        /// <summary>
        /// A single entry, so the only account type offered is the client ID.
        /// </summary>
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>
        {
            new AccountListItem(AccountType.ClientID,"客户号"),
        };

        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>
        {
                new VerifyListItem(VerifyType.LocalAuthCode,"验证码"),
        };

        /// <summary>
        /// InitializeComponent must run first, because it creates the XAML-named controls such as
        /// VerifyCompleteControl that the next steps use.
        /// </summary>
        public LoginBoxContentSpecial()
        {
            InitializeComponent();
            InitLoginContent();
            // Binding comes last, after InitLoginContent, so that the control is bound to the
            // VerifyModel set after login content setup.
            VerifyCompleteControl.DataContext = VerifyModel;
        }

        /// <summary>
        /// The base setup runs first and the carousel image resources are applied after it.
        /// </summary>
        protected override void InitUserControls()
        {
            base.InitUserControls();
            SetOperationImgResource(LeftCarousel);
        }
    }
}
