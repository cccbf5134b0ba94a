using System.Windows.Controls;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A chart function shown as a floating window over its chart group: the group hands it the
    /// grid it floats in and the canvas its crosshair mask is drawn on.
    /// </summary>
    public interface IFloatWindow
    {
        Grid ParentGrid { set; }

        Canvas CrossLineMaskCanvas { set; }
    }
}
