/*
 * Offers a single fund-account login labelled for ordinary or margin accounts, lets the user
 * verify by a local code or a communication password, and titles the box with the product name.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Weldalio.UI.Controls;
namespace Product.B2B.TorlaRio
{
  class LoginBoxWidgetSpecial : LoginBoxWidget
  {
    public override AccountListItem[] AccountItemList { get; } =  
    {
      new AccountListItem(AccountType.FundAccount, "请输入普通/融资融券账号"),
      };

    public override VerifyListItem[] VerifyItemList { get; } =  
    {
      new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
      new VerifyListItem(VerifyType.Communication, "通讯密码"),
      };

    public override String Title
    {
      get
      {
        return ApplicationSpecial.ProductName;
      }
    }
  }
}
