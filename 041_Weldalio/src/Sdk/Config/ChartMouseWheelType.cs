namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// K线鼠标滚轮类型
    /// </summary>
    public enum ChartMouseWheelType
    {
        /// <summary>
        /// 纯鼠标滚轮
        /// </summary>
        MouseWheel,
        /// <summary>
        /// 鼠标滚轮组合Ctrl键
        /// </summary>
        CtrlMouseWheel,
        // The chart groups' names for the zoom gesture: the plain wheel, Ctrl and the wheel.
        PureWheelForZoom = MouseWheel,
        AltWheelForZoom = CtrlMouseWheel
    }
}
