/*
 * Handlers for data-service replies and list-change events in the security grid widget.
 * Sorted-collection replies either open the quotation page or raise the rise-securities event
 * (on_sort_by_roc, onSortByRoc), or fill the grid through done_realy_data (on_get_total_count,
 * onGetZeqAndBlock, on_sort_by_field). Realtime replies update the shown rows. Column-scheme
 * events rebuild the columns and request again, and stock-list events call request_securites
 * again. The handlers share widget state: _block picks the branch, sort_field and
 * sort_column_header drive the header reset on an empty reply, and goto_security_list_requestor
 * holds the pending name lookup across the async callback.
 */
#define USE_LOGGER
#define use_thread

using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Interactivity;
using CefSharp;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using System.Reflection;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;
using System.Windows.Media.Animation;


namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe
    {
        /// <summary>
        /// Sends the sorted securities to handle_go_to_quotation_page. For the industry_type block
        /// on a JalsavanIndex security, the current request is cancelled first and the security's
        /// name is fetched, so that the page's block carries that name.
        /// </summary>
        private void on_sort_by_roc(Requestor d, ReplyData data)
        {
            Quotes.SortedCollectionReplyData reply = data as Quotes.SortedCollectionReplyData;
            if (_block == Weldalio.Sdk.Blocks.industry_type)
            {
                if (security.market.Equals(Markets.JalsavanIndex))
                {
                    d?.Cancel();
                    List<Security> sec_request = new List<Security>();
                    sec_request.Add(_security);
                    IEnumerable<Field> fields_request = new List<Field> { QuoteField.security_name };
                    Quotes.RealtimeRequestArgs args_request = new Quotes.RealtimeRequestArgs(sec_request, fields_request);
                    goto_security_list_requestor = DataService.Current.Provider.SendRequest(args_request);

                    // Runs on the UI thread once the name arrives. The reply's securities come
                    // from the enclosing reply, and the callback's own requestor (_) is cancelled
                    // after navigating.
                    goto_security_list_requestor.DoneUI((_, data2) =>
                    {
                        try
                        {
                            string ss = (data2 as Quotes.RealtimeReplyData).data[_security][QuoteField.security_name].ValueAs<string>();

                            handle_go_to_quotation_page(new Block(_block.id, ss), reply.securities);
                            _?.Cancel();
                        }
                        catch (System.Exception e)
                        {
                        }
                    });
                    // Returning here keeps the general path below from navigating a second time
                    // before the name lookup has finished.
                    return;
                    //指数
                }

            }
            Block block = _block;
            // For local, pool and futures-multiples lists, the block keeps its id but takes the
            // widget's Name as its second argument.
            if (_block == Blocks.local_securities || _block == Blocks.stock_pool || is_futures_mutiples_page || _block == Blocks.MultitrayStock_pool)
            {
                block = new Block(_block.id, this.Name);
            }
            List<Security> sec = reply.securities;
            var other = reply as Quotes.SortedCollectionReplyData;
            // When the reply's count differs from the local list, the local list is shown instead.
            // For example, a reply of 20 against 25 local securities opens the page with the 25.
            if (other != null && this.local_securities != null && other.securities.Count != this.local_securities.Count)
            {
                this.handle_go_to_quotation_page(block, this._local_securities);

                return;
            }


            handle_go_to_quotation_page(block, reply.securities);
            // Clears any name lookup left from an earlier index branch, so a late callback cannot
            // navigate again.
            goto_security_list_requestor?.Cancel();
            goto_security_list_requestor = null;
        }

        /// <summary>
        /// Reports the total to listeners, then either shows an empty grid or loads the reply's
        /// securities and sets the scrollbar range.
        /// </summary>
        private void on_get_total_count(Requestor d, ReplyData data)
        {
            Quotes.SortedCollectionReplyData reply = data as Quotes.SortedCollectionReplyData;

            // A non-null delegate always has at least one invocation entry, so this amounts to a
            // null check.
            if (UpdateSecurityLabel != null && UpdateSecurityLabel.GetInvocationList().Count() != 0)
            {
                UpdateSecurityLabel(reply.total, _block);
            }

            if (_block.isBlockStockId || _block == Blocks.my_favourite)
            {
                if (weldalio_func == weldalio_function.jalsavan_popular_hotspot)
                {
                    GetRisePercentage(true);
                }
            }

            if (reply.total <= 0)
            {
                // If securities is null, the lifted comparison null <= 0 is false, so a zero total
                // with a null list falls through to the normal load below.
                if (reply.securities?.Count <= 0)
                {
                    // On an empty reply the sort header is reset. Favourites sorted by anything
                    // other than QuoteField.zero fall back to zero; all other cases fall back to
                    // rise_percentage, descending.
                    if (_block.Equals(Blocks.my_favourite) && !sort_field.Equals(QuoteField.zero))
                    {
                        if (sort_column_header != null && sort_column_header.Content is System.Windows.Controls.TextBlock)
                        {
                            (sort_column_header.Content as System.Windows.Controls.TextBlock).Text = (sort_column_header.Tag as Field).UniqueName.Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).UniqueName;
                            sort_column_header = null;
                        }
                        update_header(QuoteField.zero, Misc.sort_order.desc);
                    }
                    else
                    {
                        if (sort_column_header != null && sort_column_header.Content is System.Windows.Controls.TextBlock)
                        {
                            (sort_column_header.Content as System.Windows.Controls.TextBlock).Text = (sort_column_header.Tag as Field).UniqueName.Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).UniqueName;
                            sort_column_header = null;
                        }
                        update_header(QuoteField.rise_percentage, Misc.sort_order.desc);
                    }
                    // The count text is written before the favourites return, so it shows 0 for
                    // those blocks too.
                    if (_block == Blocks.industry_type || is_second_futures_stock_link || is_second_futures_dp_fx)
                    {
                        replacecounttext(reply.total.ToString());
                    }
                    if (_block.Equals(Blocks.my_favourite))
                    {
                        // Favourites keep their current rows; other blocks are cleared through
                        // done_realy_data with an empty list.
                        return;
                    }
                    done_realy_data(new List<Security>());                   //显示为空
                    return;
                }
            }

            if (_block == Blocks.industry_type || is_second_futures_stock_link || is_second_futures_dp_fx)
            {
                replacecounttext(reply.total.ToString());
            }

            // The scrollbar range follows the total only when the sort field is not an
            // IwencaiField.
            if (!(this.sort_field is IwencaiField))
            {
                set__scrollbar_maxvalue(reply.total);
            }

            done_realy_data(reply.securities);
            // The reply's securities are also passed to add_dp_fx_security_to_list after the grid
            // is filled.
            add_dp_fx_security_to_list(reply.securities);
        }

        /// <summary>
        /// Raises WeldalioRiseSecuritiesEvent with the sorted securities instead of navigating. In
        /// the index case, the reply's securities travel in user_data to handle_block_name, and
        /// that request is not kept or cancelled here.
        /// </summary>
        private void onSortByRoc(Requestor d, ReplyData r)
        {
            Quotes.SortedCollectionReplyData reply = r as Quotes.SortedCollectionReplyData;
            if (_block == Weldalio.Sdk.Blocks.industry_type)
            {
                if (security.market.Equals(Markets.JalsavanIndex))
                {
                    Quotes.RealtimeRequestArgs rtreq_arg = new Quotes.RealtimeRequestArgs(new List<Security>() { _security }, new List<Field> { QuoteField.security_name });
                    rtreq_arg.user_data = reply.securities;
                    DataService.Current.Provider.SendRequest(rtreq_arg).DoneUI(handle_block_name);
                    //指数
                    return;
                }
            }
            Block block = _block;
            // This list adds AchievementStock_pool and leaves out the futures-multiples flag,
            // unlike on_sort_by_roc.
            if (_block == Blocks.local_securities || _block == Blocks.stock_pool || _block == Blocks.MultitrayStock_pool || _block == Blocks.AchievementStock_pool)
            {
                block = new Block(_block.id, this.Name);
            }

            if (reply != null)
            {
                // An empty or null list falls back to _local_securities. A null reply raises
                // nothing.
                if (reply.securities == null || reply.securities.Count == 0)
                {
                    this.WeldalioRiseSecuritiesEvent(block, this._local_securities,this.followcode);
                }
                else
                {
                    this.WeldalioRiseSecuritiesEvent(block, reply.securities,this.followcode);
                }
            }

        }

        /// <summary>
        /// Sets the scrollbar range from the total without the IwencaiField check, then maps the
        /// securities through get_stock_security_list unless the sort field is an IwencaiField.
        /// </summary>
        private void onGetZeqAndBlock(Requestor d, ReplyData r)
        {
            Quotes.SortedCollectionReplyData reply = r as Quotes.SortedCollectionReplyData;

            set__scrollbar_maxvalue(reply.total);
            done_realy_data(this.sort_field is IwencaiField ? reply.securities : china_hongkong_compare_data.instance.get_stock_security_list(reply.securities));
        }

        private void get_realtime_update(Requestor d, ReplyData r)
        {
            Quotes.RealtimeReplyData reply = r as Quotes.RealtimeReplyData;
            // Applies the realtime values to the rows, then registers the finished requestor with
            // GC_Timer_Instance.
            update_multiple_security_data_related(reply.data);

            Weldalio.Sdk.GC_Timer_Instance.GetInstance().AddNewRequest(d);
        }

        /// <summary>
        /// Rebuilds the columns from the scheme manager's current definitions and requests the list
        /// again, but only for this widget's board type. Setting is_need_calc_request_list first
        /// makes the new request use the new columns.
        /// </summary>
        private void on_receive_item_head_renew(board_type GridType)
        {
            if (GridType == m_board_type)
            {
                is_need_calc_request_list = true;
                is_head_modifed = false;
                List<RelatedQuotationDefinition> q = list_head_scheme_manager.instance.get_items_defs(m_board_type);
                re_create_colums(m_board_type, q.ToArray());
                request_securites();
            }
        }

        /// <summary>
        /// Does the same as on_receive_item_head_renew, for a different event.
        /// </summary>
        private void on_head_is_remove_stock_tile(board_type GridType)
        {
            if (GridType == m_board_type)
            {
                is_need_calc_request_list = true;
                is_head_modifed = false;
                List<RelatedQuotationDefinition> q = list_head_scheme_manager.instance.get_items_defs(m_board_type);
                re_create_colums(m_board_type, q.ToArray());
                request_securites();
            }
        }

        /// <summary>
        /// Block list changes refresh the grid only when it is not showing a market request.
        /// on_local_security_updated is the exact inverse, so only one of the two responds in
        /// either mode.
        /// </summary>
        private void on_block_security_updated(object sender, stocklist_changed_args e)
        {
            if (is_market_request)
            {
                return;
            }
            request_securites();
        }
        private void on_local_security_updated(object sender, stocklist_changed_args e)
        {
            if (!is_market_request)
            {
                return;
            }
            request_securites();
        }

        /// <summary>
        /// Responds to this list change in every mode.
        /// </summary>
        private void onSpgkchanged(object sender, stocklist_changed_args e)
        {
            request_securites();
        }

        /// <summary>
        /// Fills the grid from a sort reply. It has the same empty-reply header reset as
        /// on_get_total_count, but changes no count text or scrollbar range, and it cancels the
        /// requestor on both paths.
        /// </summary>
        private void on_sort_by_field(Requestor d, ReplyData data)
        {
            Quotes.SortedCollectionReplyData reply = data as Quotes.SortedCollectionReplyData;
            if (reply.total <= 0)
            {
                if (reply.securities?.Count <= 0)
                {
                    if (_block.Equals(Blocks.my_favourite) && !sort_field.Equals(QuoteField.zero))
                    {
                        if (sort_column_header != null && sort_column_header.Content is System.Windows.Controls.TextBlock)
                        {
                            (sort_column_header.Content as System.Windows.Controls.TextBlock).Text = (sort_column_header.Tag as Field).UniqueName.Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).UniqueName;
                            sort_column_header = null;
                        }
                        update_header(QuoteField.zero, Misc.sort_order.desc);
                    }
                    else
                    {
                        if (sort_column_header != null && sort_column_header.Content is System.Windows.Controls.TextBlock)
                        {
                            (sort_column_header.Content as System.Windows.Controls.TextBlock).Text = (sort_column_header.Tag as Field).UniqueName.Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).UniqueName;
                            sort_column_header = null;
                        }
                        update_header(QuoteField.rise_percentage, Misc.sort_order.desc);
                    }

                    // For the sz_t block, both the securities list and the grid are also emptied;
                    // other blocks keep their rows.
                    if (_block.Equals(Blocks.sz_t))
                    {
                        securities = new List<Security>();
                        empty_security_grid();
                    }
                    d?.Cancel();
                    return;
                }
            }

            done_realy_data(reply.securities);
            d?.Cancel();
        }
    }
}
