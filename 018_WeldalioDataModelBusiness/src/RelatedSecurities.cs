/*
 * Holds a fixed set of market index securities, each parsed once from a code string by
 * Security.FromString and shared through a static read-only field.
 */
using Weldalio.Core;
namespace Weldalio.DataModel.Business
{
    /// <summary>
    /// All fields are set together when the class is first touched, so if any code fails to parse,
    /// every field becomes unreachable through a type initialization exception.
    /// </summary>
    public static class RelatedSecurities
    {
        public static readonly Security ShIndex = Security.FromString("USHI1A0001");//上证指数

        public static readonly Security HS300Index = Security.FromString("USZI399300");//沪深300

        public static readonly Security SZIndex = Security.FromString("USZI399001");//深圳成指

        public static readonly Security SzSmallMarket = Security.FromString("USZI399005");

        public static readonly Security SzCybMarket = Security.FromString("USZI399006");//创业板指

        public static readonly Security UsaIndex = Security.FromString("UFIIDJI");//道琼斯工业平均指数

        public static readonly Security UsaIndexIXIC = Security.FromString("UFIIIXIC");//纳斯达克综合指数

        public static readonly Security UsaIndexSpx = Security.FromString("UFIISPX");//标普500

        public static readonly Security HongkongIndex = Security.FromString("UHKIHSI");//恒生指数

        public static readonly Security ThreeBoardMakeMarketIndex = Security.FromString("USTI899002");//三板

        public static readonly Security UkMarketIndex = Security.FromString("UFIIFTSE");//英国金融时报指数FTSE100

        public static readonly Security ShKc50Index = Security.FromString("USHI1B0688");//科创50

        /// <summary>
        /// This uses a different code from ShIndex, so the two fields are distinct securities and
        /// cannot stand in for each other.
        /// </summary>
        public static readonly Security ShOldIndex = Security.FromString("USHI1C0003");//上证老指数
    }
}
