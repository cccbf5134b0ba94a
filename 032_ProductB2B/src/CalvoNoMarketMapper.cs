/*
 * Holds the fixed table that classifies each line of a watch-list file by its leading prefix and
 * gives the market candidates for the code that follows. Each row pairs a literal prefix with an
 * anchored pattern. The list is built once as a static property and sorted by prefix length,
 * longest first; rows of equal length keep their written order because OrderByDescending is a
 * stable sort. CalvoNoWatchListParser walks the rows in this order for every non-blank line, stops
 * at the first pattern that matches, strips the prefix and files the rest under the row's pattern
 * string.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Product.B2B
{

    /// <summary>
    /// Only the static table lives here. The getter hands out the same List instance on every read,
    /// so any caller that adds, removes or reorders rows changes how every later line is matched.
    /// </summary>
    public class CalvoNoMarketMapper
    {
        /// <summary>
        /// One mapping row. MarketTxtInBRITEZA is the literal prefix removed from a line,
        /// MarketRegexPartern is the pattern that selects the row, and MatchedMarkets lists every
        /// market the remaining code may belong to.
        /// </summary>
        public class BritezaToJalsaVanMarketMap
        {
            /// <summary>
            /// The parser passes this value to the Regex constructor and replaces just its first
            /// occurrence, so it is read as a pattern rather than plain text; the line "31#00700"
            /// leaves the code "00700". Its length alone sets the row's place in the sorted table.
            /// </summary>
            public string MarketTxtInBRITEZA { get; set; }
            /// <summary>
            /// Every pattern starts with ^ and ends with \d*, which also accepts zero digits, so a
            /// line is selected as soon as it begins with the prefix, whatever follows. The parser
            /// uses this exact string as the key that groups codes and later finds the row again by
            /// string equality.
            /// </summary>
            public string MarketRegexPartern { get; set; }
            /// <summary>
            /// Rows 31#, 71#, 48# and 49# list the same three Hong Kong markets but stay separate
            /// groups, because grouping is by pattern.
            /// </summary>
            public List<Market> MatchedMarkets { get; set; }
        }
        /// <summary>
        /// The rows are kept longest prefix first and the parser takes the first whose pattern
        /// matches: "^1\d*" also matches a line that starts "102#", and "^2\d*" matches "27#", "28#"
        /// and "29#", so those "#" rows come before the single-digit rows.
        /// </summary>
        public static List<BritezaToJalsaVanMarketMap> BritezaToJalsavanMarketMaps { get; } = new List<BritezaToJalsaVanMarketMap>()
        {
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "0", MarketRegexPartern = "^0\\d*", MatchedMarkets = new List<Market>{ Markets.USZA, Markets.ShenzhenStockB, Markets.ShenzhenStockB , Markets.USZI, Markets.ShenzhenFund, Markets.ShanghaiFund, Markets.ShanghaiBond, Markets.ShenzhenBond } },
            // 1沪A、上证可转债、上证B、上证B、深证可转债、上证A股存托凭证SH689开头股票、上证封闭基金、上证基金、上证债券、深证债券
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "1", MarketRegexPartern = "^1\\d*", MatchedMarkets = new List<Market>{ Markets.USHA, Markets.USHT, Markets.ShanghaiStockB, Markets.ShanghaiBond , Markets.ShenzhenFund, Markets.ShanghaiFund, Markets.ShanghaiBond, Markets.ShenzhenBond } },
            // 2北交所股票 退市股
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "2", MarketRegexPartern = "^2\\d*", MatchedMarkets = new List<Market>{ Markets.USTM } },

            // 指数
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "27#", MarketRegexPartern = "^27#\\d*", MatchedMarkets = new List<Market>{ Markets.HongkongIndex } },
            // 31#港股
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "31#", MarketRegexPartern = "^31#\\d*", MatchedMarkets = new List<Market>{ Markets.HongkongStockG,Markets.HongkongStock,Markets.HongkongFund } },
            // 71#港股
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "71#", MarketRegexPartern = "^71#\\d*", MatchedMarkets = new List<Market>{ Markets.HongkongStockG,Markets.HongkongStock,Markets.HongkongFund } },
            // 48#港股主板
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "48#", MarketRegexPartern = "^48#\\d*", MatchedMarkets = new List<Market>{ Markets.HongkongStockG,Markets.HongkongStock,Markets.HongkongFund } },
            // 49#港股创业板
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "49#", MarketRegexPartern = "^49#\\d*", MatchedMarkets = new List<Market>{ Markets.HongkongStockG,Markets.HongkongStock,Markets.HongkongFund } },
            // 44#新三板（早期），注意：不包括北交所
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "44#", MarketRegexPartern = "^44#\\d*", MatchedMarkets = new List<Market>{  Markets.NewThreeBoardA, Markets.NewThreeBoardT, Markets.NewThreeBoardB, Markets.NewThreeBoardIndex } },
            // 47#中金金融期货
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "47#", MarketRegexPartern = "^47#\\d*", MatchedMarkets = new List<Market>{  Markets.IndexFuture } },
            // 30#-上期-商品
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "30#", MarketRegexPartern = "^30#\\d*", MatchedMarkets = new List<Market>{  Markets.ShangHaiFutures } },
            // 29#大商所-商品
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "29#", MarketRegexPartern = "^29#\\d*", MatchedMarkets = new List<Market>{  Markets.DaLianFutures } },
            // 28#郑商所-商品
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "28#", MarketRegexPartern = "^28#\\d*", MatchedMarkets = new List<Market>{  Markets.ZhengZhouFutures } },
            // 9#深证期权
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "9#", MarketRegexPartern = "^9#\\d*", MatchedMarkets = new List<Market>{  Markets.SHENFOption } },
            // 8#上证期权
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "8#", MarketRegexPartern = "^8#\\d*", MatchedMarkets = new List<Market>{  Markets.SHANGFOption } },
            // 微小盘
            new BritezaToJalsaVanMarketMap { MarketTxtInBRITEZA = "102#", MarketRegexPartern = "^102#\\d*", MatchedMarkets = new List<Market>{  Markets.USZI } },
        }.OrderByDescending(m => m.MarketTxtInBRITEZA.Length).ToList();
    }

}
