using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Telsatix (screening data) request: the data ids, the range included and excluded, sort and page.
    /// </summary>
    public interface ITelsatixRequestModel
    {
        IEnumerable<string> DataIds { get; set; }

        ITelsatixRequestRangeInfo Include { get; set; }

        ITelsatixRequestRangeInfo Exclude { get; set; }

        string SortId { get; set; }

        string SortType { get; set; }

        int PageBegin { get; set; }

        int PageSize { get; set; }

        Dictionary<string, string> ExtraHeaders { get; set; }
    }
}
