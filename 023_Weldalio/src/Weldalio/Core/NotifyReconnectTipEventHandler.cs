namespace Weldalio.Core
{
    /// <summary>
    /// 重连时提示
    /// </summary>
    public delegate void NotifyReconnectTipEventHandler(bool isOnline);
}
