/*
 * Code-behind for this product's login box. The constructor loads the XAML, runs the base login
 * setup and binds the verify-complete control to VerifyModel. The class supplies the account-type
 * and verification-type choices for the two combo boxes. When the user controls are initialised,
 * it also applies the operation image resources to the left carousel.
 */
using Product.B2B.BaseControl;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Weldalio.UI.Controls;

namespace Product.B2B.ValvoLinLogin
{
  /// <summary>
  /// LoginBoxContentSpecial.xaml 的交互逻辑
  /// </summary>
  public partial class LoginBoxContentSpecial : LoginContentBase
  {
    public LoginBoxContentSpecial()
    {
      // InitializeComponent must run before the two lines below, because VerifyCompleteControl is
      // a named XAML element that this call creates.
      InitializeComponent();
      InitLoginContent();
      VerifyCompleteControl.DataContext = VerifyModel;
    }

   protected override List<AccountListItem> AccountComboxItems { get;} = new List<AccountListItem>()
    {
      new AccountListItem(AccountType.FundAccount ,"资金账号"),
      new AccountListItem(AccountType.SZ_A ,"深圳账户"),
      new AccountListItem(AccountType.SH_A ,"上海账户"),
      new AccountListItem(AccountType.SZ_B,"深圳B股"),
      new AccountListItem(AccountType.SH_B ,"上海B股"),
    };
    protected override List<VerifyListItem> VerifyComboxItems { get;} = new List<VerifyListItem>() {
      new VerifyListItem(VerifyType.SSLEncryption ,"SSL加密"),
      new VerifyListItem(VerifyType.Communication ,"通讯密码"),
      new VerifyListItem(VerifyType.DynamicToken ,"动态口令"),
    };

    protected override void InitUserControls()
    {
      base.InitUserControls();
      // The base setup runs first, and then LeftCarousel receives the operation images.
      this.SetOperationImgResource(LeftCarousel);
    }
  }
}
