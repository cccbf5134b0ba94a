/*
 * Defines the tip content kinds and the interface a title area implements to switch its agreement
 * text and raise IEApplying.
 */
using System.Windows;

namespace Weldalio.CompositeControl
{
    /// <summary>提示内容类型</summary>
    public enum TipContentType
    {
        Original,
        Future,
        IESettingsChanged,
    }

    /// <summary>提示信息标题接口</summary>
    public interface TipTitlePresentable
    {
        /// <summary>设置用户协议和风险揭示的显示文字（登录时没有风险揭示，但用户协议的文字不同）</summary>
        void SetContent(TipContentType type = TipContentType.Original);
        /// <summary>当点击“应用”时触发此事件</summary>
        event RoutedEventHandler IEApplying;
    }
}
