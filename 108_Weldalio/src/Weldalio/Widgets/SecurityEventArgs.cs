namespace Weldalio.Widgets
{
    using System.Windows;
    using Weldalio.Core;
    using Weldalio.Sdk;
    using Weldalio.UI;

    /// <summary>
    /// 用户添加了股票代码或股票名称
    /// </summary>
    /// <param name="sender">发送者</param>
    /// <param name="e">事件参数</param>
    /// <returns>是否处理错误的情况</returns>
    public delegate bool AddSecurityHandlerDelegate(object sender, SecurityEventArgs e);
}
