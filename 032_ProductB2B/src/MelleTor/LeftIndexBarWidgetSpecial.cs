/*
 * Gives the left index bar widget a fixed set of twelve tag entries by overriding
 * AllAddTitlePageList; all other behavior comes unchanged from LeftIndexBarWidget.
 */
using Weldalio.Sdk;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.MelleTor
{
    /// <summary>
    /// Adds no fields or methods of its own; the property override below is its only change to the
    /// base widget.
    /// </summary>
    public class LeftIndexBarWidgetSpecial : LeftIndexBarWidget
    {
        /// <summary>
        /// Each entry pairs a tab name with a ControlKeys value. The first four names are
        /// TabNames.ChineseMarketPage constants and the rest are literals ending in the key's
        /// suffix, as "Product.Left.IWG" with Left_IWG. Derived initializers run before the base
        /// constructor, so the base already sees this array during construction.
        /// </summary>
        protected override IndexTagInfo[] AllAddTitlePageList { get; set; } = new IndexTagInfo[]
        {
            new(
                TabNames.ChineseMarketPage.MarketView,
                ControlKeys.Left_HSQJ
            ),
            new(
                TabNames.ChineseMarketPage.MarketBlock,
                ControlKeys.HSBK
            ),
            new(
                TabNames.ChineseMarketPage.RankedStocks,
                ControlKeys.GGPM
            ),
            new(
                TabNames.ChineseMarketPage.SelfStock,
                ControlKeys.SelfStock
            ),
            new(
                "Product.Left.IWG",
                ControlKeys.Left_IWG
            ),
            new(
                "Product.Left.GGSD",
                ControlKeys.Left_GGSD
            ),
            new(
                "Product.Left.HGSJ",
                ControlKeys.Left_HGSJ
            ),
            new(
                "Product.Left.CJRL",
                ControlKeys.Left_CJRL
            ),
            new(
                "Product.Left.SJZX",
                ControlKeys.Left_SJZX
            ),
            new(
                "Product.Left.DZJY",
                ControlKeys.Left_DZJY
            ),
            new(
                "Product.Left.LHB",
                ControlKeys.Left_LHB
            ),
            new(
                "Product.Left.YBZX",
                ControlKeys.Left_YBZX
            ),
        };
    }
}
