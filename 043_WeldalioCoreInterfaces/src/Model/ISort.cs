using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Sort column, direction and the window of sorted rows asked for.
    /// </summary>
    public interface ISort
    {
        QuoteField SortField { get; set; }

        SortOrder SortDirect { get; set; }

        int SortBegin { get; set; }

        int SortCount { get; set; }
    }
}
