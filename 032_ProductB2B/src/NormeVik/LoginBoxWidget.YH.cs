/*
 * Gives this build the fullest login box of the group: a client number, a fund account and four
 * exchange share accounts, four verification options, two trade business types, a fixed title
 * string and an 18-point title font.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
namespace Product.B2B.NormeVik
{
  class LoginBoxWidgetSpecial : LoginBoxWidget
  {
    public override AccountListItem[] AccountItemList { get; } =  
    {
      new AccountListItem(AccountType.ClientID, "客户号"),
      new AccountListItem(AccountType.FundAccount, "资金账号"),
      new AccountListItem(AccountType.SH_A, "上证A股"),
      new AccountListItem(AccountType.SZ_A, "深证A股"),
      new AccountListItem(AccountType.SH_B, "上证B股"),
      new AccountListItem(AccountType.SZ_B, "深圳B股"),
    };

    /// <summary>
    /// This list has four entries, so the user chooses a verification method, unlike the builds
    /// that list a single one.
    /// </summary>
    public override VerifyListItem[] VerifyItemList { get; } =
    {
      new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
      new VerifyListItem(VerifyType.SSLEncryption, "SSL加密"),
      new VerifyListItem(VerifyType.DynamicToken, "玖天卫士"),
      new VerifyListItem(VerifyType.UKey, "玖天优盾"),
    };
    /// <summary>
    /// Returns a new two-item list on every read, so a caller can change it without affecting later
    /// reads.
    /// </summary>
    public override  List<YWLBTypes> TradeYWLBTypes
    {
      get
      {
        return new List<YWLBTypes>() { YWLBTypes.Putong, YWLBTypes.Xinyong };
      }
    }
    protected override double TitleTextFontSize
    {
      get { return 18; }
    }
    public override String Title
    {
      get
      {
        return "双子星新一代行情交易终端";
      }
    }
  }
}
