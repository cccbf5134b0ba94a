/*
 * Fixed string keys naming quotation layouts, one per market or board kind. Each is a get-only
 * property returning a literal, so callers cannot reassign them; the text matches the property
 * name except USA and UK, which return lowercase.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public static class QuotationLayoutKeys
    {
        public static string SHSZ
        {
            get { return "SHSZ"; }
        }

        public static string INDEX
        {
            get { return "INDEX"; }
        }

        public static string Fund
        {
            get { return "Fund"; }
        }

        public static string IndexFuture
        {
            get { return "IndexFuture"; }
        }

        /// <summary>
        /// hongkong and global are lowercase in both name and value.
        /// </summary>
        public static string hongkong
        {
            get { return "hongkong"; }
        }

        // globalindex 

        public static string global
        {
            get { return "global"; }
        }

        /// <summary>
        /// Returns "usa", not "USA", so ordinal comparisons against this key must use the lowercase
        /// form.
        /// </summary>
        public static string USA
        {
            get { return "usa"; }
        }

        public static string Block
        {
            get { return "Block"; }
        }

        /// <summary>
        /// Lowercase as well: "uk".
        /// </summary>
        public static string UK
        {
            get { return "uk"; }
        }

        public static string YesterdayUpperBlock
        {
            get { return "YesterdayUpperBlock"; }
        }

        public static string Exchange
        {
            get { return "Exchange"; }
        }

        public static string GoldSpot
        {
            get { return "GoldSpot"; } // 贵金属
        }

        public static string Bonds
        {
            get { return "Bonds"; }
        }

        public static string NewThreeBoard
        {
            get { return "NewThreeBoard"; }
        }

        public static string NewThreeBoardT
        {
            get { return "NewThreeBoardT"; }
        }

        public static string NewThreeBoardIndex
        {
            get { return "NewThreeBoardIndex"; }
        }

        public static string NewQuotationOrMarketDefault
        {
            get { return "NewQuotationOrMarketDefault"; }
        }

        public static string OtcFund
        {
            get { return "OtcFund"; }
        }

        public static string FuturesIndex
        {
            get { return "FuturesIndex"; }
        }

        /// <summary>
        /// FuturesIndex and FuturesIndexContract are distinct keys, though a prefix match on
        /// "FuturesIndex" would hit both.
        /// </summary>
        public static string FuturesIndexContract
        {
            get { return "FuturesIndexContract"; }
        }

        public static string LondonGold
        {
            get { return "LondonGold"; }
        }

        public static string REITs
        {
            get { return "REITs"; }
        }

        public static string HSGT
        {
            get { return "HSGT"; }
        }
    }
}
