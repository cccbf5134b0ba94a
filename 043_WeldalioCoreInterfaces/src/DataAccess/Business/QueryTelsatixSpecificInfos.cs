/*
 * Specific query combines code selectors, indexes, page, sort and filters, each made by its
 * Specific builder; its reply carries the data plus an error code.
 */
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IQueryTelsatixSpecificParameters
    {
        SpecificCodeSelectors CodeSelectors { get; set; }
        List<SpecificIndexes> Indexes { get; set; }
        SpecificPageInfo PageInfo { get; set; }
        List<SpecificSort> Sort { get; set; }
        SpecificFilters Filters { get; set; }
    }

    public interface ITelsatixSpecificDataResponse : IBusinessResponse
    {
        ResponseSpecificData Data { get; set; }
    }
}
