namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 自定义光标类型
    /// </summary>
    public enum DragCursor
    {
        /// <summary>
        /// 抓手
        /// </summary>
        Grab,
        /// <summary>
        /// 抓取状态
        /// </summary>
        Grabbing
    }
}
