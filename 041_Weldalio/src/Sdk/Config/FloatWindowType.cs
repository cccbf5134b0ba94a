namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// 悬浮交易窗模式
    /// </summary>
    public enum FloatWindowType
    {
        /// <summary>
        /// 常驻模式
        /// </summary>
        StaticWindow,
        /// <summary>
        /// 拖动模式  保留做兼容  实现逻辑暂时保留
        /// </summary>
        DragWindow
    }
}
