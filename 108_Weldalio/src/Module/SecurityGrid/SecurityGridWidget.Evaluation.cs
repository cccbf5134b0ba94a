/*
 * Decides which securities the grid shows and fetches their sorted or realtime data.
 * request_axis_datas branches on the selection, _block, sort_field and the local lists. Some
 * branches raise a list straight through WeldalioRiseSecuritiesEvent; most ask
 * NewProtocol.DataCenter to sort and pass the reply to handle_multistock_request; the market
 * branch goes through handle_goto_security_list instead. request_realy_eva_data and
 * request_eva_results serve the comparison list, feeding update_multiple_security_data_related and
 * done_realy_data. All three methods are async void, so callers cannot await them or observe their
 * exceptions.
 */
using CefSharp;
using CefSharp.WinForms;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;
using Microsoft.Scripting;
using Microsoft.Scripting.Math;
using Module.LevelOne;
using Module.LevelTwo;
using Module.LevelTwo.OrderDepthSettings;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Timer = System.Timers.Timer;

namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventListenerNode, IFutureProductSetable, ISendMessageToProcess
    {
        /// <summary>
        /// Picks where the grid's securities come from by board and sort field. Some branches raise
        /// the list straight through WeldalioRiseSecuritiesEvent with no server sort; the rest ask
        /// the server to sort and pass the reply to handle_multistock_request.
        /// </summary>
        private async void request_axis_datas()
        {
            // Assigned only in the my_recent and my_favourite branches; every other branch works
            // on its own local variable.
            List<Security> securities;
            // If either the block or the follow code reports IsBad, the method returns before
            // making any request or raising any event.
            if (_block.IsBad || followcode.IsBad)
            {
                return;
            }
            // A selection of more than one row wins over the block. The selected rows are raised
            // with the first one as focus. If get_selected_securities returns an empty list,
            // control falls through to the block logic.
            if (data_grid.SelectedItems.Count > 1)
            {
                List<Security> selected = get_selected_securities();
                if (selected.Count > 0)
                {
                    WeldalioRiseSecuritiesEvent(_block, selected, selected[0]);
                    return;
                }
            }
            // Default window of rows 0 to 200, used by the my_recent, block-stock-id and local
            // branches and checked by IsBad in the industry and fallback branches. Other branches
            // build their own SortArgs.
            SortArgs sort_args = new SortArgs(0, 200, sort_order_type, sort_field);
            // With sort_field equal to QuoteFields.zero, the favourites and recent lists are
            // raised as they are, with no server sort.
            if (_block == Blocks.my_favourite && sort_field == QuoteFields.zero)
            {
                List<Security> temp_securities = await Helpers.GetFavoriteSecuritiesWhenQuoteFieldIsZero();
                WeldalioRiseSecuritiesEvent(_block, temp_securities, followcode);
                return;
            }
            if (_block == Blocks.my_recent && sort_field == QuoteFields.zero)
            {
                List<Security> my_recent_securities = UserConfig.Current.securities;
                WeldalioRiseSecuritiesEvent(_block, my_recent_securities, followcode);
                return;
            }
            // Reached only with a non-zero sort field, since the zero case returned above. An
            // empty recent list ends the call without a request.
            if (_block == Blocks.my_recent)
            {
                securities = UserConfig.Current.securities;
                if (securities.Count <= 0)
                {
                    return;
                }

                IEnumerable<DataResponseV2> datas = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, sort_args);
                SortedCollectionReplyData data = new SortedCollectionReplyData(datas, sort_args);
                handle_multistock_request(data);
                return;
            }

            // Blocks flagged isBlockStockId draw on _local_securities. A null or empty list ends
            // the call, and a zero sort field raises the list unsorted.
            if (_block.isBlockStockId)
            {
                List<Security> locals = _local_securities;
                if (locals == null || locals.Count <= 0)
                {
                    return;
                }
                if (sort_field.Equals(QuoteFields.zero))
                {
                    WeldalioRiseSecuritiesEvent(_block, locals, followcode);
                    return;
                }
                IEnumerable<DataResponseV2> datas = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(locals, sort_args);
                SortedCollectionReplyData data = new SortedCollectionReplyData(datas, sort_args);
                handle_multistock_request(data);
            }
            else
            {
                // For local securities or a stock pool, sort_by.IsLocal() decides between raising
                // the list directly and asking the server to sort it. A null or empty list does
                // nothing.
                if (_block == Blocks.local_securities || IsStockPool)
                {
                    List<Security> locals = _local_securities;
                    if (locals != null && locals.Count > 0)
                    {
                        if (sort_args.sort_by.IsLocal())
                        {
                            WeldalioRiseSecuritiesEvent(_block, locals, followcode);
                        }
                        else
                        {
                            IEnumerable<DataResponseV2> datas = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(locals, sort_args);
                            SortedCollectionReplyData data = new SortedCollectionReplyData(datas, sort_args);
                            handle_multistock_request(data);
                        }
                    }
                }
                else if (_block == Blocks.my_favourite)
                {
                    // Favourites are queried fresh, and the window is sized to the whole list
                    // rather than 200 rows. For example, 350 favourites give SortArgs(0, 350,
                    // ...), so all of them come back sorted.
                    securities = await NewProtocol.SelfStock.Query();
                    SortArgs temy_sort_args = new SortArgs(0, securities.Count, sort_order_type, sort_field);
                    IEnumerable<DataResponseV2> datas = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, temy_sort_args);
                    SortedCollectionReplyData data = new SortedCollectionReplyData(datas, temy_sort_args);
                    handle_multistock_request(data);
                }
                else if (_block == Blocks.china_hongkong_compare && sort_field.Equals(QuoteFields.AH_PREMIUM))
                {
                    return;
                }
                else if (_block == Blocks.jgc || _block == Blocks.today_focus_block || _block == Blocks.recent_focus_block)
                {
                    if (_local_securities == null || _local_securities.Count <= 0)
                    {
                        return;
                    }
                    // These three blocks are raised under a new Block that keeps the block id but
                    // carries this widget's Name.
                    WeldalioRiseSecuritiesEvent(new Block(_block.id, Name), _local_securities, followcode);
                }
                else
                {
                    // On the comparison block, a positive field id sorts the whole stock list on
                    // the server. The list is also stored in _local_securities. A FieldID of
                    // exactly zero matches neither comparison branch and ends in the final
                    // fallback.
                    if (_block == Blocks.china_hongkong_compare && (int)sort_field.FieldID > 0)
                    {
                        List<Security> securitys = await china_hongkong_compare_data.instance.stock_list;
                        if (securitys == null)
                            return;
                        _local_securities = securitys;
                        SortArgs sort_args1 = new SortArgs(0, securitys.Count, sort_order_type, sort_field);
                        IEnumerable<DataResponseV2> datas = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securitys, sort_args1);
                        SortedCollectionReplyData data = new SortedCollectionReplyData(datas, sort_args1);
                        handle_multistock_request(data);

                    }
                    else if (_block == Blocks.china_hongkong_compare && (int)sort_field.FieldID < 0)
                    {
                        List<Security> securitys = await china_hongkong_compare_data.instance.stock_list;
                        securitys = china_hongkong_compare_data.instance.get_hk_security_list(securitys);
                        Field temp_field = this.sort_field;
                        if (temp_field.FieldID == (0 - QuoteFields.latest.FieldID))
                        {
                            temp_field = QuoteFields.latest;
                        }
                        else
                        {
                            temp_field = QuoteFields.rise_percentage;
                        }
                        // Only the visible window is requested: it starts at visible_begin and
                        // spans manager.portview_size rows.
                        SortArgs sort_args1 = new SortArgs(this.visible_begin, this.manager.portview_size, this.sort_order_type, temp_field);
                        IEnumerable<DataResponseV2> datas = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securitys, sort_args1);
                        SortedCollectionReplyData data = new SortedCollectionReplyData(datas, sort_args1);
                        handle_multistock_request(data);
                    }
                    else if (_block == Blocks.industry_type)
                    {
                        // The industry view needs a current _security and returns if it, or the
                        // default sort window, reports IsBad. The related securities come back in
                        // one reply, which is wrapped without SortArgs.
                        if (_security.IsBad || sort_args.IsBad)
                            return;
                        DataResponseV2 data = await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(_security, 0, 0, sort_field as QuoteField, sort_order_type);

                        SortedCollectionReplyData collectionreplydata = new SortedCollectionReplyData(data);

                        handle_multistock_request(collectionreplydata);
                    }
                    else if (_block == Blocks.market_type)
                    {
                        // market_uk starts as the default Market and is set only when is_uk_market
                        // is true. The IsBad check then decides whether the request goes out.
                        Market market_uk = default(Market);
                        if (this.is_uk_market)
                        {
                            market_uk = Markets.UKQBYG;
                        }
                        if (market_uk.IsBad)
                            return;
                        DataResponseV2 datas = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market_uk, 0, 0, this.sort_field, this.sort_order_type);
                        MarketListReplyData data = new MarketListReplyData(datas);
                        // The market list bypasses handle_multistock_request and is handed over as
                        // a plain list, with false as the second argument.
                        handle_goto_security_list(data.securities, false);
                    }
                    else
                    {
                        // Fallback for every other block, including the comparison block with a
                        // zero FieldID. The server sorts the block's collection by id in a 200-row
                        // window.
                        if (sort_args.IsBad)
                            return;
                        SortArgs my_sort_args = new SortArgs(0, 200, sort_order_type, sort_field);
                        DataResponseV2 datas = await NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id, my_sort_args);
                        SortedCollectionReplyData data = new SortedCollectionReplyData(datas, my_sort_args);
                        handle_multistock_request(data);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches six fixed realtime fields for the full comparison list and pushes the parsed
        /// rows to update_multiple_security_data_related.
        /// </summary>
        private async void request_realy_eva_data()
        {
            List<QuoteField> fields = new List<QuoteField>();
            fields.Add(QuoteFields.full_code);
            fields.Add(QuoteFields.security_name);
            fields.Add(QuoteFields.prev_close);
            fields.Add(QuoteFields.latest);
            fields.Add(QuoteFields.rise_percentage);
            fields.Add(QuoteFields.exchange_rate);
            // The list comes from get_all_security_list over the grid's securities. One more
            // security, built from fixed codes, is appended so its row arrives in the same reply.
            List<Security> temp_securities = china_hongkong_compare_data.instance.get_all_security_list(securities);
            temp_securities.Add(new Security("USHI", "1A0001"));
            // The request sits outside the try, so only parsing and the update are guarded. Any
            // exception they throw is swallowed and the grid keeps its current values.
            IEnumerable<DataResponseV2> data = await NewProtocol.DataCenter.RequestRealtimeV2(temp_securities, fields);
            try
            {
                RealtimeReplyData realtime = new RealtimeReplyData(data, fields);
                data.Reset();

                update_multiple_security_data_related(realtime.data);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sorts the Hong Kong side of the comparison list over the visible window, sizes the
        /// scrollbar from the reply's total, and hands the rows to done_realy_data.
        /// </summary>
        private async void request_eva_results()
        {
            List<Security> temp_securities = await china_hongkong_compare_data.instance.stock_list;
            temp_securities = china_hongkong_compare_data.instance.get_hk_security_list(temp_securities);
            // Same field mapping as the negative-id branch of request_axis_datas: minus latest's
            // id selects latest, and anything else selects rise_percentage.
            Field temp_field = this.sort_field;
            if (temp_field.FieldID == (0 - QuoteFields.latest.FieldID))
            {
                temp_field = QuoteFields.latest;
            }
            else
            {
                temp_field = QuoteFields.rise_percentage;
            }

            SortArgs sort_args1 = new SortArgs(this.visible_begin, this.manager.portview_size, this.sort_order_type, temp_field);
            IEnumerable<DataResponseV2> datas = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(temp_securities, sort_args1);
            SortedCollectionReplyData data = new SortedCollectionReplyData(datas, sort_args1);

            // The scrollbar maximum comes from the server's total, not from the row count in this
            // window, so scrolling can reach rows not yet fetched.
            set__scrollbar_maxvalue(data.total);

            // The sorted Hong Kong securities are mapped back through get_stock_security_list
            // before done_realy_data receives them.
            done_realy_data(china_hongkong_compare_data.instance.get_stock_security_list(data.securities));
        }
    }
}
