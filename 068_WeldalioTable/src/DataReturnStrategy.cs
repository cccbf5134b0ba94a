/*
 * Forwards a data-return event to the table, passing Args1 as an integer, and reports it handled.
 */
namespace Weldalio.Table;

internal class DataReturnStrategy : IWeldalioTableEventStrategy
{
    public bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable)
    {
        weldalioTable.OnDataReturn((int)args.Args1, false, true, true);
        return true;
    }
}
