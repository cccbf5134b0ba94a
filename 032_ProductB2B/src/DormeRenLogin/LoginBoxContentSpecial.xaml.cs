/*
 * Login box content for this product. It fixes the account and verification choices used by
 * LoginContentBase and wires the XAML controls to the shared VerifyModel. The constructor loads
 * the XAML before InitLoginContent and the bindings, since those steps use the named controls. The
 * certificate management button's visibility is bound to the selected verification type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Api.Quotes;
using System.Windows.Data;
using Product.B2B.BaseControl;
using Weldalio.Core.DataModel;
using Newtonsoft.Json.Linq;

namespace Product.B2B.DormeRenLogin
{
    /// <summary>
    /// LoginBoxContent.xaml 的交互逻辑
    /// </summary>
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        #region Views
        /// <summary>
        /// Only the fund account type is offered, so the account combo box has a single entry.
        /// </summary>
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>()
        {
            new AccountListItem(AccountType.FundAccount, "资金账号"),
        };
        /// <summary>
        /// Two verification options; SSLEncryption is also the converter parameter for the
        /// certificate button binding below.
        /// </summary>
        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>()
        {
            new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
            new VerifyListItem(VerifyType.SSLEncryption, "证书密码")
        };


        #endregion

        public LoginBoxContentSpecial()
        {
            // Creates the named XAML elements such as VerifyCompleteControl and
            // SSLCertificateManagementBtn; every later line in this constructor uses them.
            this.InitializeComponent();
            InitLoginContent();
            // 绑定数据
            this.VerifyCompleteControl.DataContext = this.VerifyModel;
            // The button needs VerifyModel as its DataContext because the binding path
            // VerifyComboxSelectedItem is resolved against it.
            this.SSLCertificateManagementBtn.DataContext = this.VerifyModel;
            // Visibility is computed by VerifyTypeVisibilityConverter from the selected
            // verification item, with SSLEncryption passed as the converter parameter.
            this.SSLCertificateManagementBtn.SetBinding(VisibilityProperty,
                           new Binding("VerifyComboxSelectedItem")
                           {
                               Converter = new VerifyTypeVisibilityConverter(),
                               ConverterParameter = VerifyType.SSLEncryption,
                           });
        }

        protected override void InitUserControls()
        {
            // Base initialization runs first, then the left carousel receives its operation
            // images.
            base.InitUserControls();

            SetOperationImgResource(LeftCarousel);
        }
    }
}
