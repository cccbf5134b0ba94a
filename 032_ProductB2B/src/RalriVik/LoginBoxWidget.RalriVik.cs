/*
 * Configures the login box with five account types, where the ClientID entry carries the
 * fund-account label. It also sets a single local verification code, three trade business types,
 * the product name as title, and a picture roll that is turned off.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
namespace Product.B2B.RalriVik
{
  class LoginBoxWidgetSpecial : LoginBoxWidget
  {
    public override AccountListItem[] AccountItemList { get; } =  
    {
      new AccountListItem( AccountType.ClientID, "资金账号"),
      new AccountListItem( AccountType.SH_A, "上证A股"),
      new AccountListItem( AccountType.SZ_A, "深证A股"),
      new AccountListItem( AccountType.SH_B,"上证B股"),
      new AccountListItem( AccountType.SZ_B, "深圳B股"),
    };

    public override VerifyListItem[] VerifyItemList { get; } =  
    {
      new VerifyListItem( VerifyType.LocalAuthCode, "验证码"),
    };
    /// <summary>
    /// A new list is built on every read, with Qiquan added after the Putong and Xinyong types that
    /// the other builds also list.
    /// </summary>
    public override  List<YWLBTypes> TradeYWLBTypes
    {
      get
      {
        return new List<YWLBTypes>() { YWLBTypes.Putong, YWLBTypes.Xinyong,YWLBTypes.Qiquan };
      }
    }
    public override String Title
    {
      get
      {
        return ApplicationSpecial.ProductName;
      }
    }
    public override RollPictureSetting RollSetting
    {
      get
      {
        // EnableRollPicture is false here, so the roll does not run even though the size and
        // timing values match the builds that enable it.
        return new RollPictureSetting
        {
          EnableRollPicture = false,
          ImageHeight = 100,
          ImageWidth = 100,
          RollPictureInterval = 2,//2最流畅
          RollPictureContinue = 2,//速度才舒适
          RollType = ImgRollType.HorizontalHide
        };
      }
    }
  }
}
