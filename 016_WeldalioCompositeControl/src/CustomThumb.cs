/*
 * A Thumb that also carries a settable DragDirection for its drags.
 */
using System.Windows.Controls.Primitives;

namespace Weldalio.CompositeControl
{
    public class CustomThumb : Thumb
    {
        public DragDirection DragDirection { get; set; }
    }
}
