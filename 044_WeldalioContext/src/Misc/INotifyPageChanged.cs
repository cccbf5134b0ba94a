namespace Weldalio.Context.Misc
{
    /// <overview>
    /// 发送页面切换通知
    /// </overview>
    public interface INotifyPageChanged
    {
        /// <summary>
        /// 创建
        /// 包对象
        /// </summary>
        /// <param name="pageName">页面代码</param>
        /// <param name="code">Security对象</param>
        /// <param name="name">显示名称</param>
        void CreateNotifyPageProtocol(string pageName, Core.Security code, string name);

        /// <summary>
        /// 发送
        /// 页面切换通知消息
        /// </summary>
        void SendMessage(string XmlData);
    }
}
