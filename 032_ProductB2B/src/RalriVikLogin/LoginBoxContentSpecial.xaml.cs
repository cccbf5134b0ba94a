/*
 * Code-behind for the product's login box, setting which account and verification types its combo
 * boxes offer and wiring the verification controls to the shared verification model.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Weldalio.UI.Controls;

namespace Product.B2B.RalriVikLogin
{
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        /// <summary>
        /// Only one account type is offered.
        /// </summary>
        protected override List<AccountListItem> AccountComboxItems { get; } =
        [
            new(AccountType.FundAccount, "资金账号"),
        ];

        /// <summary>
        /// Two verification types; the first is also the one that makes the certificate button
        /// relevant.
        /// </summary>
        protected override List<VerifyListItem> VerifyComboxItems { get; } =
        [
            new(VerifyType.SSLEncryption, "SSL加密"),
            new(VerifyType.LocalAuthCode, "验证码")
        ];

        public LoginBoxContentSpecial()
        {
            // Must run first so the named controls used below exist.
            InitializeComponent();
            InitLoginContent();
            // VerifyModel is read only after InitLoginContent has run.
            VerifyCompleteControl.DataContext = VerifyModel;


            SSLCertificateManagementBtn.DataContext = VerifyModel;

            // The binding reads VerifyComboxSelectedItem from VerifyModel, and the converter gets
            // SSLEncryption as its parameter, so the button's visibility follows the chosen
            // verification type.
            SSLCertificateManagementBtn.SetBinding(
                UIElement.VisibilityProperty,
                new Binding("VerifyComboxSelectedItem")
                {
                    Converter = new VerifyTypeVisibilityConverter(),
                    ConverterParameter = VerifyType.SSLEncryption
                }
            );
        }

        protected override void InitUserControls()
        {
            base.InitUserControls();
            // Runs after the base setup so the carousel has been initialized before its image
            // resource is set.
            SetOperationImgResource(LeftCarousel);
        }
    }
}
