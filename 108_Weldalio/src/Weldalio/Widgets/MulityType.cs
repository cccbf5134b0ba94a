namespace Weldalio.Widgets
{
    /// <summary>
    /// 多股主窗口：股票类图元按钮类型
    /// </summary>
    public enum MulityType
    {
        /// <summary>
        /// 上个股
        /// </summary>
        SecurityCast = 0,

        /// <summary>
        /// 添加
        /// </summary>
        Add = 1,

        /// <summary>
        /// 减少
        /// </summary>
        Reduce = 2,

        /// <summary>
        /// 刷新
        /// </summary>
        Refresh = 3
    }
}
