/*
 * Exposes the element that is dragged and a read-write dragable flag.
 */
using System.Windows;

namespace Weldalio.UI.Controls
{
    public interface IDragMoveAble
    {
        FrameworkElement DragControl { get; }
        bool dragable { get; set; }
    }
}
