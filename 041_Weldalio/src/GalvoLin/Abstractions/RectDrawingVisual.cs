/*
 * Declares a callback signature that receives a visual and an operation value.
 */
using Weldalio.Core.Text;
using System.Windows;

namespace GalvoLin.Abstractions
{
    public delegate void VisualChanged(RectDrawingVisual visual, Operations op);
}
