/*
 * Builds the login box content for this build. Fixed lists of six account types and two
 * verification modes override the base lists, and an extra two-entry list of connection nodes
 * feeds a node picker that is bound in code. The constructor loads the XAML, runs the shared login
 * setup, wires the node picker, and finally gives the verification control the verification model
 * as its data context. InitUserControls adds the left carousel's image resources after the base
 * controls are set up.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Product.B2B.BaseControl;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Product.B2B.GarleVoLogin
{
    /// <summary>
    /// LoginBoxContent.xaml 的交互逻辑
    /// </summary>
    public partial class LoginBoxContentSpecial : LoginContentBase
    {
        protected override List<AccountListItem> AccountComboxItems { get; } = new List<AccountListItem>
        {
            new AccountListItem(AccountType.ClientID, "客户号"),
            new AccountListItem(AccountType.SH_A, "上证A股"),
            new AccountListItem(AccountType.SZ_A, "深证A股"),
            new AccountListItem(AccountType.SH_B, "上证B股"),
            new AccountListItem(AccountType.SZ_B, "深证B股"),
            new AccountListItem(AccountType.FUND, "基金账户"),
        };
        protected override List<VerifyListItem> VerifyComboxItems { get; } = new List<VerifyListItem>
        {
            new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
            new VerifyListItem(VerifyType.SSLEncryption, "SSL加密"),
        };
        protected List<YwlbListItem> YwlbComboxItems { get; } = new List<YwlbListItem>
        {
            new YwlbListItem(YWLBTypes.Putong, "上海节点"),
            new YwlbListItem(YWLBTypes.ShenZhen, "深圳节点")
        };
        public LoginBoxContentSpecial()
        {
            // This must run first, because the named controls used below are created by the XAML
            // load.
            InitializeComponent();
            this.InitLoginContent();
            InitYwlbBranchCombox();
            this.VerifyCompleteControl.DataContext = VerifyModel;
        }
        private void InitYwlbBranchCombox()
        {
            // This is a two-way binding to YWLBTypesSelectedValue on the picker's data context.
            // Its converter gets the node list itself as its ConverterParameter.
            Binding ywlb_binding = new Binding("YWLBTypesSelectedValue");
            ywlb_binding.Converter = new YwlbTypesSelectedConverter();
            ywlb_binding.Mode = BindingMode.TwoWay;
            ywlb_binding.ConverterParameter = YwlbComboxItems;
            this.YwlbBranchCombox.SetBinding(Selector.SelectedItemProperty, ywlb_binding);
            this.YwlbBranchCombox.ItemsSource = YwlbComboxItems;
        }
        protected override void InitUserControls()
        {
            base.InitUserControls();
            this.SetOperationImgResource(this.LeftCarousel);
        }
    }
}
