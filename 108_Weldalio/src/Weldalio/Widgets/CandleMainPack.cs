/*
 * Builds a sub-chart that plots four per-date quote fields as columns around zero, plus a line of
 * their averaged net balance, and writes a buy/sell summary to the title bar. Data comes from the
 * group's shared main-series cache. UpdateSeriseFromMainSeries decides whether that cache still
 * lacks these fields; if so, DoRequest fetches them, on_ZDMR_replied merges them into the cache,
 * and HandleMainSeriesRequest reruns the pipeline. Both paths run ReCalculateDicData (raw values
 * into all_* and derived rows into kdj_dic), then GetSeriesData (visible window into series data
 * and axis ranges), then UpdateTitleData. first_data_time carries request state between calls, and
 * ClearDataCache resets it so the next update fetches again.
 */
#nullable enable
using Weldalio.Core;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Weldalio.Widgets
{
	public class CandleMainPack : CandleBasePack
	{

		public override List<QuoteField> get_need_request_data_ids( )
		{
			return null;
		}
		public override string pack_name
		{
			get
			{
				return "主力";
			}
			set
			{

			}
		}
		public override string display_name
		{
			get
			{
				return "主力";
			}
			set
			{

			}
		}
		/// <summary>
		/// Fields passed to RequestCandleV2 in DoRequest; their replied values are what
		/// on_ZDMR_replied merges into the group cache.
		/// </summary>
		private readonly List<QuoteField> request_fields = new List<QuoteField> { QuoteFields.ZDMR, QuoteFields.ZDMC, QuoteFields.BDMR, QuoteFields.BDMC };
		main_column_series candle_volume_series = new main_column_series();
		polyline_series ave_series = new polyline_series ( );
		/// <summary>
		/// Raw per-date values, keyed by date. They are only emptied by ClearDataCache, so values
		/// from earlier replies stay available to later recalculations even when the current cache
		/// row lacks the field.
		/// </summary>
		Dictionary<DateTime, double> all_ZDMR = new Dictionary<DateTime, double>();
		Dictionary<DateTime, double> all_ZDMC = new Dictionary<DateTime, double>();
		Dictionary<DateTime, double> all_BDMR = new Dictionary<DateTime, double>();
		Dictionary<DateTime, double> all_BDMC = new Dictionary<DateTime, double>();
		double pre_mouse_x;
		/// <summary>
		/// "0" marks that nothing has been fetched yet and forces a request. Otherwise it holds the
		/// yyyyMMdd date string of the first row of the last reply.
		/// </summary>
		string first_data_time = "0";
		object lock_obj = new object();
		/// <summary>
		/// One computed row per date. MR_value and JMR_value both take the averaged buy sum,
		/// MC_value the averaged sell sum, vol_value the averaged volume, and ave_value the
		/// averaged net that is drawn as the line.
		/// </summary>
		public class main_item_data
		{
			public double ZDMR_value;
			public double ZDMC_value;
			public double BDMR_value;
			public double BDMC_value;
			public double vol_value;
			public double MR_value;
			public double MC_value;
			public double JMR_value;
			public double ave_value;
		}
		/// <summary>
		/// Computed rows keyed by date. The cache count, the date list, the title and the hover
		/// summary all read from here.
		/// </summary>
		Dictionary<DateTime, main_item_data> kdj_dic = new Dictionary<DateTime, main_item_data>();
		/// <summary>
		/// Allowed range for the single parameter (the averaging window in days): 1 to 100
		/// inclusive, checked by is_param_correct.
		/// </summary>
		List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(1, 100) };

		/// <summary>
		/// Puts the column series and the line on the parent canvas and gives them, the x axis and
		/// the grid the extend_family. The line is also added to list_series so it is treated as
		/// one of this pack's configurable series.
		/// </summary>
		public CandleMainPack ( ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1 ) : base ( chart_navi , 8)
		{
			parent_chart_navi = chart_navi;
			parent_canvas.axis_y.show_unit = true;
			parent_canvas.axis_ya.show_unit = true;
			parent_canvas.add_series(candle_volume_series , true);
			parent_canvas.add_series(ave_series , false);

			ave_series.name = "均线";
			list_series.Add(ave_series);
			parent_canvas.axis_x.family = chart_family.extend_family;
			candle_volume_series.family = chart_family.extend_family;
			parent_canvas.grid_lines.family = chart_family.extend_family;
			ave_series.family = chart_family.extend_family;

			m_group_manager_id = group_manager_id;
			_is_main_serise_in_group = is_main_series_in_group;

			// On a resize, the whole group is refreshed by restarting the data feed of the group's
			// main CandlePack, which keeps this pack and the main chart on the same data.
			parent_canvas.SizeChanged += ( sender, e ) =>
			{
				if(IsNeedReSize && this.parent_canvas.IsVisible&& this.parent_canvas.IsVisible)
				{
					GroupGather main_series = null;
					if(ChartGroupManager.get_instance ( ).m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id , out main_series))
					{
						(main_series.main_serise as CandlePack).RestartDataFeed ( );
					}
				}
			};
		}

		public override int get_cache_count ( )
		{
			return kdj_dic.Count;
		}

		public override List<DateTime> GetListDateTime ( )
		{
			return kdj_dic.Keys.ToList();
		}

		/// <summary>
		/// Runs two passes over sorted_time. The first collects per-date sums for dates present in
		/// dic and fills zeroed output slots. The averaging calls then run with window
		/// list_param[0]. The second pass writes one main_item_data per date into kdj_dic. Any
		/// exception is swallowed, leaving kdj_dic partly filled.
		/// </summary>
		public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
		{
			try
			{
				if (dic.Count > 0)
				{
					List<double> list_volume = new List<double>();
					List<double> ma_list_ZDMR_add_BDMR = new List<double>();
					List<double> ma_list_ZDMC_add_BDMC = new List<double>();
					List<double> ma_list_ZDMR_add_BDMR_minus_ZDMC_add_BDMC = new List<double>();
					List<double> ma_JMR = new List<double>();
					List<double> value_ma = new List<double>();
					List<double> value_ma_f = new List<double>();
					List<double> value_ma_buy_minus_sale = new List<double>();
					List<double> list_volume_ma = new List<double>();
					for (int i = 0; i < sorted_time.Count; i++)
					{
						//取出相应的时间值
						DateTime valDateTime = sorted_time[i];

						//如果相应字段已存在 
						if (dic.ContainsKey(valDateTime))
						{
							try
							{
								// A missing volume field or a failed conversion counts as 0, so
								// the volume list stays aligned with the other lists.
								double trans_vol = dic[valDateTime][QuoteFields.transaction_volume].ValueAsDouble();
								list_volume.Add(trans_vol);
							}
							catch(Exception )
							{
								list_volume.Add(0);
							}

							// Only fields present in this row overwrite all_*. An absent field
							// keeps any value stored for that date by an earlier call.
							if (dic[valDateTime].TryGetValue(QuoteFields.ZDMR, out FieldValue field_value))
							{
								var val = field_value.ValueAsDouble();
								all_ZDMR[valDateTime] = val;
							}

							if (dic[valDateTime].TryGetValue(QuoteFields.ZDMC, out field_value))
							{
								var val = field_value.ValueAsDouble();
								all_ZDMC[valDateTime] = val;
							}

							if (dic[valDateTime].TryGetValue(QuoteFields.BDMR, out field_value))
							{
								var val = field_value.ValueAsDouble();
								all_BDMR[valDateTime] = val;
							}

							if (dic[valDateTime].TryGetValue(QuoteFields.BDMC, out field_value))
							{
								var val = field_value.ValueAsDouble();
								all_BDMC[valDateTime] = val;
							}

							// TryGetValue sets its out value to 0 when the date is missing, so a
							// date with no data gives zero sums, not an error.
							double Z_BUY = 0;
							all_ZDMR.TryGetValue(valDateTime, out Z_BUY);
							double B_BUY = 0;
							all_BDMR.TryGetValue(valDateTime, out B_BUY);
							double Z_SALE = 0;
							all_ZDMC.TryGetValue(valDateTime, out Z_SALE);
							double B_SALE = 0;
							all_BDMC.TryGetValue(valDateTime, out B_SALE);
							ma_list_ZDMR_add_BDMR.Add(Z_BUY + B_BUY);
							ma_list_ZDMC_add_BDMC.Add(Z_SALE + B_SALE);
							ma_list_ZDMR_add_BDMR_minus_ZDMC_add_BDMC.Add(Z_BUY + B_BUY - Z_SALE - B_SALE);
							// Each output list gets a zero slot per kept date so it has the same
							// length as its input list before the averaging calls fill it.
							ma_JMR.Add(0);
							value_ma.Add(0);
							value_ma_f.Add(0);
							value_ma_buy_minus_sale.Add(0);
							list_volume_ma.Add(0);
						}
					}
					//ma
					formulas.ma(ma_list_ZDMR_add_BDMR, ma_JMR, list_param[0]);
					formulas.ma(ma_list_ZDMC_add_BDMC, value_ma, list_param[0]);
					formulas.ma(ma_list_ZDMR_add_BDMR_minus_ZDMC_add_BDMC, value_ma_f, list_param[0]);
					// Unlike the other calls, this one passes an extra -1 argument. Its output
					// becomes ave_value, the line series.
					formulas.ma(ma_list_ZDMR_add_BDMR_minus_ZDMC_add_BDMC, value_ma_buy_minus_sale, list_param[0], -1);
					formulas.ma(list_volume, list_volume_ma, list_param[0]);
					for (int i = 0; i < sorted_time.Count; i++)
					{
						//取出相应的时间值
						DateTime valDateTime = sorted_time[i];
						main_item_data item_dat = new main_item_data();
						double ZDMR = 0;
						all_ZDMR.TryGetValue(valDateTime, out ZDMR);
						double BDMR = 0;
						all_BDMR.TryGetValue(valDateTime, out BDMR);
						double ZDMC = 0;
						all_ZDMC.TryGetValue(valDateTime, out ZDMC);
						double BDMC = 0;
						all_BDMC.TryGetValue(valDateTime, out BDMC);
						item_dat.ZDMR_value = ZDMR;
						item_dat.ZDMC_value = ZDMC;
						item_dat.BDMR_value = BDMR;
						item_dat.BDMC_value = BDMC;
						item_dat.vol_value = list_volume_ma[i];
						item_dat.MR_value = ma_JMR[i];
						item_dat.MC_value = value_ma[i];
						item_dat.JMR_value = ma_JMR[i];
						item_dat.ave_value = value_ma_buy_minus_sale[i];
						kdj_dic[valDateTime] = item_dat;
					}
				}
			}
			catch
			{

			}
		}

		/// <summary>
		/// Walks only the visible window, from m_plot_start_index for visible_count(true) dates,
		/// and stops at the first index outside sorted_time. It returns the last plotted date, or
		/// year 1 when nothing was plotted, which UpdateTitleData treats as no selection.
		/// last_time_before receives the date before it, or the first date when the index is 0.
		/// </summary>
		public override DateTime GetSeriesData ( List<DateTime> sorted_time , ref DateTime last_time_before )
		{
			main_column_series_data candle_volume_data = new main_column_series_data();
			polyline_series_data ave_series_data = new polyline_series_data();

            // Bar spacing and width come from the group's shared candle info, so the columns line
            // up with the main chart's candles.
            candle_info candle_series_define = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            candle_volume_data.stick_interval = candle_series_define.interval_width;
			candle_volume_data.stick_width = candle_series_define.point_width;
			ave_series_data.stick_interval = candle_series_define.interval_width;
			ave_series_data.stick_width = candle_series_define.point_width;

			parent_canvas.axis_x.stick_interval = candle_series_define.interval_width;
			parent_canvas.axis_x.stick_width = candle_series_define.point_width;
			parent_canvas.grid_lines.stick_interval = candle_series_define.interval_width;
			parent_canvas.grid_lines.stick_width = candle_series_define.point_width;

			var select_point_date = new DateTime(1, 1, 1);

			double child_min_value = 0;
			double child_max_value = 0;
			int visible_day_count = visible_count(true);
			for (int i = candle_series_define.m_plot_start_index; i < candle_series_define.m_plot_start_index + visible_day_count; i++)
			{
				if (i > sorted_time.Count - 1 || i < 0)
					break;
				if (i >= 0 )
				{

					var val_date = sorted_time [ i ];
					if (this.kdj_dic.ContainsKey(val_date))
					{
						select_point_date = val_date;
						last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
						var item_dat = this.kdj_dic[val_date];
						candle_volume_data.points.Add(new main_column_point(item_dat.ZDMR_value, item_dat.BDMR_value, item_dat.ZDMC_value, item_dat.BDMC_value, val_date));
						ave_series_data.points.Add(new polyline_point(item_dat.ave_value, val_date));
						//轴的范围
						if (item_dat.ZDMR_value + item_dat.BDMR_value > child_max_value)
						{
							child_max_value = item_dat.ZDMR_value + item_dat.BDMR_value;
						}
						if (-item_dat.ZDMC_value + -item_dat.BDMC_value < child_min_value)
						{
							child_min_value = -item_dat.ZDMC_value - item_dat.BDMC_value;
						}
					}
				}
			}

			// The y range is symmetric about zero with about 5% padding. For example, a buy peak
			// of 400 and a sell trough of -500 give 500 × 1.05 = 525, so the range is -525 to 525.
			var baly_max = (Math.Abs(child_max_value) > Math.Abs(child_min_value)) ? Math.Abs(child_max_value) : Math.Abs(child_min_value);
			baly_max = baly_max * ( 1 + 0.05f );
			parent_canvas.axis_y.base_value = 0;
			parent_canvas.axis_y.set_single_range(-baly_max , baly_max);
			parent_canvas.axis_ya.base_value = 0;
			parent_canvas.axis_ya.set_single_range(-baly_max, baly_max );
			if (!Security.IsNullOrBad(this._security))
			{
				parent_canvas.axis_y.unit_scale = this._security.Market.Info.ShareCountPerUnit;// 万
				parent_canvas.axis_ya.unit_scale = this._security.Market.Info.ShareCountPerUnit;// 万
			}
			var y_axis_ratios = get_y_ratios();
			parent_canvas.axes.x_ratios = Misc.average_layout(8);
			parent_canvas.axes.y_ratios = Misc.average_layout(y_axis_ratios);
			parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_axis_ratios);
			parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
			ave_series.series_pen = this.list_series[0].series_pen;

			parent_canvas.axis_x.clear();
			candle_volume_series.series_data = candle_volume_data;
			ave_series.series_data = ave_series_data;

			return select_point_date;
		}

		/// <summary>
		/// Completion path of DoRequest. It merges the reply into the group cache, rebuilds kdj_dic
		/// from scratch so dates no longer in the cache are dropped, and then redraws.
		/// </summary>
		private void HandleMainSeriesRequest(CandleReplyDataV2 data, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic, List<DateTime> list_time)
		{
            var last_time_before = new DateTime(1,1,1);
			// 处理逻辑
			on_ZDMR_replied(data);

			this.kdj_dic.Clear();
			ReCalculateDicData(list_time, dic);
			var select_time = GetSeriesData(list_time,  ref last_time_before);
			// The title is refreshed only when the mouse is off the widget or the crosshair menu
			// is off, so a hover summary is not overwritten.
			if (false == parent_chart_Widget.IsMouseOver || false == parent_chart_Widget.menu_is_show_cross_line)
			{
				UpdateTitleData(last_time_before, select_time);
			}
		}

		/// <summary>
		/// Entry point from the main series. It returns when a latest-tick update is not allowed or
		/// the security does not match. An empty cache clears the drawing. Non-day periods get an
		/// empty frame. Otherwise it either starts a request or recomputes from the cache directly.
		/// </summary>
		public override void UpdateSeriseFromMainSeries ( Security CurPacksSecurity , bool is_lastest_update , bool is_need_re_cal = false )
		{
			if(is_lastest_update && !IsPackCanUpdate())
			{
				return;
			}
			if(CurPacksSecurity != this.Security)
			{
				return;
			}
			GroupGather main_series = null;
			if(ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id , out main_series))
			{
				SortedDictionary<DateTime , Dictionary<Field , FieldValue>> dic = main_series.main_serise.group_main_series_cache_dic;
				if(dic == null || dic.Count <= 0)
				{
					this.ClearReDraw ( );
					return;
				}
				if(dic != null && dic.Count > 0)
				{
					ChartGroupWidget parent_group_navi = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);

					List<DateTime> time = dic.Keys.ToList();
					//如果周期不是日K，需要清除数据，重画
					if (candle_period != Weldalio.Core.Periods.day )
					{
						parent_canvas.grid_lines.y_ratios = Misc.average_layout(get_y_ratios());
						this.ClearReDraw();
						if (parent_group_navi != null)
						{
							parent_group_navi.FillTitleBarContent(null, this.GetType(), null);
						}

						//去除数据，清空图表，显示图表框架：
						var candle_series_define =  candle_instance.get_instance().get_candle_info(m_group_manager_id);
						parent_canvas.axis_x.stick_interval = candle_series_define.interval_width;
						parent_canvas.axis_x.stick_width = candle_series_define.point_width;
						parent_canvas.grid_lines.stick_interval = candle_series_define.interval_width;
						parent_canvas.grid_lines.stick_width = candle_series_define.point_width;

                        int visible_day_count = visible_count ( true );
						// Zero-valued points, one per visible date, give the x axis its dates
						// while no columns are drawn.
						main_column_series_data candle_volume_data = new main_column_series_data();
						for (int i = candle_series_define.m_plot_start_index; i < candle_series_define.m_plot_start_index + visible_day_count; i++)
						{
							if (i > time.Count - 1 || i < 0)
								break;
							var val_date = time[i];
							candle_volume_data.points.Add(new main_column_point(0, 0, 0, 0, val_date));
						}
						parent_canvas.axis_y.base_value = 0;
						// A 0..0 range is used because the frame has no values to scale.
						parent_canvas.axis_y.set_single_range(0, 0);
						parent_canvas.axis_ya.base_value = 0;
						parent_canvas.axis_ya.set_single_range(0, 0);
						if (!Security.IsNullOrBad(this._security))
						{
							this.parent_canvas.axis_y.unit_scale = this._security.Market.Info.ShareCountPerUnit;// 万
							this.parent_canvas.axis_ya.unit_scale = this._security.Market.Info.ShareCountPerUnit;// 万
						}
						var y_axis_ratios = this.get_y_ratios();
						parent_canvas.axes.x_ratios = Misc.average_layout(8);
						parent_canvas.axes.y_ratios = Misc.average_layout(y_axis_ratios);
						parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_axis_ratios);
						parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
						parent_canvas.axis_x.clear();
						candle_volume_series.series_data = candle_volume_data;
						return;
					}

					bool is_need_request_more_data = false;

					int index_of_first_day = -1;
					DateTime first_data_day = new DateTime(1, 1, 1);
					// Decides whether to fetch. "0" means nothing has been fetched yet. A
					// BinarySearch result above 0 means the earliest fetched day lies after the
					// cache's first date, so older days are still missing. A result of 0 means the
					// cache is covered from its start. A negative result, or a date string that
					// fails to parse, leaves the flag false.
					if (this.first_data_time == "0")
					{
						is_need_request_more_data = true;
					}
					else if (DateTime.TryParseExact(this.first_data_time, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out first_data_day))
					{
						index_of_first_day = time.BinarySearch(first_data_day);
						if (index_of_first_day > 0)
						{
							is_need_request_more_data = true;
						}
						else if (index_of_first_day == 0)
						{
							is_need_request_more_data = false;
						}
					}
					var last_time_before = new DateTime ( 1 , 1 , 1 );
					if (is_need_request_more_data == true)
					{
						// Returns right away; the redraw happens later in HandleMainSeriesRequest
						// when the reply arrives.
						this.DoRequest(index_of_first_day, dic, time);
						return;
					}
					ReCalculateDicData ( time , dic );
					var select_time = GetSeriesData ( time , ref last_time_before );
					UpdateTitleData ( last_time_before , select_time );
				}
			}
		}

		/// <summary>
		/// Fire-and-forget fetch. The count is the number of cache dates before the earliest
		/// fetched day, for example index 120 requests 120 rows. With no index, it is the visible
		/// count plus 50. Either way it is capped at 9999. Building the reply object runs on the
		/// thread pool; handling resumes afterwards.
		/// </summary>
		private async void DoRequest(int index, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic, List<DateTime> time)
		{
			if (!parent_chart_navi.IsVisible)
			{
				return;
			}
			if (Security.IsNullOrBad(this._security))
			{
				return;
			}
			int count = index > 0 ? index : this.visible_count(true) + 50;
			if (count >= 10000) count = 9999;
			// 处理数据
			var rsp2_v2 = await DataCenterExtension.RequestCandleV2(Sdk.NewProtocol.DataCenter, _security, Periods.candle_financial, count, first_data_time, request_fields, right_opt);
			var vertical_center_reply_data = await Task.Run(() =>
			{
				return new CandleReplyDataV2(rsp2_v2, Periods.candle_financial);
			});
			this.HandleMainSeriesRequest(vertical_center_reply_data, dic, time);
		}

		/// <summary>
		/// Copies every replied field except date_time into the group cache entry with the same
		/// yyyyMMdd date. Rows whose date is not already a cache key, or does not parse, are
		/// skipped, so the cache gains fields but never new dates.
		/// </summary>
		public void on_ZDMR_replied(CandleReplyDataV2 data)
		{
			GroupGather main_series;
			if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out main_series))
			{
				if (main_series.main_serise.group_main_series_cache_dic == null)
				{
					return;
				}
				var reply_data = data;
				if (reply_data.data.Count <= 0)
				{
					return;
				}

				//遍历
				//更新集合大量的数据
				//更新最新的第一个数据的日期
				this.first_data_time = reply_data.data[0][QuoteFields.date_time].ValueAsString();
				foreach (Dictionary<Field, FieldValue> dic in reply_data.data)
				{
					DateTime cur_date_time;
					if (DateTime.TryParseExact(dic[QuoteFields.date_time].ValueAsString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out cur_date_time))
					{
						Dictionary<Field, FieldValue> field_dict_val = null;
						if (main_series.main_serise.group_main_series_cache_dic.TryGetValue(cur_date_time, out field_dict_val))
						{
							foreach (var iter in dic)
							{
								if (iter.Key.FieldID != QuoteFields.date_time.FieldID)
								{
									main_series.main_serise.group_main_series_cache_dic[cur_date_time][iter.Key] = iter.Value;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A select_time year below 1500 is the year-1 "nothing plotted" value from GetSeriesData
		/// and just clears the title. Otherwise, it formats the selected date's row from kdj_dic as
		/// one summary line.
		/// </summary>
		public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
		{
			if (parent_chart_Widget == null)
			{
				return;
			}
			if (select_time.Year < 1500)
			{
				parent_chart_Widget.FillTitleBarContent(null, this.GetType(), null);
				return;
			}
			if (kdj_dic.Any())
			{
				var select_key = select_time;
				main_item_data item_dat = null;
				if (kdj_dic.TryGetValue(select_key, out item_dat))
				{
					List<summary_value> summary_contents = new List<summary_value>();
					//21和22日的买入共计 21和22日卖出共计 21和22日买入超过卖出 21和22日买入超过卖出占成交量的百分比=
					//21和22日的买入共计 21和22日卖出共计 21和22日买入超过卖出 21和22日买入超过卖出占成交量的百分比
					double ma_ZDMR_add_BDMR = kdj_dic[select_key].MR_value / 1000000;
					double ma_ZDMC_add_BDMC = kdj_dic[select_key].MC_value / 1000000;
					double ma_ZDMR_add_BDMR_minus_ZDMC_add_BDMC = (ma_ZDMR_add_BDMR - ma_ZDMC_add_BDMC);
					string minus_cut = "万手，净买入 ";
					if (ma_ZDMR_add_BDMR_minus_ZDMC_add_BDMC < 0)
					{
						minus_cut = "万手，净卖出 ";
					}
					// A NaN average, such as from a window longer than the data, counts as zero
					// volume, and the percentage then stays 0 instead of dividing by zero.
					double transaction_volume = (Double.IsNaN(kdj_dic[select_key].vol_value) ? 0 : kdj_dic[select_key].vol_value ) / 1000000;
					double ave_ZDMR_add_BDMR = 0;
					if (transaction_volume > 0)
					{
						ave_ZDMR_add_BDMR = Math.Abs(ma_ZDMR_add_BDMR_minus_ZDMC_add_BDMC)/ transaction_volume*100;
					}
					var summary_dates_info =   "统计："+this.list_param[0].ToString() +"天机构买入 " + ma_ZDMR_add_BDMR.ToString("F1") + "万手，卖出 " + ma_ZDMC_add_BDMC.ToString("F1") + minus_cut + Math.Abs(ma_ZDMR_add_BDMR_minus_ZDMC_add_BDMC).ToString("F1") + "万手，占总成交 " + ave_ZDMR_add_BDMR.ToString("F1") + " %";
					// Clears the title first, then fills it with the label and the summary text.
					parent_chart_Widget.FillTitleBarContent(null, this.GetType(), null);
					summary_contents.Add(new summary_value("主力  ", BrushKeys.Gray8));
					summary_contents.Add(new summary_value(summary_dates_info, BrushKeys.C1));
					parent_chart_Widget.FillTitleBarContent(summary_contents, this.GetType(), null);
				}
			}
		}

		/// <summary>
		/// Detaches both series' data before the base clear, so nothing from this pack stays drawn.
		/// </summary>
		public override void ClearReDraw()
		{
			candle_volume_series.series_data = null;
			ave_series.series_data = null;
			base.ClearReDraw();
		}

		/// <summary>
		/// Same figures as UpdateTitleData for the date under the mouse, split into label/value
		/// pairs. It returns an empty list when that date has no row.
		/// </summary>
		public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, DateTime before_time)
		{
			if (kdj_dic.ContainsKey(cur_mouse_x_date_time))
			{
				double ma_ZDMR_add_BDMR = kdj_dic[cur_mouse_x_date_time].MR_value /1000000;
				double ma_ZDMC_add_BDMC = kdj_dic[cur_mouse_x_date_time].MC_value /1000000;
				double ma_ZDMR_add_BDMR_minus_ZDMC_add_BDMC = (ma_ZDMR_add_BDMR - ma_ZDMC_add_BDMC);
				string minus_cut = "万手，净买入 ";
				if (ma_ZDMR_add_BDMR_minus_ZDMC_add_BDMC < 0)
				{
					minus_cut = "万手，净卖出 ";
				}
				double transaction_volume = (Double.IsNaN(kdj_dic[cur_mouse_x_date_time].vol_value )? 0: kdj_dic[cur_mouse_x_date_time].vol_value ) / 1000000;
				double ave_ZDMR_add_BDMR = 0;
				if (transaction_volume > 0)
				{
					ave_ZDMR_add_BDMR = Math.Abs(ma_ZDMR_add_BDMR_minus_ZDMC_add_BDMC) / transaction_volume * 100;
				}
				var summary_dic = new List<KeyValuePair<string, summary_value>>()
				{
					new KeyValuePair<string, summary_value>("主力 ", new summary_value(" ", BrushKeys.Gray8)),
					new KeyValuePair<string, summary_value>("统计："+this.list_param[0].ToString()+"天机构买入 ", new summary_value(ma_ZDMR_add_BDMR.ToString("F1"), BrushKeys.C1)),
					new KeyValuePair<string, summary_value>("万手，卖出 ", new summary_value(ma_ZDMC_add_BDMC.ToString("F1"), BrushKeys.C1)),
					new KeyValuePair<string, summary_value>(minus_cut, new summary_value(Math.Abs(ma_ZDMR_add_BDMR_minus_ZDMC_add_BDMC).ToString("F1"), BrushKeys.C1)),
					new KeyValuePair<string, summary_value>("万手，占总成交 ",  new summary_value(ave_ZDMR_add_BDMR.ToString("F1")+" %", BrushKeys.C1)),
				};
				return summary_dic;
			}
			return new List<KeyValuePair<string, summary_value>>();
		}

		/// <summary>
		/// Resetting first_data_time to "0" makes the next UpdateSeriseFromMainSeries request the
		/// fields again.
		/// </summary>
		public override void ClearDataCache()
		{
			kdj_dic.Clear();
			all_ZDMR.Clear();
			all_ZDMC.Clear();
			all_BDMR.Clear();
			all_BDMC.Clear();
			first_data_time = "0";
		}

		public override void move_to_first_point(bool is_first)
		{

		}

		public override List<int> get_default_param()
		{
			return new List<int>()
			{
				1
			};
		}

		public override List<int> get_default_show()
		{
			return new List<int>()
			{
				1
			};
		}

		public override List<string> get_default_color()
		{
			return new List<string>()
			{
				"4"
			};
		}

		/// <summary>
		/// Accepts exactly one parameter within the list_min_max bounds, 1 to 100.
		/// </summary>
		public override bool is_param_correct(List<int> load_list_param)
		{
			if (load_list_param.Count == 1)
			{
				if (load_list_param[0] >= this.list_min_max[0].Key && load_list_param[0] <= this.list_min_max[0].Value)
				{
					return true;
				}
			}
			return false;
		}

		public override List<KeyValuePair<int, int>> get_list_min_max()
		{
			return this.list_min_max;
		}

		public override List<string> get_left_param_name()
		{
			return new List<string>()
			{
				"主力买卖均值"
			};
		}
	}
}
