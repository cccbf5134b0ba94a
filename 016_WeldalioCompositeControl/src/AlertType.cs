using System.Windows.Automation;
using Weldalio.Sdk.Warn;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 提醒类型
    /// </summary>
    public enum AlertType
    {
        /// <summary>
        /// 标题栏提醒
        /// </summary>
        TitleBar,
        /// <summary>
        /// 普通类型
        /// </summary>
        Normal,

    }

    /// <summary>
    /// 提示触发处理器
    /// </summary>
    /// <param name="sender">触发者</param>
    /// <param name="e">事件参数</param>
    public delegate void AlertResultTriggerHandler(object sender, AlertEventArgs e);

    /// <summary>
    /// 提醒添加触发处理器
    /// </summary>
    /// <param name="se">证券</param>
    /// <param name="type">图标类型</param>
    public delegate void AlertAddTriggerredAHandler(Weldalio.Core.Security se, ImageType type);
}
