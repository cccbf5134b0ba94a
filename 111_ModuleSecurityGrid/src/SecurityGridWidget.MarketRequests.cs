/*
 * Loads security lists for the grid from the data provider and passes the results on, either as
 * grid data or as a SecuritiesEvent raised on the enclosing window. For a futures block,
 * ResquestSecurityByMarket fetches the visible page of that block's market. It also runs a chain
 * of requests: first a full market list, then a name-only realtime request. The chain's result
 * reaches after_getting_futures, and the block travels through each request's user_data.
 * goto_multi_stock_page chooses a source list from _block, sort_field and the grid selection. It
 * either raises the event at once or sends a sorted request through security_list_requestor, whose
 * reply raises the event.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using ReplyData = Weldalio.Sdk.ReplyData;
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.UI.Controls;
using Weldalio.Core;

namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget
        : Widget,
          ISecuritiesSettable,
          IFieldsSettable,
          ISecurityCastable,
          IBlockSettable,
          ISecuritySettable,
          ISpecialTemp,
          ISecurityGridConfigurable,
          IMarketSupportable,
          IFunctionSettable,
          ILocalSecuritiesSettable,
          IFavoriteSchemeSettable,
          IBoardTypeSettable,
          IBelongsLocation,
          IConstituentStock,
          IGridConf,
          IMiniAppConfig,
          ISecondCastGroup,
          IIndexSettable,
          IScollToSpecifyIndex,
          IMainAndFollow,
          ISecuritySearchConfig,
          ISetStockPoolDataSettable,
          IShanghaiFuturesGettabe
    {
        /// <summary>
        /// Only the three futures blocks map to a market; any other block leaves market as
        /// default(Market), which the caller still sends as-is.
        /// </summary>
        private void get_block_market(Block m_block, out Market market)
        {
            market = default(Market);
            if (m_block == Blocks.shang_futures)
            {
                market = Markets.ShangHaiFutures;
            }
            if (m_block == Blocks.da_shang_futures)
            {
                market = Markets.DaLianFutures;
            }
            if (m_block == Blocks.zheng_shang_futures)
            {
                market = Markets.ZhengZhouFutures;
            }
        }
        private void ResquestSecurityByMarket(Block m_block)
        {
            get_block_market(m_block, out var m);
            
            // The page starts at the first visible row and is as long as the viewport, cast to
            // short for the sort arguments.
            var sort_param = Weldalio.Sdk.Misc.sort_args.make_sort_args(visible_begin, (short)manager.portview_size, sort_order_type, sort_field);

            var req = new MarketListRequestArgs(m, sort_param, market_list_func_type.sort_snapshot);
            // The reply is read dynamically, so it must expose total and securities; total becomes
            // the scrollbar maximum. The requestor is cancelled once the page has been applied.
            DataService.Current.Provider.SendRequest(req).DoneUI((_, data) =>
            {
                dynamic rsdata = data;
                {
                    _scrollbar_maxvalue = rsdata.total;
                    done_realy_data(rsdata.securities);
                }
                _?.Cancel();
            });
            // The second request repeats the market with begin 0, count 0 and full_code ordering.
            // Its user_data holds the block so the later handlers can tell which futures block the
            // names belong to.
            if (m_block == Blocks.shang_futures|| m_block == Blocks.zheng_shang_futures|| m_block == Blocks.da_shang_futures)
            {
                var sort_param1 = Weldalio.Sdk.Misc.sort_args.make_sort_args(0, 0, 0, QuoteField.full_code);
                var req1 = new MarketListRequestArgs(m, sort_param1, market_list_func_type.sort_snapshot);
                req1.user_data = m_block;
                DataService.Current.Provider.SendRequest(req1).RequestReplied(handle_market_request);
            }
        }
        private void handle_market_request(Requestor re, ReplyData data)
        {
            // The reply is assumed to be a SortedCollectionReplyData; the follow-up is skipped
            // when it lists no securities.
            SortedCollectionReplyData srd = data as SortedCollectionReplyData;
            if (srd.securities.Any())
            {
                // Only security_name is requested for every returned security, and the block in
                // user_data is copied forward to handle_market_real_time_request.
                RealtimeRequestArgs ag = new RealtimeRequestArgs(srd.securities, new List<Field>() { QuoteField.security_name })
                {
                    user_data = ((MarketListRequestArgs)re.request_args).user_data
                };
                DataService.Current.Provider.SendRequest(ag).RequestReplied(handle_market_real_time_request);
            }
            // The requestor is handed to the timer whether or not a follow-up request was sent.
            GC_Timer_Instance.GetInstance().AddNewRequest(re);

        }
        private void handle_market_real_time_request(Requestor re, ReplyData data)
        {
            // after_getting_futures is called only when the finished request really was a realtime
            // request; either way the requestor goes to the timer.
            RealtimeRequestArgs rr = re.request_args as RealtimeRequestArgs;
            if (rr != null)
            {
                Block m_block = (Block)rr.user_data;
                var d = data as RealtimeReplyData;
                // Subscribers get the per-security field map (names only) together with the
                // futures block; with no subscriber nothing happens.
                after_getting_futures?.Invoke(d.data, m_block);
            }

            GC_Timer_Instance.GetInstance().AddNewRequest(re);

        }

       
        
        /// <summary>
        /// Writes into the first HotCountText found below Parent; if there is none, the text is
        /// dropped.
        /// </summary>
        private void replacecounttext(string str)
        {
            HotCountText hotCountText = Weldalio.Sdk.Helpers.get_first_visual_child<HotCountText>(Parent);
            if (hotCountText != null)
            {
                hotCountText.Text = str;
            }
        }

        #region link_futures

        /// <summary>
        /// Asks the block server for aggzx data about the given securities. The reply arrives as
        /// text, which is parsed into one AGGLZT value per security and merged into the grid.
        /// </summary>
        private void request_futures_link_stock(List<Security> my_security)
        {
            BlockServerRequestReleatedBlockIdArgs ggkvzt1 = new BlockServerRequestReleatedBlockIdArgs(my_security, BlockServerFuncType.aggzx);
            DataService.Current.Provider.SendRequest(ggkvzt1).DoneUI((_, data) =>
            {
                BlockServerIndustyReplyData tmp = data as BlockServerIndustyReplyData;
                GC_Timer_Instance.GetInstance().AddNewRequest(_);
                string strdata = tmp._data;
                Dictionary<Security, Dictionary<Field, FieldValue>> result = new Dictionary<Security, Dictionary<Field, FieldValue>>();

                // Each line is read as "marketcode,status". The first four characters of the first
                // column are the market and the rest is the code, so an 8-character first column
                // splits 4 and 4. Lines without a comma are skipped.
                string[] lines = strdata.Split('\n');
                foreach (string line in lines)
                {
                    string[] parts = line.Split(',');
                    if (parts.Length > 1)
                    {
                        string market = parts[0].Substring(0, 4);
                        string code = parts[0].Substring(4, parts[0].Length - 4);
                        Security sec = new Security((Market)market, (Code)code);
                        string aggzt = parts[1];

                        Dictionary<Field, FieldValue> fieldValues = new Dictionary<Field, FieldValue>();
                        fieldValues.Add(QuoteField.AGGLZT, new FieldValue(aggzt));
                        // Each security may appear once per reply, because Dictionary.Add throws
                        // on a repeated key.
                        result.Add(sec, fieldValues);
                    }
                }
                update_multiple_security_data(result);
            });
        }

        #endregion

        #region send_event

        private void WeldalioRiseSecuritiesEvent(Block block, List<Security> securities, Security currentSecurity)
        {
            var window = Weldalio.Sdk.Helpers.get_nearest_logical_parent_with_type<WeldalioWindow>(this);
            // With no enclosing WeldalioWindow, the event is silently not raised.
            if (window != null)
                window.WeldalioRaiseEvent(RaseEventType.SecuritiesEvent, new LastSecuritiesArgs { block_id = block, lastSecurities = securities, CurrentSecurity = currentSecurity });
        }

        #endregion

        /// <summary>
        /// Builds the list of securities for the multi-stock page and raises it as a
        /// SecuritiesEvent, with followcode as the current security unless a multi-selection is
        /// used.
        /// </summary>
        private void goto_multi_stock_page()
        {
            // With a bad block or a bad follow code, nothing is requested or raised.
            if (_block.IsBad || followcode.IsBad)
            {
                return;
            }
            // Any earlier pending list request is cancelled, so a stale reply cannot raise a
            // second event after this one.
            if (security_list_requestor != null)
            {
                security_list_requestor.Cancel();
                security_list_requestor = null;
            }


            // By default the server returns the first 200 securities in the grid's current sort
            // order.
            var sort_param = Weldalio.Sdk.Misc.sort_args.make_sort_args(0, 200, sort_order_type, sort_field);
            // With more than one row selected, the selection itself is raised and its first entry
            // becomes current. If no securities come back from the selection, the code continues
            // with the block-based branches.
            if (data_grid.SelectedItems.Count > 1)
            {

                var list = get_selected_securities();
                if (list.Count > 0)
                {
                    WeldalioRiseSecuritiesEvent(_block, list, list[0]);
                    return;
                }
            }
            else
            {
                sort_param = Weldalio.Sdk.Misc.sort_args.make_sort_args(0, 200, sort_order_type, sort_field);
            }
            // Favourites with no sort field skip the server. The list order follows the self-stock
            // manager's sort type, and added-time order uses the provider's own list.
            if (_block == Blocks.my_favourite && sort_field == QuoteField.zero)
            {
                var list = SelfStockManager.instance.sort_type == SelfStockSortType.by_added_time ? DataService.Current.Provider.selfstock.query() : SelfStockManager.instance.query();
                WeldalioRiseSecuritiesEvent(_block, list, followcode);
                return;
            }


            // Recent securities with no sort field are raised in the order the user config stores
            // them.
            if (_block == Blocks.my_recent && sort_field == QuoteField.zero)
            {
                var list = Weldalio.Sdk.Internals.UserConfig.Current.securities;
                WeldalioRiseSecuritiesEvent(_block, list, followcode);
                return;
            }

            // Recent securities with a sort field are sorted by the server, limited to the default
            // 200; an empty list raises nothing.
            if (_block == Blocks.my_recent )
            {
                var list = Weldalio.Sdk.Internals.UserConfig.Current.securities;
                if (list.Count <= 0)
                    return;


                var args = new SortedSecurityListRequestArgs(list, sort_param);
                security_list_requestor = DataService.Current.Provider.SendRequest(args);
            }
            else if (_block.isBlockStockId)
            {
                var list = _local_securities;
                if (list == null || list.Count <= 0)
                    return;
                // For a block-stock id with no sort field, the local list is raised unsorted.
                if (sort_field.Equals(QuoteField.zero))
                {
                    WeldalioRiseSecuritiesEvent(_block, list, followcode);
                    return;
                }

                var args = new SortedSecurityListRequestArgs(list, sort_param);
                security_list_requestor = DataService.Current.Provider.SendRequest(args);
            }
            else if (_block == Blocks.local_securities || IsStockPool)
            {
                var list = _local_securities;
                if (list == null || list.Count <= 0)
                    return;

                var args = new SortedSecurityListRequestArgs(list, sort_param);
                // The request arguments are built first, but a local sort field raises the
                // unsorted local list instead of sending them.
                if (sort_param.sort_by.IsLocal())
                {
                    WeldalioRiseSecuritiesEvent(_block, list, followcode);
                    return;
                }
                security_list_requestor = DataService.Current.Provider.SendRequest(args);
            }
            else if (_block == Blocks.my_favourite)
            {
                var list = DataService.Current.Provider.selfstock.query();
                // Favourites use a count equal to the list length, so the whole self-stock list is
                // sorted rather than the first 200.
                var param = Weldalio.Sdk.Misc.sort_args.make_sort_args(0, list.Count, sort_order_type, sort_field);
                var args = new SortedSecurityListRequestArgs(list, param);

                security_list_requestor = DataService.Current.Provider.SendRequest(args);
            }
            else if (_block == Blocks.china_hongkong_compare && sort_field.Equals(QuoteField.AH_PREMIUM))
            {
                // When sorted by AH premium, the comparison block raises nothing.
                return;
            }
            else if (_block == Blocks.jgc || _block == Blocks.today_focus_block || _block == Blocks.recent_focus_block)
            {
                if (_local_securities == null || _local_securities.Count <= 0)
                    return;
                // These focus blocks are raised under the widget's Name with the same block id,
                // and only when local securities exist.
                WeldalioRiseSecuritiesEvent(new Block(_block.id, Name), _local_securities, followcode);
                return;
            }

            else if (_block == Blocks.china_hongkong_compare && (int)sort_field.id > 0)
            {
                List<Security> list = china_hongkong_compare_data.instance.stock_list;
                if (list == null)
                    return;
                // The comparison stock list is stored in _local_securities, so an empty reply
                // later falls back to it.
                _local_securities = list;
                var param = Weldalio.Sdk.Misc.sort_args.make_sort_args(0, list.Count, sort_order_type, sort_field);
                var args = new SortedSecurityListRequestArgs(list, param);
                security_list_requestor = DataService.Current.Provider.SendRequest(args);
            }
            else if (_block == Blocks.china_hongkong_compare && (int)sort_field.id < 0)
            {
                List<Security> list = china_hongkong_compare_data.instance.stock_list;
                list = china_hongkong_compare_data.instance.get_hk_security_list(list);
                Field fd = sort_field;
                // A negative sort id selects the Hong Kong side. Minus the latest id maps to
                // latest, and any other negative id maps to rise_percentage; for example,
                // -latest.id sorts by latest. This branch pages from the visible row over the
                // viewport, not from 0 over 200.
                if (fd.id == 0 - QuoteField.latest.id)
                {
                    fd = QuoteField.latest;
                }
                else
                {
                    fd = QuoteField.rise_percentage;
                }
                var param = Weldalio.Sdk.Misc.sort_args.make_sort_args(visible_begin, (short)manager.portview_size, sort_order_type, fd);
                var args = new SortedSecurityListRequestArgs(list, param);
                security_list_requestor = DataService.Current.Provider.SendRequest(args);
            }
            else if (_block == Blocks.industry_type)
            {
                // The industry block needs a valid current security and sort arguments; it
                // requests the securities related to _security.
                if (_security.IsBad || sort_param.IsBad)
                    return;

                var args = new SortedRelatedSecuritiesRequestArgs(_security, sort_param);
                security_list_requestor = DataService.Current.Provider.SendRequest(args);
            }

            else
            {
                if (sort_param.IsBad)
                    return;

                var args = new SortedCollectionRequestArgs((uint)_block.id, sort_param);

                security_list_requestor = DataService.Current.Provider.SendRequest(args);
            }
            // Every branch that did not return has set security_list_requestor, so the reply is
            // handled here on the UI thread.
            security_list_requestor.DoneUI((_, data) =>
            {
                SortedCollectionReplyData sorted_data = data as SortedCollectionReplyData;
                if (_block == Blocks.industry_type)
                {
                    // For a JalsavanIndex security, the list is held back until the index name is
                    // fetched. handle_block_name then raises the event under that name.
                    if (security.market.Equals(Markets.JalsavanIndex))
                    {
                        RealtimeRequestArgs ag = new RealtimeRequestArgs(new List<Security> { _security }, new List<Field>() { QuoteField.security_name })
                        {
                            user_data = sorted_data.securities
                        };
                        DataService.Current.Provider.SendRequest(ag).DoneUI(handle_block_name);
                        return;
                    }
                }
                Block m_block = _block;
                // Local and stock-pool blocks are raised under the widget's Name, keeping the
                // block id.
                if (_block == Blocks.local_securities || _block == Blocks.stock_pool || _block == Blocks.MultitrayStock_pool || _block == Blocks.AchievementStock_pool)
                {
                    m_block = new Block(_block.id, Name);
                }
                // An empty or missing securities list in the reply falls back to
                // _local_securities.
                if (sorted_data is SortedCollectionReplyData replyData && (replyData.securities == null || replyData.securities.Count == 0))
                {
                    WeldalioRiseSecuritiesEvent(m_block, _local_securities, followcode);
                }
                else
                {
                    WeldalioRiseSecuritiesEvent(m_block, sorted_data.securities, followcode);
                }
            });
        }
        /// <summary>
        /// Raises the related-securities list kept in user_data under the index name from the
        /// realtime reply.
        /// </summary>
        private void handle_block_name(Requestor req, ReplyData data2)
        {
            List<Security> mm = null;
            try
            {
                RealtimeRequestArgs req1 = req.request_args as RealtimeRequestArgs;
                mm = req1.user_data as List<Security>;
                // user_data is cleared after reading, so the requestor no longer holds the list.
                req1.user_data = null;
                var d = data2 as RealtimeReplyData;
                // If the name is absent from the reply, the lookup throws and the event is raised
                // under the block's own name instead.
                string block_name = d.data[_security][QuoteField.security_name].ValueAs<string>();
                WeldalioRiseSecuritiesEvent(new Block(_block.id, block_name), mm, followcode);
            }
            catch (Exception)
            {
                // If the failure came before the list was read, nothing is raised.
                if (mm != null)
                {
                    WeldalioRiseSecuritiesEvent(_block, mm, followcode);
                }
            }
            finally
            {
                // The requestor is cancelled on every path, whether or not the event was raised.
                req?.Cancel();
            }
        }

        /// <summary>
        /// Only for the dp_fx_bk block, adds each security not already in dp_fx_security and keeps
        /// the incoming order.
        /// </summary>
        private void add_dp_fx_security_to_list(List<Security> securities)
        {
            if (_block == Blocks.dp_fx_bk)
            {
                foreach (var item in securities)
                {
                    if (!collection_profile.dp_fx_security.Contains(item))
                    {
                        collection_profile.dp_fx_security.Add(item);
                    }
                }
            }
        }

        #region set_selected_securities
        /// <summary>
        /// Reselects pending securities from MultiSelectSecurities by their position in securities,
        /// which must match the grid's Items order. While it runs, UnNeedSelectedChanged is set,
        /// and the flag is cleared at the end.
        /// </summary>
        private void handle_multiSecurities()
        {
            UnNeedSelectedChanged = true;
            List<Security> toBeRemoves = new List<Security>();
            foreach (var item in MultiSelectSecurities)
            {
                int indexOf = (securities as List<Security>).IndexOf(item);
                // Securities not yet loaded into the grid stay pending for a later call.
                if (indexOf >= 0 && indexOf < data_grid.Items.Count)
                {
                    data_grid.SelectedItems.Add(data_grid.Items[indexOf]);
                    toBeRemoves.Add(item);
                }
            }
            // Matches are removed in a second loop, because removing them while enumerating
            // MultiSelectSecurities would throw.
            foreach (var item in toBeRemoves)
            {
                MultiSelectSecurities.Remove(item);
            }
            UnNeedSelectedChanged = false;
        }
        #endregion
    }

}
