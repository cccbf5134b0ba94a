/*
 * Adapts the legacy Hong Kong connect page for B2B by supplying its main grid and filling its tab
 * bar. The grid ranks Hong Kong connect stocks by rise percentage. The tab bar gets Shanghai and
 * Shenzhen connect tabs, then two Hong Kong-side tabs whose blocks depend on whether the user has
 * Hong Kong Level 2 quote rights. Trading-mechanism tabs and top-ten turnover tabs follow for each
 * route, and the Shanghai tab starts selected.
 */
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.CompositeControl;
using Weldalio.DataModel.Business;
using BlockBarCommand = Weldalio.CompositeControl.BlockBarCommand;

namespace Product.B2B
{
    /// <summary>
    /// 港股通。
    /// </summary>
    class china_hk_connect : Weldalio.NanoApps.LegacyPages.china_hk_connect
    {
        /// <summary>
        /// The base page decides when this runs; the override only picks the board, the sort field
        /// and the direction.
        /// </summary>
        protected override Widget InitHSGTTypeWidget()
        {
            // Sorting descending on rise percentage puts the biggest gainers first, so a stock up
            // 5% lists above one up 2%.
            return create_security_grid_by_collection_id(GridBoardTypes.HKTranStockRank,
                QuoteFields.rise_percentage, SortOrder.Descending);
        }
        /// <summary>
        /// Button order here is tab order. The tag passed to SetTargetWeldalioThirdTag at the end must
        /// match one of the tags added above.
        /// </summary>
        protected override void MakePanelBarButton(BlockThirdBar PanleBar)
        {
			//添加“港股通(沪)”
            PanleBar.AddButtonMapping("Product.ShanghaiStockExchange", BlockBarCommand.BlockChanged, Blocks.sh_through, false);
			//添加“港股通(深)”
            PanleBar.AddButtonMapping("Product.ShenStockExchange", BlockBarCommand.BlockChanged, Blocks.sz_hk, false);
			
			//判断行情权限
			if(Weldalio.Sdk.Helpers.IsHongKongLevel2())
			{
				// 添加“沪港通(港股)”人民币
                PanleBar.AddButtonMapping("Product.HkExchangeShanghai", BlockBarCommand.BlockChanged, Blocks.hk_through, false);
				// 添加“深港通(港股)”人民币
                PanleBar.AddButtonMapping("Product.HkExchangeShen", BlockBarCommand.BlockChanged, Blocks.hk_sz, false);
			}
			else
			{
				// 添加“沪港通(港股)”人民币
                PanleBar.AddButtonMapping("Product.HkExchangeShanghai", BlockBarCommand.BlockChanged, Blocks.qs_hk_through, false);
				// 添加“深港通(港股)”人民币
                PanleBar.AddButtonMapping("Product.HkExchangeShen", BlockBarCommand.BlockChanged, Blocks.qs_hk_sz, false);
			}
			// 添加“沪港通下港股通交易机制”tip
			PanleBar.AddButtonMapping("Product.HGTXTJJ", BlockBarCommand.BlockChanged, Blocks.HGTXTJJ, false);
			// 添加“深港通下港股通交易机制”tip
			PanleBar.AddButtonMapping("Product.SGTXTJJ", BlockBarCommand.BlockChanged, Blocks.SGTXTJJ, false);
			// 添加“沪港通下港股通十大成交”
			PanleBar.AddButtonMapping("Product.HGTTransVolTop10", BlockBarCommand.BlockChanged, Blocks.HGT_Trans_Vol_Top10, false);
			// 添加“深港通下港股通十大成交”
			PanleBar.AddButtonMapping("Product.SGTTransVolTop10", BlockBarCommand.BlockChanged, Blocks.SGT_Trans_Vol_Top10, false);

            // 设置默认第一个选中
            PanleBar.SetTargetWeldalioThirdTag("Product.ShanghaiStockExchange");
        }
    }
}
