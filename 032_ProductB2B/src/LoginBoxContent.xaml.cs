/*
 * Builds a login panel that supplies fixed account-type and verification-type choices to its base
 * class, then wires up its XAML-declared parts. The constructor builds the visual tree, runs the
 * base login setup and binds the verification control to the base VerifyModel. The
 * InitUserControls override adds carousel and branch setup after the base setup.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Product.B2B.BaseControl;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    /// <summary>
    /// LoginBoxContent.xaml 的交互逻辑
    /// </summary>
    public partial class LoginBoxContent : LoginContentBase
    {
        /// <summary>
        /// 账户下拉框数据源
        /// </summary>
        protected override List<AccountListItem> AccountComboxItems { get; } =
            new List<AccountListItem>
            {
                new AccountListItem( AccountType.ClientID, "客户号"),
                new AccountListItem( AccountType.FundAccount, "资金账号"),
                new AccountListItem( AccountType.SH_A, "上证A股"),
                new AccountListItem( AccountType.SZ_A, "深证A股"),
                new AccountListItem( AccountType.SH_B, "上证B股"),
                new AccountListItem( AccountType.SZ_B, "深证B股"),
                new AccountListItem( AccountType.FUND, "基金账户"),
            };
        /// <summary>
        /// Choices for the verification drop-down: four entries, each pairing a VerifyType with its
        /// display label.
        /// </summary>
        protected override List<VerifyListItem> VerifyComboxItems { get; } =
            new List<VerifyListItem>
            {
                new VerifyListItem(VerifyType.LocalAuthCode,"验证码"),
                new VerifyListItem(VerifyType.Communication,"通讯密码"),
                new VerifyListItem(VerifyType.DynamicToken,"动态口令"),
                new VerifyListItem(VerifyType.SSLEncryption,"SSL加密"),
            };

        public LoginBoxContent()
        {
            // Must run first, because it creates the XAML-named elements, such as
            // VerifyCompleteControl and LeftCarousel, that later lines use.
            InitializeComponent();
            InitLoginContent();
            VerifyCompleteControl.DataContext = VerifyModel;
        }
        protected override void InitUserControls()
        {
            // The base setup runs before this class's own steps, so base initialization is
            // complete before LeftCarousel and the branch source are set up here.
            base.InitUserControls();
            SetOperationImgResource(LeftCarousel);
            InitAccountBranchSource();
        }
    }
}
