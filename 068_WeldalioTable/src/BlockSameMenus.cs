/*
 * Picks which context-menu configuration a block's security table loads. The favourites block, a
 * self-selected block and every other block each map to their own resource path, and the rest of
 * the menu behaviour comes from CommonQuoteMenus.
 */
using Weldalio.Table.Core;
using Weldalio.UI;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Table
{
    /// <summary>
    /// 板块证券表共同菜单。
    /// </summary>
    public class BlockSameMenus : CommonQuoteMenus
    {
        /// <summary>
        /// The block the menu was created for; GetConfigPath compares it on every call, so it alone
        /// decides which menu layout is used.
        /// </summary>
        private readonly Block _block;

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="block">板块。</param>
        public BlockSameMenus(Block block)
             : base(typeof(BlockSameMenus))
        {
            _block = block;
        }

        /// <summary>
        /// 获取配置表路径。
        /// </summary>
        /// <returns>配置表路径。</returns>
        public override string GetConfigPath()
        {
            // The favourites test runs first, so the favourites block gets its own menu even if
            // IsSelfBlock were also true for it.
            if (_block == Blocks.my_favourite)
            {
                return "Weldalio.Table.Modules.Quotation.Internal.UI.Configurations.ContextMenu.FavouriteMenuConfig.xml";
            }
            if (TableServiceProvider.Instance.SelfStockService.IsSelfBlock(_block))
            {
                return "Weldalio.Table.Modules.Quotation.Internal.UI.Configurations.ContextMenu.SelfBlockMenuConfig.xml";
            }
            return "Weldalio.Table.Modules.Quotation.Internal.UI.Configurations.ContextMenu.CommonMenuConfig.xml";
        }

    }
}
