using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.CompositeControl.WatchAssist;
using Weldalio.Core;

namespace Weldalio.CompositeControl.OptionControl;

/// <summary>
/// The option watch board's grid (108's OptionWatchSecurityGridWidget, created by
/// SecurityGridHelper for the OptionWatchAssist block): the board hands it the engine's caches and
/// its filter, and pages history in through its handlers. It stands in the option controls'
/// namespace, which the board, that grid and its base SecurityPaintGridBaseWidget all import.
/// </summary>
public interface IOptionWatchGridInterface
{
    /// <summary>Whether the grid redraws on new data (off while history is paged in or hidden).</summary>
    bool IsCanUpdate { get; set; }

    /// <summary>The first row shown (0: the top).</summary>
    int GridDataOrderBegin { get; }

    /// <summary>The timestamps of the items the grid lists, in its order.</summary>
    List<long> AllDateTimeList { get; set; }

    ConcurrentDictionary<long, OptionWatchAssistItemModel> AllWatchDataCacheDic { get; set; }

    ConcurrentDictionary<long, Security> AllSecurityCacheDic { get; set; }

    /// <summary>Re-filters the cached items into the grid (true: keep the position).</summary>
    Func<bool, Task> FilterDataHandler { get; set; }

    Func<Field, SortOrder, Task> ColumnFieldSortedHandler { get; set; }

    /// <summary>Pages earlier items in (count, whether to refresh); true while more remain.</summary>
    Func<int, bool, Task<bool>> RequestForwardHandler { get; set; }

    Func<OptionWatchAssistItemModel, bool> IsFeedFilterFunc { get; set; }

    /// <summary>The cached items that pass the board's filter (the rows the grid can list).</summary>
    ConcurrentDictionary<long, OptionWatchAssistItemModel> FilterWatchDataCacheDic { get; set; }

    /// <summary>The cells of the rows shown, by the item's timestamp and the field's id.</summary>
    ConcurrentDictionary<long, ConcurrentDictionary<uint, Weldalio.Interface.IPaintGridCellModel>> UnusualAllDisplayedData { get; }

    /// <summary>Whether the grid pages earlier items in when it scrolls to its end.</summary>
    bool IsCanRequest { get; set; }
}
