using Weldalio.Sdk.Controls;
using Weldalio.Core;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.NorreTix;

internal class ChinaHkConnectSpecial : china_hk_connect
{
    /// <summary>
    /// Maps each cross-border tab key to the block it opens; the final call picks the tab shown
    /// first.
    /// </summary>
    protected override void MakePanelBarButton(BlockThirdBar PanleBar)
    {
        PanleBar.AddButtonMapping("Product.ShanghaiStockExchange", BlockBarCommand.ChangeBlock, Blocks.sh_through, false, null);
        PanleBar.AddButtonMapping("Product.ShenStockExchange", BlockBarCommand.ChangeBlock, Blocks.sz_hk, false, null);
        PanleBar.AddButtonMapping("Product.HkExchangeShanghai", BlockBarCommand.ChangeBlock, Blocks.hk_through, false, null);
        PanleBar.AddButtonMapping("Product.HkExchangeShen", BlockBarCommand.ChangeBlock, Blocks.hk_sz, false, null);
        PanleBar.AddButtonMapping("Product.LGTETF", BlockBarCommand.ChangeBlock, Blocks.LGTETF, false, null);
        PanleBar.AddButtonMapping("Product.LGTXTJJ", BlockBarCommand.ChangeBlock, Blocks.LGTXTJJ, false, null);
        PanleBar.AddButtonMapping("Product.HGTTransVolTop10", BlockBarCommand.ChangeBlock, Blocks.HGT_Trans_Vol_Top10, false, null);
        PanleBar.AddButtonMapping("Product.SGTTransVolTop10", BlockBarCommand.ChangeBlock, Blocks.SGT_Trans_Vol_Top10, false, null);
        // This key has to match one of the mappings added above, or no tab is selected.
        PanleBar.SetTargetWeldalioThirdTag("Product.ShanghaiStockExchange");
    }
}
