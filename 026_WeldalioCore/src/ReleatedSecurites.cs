using a;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
    /// <summary>
    /// 相关证券
    /// </summary>
    public sealed class ReleatedSecurites
    {
        /// <summary>
        /// 上证指数
        /// </summary>
        public static readonly Security SHIndex = new Security(ConfigKeys.ShMarket(), ConfigKeys.ShIndexCode());

        /// <summary>
        /// 沪深300指数
        /// </summary>
        public static readonly Security HS300Index = new Security(ConfigKeys.SzMarket(), ConfigKeys.Hs300IndexCode());

        /// <summary>
        ///  深圳指数
        /// </summary>
        public static readonly Security SZIndex = new Security(ConfigKeys.SzMarket(), ConfigKeys.SzIndexCode());

        /// <summary>
        ///  深圳小市值指数
        /// </summary>
        public static readonly Security SZSmallMarket = new Security(ConfigKeys.SzMarket(), ConfigKeys.SzSmallMarketIndexCode());

        /// <summary>
        ///  深圳创业板指数
        /// </summary>
        public static readonly Security SZCYBMarket = new Security(ConfigKeys.SzMarket(), ConfigKeys.SzCybIndexCode());

        /// <summary>
        ///  美国指数
        /// </summary>
        public static readonly Security USAIndex = new Security(ConfigKeys.UsaMarket(), ConfigKeys.UsaIndexCode());

        /// <summary>
        ///  美国IXIC指数
        /// </summary>
        public static readonly Security USAIndexIXIC = new Security(ConfigKeys.UsaMarket(), ConfigKeys.UsaIxicIndexCode());

        /// <summary>
        ///  美国Spx指数
        /// </summary>
        public static readonly Security USAIndexSpx = new Security(ConfigKeys.UsaMarket(), ConfigKeys.UsaSpxIndexCode());

        /// <summary>
        ///  香港指数
        /// </summary>
        public static readonly Security HKIndex = new Security(ConfigKeys.HkMarket(), ConfigKeys.HkHsiIndexCode());

        /// <summary>
        ///  三板做市指数
        /// </summary>
        public static readonly Security ThreeBoardMakeMarketIndex = new Security(ConfigKeys.ThreeBoardMarket(), ConfigKeys.ThreeBoardMakeMarketIndexCode());

        /// <summary>
        ///  英国指数
        /// </summary>
        public static readonly Security UKMarketIndex = new Security(ConfigKeys.UsaMarket(), ConfigKeys.UkMarketIndexCode());

        /// <summary>
        /// 科创50指数
        /// </summary>
        public static readonly Security SHKC50Index = new Security(ConfigKeys.ShMarket(), ConfigKeys.ShKc50IndexCode());

        /// <summary>
        /// 上证老指数
        /// </summary>
        public static readonly Security SHOldIndex = new Security(ConfigKeys.ShMarket(), ConfigKeys.ShOldIndexCode());
    }
}
