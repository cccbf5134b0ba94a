/*
 * Places an element in a ScrollViewerNonSpace that scrolls only vertically, showing the bar when
 * content overflows; horizontal scrolling is disabled, so the content is laid out to the available
 * width.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class ScrollViewerEx : UserControl
    {
        ScrollViewerNonSpace scrollViewer = new ScrollViewerNonSpace();
        public ScrollViewerEx(FrameworkElement fe)
        {
            this.BorderThickness = new System.Windows.Thickness(0);

            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            scrollViewer.Content = fe;

            Content = scrollViewer;
        }
    }
}
