/*
 * Routed event data carrying the removed widget as a plain object.
 */
using System.Windows;

namespace Weldalio.CompositeControl
{
    public class WidgetRemovedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// 当前窗口控件
        /// </summary>
        public object RemovedWidget { get; set; }
    }
}
