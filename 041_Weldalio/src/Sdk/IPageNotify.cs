namespace Weldalio.Sdk
{
    /// <summary>
    /// 消息提示接口
    /// </summary>
    public interface IPageNotify
    {
        /// <summary>
        /// Shows the notification window for this page.
        /// </summary>
        void show_notifywindow();
    }
}
