using System;
using System.Collections.Generic;

namespace Weldalio.Table
{
    public partial class TableServiceProvider
    {
        /// <summary>
        /// The quotation tables that are shown, held weakly so closed ones can go.
        /// </summary>
        public List<WeakReference<QuotationTableControl>> WeakReferencesListTable => ShownTables.List;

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
