/*
 * Wraps the StockWarnListData given at construction in a focusable DockPanel whose last child is
 * not stretched.
 */
using System.Windows.Controls;

namespace Weldalio.Sdk.StockWarn
{
    internal class StockWarnConConditionItem : DockPanel
    {
        private readonly StockWarnListData Data;

        public StockWarnConConditionItem(StockWarnListData warndata)
        {
            Focusable = true;
            Data = warndata;
            LastChildFill = false;
        }
    }
}
