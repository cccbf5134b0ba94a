namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 勾选状态改变处理器
    /// </summary>
    public delegate void CheckHandler(object sender, bool ischecked);
}
