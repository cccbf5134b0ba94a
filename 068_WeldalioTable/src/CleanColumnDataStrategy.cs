/*
 * Replots the table's data for the current request ID when this event arrives, and reports it
 * handled.
 */
namespace Weldalio.Table;

internal class CleanColumnDataStrategy : IWeldalioTableEventStrategy
{
    public bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable)
    {
        weldalioTable.PlotTableData(false, ((ITableDataInterface)weldalioTable.TableData).GetCurrentRequestID(), true, true, true);
        return true;
    }
}
