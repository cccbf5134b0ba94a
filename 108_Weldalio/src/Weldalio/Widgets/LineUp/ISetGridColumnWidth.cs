using Weldalio.Core;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// Lets a header plot widen its column in the grid.
    /// </summary>
    public interface ISetGridColumnWidth
    {
        void SetGridColumnWidthByField(Field field, double width);
    }
}
