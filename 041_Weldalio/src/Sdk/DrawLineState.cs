namespace Weldalio.Sdk
{
    /// <summary>
    /// 画线工具当前状态
    /// </summary>
    public enum DrawLineState
    {
        /// <summary>
        /// 没有任何工具处于打开状态，且当前没有画线
        /// </summary>
        None,
        /// <summary>
        /// 点击了画线按钮，但没有开始画(按下)
        /// </summary>
        ButtonClickNotStart,
        /// <summary>
        /// 正在画(按下到释放中)
        /// </summary>
        Drawing,
        /// <summary>
        /// 正在进行第三点拖动
        /// </summary>
        DrawingThirdPoint,
        /// <summary>
        /// 画线工具处于打开状态，但已经画完且线处于选中状态
        /// </summary>
        OverAndSelected,
        // 063's measuring tool names the states so (aliases): off, armed and waiting for the first point, dragging the
        // second point, done.
        UnDrawing = None,
        Ready = ButtonClickNotStart,
        DrawingType = Drawing,
        Drawed = OverAndSelected,
    }
}
