namespace PrireFen.CaptureImage
{
    /// <summary>
    /// The shape drawn on a screenshot; the order of members sets their numeric values.
    /// </summary>
    public enum DrawStyle
    {
        /// <summary>
        /// 空
        /// </summary>
        None,
        /// <summary>
        /// 矩形
        /// </summary>
        Rectangle,
        /// <summary>
        /// 椭圆
        /// </summary>
        Ellipse,
        /// <summary>
        /// 箭头
        /// </summary>
        Arrow,
        /// <summary>
        /// 文字
        /// </summary>
        Text,
        /// <summary>
        /// 线
        /// </summary>
        Line,
    }
}
