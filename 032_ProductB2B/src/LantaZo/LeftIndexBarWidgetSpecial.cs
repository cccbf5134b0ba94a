/*
 * Gives the left index bar widget a fixed set of twenty-one tag entries by overriding
 * AllAddTitlePageList; all other behavior comes unchanged from LeftIndexBarWidget.
 */
using Weldalio.Sdk;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.LantaZo;

/// <summary>
/// Adds no fields or methods of its own; the property override below is its only change to the base
/// widget.
/// </summary>
public class LeftIndexBarWidgetSpecial : LeftIndexBarWidget
{
    /// <summary>
    /// Each entry pairs a tab name with a ControlKeys value. The first four names are
    /// TabNames.ChineseMarketPage constants. The next eight literals read "Product.Left." plus the
    /// key's suffix, as "Product.Left.IWG" with Left_IWG. The last nine drop the "Left" segment, as
    /// "Product.RDDP" with Left_RDDP. No key appears twice. Derived initializers run before the
    /// base constructor, so the base already sees this array during construction.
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
        new(
            "Product.RDDP",
            ControlKeys.Left_RDDP
        ),
        new(
            "Product.GGZJL",
            ControlKeys.Left_GGZJL
        ),
        new(
            "Product.SJQD",
            ControlKeys.Left_SJQD
        ),
        new(
            "Product.WZMM",
            ControlKeys.Left_WZMM
        ),
        new(
            "Product.RZRQ",
            ControlKeys.Left_RZRQ
        ),
        new(
            "Product.GZS",
            ControlKeys.Left_GZS
        ),
        new(
            "Product.YJYG",
            ControlKeys.Left_YJYG
        ),
        new(
            "Product.JJG",
            ControlKeys.Left_JJG
        ),
        new(
            "Product.CPJG",
            ControlKeys.Left_CPJG
        ),
    };
}
