/*
 * Adapts the login box for this build. The user can log in with a client number or one of four
 * exchange share accounts. A locally generated verification code is the only check, the product
 * name is the title, and an enabled horizontal roll shows 100 by 100 images.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Weldalio.UI.Controls;
namespace Product.B2B.ZalmeVo
{
  class LoginBoxWidgetSpecial : LoginBoxWidget
  {
    public override AccountListItem[] AccountItemList { get; } =  
    {
      new AccountListItem(AccountType.ClientID, "客户号"),
      new AccountListItem(AccountType.SH_A, "上证A股"),
      new AccountListItem(AccountType.SZ_A, "深证A股"),
      new AccountListItem(AccountType.SH_B, "上证B股"),
      new AccountListItem(AccountType.SZ_B, "深圳B股"),
    };

    public override VerifyListItem[] VerifyItemList { get; } =  
    {
      new VerifyListItem(VerifyType.LocalAuthCode, "验证码"),
    };

    public override String Title
    {
      get
      {
        return ApplicationSpecial.ProductName;
      }
    }

    /// <summary>
    /// The getter constructs a new setting each time, so modifying a returned object does not
    /// change what later reads see.
    /// </summary>
    public override RollPictureSetting RollSetting
    {
      get
      {
        return new RollPictureSetting
        {
          EnableRollPicture = true,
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
