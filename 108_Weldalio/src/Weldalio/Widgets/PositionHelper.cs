/*
 * Reads an element's Canvas.Left and Canvas.Top attached values and returns them as a Point with X
 * = Left and Y = Top.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 为连锁页面提供画布控件的相对位置
    /// </summary>
    public class PositionHelper
    {
        /// <summary>
        /// 获取基施加该方法的控件在某画布控件中的位置
        /// </summary>
        /// <param name="element">画布承载的控件名称</param>
        /// <returns></returns>
        public static Point GetPosition(UIElement element)
        {
            // An element that never had Canvas.Top or Canvas.Left set returns WPF's default, NaN.
            double Top = (double)element.GetValue(Canvas.TopProperty);
            double Left = (double)element.GetValue(Canvas.LeftProperty);
            return new Point()
            {
                X = Left,
                Y = Top
            };
        }
    }
}
