/*
 * Sets configuration values for this product over the base ones: the trading-login features are
 * switched on, along with file integrity checking, a check interval, a QSID value and three
 * default favourite securities.
 */
using Weldalio.Core;
using System.Windows;

namespace Product.B2B.JalviRen
{
  internal class SpecialConfig : IConfig
  {
    #region 交易登陆框 相关
    public override string OldPragramName => "";

    public override bool EnableOperationServer => true;

    public override bool Enable_MulitTradeSupport => true;

    public override bool EnableSafetyNofificationCenter => true;

    public override bool EnableAnnouncement => true;
    #endregion

    public override bool EnableCheckFilesIntegrity => true;
    public override int AutoCheckInterval => 1000 * 30;

    public override string QSID => "40";

    public override Security[] FavouriteDefaltSecurity
    {
      get
      {
        // A new array is built on every read, so a caller that changes the result does not change
        // what later reads return.
        return new Security[] {
          new Security("USHI1A0001"),
          new Security("USZI399001"),
          new Security("USZI399006"),
        };
      }
    }
  }
}
