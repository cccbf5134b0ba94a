/*
 * Refreshes the page of securities the grid shows, from the scroll position (visible_begin) and
 * the viewport's row count. It first checks the block, the visibility, the viewport size and the
 * sort field, then picks one data source by block kind and sort field: user configuration lists,
 * block manager lists, stock pool or limit-up pool data, related securities of _security, or a
 * server-side SortHelper sort. A plain page of securities goes to done_realy_data, and a
 * SortedResult with its total goes to handle_security_list_request. Timed-out sorts call
 * DoRequestAgain. Replies that no longer match the block, security, begin or row count captured
 * before an await are dropped. Branches that do not return early finish with GetWebDataNoSort.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ApmReport;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.Table.BaseModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk;
using china_hongkong_compare_data = Weldalio.Common.china_hongkong_compare_data;
using TelsatixField = Weldalio.Sdk.Datas.Telsatix.TelsatixField;

namespace Weldalio.Widgets
{
    partial class SecurityGridWidget
    {
        /// <summary>
        /// The method is re-entrant through DoRequestAgain and the delay timer, so every await
        /// below may resume after the user has scrolled or switched blocks. The checks after those
        /// awaits depend on that.
        /// </summary>
        public async Task request_securites()
        {
            // The timer is stopped before any early return, so no path leaves a pending delayed
            // request running behind this one.
            DelayRequestTimer.Stop();
            // The request ends early whenever IsCanRequestSecuriteis() returns true.
            if (IsCanRequestSecuriteis()) return;
            // A bad block gets no rows and no scrollbar.
            if (_block.IsBad)
            {
                set_scroll_bar_visibility(false);
                return;
            }

            // A hidden grid makes no request. It is refreshed the next time this method runs while
            // the grid is visible.
            if (Visibility != Visibility.Visible) return;

            // The multi-selection survives only while left Shift or left Ctrl is held, so a plain
            // refresh drops it.
            if (Keyboard.IsKeyUp(Key.LeftShift) && Keyboard.IsKeyUp(Key.LeftCtrl))
            {
                MultiSelectSecurities.Clear();
            }

            // The viewport size is narrowed to short. Zero or a negative result hides the
            // scrollbar and stops here.
            short visible_row_count = (short)manager.portview_size;
            if (visible_row_count <= 0)
            {
                Logger.Debug($"SecurityGrid visible_row_count:{visible_row_count}", true);
                set_scroll_bar_visibility(false);
                return;
            }
            // The callback refreshes _local_securities before any branch below reads it.
            if (localCallBack != null)
            {
                _local_securities = await localCallBack();
            }
            // The arguments are built before the null check on sort_field. Without a sort field
            // nothing is requested.
            SortArgs grid_sort_args = new SortArgs(visible_begin, visible_row_count, sort_order_type, sort_field);
            if (sort_field == null) return;

            // This is a one-shot flag. It is cleared at once, so only this request starts a timing
            // record.
            if (IsNeedCollectData)
            {
                IsNeedCollectData = false;
                _timeRecord = new TimeRecord
                {
                    ModuleName = "SecurityGridTimeCost",
                    PageName = BratenorData.GetCurPath(),
                    SubPageName = BratenorData.GetCurPath(1),
                };
            }
            // The watch list is filled by DoWachListSecurities and then falls through to
            // GetWebDataNoSort at the end.
            if (_block == Blocks.my_favourite)
            {
                await this.DoWachListSecurities();
            }
            else if (_block == Blocks.HoldStock)
            {
                // Held positions are paged by GetPositionData. The branch returns and skips the
                // final GetWebDataNoSort.
                await GetPositionData(grid_sort_args, visible_row_count);
                return;
            }
            else if (_block == Blocks.my_recent && sort_field == QuoteFields.zero)
            {
                // With no sort column, recent securities keep configuration order. Under mysort or
                // reversesort that order is first rearranged by CheckSort.
                var holdsecs = UserConfig.Current.securities;
                if (SelfStockManager.instance.sort_type == SelfStockSortType.mysort
                    || SelfStockManager.instance.sort_type == SelfStockSortType.reversesort)
                {
                    holdsecs = SelfStockManager.instance.CheckSort(holdsecs);
                }

                // The scrollbar covers the whole list. When visible_begin is at or past its end,
                // the grid is emptied.
                SetScrollbarMaxvalue(holdsecs.Count);
                if (holdsecs.Count - visible_begin <= 0)
                {
                    Securities = new List<Security>();
                    empty_security_grid();
                    return;
                }

                // Example: 25 securities, visible_begin 20 and 10 rows give GetRange(20, 5). The
                // earlier check guarantees that begin is below the count.
                try
                {
                    done_realy_data(holdsecs.GetRange(visible_begin, Math.Max(0, Math.Min(holdsecs.Count - visible_begin, visible_row_count))));
                }
                catch (Exception ex)
                {
                    // A failing slice is reported with begin, count and row count, and the method
                    // still goes on to GetWebDataNoSort.
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo("SecurityGridWidget", "done_realy_data", $"{visible_begin} {holdsecs.Count} {visible_row_count}"), ex);
                }
            }
            else if (_block == Blocks.my_recent)
            {
                // The daily position increase and the two rise-limit fields are sorted locally by
                // HandleLocalSort. A false result ends the request before GetWebDataNoSort.
                if (sort_field.FieldID.Equals(QuoteFields.position_increase_daily.FieldID) || sort_field.FieldID.Equals(QuoteFields.RiseLimitState.FieldID)
                || sort_field.FieldID.Equals(QuoteFields.RiseLimitType.FieldID))
                {
                    var is_req_quote = await HandleLocalSort(visible_row_count, grid_sort_args, false);
                    if (!is_req_quote)
                        return;
                }
                else
                {
                    // Any other sort column sends the configured recent list to SortHelper. An
                    // empty list clears the grid first.
                    var securities = UserConfig.Current.securities;
                    if (securities.Count <= 0)
                    {
                        Securities = new List<Security>();
                        empty_security_grid();
                        return;
                    }
                    var result_securites = await SortHelper.SecuriteisSortedAsync(securities, grid_sort_args);
                    handle_security_list_request(result_securites);
                }
            }
            else
            {
                // Self-made and strategy blocks are read from BlockStockManager, and bad or null
                // codes are filtered out.
                if (_block.IsSelfBlockOrStrategyBlock() == true)
                {
                    int block_id = _block.id;
                    var my_securites = BlockStockManager.current.GetBlockSecurities(block_id);
                    my_securites = my_securites.Where(code => Security.IsNullOrBad(code) == false).ToList();
                    if (my_securites.Count == 0)
                    {
                        // An empty block falls back to the query string stored for it. That query
                        // is resolved into securities by HandleSecuritiesFromWencaiAsync.
                        var xnquery = BlockStockManager.current.GetBlockXn(_block.id);
                        if (!string.IsNullOrEmpty(xnquery))
                        {
                            my_securites = await HandleSecuritiesFromWencaiAsync(xnquery);
                        }
                    }
                    // With still no securities, pushing stops and the scrollbar range becomes 0.
                    // Securities takes the null or empty list, and UpdateAvgHandle receives
                    // -99999, the same value the local-sort failure path sends.
                    if (my_securites == null || my_securites.Count <= 0)
                    {
                        PushStop();
                        SetScrollbarMaxvalue(0);
                        Securities = my_securites;
                        UpdateAvgHandle?.Invoke(-99999);
                        return;
                    }

                    // The block list becomes the local list. SmartStockPickVM receives a new list
                    // built from local_securities.
                    _local_securities = my_securites;
                    SmartStockPickVM.CurIntance.UpdateSecurities(this.Block.id, local_securities.ToList());

                    if (sort_field.FieldID.Equals(QuoteFields.position_increase_daily.FieldID) || sort_field.FieldID.Equals(QuoteFields.RiseLimitState.FieldID)
                    || sort_field.FieldID.Equals(QuoteFields.RiseLimitType.FieldID))
                    {

                        // When HandleLocalSort reports false, pushing stops and the rows are
                        // cleared. The scrollbar is hidden. This branch returns in either case.
                        var is_req_quote = await HandleLocalSort(visible_row_count, grid_sort_args, true);
                        if (!is_req_quote)
                        {
                            // 处理异常逻辑
                            PushStop();
                            Securities = null;
                            set_scroll_bar_visibility(false);
                            UpdateAvgHandle?.Invoke(-99999);
                        }
                        return;
                    }

                    // GetWebDataBySort returns true when it has handled this sort itself, and then
                    // nothing else is requested.
                    var is_webPush = await GetWebDataBySort(my_securites, grid_sort_args, visible_row_count, visible_begin);
                    if (is_webPush)
                        return;

                    // With no sort column, block order is kept (rearranged by CheckSort under
                    // mysort or reversesort). Example: 8 securities with visible_begin 10 give
                    // start min(10, 8) = 8 and length max(0, min(-2, rows)) = 0, so an empty page
                    // is shown instead of an exception.
                    if (sort_field.Equals(QuoteFields.zero))
                    {
                        if (SelfStockManager.instance.sort_type == SelfStockSortType.mysort || SelfStockManager.instance.sort_type == SelfStockSortType.reversesort)
                        {
                            _local_securities = SelfStockManager.instance.CheckSort(_local_securities);
                        }
                        SetScrollbarMaxvalue(_local_securities.Count);
                        // The stock_rate function also asks GetRisePercentage(true) before the
                        // page is shown.
                        if (weldalio_func == weldalio_function.stock_rate)
                            GetRisePercentage(true);
                        done_realy_data(_local_securities.GetRange(Math.Min(visible_begin, _local_securities.Count), Math.Max(0, Math.Min(_local_securities.Count - visible_begin, visible_row_count))));
                        await GetWebDataNoSort();
                        return;
                    }
                    else
                    {
                        // Server-side sort of the whole block. A timeout schedules a new request.
                        var result_securites = await SortHelper.SecuriteisSortedAsync(my_securites, grid_sort_args);
                        if (result_securites.ErrorCode == SortedError.SortedTimeOut)
                        {
                            DoRequestAgain();
                            return;
                        }

                        // block_id was captured before the await. A reply for a block the user has
                        // left is discarded.
                        if (block_id != _block.id)
                            return;

                        // An industry sort's total is replaced by the block size.
                        if (grid_sort_args.sort_by.Equals(QuoteFields.industry))
                        {
                            result_securites.TotalCount = my_securites.Count;
                        }
                        // The sorted total drives the scrollbar only when it is positive, differs
                        // from the block size and the column is not a query field. Otherwise the
                        // block size is used.
                        if (!(sort_field is IwencaiField) && result_securites.TotalCount != my_securites.Count && result_securites.TotalCount > 0)
                            SetScrollbarMaxvalue(result_securites.TotalCount);
                        else
                            SetScrollbarMaxvalue(my_securites.Count);

                        handle_security_list_request(result_securites);
                    }
                }
                else if (_block == Blocks.local_securities)
                {
                    // local_securities grids work on the list prepared earlier. An empty or null
                    // list only stops pushing.
                    var securites = _local_securities;

                    if (securites == null || securites.Count <= 0)
                    {
                        PushStop();
                        return;
                    }

                    // Main-contract lists sort the daily position increase and the futures price
                    // difference locally. With no sort column they show their own order.
                    if (is_MainContractorKind)
                    {
                        if (sort_field.FieldID.Equals(QuoteFields.position_increase_daily.FieldID) || sort_field.Equals(QuoteFields.futures_price_diff))
                        {
                            await HandleLocalSort(visible_row_count, grid_sort_args, false);
                            return;
                        }
                    }

                    if (is_MainContractorKind && sort_field == QuoteFields.zero)
                    {
                        done_realy_data(securites.GetRange(visible_begin, Math.Max(0, Math.Min(securites.Count - visible_begin, visible_row_count))));
                        SetScrollbarMaxvalue(securites.Count);
                        return;
                    }

                    // && binds tighter than ||. So this branch is taken for is_special_grid with
                    // the daily position increase, or for either rise-limit field whatever
                    // is_special_grid is.
                    if (is_special_grid && sort_field.FieldID.Equals(QuoteFields.position_increase_daily.FieldID) || sort_field.FieldID.Equals(QuoteFields.RiseLimitState.FieldID)
                    || sort_field.FieldID.Equals(QuoteFields.RiseLimitType.FieldID))
                    {
                        await HandleLocalSort(visible_row_count, grid_sort_args, true);
                        return;
                    }

                    // For option quotes, the daily position increase is sorted locally unless the
                    // first local security is in the Shanghai fund market.
                    if (is_quamevik_for_option)
                    {
                        if (sort_field.FieldID.Equals(QuoteFields.position_increase_daily.FieldID) && _local_securities != null && _local_securities.Count != 0 && !_local_securities[0].Market.Equals(Markets.ShanghaiFund))
                        {
                            await HandleLocalSort(visible_row_count, grid_sort_args, false);
                            return;
                        }
                    }

                    if (is_optionexeprice)
                    {
                        // Rows whose exercise price shows "--" are dropped, and the rest are
                        // ordered by exercise price: ascending when order is 0, descending
                        // otherwise. The ordered keys replace _local_securities, so the dropped
                        // rows leave the list.
                        var localData = LocalData
                               .Where(q => q.Value[QuoteFields.exerciseprice].ValueAsString() != "--")
                               ?.ToDictionary(q => q.Key, o => o.Value);

                        _local_securities = (grid_sort_args.order != 0 ? localData.OrderByDescending(q => q.Value[QuoteFields.exerciseprice].ValueAsDouble())?.ToDictionary(q => q.Key, o => o.Value).Keys.ToList()
                                : localData.OrderBy(q => q.Value[QuoteFields.exerciseprice].ValueAsDouble())?.ToDictionary(q => q.Key, o => o.Value)
                                             .Keys.ToList());
                        securites = _local_securities;
                        done_realy_data(securites.GetRange(visible_begin, Math.Max(0, Math.Min(securites.Count - visible_begin, visible_row_count))));
                        SetScrollbarMaxvalue(securites.Count);

                        return;
                    }

                    // Second-level option grids skip sorting entirely: only GetStockLink is
                    // called, then the method ends with GetWebDataNoSort.
                    if (this.is_option_second)
                    {
                        StockLinkClass.instance.GetStockLink("");
                    }
                    else
                    {

                        if (sort_field.FieldID == QuoteFields.SCZTTIME.FieldID || sort_field.FieldID == QuoteFields.ZZZTTIME.FieldID)
                        {
                            // Limit-up time columns are sorted by GetLimitUpSortSecurity. Example:
                            // 20 results with visible_begin 30 give start 19 and a 1-row page. An
                            // empty dictionary falls through to the server sort.
                            var dic = await GetLimitUpSortSecurity(securites, visible_row_count);
                            if (dic.Count > 0)
                            {
                                SetScrollbarMaxvalue(securites.Count);
                                int start = Math.Max(0, Math.Min(visible_begin, dic.Count - 1));
                                done_realy_data(dic.Keys.ToList().GetRange(start, Math.Max(0, Math.Min(dic.Count - start, visible_row_count))));
                                return;
                            }
                        }

                        // Grids that support sort settings, with no sort column, are sorted by
                        // full code descending instead.
                        if (is_support_sort_settting && grid_sort_args.sort_by.Equals(QuoteFields.zero))
                        {
                            grid_sort_args.sort_by = QuoteFields.full_code;
                            grid_sort_args.order = SortOrder.Descending;
                        }

                        var result_securites = await SortHelper.SecuriteisSortedAsync(securites, grid_sort_args);
                        if (result_securites.ErrorCode == SortedError.SortedTimeOut)
                        {
                            DoRequestAgain();
                            return;
                        }

                        // Query and industry sorts report the input list size as the total and the
                        // scrollbar range.
                        if (grid_sort_args.sort_by is IwencaiField || grid_sort_args.sort_by.Equals(QuoteFields.industry))
                        {
                            result_securites.TotalCount = securites.Count;
                            SetScrollbarMaxvalue(result_securites.TotalCount);
                        }

                        handle_security_list_request(result_securites);
                    }
                }
                else if (IsStockPool)
                {
                    // Fields listed in V3Fields are sorted by SecuritiesSortByFieldV3 over the
                    // whole local list.
                    if (V3Fields.Contains(sort_field))
                    {
                        await SecuritiesSortByFieldV3(_local_securities, visible_row_count);
                        return;
                    }

                    Dictionary<Security, Dictionary<Field, object>> NoEffectiveSecurity = null;
                    // For locally held fields, rows whose value displays "--" are set aside, and
                    // the rest are ordered by the field's format from CodeFieldDic. Order 0 is
                    // ascending and any other order is descending.
                    if (grid_sort_args.sort_by.IsBelongsToLocal() && StockPoolData != null)
                    {
                        NoEffectiveSecurity = StockPoolData.data
                             .Where(q => q.Value[grid_sort_args.sort_by].ValueAsString() == "--")?.ToDictionary(q => q.Key, o => o.Value);
                        var updateLocal = StockPoolData.data
                             .Where(q => !NoEffectiveSecurity.Keys.Contains(q.Key))?.ToDictionary(q => q.Key, o => o.Value);

                        if (grid_sort_args.order == 0)
                        {
                            if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.Code)
                            {

                                _local_securities = updateLocal.OrderBy(q => q.Value[grid_sort_args.sort_by])
                                               ?.ToDictionary(q => q.Key, o => o.Value).Keys?.ToList();

                            }
                            else if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.Double)
                            {
                                _local_securities = updateLocal.OrderBy(q => Convert.ToDouble(q.Value[grid_sort_args.sort_by]))
                                               ?.ToDictionary(q => q.Key, o => o.Value).Keys?.ToList();

                            }
                            else if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.YYMDTime)
                            {
                                _local_securities = updateLocal.OrderBy(q => DateTime.ParseExact(q.Value[grid_sort_args.sort_by].ValueAsString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture))
                                                                          ?.ToDictionary(q => q.Key, o => o.Value).Keys?.ToList();

                            }
                            else if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.YYMDHMSTime)
                            {
                                _local_securities = updateLocal.OrderBy(q => DateTime.ParseExact(q.Value[grid_sort_args.sort_by].ValueAsString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture))
                                                                          ?.ToDictionary(q => q.Key, o => o.Value).Keys?.ToList();

                            }
                        }
                        else
                        {
                            if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.Code)
                            {

                                _local_securities = updateLocal.OrderByDescending(q => q.Value[grid_sort_args.sort_by])
                                               ?.ToDictionary(q => q.Key, o => o.Value).Keys?.ToList();

                            }
                            else if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.Double)
                            {
                                _local_securities = updateLocal.OrderByDescending(q => Convert.ToDouble(q.Value[grid_sort_args.sort_by]))
                                               ?.ToDictionary(q => q.Key, o => o.Value).Keys?.ToList();

                            }
                            else if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.YYMDTime)
                            {
                                _local_securities = updateLocal.OrderByDescending(q => DateTime.ParseExact(q.Value[grid_sort_args.sort_by].ValueAsString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture))
                                                                          ?.ToDictionary(q => q.Key, o => o.Value).Keys?.ToList();

                            }
                            else if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.YYMDHMSTime)
                            {
                                _local_securities = updateLocal.OrderByDescending(q => DateTime.ParseExact(q.Value[grid_sort_args.sort_by].ValueAsString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture))
                                                                          ?.ToDictionary(q => q.Key, o => o.Value).Keys?.ToList();
                            }
                        }
                    }

                    // securites is the same list object as _local_securities, so the "--" rows
                    // appended next appear at its end. Example: sorted [A, B] with set-aside [C]
                    // becomes [A, B, C]. A row is skipped when its ToString already matches an
                    // entry.
                    var securites = _local_securities;
                    if (NoEffectiveSecurity != null)
                    {
                        foreach (var item in NoEffectiveSecurity.Keys)
                        {
                            if (!_local_securities.Any(q => q.ToString() == item.ToString()))
                                _local_securities.Add(item);
                        }

                    }

                    if (securites == null || securites.Count <= 0)
                    {
                        PushStop();
                        return;
                    }

                    // Under mysort or reversesort, CheckSort builds the order into securites only.
                    // _local_securities keeps its field-sorted order.
                    if (IsHasCheckNameBlock)
                    {
                        if (SelfStockManager.instance.sort_type == SelfStockSortType.mysort || SelfStockManager.instance.sort_type == SelfStockSortType.reversesort)
                        {
                            securites = SelfStockManager.instance.CheckSort(securites);
                        }
                    }
                    // Local fields and the unsorted case are already in order, so they are sliced
                    // directly. start is clamped to count−1, so an overscrolled view still shows
                    // the last row.
                    if (grid_sort_args.sort_by.IsBelongsToLocal() || sort_field.Equals(QuoteFields.zero))
                    {
                        int start = Math.Max(0, Math.Min(visible_begin, securites.Count - 1));
                        done_realy_data(securites.GetRange(start, Math.Max(0, Math.Min(securites.Count - start, visible_row_count))));
                        SetScrollbarMaxvalue(securites.Count);
                        return;
                    }
                    else
                    {
                        var result_securites = await SortHelper.SecuriteisSortedAsync(securites, grid_sort_args);
                        if (result_securites.ErrorCode == SortedError.SortedTimeOut)
                        {
                            DoRequestAgain();
                            return;
                        }
                        // A non-positive total, or a query or industry sort, falls back to the
                        // input list size.
                        if (result_securites.TotalCount <= 0 || grid_sort_args.sort_by is IwencaiField || grid_sort_args.sort_by.Equals(QuoteFields.industry))
                        {
                            result_securites.TotalCount = securites.Count;
                        }
                        handle_security_list_request(result_securites);
                    }
                }
                else if (IsLimitUpPool)
                {
                    // Limit-up pool data comes from the nearest ChangeGridWidget ancestor. Without
                    // one nothing is requested.
                    ChangeGridWidget widget = WindowHelpers.GetNearestLogicalParentWithType<ChangeGridWidget>(this);

                    if (widget == null)
                    {
                        return;
                    }

                    // The current sort and viewport are copied into the widget before Request
                    // reads them.
                    widget.SortField = sort_field;
                    widget.SortType = sort_order_type;
                    widget.VisibleCount = visible_row_count;
                    widget.VisibleBegin = visible_begin;

                    var result = await widget.Request();
                    var securites = result.Securities;

                    // 如果按照股票名称排序, 必须要获取完整数据再排序
                    if (sort_field.Equals(QuoteFields.security_name))
                    {
                        // Request(true) fetches the complete data, which is sorted locally. Its
                        // IndexResult replaces the paged one.
                        var completeResult = await widget.Request(true);
                        result.IndexResult = completeResult.IndexResult;
                        securites = (await SortHelper.SecuriteisSortedAsync(completeResult.Securities, grid_sort_args)).Securities.ToList();
                    }

                    // For today's date the index result becomes StockPoolData. V3 fields refetch
                    // the complete data and sort every row through SecuritiesSortByFieldV3, then
                    // return before the scrollbar update.
                    if (DateAndMarketControlWidget.requestDateIsToday)
                    {
                        if (result.IndexResult != null)
                        {
                            StockPoolData = result.IndexResult;
                            if (V3Fields.Contains(sort_field))
                            {
                                var newResult = await widget.Request(true);
                                securites = newResult.Securities;
                                StockPoolData = newResult.IndexResult;
                                await SecuritiesSortByFieldV3(securites, securites.Count);
                                return;
                            }

                            _securities = securites;
                            done_realy_data(securites);
                        }
                    }
                    else
                    {
                        // For another date the live feed stops and the rows are replaced. The
                        // index result is written into the data table and the selection is reset.
                        IsHasCheckTable = false;
                        StopDataFeed();
                        _securities?.Clear();
                        _securities = securites;
                        if (result.IndexResult != null)
                            UpdateLocalDataMultiSecurityToDataTable(result.IndexResult);
                        SetNormalSelectItem();
                    }

                    // Both date cases end with the scrollbar range at result.Total.
                    SetScrollbarMaxvalue(result.Total);
                }
                else if (_block.Equals(Blocks.market_type))
                {
                    // Only the UK market flag yields a market. Any other case gives null, and the
                    // request stops.
                    var market = !is_uk_market ? null as Market : Markets.UKQBYG as Market;
                    if (Weldalio.Core.Market.IsNullOrBad(market))
                        return;

                    var result_securites = await SortHelper.MarketSortedAsync(market, grid_sort_args);
                    if (result_securites.ErrorCode == SortedError.SortedTimeOut)
                    {
                        DoRequestAgain();
                        return;
                    }

                    handle_security_list_request(result_securites);
                }
                else if (_block == Blocks.china_hongkong_compare && sort_field.Equals(QuoteFields.AH_PREMIUM))
                {
                    request_compare_exchange_rate_sort_securites();
                    return;
                }
                else if (_block == Blocks.kezhuan_bonds && sort_field is QuoteField && CalculatorCenter.IsSpecialCalclatorId(sort_field as QuoteField))
                {
                    RequestBondsSpecialCalcSortSecurites();
                    return;
                }
                else if (_block == Blocks.kezhuan_bonds && sort_field is QuoteField && sort_field.Equals(Weldalio.Core.QuoteFields.ZGIndustry))
                {
                    RequestBondsSpecialCalcSortSecuritesByZGIndustry();
                    return;
                }
                else if (_block == Blocks.recent_focus_block)
                {
                    request_recent_block_securites();
                    return;
                }
                else if (_block == Blocks.china_hongkong_compare && (int)sort_field.FieldID > 0)
                {
                    // A null compare list stops the request. Otherwise it becomes the local list
                    // and is sorted on the server.
                    var securites = await china_hongkong_compare_data.instance.get_stock_list();
                    if (securites == null)
                    {
                        return;
                    }
                    _local_securities = securites;
                    var result_securites = await SortHelper.SecuriteisSortedAsync(securites, grid_sort_args);
                    handle_security_list_request(result_securites);
                }
                else if (sort_field.FieldID == QuoteFields.LocalSecurities.FieldID)
                {
                    // LocalSecurities columns show the block's list from InitTransXml unsorted,
                    // sliced from visible_begin.
                    var securites = Weldalio.Sdk.InitTransXml.GetSecuritiesByBlockId(Block);
                    if (securites == null)
                    {
                        return;
                    }
                    _local_securities = securites;
                    done_realy_data(securites.GetRange(visible_begin, Math.Max(0, Math.Min(securites.Count - visible_begin, visible_row_count))));
                    SetScrollbarMaxvalue(securites.Count);
                }
                else if (sort_field.FieldID.Equals(QuoteFields.position_increase_daily.FieldID) || sort_field.Equals(QuoteFields.futures_price_diff))
                {
                    // Position increase and futures price difference are sorted locally here too.
                    // A false result skips GetWebDataNoSort.
                    var is_req_quote = await HandleLocalSort(visible_row_count, grid_sort_args, false);
                    if (!is_req_quote)
                        return;
                }
                else if (_block == Blocks.china_hongkong_compare && (int)sort_field.FieldID < 0)
                {
                    request_compare_hk_sort_securites();
                    return;
                }
                else if (_block == Blocks.industry_type)
                {
                    if ((sort_field as IwencaiField) != null || sort_field is TelsatixField || sort_field.Equals(QuoteFields.industry))
                    {
                        // Query, Telsatix and industry fields request every related security (begin
                        // 0, count 0) by full code, then sort them locally. The total comes from
                        // the reply.
                        var response = await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(_security, 0, 0, QuoteFields.full_code, sort_order_type);
                        var reply_securities = new SortedCollectionReplyData(response);
                        if (reply_securities.securities.Count == 0)
                        {
                            // An empty reply is still passed on, with a total of 0, so the grid
                            // clears.
                            handle_security_list_request(new SortedResult { Securities = reply_securities.securities, TotalCount = reply_securities.securities.Count });
                            return;
                        }
                        var result_securites = await SortHelper.SecuriteisSortedAsync(reply_securities.securities, grid_sort_args);
                        // The scrollbar uses the number of securities received. The result's
                        // TotalCount takes reply_securities.total instead.
                        SetScrollbarMaxvalue(reply_securities.securities.Count);
                        result_securites.TotalCount = reply_securities.total;
                        handle_security_list_request(result_securites);
                        return;
                    }
                    else
                    {
                        var sec = _security;
                        // Rise-limit and limit-up time columns are handled by DoLimitUpSecurities,
                        // which hands its page straight to done_realy_data.
                        if (sort_field.FieldID.Equals(QuoteFields.RiseLimitState.FieldID) || sort_field.Equals(QuoteFields.RiseLimitType)
                        || sort_field.FieldID.Equals(QuoteFields.SCZTTIME.FieldID) || sort_field.Equals(QuoteFields.ZZZTTIME))
                        {
                            await this.DoLimitUpSecurities(visible_begin, visible_row_count, true, this.done_realy_data).ConfigureAwait(false);
                            return;
                        }
                        // begin is captured so that a reply arriving after the user scrolls, or
                        // after the row count changes, can be dropped.
                        var begin = visible_begin;
                        var response = await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(sec, visible_begin, visible_row_count, sort_field as QuoteField, sort_order_type);

                        if (response.IsTimeOutResponse == true)
                        {
                            DoRequestAgain();
                            return;
                        }

                        if (begin != visible_begin || visible_row_count != this.currentRowsCount)
                        {
                            return;
                        }

                        // _security may have changed during the await. Only a reply for the same
                        // security is shown.
                        if (sec.Equals(this._security))
                        {

                            var reply_securities = new SortedCollectionReplyData(response);
                            // For these columns GetSortSecurity reorders the page. An empty
                            // dictionary falls back to the reply as received.
                            if (sort_field.FieldID.Equals(QuoteFields.RiseLimitState.FieldID) || sort_field.FieldID.Equals(QuoteFields.RiseLimitType.FieldID)
                            || sort_field.FieldID.Equals(QuoteFields.SCZTTIME.FieldID) || sort_field.FieldID.Equals(QuoteFields.ZZZTTIME.FieldID))
                            {
                                var dic = await GetSortSecurity(visible_row_count, reply_securities);
                                if (dic.Count > 0)
                                {
                                    done_realy_data(dic);
                                    return;
                                }
                            }

                            handle_security_list_request(new SortedResult() { Securities = reply_securities.securities, TotalCount = reply_securities.total });
                        }
                    }
                }
                else if (is_market_request)
                {
                    // Market-based grids are filled by ResquestSecurityByMarket.
                    ResquestSecurityByMarket(_block);
                    return;
                }
                else if (grid_sort_args.IsBad)
                {
                    // 排序列字段等于grid_sort_args.IsBad 无需请求
                    return;
                }
                else if (this.is_new_three_new)
                {
                    // The two new-three flags each pass their own one-letter code to DealNewThree.
                    DealNewThree("Y");
                    return;
                }
                else if (this.is_new_three_add)
                {
                    DealNewThree("D");
                    return;
                }
                else
                {
                    // This is the default block path. Fresh arguments are adjusted by
                    // FilterRequestArgs before the block sort. A reply is dropped if args no
                    // longer matches visible_begin or currentRowsCount.
                    SortArgs args = new SortArgs(visible_begin, visible_row_count, sort_order_type, sort_field);
                    FilterRequestArgs(args);
                    var reply_data = await SortHelper.BlockSortedAsync(_block.id, args);
                    if (args.begin != visible_begin || args.count != currentRowsCount)
                    {
                        return;
                    }

                    if (reply_data.ErrorCode == SortedError.SortedTimeOut)
                    {
                        DoRequestAgain();
                        // A timeout schedules a new request and records a trace entry with this
                        // first code.
                        TraceIDControl.Instance.AddTraceID("BlockSortedTimeOut", 10000538, "板块请求超时", "1011", TraceIDControl.Instance.GetV2Ip());
                        return;
                    }

                    // For query and industry sorts a cached total for the block replaces the
                    // reply's total. Because || short-circuits, TryGetValue runs only when the
                    // reply's total is positive.
                    if (sort_field is IwencaiField || grid_sort_args.sort_by.Equals(QuoteFields.industry))
                    {
                        var total = reply_data.TotalCount;
                        if (total <= 0 || !_blockId2SecsMapCache.Value.TryGetValue(_block.id, out total))
                        {
                            // On a cache miss or a non-positive total, the block is requested
                            // again sorted by rise percentage, descending. Example: reply total 0
                            // with the fallback total 42 caches 42 for this block id.
                            args.sort_by = QuoteFields.rise_percentage;
                            args.order = SortOrder.Descending;
                            var realreply_data = await SortHelper.BlockSortedAsync(_block.id, args);
                            // The fallback reply's total is always taken; when the first reply
                            // had no rows, the fallback reply is shown instead.
                            total = realreply_data.TotalCount;
                            if (reply_data.Securities.Count <= 0)
                            {
                                reply_data = realreply_data;
                            }
                            _blockId2SecsMapCache.Value[_block.id] = total;
                        }

                        reply_data.TotalCount = total;
                        SetScrollbarMaxvalue(reply_data.TotalCount);
                    }
                    // A bad reply or a non-positive total triggers a retry and a second trace
                    // code, but the reply is still handed on below.
                    if (reply_data.IsBad() || reply_data.TotalCount <= 0)
                    {
                        DoRequestAgain();
                        TraceIDControl.Instance.AddTraceID("BlockSortedTimeOut", 10000538, "板块请求超时", "1012", TraceIDControl.Instance.GetV2Ip());
                    }
                    handle_security_list_request(reply_data);
                }
            }

            // Branches that did not return continue here, so their rows also get GetWebDataNoSort.
            await GetWebDataNoSort();
        }
    }
}
