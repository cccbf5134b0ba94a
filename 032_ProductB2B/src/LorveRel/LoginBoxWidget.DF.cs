/*
 * Limits the login box to one fund-account entry, labelled for ordinary or margin accounts,
 * verified by communication password and titled with the product name; the roll setting is not
 * overridden.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Weldalio.UI.Controls;
namespace Product.B2B.LorveRel
{
  class LoginBoxWidgetSpecial : LoginBoxWidget
  {
    public override AccountListItem[] AccountItemList { get; } =  
    {
      new AccountListItem(AccountType.FundAccount, "请输入普通/融资融券账号"),
      };

    public override VerifyListItem[] VerifyItemList { get; } =  
    {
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
