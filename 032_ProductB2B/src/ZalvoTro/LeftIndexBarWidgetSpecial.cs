/*
 * Defines the title pages for this namespace's left index bar widget. It overrides the base list
 * with a fixed array of IndexTagInfo values, each pairing a page name with a ControlKeys constant.
 */
using Weldalio.NanoApps.LegacyPages;
using static Weldalio.NanoApps.LegacyPages.ControlKeys;

namespace Product.B2B.ZalvoTro;

/// <summary>
/// Keeps all LeftIndexBarWidget behaviour except the page list.
/// </summary>
public class LeftIndexBarWidgetSpecial : LeftIndexBarWidget
{
    /// <summary>
    /// Holds twelve pairs: TabNames.ChineseMarketPage supplies the first four names and
    /// "Product.Left." literals the other eight. Moving a line changes the position of that entry
    /// in the array.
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
    };
}
