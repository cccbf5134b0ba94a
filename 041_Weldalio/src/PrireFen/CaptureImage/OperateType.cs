namespace PrireFen.CaptureImage
{
    /// <summary>
    /// 操作类型
    /// </summary>
    enum OperateType
    {
        /// <summary>
        /// 空
        /// </summary>
        None,
        /// <summary>
        /// 绘制矩形 重复绘制之前类型
        /// </summary>
        DrawRectangle,
        /// <summary>
        /// 绘制椭圆
        /// </summary>
        DrawEllipse,
        /// <summary>
        /// 绘制箭头
        /// </summary>
        DrawArrow,
        /// <summary>
        /// 绘制线段
        /// </summary>
        DrawLine,
        /// <summary>
        /// 绘制文字
        /// </summary>
        DrawText
    }
}
