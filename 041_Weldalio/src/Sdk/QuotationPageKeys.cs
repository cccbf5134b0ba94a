/*
 * Exposes a fixed set of string keys as static getter-only properties, each set once by its
 * initializer and never reassigned, so every caller reads the same values.
 */
namespace Weldalio.Sdk
{
    public static class QuotationPageKeys
    {
        public static string SHSZ { get; } = "SHSZ";

        public static string INDEX { get; } = "INDEX";

        public static string Fund { get; } = "Fund";

        public static string IndexFuture { get; } = "IndexFuture";

        /// <summary>
        /// HongKong, Global, USA and UK return lowercase text, unlike the other keys, whose values
        /// equal their property names; a case-sensitive comparison against "HongKong" would not
        /// match.
        /// </summary>
        public static string HongKong { get; } = "hongkong";

        public static string Global { get; } = "global";

        public static string USA { get; } = "usa";

        public static string Block { get; } = "Block";

        public static string UK { get; } = "uk";

        public static string YesterdayUpperBlock { get; } = "YesterdayUpperBlock";

        public static string Exchange { get; } = "Exchange";

        public static string GoldSpot { get; } = "GoldSpot";

        public static string Bonds { get; } = "Bonds";

        public static string NewThreeBoard { get; } = "NewThreeBoard";

        /// <summary>
        /// Because these values share the NewThreeBoard prefix, a prefix test for NewThreeBoard
        /// also matches NewThreeBoardT and NewThreeBoardIndex.
        /// </summary>
        public static string NewThreeBoardT { get; } = "NewThreeBoardT";

        public static string NewThreeBoardIndex { get; } = "NewThreeBoardIndex";

        public static string NewQuotationOrMarketDefault { get; } = "NewQuotationOrMarketDefault";

        public static string OtcFund { get; } = "OtcFund";

        public static string FuturesIndex { get; } = "FuturesIndex";

        public static string FuturesIndexContract { get; } = "FuturesIndexContract";

        public static string LondonGold { get; } = "LondonGold";

        public static string REITs { get; } = "REITs";

        public static string HSGT { get; } = "HSGT";

        public static string USTM { get; } = "USTM";
    }
}
