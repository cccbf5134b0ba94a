/*
 * Configures the login box with a client-number account, a locally generated verification code,
 * the product name as title, and an enabled horizontal picture roll of 100 by 100 images.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Weldalio.UI.Controls;

namespace Product.B2B.MelleTor
{
  class LoginBoxWidgetSpecial : LoginBoxWidget
  {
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

    /// <summary>
    /// Since the setting is rebuilt on every read, changing a returned instance has no lasting
    /// effect.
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
