using System.Collections.Generic;

namespace Weldalio.Table.Core.Table.Sorting
{
    public enum SortDirection
    {
        None,
        Ascending,
        Descending,
    }

    /// <summary>
    /// One column of a (multi-column) sort.
    /// </summary>
    public interface ISortDescriptor
    {
        string ColumnId { get; set; }

        SortDirection Direction { get; set; }

        /// <summary>
        /// Order among the sort columns; lower sorts first.
        /// </summary>
        int Priority { get; set; }

        IComparer<object>? CustomComparer { get; set; }
    }
}
