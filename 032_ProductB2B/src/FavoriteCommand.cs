namespace Product.B2B
{
    /// <summary>
    /// 自选命令 FavoriteCommand的枚举
    /// </summary>
    public enum FavoriteCommand
    {
        /// <summary>
        /// 当前显示板块发生了变化
        /// </summary>
        BlockChanged,

        /// <summary>
        /// 写策略自选
        /// </summary>
        Strategy,

        /// <summary>
        /// 自选智能组合
        /// </summary>
        InterlligentGroup,

        /// <summary>
        /// 同时段买卖的自选股
        /// </summary>
        BlockSameCol,

        /// <summary>
        /// 根据大单统计中的header标签名自选同时段买卖,
        /// </summary>
        BlockSameColByTitle,

        /// <summary>
        /// 我的持仓
        /// </summary>
        MyPosition,

        /// <summary>
        /// 鼠标右键点击
        /// </summary>
        RightButtonClick,

        /// <summary>
        /// 自选区管理器中调用设置即板块管理器的自选股显示集
        /// </summary>
        ShowBlockManagerSet,

        /// <summary>
        /// 星空按钮点击
        /// </summary>
        StarsSkyButtonClick,
    }
}
