/*
 * Answers a column-resize event by starting a new table request that keeps the existing data pool.
 */
namespace Weldalio.Table;

internal class ReSizeColumnWidthStrategy : IWeldalioTableEventStrategy
{
    public bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable)
    {
        weldalioTable.StartRequestAsync(new TableRequestInfos() { ClearDataPool = false }, true, true);
        return true;
    }
}
