/*
 * Gives a control a get-only ContentControl that serves as its container for bubbles.
 */
using System.Windows.Controls;

namespace Weldalio.UI
{
    /// <summary>
    /// 定义一个类似IBubbleAble的全局气泡接口，用于参考平台提示气泡容器给需要自定义的控件用
    /// 针对iNewsBulletinDlg/ArticleSelectBar/ArticleViewBar
    /// 备注：Common里有ContextMenu定义了IBubbleAble
    /// </summary>
    public interface IGlobalBubble
    {
        ContentControl BubbleContainer { get; }
    }
}
