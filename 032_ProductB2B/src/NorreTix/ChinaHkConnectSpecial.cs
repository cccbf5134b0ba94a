/*
 * Builds the third-level tab bar for this product's Stock Connect panel. It registers eight
 * buttons, and each one raises BlockChanged for its own block. The two Shanghai and Shenzhen
 * directions are covered both ways, plus the ETF, fund and two top-10 turnover blocks.
 */
using BlockBarCommand = Weldalio.CompositeControl.BlockBarCommand;
using BlockThirdBar = Weldalio.CompositeControl.BlockThirdBar;
using Blocks = Weldalio.DataModel.Business.Blocks;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B.NorreTix;

internal class ChinaHkConnectSpecial : china_hk_connect
{
    protected override void MakePanelBarButton(BlockThirdBar PanleBar)
    {
        // Every mapping passes the same command and the same false flag, so the only thing that
        // differs between buttons is the block.
        PanleBar.AddButtonMapping("Product.ShanghaiStockExchange", BlockBarCommand.BlockChanged, Blocks.sh_through, false);
        PanleBar.AddButtonMapping("Product.ShenStockExchange", BlockBarCommand.BlockChanged, Blocks.sz_hk, false);
        PanleBar.AddButtonMapping("Product.HkExchangeShanghai", BlockBarCommand.BlockChanged, Blocks.hk_through, false);
        PanleBar.AddButtonMapping("Product.HkExchangeShen", BlockBarCommand.BlockChanged, Blocks.hk_sz, false);
        PanleBar.AddButtonMapping("Product.LGTETF", BlockBarCommand.BlockChanged, Blocks.LGTETF, false);
        PanleBar.AddButtonMapping("Product.LGTXTJJ", BlockBarCommand.BlockChanged, Blocks.LGTXTJJ, false);
        PanleBar.AddButtonMapping("Product.HGTTransVolTop10", BlockBarCommand.BlockChanged, Blocks.HGT_Trans_Vol_Top10, false);
        PanleBar.AddButtonMapping("Product.SGTTransVolTop10", BlockBarCommand.BlockChanged, Blocks.SGT_Trans_Vol_Top10, false);
        // The Shanghai key matches the first mapping, so that button is the one preselected.
        PanleBar.SetTargetWeldalioThirdTag("Product.ShanghaiStockExchange");
    }
}
