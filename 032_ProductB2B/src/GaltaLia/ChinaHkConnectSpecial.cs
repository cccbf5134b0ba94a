using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Product.B2B.GaltaLia
{
    /// <summary>
    /// Connect tab bar for this build: eight fixed blocks with Shanghai selected first.
    /// </summary>
    class ChinaHkConnectSpecial : china_hk_connect
    {
        protected override void MakePanelBarButton(BlockThirdBar PanleBar)
        {
            PanleBar.AddButtonMapping("Product.ShanghaiStockExchange", BlockBarCommand.Change, Blocks.sh_through, false, null);
            PanleBar.AddButtonMapping("Product.ShenStockExchange", BlockBarCommand.Change, Blocks.sz_hk, false, null);
            PanleBar.AddButtonMapping("Product.HkExchangeShanghai", BlockBarCommand.Change, Blocks.hk_through, false, null);
            PanleBar.AddButtonMapping("Product.HkExchangeShen", BlockBarCommand.Change, Blocks.hk_sz, false, null);
            PanleBar.AddButtonMapping("Product.LGTETF", BlockBarCommand.Change, Blocks.LGTETF, false, null);
            PanleBar.AddButtonMapping("Product.LGTXTJJ", BlockBarCommand.Change, Blocks.LGTXTJJ, false, null);
            PanleBar.AddButtonMapping("Product.HGTTransVolTop10", BlockBarCommand.Change, Blocks.HGT_Trans_Vol_Top10, false, null);
            PanleBar.AddButtonMapping("Product.SGTTransVolTop10", BlockBarCommand.Change, Blocks.SGT_Trans_Vol_Top10, false, null);

            // This tag must match one of the mapping keys above, otherwise no block starts
            // selected.
            PanleBar.SetTargetWeldalioThirdTag("Product.ShanghaiStockExchange");
        }
    }
}
