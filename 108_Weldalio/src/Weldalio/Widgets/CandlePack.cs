/*
 * Builds and runs candlestick data requests for one chart, merges the replies into the date-keyed
 * cache shared by its chart group, and switches the series drawn on its canvas. Most methods find
 * their group through ChartGroupManager by m_group_manager_id and read or change the group main
 * series' cache. They also use the per-group candle_info state in candle_instance. Requests take
 * their field list from get_request_fields, which rebuilds _requestList each time. Extra data
 * requested by ExtraRequestAndDraw is merged into the cache by OnExtraReplied, and only then is
 * the stored draw callback invoked with that cache. Canvas resize and load handlers wired in the
 * constructor start re-requests and hook up these extra requests.
 */
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets {
	using Weldalio.Core;
	using Weldalio.Core.Protocols;
	using Weldalio.Sdk;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Windows;
	using System.Windows.Input;
	using System.Threading.Tasks;
	using System.Windows.Media;
	using Color = System.Windows.Media.Color;
	using System.Collections.Concurrent;
	using Weldalio.Api.Quotes;

	using size = System.UInt64;
	using System.Windows.Media.Effects;
	using Weldalio.Sdk.ModuleModel;
	using System.Diagnostics;
	using Debug = System.Diagnostics.Debug;
	using System.Windows.Controls;
	using ToolTip = System.Windows.Controls.ToolTip;

	///<summary>
	///K线主视图（包括K线、坐标系、技术指标和数据显示）
	///K线的数据在这里算，和K线走势有关的历史信息提示也在这里
	///</summary>
	public sealed partial class CandlePack : CandleBasePack {
		/// <summary>
		/// Public series slot with no assignment in this class.
		/// </summary>
		public polyline_series MainLineSeries;
		private latestPrice_series_data LatestPriceSeriesData;

		public bool IsNeedInfoMineBar = true;
		public bool IsInQuotationPage = false;
		public bool IsShowKXYD = false;
		/// <summary>
		/// 回调： 定位到十字线
		/// </summary>
		public Action LocationCross;


		/// <summary>
		/// Backing field of cur_show_pack; its setter keeps this and the canvas series in step.
		/// </summary>
		public CandleBasePack CurrentShowPack = null;

		/// <summary>
		/// Both names are fixed strings and their setters discard any assigned value.
		/// </summary>
		public override string display_name {
			get {
				return "K线";
			}
			set {
			}
		}

		public override string pack_name {
			get {
				return "K线";
			}
			set {
			}
		}
		/// <summary>
		/// 标识是否从行情服务器获取的数据 如果有收盘竞价需求 则需要从client请求数据
		/// </summary>
		public bool DataFromGarvitia = false;
		/// <summary>
		/// One-shot flag: the next canvas resize with it set redraws from the cache and overlays
		/// instead of re-requesting, then clears it.
		/// </summary>
		public bool is_uncheck_button = false;
		/// <summary>
		/// Last draw callback handed to ExtraRequestAndDraw; HandleExtraRequest invokes it after
		/// each extra reply is merged.
		/// </summary>
		protected Action<List<System.DateTime>, SortedDictionary<System.DateTime, Dictionary<Field, FieldValue>>, DateTime> SpecialExtraRequestAndDraw;

		public bool Ishunting = false;

		private jeton_control _jeton_control;
		// Times are converted for the exchange's clock when set, else shown in local time (as the sibling
		// BigVolumePack).
		private bool _showExchangeTime;
		public double pre_close;
		public ChartGroupType parent_chart_style_type;
		private DateTime FirstDrawLineTime;
		public bool hold_event_bar;
		private int request_overlap_index;

		#region series

		/// <summary>
		/// Created once per pack; the constructor adds MainCandleSeries to the canvas, and the
		/// announcement and info-mine series are added and removed by the set_is_show_* methods.
		/// </summary>
		public candle_series MainCandleSeries = new candle_series();
		private discrete_series InfoMineSeries = new discrete_series(chart_family.candle);
		internal kxyd_series KXYDSeries = new kxyd_series();
		public latestPrice_series LatestPriceSeries = new latestPrice_series();

		#endregion
		#region data

		private candle_series_data MainCandleSeriesData = new candle_series_data();
		private discrete_series_data InfoMineSeriesData = new discrete_series_data();
		private kxyd_series_data KXYDSeriesData = new kxyd_series_data();

		#endregion

		#region functional part

		private bool is_first_init = true;
		/// <summary>
		/// Start marker for extra requests: "0" until OnExtraReplied replaces it with the first
		/// reply row's date string, which the next ExtraRequestAndDraw passes on.
		/// </summary>
		private string first_data_time = "0";

		public HashSet<SecuritySeriesPack> AllMainSerise = new HashSet<SecuritySeriesPack>();

		/// <summary>
		/// Rebuilt by get_request_fields before each request, so fields added through RequestList
		/// last only until the next rebuild.
		/// </summary>
		private List<Field> _requestList;

		/// <summary>
		/// 得到当前字段的请求数据 如果是子图进来 有公共的请求数据
		/// </summary>
		/// <returns></returns>
		public List<Field> get_request_fields() {
			// Base price, volume, amount and turnover fields; the market checks below add and
			// remove fields from this list.
			var list = new List<Field> {
				QuoteFields.transaction_volume,
				QuoteFields.transaction_amount,
				QuoteFields.turnover_rate,
				QuoteFields.high,
				QuoteFields.low,
				QuoteFields.open,
				QuoteFields.close
			};
			// Futures, spot and options add settlement and position fields and drop turnover_rate;
			// volume and amount are added a second time, so the plain list can hold duplicates,
			// which only the group branch folds into a HashSet.
			if (_security.Market.IsFutureOrSpot() || _security.Market.IsOption()) {
				list.Add(QuoteFields.pre_settlement);
				list.Add(QuoteFields.settlement_price);
				list.Add(QuoteFields.position);
				list.Add(QuoteFields.transaction_volume);
				list.Add(QuoteFields.transaction_amount);
				list.Remove(QuoteFields.turnover_rate);
			}
			if (SecurityToBlock.instance.IsCYB_KCB(_security)) {
				list.Add(QuoteFields.AfterVolume);
			}
			// Index futures whose code starts with "T" also request QZXCJL; a SecurityTAS gets it
			// too, but only once thanks to the Contains check.
			if (_security.Market == Markets.IndexFuture && (_security.Code).ToString().Substring(0, 1) == "T") {
				//主力合约
				list.Add(QuoteFields.QZXCJL);
			}
			if (_security is SecurityTAS && !list.Contains(QuoteFields.QZXCJL)) {
				list.Add(QuoteFields.QZXCJL);
			}
			// List.Remove drops only the first occurrence of each field.
			if (_security.Market.IsOneOfForeign() || _security.Market.Equals(Markets.PreciousMetal)) {
				//港股美股不要成交量 成交额 只要换手率
				list.Remove(QuoteFields.transaction_volume);
				list.Remove(QuoteFields.transaction_amount);
				list.Remove(QuoteFields.turnover_rate);
			}
			// Day and longer periods need prev_close; the IndexOf check keeps it single.
			if (candle_period.Equals(Periods.day) || candle_period.IsOverDay) {
				if (list.IndexOf(QuoteFields.prev_close) < 0) {
					list.Add(QuoteFields.prev_close);
				}
			}
			// A group's main series requests for every pack in the group: its own fields form a
			// set, and each other and main pack's needs are added to it. The result order follows
			// the HashSet, not the list above.
			if (m_group_manager_id > 0 && _is_main_serise_in_group) {
				HashSet<Field> hashR = new HashSet<Field>();
				for (int i = 0; i < list.Count; i++) {
					hashR.Add(list[i]);
				}
				GroupGather gg = null;
				if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gg)) {
					foreach (var item in gg.all_other_serise) {
						// Position packs count only for futures, spot or options securities.
						if (item is CandlePositionPack && !(_security.Market.IsFutureOrSpot() || _security.Market.IsOption())) {
							continue;
						}
						// A shown fund bargain hunting pack adds prices and the
						// ZDMR/ZDMC/BDMR/BDMC fields; its own get_need_request_data_ids fields are
						// still added below.
						if (item is CandleFundBarginHuntingPack fout) {
							HashSet<Field> hashSet = new HashSet<Field> {
								QuoteFields.close,
								QuoteFields.high,
								QuoteFields.low,
								QuoteFields.open,
								QuoteFields.ZDMR,
								QuoteFields.ZDMC,
								QuoteFields.BDMR,
								QuoteFields.BDMC
							};
							if (fout.IsShow) {
								foreach (var jtem in hashSet) {
									hashR.Add(jtem);
								}
							}
						}
						List<QuoteField> item_ids = item.get_need_request_data_ids();
						if (item_ids != null) {
							foreach (var jtem in item_ids) {
								// Only the field id is kept; each becomes a Double QuoteField with
								// an empty name so that equal ids fold together in the set.
								hashR.Add(new QuoteField(jtem.FieldID, "", FieldDataType.Double));
							}
						}
					}
					foreach (var item in gg.all_main_serise) {
						List<QuoteField> item_ids = item.get_need_request_data_ids();
						if (item_ids != null) {
							foreach (var jtem in item_ids) {
								hashR.Add(new QuoteField(jtem.FieldID, "", FieldDataType.Double));
							}
						}
					}
					return hashR.ToList();
				}
			}
			return list;
		}

		/// <summary>
		/// 想要额外请求和渲染的数据 比如波段买卖 趋势线 的数据
		/// </summary>
		/// <param name="list"></param>
		/// <param name="draw"></param>
		public async void ExtraRequestAndDraw(List<Field> list, Action<List<System.DateTime>, SortedDictionary<System.DateTime, Dictionary<Field, FieldValue>>, DateTime> draw) {
			// Stays -1 unless the day-period search below finds a key.
			int last_index = -1;
			GroupGather gg = null;
			if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gg)) {
				var temp = gg.main_serise.group_main_series_cache_dic;
				if (temp == null || temp.Count <= 0) {
					ClearReDraw();
					return;
				} else {
					if (temp != null && temp.Count > 0) {
						var all_key = temp.Keys.ToList();
						if (candle_period.Equals(Periods.day)) {
							// The keys come from a sorted cache, so BinarySearch for the minimum
							// date returns 0 when that date is the first key and a negative
							// complement otherwise. Only a positive result would be used as the
							// count below.
							last_index = all_key.BinarySearch(new System.DateTime(1, 1, 1));
						}
					}
				}
			} else {
				return;
			}
			// Stored before the visibility and security checks, so a later HandleExtraRequest uses
			// this callback even if this call stops early.
			SpecialExtraRequestAndDraw = draw;

			//先判断当前界面不可见就不请求了，避免请求过多
			if (!parent_chart_navi.IsVisible) {
				return;
			}
			//判断是否存在对应的证券
			if (Security.IsNullOrBad(_security)) {
				return;
			}

			// With last_index not above 0 the count is visible bars plus 50: 120 visible gives
			// 170, and 9960 visible gives 10010, which the cap turns into 9999.
			int request_count = last_index > 0 ? last_index : visible_count(true) + 50;
			if (request_count >= 10000) {
				request_count = 9999;
			}

			// RequestList is rebuilt and the extra fields appended; the request itself sends only
			// the passed list with the candle_financial period.
			_requestList = get_request_fields();
			foreach (var item in list) {
				if (!RequestList.Contains(item)) {
					RequestList.Add(item);
				}
			}
			IEnumerable<DataResponseV2> rsp2_v2 = await NewProtocol.DataCenter.RequestCandleV2(_security, Periods.candle_financial, request_count, first_data_time, WeldalioHelper.ConverListFiled(list), right_opt);

			//rsp might be invalid, when going to another page.
			if (!IsRequestInfoIsCurSecurity(rsp2_v2)) {
				return;
			}

			ConvertTimeArg convertTimeArg = null;
			if (candle_period.IsMinute) {
				// Time zone conversion applies only to minute periods; otherwise the argument
				// stays null.
				convertTimeArg = Helpers.GetTimeConvertArg(_security, _showExchangeTime, _security);
			}

			// Converting the reply runs on the thread pool; the merge and draw continue after the
			// await.
			CandleReplyDataV2 rsp2 = await Task.Run(() => {
				return new CandleReplyDataV2(rsp2_v2, candle_period, convertTimeArg);
			});

			HandleExtraRequest(rsp2);
		}

		public override void DoThemeColorChanged() {
			// The main candle series takes the new colours first, then the base pack, then the
			// whole canvas replots.
			MainCandleSeries.DoThemeColorChanged();
			base.DoThemeColorChanged();
			parent_canvas.re_plot_all_serieses();
			GroupGather gg = null;
			if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gg)) {
				// Each main series of the group is cast to CandleMainFormulaPack and replotted;
				// overlays reload last.
				foreach (var item in gg.all_main_serise) {
					var pack = item as CandleMainFormulaPack;
					pack.Replot();
				}
			}
			load_all_over_lap(false, false, false);
		}

		private void HandleExtraRequest(CandleReplyDataV2 data) {
			GroupGather gg = null;
			if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gg)) {
				OnExtraReplied(data);
				// The callback gets the cache keys, the cache itself and the minimum date, after
				// OnExtraReplied has written the new fields into that cache.
				SpecialExtraRequestAndDraw?.Invoke(gg.main_serise.group_main_series_cache_dic.Keys.ToList(), gg.main_serise.group_main_series_cache_dic, new System.DateTime(1, 1, 1));
			}
		}

		/// <summary>
		/// Rebuilds the request list and then adds or removes the given fields, depending on
		/// whether the group's first fund bargain hunting pack is shown. With no such pack the list
		/// is only rebuilt.
		/// </summary>
		public void ExtraRemoveFileds(List<Field> fileds) {
			GroupGather gg = null;
			if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gg)) {
				_requestList = get_request_fields();
				foreach (var item in gg.all_other_serise) {
					if (item is CandleFundBarginHuntingPack fout) {
						if (fout.IsShow) {
							foreach (var it in fileds) {
								if (!RequestList.Contains(it)) {
									RequestList.Add(it);
								}
							}
						} else {
							foreach (var it in fileds) {
								if (RequestList.Contains(it)) {
									RequestList.Remove(it);
								}
							}
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Reads the comma-separated "candle_index" layout value under "SHSZ": "MA,,BOLL" yields MA
		/// and BOLL, empty entries are dropped, and any exception gives false.
		/// </summary>
		private bool ExtraIsChecked(string extraName) {
			try {
				var tt = personal_center.instance.GetLayoutValue("SHSZ", "candle_index").Split(',').Where(it => !string.IsNullOrEmpty(it)).ToList();
				if (tt.Contains(extraName)) {
					return true;
				} else {
					return false;
				}
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// 返回血额外的数据 放到缓存
		/// </summary>
		/// <param name="data"></param>
		public void OnExtraReplied(CandleReplyDataV2 data) {
			/** 返回数据按日期与股群缓存中的数据对应，日期无法解析或缓存中没有该日期的数据将被跳过
			 **/
			try {
				GroupGather gg = null;
				if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gg)) {
					if (gg.main_serise.group_main_series_cache_dic != null) {
						CandleReplyDataV2 QuoteData = data;
						// An empty reply returns before first_data_time is touched.
						if (QuoteData.data.Count <= 0) {
							return;
						}
						first_data_time = QuoteData.data[0][QuoteFields.date_time].ValueAsString();
						foreach (var item in QuoteData.data) {
							// 历史数据
							var tt = item[QuoteFields.date_time].ValueAsString();
							// Dates must be exactly yyyyMMdd; other rows are skipped.
							if (!System.DateTime.TryParseExact(tt, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime flagTime)) {
								continue;
							}
							Dictionary<Field, FieldValue> keyvalue = null;
							// Only dates already in the cache are updated, and no new cache
							// entries are created. Every reply field except date_time overwrites
							// the cached value for that date.
							if (gg.main_serise.group_main_series_cache_dic.TryGetValue(flagTime, out keyvalue)) {
								foreach (var kva in item) {
									if (!kva.Key.FieldID.Equals(QuoteFields.date_time.FieldID)) {
										gg.main_serise.group_main_series_cache_dic[flagTime][kva.Key] = kva.Value;
									}
								}
							}
						}
					}
				}
			} catch (Exception) {
				return;
			}
		}

		public List<Field> RequestList {
			get {
				return _requestList;
			}
			set {
				_requestList = value;
			}
		}

		private void OnReqCandleReplied(CandleReplyDataV2 data) {
			if (data == null) {
				return;
			}
			CandleReplyDataV2 repliedV2 = data;

			// A reply of at most two rows takes its dates from calc_data_time, a longer one from
			// get_data_time, and its last row always from calc_data_time.
			bool is_this_finantial = repliedV2.data.Count <= 2;

			for (int i = 0; i < repliedV2.data.Count; i++) {
				Dictionary<Field, FieldValue> dic_ret = repliedV2.data[i];
				string data_time = dic_ret[QuoteFields.date_time].ValueAsString();
				System.DateTime flagTime = is_this_finantial ? calc_data_time(data_time) : get_data_time(data_time);
				if (i == repliedV2.data.Count - 1) {
					flagTime = calc_data_time(data_time);
				}

				double tmp_xa = double.NaN;
				// Only dates not yet in DictionaryTimeToDQLTG get a value added; an entry already
				// present is left as it is.
				if (DictionaryTimeToDQLTG.TryGetValue(flagTime, out tmp_xa)) {
					double tmp = dic_ret[QuoteFields.DQLTG].ValueAsDouble();
					if (tmp > 0) {
						tmp_xa = tmp;
					}
				} else {
					DictionaryTimeToDQLTG.Add(flagTime, dic_ret[QuoteFields.DQLTG].ValueAsDouble());
				}
			}
		}

		private void OnLTGRequestReplied(CandleReplyDataV2 data) {
			if (data == null) {
				return;
			}
			CandleReplyDataV2 repliedV2 = data;
			bool is_this_finantial = repliedV2.data.Count <= 2;

			for (int i = 0; i < repliedV2.data.Count; i++) {
				Dictionary<Field, FieldValue> dic_ret = repliedV2.data[i];
				string data_time = dic_ret[QuoteFields.date_time].ValueAsString();
				DateTime flagTime = is_this_finantial ? calc_data_time(data_time) : get_data_time(data_time);


				// Both branches store only rows whose DQLTG3 is valid and non-zero and whose
				// DQLTG2 is valid. DQLTG2 is parsed as yyyyMMdd into last_time and DQLTG3 goes to
				// l_changed.
				L fromDictionary = new L();
				FieldValue dq = dic_ret[QuoteFields.DQLTG3];
				FieldValue lt_updated = dic_ret[QuoteFields.DQLTG2];

				if (DictionaryTimeToL.TryGetValue(flagTime, out fromDictionary)) {
					if (!dq.IsBad && dq.ValueAsDouble() != 0 && !lt_updated.IsBad) {
						// ParseExact throws on a DQLTG2 string in another form, and nothing in
						// this method catches it.
						fromDictionary.last_time = DateTime.ParseExact(lt_updated.ToString(), "yyyyMMdd", CultureInfo.CurrentCulture);
						fromDictionary.l_changed = dq.ValueAsDouble();
					}
				} else {
					if (!dq.IsBad && dq.ValueAsDouble() != 0 && !lt_updated.IsBad) {
						fromDictionary = new L() {
							last_time = DateTime.ParseExact(lt_updated.ToString(), "yyyyMMdd", CultureInfo.CurrentCulture),
							l_changed = dq.ValueAsDouble(),
						};
						DictionaryTimeToL[flagTime] = fromDictionary;
					}
				}
			}
		}

		public async void requst_latest_candle_data() {
			if (!parent_canvas.IsVisible) {
				return;
			}

			// The statistic window's stay flag is set only when it was clear, and the finally
			// block restores only a flag set here, so a flag already on stays on.
			bool IsTempSetToStay = false;
			var drawvas = drawline_instance.get_instance().get_cur_page_DrawingCanvas();
			if (drawvas != null && drawvas.result_statistic_window != null && drawvas.result_statistic_window.IsVisible && drawvas.stay_statistic == false) {
				drawvas.stay_statistic = true;
				IsTempSetToStay = true;
			}

			try {
				var time_now = DateTime.Now;
				if (Security.IsNullOrBad(_security)) {
					return;
				}
				// Outside A shares and bonds, group requests are throttled. If the last one was
				// 0.3 s ago and a cache exists, this call returns; at 0.7 s it proceeds and
				// records the new time.
				if (!_security.Market.IsOneOfShanghaiShenzhenStockA() && !_security.Market.IsOneofBonds()) {
					if (candle_instance.get_instance().dic_groupid_to_pre_request_tick_count.TryGetValue(m_group_manager_id, out DateTime last_time)) {
						if ((time_now - last_time).TotalSeconds <= 0.5 && group_main_series_cache_dic != null) {
							return;
						}
					}
					candle_instance.get_instance().dic_groupid_to_pre_request_tick_count[m_group_manager_id] = DateTime.Now;
				}

				candle_info info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
				//日k二次复权的时候 禁止切换周期或者品种请求一次K线
				if (info.is_zooming_kline) {
					return;
				}

				_requestList = get_request_fields();
				// Asks for a single bar, starting from "0", with the fields rebuilt just above.
				var rsp2_v2 = await NewProtocol.DataCenter.RequestCandleV2(_security, candle_period, 1, "0", WeldalioHelper.ConverListFiled(_requestList), right_opt);
				//rsp might be invalid, when going to another page.
				if (!IsRequestInfoIsCurSecurity(rsp2_v2)) {
					return;
				}
				//转换 包括时区转换

				ConvertTimeArg convertTimeArg = Helpers.GetTimeConvertArg(_security, _showExchangeTime, _security);
				var repliedV2 = new CandleReplyDataV2(rsp2_v2, candle_period, convertTimeArg);

				// 渲染最新的k线数据
				on_replied_latest(repliedV2);
			} catch (Exception) {
			} finally {
				if (IsTempSetToStay) {
					drawvas.stay_statistic = false;
				}
			}
		}

		private void on_replied_latest(CandleReplyDataV2 replied) {
			CandleReplyDataV2 repliedV2 = replied;
			//repliedV2是为了向下兼容设计，现在已经全用V2,后续替换数据结构时可以全部替换
			if (repliedV2.data == null || repliedV2.data.Count <= 0 || group_main_series_cache_dic == null) {
				return;
			}

			//最新k线的到来（price.rsp推送过来）
			bool is_last_bar_show = is_last_point_can_see();
			int key_count_before_update = group_main_series_cache_dic.Keys.Count;
			// 只缓存K线数据 渲染交由外部做
			if (CacheCandleSeriesData(repliedV2, _security, true) == -1) {
				return;
			}

			candle_info info = candle_instance.get_instance().get_candle_info(m_group_manager_id);

			if (info.is_zooming_kline) {
				return;
			}
			// Scrolls only when the last bar was in view and the cache gained a key, so an update
			// of the current bar does not scroll.
			if (is_last_bar_show && group_main_series_cache_dic.Keys.Count > key_count_before_update) {
				scroll_to_end(group_main_series_cache_dic.Keys.ToList());
			}

			// 不滚动 渲染最后一跟bar
			update_series_data(true, _security);
			// The total count is refreshed after the series update, from the cache size.
			info.m_total_count = get_cache_count();
		}

		/// <summary>
		/// 设置当前显示的k线指标
		/// </summary>
		public CandleBasePack cur_show_pack {
			// Setting null removes the current pack's series and hides the MA panel. Setting a
			// different pack swaps the series and reloads parameters. Setting the same pack skips
			// both branches, but the redraw below still runs.
			set {
				//如果设置成空 移除数据 设置成空
				if (value == null) {
					if (CurrentShowPack != null) {
						foreach (var item in CurrentShowPack.list_series) {
							parent_canvas.remove_series(item);
						}
					}
					CurrentShowPack = null;
					ChartGroupWidget chart_group = Helpers.get_nearest_logical_parent_with_type<ChartGroupWidget>(parent_chart_navi);
					if (chart_group != null) {
						chart_group.FillTitleBarContent(null, GetType());
						chart_group.SetShowMaPanel(false, value);
					}
				}
				//切换指标 还原老的数据 设置上新的数据
				else if (CurrentShowPack != value) {
					if (CurrentShowPack != null) {
						foreach (var item in CurrentShowPack.list_series) {
							parent_canvas.remove_series(item);
						}
					}
					foreach (var item in value.list_series) {
						parent_canvas.add_series(item);
					}
					CurrentShowPack = value;
					CurrentShowPack.load_param(true, false);
					// 加载数据
					CurrentShowPack.ClearDataCache();
					if (CurrentShowPack.list_param.Count > 0) {
						int tmp_value = CurrentShowPack.list_param.Max();
						// The extra bar count only grows: parameters 5, 10 and 20 with a current
						// value of 10 raise it to 20, while a current value of 30 stays 30.
						additional_request_count = (tmp_value > additional_request_count) ? tmp_value : additional_request_count;
					}
					ChartGroupWidget chart_group = Helpers.get_nearest_logical_parent_with_type<ChartGroupWidget>(parent_chart_navi);
					if (chart_group != null) {
						chart_group.SetShowMaPanel(true, value);
					}
				}
				if (parent_chart_navi != null && parent_chart_navi.IsVisible) {
					// Switching to a CandleWuXianPuPack with fewer than 853 cached bars starts the
					// data feed once; hasRequested blocks repeats.
					if (value is CandleWuXianPuPack && group_main_series_cache_dic.Count < 853 && !hasRequested) {
						StartDataFeed();
						hasRequested = true;
						hold_event_bar = true;
					}
					update_series_data(false, _security);
				}
			}
			get {
				return CurrentShowPack;
			}
		}

		/// <summary>
		/// 公告
		/// </summary>
		public async void kxyd_request() {
			// The reply is passed to on_kxyd_info_replied after the await.
			var news = await NewsCenter.Instanse.RequestSecurityInfoNews(InfoType.QTSJ_GPGGK, this.Security);
			on_kxyd_info_replied(news);
		}

		public void set_is_show_kxyd(bool isShow) {
			this.IsShowKXYD = isShow;
			if (isShow) {
				// Contains checks keep the series added only once; announcements are requested
				// only for the day period.
				if (!parent_canvas.serieses.Contains(KXYDSeries)) {
					parent_canvas.add_series(KXYDSeries);
				}

				if (candle_period == Weldalio.Core.Periods.day) {
					kxyd_request();
				}
			} else {
				if (parent_canvas.serieses.Contains(KXYDSeries)) {
					parent_canvas.remove_series(KXYDSeries);
				}
				// Hiding also clears the points drawn on the mask's link canvas.
				this.parent_chart_navi.core_chart.canvas.mask.link_canvas.HidePoints();
			}
		}

		/// <summary>
		/// 设置是否显示信息雷*
		/// </summary>
		/// <param name="is_show"></param>
		public void set_is_show_info_mine_bar(bool is_show) {
			IsNeedInfoMineBar = is_show;
			if (is_show) {
				if (!parent_canvas.serieses.Contains(InfoMineSeries)) {
					parent_canvas.add_series(InfoMineSeries);
				}
				// Info-mine requests start from the first cache key and keep the full key list in
				// listDateTime; an empty cache stops here with the series already added.
				if (parent_canvas != null && group_main_series_cache_dic != null) {
					var datetimes = group_main_series_cache_dic.Keys.ToList();
					if (datetimes == null || datetimes.Count <= 0) {
						return;
					} else {
						listDateTime = datetimes;
						System.DateTime endTime = datetimes[0];
						info_mine_request_strat(endTime);
					}
				}
			} else {
				if (parent_canvas.serieses.Contains(InfoMineSeries)) {
					parent_canvas.remove_series(InfoMineSeries);
				}
			}
		}

		public jeton_control jeton_control {
			get {
				return _jeton_control;
			}
			// Each assignment marks the control as first use and refills it through SetJetonData.
			set {
				_jeton_control = value;
				_jeton_control.is_first = true;
				SetJetonData();
			}
		}

		/// <summary>
		/// 叠加指标
		/// </summary>
		private bool is_init = true;
		private double pack_and_cur_pack_max = double.NaN;
		private double pack_and_cur_pack_min = double.NaN;
		private bool is_first_load_cur_pack = true;
		private bool is_first_refresh_position = true;
		private Period last_sel_period = Periods.day;
		private List<DataPushJob> push_jobs = new List<DataPushJob>();
		public List<code_to_name> list_over_lap = new List<code_to_name>();
		public List<candle_series> list_over_lap_candle = new List<candle_series>();
		public List<int> list_color_index = new List<int>();
		private Security last_security = Security.BadSecurity;
		/// <summary>
		/// Read from the application's main window when the pack is built.
		/// </summary>
		private WindowState last_window_state = System.Windows.Application.Current.MainWindow.WindowState;

		#endregion

		/// <summary>
		/// 历史价格
		/// </summary>
		public SortedDictionary<System.DateTime, double> dic_time_to_close_price = new SortedDictionary<System.DateTime, double>();
		/// <summary>
		/// Filled by OnReqCandleReplied, one value per bar date.
		/// </summary>
		public Dictionary<System.DateTime, double> DictionaryTimeToDQLTG {
			get; set;
		} = new Dictionary<System.DateTime, double>();
		/// <summary>
		/// Filled by OnLTGRequestReplied only for rows whose DQLTG3 and DQLTG2 are valid.
		/// </summary>
		public Dictionary<System.DateTime, L> DictionaryTimeToL = new Dictionary<System.DateTime, L>();
		private List<System.DateTime> listDateTime = new List<System.DateTime>();
		private Dictionary<DateTime, string> info_mine_cache_dic = new Dictionary<DateTime, string>();
		/// <summary>
		/// K线公告数据的缓存  CandleTimeInfo里面存的其实不是category和term 而是actions的title和actionid
		/// </summary>
		ConcurrentDictionary<System.DateTime, kxyd_time_info> kxyd_cache = new ConcurrentDictionary<System.DateTime, kxyd_time_info>();
		readonly string GongGaokey = "13";
		readonly string pdfkey = "11";
		readonly string cjmx = "2";

		public CandlePack(ChartWidget ChartNavi, bool is_main_series_in_group = false, int group_manager_id = -1)
			: base(ChartNavi, 0) {
			// Group id and main-series flag are set first, since get_request_fields and the
			// handlers below read them.
			m_group_manager_id = group_manager_id;
			_is_main_serise_in_group = is_main_series_in_group;
			this.parent_chart_navi = ChartNavi;
			ChartNavi.MouseLeftButtonDown += (sender, e) => {
				OnLeftButtonDown(ChartNavi, e);
			};
			ChartNavi.SizeChanged += (sender, e) => {
				// Runs only when the width is unchanged, so a height-only resize resizes the jeton
				// control and recomputes it when its related control is visible.
				if (e.PreviousSize.Width == e.NewSize.Width
					&& _jeton_control != null && _jeton_control._data_dictionary != null) {
					_jeton_control.height = this.parent_canvas.plot_area.Height;
					if (_jeton_control.related_control != null
						&& _jeton_control.related_control.IsVisible) {
						_jeton_control.get_data_from_main_series_data(Security.Market);
						_jeton_control.re_calc_jeton(_jeton_control.timer, this.Security, true);
					}
				}
			};
			parent_canvas.add_series(MainCandleSeries, true);
			// The latest price series is added only under the AfterHoursTrading special config.
			if (Helpers.GetSpecialConfig(Functions.AfterHoursTrading)) {
				parent_canvas.add_series(LatestPriceSeries);
			}
			parent_canvas.SizeChanged += (Object sender, System.Windows.SizeChangedEventArgs e) => {
				// Small resizes are ignored: width +3 and height +1 sum to 4 and return here.
				if (Math.Abs(e.NewSize.Width - e.PreviousSize.Width) + Math.Abs(e.NewSize.Height - e.PreviousSize.Height) <= 4) {
					return;
				}

				//宽度高度值改变了需要重新加载
				if (is_uncheck_button) {
					is_uncheck_button = false;
					update_series_data(false, _security);
					// refresh 刷新指标
					load_all_over_lap(false, false, false);
					update_kxyd_series_data();
					return;
				}
				if (parent_canvas.IsVisible) {
					if (e.NewSize.Width > 0 && e.NewSize.Height > 0) {
						// After the first pack load, a real resize resets the group's plot start,
						// total count and left-end flag, then requests candles again.
						if (!is_first_load_cur_pack) {
							candle_info info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
							info.m_is_data_to_left_end = false;
							info.m_plot_start_index = -1;
							info.m_total_count = 0;
							candle_instance.get_instance().show_blank = false;
							DoCandleRequest(true);
						}
					}
				}
			};

			//此处需要监听群的加载 查找出趋势线插件 添加数据回调
			this.parent_canvas.Loaded += (object ls, RoutedEventArgs le) => {
				//需要发送额外的请求 隐藏显示按钮 隐藏数据 加载数据时也需要处理   安全起见 在所有群都加载后 在进行添加监听
				if (is_first_init) {
					GroupGather gg = null;
					if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gg)) {
						foreach (var item in gg.all_other_serise) {
							if (item is CandleFundBarginHuntingPack fout) {
								fout.DoOtherRequestorEvent += (List<Field> list, Action<List<DateTime>, SortedDictionary<System.DateTime, Dictionary<Field, FieldValue>>, DateTime> draw) => {
									ExtraRequestAndDraw(list, draw);
								};
								break;
							}
						}
					}
					is_first_init = false;
				}
			};
		}

		/// <summary>
		/// 存放信息元素，需要区分的颜色
		/// </summary>
		// The news-colour cache of get_kxyd_color_and_cache (another generation than the news cache
		// kxyd_cache, which holds the top-level kxyd_time_info that CandlePack.Feed and the chart mask read):
		// its own class and field, so both compile. The method stands in CandlePack.Older.cs, out of the build.
		ConcurrentDictionary<System.DateTime, kxyd_color_info> kxyd_color_cache = new ConcurrentDictionary<System.DateTime, kxyd_color_info>();

		/// <summary>
		/// total_count starts at 0; dict_key and color_type start unset.
		/// </summary>
		class kxyd_color_info {
			public int total_count = 0;
			public string dict_key { set; get; }
			public HashSet<kxyd_color_type> color_type { set; get; }
		}

		internal enum kxyd_color_type {
			red,
			blue,
			other,
		}
	}
}
