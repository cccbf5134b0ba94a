namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 闪烁状态改变处理器
    /// </summary>
    public delegate void FlashingEventHandler(object sender, bool flashing);
}
