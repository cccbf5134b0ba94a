using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Table
{
    /// <summary>
    /// What a quotation table shows: the block, the sort column and order, and, for stock pool
    /// tables, the pool's own values per security, which its local columns sort by.
    /// </summary>
    public class QuoteServiceBase
    {
        public Block Block { get; set; }

        public Field SortField { get; set; }

        public SortOrder SortOrder { get; set; }

        public IDictionary<Security, IDictionary<Field, object>> StockPoolData { get; set; }
    }
}
