namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 绘制相关操作
    /// </summary>
    public static class DrawLineOperating
    {
        /// <summary>
        /// 是否正在绘图，鼠标在canvas上移动时会有显示小标题的问题，所以绘制画线工具时禁止显示小标题
        /// </summary>
        public static bool IsDrawing { get; set; }
    }
}
