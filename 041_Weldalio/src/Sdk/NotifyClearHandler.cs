namespace Weldalio.Sdk
{
    /// <summary>
    /// 清空事件
    /// </summary>
    /// <param name="sender">对象</param>
    /// <param name="IsClearAll">是否全部清空</param>
    public delegate void NotifyClearHandler(object sender, bool IsClearAll);
}
