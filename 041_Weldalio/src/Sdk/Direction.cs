namespace Weldalio.Sdk
{
    /// <summary>
    /// 方向
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// 顶部
        /// </summary>
        top,
        /// <summary>
        /// 左
        /// </summary>
        left,
        /// <summary>
        /// 右
        /// </summary>
        right,
        /// <summary>
        /// 底部
        /// </summary>
        bottom
    }
}
