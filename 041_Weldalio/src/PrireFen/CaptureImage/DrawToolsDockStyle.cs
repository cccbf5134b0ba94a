namespace PrireFen.CaptureImage
{
    /// <summary>
    /// 绘制工具条停靠的位置样式
    /// </summary>
    public enum DrawToolsDockStyle
    {
        /// <summary>
        /// 无样式
        /// </summary>
        None,
        /// <summary>
        /// 顶部
        /// </summary>
        Top,
        /// <summary>
        /// 底部的上面
        /// </summary>
        BottomUp,
        /// <summary>
        /// 底部
        /// </summary>
        Bottom
    }
}
