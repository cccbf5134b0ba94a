/*
 * Loads the securities for the grid's visible row window, choosing the source by the current block
 * and sort field. request_securites first stops the delay timer and returns early when the grid is
 * not ready, has several rows selected or has a bad block. It then picks one branch: some branches
 * page a list held in memory with GetRange and pass it to done_realy_data, and others ask
 * NewProtocol.DataCenter for a sorted or paged list and pass the reply to
 * handle_security_list_request. Timed-out replies call DoRequestAgain, and empty lists call
 * PushStop or empty_security_grid. The branches share visible_begin, sort_field, sort_order_type,
 * _block and _local_securities.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Automation;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Interop;
using System.Windows.Resources;
using WeldalioSocket;
using TerminalPoco;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.Internals;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Tools;
using Weldalio.Sdk.ModuleModel;
using NewThreeUI;
using static Weldalio.Sdk.CommonHelpers;
using WeldalioDataWidget.Model.Extension;
using static Weldalio.Api.Quotes.IntellectSpotService;

namespace Weldalio.Widgets.B2B
{
    /// <summary>
    /// 智能表格行情
    /// </summary>
    public partial class IntradeGridWidget : Widget,ISecuritiesSettable,IFieldsSettable,ISecurityCastable,IBlockSettable,ISecuritySettable,ISpecialTemp,ISecurityGridConfigurable,IMarketSupportable,IFunctionSettable,ILocalSecuritiesSettable,IIntradeBoardTypeSettable,IBelongsLocation,IConstituentStock,IGridConf,ISecondCastGroup,IIndexSettable,IScollToSpecifyIndex,IMainAndFollow,ISetStockPoolDataSettable,IShanghaiFuturesGettabe,IWeekEventLanguage,IIntradeLocalDataSettable,ISecuritiesChangedable,IGotoMainWindow,IFrozenColumnCountSettable,ILocalDataChanged,IIntradeQueryCountSettable,ISecurityGridVScrollPositionChanged,IIntradeGridMenuItems,IIntradeRequestFields,ISecurityGridConfig,ISetSecurityGridUI,IIntradeGridMouseEvents
    {
         /// <summary>
         /// Declared async void, so callers cannot await it, and each await lets other UI work run
         /// before the branch goes on. Branch order matters because conditions overlap. For
         /// example, china_hongkong_compare with AH_PREMIUM is tested before the positive-FieldID
         /// case, and the general position_increase_daily test comes after the block-specific
         /// branches.
         /// </summary>
         public async void request_securites()
        {
            
            // Stops DelayRequestTimer before any of the early returns below, so every call that
            // reaches this point stops it.
            DelayRequestTimer.Stop();
            // No request is made while the widget is unloaded or hidden, has no columns, or has
            // zero width.
            if (!IsLoaded || !IsVisible || data_grid.Columns.Count == 0 || this.ActualWidth <= 0)
            {
                return;
            }
            // With more than one row selected the current page is left as it is, so a refresh does
            // not reset the selection.
            if (data_grid.SelectedItems.Count > 1) return;
            if (_block.IsBad)
            {
                set_scroll_bar_visibility(false); return;
            }
            if (this.Visibility != Visibility.Visible) return;

            // MultiSelectSecurities is cleared only when neither left Shift nor left Ctrl is held;
            // the right-hand modifier keys are not checked.
            if (Keyboard.IsKeyUp(Key.LeftShift) && Keyboard.IsKeyUp(Key.LeftCtrl))
            {
                MultiSelectSecurities.Clear();
            }

            // portview_size is cast to short, so a zero or negative result hides the scrollbar and
            // stops here.
            short visible_row_count = ((short)manager.portview_size);
            if (visible_row_count <= 0) { set_scroll_bar_visibility(false); return; }

            // grid_sort_args carries the page window (visible_begin, visible_row_count) and the
            // sort, and the server requests below reuse it. It is built before sort_field is
            // null-checked.
            SortArgs grid_sort_args = new SortArgs(visible_begin, visible_row_count, sort_order_type,
                                                    sort_field);
            if (sort_field == null) return;
            if (_block == Blocks.my_favourite)
            {
                await DoWachListSecurities();
            }
            else if ((_block == Blocks.my_recent) && (sort_field == QuoteFields.zero))
            {

                // With the zero field the recent list is paged in memory. For example, with 30
                // securities, visible_begin 20 and 15 rows, GetRange(20, min(10, 15)) yields 10
                // rows.
                List<Security> securities = UserConfig.Current.securities;
                if (SelfStockManager.instance.sort_type == SelfStockSortType.UserDefind)
                {
                    securities = SelfStockManager.instance.CheckSort(securities);
                }
                // The scrollbar maximum is set from the full count before the range check, so it
                // stays correct even when the page comes out empty.
                set__scrollbar_maxvalue(securities.Count);
                // When visible_begin is at or past the end of the list, for example after the list
                // shrank, the grid is emptied instead of calling GetRange out of range.
                if ((securities.Count - visible_begin) <= 0)
                {
                    this.securities = new List<Security>();
                    empty_security_grid();
                    return;
                }
                done_realy_data(securities.GetRange(visible_begin, Math.Max(0, Math.Min(securities.Count - visible_begin, visible_row_count))));

            }
            else if (_block == Blocks.my_recent)
            {


                // Sorting by position_increase_daily is done through HandleLocalSort instead of
                // the server sort request.
                if (sort_field.FieldID.Equals(QuoteFields.position_increase_daily.FieldID))
                {
                    await HandleLocalSort(visible_row_count, grid_sort_args);
                    return;
                }
                List<Security> securities = UserConfig.Current.securities;
                // An empty recent list clears the grid without sending a server request.
                if (securities.Count <= 0) { this.securities = new List<Security>(); empty_security_grid(); return; }
                SortedCollectionReplyData reply = new SortedCollectionReplyData(
                    await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, grid_sort_args), grid_sort_args);
                handle_security_list_request(reply);
            }
            else if (_block.IsSelfBlockOrStrategyBlock())
            {
                // Self and strategy blocks also sort position_increase_daily through
                // HandleLocalSort, and a false result is treated as no data.
                if (sort_field.FieldID.Equals(QuoteFields.position_increase_daily.FieldID))
                {
                    if (!await HandleLocalSort(visible_row_count, grid_sort_args))
                    {
                        PushStop();
                        securities = null;
                        set_scroll_bar_visibility(false);
                        // The -99999 value is sent only when at least one handler is attached to
                        // UpdateAvgHandle.
                        if (UpdateAvgHandle != null && UpdateAvgHandle.GetInvocationList().Length != 0)
                        {
                            UpdateAvgHandle(-99999);
                        }
                        return;
                    }
                }
                else
                {
                    List<Security> securities = BlockStockManager.current.GetBlockSecurities(_block.id);
                    // Null or bad entries are dropped before any count check, so a block holding
                    // only bad entries counts as empty.
                    securities = securities.Where((code) => { return !Security.IsNullOrBad(code); }).ToList();
                    //是xuangu块  带入选股条件进行选股
                    if (securities.Count == 0)
                    {
                        // When the block has no stored members but a non-empty xn string, its
                        // members come from HandleSecuritiesFromWencaiAsync with that string.
                        string xn = BlockStockManager.current.GetBlockXn(_block.id);
                        if (!string.IsNullOrEmpty(xn))
                        {
                            securities = await HandleSecuritiesFromWencaiAsync(xn);
                        }
                    }
                    // A null or empty result stops pushing, stores that result in securities,
                    // hides the scrollbar and signals subscribers the same way as the failed local
                    // sort above.
                    if (securities == null || securities.Count <= 0)
                    {
                        PushStop();
                        this.securities = securities; set_scroll_bar_visibility(false);
                        if (UpdateAvgHandle != null && UpdateAvgHandle.GetInvocationList().Length != 0)
                        {
                            UpdateAvgHandle(-99999);
                        }
                        return;
                    }
                    // _local_securities keeps the full member list so later code works from the
                    // same set as this request.
                    _local_securities = securities;
                    // The zero field means no server sort. The list is reordered only when
                    // SelfStockManager uses UserDefind order, and is then paged in memory with the
                    // same range formula as the recent list.
                    if (sort_field.Equals(QuoteFields.zero))
                    {
                        if (SelfStockManager.instance.sort_type == SelfStockSortType.UserDefind)
                        {
                            _local_securities = SelfStockManager.instance.CheckSort(_local_securities);
                        }
                        set__scrollbar_maxvalue(_local_securities.Count);
                        if ((_local_securities.Count - visible_begin) <= 0)
                        {
                            this.securities = new List<Security>();
                            empty_security_grid();
                            return;
                        }
                        done_realy_data(_local_securities.GetRange(visible_begin,
                                        Math.Max(0, Math.Min(_local_securities.Count - visible_begin, visible_row_count))));
                        return;
                    }
                    // Every other sort field is sent to the server with the full member list and
                    // the page window, and a timed-out reply schedules a retry.
                    var _response = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, grid_sort_args);
                    if (_response.IsTimeOutResponse())
                    {
                        DoRequestAgain();
                        return;
                    }
                    SortedCollectionReplyData reply = new SortedCollectionReplyData(_response, grid_sort_args);
                    handle_security_list_request(reply);
                }
            }
            else if (_block == Blocks.local_securities)
            {
                List<Security> securities = _local_securities;

                if (securities == null || securities.Count <= 0) { PushStop(); return; }

                // The local_securities block passes the whole stored list with no paging by
                // visible_begin.
                done_realy_data(securities);
            }
            else if (IsStockPool)
            {
                // NoEffectiveSecurity holds the stock-pool entries whose sort value shows as "--".
                // These are left out of the sort and appended afterwards.
                Dictionary<Security, Dictionary<Field, object>> NoEffectiveSecurity = null;
                if (grid_sort_args.sort_by.IsLocal() && StockPoolData != null)
                {
                    NoEffectiveSecurity = StockPoolData.data.Where(q => q.Value[grid_sort_args.sort_by].ValueAsString() == "--").ToDictionary(q => q.Key, o => o.Value);

                    // DicDatas holds the entries with a real value, and only these are ordered.
                    var DicDatas = StockPoolData.data.Where(q => !NoEffectiveSecurity.Keys.Contains(q.Key)).ToDictionary(q => q.Key, o => o.Value);
                    if (grid_sort_args.order == SortOrder.Increase)
                    {
                        if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.IntDate)
                        {
                            _local_securities = DicDatas.OrderBy(q => q.Value[grid_sort_args.sort_by]).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.DoubLeqD)
                        {
                            _local_securities = DicDatas.OrderBy(q => Convert.ToDouble(q.Value[grid_sort_args.sort_by])).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.TrueDate)
                        {
                            _local_securities = DicDatas.OrderBy(q => DateTime.ParseExact(q.Value[grid_sort_args.sort_by].ValueAsString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture)).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.TrueTimeDate)
                        {
                            _local_securities = DicDatas.OrderBy(q => DateTime.ParseExact(q.Value[grid_sort_args.sort_by].ValueAsString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture)).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                    }
                    else
                    {
                        // The descending branch mirrors the ascending one format by format, using
                        // OrderByDescending.
                        if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.IntDate)
                        {
                            _local_securities = DicDatas.OrderByDescending(q => q.Value[grid_sort_args.sort_by]).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.DoubLeqD)
                        {
                            _local_securities = DicDatas.OrderByDescending(q => Convert.ToDouble(q.Value[grid_sort_args.sort_by])).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.TrueDate)
                        {
                            _local_securities = DicDatas.OrderByDescending(q => DateTime.ParseExact(q.Value[grid_sort_args.sort_by].ValueAsString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture)).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                        else if (CodeFieldDic[grid_sort_args.sort_by] == CodeFieldFormat.TrueTimeDate)
                        {
                            _local_securities = DicDatas.OrderByDescending(q => DateTime.ParseExact(q.Value[grid_sort_args.sort_by].ValueAsString(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture)).ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                        }
                    }
                }
                // securities refers to the same list object as _local_securities, so the "--"
                // entries added below also appear in it.
                List<Security> securities = _local_securities;
                if (NoEffectiveSecurity != null)
                {
                    foreach (var item in NoEffectiveSecurity.Keys)
                    {
                        // Entries are compared by ToString, so a "--" entry already in the list is
                        // not added twice.
                        if (!_local_securities.Any(q => q.ToString() == item.ToString()))
                        {
                            _local_securities.Add(item);
                        }
                    }
                }

                if (securities == null || securities.Count <= 0) { PushStop(); return; }
                // For local sort fields the sorted pool list is paged in memory. For example, with
                // 8 entries, visible_begin 5 and 10 rows, 3 rows are shown and the scrollbar
                // maximum becomes 8.
                if (grid_sort_args.sort_by.IsLocal())
                {
                    if ((securities.Count - visible_begin) <= 0)
                    {
                        set__scrollbar_maxvalue(securities.Count);
                        this.securities = new List<Security>();
                        empty_security_grid();
                        return;
                    }
                    done_realy_data(securities.GetRange(visible_begin, Math.Max(0, Math.Min(securities.Count - visible_begin, (visible_row_count)))));
                    set__scrollbar_maxvalue(securities.Count);
                    return;
                }
                // For non-local sort fields the pool list is sent to the server for sorting, with
                // a retry on timeout.
                var _response = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, grid_sort_args);
                if (_response.IsTimeOutResponse())
                {
                    DoRequestAgain();
                    return;
                }
                SortedCollectionReplyData reply = new SortedCollectionReplyData(_response, grid_sort_args);
                handle_security_list_request(reply);
            }
            else if (_block.Equals(Blocks.market_type))
            {
                Market market = null;
                // Only the UK market flag picks a market here; otherwise market stays null and the
                // method returns.
                if (is_uk_market)
                {
                    market = Markets.UKQBYG;
                }

                if (market == null || market.IsBad) { return; }

                var response = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market,
                    visible_begin, visible_row_count, sort_field, sort_order_type);
                if (response.IsTimeOutResponse)
                {
                    DoRequestAgain();
                    return;
                }
                SortedCollectionReplyData reply_data = new SortedCollectionReplyData(response, grid_sort_args);
                // On the UK market an Iwencai sort with no total is dropped, so the rows already
                // shown stay in place.
                if (is_uk_market && grid_sort_args.sort_by is IwencaiField && reply_data.total <= 0) return;
                handle_security_list_request(reply_data);
            }
            else if (_block == Blocks.china_hongkong_compare && sort_field.Equals(QuoteFields.AH_PREMIUM))
            {
                // The next three branches hand the work to their own request methods, and these
                // calls are not awaited here.
                request_compare_exchange_rate_sort_securites();
            }
            else if (_block == Blocks.today_focus_block)
            {
                request_today_focus_securites();
            }
            else if (_block == Blocks.recent_focus_block)
            {
                request_recent_block_securites();
            }
            else if (_block == Blocks.china_hongkong_compare && (int)sort_field.FieldID > 0)
            {
                // The comparison stock list is awaited, and a null result leaves the grid as it
                // is.
                List<Security> securities = await china_hongkong_compare_data.instance.stock_list;
                if (securities == null) { return; }
                _local_securities = securities;
                SortedCollectionReplyData reply = new SortedCollectionReplyData(
                    await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, grid_sort_args), grid_sort_args);
                handle_security_list_request(reply);

            }
            else if (sort_field.FieldID == QuoteFields.LocalSecurities.FieldID)
            {

                // Securities for the LocalSecurities field come from InitTransXml for the current
                // block and are paged with the same range formula.
                var ss = InitTransXml.GetSecuritiesByBlockId(block);
                if (ss == null) { return; }
                _local_securities = ss;
                done_realy_data(ss.GetRange(visible_begin, Math.Max(0, Math.Min(ss.Count - visible_begin, visible_row_count))));
                set__scrollbar_maxvalue(ss.Count);
            }
            else if (sort_field.FieldID.Equals(QuoteFields.position_increase_daily.FieldID) || sort_field == QuoteFields.futures_price_diff)
            {
                // For the remaining blocks, position_increase_daily and futures_price_diff are
                // also sorted through HandleLocalSort.
                await HandleLocalSort(visible_row_count, grid_sort_args);
                return;
            }
            else if (_block == Blocks.china_hongkong_compare && (int)sort_field.FieldID < 0)
            {
                // Negative field IDs on the comparison block go to the Hong Kong sort request, and
                // positive ones were handled above.
                request_compare_hk_sort_securites();
            }
            else if (_block == Blocks.industry_type)
            {
                // The industry branch lists securities related to _security, and it needs a valid
                // security and valid sort args.
                if (Security.IsNullOrBad(_security) || grid_sort_args.IsBad || is_second_futures_stock_link) { return; }
                DataResponseV2 response;
                if (sort_field is IwencaiField)
                {
                    // For an Iwencai sort the full related list is fetched first (begin 0, count
                    // 0, ordered by full_code). That list is then sent for a sorted, paged
                    // request, and the total from the first reply is kept.
                    var __response = await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(_security,
                    0, 0, QuoteFields.full_code, sort_order_type);
                    SortedCollectionReplyData reply_securities = new SortedCollectionReplyData(__response);
                    // An empty related list is passed on as it is, so the grid shows no rows.
                    if (reply_securities.securities.Count == 0)
                    {
                        handle_security_list_request(reply_securities);
                        return;
                    }
                    SortedCollectionReplyData reply_securities_sorted = new SortedCollectionReplyData(
                        await NewProtocol.DataCenter.RequestSortedSecuritiesV2(reply_securities.securities
                        , grid_sort_args), grid_sort_args);
                    reply_securities_sorted.total = reply_securities.total;
                    handle_security_list_request(reply_securities_sorted);
                    return;
                }
                // sec captures the security asked for, and after the await the reply is used only
                // if _security still equals it, so a reply for a security chosen earlier is
                // dropped.
                var sec = _security;
                response = await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(sec, visible_begin,
                    visible_row_count, sort_field as QuoteField, sort_order_type);
                if (response.IsTimeOutResponse)
                {
                    DoRequestAgain();
                    return;
                }

                if (sec.Equals(_security))
                {
                    SortedCollectionReplyData reply_securities = new SortedCollectionReplyData(response);
                    handle_security_list_request(reply_securities);

                }
            }
            else if (is_market_request)
            {
                // Market-wide requests are handled by ResquestSecurityByMarket with the current
                // block.
                ResquestSecurityByMarket(_block);
            }  
            else if(grid_sort_args.IsBad) { return; }
            else if (is_new_three_new)
            {
                // The new-three lists differ only in the string code passed to DealNewThree.
                DealNewThree("Y");
            }
            else if (is_new_three_add)
            {
                DealNewThree("D");
            }
            else if (_block == Blocks.xiaogongmu_bonds && is_sh_bond)
            {
                // Bond blocks pass DealBond a code chosen by exchange and block, plus the row
                // count. The institutional block also passes true.
                DealBond("L", "", visible_row_count);
            }
            else if (_block == Blocks.xiaogongmu_bonds && is_sz_bond)
            {
                DealBond("@","", visible_row_count);
            }
            else if (_block == Blocks.jigouxiaogongmu_bonds && is_sz_bond)
            {
                DealBond("A", "", visible_row_count,true);
            }
            else
            {
                // The default path asks for a sorted page of the block by its id. args.begin is
                // taken from visible_begin at creation time.
                SortArgs args = new SortArgs(visible_begin, visible_row_count, sort_order_type, sort_field);
                DataResponseV2 response = await NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id, args);
                // If visible_begin changed during the await, for example because the user
                // scrolled, the reply belongs to an old window and is dropped.
                if (args.begin != visible_begin) return;
                if (response.IsTimeOutResponse)
                {
                    DoRequestAgain();
                    return;
                }
                SortedCollectionReplyData reply_securities = new SortedCollectionReplyData(response, args);
                // An empty Iwencai reply is ignored, so the rows already shown stay in place.
                if (sort_field is IwencaiField && reply_securities.securities.Count == 0) return;
                handle_security_list_request(reply_securities);
            }
        }
    }
}
