/*
 * SetData refreshes the page of rows the security grid shows. It returns early unless the widget
 * is loaded, visible, has columns and has room for at least one row. It builds a SortArgs window
 * from visible_begin, the viewport row count, the sort order and sort_field. It then picks a
 * source by _block: favourites, recent, block lists, local lists, stock pools, markets, industries
 * and several special blocks. Lists kept in memory are sliced and passed to done_realy_data, while
 * data-center replies go to handle_security_list_request, and most timeouts call DoRequestAgain.
 * ParseSortDateTime supports the stock-pool in-memory sort.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Battlefield.Engine;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Internals;
using Weldalio.Sdk.ModuleModel;

namespace Battlefield.Standard.Widgets
{
	public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged, IWeakEventListener, IPythonGroupEventHandleAble
	{
		/// <summary>
		/// Because this is async void, callers cannot await it. Several branches await requests and
		/// then write shared fields such as _local_securities and visible_begin, so a second call
		/// can start before the first one finishes.
		/// </summary>
		private async void SetData()
		{
			// Stopping the timer first cancels any pending delayed refresh, even when one of the
			// guards below returns early.
			DelayRequestTimer.Stop();
			// The page size comes from the layout, so no request is made until the grid has
			// columns and a positive width.
			if (!IsLoaded || !IsVisible || data_grid.Columns.Count == 0 || ActualWidth <= 0.0)
			{
				return;
			}
			// While more than one row is selected, the refresh is skipped and the rows stay as
			// they are.
			if (data_grid.SelectedItems.Count > 1)
			{
				return;
			}
			// A bad block has nothing to list, so only the scroll bar is hidden.
			if (_block.IsBad)
			{
				set_scroll_bar_visibility(ispresent: false);
				return;
			}
			if (Visibility != Visibility.Visible)
			{
				return;
			}
			// The multi-selection survives a refresh only while left Shift or left Ctrl is held.
			// The right-hand keys are not checked.
			if (Keyboard.IsKeyUp(Key.LeftShift) && Keyboard.IsKeyUp(Key.LeftCtrl))
			{
				MultiSelectSecurities.Clear();
			}
			// num is the number of rows the viewport holds, cast to short. Zero or less means no
			// row fits, so the scroll bar is hidden and nothing is requested.
			short num = (short)manager.portview_size;
			if (num <= 0)
			{
				set_scroll_bar_visibility(ispresent: false);
				return;
			}
			// Every data-center sort below reuses this window of num rows starting at
			// visible_begin. A null sort_field ends the refresh right after it is built.
			SortArgs reply_data_sort = new SortArgs(visible_begin, num, sort_order_type, sort_field);
			if ((object)sort_field == null)
			{
				return;
			}
			// For favourites, a real sort field is sorted by the data center. QuoteFields.zero
			// keeps the user's own order and pages the list in memory.
			if (_block == Blocks.my_favourite)
			{
				if (!sort_field.Equals(QuoteFields.zero))
				{
					List<Security> list3 = await GetSelfSecurities(_currentSelfStockShowType);
					// When is_new_three_self is set, only securities from the four NewThreeBoard
					// markets are kept.
					if (is_new_three_self)
					{
						List<Security> list4 = new List<Security>();
						foreach (Security item2 in list3)
						{
							if (item2.Market == Markets.NewThreeBoardA || item2.Market == Markets.NewThreeBoardT || item2.Market == Markets.NewThreeBoardB || item2.Market == Markets.NewThreeBoardIndex)
							{
								list4.Add(item2);
							}
						}
						list3 = list4;
					}
					// An empty list stops the data feed and clears both securities and the grid
					// before returning.
					if (list3.Count == 0)
					{
						StopDataFeed();
						securities = new List<Security>();
						empty_security_grid();
						return;
					}
					IEnumerable<DataResponseV2> enumerable = await DataCenterExtension.RequestSortedSecuritiesV2(NewProtocol.DataCenter, list3, reply_data_sort);
					// On a timeout nothing from the response is shown; DoRequestAgain is called
					// instead.
					if (enumerable.IsTimeOutResponse())
					{
						DoRequestAgain();
					}
					else
					{
						SortedCollectionReplyData data = new SortedCollectionReplyData(enumerable, reply_data_sort);
						handle_security_list_request(data);
					}
				}
				else
				{
					List<Security> list = await GetSelfSecurities(_currentSelfStockShowType);
					if (is_new_three_self)
					{
						List<Security> list5 = new List<Security>();
						foreach (Security item3 in list)
						{
							if (item3.Market == Markets.NewThreeBoardA || item3.Market == Markets.NewThreeBoardT || item3.Market == Markets.NewThreeBoardB || item3.Market == Markets.NewThreeBoardIndex)
							{
								list5.Add(item3);
							}
						}
						list = list5;
					}
					// If visible_begin lies past the end of a non-empty list, it is reset to 0.
					// For example, 5 items with visible_begin 20 shows the first page again. An
					// empty list leaves visible_begin alone, and the grid is cleared below.
					if (list.Count - visible_begin <= 0 && list.Count > 0)
					{
						visible_begin = 0;
					}
					// The scroll range covers the whole list, not just the page that is shown.
					set__scrollbar_maxvalue(list.Count);
					if (list.Count - visible_begin <= 0)
					{
						this.securities = new List<Security>();
						empty_security_grid();
					}
					else
					{
						// For the QiQuQingXie function, GetRisePercentage(true) runs before the
						// page is handed to the grid.
						if (weldalio_func == weldalio_function.QiQuQingXie)
						{
							GetRisePercentage(true);
						}
						// The slice length is the smaller of the remaining count and num, floored
						// at 0. For example, 25 items with visible_begin 20 and num 10 gives
						// GetRange(20, 5).
						done_realy_data(list.GetRange(visible_begin, Math.Max(0, Math.Min(list.Count - visible_begin, num))));
					}
				}
			}
			else if (_block == Blocks.my_recent && (object)sort_field == (object)QuoteFields.zero)
			{
				// Unsorted recent securities keep their stored order unless the SelfStockManager
				// sort type is line, in which case CheckSort reorders them. Unlike favourites,
				// visible_begin is not reset here when it is past the end; the grid is just
				// emptied.
				List<Security> list = UserConfig.Current.securities;
				if (SelfStockManager.instance.sort_type == SelfStockSortType.line)
				{
					list = SelfStockManager.instance.CheckSort(list);
				}
				set__scrollbar_maxvalue(list.Count);
				if (list.Count - visible_begin <= 0)
				{
					securities = new List<Security>();
					empty_security_grid();
				}
				else
				{
					done_realy_data(list.GetRange(visible_begin, Math.Max(0, Math.Min(list.Count - visible_begin, num))));
				}
			}
			else if (_block == Blocks.my_recent)
			{
				List<Security> list = UserConfig.Current.securities;
				if (list.Count <= 0)
				{
					securities = new List<Security>();
					empty_security_grid();
					return;
				}
				// This branch has no timeout check, so whatever reply arrives is passed on
				// directly.
				IEnumerable<DataResponseV2> enumerable = await DataCenterExtension.RequestSortedSecuritiesV2(NewProtocol.DataCenter, list, reply_data_sort);
				SortedCollectionReplyData data2 = new SortedCollectionReplyData(enumerable, reply_data_sort);
				handle_security_list_request(data2);
			}
			else if (_block.isBlockStockId)
			{
				// Bad securities are dropped from the block list. If none remain and the block has
				// a non-empty blockXn, the list comes from HandleSecuritiesFromWencaiAsync
				// instead.
				List<Security> list = Weldalio.Sdk.BlockStockManager.current.GetBlockSecurities(_block.id);
				list = list.Where((Security code) => !code.IsBad).ToList();
				if (list.Count == 0)
				{
					string blockXn = Weldalio.Sdk.BlockStockManager.current.GetBlockXn(_block.id);
					if (!string.IsNullOrEmpty(blockXn))
					{
						list = await HandleSecuritiesFromWencaiAsync(blockXn);
					}
				}
				// The null check covers the awaited helper's result. On an empty result,
				// securities takes that same null or empty list. UpdateAvgHandle is raised with
				// -99999.0 only when it has subscribers.
				if (list == null || list.Count <= 0)
				{
					PushStop();
					securities = list;
					set_scroll_bar_visibility(ispresent: false);
					if (UpdateAvgHandle != null && UpdateAvgHandle.GetInvocationList().Length != 0)
					{
						UpdateAvgHandle(-99999.0);
					}
				}
				else
				{
					// The whole filtered list is stored so that local paging and later refreshes
					// can read it from _local_securities.
					_local_securities = list;
					if (sort_field.Equals(QuoteFields.zero))
					{
						if (SelfStockManager.instance.sort_type == SelfStockSortType.line)
						{
							_local_securities = SelfStockManager.instance.CheckSort(_local_securities);
						}
						set__scrollbar_maxvalue(_local_securities.Count);
						if (weldalio_func == weldalio_function.QiQuQingXie)
						{
							GetRisePercentage(true);
						}
						done_realy_data(_local_securities.GetRange(visible_begin, Math.Max(0, Math.Min(_local_securities.Count - visible_begin, num))));
					}
					else
					{
						IEnumerable<DataResponseV2> enumerable = await DataCenterExtension.RequestSortedSecuritiesV2(NewProtocol.DataCenter, list, reply_data_sort);
						if (enumerable.IsTimeOutResponse())
						{
							DoRequestAgain();
						}
						else
						{
							SortedCollectionReplyData data3 = new SortedCollectionReplyData(enumerable, reply_data_sort);
							handle_security_list_request(data3);
						}
					}
				}
			}
			else if (_block == Blocks.local_securities)
			{
				// This branch works on the _local_securities that are already stored. A null or
				// empty list only calls PushStop.
				if (_local_securities == null || _local_securities.Count <= 0)
				{
					PushStop();
				}
				else if (is_MainContractorKind && (sort_field.FieldID == QuoteFields.position_increase_daily.FieldID || sort_field.Equals(QuoteFields.futures_price_diff)))
				{
					await HandleLocalSort(num, reply_data_sort);
				}
				else if (is_MainContractorKind && (object)sort_field == (object)QuoteFields.zero)
				{
					done_realy_data(_local_securities.GetRange(visible_begin, Math.Max(0, Math.Min(_local_securities.Count - visible_begin, num))));
					set__scrollbar_maxvalue(_local_securities.Count);
				}
				else if (is_quamevik_for_option && sort_field.FieldID == QuoteFields.position_increase_daily.FieldID && _local_securities != null && _local_securities.Count != 0 && !_local_securities[0].Market.Equals(Markets.ShanghaiFund))
				{
					await HandleLocalSort(num, reply_data_sort);
				}
				else if (is_optionexeprice)
				{
					// Rows whose exercise price shows "--" are dropped. The rest are ordered by
					// exercise price as a double: descending for any order other than Default,
					// ascending for Default. The dropped rows no longer appear in
					// _local_securities afterwards.
					Dictionary<Security, Dictionary<Field, object>> source = (from q in LocalData
						where q.Value[QuoteFields.exerciseprice].ValueAsString() != "--"
						select q)?.ToDictionary((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Key, (KeyValuePair<Security, Dictionary<Field, object>> o) => o.Value);
					if (reply_data_sort.order != SortOrder.Default)
					{
						IOrderedEnumerable<KeyValuePair<Security, Dictionary<Field, object>>> source2 = source.OrderByDescending((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Value[QuoteFields.exerciseprice].ValueAsDouble());
						_local_securities = source2?.ToDictionary((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Key, (KeyValuePair<Security, Dictionary<Field, object>> o) => o.Value).Keys.ToList();
					}
					else
					{
						IOrderedEnumerable<KeyValuePair<Security, Dictionary<Field, object>>> source3 = source.OrderBy((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Value[QuoteFields.exerciseprice].ValueAsDouble());
						_local_securities = source3?.ToDictionary((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Key, (KeyValuePair<Security, Dictionary<Field, object>> o) => o.Value).Keys.ToList();
					}
					done_realy_data(_local_securities.GetRange(visible_begin, Math.Max(0, Math.Min(_local_securities.Count - visible_begin, num))));
					set__scrollbar_maxvalue(_local_securities.Count);
				}
				else if (is_option_second)
				{
					// In this mode only GetStockLink("") is called, and the grid is not updated
					// from here.
					StockLinkClass.instance.GetStockLink("");
				}
				else
				{
					// Any other local list is sorted by the data center, with a retry on timeout.
					IEnumerable<DataResponseV2> enumerable = await DataCenterExtension.RequestSortedSecuritiesV2(NewProtocol.DataCenter, _local_securities, reply_data_sort);
					if (enumerable.IsTimeOutResponse())
					{
						DoRequestAgain();
					}
					else
					{
						SortedCollectionReplyData data4 = new SortedCollectionReplyData(enumerable, reply_data_sort);
						handle_security_list_request(data4);
					}
				}
			}
			else if (IsStockPool)
			{
				// When the sort field is local and pool data exists, the sort is done in memory.
				// Rows that lack the field or show "--" go into NoEffectiveSecurity, and only the
				// remaining rows are ordered.
				Dictionary<Security, Dictionary<Field, object>> NoEffectiveSecurity = null;
				if (reply_data_sort.sort_by.IsLocal() && StockPoolData != null)
				{
					NoEffectiveSecurity = (from q in StockPoolData.data
						where !q.Value.ContainsKey(reply_data_sort.sort_by) || q.Value[reply_data_sort.sort_by].ValueAsString() == "--"
						select q)?.ToDictionary((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Key, (KeyValuePair<Security, Dictionary<Field, object>> o) => o.Value);
					Dictionary<Security, Dictionary<Field, object>> source5 = (from q in StockPoolData.data
						where !NoEffectiveSecurity.Keys.Contains(q.Key)
						select q)?.ToDictionary((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Key, (KeyValuePair<Security, Dictionary<Field, object>> o) => o.Value);
					// Default order sorts ascending and any other order sorts descending. String
					// fields use the raw value, Decimal fields use ValueAsDouble, and Second and
					// DateTime fields use ParseSortDateTime. A format outside these four leaves
					// _local_securities as it was.
					if (reply_data_sort.order == SortOrder.Default)
					{
						if (CodeFieldDic[reply_data_sort.sort_by] == CodeFieldFormat.String)
						{
							IOrderedEnumerable<KeyValuePair<Security, Dictionary<Field, object>>> source6 = source5.OrderBy((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Value[reply_data_sort.sort_by]);
							_local_securities = (source6?.ToDictionary((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Key, (KeyValuePair<Security, Dictionary<Field, object>> o) => o.Value))?.Keys?.ToList();
						}
						else if (CodeFieldDic[reply_data_sort.sort_by] == CodeFieldFormat.Decimal)
						{
							IOrderedEnumerable<KeyValuePair<Security, Dictionary<Field, object>>> source7 = source5.OrderBy((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Value[reply_data_sort.sort_by].ValueAsDouble());
							_local_securities = (source7?.ToDictionary((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Key, (KeyValuePair<Security, Dictionary<Field, object>> o) => o.Value))?.Keys?.ToList();
						}
						else if (CodeFieldDic[reply_data_sort.sort_by] == CodeFieldFormat.Second)
						{
							IOrderedEnumerable<KeyValuePair<Security, Dictionary<Field, object>>> source8 = source5.OrderBy((KeyValuePair<Security, Dictionary<Field, object>> q) => ParseSortDateTime(q.Value[reply_data_sort.sort_by]));
							_local_securities = (source8?.ToDictionary((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Key, (KeyValuePair<Security, Dictionary<Field, object>> o) => o.Value))?.Keys?.ToList();
						}
						else if (CodeFieldDic[reply_data_sort.sort_by] == CodeFieldFormat.DateTime)
						{
							IOrderedEnumerable<KeyValuePair<Security, Dictionary<Field, object>>> source9 = source5.OrderBy((KeyValuePair<Security, Dictionary<Field, object>> q) => ParseSortDateTime(q.Value[reply_data_sort.sort_by]));
							_local_securities = (source9?.ToDictionary((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Key, (KeyValuePair<Security, Dictionary<Field, object>> o) => o.Value))?.Keys?.ToList();
						}
					}
					else if (CodeFieldDic[reply_data_sort.sort_by] == CodeFieldFormat.String)
					{
						IOrderedEnumerable<KeyValuePair<Security, Dictionary<Field, object>>> source10 = source5.OrderByDescending((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Value[reply_data_sort.sort_by]);
						_local_securities = (source10?.ToDictionary((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Key, (KeyValuePair<Security, Dictionary<Field, object>> o) => o.Value))?.Keys?.ToList();
					}
					else if (CodeFieldDic[reply_data_sort.sort_by] == CodeFieldFormat.Decimal)
					{
						IOrderedEnumerable<KeyValuePair<Security, Dictionary<Field, object>>> source11 = source5.OrderByDescending((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Value[reply_data_sort.sort_by].ValueAsDouble());
						_local_securities = (source11?.ToDictionary((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Key, (KeyValuePair<Security, Dictionary<Field, object>> o) => o.Value))?.Keys?.ToList();
					}
					else if (CodeFieldDic[reply_data_sort.sort_by] == CodeFieldFormat.Second)
					{
						IOrderedEnumerable<KeyValuePair<Security, Dictionary<Field, object>>> source12 = source5.OrderByDescending((KeyValuePair<Security, Dictionary<Field, object>> q) => ParseSortDateTime(q.Value[reply_data_sort.sort_by]));
						_local_securities = (source12?.ToDictionary((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Key, (KeyValuePair<Security, Dictionary<Field, object>> o) => o.Value))?.Keys?.ToList();
					}
					else if (CodeFieldDic[reply_data_sort.sort_by] == CodeFieldFormat.DateTime)
					{
						IOrderedEnumerable<KeyValuePair<Security, Dictionary<Field, object>>> source13 = source5.OrderByDescending((KeyValuePair<Security, Dictionary<Field, object>> q) => ParseSortDateTime(q.Value[reply_data_sort.sort_by]));
						_local_securities = (source13?.ToDictionary((KeyValuePair<Security, Dictionary<Field, object>> q) => q.Key, (KeyValuePair<Security, Dictionary<Field, object>> o) => o.Value))?.Keys?.ToList();
					}
				}
				// local_securities points to the same list object, so the rows appended below also
				// appear in it.
				List<Security> local_securities = _local_securities;
				if (NoEffectiveSecurity != null)
				{
					// Rows without a usable value are appended after the sorted ones whatever the
					// direction, and matches are found by ToString to avoid duplicates. For
					// example, with A and B sorted and C lacking a value, the result is A, B, C.
					foreach (Security item in NoEffectiveSecurity.Keys)
					{
						if (!_local_securities.Any((Security q) => q.ToString() == item.ToString()))
						{
							_local_securities.Add(item);
						}
					}
				}
				if (local_securities == null || local_securities.Count <= 0)
				{
					PushStop();
				}
				else
				{
					// A local sort is paged straight from memory. Other fields send the whole pool
					// to the data center for sorting.
					if (reply_data_sort.sort_by.IsLocal())
					{
						done_realy_data(local_securities.GetRange(visible_begin, Math.Max(0, Math.Min(local_securities.Count - visible_begin, num))));
						set__scrollbar_maxvalue(local_securities.Count);
						return;
					}
					IEnumerable<DataResponseV2> enumerable = await DataCenterExtension.RequestSortedSecuritiesV2(NewProtocol.DataCenter, local_securities, reply_data_sort);
					if (enumerable.IsTimeOutResponse())
					{
						DoRequestAgain();
					}
					else
					{
						SortedCollectionReplyData data5 = new SortedCollectionReplyData(enumerable, reply_data_sort);
						handle_security_list_request(data5);
					}
				}
			}
			else if (_block.Equals(Blocks.market_type))
			{
				// For the UK market, _market is forced to UKQBYG. A bad market sends no request.
				if (is_uk_market)
				{
					_market = Markets.UKQBYG;
				}
				if (!_market.IsBad)
				{
					// The market request takes the page window directly, so the server returns
					// only the rows for the visible page.
					DataResponseV2 dataResponseV = await DataCenterExtension.RequestMarketSecurityListV2(NewProtocol.DataCenter, _market, visible_begin, num, sort_field, sort_order_type);
					if (dataResponseV.IsTimeOutResponse)
					{
						DoRequestAgain();
						return;
					}
					SortedCollectionReplyData data6 = new SortedCollectionReplyData(dataResponseV, reply_data_sort);
					// A UK reply sorted by an IwencaiField with a total of zero or less is
					// dropped, so the grid keeps its previous rows.
					if (is_uk_market && reply_data_sort.sort_by is IwencaiField && data6.total <= 0)
					{
						return;
					}
					handle_security_list_request(data6);
				}
			}
			else if (_block == Blocks.china_hongkong_compare && sort_field.Equals(QuoteFields.AH_PREMIUM))
			{
				request_compare_exchange_rate_sort_securites();
			}
			else if (_block == Blocks.jgc)
			{
				request_jgc_securites();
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
				// The awaited stock list is skipped when null. This path has no timeout check.
				List<Security> list = await Weldalio.Sdk.china_hongkong_compare_data.instance.stock_list;
				if (list != null)
				{
					this._local_securities = list;
					IEnumerable<DataResponseV2> enumerable = await DataCenterExtension.RequestSortedSecuritiesV2(NewProtocol.DataCenter, list, reply_data_sort);
					SortedCollectionReplyData data7 = new SortedCollectionReplyData(enumerable, reply_data_sort);
					handle_security_list_request(data7);
				}
			}
			else if (sort_field.FieldID == QuoteFields.position_increase_daily.FieldID || sort_field.Equals(QuoteFields.futures_price_diff))
			{
				await HandleLocalSort(num, reply_data_sort);
			}
			else if (_block == Blocks.china_hongkong_compare && (int)sort_field.FieldID < 0)
			{
				request_compare_hk_sort_securites();
			}
			else if (_block == Blocks.industry_type)
			{
				// Nothing is requested for a bad security, bad sort arguments, or a second futures
				// stock link.
				if (_security.IsBad || reply_data_sort.IsBad || is_second_futures_stock_link)
				{
					return;
				}
				if (sort_field is IwencaiField)
				{
					// An IwencaiField sort first fetches the related securities with a zero
					// window. It then sorts those securities with reply_data_sort and copies the
					// total from the first reply. An empty first reply is passed on as it is so
					// the grid shows no rows.
					DataResponseV2 dataResponseV2 = await DataCenterExtension.RequestRelatedSecuritiesV2(NewProtocol.DataCenter, _security, 0, 0, QuoteFields.full_code, sort_order_type);
					SortedCollectionReplyData first_data = new SortedCollectionReplyData(dataResponseV2);
					if (first_data.securities.Count == 0)
					{
						handle_security_list_request(first_data);
						return;
					}
					IEnumerable<DataResponseV2> enumerable = await DataCenterExtension.RequestSortedSecuritiesV2(NewProtocol.DataCenter, first_data.securities, reply_data_sort);
					SortedCollectionReplyData dataCenter = new SortedCollectionReplyData(enumerable, reply_data_sort);
					dataCenter.total = first_data.total;
					handle_security_list_request(dataCenter);
				}
				else
				{
					// The security is captured before the await. If _security changes while the
					// request runs, the reply is discarded, so rows for an earlier security are
					// not shown.
					Security security_clone = _security;
					DataResponseV2 dataResponseV3 = await DataCenterExtension.RequestRelatedSecuritiesV2(NewProtocol.DataCenter, security_clone, visible_begin, num, sort_field as QuoteField, sort_order_type);
					if (dataResponseV3.IsTimeOutResponse)
					{
						DoRequestAgain();
					}
					else if (security_clone.Equals(_security))
					{
						SortedCollectionReplyData data8 = new SortedCollectionReplyData(dataResponseV3);
						handle_security_list_request(data8);
					}
				}
			}
			else if (is_market_request)
			{
				ResquestSecurityByMarket(_block);
			}
			else if (!reply_data_sort.IsBad)
			{
				// The remaining blocks require valid sort arguments. The new-three and bond cases
				// go to DealNewThree or DealBond with fixed arguments.
				if (is_new_three_new)
				{
					DealNewThree("Y");
				}
				else if (is_new_three_add)
				{
					DealNewThree("D");
				}
				else if (_block == Blocks.xiaogongmu_bonds && is_sh_bond)
				{
					DealBond("L", "", num);
				}
				else if (_block == Blocks.xiaogongmu_bonds && is_sz_bond)
				{
					DealBond("\u0001", "\u0002", num);
				}
				else if (_block == Blocks.jigouxiaogongmu_bonds && is_sz_bond)
				{
					DealBond("\u0002", "", num, is_jg: true);
				}
				else
				{
					// The general case requests the sorted block by id with a window equal to
					// reply_data_sort. A timeout retries. An IwencaiField reply with no securities
					// is dropped and the grid is left unchanged.
					SortArgs cust_args = new SortArgs(visible_begin, num, sort_order_type, sort_field);
					DataResponseV2 dataResponseV4 = await DataCenterExtension.RequestSortedCollectionV2(NewProtocol.DataCenter, _block.id, cust_args);
					if (dataResponseV4.IsTimeOutResponse)
					{
						DoRequestAgain();
						return;
					}
					SortedCollectionReplyData data9 = new SortedCollectionReplyData(dataResponseV4, cust_args);
					if (sort_field is IwencaiField && data9.securities.Count == 0)
					{
						return;
					}
					handle_security_list_request(data9);
				}
			}
		}

		/// <summary>
		/// The value is converted with Convert.ToString and parsed with DateTime.TryParse. Null or
		/// unparsable input such as "abc" becomes DateTime.MinValue, so those rows sort first when
		/// ascending and last when descending.
		/// </summary>
		private static DateTime ParseSortDateTime(object value)
		{
			DateTime result;
			return DateTime.TryParse(Convert.ToString(value), out result) ? result : DateTime.MinValue;
		}
	}
}
