/*
 * Chooses the sort strategy for a block and sort field by checking conditions in a fixed order,
 * and the first match wins. A historical-data strategy takes precedence when history is enabled, a
 * date is selected and the field is outside a small set. Convertible-bond blocks then choose only
 * between their two special strategies. Other blocks are checked for the local-securities field,
 * specific block kinds, market-mapped blocks, favourites, recent stocks, self blocks and limit
 * fields. Anything unmatched gets DefaultSortStrategy.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Table
{
    class SecuritySortStrategyFactory
    {
        #region 字段
        //可转债相关板块
        private static List<Block> ZZBonds = new List<Block>()
        {
            Blocks.kezhuan_bonds, Blocks.Delisting_Convertible_NewThreeBoard_Bonds, Blocks.newthreeboard_kezhuan_bonds
        };
        #endregion

        #region 方法
        public static ISecuritySortStrategy CreateStrategy(Block block, Field sortField, TableBusinessBase business)
        {
            // When the sort field is in this set, the historical strategy is skipped even if a
            // date is selected.
            HashSet<Field> notNeedRequestFields = new HashSet<Field>()
            {
                QuoteFields.zero, QuoteFields.security_name, QuoteFields.full_code,QuoteFields.LocalSecurities
            };
            if (business?.HistoricalDataProvider?.IsEnabled == true)
            {
                if (business.HistoricalDataProvider.SelectedDate.HasValue && !notNeedRequestFields.Contains(sortField))
                {
                    return new HistoricalDataSortStrategy(business.HistoricalDataProvider, business);
                }
            }

            // A bond block whose field is neither ZGIndustry nor a KeZhuanBondsSortStrategy field
            // skips every later check and gets DefaultSortStrategy. From here on sortField is
            // dereferenced, so it must not be null.
            if (ZZBonds.Contains(block))
            {
                //可转债用的特殊板块
                if (sortField.Equals(QuoteFields.ZGIndustry))
                {
                    return new ZGIndustrySortStrategy();
                }

                if (sortField is QuoteField && KeZhuanBondsSortStrategy.SurportedFields.Contains((QuoteField)sortField))
                {
                    return new KeZhuanBondsSortStrategy();
                }
            }
            else
            {
                // The LocalSecurities field is tested before any block check, so it takes
                // precedence over the HoldStock, local and market blocks.
                if (sortField.Equals(QuoteFields.LocalSecurities))
                {
                    return new LocalSecuritySortStrategy();
                }
                if (block == Blocks.HoldStock)
                {
                    return new HoldStockStrategy();
                }

                if (block == Blocks.local_securities)
                {
                    // ToList gives the strategy its own list of the business's local securities.
                    // On this path business must not be null.
                    return new LocalContractorSortStrategy()
                    {
                        ListLocalSecurities = business.LocalSecurities.ToList()
                    };
                }

                if (block == Blocks.china_hongkong_compare)
                {
                    return new ChinaHongKongCompareSortStrategy();
                }
                if (block == Blocks.industry_type)
                {
                    return new IndustryTypeSortStrategy();
                }
                // Market-mapped blocks are checked before my_favourite and my_recent, so a block
                // in BlockMarketMap reaches those branches only in an ETF table.
                if (business.TableFunction != TableFunction.ETF && TableFieldHelper.BlockMarketMap.ContainsKey(block))
                {
                    return new SecurityByMarketSortStrategy();
                }
                //自选股板块用的特殊排序策略
                if (block == Blocks.my_favourite)
                {
                    // The Hong Kong favourites table selects the HK list, and every other table
                    // function uses the stock list.
                    return new SelfStockSortStrategy(business.TableFunction == TableFunction.MyFavourite_HK
                        ? SelfStockType.HK
                        : SelfStockType.Stock); //港股自选股或普通自选股
                }
                else if (block == Blocks.my_recent)
                {
                    return new RecentStockSortStrategy();
                }
                //自选板块用的特殊排序策略
                else if (TableServiceProvider.Instance.SelfStockService.IsSelfBlock(block))
                {
                    return new SelfBlockOrStrategyBlockSortStrategy();
                }
                else if (LimitFieldSortStrategy.LimitFields.Contains(sortField))
                {
                    return new LimitFieldSortStrategy();
                }
            }

            return new DefaultSortStrategy();
        }
        #endregion
    }
}
