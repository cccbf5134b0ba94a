using System.Windows.Controls.Primitives;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// Sorts the grid by the column whose header sort button was clicked (HeaderSortingManager).
    /// </summary>
    public interface IGridHeaderSortManager
    {
        void SecurityGridSorting(ToggleButton toggleButton);
    }
}
