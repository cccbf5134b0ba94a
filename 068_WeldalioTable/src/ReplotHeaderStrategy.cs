/*
 * Redraws the table header layout. It recomputes row and column info for the table's current
 * frozen column count, then draws the layout using the business's current sort order and sort
 * field.
 */
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table;

internal class ReplotHeaderStrategy : IWeldalioTableEventStrategy
{
    public bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable)
    {
        TableColumnInfo tableColumnInfo = new TableColumnInfo();
        tableColumnInfo = ((ITableViewInterface)weldalioTable.TableView).CalTableRowAndColumnInfo(weldalioTable.FrozenColumnCount);
        TableBaseArgs tableargs = new TableBaseArgs() { SortOrder = weldalioTable.Bussiness.SortOrder, SortField = weldalioTable.Bussiness.SortField };
        tableargs.tableColumnInfo = tableColumnInfo;
        ((ITableViewInterface)weldalioTable.TableView).DrawTableLayout(tableargs, false, true);
        return true;
    }
}
