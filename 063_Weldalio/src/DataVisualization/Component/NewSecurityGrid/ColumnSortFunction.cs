/*
 * Reorders a security grid's rows when a column-sort event arrives. OnNotifyCustomizedEvent passes
 * the event to SecuritiesSortingAsync, which either sorts locally or asks the host, through
 * NotifyHostEvent, to request securities again. Local sorting branches on the grid's block, board
 * type and interfaces. For option-watchlist boards, LocalFieldSort orders the option grid's cached
 * rows by the DataProvider's sort field and order, then writes the ordered key list back to the
 * grid. SecurityGrid and DataProvider must be set before a sort event arrives, because every sort
 * reads them.
 */
using Weldalio.CompositeControl.WatchAssist;
using Weldalio.CompositeControl.WatchAssist.Interface;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    /// <summary>
    /// column sorting function
    /// </summary>
    class ColumnSortFunction : IPaintGridFunction
    {
        public PaintGridComponentType ComponentType => PaintGridComponentType.SortFunction;
        public IPaintGridOuterDataProvider DataProvider { get; set; }
        public IPaintGridContainer Containers { get; set; }
        public List<PaintGridEventType> NeededEvents { get; set; }
        public ISecurityGrid SecurityGrid { get; set; }

        #region IPaintGridFunction Members

        public event GridNotifyHostEventHandler NotifyHostEvent;

        public ColumnSortFunction()
        {
            // The constructor subscribes to column-sort events and nothing else, so
            // OnNotifyCustomizedEvent only has to handle that one type.
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.ColumnSortedEvent);
        }

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            // Both the event type and the argument type must match; a sort event carrying some
            // other argument type is ignored.
            if (type == PaintGridEventType.ColumnSortedEvent && e is ColumnSortArgs)
            {
                SecuritiesSortingAsync();
            }
        }

        public void RegistComponent()
        {

        }

        public void RemoveComponent()
        {

        }
        #endregion
        /// <summary>
        /// Runs synchronously despite its name. Because &amp;&amp; binds tighter than ||, an
        /// IOptionWatchGridInterface grid passes the check even when it is hidden or DataProvider
        /// is null. Any exception raised while sorting or notifying is logged and not rethrown.
        /// </summary>
        private void SecuritiesSortingAsync()
        {
            try
            {
                if (SecurityGrid != null && (SecurityGrid as Sdk.ModuleModel.Widget).IsVisible && DataProvider != null || SecurityGrid is IOptionWatchGridInterface)
                {
                    if (SecurityGrid.GridBlock.IsLocalSecuritiesBlock())
                    {
                        LocalSecurititesSorting();
                    }
                    else
                    {
                        // Non-local blocks are not sorted here; the host gets an empty request and
                        // reloads the securities itself.
                        NotifyHostEvent?.Invoke(PaintGridEventType.UpdateSecurities, null, new RequestSecuritiesArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, $"{nameof(SecuritiesSortingAsync)}.{nameof(ColumnSortFunction)}", 
                    "");
            }
        }
 

        /// <summary>
        /// Chooses how a local block is re-sorted: first by whether local securities exist or the
        /// block is the option watch assist, then by whether local markets exist, and otherwise it
        /// only logs a warning.
        /// </summary>
        private void LocalSecurititesSorting()
        {
            if ((SecurityGrid.LocalSecurities != null && SecurityGrid.LocalSecurities.Count > 0)
                || SecurityGrid.GridBlock == Blocks.OptionWatchAssist)
            {
                Field sortField = DataProvider.SortField;
                Weldalio.Core.SortOrder sortOrder = DataProvider.SortOrderType;
                // A grid that does not implement IBoardTypeSettable falls through this branch, and
                // nothing is sorted or requested.
                if (SecurityGrid is IBoardTypeSettable securityGrid)
                {
                    if (securityGrid.GetBordType() == board_type.OPTION_WATCHLIST)
                    {
                        LocalFieldSort(sortField, sortOrder);
                        return;
                    }
                    else
                    {
                        // FirstOrDefault yields null when nothing is selected, so the request then
                        // carries no selected security.
                        NotifyHostEvent?.Invoke(PaintGridEventType.UpdateSecurities, null, new RequestSecuritiesArgs
                        {
                            SelectedSecurity = DataProvider.SelectedSecurities.FirstOrDefault(),
                        });
                        return;
                    }
                }
            }
            else if (SecurityGrid.LocalMarkets != null && SecurityGrid.LocalMarkets.Any())
            {
                // Option rank grids re-apply their filter instead of asking the host to reload.
                if (SecurityGrid is IOptionRankSecurityInterface optionRankGrid)
                {
                    optionRankGrid.OnFilterChanged();
                    return;
                }
                else
                {
                    NotifyHostEvent?.Invoke(PaintGridEventType.UpdateSecurities, null, new RequestSecuritiesArgs());
                    return;
                }
            }
            else
            {
                LogHelper.Quote.LogWarn("Sorting error Local Securities count is zero!");
            }
        }

        /// <summary>
        /// Builds the new row order only for IOptionWatchGridInterface grids. It stores the order
        /// in AllDateTimeList and then either allows a fresh request or turns off requests and
        /// updates and reports the sort.
        /// </summary>
        private void LocalFieldSort(Field sortField, Core.SortOrder sortOrder)
        {
            if (SecurityGrid is IOptionWatchGridInterface optionGrid)
            {
                // Sorts a copy of the cache, so the grid's own dictionary is never enumerated
                // while the order is being built.
                Dictionary<long, OptionWatchAssistItemModel> cacheWatchDataDic = new Dictionary<long, OptionWatchAssistItemModel>(optionGrid.FilterWatchDataCacheDic);
                List<long> resortWatchList = new List<long>();
                // Number2 is the fallback when there is no displayed data or the sort field is not
                // found, so such sorts order rows by key.
                CellValueFormat dataType = CellValueFormat.Number2;
                foreach (var first in optionGrid.UnusualAllDisplayedData)
                {
                    foreach (var item in first.Value)
                    {
                        if (item.Key == sortField.FieldID)
                        {
                            dataType = item.Value.CellFormat;
                            break;
                        }
                    }

                    // Only the first entry of UnusualAllDisplayedData is inspected, because its
                    // cell format is taken to stand for the whole column.
                    break;
                }

                switch (dataType)
                {
                    case CellValueFormat.Raw: //string
                        if (sortOrder == Weldalio.Core.SortOrder.ASC)
                        {
                            // Null and empty values both become null, which the default string
                            // comparer places before every string. Ascending order therefore lists
                            // them first, descending order lists them last, and OrderBy's
                            // stability keeps ties in the copy's enumeration order.
                            resortWatchList = cacheWatchDataDic.OrderBy(kvp =>
                            {
                                if (kvp.Value.GetFieldValue(sortField) == null)
                                {
                                    return null;
                                }
                                else if (!string.IsNullOrEmpty(kvp.Value.GetFieldValue(sortField).ToString()))
                                {
                                    return kvp.Value.GetFieldValue(sortField).ToString();
                                }
                                else
                                {
                                    return null;
                                }
                            }).Select(kvp => kvp.Key).ToList();
                        }
                        else
                        {
                            resortWatchList = cacheWatchDataDic.OrderByDescending(kvp =>
                            {
                                if (kvp.Value.GetFieldValue(sortField) == null)
                                {
                                    return null;
                                }
                                else if (!string.IsNullOrEmpty(kvp.Value.GetFieldValue(sortField).ToString()))
                                {
                                    return kvp.Value.GetFieldValue(sortField).ToString();
                                }
                                else
                                {
                                    return null;
                                }
                            }).Select(kvp => kvp.Key).ToList();
                        }
                        break;
                    // A null value counts as 0, and an unparseable one is pushed to the end in
                    // both directions. Example, ascending over "2.5", null and "abc": the keys are
                    // 2.5, 0 and MaxValue, giving null, 2.5, abc. Descending gives 2.5, null, abc.
                    case CellValueFormat.Number:
                        if (sortOrder == Weldalio.Core.SortOrder.ASC)
                        {
                            resortWatchList = cacheWatchDataDic.OrderBy(kvp =>
                            {
                                if (kvp.Value.GetFieldValue(sortField) == null)
                                {
                                    return 0;
                                }
                                else
                                {
                                    return double.TryParse(kvp.Value.GetFieldValue(sortField).ToString(), out double result) ? result : double.MaxValue;
                                }
                            }).Select(kvp => kvp.Key).ToList();
                        }
                        else
                        {
                            resortWatchList = cacheWatchDataDic.OrderByDescending(kvp =>
                            {
                                if (kvp.Value.GetFieldValue(sortField) == null)
                                {
                                    return 0;
                                }
                                else
                                {
                                    return double.TryParse(kvp.Value.GetFieldValue(sortField).ToString(), out double result) ? result : double.MinValue;
                                }
                            }).Select(kvp => kvp.Key).ToList();
                        }
                        break;
                    // Ignores the field value and sorts by the dictionary key. Keys below 1 map to
                    // the extreme tick value, so they go last either way: keys 5, 0 and 3 give 3,
                    // 5, 0 ascending and 5, 3, 0 descending.
                    case CellValueFormat.Number2:
                        if (sortOrder == Weldalio.Core.SortOrder.ASC)
                        {
                            resortWatchList = cacheWatchDataDic.OrderBy(kvp =>
                            {
                                if (kvp.Key < 1)
                                {
                                    return DateTime.MaxValue.Ticks;
                                }
                                else
                                {
                                    return kvp.Key;
                                }
                            }).Select(kvp => kvp.Key).ToList();
                        }
                        else
                        {
                            resortWatchList = cacheWatchDataDic.OrderByDescending(kvp =>
                            {
                                if (kvp.Key < 1)
                                {
                                    return DateTime.MinValue.Ticks;
                                }
                                else
                                {
                                    return kvp.Key;
                                }
                            }).Select(kvp => kvp.Key).ToList();
                        }
                        break;
                }

                // Any other cell format leaves the list empty, and the empty list is still
                // assigned here.
                optionGrid.AllDateTimeList = resortWatchList;

                // Only a descending timestamp sort re-enables requests. Every other sort stops
                // requests and updates and raises ColumnFieldSortedHandler so the grid can react.
                if (sortField.FieldID == QuoteFields.TimeStamp.FieldID && sortOrder == Core.SortOrder.Desc)
                {
                    optionGrid.IsCanRequest = true;
                }
                else
                {
                    optionGrid.IsCanRequest = false;
                    optionGrid.IsCanUpdate = false;
                    optionGrid.ColumnFieldSortedHandler?.Invoke(sortField, sortOrder);
                }
            }
        }
    }

    public class LocalComparer : IComparer<string>
    {
        /// <summary>
        /// Compares strings culture-sensitively using the current culture. StringSort places
        /// symbols such as hyphens and apostrophes before alphanumeric characters rather than
        /// ignoring them.
        /// </summary>
        public int Compare(string x, string y)
        {
            return string.Compare(x, y, CultureInfo.CurrentCulture, CompareOptions.StringSort);
        }
    }
}
