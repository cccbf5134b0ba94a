/*
 * Adapts the shared login box for this build: a client number is the only account type, a local
 * verification code is the only check, the product name is the title, and an enabled horizontal
 * roll shows 100 by 100 images.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Weldalio.UI.Controls;
namespace Product.B2B.EvreRix
{
  class LoginBoxWidgetSpecial : LoginBoxWidget
  {
    /// <summary>
    /// The property initializer runs once, so every read returns the same one-element array
    /// instance.
    /// </summary>
    public override AccountListItem[] AccountItemList { get; } =  
    {
      new AccountListItem(AccountType.ClientID, "客户号"),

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
