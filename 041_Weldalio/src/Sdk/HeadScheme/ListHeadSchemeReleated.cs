/*
 * Holds a fixed table that maps each listed quote board type to the display name shown for it.
 * Callers read a name by looking up a GridBoardTypes value in the static dictionary.
 */
using System.Collections.Generic;
using System.Dynamic;
using Weldalio.Core.Protocols;
using Weldalio.Core;


namespace Weldalio.Sdk.HeadScheme
{
    public static class ListHeadSchemeReleated
    {
        /// <summary>
        /// 行情板块名称
        /// </summary>
        public static Dictionary<GridBoardTypes, string> BoardNames { get; private set; } = new Dictionary<GridBoardTypes, string>
        {
             {GridBoardTypes.default_type, "沪深" },
             {GridBoardTypes.index_type, "指数" },
             {GridBoardTypes.hot_block_industry_type, "热点板块行业" },
             {GridBoardTypes.hot_block_stock_type, "热点板块个股" },
             {GridBoardTypes.hk_stock_type, "港股" },
             {GridBoardTypes.important_stock_type,"重要指数" },
             {GridBoardTypes.china_hongkong_compare_type ,"中港对比" },
             {GridBoardTypes.block_sameCol_type,"板块同列" },
             {GridBoardTypes.block_sameCol_ChinaMarkettype,"板块同列" },
             {GridBoardTypes.foreign_exchange_type ,"外汇" },
             {GridBoardTypes.new_three_board_type,"新三板" },
             {GridBoardTypes.shanghai_gold_type ,"上金所" },
             {GridBoardTypes.futures_stock_type ,"期货" },
             {GridBoardTypes.foreign_futures_type ,"外盘期货连续" },
             {GridBoardTypes.bonds_type ,"债券" },
             {GridBoardTypes.golbal_type ,"全球指数页" },
             {GridBoardTypes.recent_type ,"最近浏览" },
             {GridBoardTypes.american_type ,"美股" },
             {GridBoardTypes.index_futures ,"期指" },
             {GridBoardTypes.sh_sz_close_fund,"沪深封闭基金" },
             {GridBoardTypes.sh_sz_otc_fund ,"开放式基金" },
             {GridBoardTypes.sh_sz_reits ,"REITs" },
             {GridBoardTypes.MultipleContract ,"多品种同列" },
             {GridBoardTypes.london_gold_type ,"伦敦金" },
        };
    }

}
