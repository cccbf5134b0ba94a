using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Table
{
    public partial class TableServiceProvider
    {
        /// <summary>
        /// The quotation tables that are shown, held weakly so closed ones can go.
        /// </summary>
        public List<WeakReference<QuotationTableControl>> WeakReferencesListTable => ShownTables.List;

        /// <summary>
        /// The tables shown now: the live tables of the list that a table joins when it becomes
        /// visible, still visible.
        /// </summary>
        public IEnumerable<QuotationTableControl> VisibleTables =>
            WeakReferencesListTable.ToList().Select(wr => wr != null && wr.TryGetTarget(out var table) ? table : null)
                .Where(table => table != null && table.IsVisible).Distinct();

        /// <summary>
        /// Registers the table commands (the menus and shortcuts invoke them by their names).
        /// </summary>
        public void RegisterCommand(IEnumerable<ICommandFunctionStrategy> commands)
        {
            foreach (var command in commands)
            {
                TableCommandFunctionManager.RegisterFunction(command);
            }
        }

        /// <summary>
        /// The system blocks changed (their members were updated): each shown table requests its
        /// rows again, so a table showing such a block shows its new members.
        /// </summary>
        public void HandleSystemBlockChanged()
        {
            foreach (var table in VisibleTables.ToList())
            {
                table.RestartDataFeed();
            }
        }

        /// <summary>
        /// Holds the list apart from the provider's own fields, so that the provider's other
        /// services load without the control's UI types.
        /// </summary>
        private static class ShownTables
        {
            internal static readonly List<WeakReference<QuotationTableControl>> List = new List<WeakReference<QuotationTableControl>>();
        }
    }
}
