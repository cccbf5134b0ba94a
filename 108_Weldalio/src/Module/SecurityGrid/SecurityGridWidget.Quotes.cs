/*
 * Works out, from the selected rows, the current block and the sort field, which securities to
 * open and in what order. The chosen list goes either to handle_go_to_quotation_page or to
 * handle_goto_security_list. pull_quote tests its cases in a fixed order, and the first match
 * wins. Most branches ask NewProtocol.DataCenter for a sorted list, wrap the response in a reply
 * object and pass its securities on. Some branches use lists held on the widget, such as
 * _local_securities, or user config, without sorting them. One branch also stores a fetched list
 * back into _local_securities.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;

namespace Module.SecurityGrid {
	public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventListenerNode, IFutureProductSetable, ISendMessageToProcess {
		async void pull_quote() {
			if (this._block.IsBad || this.followcode.IsBad) {
				return;
			}
			// A multi-row selection takes priority over all sorting; if it yields no securities,
			// control falls through to the block-based cases.
			if (this.data_grid.SelectedItems.Count > 1) {
				var securities = this.get_selected_securities();
				if (securities.Count > 0) {
					this.handle_go_to_quotation_page(this._block, securities);
					return;
				}
			}
			// Starts at begin 0 with count 0; the branches that need an explicit range either set
			// count or build their own SortArgs.
			var sort_arg = new SortArgs(0, 0, this.sort_order_type, this.sort_field);
			// The two zero-sort-field checks must stay above the general my_recent and
			// my_favourite branches, or those blocks would always trigger a server sort.
			if (this._block == Blocks.my_favourite && this.sort_field == QuoteFields.zero) {
				var result = await Helpers.GetFavoriteSecuritiesWhenQuoteFieldIsZero();
				this.handle_go_to_quotation_page(this._block, result);
				return;
			}
			if (this._block == Blocks.my_recent && this.sort_field == QuoteFields.zero) {
				var sas = Weldalio.Sdk.Internals.UserConfig.Current.securities;
				this.handle_go_to_quotation_page(this._block, sas);
				return;
			}
			if (this._block == Blocks.my_recent) {
				var recent_securities = Weldalio.Sdk.Internals.UserConfig.Current.securities;
				var recent_count = recent_securities.Count;
				if (recent_count > 0) {
					// Count is set to the size of the recent list, so for example 15 recent
					// entries are sorted in one request rather than with count 0.
					sort_arg.count = recent_count;
					var response = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(recent_securities, sort_arg);
					var reply = new SortedCollectionReplyData(response, sort_arg);
					this.handle_goto_security_list(reply.securities);
				}
			} else if (this._block.isBlockStockId) {
				var securities = this._local_securities;
				if (securities != null && securities.Count > 0) {
					if (sort_arg.sort_by.Equals(QuoteFields.zero)) {
						this.handle_go_to_quotation_page(this._block, securities);
					}
					else {
						// Only IwencaiField sorts rebuild the arguments with the list size as
						// count; other fields keep count 0.
						if (this.sort_field is IwencaiField) {
							sort_arg = new SortArgs(0, securities.Count, this.sort_order_type, this.sort_field);
						}
						var response = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, sort_arg);
						var reply = new SortedCollectionReplyData(response, sort_arg);
						this.handle_goto_security_list(reply.securities);
					}
				}
			}
			else if (this._block == Blocks.local_securities || this.IsStockPool) {
				var securities = this._local_securities;
				var sort_by = sort_arg.sort_by;
				if (securities != null && securities.Count > 0) {
					// Local sort fields need no server round trip, so the list opens in its stored
					// order.
					if (sort_by.IsLocal()) {
						this.handle_go_to_quotation_page(this._block, this._local_securities);
					}
					else {
						var response = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, sort_arg);
						var reply = new SortedCollectionReplyData(response, sort_arg);
						this.handle_goto_security_list(reply.securities);
					}
				}
			}
			else if (this._block == Blocks.my_favourite) {
				var fa = await NewProtocol.SelfStock.Query();
				var securities = fa;
				// Favourites are queried again on every call, and count equals the number
				// returned.
				var new_sort_arg = new SortArgs(0, securities.Count, this.sort_order_type, this.sort_field);
				var response = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, new_sort_arg);
				var reply = new SortedCollectionReplyData(response, new_sort_arg);
				this.handle_goto_security_list(reply.securities);
			}
			else if (this._block == Blocks.china_hongkong_compare && this.sort_field.Equals(QuoteFields.AH_PREMIUM)) {
				if (this._local_securities != null) {
					var _ = this._local_securities.Count;
				}
			}
			else if (this._block == Blocks.jgc || this._block == Blocks.today_focus_block || this._block == Blocks.recent_focus_block) {
				// A null or empty list ends the call without navigating; otherwise the block is
				// rebuilt with the widget's Name in place of its own.
				if (this._local_securities is null || !(this._local_securities.Count > 0)) {
					return;
				}
				this.handle_go_to_quotation_page(new Block(this._block.id, this.Name), this._local_securities);
			}
			else if (this._block == Blocks.china_hongkong_compare && (int)this.sort_field.FieldID > 0) {
				var fa = await china_hongkong_compare_data.instance.stock_list;
				if (fa == null)
					return;
				this._local_securities = fa;
				var securities = fa;
				var sortarg = new SortArgs(0, securities.Count, sort_order_type, sort_field);
				var response = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, sortarg);
				var reply = new SortedCollectionReplyData(response, sortarg);
				this.handle_goto_security_list(reply.securities);
			}
			else if (this._block == Blocks.china_hongkong_compare && (int)this.sort_field.FieldID < 0) {
				var fa = await china_hongkong_compare_data.instance.stock_list;
				var securities = fa;
				securities = china_hongkong_compare_data.instance.get_hk_security_list(securities);

				var sort_field = this.sort_field;
				if (sort_field.FieldID == 0 - QuoteFields.latest.FieldID) {
					sort_field = QuoteFields.latest;
				}
				else {
					sort_field = QuoteFields.rise_percentage;
				}
				// Unlike the other branches, this request covers only the visible window, from
				// visible_begin for portview_size rows.
				var sortarg = new SortArgs(this.visible_begin, (short)this.manager.portview_size, this.sort_order_type, sort_field);
				var response = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(securities, sortarg);
				var reply = new SortedCollectionReplyData(response, sortarg);
				this.handle_goto_security_list(reply.securities);
			}

			else if (this._block == Blocks.industry_type) {
				// Requires a valid current security; related securities are requested with begin
				// and count both 0.
				if (this._security.IsBad || sort_arg.IsBad) {
					return;
				}
				var reply = new SortedCollectionReplyData((await NewProtocol.DataCenter.RequestRelatedSecuritiesV2(this._security, 0, 0, this.sort_field as QuoteField, this.sort_order_type)));
				this.handle_goto_security_list(reply.securities);
			}
			else if ((this._block == Blocks.shang_futures || this._block == Blocks.da_shang_futures || this._block == Blocks.zheng_shang_futures) && !this.is_futures_mutiples_page) {
				// Each of the three futures blocks sets its own market; the multiples page is left
				// to other code.
				Market market = default;
				if (this._block == Blocks.shang_futures) {
					market = Markets.ShangHaiFutures;
				}
				if (this._block == Blocks.da_shang_futures) {
					market = Markets.DaLianFutures;
				}
				if (this._block == Blocks.zheng_shang_futures) {
					market = Markets.ZhengZhouFutures;
				}
				var response = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, this.sort_field, this.sort_order_type);
				var reply = new MarketListReplyData(response);
				this.handle_goto_security_list(reply.securities, false);
			}
			else if (this._block == Blocks.market_type) {
				Market market = default;
				// Only the UK case picks a market; for any other case the default market is left,
				// and the call stops if it reports IsBad.
				if (this.is_uk_market) {
					market = Markets.UKQBYG;
				}
				if (market.IsBad) {
					return;
				}
				var response = await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, this.sort_field, this.sort_order_type);
				var reply = new MarketListReplyData(response);
				this.handle_goto_security_list(reply.securities, false);
			}
			else if (this._block == Blocks.xiaogongmu_bonds) {
				// The viewport size is cast to short and used as the bond request limit.
				var limit = (short)this.manager.portview_size;
				if (this.is_sh_bond) {
					var securities = await DealBond("L", "", limit);
					this.handle_goto_security_list(securities);
					return;
				}
				if (this.is_sz_bond) {
					var securities = await DealBond("\u0001", "\u0002", limit);
					this.handle_goto_security_list(securities);
					return;
				}
			}
			else if (this._block == Blocks.jigouxiaogongmu_bonds) {
				// Only the sz bond case is handled here, with the extra flag set to true; sh bonds
				// in this block produce no navigation.
				var fa = (short)this.manager.portview_size;
				if (this.is_sz_bond) {
					var securities = await DealBond("\u0002", "", fa, true);
					this.handle_goto_security_list(securities);
					return;
				}
			}
			else {
				if (sort_arg.IsBad) {
					return;
				}
				// IwencaiField sorts fetch 200 rows starting 100 before the view, clamped at 0;
				// visible_begin 30 gives 0 to 199, and 250 gives 150 to 349.
				if (this.sort_field is IwencaiField) {
					sort_arg.begin = Math.Max(0, this.visible_begin - 100);
					sort_arg.count = 200;
				}
				// Any other block is sorted on the server by block id.
				var result1 = await NewProtocol.DataCenter.RequestSortedCollectionV2(this._block.id, sort_arg);
				var reply1 = new SortedCollectionReplyData(result1, sort_arg);
				this.handle_goto_security_list(reply1.securities);
			}
		}
	}
}
