namespace PrireFen.CaptureImage
{
    /// <summary>
	/// 枚举是什么圆角样式
	/// </summary>
	public enum RoundStyle
    {
        /// <summary>
        /// 不是圆角
        /// </summary>
        None,
        /// <summary>
        /// 四个都是
        /// </summary>
        All,
        /// <summary>
        /// 左边是圆角
        /// </summary>
        Left,
        /// <summary>
        /// 右边是圆角
        /// </summary>
        Right,
        /// <summary>
        /// 上边是圆角
        /// </summary>
        Top,
        /// <summary>
        /// 下边是圆角
        /// </summary>
        Bottom
    }
}
