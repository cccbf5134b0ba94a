/*
 * Holds the string keys, each beginning with "Product.", for the secondary futures pages. Because
 * they are const, callers compile the values in, so changing a value means rebuilding every
 * caller.
 */
namespace Weldalio.NanoApps.LegacyPages
{
    public sealed class FuturesSecondPageKey
    {
        public const string MultipleFuturePage = "Product.MultipleFuturePage";
        public const string FuturePageZLHY = "Product.FuturePageZLHY";
        public const string FutureIndustrtCategray = "Product.FutureIndustrtCategray";
        public const string Gold = "Product.Gold";
        public const string ShangFutures = "Product.ShangFutures";
        public const string DaShangFutures = "Product.DaShangFutures";
        public const string ZhengShangFutures = "Product.ZhengShangFutures";
        public const string ShanghaiEngery = "Product.ShanghaiEngery";
        public const string GuangZhouFutures = "Product.GuangZhouFutures";
        public const string NightFutures = "Product.NightFutures";
        public const string Foreign = "Product.Foreign";
    }
}
