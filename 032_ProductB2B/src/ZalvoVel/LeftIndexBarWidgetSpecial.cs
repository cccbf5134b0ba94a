/*
 * Gives the left index bar widget in this namespace its extended page list. It overrides the base
 * AllAddTitlePageList with a fixed array of twenty-one pairs, each joining a page name to a key
 * imported from ControlKeys.
 */
using Weldalio.NanoApps.LegacyPages;
using static Weldalio.NanoApps.LegacyPages.ControlKeys;

namespace Product.B2B.ZalvoVel;

/// <summary>
/// Inherits from LeftIndexBarWidget and overrides only its title page list.
/// </summary>
public class LeftIndexBarWidgetSpecial : LeftIndexBarWidget
{
    /// <summary>
    /// Starts with the twelve common entries: four TabNames.ChineseMarketPage names and eight
    /// "Product.Left." literals. Nine further entries use names prefixed only "Product." and are
    /// paired with Left_ control keys, giving twenty-one in array order. The array is created for
    /// each instance and the protected setter may replace it.
    /// </summary>
    protected override IndexTagInfo[] AllAddTitlePageList { get; set; } = new[]
    {
        new IndexTagInfo(TabNames.ChineseMarketPage.MarketView, Left_HSQJ),
        new IndexTagInfo(TabNames.ChineseMarketPage.MarketBlock, HSBK),
        new IndexTagInfo(TabNames.ChineseMarketPage.RankedStocks, GGPM),
        new IndexTagInfo(TabNames.ChineseMarketPage.SelfStock, SelfStock),
        new IndexTagInfo("Product.Left.IWG", Left_IWG),
        new IndexTagInfo("Product.Left.GGSD", Left_GGSD),
        new IndexTagInfo("Product.Left.HGSJ", Left_HGSJ),
        new IndexTagInfo("Product.Left.CJRL", Left_CJRL),
        new IndexTagInfo("Product.Left.SJZX", Left_SJZX),
        new IndexTagInfo("Product.Left.DZJY", Left_DZJY),
        new IndexTagInfo("Product.Left.LHB", Left_LHB),
        new IndexTagInfo("Product.Left.YBZX", Left_YBZX),
        new IndexTagInfo("Product.RDDP", Left_RDDP),
        new IndexTagInfo("Product.GGZJL", Left_GGZJL),
        new IndexTagInfo("Product.SJQD", Left_SJQD),
        new IndexTagInfo("Product.WZMM", Left_WZMM),
        new IndexTagInfo("Product.RZRQ", Left_RZRQ),
        new IndexTagInfo("Product.GZS", Left_GZS),
        new IndexTagInfo("Product.YJYG", Left_YJYG),
        new IndexTagInfo("Product.JJG", Left_JJG),
        new IndexTagInfo("Product.CPJG", Left_CPJG),
    };
}
