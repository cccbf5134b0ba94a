/*
 * Login panel that offers only the client-ID account type, with certificate-password or
 * verification-code checks. It ties the certificate-management button's visibility to the selected
 * verify type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Product.B2B.BaseControl;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.IO;
using Weldalio.Core.Protocols;

namespace Product.B2B.MelleTorLogin
{
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>()
        {
            new AccountListItem(AccountType.ClientID,"客户号")
        };
        /// <summary>
        /// The certificate option is listed first in the verify combo.
        /// </summary>
        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>()
        {
            new VerifyListItem(VerifyType.SSLEncryption,"证书密码"),
            new VerifyListItem(VerifyType.LocalAuthCode,"验证码")
        };

        /// <summary>
        /// InitializeComponent must run first so the named controls exist before InitLoginContent
        /// and the bindings touch them. VerifyModel is read only after InitLoginContent.
        /// </summary>
        public LoginBoxContentSpecial()
        {
            InitializeComponent();
            InitLoginContent();
            VerifyCompleteControl.DataContext = VerifyModel;
            //证书管理按钮加到验证码这
            SSLCertificateManagementBtn.DataContext = VerifyModel;
            // The button shares VerifyModel as its data context. Its visibility is converted from
            // VerifyComboxSelectedItem, with SSLEncryption passed as the converter parameter.
            SSLCertificateManagementBtn.SetBinding(UIElement.VisibilityProperty, new Binding() { 
                Path = new PropertyPath("VerifyComboxSelectedItem"),
                Converter = new VerifyTypeVisibilityConverter(),
                ConverterParameter = VerifyType.SSLEncryption
            });
        }
        protected override void InitUserControls()
        {
            base.InitUserControls();
            //初始化轮播
            SetOperationImgResource(LeftCarousel);
        }
    }
}
