/*
 * Creates and caches quotation sub-pages by layout key. Two tables map keys to page types: a
 * standard one and a level-2 one. `CreateSubPage` returns the cached page if there is one.
 * Otherwise it picks a table, using `Helpers.IsHongKongLevel2` for the hongkong key and the
 * token's `IsLevel2ExHS` for every other key. It then builds the page by reflection with the key
 * as its only constructor argument and caches it. `SetSubPageTypes` can replace types for existing
 * keys, which affects only pages created later.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.NanoApps.LegacyPages
{
    public class QuoteSubPageFactory
    {
        /// <summary>
        /// Several keys share a type: INDEX and NewThreeBoardIndex both map to `ChinaIndexSubPage`,
        /// and NewThreeBoard and NewThreeBoardT both map to `NewThreeBoardSubPage`.
        /// </summary>
        private static Dictionary<string, Type> SubPageTypes { get; set; } = new Dictionary<string, Type>()
        {
            { QuotationLayoutKeys.SHSZ, typeof(ChinaMarketStockSubPage)},
            { QuotationLayoutKeys.INDEX, typeof(ChinaIndexSubPage)},
            { QuotationLayoutKeys.Fund, typeof(FundSubPage)},
            { QuotationLayoutKeys.IndexFuture, typeof(IndexFutureSubPage)},
            { QuotationLayoutKeys.hongkong, typeof(HongkongSubPage)},
            { QuotationLayoutKeys.global, typeof(GlobalIndexSubPage)},
            { QuotationLayoutKeys.USA, typeof(UsaStockSubPage)},
            { QuotationLayoutKeys.Block, typeof(BlockSubPage)},
            { QuotationLayoutKeys.UK, typeof(UKStockSubPage)},
            { QuotationLayoutKeys.YesterdayUpperBlock, typeof(YesterdayUpperPage)},
            { QuotationLayoutKeys.Exchange, typeof(ExchangeSubPage)},
            { QuotationLayoutKeys.GoldSpot, typeof(GoldFutureSubPage)},
            { QuotationLayoutKeys.Bonds, typeof(BondsSubPage)},
            { QuotationLayoutKeys.NewThreeBoard, typeof(NewThreeBoardSubPage)},
            { QuotationLayoutKeys.NewThreeBoardIndex, typeof(ChinaIndexSubPage)},
            { QuotationLayoutKeys.NewThreeBoardT, typeof(NewThreeBoardSubPage)},
            { QuotationLayoutKeys.NewQuotationOrMarketDefault, typeof(NewQuotationPage)},
            { QuotationLayoutKeys.FuturesIndex, typeof(FuturesIndexSubPage)},
            { QuotationLayoutKeys.OtcFund, typeof(OtcFundSubPage)},
            { QuotationLayoutKeys.REITs, typeof(REITsSubPage)},
            { QuotationLayoutKeys.HSGT, typeof(HongkongSubPage)},
            { QuotationPageKeys.USTM, typeof(BeiJingASubPage)},
			
        };

        /// <summary>
        /// Same keys as the standard table. Only SHSZ, Fund, hongkong, Bonds and REITs map to
        /// different types; HSGT stays `HongkongSubPage` in both.
        /// </summary>
        private static Dictionary<string, Type> L2SubPageTypes { get; } = new Dictionary<string, Type>()
        {
            { QuotationLayoutKeys.SHSZ, typeof(Level2ChinaMarketStockSubPage)},
            { QuotationLayoutKeys.INDEX, typeof(ChinaIndexSubPage)},
            { QuotationLayoutKeys.Fund, typeof(Level2FundSubPage)},
            { QuotationLayoutKeys.IndexFuture, typeof(IndexFutureSubPage)},
            { QuotationLayoutKeys.hongkong, typeof(HongkongSubPageL2)},
            { QuotationLayoutKeys.global, typeof(GlobalIndexSubPage)},
            { QuotationLayoutKeys.USA, typeof(UsaStockSubPage)},
            { QuotationLayoutKeys.Block, typeof(BlockSubPage)},
            { QuotationLayoutKeys.UK, typeof(UKStockSubPage)},
            { QuotationLayoutKeys.YesterdayUpperBlock, typeof(YesterdayUpperPage)},
            { QuotationLayoutKeys.Exchange, typeof(ExchangeSubPage)},
            { QuotationLayoutKeys.GoldSpot, typeof(GoldFutureSubPage)},
            { QuotationLayoutKeys.Bonds, typeof(Level2BondsSubPage)},
            { QuotationLayoutKeys.NewThreeBoard, typeof(NewThreeBoardSubPage)},
            { QuotationLayoutKeys.NewThreeBoardIndex, typeof(ChinaIndexSubPage)},
            { QuotationLayoutKeys.NewThreeBoardT, typeof(NewThreeBoardSubPage)},
            { QuotationLayoutKeys.NewQuotationOrMarketDefault, typeof(NewQuotationPage)},
            { QuotationLayoutKeys.FuturesIndex, typeof(FuturesIndexSubPage)},
            { QuotationLayoutKeys.OtcFund, typeof(OtcFundSubPage)},
            { QuotationLayoutKeys.REITs, typeof(Level2REITsSubPage)},
            { QuotationLayoutKeys.HSGT, typeof(HongkongSubPage)},
            { QuotationPageKeys.USTM, typeof(BeiJingASubPage)},
			
        };

        /// <summary>
        /// One page per key, regardless of which table built it.
        /// </summary>
        private static Dictionary<string, QuotationSubPage> PageCollections = new Dictionary<string, QuotationSubPage>();
        /// <summary>
        /// Returns the live cache, so callers' changes to it affect later lookups.
        /// </summary>
        public static Dictionary<string, QuotationSubPage> GetPages()
        {
            return PageCollections;
        }

        /// <summary>
        /// Removing a missing key does nothing. After a removal, the next `CreateSubPage` call for
        /// that key builds a fresh page.
        /// </summary>
        public static void RemoveSubPage(string Key)
        {
            PageCollections.Remove(Key);
        }

        public static QuotationSubPage CreateSubPage(string Key)
        {
            QuotationSubPage subpage;
            // A cached page is returned even if the level-2 status has changed since it was built.
            if (PageCollections.TryGetValue(Key, out subpage))
            {
                return subpage;
            }

            Type type;
            // Example: key REITs with `IsLevel2ExHS` true takes the level-2 table and yields
            // `Level2REITsSubPage`; with it false the result is `REITsSubPage`.
            if (Key == QuotationLayoutKeys.hongkong)
            {
                if ((Helpers.IsHongKongLevel2() ? L2SubPageTypes : SubPageTypes).TryGetValue(Key, out type))
                {
                    // The mapped type needs a constructor taking a single string; the key is
                    // passed to it.
                    var page = Activator.CreateInstance(type, new object[] { Key }) as QuotationSubPage;
                    // `Add` cannot hit a duplicate here, because the cache lookup above already
                    // missed for this key.
                    PageCollections.Add(Key, page);
                    return page;
                }
            }
            else if ((NewProtocol.CurrentToken.AuthPassport.IsLevel2ExHS() ? L2SubPageTypes : SubPageTypes).TryGetValue(Key, out type))
            {
                Logger.Info($"sub_page_type:【{type}】", true);
                var page = Activator.CreateInstance(type, new object[] { Key }) as QuotationSubPage;
                PageCollections.Add(Key, page);
                return page;
            }
            // Reached when the key is absent from the chosen table, including the hongkong key.
            throw new Exception("PageKey" + Key + " Not Found Error!!!");
        }

        /// <summary>
        /// Only keys already in the target table are replaced; new keys in `subPageTypes` are
        /// ignored.
        /// </summary>
        public static void SetSubPageTypes(Dictionary<string, Type> subPageTypes, bool isLevel2SubPage)
        {
            if (isLevel2SubPage)
            {
                foreach (var kv in subPageTypes)
                {
                    if (L2SubPageTypes.ContainsKey(kv.Key))
                    {
                        L2SubPageTypes[kv.Key] = kv.Value;
                    }
                }
            }
            else
            {
                foreach (var kv in subPageTypes)
                {
                    if (SubPageTypes.ContainsKey(kv.Key))
                    {
                        SubPageTypes[kv.Key] = kv.Value;
                    }
                }
            }
        }
    }
}
