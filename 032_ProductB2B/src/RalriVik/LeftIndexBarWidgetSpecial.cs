/*
 * Defines a left index bar whose tag list is a fixed array of twelve entries, each pairing a page
 * identifier with a control key, in the order they are listed.
 */
using Weldalio.NanoApps.LegacyPages;
using static Weldalio.NanoApps.LegacyPages.TabNames;

namespace Product.B2B.RalriVik
{
    public class LeftIndexBarWidgetSpecial : LeftIndexBarWidget
    {
        /// <summary>
        /// Each instance gets its own array from this initializer, which runs before the
        /// constructor body; the setter lets the array be replaced later. The first four entries
        /// take page names from ChineseMarketPage, and the other eight use literal string keys.
        /// </summary>
        protected override IndexTagInfo[] AllAddTitlePageList
        {
            get;
            set;
        } = new IndexTagInfo[]
        {
                        new IndexTagInfo(ChineseMarketPage.MarketView,ControlKeys.Left_HSQJ),
                        new IndexTagInfo(ChineseMarketPage.MarketBlock, ControlKeys.HSBK),
                        new IndexTagInfo(ChineseMarketPage.RankedStocks, ControlKeys.GGPM),
                        new IndexTagInfo(ChineseMarketPage.SelfStock,ControlKeys.SelfStock),
                        new IndexTagInfo("Product.Left.IWG",ControlKeys.Left_IWG),
                        new IndexTagInfo("Product.Left.GGSD", ControlKeys.Left_GGSD),
                        new IndexTagInfo("Product.Left.HGSJ", ControlKeys.Left_HGSJ),
                        new IndexTagInfo("Product.Left.CJRL", ControlKeys.Left_CJRL),
                        new IndexTagInfo("Product.Left.SJZX", ControlKeys.Left_SJZX),
                        new IndexTagInfo("Product.Left.DZJY", ControlKeys.Left_DZJY),
                        new IndexTagInfo("Product.Left.LHB", ControlKeys.Left_LHB),
                        new IndexTagInfo("Product.Left.YBZX", ControlKeys.Left_YBZX)
        };
        /// <summary>
        /// Left empty because all setup comes from the property initializer above.
        /// </summary>
        public LeftIndexBarWidgetSpecial()
        {
        }
    }
}
