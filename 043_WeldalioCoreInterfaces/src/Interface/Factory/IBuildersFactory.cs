/*
 * Factory with one method per builder type: time range, interval time range, interval index, and
 * the Specific* builders for indexes, page info, sort, filters and code selectors used to assemble
 * query parameters.
 */
using Weldalio.Core.Interfaces.Interface.Models;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Factory
{
    public interface IBuildersFactory
    {
        ITimeRangeBuilder CreateTimeRange();

        IIntervalTimeRangeBuilder CreateIntervalTimeRange();

        IIntervalIndexBuilder CreateIntervalIndex();

        ISpecificIndexesBuilder CreateSpecificIndexes();

        ISpecificPageInfoBuilder CreateSpecificPageInfo();

        ISpecificSortBuilder CreateSpecificSort();

        ISpecificFiltersBuilder CreateSpecificFilters();

        ISpecificCodeSelectorsBuilder CreateSpecificCodeSelectors();
    }
}
