/*
 * Adds a hover fade to any UI element: opacity drops to 0.7 while the mouse is over it and returns
 * to 1 on leave. The anonymous handlers cannot be detached, and each call adds another pair.
 */
using System.Windows;

namespace Product.Voyager.BaseControl
{
    /// <summary>
    /// 鼠标悬浮效果的扩展方法
    /// </summary>
    public static class StyleExtension
    {
        /// <summary>
        /// 鼠标移入元素时降低不透明度，移出后恢复
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="text"></param>
        public static void Hover<T>(this T text)
            where T : UIElement
        {
            text.MouseEnter += (sender, e) => (sender as T).Opacity = 0.7;
            text.MouseLeave += (sender, e) => (sender as T).Opacity = 1;
        }

    }
}
