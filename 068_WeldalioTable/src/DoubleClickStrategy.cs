/*
 * Routes a double-click event to the table's own double-click handling and reports it handled.
 */
using System.Windows.Controls;

namespace Weldalio.Table;

internal class DoubleClickStrategy : IWeldalioTableEventStrategy
{
    public bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable)
    {
        weldalioTable.HandleDoubleClick();
        return true;
    }
}
