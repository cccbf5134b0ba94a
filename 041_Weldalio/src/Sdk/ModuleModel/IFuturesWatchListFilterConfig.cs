using System.Collections.Generic;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A futures watch list that takes the category filter of the grid it stands beside (the indexes
    /// of the filter menu's tags, 0 for all), so that the DIY pages keep the list and the grid in step.
    /// </summary>
    public interface IFuturesWatchListFilterConfig
    {
        HashSet<int> CurrentFilterTagIndexSet { get; set; }
    }
}
