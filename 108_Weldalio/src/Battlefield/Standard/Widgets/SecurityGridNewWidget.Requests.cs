/*
 * Loads security lists for the grid, shows one window of them, and subscribes the visible
 * securities to pushed quotes. DealBond fetches a block's bond securities in two sorted pages and
 * splits them into three cached lists by the sixth character of the sign field. It then returns
 * one window of a list and can pass it to handle_security_list_request. That method and
 * ResquestSecurityByMarket set the scrollbar maximum and hand securities to done_realy_data. The
 * securities setter stops earlier pushes and requests data through the cache, while
 * do_sub_subscribe and PushStop manage the jobs kept in push_jobs.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Battlefield.Nano;
using Battlefield.Sdk;
using Battlefield.Sdk.ModuleModel;
using Battlefield.Widgets;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Widgets;
using Path = System.IO.Path;
using System.Threading.Tasks;
using Battlefield.Engine;
using Battlefield.Engine.Windows;
using Weldalio.UI.Controls;
using Weldalio.Nano;
using Weldalio.Sdk.Controls;
using Cell = Weldalio.Sdk.Controls.Cell;
using Weldalio.UI;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Custom;
using System.Windows.Interop;
using Window = Battlefield.Nano.UI.Window;
using System.Windows.Threading;
using System.Windows.Documents;
using Application = System.Windows.Application;
namespace Battlefield.Standard.Widgets {
    public partial class SecurityGridNewWidget : NewWidget
            , ISecuritiesSettable
            , IFieldsSettable
            , ISecurityCastable
            , IBlockSettable
            , INewSecuritySettable
            ,ISpecialTemp
            ,Weldalio.Sdk.Controls. ISecurityGridConfigurable
             , IMarketSupportable
            , IFunctionSettable
            , ILocalSecuritiesSettable
            , IFavoriteSchemeSettable
            , IBoardTypeSettable
            , IBoardTypeSettable2
            , IBelongsLocation
            , IConstituentStock
            ,IGridConf
            , IMiniAppConfig
            , ISecondCastGroup
            , IIndexSettable
            , IScollToSpecifyIndex
            , IMainAndFollow
            ,ISecuritySearchConfig
            , ISetStockPoolDataSettable
            ,IShanghaiFuturesGettabe
            , IChangeCodeNotify
            , ILocalDataSettable
            , INotSupportSortFieldsSettable
            , IMarketChanged
            , IWeakEventListener
            , IPythonGroupEventHandleAble

        {
        /// <summary>
        /// The three cached lists are filled only when the guard finds them unset or empty, so
        /// later calls reuse them. The returned window starts at the field visible_begin, not at a
        /// parameter. The result is null when the first page is empty or when market_sign matches
        /// none of the three cases below.
        /// </summary>
        private async Task<List<Security>> DealBond(string market_sign,  string market_sign2,int visible_row_count, bool is_jigo, bool need_req = true) {
			if (list_sh_xiaogongmu == null || list_sz_xiaogongmu.Count == 0)
			{
				// This first page covers offsets 0 to 9998 by sign. The second request, starting
				// at 9999, picks up the rest. A block with more entries than these two pages hold
				// is truncated.
				var sort_args = new SortArgs(0, 9999, SortOrder.Ascending, QuoteFields.sign);
				// The institutional block is fetched through the general block, so both blocks
				// share one set of cached lists. The institutional list is then filtered out of
				// that shared set.
				var block1 = _block;
				if (_block.id ==Weldalio.Core.Blocks.jigouxiaogongmu_bonds.id)
				{
					block1 = Weldalio.Core.Blocks.xiaogongmu_bonds;
				}
				var reply_data = new SortedCollectionReplyData(await Weldalio.Core.DataCenterExtension.RequestSortedCollectionV2(Weldalio.Sdk.NewProtocol.DataCenter, block1.id, sort_args), sort_args);
				if (reply_data.securities.Count == 0)
				{
					return null;
				}
				// Only the sign field is requested, because the split below reads nothing else.
				// Reset is called only after RealtimeReplyData has been built from the response.
				var rt_reply = await Weldalio.Core.DataCenterExtension.RequestRealtimeV2(Weldalio.Sdk.NewProtocol.DataCenter, reply_data.securities, new List<QuoteField>() { QuoteFields.sign });
				var data = new RealtimeReplyData(rt_reply, new List<QuoteField>() { QuoteFields.sign });
                Weldalio.Core.DataResponseV2Extension.Reset(rt_reply);

				// The lists are rebuilt from scratch here, so entries from any earlier fill are
				// dropped.
				list_sh_xiaogongmu = new List<Security>();
				list_sz_xiaogongmu = new List<Security>();
				list_jigouxiaogongmu = new List<Security>();
				foreach (KeyValuePair<Security, Dictionary<Field, object>> pair in data.data)
				{
					object value;
					if (pair.Value.TryGetValue(QuoteFields.sign, out value))
					{
						string sss = value.ValueAsString();
						// The length guard keeps Substring(5, 1) within range. A sign of five
						// characters or fewer lands in none of the three lists.
						if (sss.Length > 5)
						{
							if (sss.Substring(5, 1) == "L")
							{
								list_sh_xiaogongmu.Add(pair.Key);

							}
						}
						if (sss.Length > 5)
						{
							// Each test checks the sixth character. A security with "\u0002" there
							// lands in both the SZ list and the institutional list.
							if (sss.Substring(5, 1) == "\u0001" || "\u0002" == sss.Substring(5, 1))
							{
								list_sz_xiaogongmu.Add(pair.Key);
							}
						}
                        if (sss.Length > 5)
                        {
                            if ("\u0002" == sss.Substring(5, 1))
                            {
                                list_jigouxiaogongmu.Add(pair.Key);
                            }
                        }
                    }
				}

				// The second page has offset 9999 and size 9999. For a block of 12000 securities,
				// the first page returns 9999 of them and this page returns the remaining 2001.
				sort_args = new SortArgs(9999, 9999, SortOrder.Ascending, QuoteFields.sign);
				reply_data = new SortedCollectionReplyData(await Weldalio.Core.DataCenterExtension.RequestSortedCollectionV2(Weldalio.Sdk.NewProtocol.DataCenter, block1.id, sort_args), sort_args);
				if (reply_data.securities.Count != 0)
				{
					rt_reply = await Weldalio.Core.DataCenterExtension.RequestRealtimeV2(Weldalio.Sdk.NewProtocol.DataCenter, reply_data.securities, new List<QuoteField>() { QuoteFields.sign });
					data = new RealtimeReplyData(rt_reply, new List<QuoteField>() { QuoteFields.sign });
                    Weldalio.Core.DataResponseV2Extension.Reset(rt_reply);

                    foreach (KeyValuePair<Security, Dictionary<Field, object>> pair in data.data)
					{
						object value;
						if (pair.Value.TryGetValue(QuoteFields.sign, out value))
						{
							string sss = value.ValueAsString();
							if (sss.Length > 5)
							{
								if (sss.Substring(5, 1) == "L")
								{
									list_sh_xiaogongmu.Add(pair.Key);

								}
							}
    						if (sss.Length > 5)
							{
								if (sss.Substring(5, 1) == "\u0001" || "\u0002"== sss.Substring(5, 1))
								{
									list_sz_xiaogongmu.Add(pair.Key);
								}
							}
                            if (sss.Length > 5)
                            {
                                if ( "\u0002" == sss.Substring(5, 1))
                                {
                                    list_jigouxiaogongmu.Add(pair.Key);
                                }
                            }
                        }
					}
				}
			}
			{
				if (market_sign == "L")
				{
					// List.GetRange throws ArgumentException when visible_begin plus
					// visible_row_count passes the list's end. For example, a 50-entry list with a
					// begin of 45 and a count of 10 throws.
					var temp_list= list_sh_xiaogongmu.GetRange(visible_begin, visible_row_count);
					if(need_req)
					{
						// The reply pairs the window with the full list count as its total, so the
						// scrollbar spans the whole cached list rather than the page.
						SortedCollectionReplyData d = new SortedCollectionReplyData(temp_list, list_sh_xiaogongmu.Count);
						handle_security_list_request(d);
					}
					return temp_list;
				}
				else if (market_sign == "\u0001" && market_sign2 == "\u0002")
				{
					var temp_list = list_sz_xiaogongmu.GetRange(visible_begin, visible_row_count);
					if (need_req)
					{
						SortedCollectionReplyData d = new SortedCollectionReplyData(temp_list, list_sz_xiaogongmu.Count);
						handle_security_list_request(d);
					}
					return temp_list;
				}
				else if (market_sign=="\u0002")
				{
					var temp_list = list_jigouxiaogongmu.GetRange(visible_begin, visible_row_count);
					if (need_req)
					{
						SortedCollectionReplyData d = new SortedCollectionReplyData(temp_list, list_jigouxiaogongmu.Count);
						handle_security_list_request(d);
					}
					return temp_list;
				}
			} 
			return null;
		}
		/// <summary>
		/// Takes a sorted reply and either resets the sort header for an empty result or publishes
		/// the count and securities. It ends in done_realy_data on every path except the empty
		/// favourites case.
		/// </summary>
		private void handle_security_list_request(SortedCollectionReplyData reply_data) {
			
            // When the function is rise percentage, stock-id blocks and favourites refresh through
            // GetRisePercentage(true) before the reply is handled.
            if (_block.isBlockStockId ||_block==Weldalio.Core.Blocks.my_favourite)
			{
				if(weldalio_func==weldalio_function.rise_percentage)
				{
					GetRisePercentage(true);
				}
			}
			// The empty branch needs both a non-positive total and a non-positive count. If
			// securities is null, `?.Count <= 0` is false, so the branch is skipped.
			if (reply_data.total <= 0 && reply_data.securities?.Count <= 0)
			{
                // For favourites sorted by a field other than zero, the header falls back to the
                // zero field. Every other case falls back to rise percentage, both descending. The
                // old header's text is restored first, and a display name containing the marker
                // text is shown as a single space.
                if (_block.Equals(Weldalio.Core.Blocks.my_favourite) && !sort_field.Equals(Weldalio.Core.QuoteFields.zero))
                {
                    if (sort_column_header != null && sort_column_header.Content is TextBlock)
                    {
                        (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记")?" ": (sort_column_header.Tag as Field).GetFieldDisplayName();
                        sort_column_header = null;
                    }
                    update_header(Weldalio.Core.QuoteFields.zero, SortOrder.Descending);
                }
                else
                {
                    if (sort_column_header != null && sort_column_header.Content is TextBlock)
                    {
                        (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).GetFieldDisplayName();
                        sort_column_header = null;
                    }
                    update_header(Weldalio.Core.QuoteFields.rise_percentage, SortOrder.Descending);
                }
				if (_block == Weldalio.Core.Blocks.industry_type || is_second_futures_stock_link) {
					replacecounttext(reply_data.total.ToString());
				}

				// Favourites return without touching the grid rows. Other blocks clear the grid by
				// passing an empty list.
				if(_block.Equals(Weldalio.Core.Blocks.my_favourite))
				{
					return;
				}

				done_realy_data(new List<Security>());
				return;
			}

			if (_block == Weldalio.Core.Blocks.industry_type || is_second_futures_stock_link) {
				replacecounttext(reply_data.total.ToString());

				if(weldalio_func ==  weldalio_function.rise_percentage ) {
					CheckHotSecurityName();
				}
			}

			// Sorts by an IwencaiField leave the scrollbar maximum unchanged.
			if (!(sort_field is IwencaiField))
			{
				this._scrollbar_maxvalue = reply_data.total;
			}
			done_realy_data(reply_data.securities);
		}
		
		/// <summary>
		/// 根据期货板块返回对应的剩余期限板块所在市场
		/// </summary>
		private void get_block_market(Block m_block, out Market market)
		{
			if (m_block == Weldalio.Core.Blocks.shang_futures)
			{
				market = Weldalio.Core.Markets.ShangHaiFutures;
			}
			else if (m_block == Weldalio.Core.Blocks.da_shang_futures)
			{
				market = Weldalio.Core.Markets.DaLianFutures;
			}
			else if (m_block == Weldalio.Core.Blocks.zheng_shang_futures)
			{
				market = Weldalio.Core.Markets.ZhengZhouFutures;
			}
			else if(m_block==Weldalio.Core.Blocks.ShanghaiEngery)
			{
				market=Weldalio.Core.Markets.ShangHaiFutures;
			}
			else
			{
				market = null;
			}
		}
		/// <summary>
		/// Runs in two phases. First the visible page is fetched, the scrollbar maximum is set and
		/// the securities are shown. Then, for market blocks, the full list with security names is
		/// passed to after_getting_futures. Because this is async void, callers cannot await it,
		/// and the catch keeps exceptions from leaving the method.
		/// </summary>
		private async void ResquestSecurityByMarket(Block m_block)
		{
			try
			{
				Market market;
				get_block_market(m_block, out market);
				MarketListReplyData data;
				if (m_block == Weldalio.Core.Blocks.ShanghaiEngery || m_block == Weldalio.Core.Blocks.shang_futures)
				{
					if (!NotSupportSortFields.Contains(Weldalio.Core.QuoteFields.unusual_type))
					{
						// For these two blocks, when unusual_type is a supported sort field, the
						// list is requested with offset and count of 0. Unusual_type quotes are
						// then fetched for it. The reply is built with visible_begin and the port
						// view size, so the page is cut out locally.
						data = new MarketListReplyData(await Weldalio.Core.DataCenterExtension.RequestMarketSecurityListV2(Weldalio.Sdk.NewProtocol.DataCenter, market, 0, 0, sort_field, sort_order_type));
						data = new MarketListReplyData(
							(await Weldalio.Core.DataCenterExtension.RequestRealtimeV2(Weldalio.Sdk.NewProtocol.DataCenter, data.securities, new List<QuoteField>() { QuoteFields.unusual_type })).FirstOrDefault()
							, Weldalio.Core.Security.GetExchangeIdByBlock(m_block), visible_begin, (short)this.manager.portview_size);
					}
					else
					{
						data = new MarketListReplyData(await Weldalio.Core.DataCenterExtension.RequestMarketSecurityListV2(Weldalio.Sdk.NewProtocol.DataCenter, market, visible_begin, (short)this.manager.portview_size, sort_field, sort_order_type));
					}
				}
				else
				{
					data = new MarketListReplyData(await Weldalio.Core.DataCenterExtension.RequestMarketSecurityListV2(Weldalio.Sdk.NewProtocol.DataCenter, market, visible_begin, (short)this.manager.portview_size, sort_field, sort_order_type));
				}
                // The total count from the reply sets the scrollbar range before the rows are
                // handed over.
                _scrollbar_maxvalue = data.total_count;
                done_realy_data(data.securities);
				if (m_block.isMarketBlock)
				{
					if (m_block == Weldalio.Core.Blocks.ShanghaiEngery || m_block == Weldalio.Core.Blocks.shang_futures)
					{
						if (!NotSupportSortFields.Contains(Weldalio.Core.QuoteFields.unusual_type))
						{
							// The second-phase list for these blocks is sorted by unusual_type and
							// built with offset 0 and a size of 1024.
							data = new MarketListReplyData(await Weldalio.Core.DataCenterExtension.RequestMarketSecurityListV2(Weldalio.Sdk.NewProtocol.DataCenter, market, 0, 0, Weldalio.Core.QuoteFields.unusual_type, sort_order_type), Weldalio.Core.Security.GetExchangeIdByBlock(m_block), 0, 1024);
						}
						else
						{
							data = new MarketListReplyData(await Weldalio.Core.DataCenterExtension.RequestMarketSecurityListV2(Weldalio.Sdk.NewProtocol.DataCenter, market, 0, 0, sort_field, sort_order_type));
						}
					}
					else
					{
						data = new MarketListReplyData(await Weldalio.Core.DataCenterExtension.RequestMarketSecurityListV2(Weldalio.Sdk.NewProtocol.DataCenter, market, 0, 0, sort_field, sort_order_type));
					}
					// Only security names are requested for the futures handler.
					var rt_reply = await Weldalio.Core.DataCenterExtension.RequestRealtimeV2(Weldalio.Sdk.NewProtocol.DataCenter, data.securities, new List<QuoteField>() { QuoteFields.security_name });
					var reply = new RealtimeReplyData(rt_reply);
                    Weldalio.Core.DataResponseV2Extension.Reset(rt_reply);

					// The delegate is copied to a local before the null check, so a handler
					// removed between the check and the call is not invoked.
					futures_handler h_func = after_getting_futures;
					if (h_func == null) return;
					h_func(reply.data, m_block);
				}
			}
			catch (Exception ex)
			{
			}
		}

		private void replacecounttext(string str) {
			// Looks for the first HotCountText under the parent. If there is none, the count is
			// not shown.
			HotCountText htext = Weldalio.Sdk.Helpers.get_first_visual_child<HotCountText>(this.Parent);
			if (htext != null)
			{
                htext.Text = str;

			}
		}

		private void CheckHotSecurityName()
		{
			// Replaces the Hotnametext control's security with _security only when its current
			// security is bad. A control that is not ISecuritySettable is left alone.
			Weldalio.Sdk.Controls.Hotnametext hotnametext = Weldalio.Sdk.Helpers.get_first_visual_child<Weldalio.Sdk.Controls.Hotnametext>(this.Parent);
			if (hotnametext != null) {
				ISecuritySettable securitySettable = hotnametext as ISecuritySettable;
				if (securitySettable != null) {
					if (securitySettable.security.IsBad) {
						securitySettable.security = _security;
					}
				}
			}
		}

		private async void request_futures_link_stock(List<Security> my_security)
		{
			// The reply text is read as lines of "marketcode,value": the first four characters are
			// the market and the rest is the code. Lines without a comma are skipped, and each
			// value is stored under AGGLZT.
			var result = (await Weldalio.Core.DataCenterExtension.RequestFutureLinkedSecuritiesV2(Weldalio.Sdk.NewProtocol.DataCenter, my_security)).AsString();
			Dictionary<Security, Dictionary<Field, object>> dic_result = new Dictionary<Security, Dictionary<Field, object>>();

			foreach (string row in result.Split('\n'))
			{
				string[] temp = row.Split(',');

				if (temp.Length > 1)
				{
					string aimarket = temp[0].Substring(0, 4);
					string aicode = temp[0].Substring(4, temp[0].Length - 4);
					var security = new Security(aimarket, aicode);
					string my_value = temp[1];
					var value = new Dictionary<Field, object>();
					value.Add(QuoteFields.AGGLZT, my_value);
					// Dictionary.Add throws if two lines resolve to the same security.
					dic_result.Add(security, value);
				}
			}
			// The parsed values update rows in place and do not go through the cache subscription.
			update_multiple_security_data(dic_result);
		}

		private void WeldalioRiseSecuritiesEvent(Weldalio.Core.Block block, List<Security> securities, Security currentSecurity) {
			// The event is raised only when the widget sits inside a WeldalioWindow.
			Weldalio.UI.Controls.WeldalioWindow hw = Weldalio.UI.Controls.WeldalioWindow.GetParentWindow(this);
			if (hw != null) {
				hw.WeldalioRaiseEvent(Weldalio.UI.Controls.WeldalioWindow.RaseEventType.RouteLastSecuritiesChanged, new LastSecuritiesArgs() {
					block_id = block,
					lastSecurities = securities,
                    CurrentSecurity= currentSecurity
				});
			}
		}

		/// <summary>
		/// Raises the last-securities event with the list from a sorted reply. The block carries a
		/// display name for the cases handled below.
		/// </summary>
		private async void handle_multistock_request(ReplyData data)
		{
			SortedCollectionReplyData sort_data = data as SortedCollectionReplyData;
            // Industry blocks on the JalsavanIndex market rename the block to the security's name
            // before raising the event. A failed name lookup raises nothing.
            if (_block == Weldalio.Core.Blocks.industry_type)
            {
                if (security.Market.Equals(Weldalio.Core.Markets.JalsavanIndex))
                {
                    var name = await Weldalio.Core.DataCenterExtension.RequestRealtimeV2(Weldalio.Sdk.NewProtocol.DataCenter, _security, new List<QuoteField>() { QuoteFields.security_name });
                    try
                    {
                        var name_data = new RealtimeReplyData(name);
                        Weldalio.Core.DataResponseV2Extension.Reset(name);

                        string ccc = name_data.data[_security][QuoteFields.security_name].ValueAsString();
                        WeldalioRiseSecuritiesEvent(new Weldalio.Core.Block(_block.id, ccc), sort_data.securities, followcode);
                    }
                    catch (Exception ex)
                    {
                    }

                    return;
                }

            }
            // For local, pool and market-type blocks, the event's block is a new Block with the
            // same id and this widget's Name as its name.
            Weldalio.Core.Block block = _block;

            if (_block == Weldalio.Core.Blocks.local_securities || _block == Weldalio.Core.Blocks.stock_pool || _block == Weldalio.Core.Blocks.MultitrayStock_pool || _block == Weldalio.Core.Blocks.AchievementStock_pool||_block==Weldalio.Core.Blocks.market_type)
			{
				block = new Weldalio.Core.Block(_block.id, this.Name);
			}

			// An empty sorted reply falls back to _local_securities, so the event still carries a
			// list.
			if (sort_data != null)
			{
				if (sort_data.securities == null || sort_data.securities.Count == 0)
				{
					WeldalioRiseSecuritiesEvent(block, _local_securities, followcode);
					return;
				}
			}
			WeldalioRiseSecuritiesEvent(block, sort_data.securities, followcode);
		}

		private void Handle_goto_multi_stock_page()
		{ 
		}
        /// <summary>
        /// Applies only to dp_fx_bk and appends each security to the shared profile collection
        /// once. Entries already present are not added again.
        /// </summary>
        private void add_dp_fx_security_to_list(List<Security> securities)
        {
            if (_block == Weldalio.Core.Blocks.dp_fx_bk)
            {
                foreach (var item in securities)
                {
                    if (!Weldalio.Core.collection_profile.dp_fx_security.Contains(item))
                    {
                        Weldalio.Core.collection_profile.dp_fx_security.Add(item);
                    }
                }
            }
        }
        /// <summary>
        /// 处理传过来多股选中效果
        /// </summary>
        private void handle_multiSecurities()
        {
            // UnNeedSelectedChanged stays true while rows are added to the selection and is
            // cleared afterward.
            UnNeedSelectedChanged = true;
            List<Security> removeSecurities = new List<Security>();
            foreach (Security sc in MultiSelectSecurities)
            {
                int indexofSecurities = (securities as List<Security>).IndexOf(sc);
                if (indexofSecurities >= 0 && indexofSecurities < data_grid.Items.Count)
                {
                    data_grid.SelectedItems.Add(data_grid.Items[indexofSecurities]);
                    // Matched securities are collected and removed after the loop, because the
                    // collection cannot change during its own foreach. Securities not yet in the
                    // grid stay in MultiSelectSecurities for a later call.
                    removeSecurities.Add(sc);
                }
            }
            foreach (Security sc in removeSecurities)
            {
                MultiSelectSecurities.Remove(sc);
            }
            UnNeedSelectedChanged = false;
        }
        /// <summary>
        /// Setting the list drives the whole refresh: stop old pushes, update the label, fix the
        /// selection, then request data for the new securities.
        /// </summary>
        public ICollection<Security> securities {
            get {
                return _securities;
            }
            set {
                _securities = value;

                // A hidden widget stores the list but requests nothing.
                if(!IsVisible)
                {
                    return;
                }

                // Both the cache and the push jobs are stopped before anything new is requested,
                // so replies for the old list stop arriving.
                cache.StopData();
                PushStop();

                if (UpdateSecurityLabel != null && UpdateSecurityLabel.GetInvocationList().Length != 0)
                {
                    // The label count is the larger of the list size and total_count, or 0 for a
                    // null list. It uses the list as given, before favourites are deduplicated
                    // below.
                    UpdateSecurityLabel(_securities == null ? 0 : Math.Max(_securities.Count, total_count), _block);
                }
                List<Field> subscribe_fields = fields.Where((Field item) => { return !item.IsLocal(); }).ToList(); //本地数据全部随股票池刷新
                // With only local fields there is nothing to request, and the grid is not emptied
                // either.
                if (subscribe_fields.Count <= 0) {
                    return;
                }

                // For call options, the grid scrolls once to the last displayed column. The flag
                // keeps this from repeating.
                if (is_calloption && !_isLocateOptionColumn)
                {
                    this._isLocateOptionColumn = true;
                    data_grid.ScrollIntoView(data_grid.SelectedItem, _column_disply_index[_column_disply_index.Count - 1]);
                }

                if (_securities == null || _securities.Count <= 0) {
                    empty_security_grid();
                    return;
                }
				if(!isHasCheckTable)
				{
					if(weldalio_func==weldalio_function.rise_percentage)
					{
						GetRisePercentage(true);
					}
					
				}

				if (_block == Weldalio.Core.Blocks.my_favourite)
				{
					// Duplicates are dropped so each favourite appears once in the request.
					_securities=_securities.Distinct().ToList();
				}

				//本地数据中有“第一次在本窗口请求数据时第一行选中”的需求
				if (is_first_requset && is_first_requset_selected_first)
				{
					this.data_grid.SelectedIndex = 0;
					is_first_requset = false;
				}
				if (is_set_main_focus_control)
				{
					this.data_grid.Focus();
					is_set_main_focus_control = false;
				}
				if (followcode.IsBad) { //清空选中和清空图表 只与followcode有关, 只推组内的Security;不影响同色的树
					Security sss = get_selected_security();
					if (!sss.IsBad) {
						cast_security(sss);
					}
				}
				else {
					// With Ctrl or Shift held, the pending multi-selection is reapplied after the
					// follow code is selected.
					this.data_grid.SelectedIndex = find_security_index(followcode);
					if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift))
					{
						handle_multiSecurities();
					}
				}

				List<Security> request_securities = _securities.ToList();

				// This block is served by its own request and skips cache.RequestData.
				if (_block == Weldalio.Core.Blocks.china_hongkong_compare) {
					request_compare_securites();
					return;
				} else if (_block == Weldalio.Core.Blocks.index_futures) {
					// Index futures always get pre_settlement and latest, added only when they are
					// missing.
					foreach (QuoteField item in new QuoteField[] { QuoteFields.pre_settlement, QuoteFields.latest }
						.Where(item => !subscribe_fields.Contains(item))) {
						subscribe_fields.Add(item);
					}

					request_securities = new List<Security>();
					request_securities.AddRange(_securities);
				} else if (_block == Weldalio.Core.Blocks.local_securities) {
					// Option widgets drop optionArgFields from the cache request and make sure
					// pre_settlement is present.
					if (is_calloption || is_putoption) {
						subscribe_fields = subscribe_fields.Where(x => !optionArgFields.Contains(x)).ToList();

						if (!subscribe_fields.Contains(QuoteFields.pre_settlement)) {
							subscribe_fields.Add(QuoteFields.pre_settlement);
						}
					}
				} else if (is_futures_stock_link) {
					// AGGLZT values come from request_futures_link_stock for _local_securities, so
					// the field is removed from the cache request.
					request_futures_link_stock(_local_securities);

					if (subscribe_fields.Contains(QuoteFields.AGGLZT)) {
						subscribe_fields.Remove(QuoteFields.AGGLZT);
					}
				}
                
				cache.RequestData(request_securities, subscribe_fields);

                #region(配合期权中列出标的跳转到对应板块的操作)
                // The first selected security is checked on every refresh. The message is sent
                // only once it is valid and is_quamevik_for_option is set.
                Security first_security = get_selected_security();
				//当从期权希腊字母列出标的的右键选项跳转过来的情况下，每次有数据进来，都判断一下这个数据和请求过来的数据是否一样，
				//如果一样证明：请求已经成功，当期权希腊字母列出标的右键跳转过来的行情数据到达时候才会触发以下语句块
				//配合两个工程触发事件
				if (!first_security.IsBad && is_quamevik_for_option)
				{
					Debugger.Log(0, "",  "触发了securities的Set属性中的SendProcessMessage") ;
					SendProcessMessage?.Invoke(first_security, null);
				}
                #endregion
            }
		}

		/// <summary>
		/// Subscribes the current non-local quote fields for the current securities. It returns
		/// early when there are no fields, no securities or the widget is hidden.
		/// </summary>
		private async Task do_sub_subscribe() {
			ICollection<Field> subscribe_fields = fields;
			if (subscribe_fields.Count <= 0 || securities.Count<=0 || !IsVisible) {
				return;
			}
			// At this point subscribe_fields refers to the fields collection itself, so the Remove
			// changes fields. The filtering that follows builds a new list.
			if (subscribe_fields.Contains(QuoteFields.AGGLZT)) {
				subscribe_fields.Remove(QuoteFields.AGGLZT);
			}
			if (is_calloption || is_putoption) {
				subscribe_fields = subscribe_fields.Where(x => !optionArgFields.Contains(x)).ToList();
			}

			List<QuoteField> quote_fields = new List<QuoteField>();
			foreach (var item in subscribe_fields) {
				// Only QuoteField entries can be subscribed, so other field types are dropped.
				if (item is QuoteField) {
					quote_fields.Add(item as QuoteField);
				}
			}

			// Old jobs are unhooked and stopped first, so handlers are not attached twice.
			// Visibility is checked again afterward.
			PushStop();
			if (IsVisible) {
				if (is_calloption || is_putoption)
				{
					if (!quote_fields.Contains(QuoteFields.pre_settlement))
					{
						quote_fields.Add(QuoteFields.pre_settlement);
					}
				}

				// Bad securities are filtered out before subscribing.
				var jobs = Weldalio.Core.DataCenterExtension.SubscribeRealtimeV2(Weldalio.Sdk.NewProtocol.DataCenter, securities.Where((Security item) => { return !item.IsBad; }), quote_fields);

				foreach (var item in jobs)
				{
					item.Pushed += new PushedEventHandler<DataResponse>(DoSubScribeReply);
				}

				// The subscribed fields are recorded, and the jobs are kept in push_jobs so
				// PushStop can unhook and stop them later.
				SubScribe_fields = quote_fields;
				push_jobs.AddRange(jobs);

				if (_requestOptionArgTimer != null)
				{
					_requestOptionArgTimer.Start();
				}
			}
		}
		/// <summary>
		/// Builds "h" plus the block id in lowercase hex, padded with zeros to at least six
		/// characters. For example, id 255 gives "ff", three zeros, and "h000ff"; an id of 0x12345
		/// gives "h12345". A bad block yields "h00001", or "h00002" when isNew.
		/// </summary>
		public string indexid {
			get {
				string jalsavanIndex = "h00001";
				if (!_block.IsBad) {
					jalsavanIndex = "h";
					string blockId = Convert.ToString(block.id, 16);
					var zeroCount = Math.Max(0, 6 - blockId.Length - 1);
					for (int i = 0; i < zeroCount; i++) {
						jalsavanIndex += "0";
					}

					jalsavanIndex += blockId;
				} else if (isNew) {
					jalsavanIndex = "h00002";
				}

				return jalsavanIndex;
			}
        }

		/// <summary>
		/// Unhooks DoSubScribeReply from each job, stops the jobs and clears the list, then stops
		/// the option-argument timer. With an empty push_jobs, only the timer is stopped.
		/// </summary>
		public void PushStop()
		{
			foreach (var job in push_jobs)
			{
				job.Pushed -= new PushedEventHandler<DataResponse>(DoSubScribeReply);
			}
			Weldalio.Sdk.PushJobsExtension.Stop(push_jobs);
			push_jobs.Clear();

			if (_requestOptionArgTimer != null)
			{
				_requestOptionArgTimer.Stop();
			}
		}

    }

}
