/*
 * Handles a header event by building the table's context menu, opening it, and marking the event
 * handled.
 */
namespace Weldalio.Table.Quotation.Internal.UI.Event
{
    internal class HeaderContextMenuStrategy : IWeldalioTableEventStrategy
    {
        public bool HandleEvent(WeldalioTableEventArgs args, QuotationTableControl weldalioTable)
        {
            weldalioTable.GetContextMenu(weldalioTable, 0);
            weldalioTable.ContextMenu.IsOpen = true;
            return true;
        }
    }
}
