/*
 * A TabControl whose keyboard-focus-within override is empty and never calls the base method, so
 * TabControl's own handling of that focus change does not run.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 去掉tab按钮的控件框架
    /// </summary>
    public class NoHeaderTabControl : TabControl
    {

        public NoHeaderTabControl()
        {
        }
        /// <summary>
        /// 控制切换
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
