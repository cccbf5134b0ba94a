using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk;

public static partial class BidAskBoardMenuConfig
{
    /// <summary>
    /// 根据证券类型，获取其对应的盘口五档页面类型
    /// </summary>
    public static BidAskBoardPageType GetPageType(Weldalio.Core.Security security)
    {
        // The checks run in order and the first match wins, so option and Beijing bond checks take
        // priority over the market-group checks below.
        if (Weldalio.Core.Security.IsNullOrBad(security))
        {
            return BidAskBoardPageType.Collapsed;
        }

        // 期权
        if (security.Market.IsOption())
        {
            // Options get a board only if the trade side supports options and the market is a
            // financial option; otherwise the board is hidden.
            if (!trade_commands.instance.IsSupportOption || !security.Market.IsFinancialOption())
            {
                return BidAskBoardPageType.Collapsed;
            }

            return BidAskBoardPageType.Option;
        }

        // 北交所债券
        if (SecurityToBlock.instance.IsBeiJingBonds(security))
        {
            return BidAskBoardPageType.BJBonds;
        }

        // 沪深港通
        if (security.Market.IsOneOf(
              Weldalio.DataModel.Business.Markets.USKM,
              Weldalio.DataModel.Business.Markets.USKG,
              Weldalio.DataModel.Business.Markets.UZKM,
              Weldalio.DataModel.Business.Markets.USKT,
              Weldalio.DataModel.Business.Markets.UZKT)
        )
        {
            return BidAskBoardPageType.Hsgt;
        }

        // B股
        if (security.Market.IsOneOfStockB())
        {
            // B shares are hidden when the trade side does not support the B market.
            if (!trade_commands.instance.IsSupportMarketB)
            {
                return BidAskBoardPageType.Collapsed;
            }

            return BidAskBoardPageType.StockB;
        }

        // 沪深A股以及基金等，新三板，北交所，港股
        if (security.Market.IsOneOfShanghaiShenzhenStockA()
            || security.Market.IsOneOfFund()
            || security.Market.IsOneofBonds()
            || security.Market.IsOneOfNewThreeOrBeiJing()
            || (security.Market.IsOneOfHongkong() && security.Market != Weldalio.DataModel.Business.Markets.HongkongIndex))
        {
            return BidAskBoardPageType.Other;
        }

        // Any market not matched above shows no board.
        return BidAskBoardPageType.Collapsed;
    }
}
