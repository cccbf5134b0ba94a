/*
 * Routed event data giving the drag direction and the DiyWidgetContainer being resized.
 */
using System.Windows;

namespace Weldalio.CompositeControl
{
    public class ThumbResizeRoutedEventArgs:RoutedEventArgs
    {
        /// <summary>
        /// 当前鼠标滑动的方向
        /// </summary>
        public DragDirection DragDirection;
        public DiyWidgetContainer ResizeContainer;
    }
}
