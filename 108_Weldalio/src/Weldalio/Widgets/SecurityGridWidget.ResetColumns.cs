/*
 * Collects the securities of the grid's current block in the current sort order and hands them on,
 * either as an event carrying the list plus a focus security (followcode) or as a SortedResult to
 * handle_multistock_request. The one method reads shared widget state: _block, sort_field,
 * sort_order_type, visible_begin, followcode, and _local_securities. Some branches also write back
 * to _local_securities. Sources differ by branch: user config, positions, cached local lists, a
 * parent ChangeGridWidget, the A/H compare data, data-center requests, or a block-level sort.
 * Branches are tested in order, so an earlier match shadows any later one that would also fit.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.TradeData;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.Plugin;
using Weldalio.UI;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Collections.Concurrent;
using Weldalio.Core.Interfaces;
using Weldalio.EventAggragetor;
using Weldalio.Table;
using System.Text.Json;

using SortArgs = Weldalio.Core.SortArgs;
using china_hongkong_compare_data = Weldalio.Common.china_hongkong_compare_data;

namespace Weldalio.Widgets
{
    public partial class SecurityGridWidget : Widget,
     Context.ISecuritiesSettable, Context.IFieldsSettable,
     ISecurityCastable, Context.IBlockSettable,
     Context.ISecuritySettable, ISpecialTemp,
     ISecurityGridConfigurable, IMarketSupportable,
     IFunctionSettable, ILocalSecuritiesSettable,
     IFavoriteSchemeSettable, IBoardTypeSettable,
     IBoardTypeSettable2, IBelongsLocation,
     IConstituentStock, IGridConf,
     IMiniAppConfig, ISecondCastGroup,
     Context.IIndexSettable, IScollToSpecifyIndex,
     IMainAndFollow, ISetStockPoolDataSettable,
     IShanghaiFuturesGettabe, UI.IWeekEventLanguage,
     IChangeCodeNotify, ILocalDataSettable,
     INotSupportSortFieldsSettable, ISecuritiesChangedable,
     IGotoMainWindow, IFrozenColumnCountSettable,
     IResetColumnSettable, ISecurityGridConfig,
     ISetSecurityGridUI, ISecurityGridVScrollPositionChanged,
     IInjectMenus, ISmallWindowConfig,
     ILocalSecuritiesCallBackAble, INewThemeColorChangedInterface,
     IOverlapFunction, IStoreBlockSettable,
     ITimerCallBackSettable, ICellShowProvider, ICustomBusinessCast,
     Context.Interface.MCP.IMcpGetDataInterface, ISealedContainerInterface, IClawContext
    {
        /// <summary>
        /// Being async void, callers cannot await it or observe its exceptions. Every branch that
        /// delivers data ends the method, except the two china_hongkong_compare sort branches,
        /// which simply reach the end.
        /// </summary>
        private async void reset_columns()
        {
            // Nothing is delivered when the block is bad or there is no usable focus security.
            if (_block.IsBad || Security.IsNullOrBad(followcode)) return;
            // A multi-row selection takes priority over the block: only the selected rows are
            // sent, and the first selected row is the focus. If the selection yields no
            // securities, control falls through to the block handling below.
            if (((MultiSelector) data_grid).SelectedItems.Count > 1)
            {
                var selected_securities = get_selected_securities();
                if (selected_securities.Count > 0)
                {
                    WeldalioRiseSecuritiesEvent(_block, selected_securities, selected_securities[0]);
                    return;
                }
            }

            // The window starts 200 rows above the first visible row, clamped at 0, and count is
            // that start plus 400. For example, visible_begin 350 gives begin 150 and count 550,
            // while visible_begin 50 gives begin 0 and count 400.
            SortArgs args = new SortArgs(
                begin: Math.Max(0, visible_begin - 200), 
                count: Math.Max(0, visible_begin - 200) + 400,
                order: sort_order_type, 
                sort_by: sort_field);

            // 判断是自选股 + 默认排序
            if (_block == Blocks.my_favourite && sort_field == QuoteFields.zero)
            {
                // With the default sort (QuoteFields.zero), the favourites are sent in their
                // stored order for the current show type, without sorting.
                var secs = await GetSelfSecurities(_currentSelfStockShowType);
                WeldalioRiseSecuritiesEvent(_block, secs, followcode);
                return;
            }
            // 判断是最近浏览 + 默认排序
            else if (_block == Blocks.my_recent && sort_field == QuoteFields.zero)
            {
                WeldalioRiseSecuritiesEvent(_block, UserConfig.Current.securities, followcode);
                return;
            }
            else if (_block == Blocks.my_recent)
            {
                // Recent securities with a non-default sort are sorted with the windowed args. An
                // empty list delivers nothing.
                var securities = UserConfig.Current.securities;
                if (securities.Count <= 0) return;
                HandleSortedSecuritiesThenGotoMultiStockPage(securities, args, true);
                return;
            }

            // 判断是持仓股 + 默认排序
            else if (_block == Blocks.HoldStock && sort_field == QuoteFields.zero)
            {
                // Positions are converted to securities on each call rather than cached.
                var secs = await PositionManager.ToSecurities();
                WeldalioRiseSecuritiesEvent(_block, secs, followcode);
                return;
            }
            else if (_block == Blocks.HoldStock)
            {
                var securities = await PositionManager.ToSecurities();
                if (securities.Count <= 0) return;
                HandleSortedSecuritiesThenGotoMultiStockPage(securities, args, true);
                return;
            }
            else if (_block.IsSelfBlockOrStrategyBlock())
            {
                // Self and strategy blocks reuse the list already cached in _local_securities, so
                // they depend on it having been filled earlier.
                var securities = _local_securities;
                if (securities == null || securities.Count <= 0) return;
                // 对默认排序进行处理
                if (sort_field.Equals(QuoteFields.zero))
                {
                    WeldalioRiseSecuritiesEvent(_block, securities, followcode);
                    return;
                }
                HandleSortedSecuritiesThenGotoMultiStockPage(securities, args, true);
                return;
            }
            else if (_block == Blocks.local_securities || IsStockPool)
            {
                var securities = _local_securities;
               
                if (securities == null || securities.Count <= 0) return;  // 为空则不切换到明细

                // 这是默认排序处理
                if (args.sort_by.IsBelongsToLocal())
                {
                    WeldalioRiseSecuritiesEvent(_block, securities, followcode);
                    return;
                }

                HandleSortedSecuritiesThenGotoMultiStockPage(securities, args, true);
                return;
            }
            else if (_block == Blocks.my_favourite)
            {
                // Favourites with a non-default sort use the whole list as the range (0 to Count),
                // not the visible window, because the earlier favourites branch already took the
                // default sort.
                var secs = await GetSelfSecurities(_currentSelfStockShowType);

                HandleSortedSecuritiesThenGotoMultiStockPage(secs, new SortArgs(
                    begin: 0, 
                    count: secs.Count, 
                    order: sort_order_type, 
                    sort_by: sort_field), true);
                return;
            }
            else if (IsLimitUpPool)
            {

                // The limit-up pool is re-requested through the nearest ChangeGridWidget ancestor.
                // Without that ancestor nothing is delivered.
                ChangeGridWidget grid = WindowHelpers.GetNearestLogicalParentWithType<ChangeGridWidget>(this);
                if (grid == null)
                    return;
                var request_tuple = await grid!.Request(true);
                List<Security>? limitupPoolSecuritites = request_tuple.Item1;
                // Only a sort by security name is applied locally. For any other field, the order
                // returned by Request is kept.
                if (sort_field.Equals(QuoteFields.security_name))
                    limitupPoolSecuritites = (await SortHelper.SecuriteisSortedAsync(request_tuple.Item1, new SortArgs(begin: 0, count: limitupPoolSecuritites.Count, order: sort_order_type, sort_by: sort_field))).Securities.ToList();
                // An empty pool delivers nothing. The result carries no TotalCount.
                if (limitupPoolSecuritites.Count > 0)
                {
                    var pool_result = new SortedResult()
                    {
                        Securities = limitupPoolSecuritites,
                    };
                    handle_multistock_request(pool_result);
                }
                return;
            }
            else if (_block == Blocks.china_hongkong_compare && sort_field.Equals(QuoteFields.AH_PREMIUM))
            {
                // The A/H premium sort on the compare block delivers nothing here.
                return;
            }
            else if (_block == Blocks.jgc ||_block == Blocks.today_focus_block || _block == Blocks.recent_focus_block)
            {
                if ( _local_securities != null && _local_securities.Count > 0)
                {
                    // The event carries a new Block with the same id but named after this widget,
                    // and it goes out only when a cached list exists.
                    WeldalioRiseSecuritiesEvent(new Block(_block.id, this.Name), _local_securities, followcode);
                }
                return;
            }
            else if (_block == Blocks.china_hongkong_compare && (int)sort_field.FieldID > 0)
            {
                var stock_list = await china_hongkong_compare_data.instance.get_stock_list();
                if (stock_list == null) return;
                // The compare list is cached into _local_securities before sorting, so later
                // branches that read the cache see it.
                _local_securities = stock_list;
                var result = await SortHelper.SecuriteisSortedAsync(stock_list, new SortArgs(begin: 0, count: stock_list.Count, order: sort_order_type, sort_by: sort_field), true);
                handle_multistock_request(result);
            }
            else if (_block == Blocks.china_hongkong_compare && (int)sort_field.FieldID < 0)
            {
                var stock_list = await china_hongkong_compare_data.instance.get_stock_list();
                stock_list = china_hongkong_compare_data.instance.get_hk_security_list(stock_list); 
                var sort_by_field = sort_field;
                // Negative field ids are remapped. If the id equals minus the latest price's id,
                // the sort uses latest price. Any other negative id sorts by rise percentage. The
                // list is first narrowed to its Hong Kong side.
                sort_by_field = (sort_field.FieldID == 0 - QuoteFields.latest.FieldID) ? QuoteFields.latest : QuoteFields.rise_percentage;
                // Unlike the positive-id branch, this sort covers only the visible rows: it starts
                // at visible_begin and spans portview_size rows, cast to short.
                var result = await SortHelper.SecuriteisSortedAsync(stock_list, new SortArgs(begin: visible_begin, count: (short)manager.portview_size, order: sort_order_type, sort_by: sort_by_field));
                handle_multistock_request(result);
            }
            else if (_block == Blocks.industry_type)
            {
                // Industry blocks need a valid current security, because related securities are
                // requested for it.
                if (_security == null ||  Security.IsNullOrBad(_security) || args.IsBad) {
                    return;
                }
                // The range 0, 0 is passed. The as cast yields null when sort_field is not a
                // QuoteField.
                var related_reply = await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(_security, 0, 0, sort_field as QuoteField, sort_order: sort_order_type);
                var replyData = new SortedCollectionReplyData(related_reply);
                handle_multistock_request(new SortedResult()
                {
                    Securities = replyData.securities.ToList(),
                    TotalCount = replyData.total
                });
                return;
            }
            else if (is_market_request)
            {
                // The same 200-row margin and 400-row span as args are recomputed here, with the
                // count cast to short.
                var market_reply = await GetReqeustSecurityByMarket(this._block, Math.Max(0, visible_begin - 200), (short)(Math.Max(0, visible_begin - 200) + 400));
                var request_data = new Weldalio.Core.SortedCollectionReplyData(market_reply.securities, market_reply.total_count);
                handle_multistock_request(
                    new SortedResult { Securities = request_data.securities, TotalCount = request_data.total });
                // The first window is delivered before this further by-market request for the
                // block is issued.
                ResquestSecurityByMarket(this._block);
                return;
            }
            // 真股市类型
            else if (_block == Blocks.market_type)
            {
                Market? old_market = null;
                // Only the UK market maps to a concrete market here. Any other market_type block
                // returns at the next check.
                if (is_uk_market)
                    old_market = Markets.UKQBYG;
                if (old_market == null || old_market.IsBad)
                {
                    return;
                }
                // The range 0, 0 is passed, and the reply's list is sent as an event rather than
                // through handle_multistock_request.
                var market_list_reply = await NewProtocol.DataCenter.RequestMarketSecurityListV2(
                    old_market,
                    0, 0,
                    sort_field, sort_order: sort_order_type);
                var request_data = new Weldalio.Core.MarketListReplyData(market_list_reply);

                WeldalioRiseSecuritiesEvent(_block, request_data?.securities, followcode);
                return;
            }
            else if (sort_field.FieldID == Weldalio.Core.QuoteFields.LocalSecurities.FieldID)
            {
                // Blocks sorted by the LocalSecurities field load their list by block id. A null
                // result delivers nothing, and a non-null one also refreshes the cache.
                var securities = InitTransXml.GetSecuritiesByBlockId(this.Block);
                if (securities == null) {
                    return;
                }
                _local_securities = securities; // 解决本地重启，fc，自定义的同步问题
                WeldalioRiseSecuritiesEvent(_block, securities, followcode);
                return;
            }
            else
            {
                // All remaining blocks are sorted on the block id with the windowed args. Bad args
                // deliver nothing.
                if (args.IsBad) {
                    return;
                }
                var block_result = await SortHelper.BlockSortedAsync(this._block.id, args);
                handle_multistock_request(block_result);
                return;
            }
        }
    }
}
