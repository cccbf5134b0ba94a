using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Interface
{
    /// <summary>
    /// The panels of a paint grid that its functions add controls to.
    /// </summary>
    public interface IPaintGridContainer
    {
        Panel GetPaintPanel();

        Grid GetParentGrid();

        int FrozonColumnWidth { get; set; }

        Rect DrawingArea { get; set; }
    }
}
