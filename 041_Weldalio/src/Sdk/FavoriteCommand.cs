namespace Weldalio.Sdk
{
    /// <summary>
    /// 自选股页面相关命令
    /// </summary>
    public enum FavoriteCommand
    {
        /// <summary>
        /// 分组切换命令
        /// </summary>
        BlockChanged,
        /// <summary>
        /// 选股策略
        /// </summary>
        Strategy,
        /// <summary>
        /// 智能分组
        /// </summary>
        InterlligentGroup,
        /// <summary>
        /// 按概念匹配关系查看
        /// </summary>
        BlockSameCol,
        /// <summary>
        /// 按条件匹配关系查看股票（供表格条件选股右键菜单）
        /// </summary>
        BlockSameColByTitle,
        /// <summary>
        /// 我的持仓
        /// </summary>
        MyPosition,
        /// <summary>
        /// 右键菜单事件触发
        /// </summary>
        RightButtonClick,
        /// <summary>
        /// 打开板块设置（表格右键使用）
        /// </summary>
        ShowBlockManagerSet,
        /// <summary>
        /// The recent-stock page selects its tab's block again (after a header scheme change)
        /// </summary>
        SelectChanged,
        /// <summary>
        /// A block tag of the block bar was clicked (BlockStockBarModuleItem)
        /// </summary>
        Add,
        /// <summary>
        /// The favourites plug-in's name for the block switch
        /// </summary>
        ChangeBlock = BlockChanged,
    }
}
