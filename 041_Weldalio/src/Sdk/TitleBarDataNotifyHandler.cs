namespace Weldalio.Sdk
{
    /// <summary>
    /// 收到消息后，响应的事件
    /// </summary>
    public delegate void TitleBarDataNotifyHandler(object o, TitleBarDataNotifyEventArgs e);
}
