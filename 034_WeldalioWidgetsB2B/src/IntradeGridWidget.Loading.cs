/*
 * Picks where the grid's security list comes from, based on the current block and sort field, then
 * hands the result on. do_loading_data either raises the securities event with a list it already
 * holds, or asks NewProtocol.DataCenter for a sorted, market or related list. Server replies go to
 * handle_multistock_request, or to handle_goto_security_list for the UK market case. Many requests
 * cover a 400-row window starting 200 rows above visible_begin, so rows on both sides of the view
 * are loaded. The second method loads only the visible page of the China–Hong Kong comparison list
 * and feeds it to the scrollbar and done_realy_data.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using Weldalio.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;

namespace Weldalio.Widgets.B2B
{
    public partial class IntradeGridWidget	:	Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IIntradeBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IIntradeLocalDataSettable, ISecuritiesChangedable,
                                            IGotoMainWindow, IFrozenColumnCountSettable, ILocalDataChanged, IIntradeQueryCountSettable, ISecurityGridVScrollPositionChanged, IIntradeGridMenuItems, IIntradeRequestFields, ISecurityGridConfig, ISetSecurityGridUI, IIntradeGridMouseEvents
    {
        async void do_loading_data()
        {
            // Nothing is loaded and no event is raised while the block is bad or followcode is
            // null or bad.
            if (_block.IsBad || Security.IsNullOrBad(followcode))
                return;
            if (data_grid.SelectedItems.Count > 1)//多选时直接用选中的证券
            {
                var selecteds = get_selected_securities();
                // An empty result falls through to the normal block-based loading below.
                if (selecteds.Count > 0)
                {
                    // The first selected security serves as the follow security for the event.
                    WeldalioRiseSecuritiesEvent(_block, selecteds, selecteds[0]);
                    return;
                }
            }
            // Window example: visible_begin 150 gives 0 and 400, while visible_begin 1000 gives
            // 800 and 1200.
            SortArgs sorter = new SortArgs(Math.Max(0, visible_begin - 200),
                    Math.Max(0, visible_begin - 200) + 400, sort_order_type,
                    sort_field, ExcludeOption.error_security, null, ExcludeBlockIds.none);
            // With no sort field, favourites skip the server and keep the order GetSelfSecurities
            // returns.
            if (_block == Blocks.my_favourite && sort_field == QuoteFields.zero)
            {
                //向自选股取数据                
                List<Security> securitys = await GetSelfSecurities();
                WeldalioRiseSecuritiesEvent(_block, securitys, followcode);//自选股板块 需要传当前板块。
            }
            else if (_block == Blocks.my_recent && sort_field == QuoteFields.zero)
            {
                // Unsorted recent securities go out exactly as stored in the user config.
                var results = UserConfig.Current.securities;
                    WeldalioRiseSecuritiesEvent(_block, results, followcode);
                return;
            }
            else if (_block == Blocks.my_recent)
            {
                var securities = UserConfig.Current.securities;
                // An empty recent list loads nothing.
                if (securities.Count > 0)
                {
                    var v2 = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, sorter), sorter, null);
                    handle_multistock_request(v2);
                }
            }
            else if (_block.IsSelfBlockOrStrategyBlock())//需要请求本地的板块的数据
            {
                // A null or empty local list leaves the grid unchanged.
                if (_local_securities != null && _local_securities.Count > 0)
                {
                    if (sort_field.Equals(QuoteFields.zero))
                        WeldalioRiseSecuritiesEvent(_block, _local_securities, followcode);
                    else
                    {
                        var replyData = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedSecuritiesV2(_local_securities, sorter), sorter, null);
                        handle_multistock_request(replyData);
                    }
                }
            }
            else if (_block == Blocks.local_securities || IsStockPool)//本地板块
            {
                if (_local_securities != null && _local_securities.Count > 0)
                {
                    // Sort fields the client handles itself need no server round trip, so the list
                    // is passed on unchanged.
                    if (sorter.sort_by.IsLocal())
                    {
                        WeldalioRiseSecuritiesEvent(_block, _local_securities, followcode);
                    }
                    else
                    {
                        var v2 = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedSecuritiesV2(_local_securities, sorter), sorter, null);
                        handle_multistock_request(v2);
                    }
                }
            }
            else if (_block == Blocks.my_favourite)
            {
                //向自选股取数据                
                List<Security> securities = await GetSelfSecurities();

                // The sort request spans the whole favourites list, from 0 to its count, while the
                // reply is wrapped with the windowed sorter built above.
                SortArgs sortArgs = new SortArgs(0, securities.Count, sort_order_type, sort_field, ExcludeOption.error_security, null, ExcludeBlockIds.none);
                var v2 = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, sortArgs), sorter, null);
                handle_multistock_request(v2);
            }
            else if (_block == Blocks.china_hongkong_compare && sort_field.Equals(QuoteFields.AH_PREMIUM))
            {
                // Sorting the comparison block by AH premium loads nothing in this method.
                return;
            }
            else if (_block == Blocks.jgc || _block == Blocks.today_focus_block || _block == Blocks.recent_focus_block)
            {
                if (_local_securities == null || _local_securities.Count <= 0)
                    return;
                // The event carries a new Block with the same id, named after this widget.
                WeldalioRiseSecuritiesEvent(new Block(_block.id, this.Name), _local_securities, followcode);
            }
            else if (_block == Blocks.china_hongkong_compare && (int)sort_field.FieldID > 0)
            {
                // A positive field id sorts the full comparison stock list, which is also cached
                // in _local_securities.
                var request_securities = await china_hongkong_compare_data.instance.stock_list;
                if (request_securities == null)
                    return;
                _local_securities = request_securities;
                SortArgs sortArgs = new SortArgs(0, request_securities.Count, sort_order_type, sort_field, ExcludeOption.error_security, null, ExcludeBlockIds.none);
                var v2 = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedSecuritiesV2(request_securities, sortArgs), sorter, null);
                handle_multistock_request(v2);
            }
            else if (_block == Blocks.china_hongkong_compare && (int)sort_field.FieldID < 0)
            {
                var request_securities = await china_hongkong_compare_data.instance.stock_list;
                // A negative field id works on the list returned by get_hk_security_list. The
                // field matching minus latest's id sorts by latest, and any other negative id
                // sorts by rise_percentage.
                request_securities = china_hongkong_compare_data.instance.get_hk_security_list(request_securities);
                Field setfield = sort_field;
                if (setfield.FieldID == 0 - QuoteFields.latest.FieldID)
                    setfield = QuoteFields.latest; //零后容易造成第7字段没有值的问题
                else
                    setfield = QuoteFields.rise_percentage;
                // Only the visible page is requested, starting at visible_begin and sized by
                // portview_size.
                SortArgs sortArgs = new SortArgs(visible_begin, (int)manager.portview_size, sort_order_type, setfield, ExcludeOption.error_security, null, ExcludeBlockIds.none);
                var v2 = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedSecuritiesV2(request_securities, sortArgs), sorter, null);
                handle_multistock_request(v2);
            }
            else if (_block == Blocks.industry_type)
            {
                // Related-security loading needs a valid _security and a valid sorter.
                if (Security.IsNullOrBad(_security) || sorter.IsBad)
                    return;
                // The as-cast yields null when sort_field is not a QuoteField.
                var v2 = (await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(_security, 0, 0, sort_field as QuoteField, sort_order_type));
                handle_multistock_request(new SortedCollectionReplyData(v2));
            }
            else if (is_market_request)
            {
                // This uses the same 200-above, 400-row window as the sorter, with the end value
                // cast to short for the market request.
                MarketListReplyData result = await GetReqeustSecurityByMarket(_block, Math.Max(0, visible_begin - 200), (short)(Math.Max(0, visible_begin - 200) + 400));
                SortedCollectionReplyData v = new SortedCollectionReplyData(result.securities, result.total_count);
                handle_multistock_request(v);
                // The market request is issued again after the first reply has been handled.
                ResquestSecurityByMarket(_block);
            }
            else if (_block == Blocks.market_type)
            {
                Market value = null;
                // Only the UK flag sets a market, so any other market_type state returns without
                // loading.
                if (is_uk_market) value = Markets.UKQBYG;
                if (value == null || value.IsBad)
                    return;
                var v2 = (await NewProtocol.DataCenter.RequestMarketSecurityListV2(value, 0, 0, sort_field, sort_order_type));
                var results = new MarketListReplyData(v2);
                // The list goes through the goto-list path with false, not through
                // handle_multistock_request.
                handle_goto_security_list(results.securities, false);
            }
            else
            {
                if (sort_field.FieldID == QuoteFields.LocalSecurities.FieldID)
                {
                    // Lists for the LocalSecurities field come from InitTransXml by block, are
                    // cached in _local_securities, and are raised unsorted.
                    var securities = InitTransXml.GetSecuritiesByBlockId(block);
                    if (securities == null)
                        return;
                    _local_securities = securities;
                    WeldalioRiseSecuritiesEvent(_block, securities, followcode);
                    return;
                }

                if (sorter.IsBad)
                    return;
                // This rebuilds the same window as sorter and requests the sorted collection by
                // block id.
                SortArgs sortArgs = new SortArgs(Math.Max(0, visible_begin - 200),
                       Math.Max(0, visible_begin - 200) + 400, sort_order_type,
                       sort_field, ExcludeOption.error_security, null, ExcludeBlockIds.none);

                var v2 = (await NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id, sortArgs));
                handle_multistock_request(new SortedCollectionReplyData(v2, sortArgs));
            }
        }

        /// <summary>
        /// Runs the negative-field comparison load on its own, driving the scrollbar and data
        /// directly instead of going through handle_multistock_request.
        /// </summary>
        async void do_loading_data_for_china_hongkong_compare()
        {
            var request_securities = await china_hongkong_compare_data.instance.stock_list;
            request_securities = china_hongkong_compare_data.instance.get_hk_security_list(request_securities);
            Field setfield = sort_field;
            if (setfield.FieldID == 0 - QuoteFields.latest.FieldID)
                setfield = QuoteFields.latest; //零后容易造成第7字段没有值的问题
            else
                setfield = QuoteFields.rise_percentage;
            SortArgs sortArgs = new SortArgs(visible_begin, (int)manager.portview_size, sort_order_type, setfield, ExcludeOption.error_security, null, ExcludeBlockIds.none);
            // Here the reply is wrapped with the page-sized sortArgs it was requested with.
            var v2 = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedSecuritiesV2(request_securities, sortArgs), sortArgs, null);
            // The scrollbar maximum comes from the reply's total, so scrolling covers the whole
            // list even though only one page was fetched.
            set__scrollbar_maxvalue(v2.total);
            done_realy_data(
                china_hongkong_compare_data.instance.get_stock_security_list(v2.securities));
        }
    }
}
