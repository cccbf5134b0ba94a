/*
 * Builds the grid's security list and sorts it. The list comes from a block compare source, a
 * per-market source for market blocks, or the widget's local list; if none gives any securities, a
 * sorted page is requested from the data center. Realtime values of the sort field are then
 * fetched for those securities. They are filtered and ordered on a worker thread, and the result
 * goes to handle_security_list_request. The method returns false when no securities were found and
 * true once the list has been handed on.
 */
using Battlefield.Engine;
using Battlefield.Models;
using Battlefield.Standard.DialogWindows;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using LeafUtility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;



namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget : Battlefield.Engine.NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable,
        INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable,
        IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex,
        IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged, System.Windows.IWeakEventListener, IPythonGroupEventHandleAble
    {
        /// <summary>
        /// grid_sort_args is used only for the final ordering, while the data-center fallback
        /// builds its own SortArgs from the widget's sort fields.
        /// </summary>
        async Task<bool> can_load_data_async(Weldalio.Core.SortArgs grid_sort_args, short visible_row_count)
        {
            try
            {
                // Starts empty so that a branch which assigns nothing, such as a non-market block
                // under market sorting, falls through to the data-center request.
                List<Security> list = new List<Security>();
                if (this.is_block_custom_sorting && this.is_market_request == false)
                    list = good_future_compare_data.instance.get_stock_list(this._block);
                else if (this.is_market_custom_sorting)
                {
                    //各市场请求数据
                    if (this._block.isMarketBlock)
                    {
                        Weldalio.Core.Market mk;
                        // The block's market selects which per-market list is read.
                        get_block_market(this._block, out mk);

                        list = Weldalio.Sdk.market_future_compare_data.instance.get_stock_list(mk);

                    }
                }
                else if (this.is_MainContractorKind || this.is_quamevik_for_option)
                {
                    // This list is used as it is held, so a null local list would fail at the
                    // Count check below.
                    list = this._local_securities;
                }

                if (list.Count == 0)
                {
                    // Requests only the window starting at visible_begin with visible_row_count
                    // rows, sorted by the widget's sort_order_type and sort_field.
                    var sortArgs = new Weldalio.Core.SortArgs(this.visible_begin, visible_row_count, sort_order_type, sort_field);
                    var sortedResult = new SortedCollectionReplyData(await DataCenterExtension.RequestSortedCollectionV2(Weldalio.Sdk.NewProtocol.DataCenter, this._block.id, sortArgs), sortArgs);
                    list = sortedResult.securities;
                }
                if (list.Any())
                {
                    // Only the sort field is requested, since it is the one value the ordering
                    // below needs.
                    var rsp_v2 = await DataCenterExtension.RequestRealtimeV2(Weldalio.Sdk.NewProtocol.DataCenter, list, new List<QuoteField>() { sort_field as QuoteField });
                    // Parsing, filtering and ordering run off the calling thread; only the
                    // finished reply is handed back.
                    var s = await Task.Run(() =>
                    {
                        var rrd = new Weldalio.Core.RealtimeReplyData(rsp_v2, new List<QuoteField>() { sort_field as QuoteField });

                        // 这边过滤掉不需要显示的合约
                        if (sort_field.Equals(Weldalio.Core.QuoteFields.futures_price_diff))
                        {
                            // The removals are skipped when the reply has no data.
                            if (rrd.data != null && rrd.data.Count > 0)
                            {

                                rrd.data.Remove(Security.FromString("USHI1B0016"));
                                rrd.data.Remove(Security.FromString("USHI1B0905"));
                                rrd.data.Remove(Security.FromString("USZI399300"));

                            }
                        }
                        //排序可以在这里排序
                        var r = Weldalio.Sdk.good_future_compare_data.instance.OrderBy(rrd.data, grid_sort_args);


                        // Carries the total from the ordering step along with the ordered
                        // securities.
                        return new SortedCollectionReplyData(r.Securities, r.Total);

                    });

                    // Runs after the await, back in the calling context.
                    this.handle_security_list_request(s);
                }
                else
                {
                    // False means neither a source nor the data center gave any securities.
                    return false;
                }
            }
            catch (Exception e)
            {
                throw e;
            }


            return true;
        }
    }

}
