using System;
using System.Collections.Generic;

namespace Weldalio.Table
{
    public partial class TableServiceProvider
    {
        /// <summary>
        /// The quotation tables that are shown, held weakly so closed ones can go.
        /// </summary>
        public List<WeakReference<QuotationTableControl>> WeakReferencesListTable { get; } = new List<WeakReference<QuotationTableControl>>();
    }
}
