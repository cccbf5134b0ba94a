/*
 * Sets configuration values for this product over the base ones: the trading-login features are
 * switched on, along with file integrity checking. It also sets a QSID value, four default
 * favourite securities and a bid/ask board menu with two item types removed.
 */
using Weldalio.Core;
using Weldalio.Sdk;

namespace Product.B2B.ValvoLin
{
  internal class SpecialConfig : IConfig
  {
    #region 交易登陆框 相关
    public override string OldPragramName => "";

    public override bool EnableOperationServer => true;

    public override bool Enable_MulitTradeSupport => true;

    public override bool EnableSafetyNofificationCenter => true;
    #endregion

    public override bool EnableCheckFilesIntegrity => true;

    public override string QSID => "87";

    public override Weldalio.Core.Security[] FavouriteDefaltSecurity
    {
      get
      {
        // A new array is built on every read, so a caller that changes the result does not affect
        // later reads.
        return new Weldalio.Core.Security[] {
          new Weldalio.Core.Security("USHI1A0001"),
          new Weldalio.Core.Security("USZI399001"),
          new Weldalio.Core.Security("USZI399006"),
          new Weldalio.Core.Security("USHA601696"),
        };
      }
    }

    public override void SetBidAskBoardConfig()
    {
      // Marks the contract billing and module quotation information item types as unsupported on
      // the bid/ask board menu.
      BidAskBoardMenuConfig.SetUnsupportMenuTypes(new BidAskBoardMenuItemType[] { BidAskBoardMenuItemType.ContractBilling, BidAskBoardMenuItemType.ModuleQuotationInformation });
    }
  }
}
