using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;

namespace Weldalio.Interface
{
    /// <summary>
    /// The layout and sort state of a paint grid that its functions read.
    /// </summary>
    public interface IPaintGridOuterDataProvider
    {
        int HeaderHeight { get; }

        double RowHeight { get; }

        int RowCount { get; set; }

        int TotalCount { get; set; }

        int OrderBegin { get; set; }

        Field SortField { get; set; }

        SortOrder SortOrderType { get; set; }

        Field DefaultSortField { get; set; }

        SortOrder DefaultSortOrderType { get; set; }

        HashSet<Field> ForbidSortFields { get; }

        /// <summary>The fields the grid sorts itself (the server does not sort them).</summary>
        List<Field> LocalSortFields { get; }

        List<Field> HeaderOrderedColumns { get; set; }

        Dictionary<Field, Rect> HeadersDrawArea { get; set; }

        List<Security> DisplayedDataOrder { get; set; }

        List<Security> SelectedSecurities { get; set; }
    }
}
