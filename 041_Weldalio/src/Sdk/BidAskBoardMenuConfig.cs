using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Interfaces;

namespace Weldalio.Sdk;

/// <summary>
/// 盘口五档菜单配置
/// </summary>
public static class BidAskBoardMenuConfig
{
    /// <summary>
    /// Menu items per page type, in display order. SetConfig can replace any entry at runtime;
    /// Collapsed has no items.
    /// </summary>
    private static Dictionary<BidAskBoardPageType, List<BidAskBoardMenuItemType>> ConfigDictionary { get; } 
        = new Dictionary<BidAskBoardPageType, List<BidAskBoardMenuItemType>>
        {
            {BidAskBoardPageType.Other, new List<BidAskBoardMenuItemType>
                {
                    BidAskBoardMenuItemType.Quick,
                    BidAskBoardMenuItemType.Shijia,
                    BidAskBoardMenuItemType.PiLiang,
                    BidAskBoardMenuItemType.RongZi,
                    BidAskBoardMenuItemType.XingYong,
                    BidAskBoardMenuItemType.MaiQuan,
                    BidAskBoardMenuItemType.PuTong,
                    BidAskBoardMenuItemType.Confition,
                    BidAskBoardMenuItemType.CheDan,
                } },

            {BidAskBoardPageType.Option,new List<BidAskBoardMenuItemType>
                {
                    BidAskBoardMenuItemType.BDKCPC,
                    BidAskBoardMenuItemType.MRKCPC,
                    BidAskBoardMenuItemType.MCKCPC
                } },

            {BidAskBoardPageType.BJBonds,new List<BidAskBoardMenuItemType>
                {
                    BidAskBoardMenuItemType.Quick,
                }},

            {BidAskBoardPageType.Hsgt, new List<BidAskBoardMenuItemType>
                {
                    BidAskBoardMenuItemType.Quick,
                    BidAskBoardMenuItemType.Shijia,
                    BidAskBoardMenuItemType.PiLiang,
                    BidAskBoardMenuItemType.RongZi,
                    BidAskBoardMenuItemType.XingYong,
                    BidAskBoardMenuItemType.MaiQuan,
                    BidAskBoardMenuItemType.PuTong,
                    BidAskBoardMenuItemType.Confition,
                    BidAskBoardMenuItemType.CheDan,
                } },

            {BidAskBoardPageType.StockB, new List<BidAskBoardMenuItemType>
                {
                    BidAskBoardMenuItemType.Quick,
                    BidAskBoardMenuItemType.Shijia,
                    BidAskBoardMenuItemType.PiLiang,
                    BidAskBoardMenuItemType.RongZi,
                    BidAskBoardMenuItemType.XingYong,
                    BidAskBoardMenuItemType.MaiQuan,
                    BidAskBoardMenuItemType.PuTong,
                    BidAskBoardMenuItemType.Confition,
                    BidAskBoardMenuItemType.CheDan,
                }},

            {BidAskBoardPageType.Collapsed, new List<BidAskBoardMenuItemType>()}
        };
    /// <summary>
    /// Items removed from every page's menu when read, regardless of which page lists them.
    /// </summary>
    private static List<BidAskBoardMenuItemType> UnsupportMenuTypes { get; } = new List<BidAskBoardMenuItemType>();

    /// <summary>
    /// 盘口五档设置配置
    /// </summary>
    public static void SetConfig(BidAskBoardPageType type, List<BidAskBoardMenuItemType> menuTypes)
    {
        // A null list is stored as empty so GetConfig never has to deal with a null entry.
        ConfigDictionary[type] = menuTypes ?? new List<BidAskBoardMenuItemType>();
    }

    /// <summary>
    /// 获取盘口五档菜单配置
    /// </summary>
    public static List<BidAskBoardMenuItemType> GetConfig(BidAskBoardPageType type)
    {
        // Returns a fresh filtered copy, so callers may change the result without affecting the
        // stored configuration.
        if (ConfigDictionary.TryGetValue(type, out var list))
        {
            // 要过滤掉不支持的类型
            return list.Where(it => !UnsupportMenuTypes.Contains(it)).ToList();
        }

        // Page types with no entry get an empty menu instead of an exception.
        return new List<BidAskBoardMenuItemType>();
    }

    /// <summary>
    /// 设置不支持的菜单类型
    /// </summary>
    public static void SetUnsupportMenuTypes(params BidAskBoardMenuItemType[] menuTypes)
    {
        // Replaces rather than adds: each call fully defines the unsupported set, and calling with
        // no arguments clears it.
        UnsupportMenuTypes.Clear();
        UnsupportMenuTypes.AddRange(menuTypes);
    }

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
              Weldalio.Core.Markets.USKM,
              Weldalio.Core.Markets.USKG,
              Weldalio.Core.Markets.UZKM,
              Weldalio.Core.Markets.USKT,
              Weldalio.Core.Markets.UZKT)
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
            || (security.Market.IsOneOfHongkong() && security.Market != Weldalio.Core.Markets.HongkongIndex))
        {
            return BidAskBoardPageType.Other;
        }

        // Any market not matched above shows no board.
        return BidAskBoardPageType.Collapsed;
    }
}
