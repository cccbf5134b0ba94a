/*
 * Holds, per order-book page type, the ordered list of menu items to show, plus one global list of
 * item types to hide. Reads go through GetConfig, which filters out hidden types at call time, so
 * SetUnsupportMenuTypes affects every page, including lists replaced later with SetConfig. All
 * state is static and shared by the whole process.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Interfaces;

namespace Weldalio.Sdk;

/// <summary>
/// 盘口五档菜单配置
/// </summary>
public static partial class BidAskBoardMenuConfig
{
    /// <summary>
    /// Other, Hsgt and StockB start with the same nine items, each in its own list; Option has
    /// three, BJBonds only Quick, and Collapsed an empty list so it shows no menu. The list order
    /// is the order GetConfig returns.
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
    /// Starts empty, so nothing is filtered until SetUnsupportMenuTypes is called.
    /// </summary>
    private static List<BidAskBoardMenuItemType> UnsupportMenuTypes { get; } = new List<BidAskBoardMenuItemType>();

    /// <summary>
    /// 盘口五档设置配置
    /// </summary>
    public static void SetConfig(BidAskBoardPageType type, List<BidAskBoardMenuItemType> menuTypes)
    {
        // Stores the caller's list itself, not a copy, so later edits to that list change the
        // stored config; null becomes an empty list so GetConfig never meets null.
        ConfigDictionary[type] = menuTypes ?? new List<BidAskBoardMenuItemType>();
    }

    /// <summary>
    /// 获取盘口五档菜单配置
    /// </summary>
    public static List<BidAskBoardMenuItemType> GetConfig(BidAskBoardPageType type)
    {
        // Returns a new list on each call, so callers may change it freely; a page type with no
        // entry gives an empty list. Example: with Quick hidden, BJBonds yields an empty list and
        // Other yields eight items.
        if (ConfigDictionary.TryGetValue(type, out var list))
        {
            // 要过滤掉不支持的类型
            return list.Where(it => !UnsupportMenuTypes.Contains(it)).ToList();
        }

        return new List<BidAskBoardMenuItemType>();
    }

    /// <summary>
    /// 设置不支持的菜单类型
    /// </summary>
    public static void SetUnsupportMenuTypes(params BidAskBoardMenuItemType[] menuTypes)
    {
        // Replaces rather than adds: each call discards earlier entries, and a call with no
        // arguments shows every item again.
        UnsupportMenuTypes.Clear();
        UnsupportMenuTypes.AddRange(menuTypes);
    }
}
