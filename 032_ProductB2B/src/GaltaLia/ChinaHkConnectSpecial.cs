/*
 * Replaces the button bar of the mainland–Hong Kong connect page with eight buttons, each tying a
 * resource key to a BlockChanged command for one block, and makes the Shanghai button the initial
 * selection. ChinaMarketPageSpecial and HkPageSpecial both build this class as their connect page.
 */
using BlockBarCommand = Weldalio.CompositeControl.BlockBarCommand;
using BlockThirdBar = Weldalio.CompositeControl.BlockThirdBar;
using Blocks = Weldalio.DataModel.Business.Blocks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.NanoApps.LegacyPages;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Product.B2B.GaltaLia
{
    class ChinaHkConnectSpecial : china_hk_connect
    {
        protected override void MakePanelBarButton(BlockThirdBar PanleBar)
        {
            PanleBar.AddButtonMapping("Product.ShanghaiStockExchange", BlockBarCommand.BlockChanged, Blocks.sh_through, false);
            PanleBar.AddButtonMapping("Product.ShenStockExchange", BlockBarCommand.BlockChanged, Blocks.sz_hk, false);
            PanleBar.AddButtonMapping("Product.HkExchangeShanghai", BlockBarCommand.BlockChanged, Blocks.hk_through, false);
            PanleBar.AddButtonMapping("Product.HkExchangeShen", BlockBarCommand.BlockChanged, Blocks.hk_sz, false);
            PanleBar.AddButtonMapping("Product.LGTETF", BlockBarCommand.BlockChanged, Blocks.LGTETF, false);
            PanleBar.AddButtonMapping("Product.LGTXTJJ", BlockBarCommand.BlockChanged, Blocks.LGTXTJJ, false);
            PanleBar.AddButtonMapping("Product.HGTTransVolTop10", BlockBarCommand.BlockChanged, Blocks.HGT_Trans_Vol_Top10, false);
            PanleBar.AddButtonMapping("Product.SGTTransVolTop10", BlockBarCommand.BlockChanged, Blocks.SGT_Trans_Vol_Top10, false);

            // Selects the initial button by its key, so this string matches the key registered for
            // Blocks.sh_through above.
            PanleBar.SetTargetWeldalioThirdTag("Product.ShanghaiStockExchange");
        }
    }
}
