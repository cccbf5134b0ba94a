using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table
{
    /// <summary>
    /// What the table's event strategies ask of its view: the row and column areas for a frozen
    /// column count, the header and grid drawn from them, and the pushed columns redrawn (on the
    /// view's schedule, or at once when a request was cancelled).
    /// </summary>
    public interface ITableViewInterface
    {
        TableColumnInfo CalTableRowAndColumnInfo(int frozenColumnCount);

        void DrawTableLayout(TableBaseArgs baseArgs, bool isDrawGridLine, bool isDrawHeader);

        void DrawPushColumnDataByField();

        void DrawPushColumnDataByFieldImmediately();
    }
}
