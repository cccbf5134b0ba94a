/*
 * Re-sorts a paint grid's rows when the host raises PreColumnSort, choosing a strategy from the
 * grid's block and the interfaces the grid implements. Non-local blocks and most local boards only
 * ask the host to refresh through NotifyHostEvent, and option-rank grids re-run their filter.
 * Option watch-assist boards are sorted here by LocalFieldSort. That method reads the sort field
 * and order from DataProvider, orders a snapshot of the grid's filtered data cache, and writes the
 * resulting key list back to AllDateTimeList. It then sets the grid's request and update flags and
 * may call its sorted callback, depending on whether the sort is by timestamp.
 */
using Weldalio.CompositeControl.WatchAssist;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Util;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 列排序功能组件
    /// </summary>
    class ColumnSortFunction : IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister
    {
        /// <summary> 功能类型 </summary>
        public PaintGridComponentType ComponentType
        {
            get { return PaintGridComponentType.ColumnSort; }
        }

        /// <summary> 数据提供 </summary>
        public IPaintGridOuterDataProvider DataProvider { get; set; }

        /// <summary> 容器 </summary>
        public IPaintGridContainer Containers { get; set; }

        /// <summary> 通知需要响应的事件 </summary>
        public List<PaintGridEventType> NeededEvents {get;set;}

        /// <summary> 通知宿主需要执行的事件 </summary>
        public event GridNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// 是否在收到通知事件的时候，回传通知
        /// </summary>
        public bool IsNeedReverseNotify { get; set; } = true;

        /// <summary>
        /// 构造
        /// </summary>
        public ColumnSortFunction()
        {
            // Only PreColumnSort is registered, so OnNotifyCustomizedEvent receives nothing else
            // from the host.
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.PreColumnSort);
        }

        /// <summary> 控件上自定义的事件响应 </summary>
        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            if (type == PaintGridEventType.PreColumnSort)
            {
                // Args that are not ColumnSortArgs, including a null e, are ignored, so only an
                // actual column-sort request triggers sorting.
                ColumnSortArgs args = e as ColumnSortArgs;
                if (args != null)  //新的点击操作
                {
                    SecuritiesSorting();
                }
            }
        }

        /// <summary>
        /// 删除外接元素
        /// </summary>
        public void RemoveComponent()
        {

        }

        #region 列表排序
        /// <summary>
        /// 列表排序
        /// </summary>
        void SecuritiesSorting()
        {
            try
            {
                // Sorting is skipped while the host grid is hidden; the visibility is read through
                // the Widget cast.
                if (SecurityGrid != null && ((SecurityGrid as Sdk.ModuleModel.Widget)).IsVisible)
                {
                    ((SecurityGrid as ISecurityGridSelectionInterface)).NeedAutoSelectWhenDataLoaded();
                    // Local-securities blocks are sorted on the client side below; every other
                    // block is handed back to the host to refresh.
                    if (SecurityGrid.GridBlock.IsLocalSecuritiesBlock())
                    {
                        LocalSecurititesSorting();
                        return;
                    }
                    NotifyHostEvent?.Invoke(PaintGridEventType.LocalSecurityRefreshed, null, null);
                }
            }
            catch (Exception ex)
            {
                // Any exception during sorting is logged and not rethrown to the host's event
                // dispatch.
                APMLogger.AddQuoteExceptionAndLocal(ex, "SecuritiesSortingAsync.ColumnSortFunction", "");
            }
        }

        /// <summary>
        /// 本地股票列表排序
        /// </summary>
        private void LocalSecurititesSorting()
        {
            // && binds tighter than ||, so this branch runs when there are local securities, or
            // when the block is OptionWatchAssist even with zero local securities.
            if (SecurityGrid.LocalSecurities != null && SecurityGrid.LocalSecurities.Count > 0 || SecurityGrid.GridBlock == Blocks.OptionWatchAssist)
            {
                Field sortField = DataProvider.SortField;
                SortOrder sortOrder = DataProvider.SortOrderType;

                // If the grid does not implement IBoardTypeSettable, this block is skipped and the
                // method ends without sorting, refreshing or logging.
                if ((SecurityGrid as Sdk.IBoardTypeSettable) != null)
                {
                    // Only the option-assist board type is sorted locally; other board types ask
                    // the host for a refresh.
                    if ((SecurityGrid as Sdk.IBoardTypeSettable).GetBordType() == Sdk.board_type.board_type_option_assist)
                    {
                        this.LocalFieldSort(sortField, sortOrder);
                        return;
                    }
                    NotifyHostEvent?.Invoke(PaintGridEventType.LocalSecurityRefreshed, null, null);
                    return;
                }
            }
            else
            {
                // With no local securities, grids that carry local markets are refreshed instead:
                // option-rank grids re-apply their filter and others ask the host; with no markets
                // either, only a warning is logged.
                if (SecurityGrid.LocalMarkets != null && SecurityGrid.LocalMarkets.Any())
                {
                    IOptionRankSecurityInterface isOptionRankSecurityInterface = SecurityGrid as IOptionRankSecurityInterface;
                    if (isOptionRankSecurityInterface != null)
                    {
                        isOptionRankSecurityInterface.OnFilterChanged();
                        return;
                    }
                    NotifyHostEvent?.Invoke(PaintGridEventType.LocalSecurityRefreshed, null, null);
                    return;
                }
                LogHelper.Quote.LogWarn("Sorting error Local Securities count is zero!");
            }
        }

        /// <summary>
        /// 本地字段排序
        /// </summary>
        /// <param name="sortField"></param>
        /// <param name="sortOrder"></param>
        private void LocalFieldSort(Field sortField, SortOrder sortOrder)
        {
            IOptionWatchGridInterface isOptionWatchGridInterface = SecurityGrid as IOptionWatchGridInterface;
            if (isOptionWatchGridInterface != null)
            {
                // Copies the filtered cache into a new dictionary, so the ordering works on a
                // snapshot taken at this moment.
                Dictionary<long, OptionWatchAssistItemModel> allData = new Dictionary<long, OptionWatchAssistItemModel>(isOptionWatchGridInterface.FilterWatchDataCacheDic);
                List<long> list = new List<long>();

                // DateTime is the fallback and stays in effect when there is no displayed data or
                // the first row has no cell for the sort field.
                CellValueFormat cellType = CellValueFormat.DateTime;
                // Only the first displayed row is checked (the outer loop breaks after one item);
                // its cell for the sort field decides how all rows are compared.
                foreach (KeyValuePair<long, ConcurrentDictionary<uint, IPaintGridCellModel>> item in isOptionWatchGridInterface.UnusualAllDisplayedData)
                {
                    foreach (KeyValuePair<uint, IPaintGridCellModel> subitem in item.Value)
                    {
                        if (subitem.Key == sortField.FieldID)
                        {
                            cellType = subitem.Value.CellFormat;
                            break;
                        }
                    }
                    break;
                }

                // A format other than the three handled here leaves list empty, and that empty
                // list is still written to AllDateTimeList below.
                switch (cellType)
                {
                    case CellValueFormat.CharString:
                        if (sortOrder == SortOrder.Ascending)
                        {
                            // Missing values and empty strings both map to null, and the default
                            // string comparer puts null first, so ascending places them before all
                            // text and descending places them last.
                            list = (from kvp in allData.OrderBy(
                                    kvp =>
                                    {
                                        if (kvp.Value.GetFieldValue(sortField) == null)
                                        {
                                            return null;
                                        }
                                        if (!string.IsNullOrEmpty(kvp.Value.GetFieldValue(sortField).ToString()))
                                        {
                                            string value = kvp.Value.GetFieldValue(sortField).ToString();
                                            return value;
                                        }
                                        return null;
                                    })
                                    select kvp.Key).ToList();
                        }
                        else
                        {
                            list = (from kvp in allData.OrderByDescending(
                                                         kvp =>
                                                         {
                                                             if (kvp.Value.GetFieldValue(sortField) == null)
                                                             {
                                                                 return null;
                                                             }
                                                             else
                                                             {
                                                                 if (!string.IsNullOrEmpty(kvp.Value.GetFieldValue(sortField).ToString()))
                                                                 {
                                                                     string value = kvp.Value.GetFieldValue(sortField).ToString();
                                                                     return value;
                                                                 }
                                                                 return null;
                                                             }
                                                         })
                                    select kvp.Key).ToList();
                            
                        }
                        break;
                    case CellValueFormat.Normal:
                        if (sortOrder == SortOrder.Ascending)
                        {
                            // Null values count as 0 and sit among real zeros, while text that
                            // fails double.TryParse maps to double.MaxValue and lands at the end;
                            // e.g. values 3, "abc", null, -1 sort to -1, null, 3, "abc".
                            list = (from kvp in allData.
                                    OrderBy(
                                kvp =>
                                {
                                    
                                    if (kvp.Value.GetFieldValue(sortField) == null)
                                    {
                                        return 0;
                                    }
                                    else
                                    {
                                        double valueDouble;

                                        if (!double.TryParse(kvp.Value.GetFieldValue(sortField).ToString(), out valueDouble))
                                        {
                                            return double.MaxValue;
                                        }
                                        else
                                        {
                                            return valueDouble;
                                        }

                                    }
                                }
                                )
                                    select kvp.Key).ToList();
                        }
                        else
                        {
                            // In descending order, text that fails to parse maps to
                            // double.MinValue so it again lands at the end, while null still
                            // counts as 0; e.g. 3, "abc", null, -1 sort to 3, null, -1, "abc".
                            list = (from kvp in allData.
                                    OrderByDescending(
                                kvp =>
                                {

                                    if (kvp.Value.GetFieldValue(sortField) == null)
                                    {
                                        return 0;
                                    }
                                    else
                                    {
                                        double valueDouble;

                                        if (!double.TryParse(kvp.Value.GetFieldValue(sortField).ToString(), out valueDouble))
                                        {
                                            return double.MinValue;
                                        }
                                        else
                                        {
                                            return valueDouble;
                                        }

                                    }
                                }
                                )
                                    select kvp.Key).ToList();
                        }
                        break;

                    case CellValueFormat.DateTime:
                        if (sortOrder == SortOrder.Ascending)
                        {
                            // This format orders by the dictionary key itself rather than a field
                            // value; keys below 1 map to DateTime.MaxValue.Ticks and come last,
                            // e.g. keys 5, 0, 2 give 2, 5, 0.
                            list = (from kvp in allData.OrderBy(
                                kvp =>
                                { if (kvp.Key < 1) return DateTime.MaxValue.Ticks; else return kvp.Key; } )
                                    select kvp.Key).ToList();
                        }
                        else
                        {
                            // Keys below 1 map to DateTime.MinValue.Ticks, which is 0, so after
                            // the positive keys they still come last; e.g. keys 5, 0, 2 give 5, 2,
                            // 0.
                            list = (from kvp in allData.OrderByDescending(kvp => { if (kvp.Key < 1) return DateTime.MinValue.Ticks; else return kvp.Key; })
                                    select kvp.Key).ToList();
                        }
                        break;
                }
                // The ordered keys are handed to the grid, for every format, before its flags are
                // updated.
                isOptionWatchGridInterface.AllDateTimeList = list;
                //如果按时间排序,这时需要增加请求
                if (sortField.FieldID == QuoteFields.TimeStamp.FieldID)
                {

                    // A descending timestamp sort only re-enables requests; IsCanUpdate keeps its
                    // value and the sorted callback is not invoked.
                    if (sortOrder == SortOrder.Descending)
                    {
                        isOptionWatchGridInterface.IsCanRequest = true;
                    }
                    else
                    {
                        // An ascending timestamp sort is treated like any other field: requests
                        // and updates stop, and the grid is told which field and order were
                        // applied.
                        isOptionWatchGridInterface.IsCanRequest = false;
                        isOptionWatchGridInterface.IsCanUpdate = false;
                        isOptionWatchGridInterface.ColumnFieldSortedHandler?.Invoke(sortField, sortOrder);
                    } 
                }
                else
                {
                    // For non-timestamp fields, both requests and updates stop before
                    // ColumnFieldSortedHandler, if set, receives the field and order.
                    isOptionWatchGridInterface.IsCanRequest = false;
                    isOptionWatchGridInterface.IsCanUpdate = false;
                    isOptionWatchGridInterface.ColumnFieldSortedHandler?.Invoke(sortField, sortOrder);
                }
            }
        }

        #endregion

        #region SdkSetable Members

        /// <summary> 宿主控件 </summary>
        public ISecurityGrid SecurityGrid { get; set; }

        #endregion
    }
}
