/*
 * Sorts the security grid's list locally, outside the block's normal server ranking.
 * HandleLocalSort picks one source list from the widget's flags and current block, and takes the
 * first branch that matches. If that list is empty, it asks the data center for a server-sorted
 * collection instead. It then sets the scrollbar range from the list size and sorts. Rise-limit
 * fields go through their own sorter. Every other field first fetches realtime quotes for the sort
 * field, then sorts with the grid's sort arguments. Exceptions are reported to the APM statistics
 * center and are not rethrown.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Context.Tools;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Resource.Cursors;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Trade;
using Weldalio.Sdk.TradeData;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Serialization;

using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;

using SortArgs = Weldalio.Core.SortArgs;
using good_future_compare_data = Weldalio.Common.good_future_compare_data;
using market_future_compare_data = Weldalio.Common.market_future_compare_data;

namespace Weldalio.Widgets
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable,
                                          IBlockSettable, ISecuritySettable, ISpecialTemp,
                                          ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable,
                                          ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable,
                                          IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig,
                                          ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage,
                                          IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, ISecuritiesChangedable, IGotoMainWindow,
                                          IFrozenColumnCountSettable, IResetColumnSettable, ISecurityGridConfig, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, IInjectMenus, ISmallWindowConfig, ILocalSecuritiesCallBackAble, INewThemeColorChangedInterface,IOverlapFunction, IStoreBlockSettable, ITimerCallBackSettable, ICellShowProvider, ICustomBusinessCast,
                                          IMcpGetDataInterface,ISealedContainerInterface, IClawContext
        {
            /// <summary>
            /// Returns false when no source yields securities, when the rise-limit sorter fails, or
            /// when every quote reply is bad. useLocalSecurities sends the widget's local list down
            /// the local branch. grid_sort_args reaches only the general sorter. visible_row_count
            /// sizes the fallback request and is passed to the rise-limit sorter.
            /// </summary>
            private async Task<bool> HandleLocalSort(List<Core.Security> local_sec = null,
                                                     bool useLocalSecurities = false,
                                                     SortArgs grid_sort_args = null,
                                                     short visible_row_count = 0)
            {
                try
                {
                    List<Weldalio.Core.Security> list = new List<Weldalio.Core.Security>();
                    // Branch order decides the source. A block with custom sorting wins over every
                    // later branch, but only when this is not a market request.
                    if (is_block_custom_sorting && !is_market_request)
                    {
                        list = await good_future_compare_data.instance.get_stock_list(_block);
                    }
                    else if (is_market_custom_sorting)
                    {
                        // For a block that is not a market block, the list stays empty and the
                        // server fallback below takes over.
                        if (_block.isMarketBlock())
                        {
                            Core.Market market = null;
                            // market starts as null and is filled through the ref argument before
                            // the market's custom list is requested.
                            get_block_market(_block, ref market);
                            list = await market_future_compare_data.instance.get_stock_list(market);
                        }
                    }
                    else if (is_MainContractorKind || is_quamevik_for_option || is_special_grid || useLocalSecurities)
                    {
                        // This assigns the _local_securities list object itself, so the later
                        // steps receive that same list.
                        list = _local_securities;
                    }
                    else if (_block.Equals(Blocks.my_favourite))
                    {
                        // The favourite block's list depends on the current self-stock show type.
                        list = await GetSelfSecurities(_currentSelfStockShowType);
                    }
                    else if (_block.IsSelfBlockOrStrategyBlock())
                    {
                        // Null or bad entries in the block's stored securities are dropped, so
                        // they never reach the quote request or the sort.
                        list = (from code in BlockStockManager.current.GetBlockSecurities(_block.id)
                                where !Core.Security.IsNullOrBad(code)
                                select code).ToList();
                    }
                    else if (_block == Blocks.my_recent)
                    {
                        // Recent securities come straight from the current user configuration's
                        // list.
                        list = UserConfig.Current.securities;
                    }
                    else if (_block == Blocks.HoldStock)
                    {
                        list = await PositionManager.ToSecurities();
                    }
                    // An empty list, whether no branch matched or the chosen source had nothing,
                    // falls back to the server-sorted collection for the block, from the top down
                    // to the end of the visible page, so the page is cut from the whole ranking.
                    if (list.Count == 0)
                    {
                        // The second argument covers everything from the top through the last
                        // visible row. For example, visible_begin 40 with 20 visible rows gives
                        // 60. One-stop entries and the long-option block are excluded.
                        SortArgs request = new(0,
                            visible_begin + visible_row_count,
                            sort_order_type,
                            sort_field,
                            ExcludeOption.EXCLUDE_ONE_STOP,
                            null, ExcludeBlockIds.EXCLUDE_BLOCK_LONGOPT);

                        // Both the block id and the request go to the data center, and the request
                        // is kept for the reply wrapper.
                        var rsp = await NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id, request);
                        // The reply is wrapped together with the request that produced it, and its
                        // securities become the list.
                        Core.SortedCollectionReplyData data = new Core.SortedCollectionReplyData(rsp, request);

                        list = data.securities;
                    }

                    // The scrollbar maximum is set from the list count before sorting, including a
                    // count of 0 when even the fallback returned nothing.
                    SetScrollbarMaxvalue(list.Count);
                    if (list.Any())
                    {
                        // Rise-limit state and rise-limit type are the only fields sorted by the
                        // V3 path. A false result from that path is passed straight back.
                        if (sort_field.FieldID.Equals(QuoteFields.RiseLimitState.FieldID) ||
                            sort_field.FieldID.Equals(QuoteFields.RiseLimitType.FieldID))
                        {
                            var sort_result = await SecuritiesSortByFieldV3(list, visible_row_count);
                            if (sort_result == false)
                                return false;
                        }
                        else
                        {
                            //Get the quote
                            var rsp_v2 = await NewProtocol.DataCenter.RequestRealtimeV2(list, new List<QuoteField>() { sort_field as QuoteField });
                            // The method gives up only if every reply is bad; a partly bad reply
                            // still sorts. An empty reply also counts, because All is true on an
                            // empty sequence.
                            if (rsp_v2.All(rsp => rsp.IsBad))
                                return false;

                            //Sort: the list by the sort field's values over the grid's window (the SDK's sort of a
                            // list; the older in-place sorter this called is in no file).
                            var data = await SortHelper.SecuriteisSortedAsync(list, grid_sort_args, true);
                            // The sorted result is handed on in one call, and nothing after it in
                            // this method reads the result.
                            handle_security_list_request(data);
                        }
                    }
                    else
                    {
                        // Reached only when the chosen source and the server fallback both
                        // produced no securities.
                        return false;
                    }
                }
                catch (Exception e)
                {
                    // The widget and method names are recorded with the exception, and the
                    // exception is swallowed here.
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                        new WidgetStatisticInfo("SecurityGridWidget", "HandleLocalSort", ""), e);
                }
                return true;
            }
        }
}
