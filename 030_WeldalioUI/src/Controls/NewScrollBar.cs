using System.Windows.Controls.Primitives;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// The thin scroll bar that the order and mark lists lay over their rows' right edge. The
    /// default scroll bar style holds its width (height, when horizontal) at the system scroll bar
    /// size, so this one lifts that minimum: the width its callers set (5 pixels) is the width
    /// it takes.
    /// </summary>
    public class NewScrollBar : ScrollBar
    {
        public NewScrollBar()
        {
            MinWidth = 0;
            MinHeight = 0;
        }
    }
}
