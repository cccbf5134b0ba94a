/*
 * Plots three RSI lines in a chart sub-pane from closing prices. ReCalculateDicData reads one
 * close per time, passes the series to formulas.get_rsi_data with the three periods in list_param,
 * and caches one rsi_item_data per time in rsi_dic. GetSeriesData later takes the window described
 * by the candle_info shared under m_group_manager_id and turns it into three polylines, a y range
 * and axis layout. The title bar and the position summary read the same cache and compare each
 * value with the previous time's value. ReCalculateDicData therefore has to run before the drawing
 * and summary methods, which draw or report nothing while rsi_dic is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using System.Windows.Media;
using Weldalio.Core;

namespace Module.Charting
{	
	/// <summary>
	/// The indicator pack behind the RSI sub-pane: one cached result per time, drawn as three lines
	/// on the pane's left family.
	/// </summary>
	public class CandleRsiPack :CandleBasePack 
	{
		/// <summary>
		/// Holds one time's three results: low_value comes from the first period (list_param[0]),
		/// mid_value from the second and high_value from the third.
		/// </summary>
		public class rsi_item_data
		{
			public double low_value;
			public double mid_value;
			public double high_value;
		}

		public override List<Field> get_need_request_data_ids()
		{
			return request_fields;
		}

		public override string pack_name
		{
			get { return "RSI"; }
		}

		public override string display_name
		{
			get { return "RSI"; }
		}
		/// <summary>
		/// Builds the three series and links each to its pen and to PACK_LEFT; the rsi6/rsi12/rsi24
		/// names stay fixed even when the periods in list_param change.
		/// </summary>
		public CandleRsiPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
			: base(chart_navi)
		{
			parent_chart_navi = chart_navi;

			parent_canvas.add_series(rsi6_series, true);
			parent_canvas.add_series(rsi12_series, false);
			parent_canvas.add_series(rsi24_series, false);

			rsi6_series.name = "RSI1";
			rsi12_series.name = "RSI2";
			rsi24_series.name = "RSI3";

			// Positions in list_series match list_param and the is_show flags: index 0 is the
			// first-period line, 1 the second, 2 the third.
			list_series.Add(rsi6_series);
			list_series.Add(rsi12_series);
			list_series.Add(rsi24_series);
			rsi6_series.series_pen = QuickPens.rsi_lower;
			rsi12_series.series_pen = QuickPens.rsi_mid;
			rsi24_series.series_pen = QuickPens.rsi_upper;


			parent_canvas.axis_x.family = chart_family.PACK_LEFT;
			parent_canvas.grid_lines.family = chart_family.PACK_LEFT;
			rsi6_series.family = chart_family.PACK_LEFT;
			rsi12_series.family = chart_family.PACK_LEFT;
			rsi24_series.family = chart_family.PACK_LEFT;

			m_group_manager_id = group_manager_id;
			_is_main_serise_in_group = is_main_series_in_group;

			//# 窗口大小改变 同一布局方向上  需要重绘序列 以改变item宽度
			parent_canvas.SizeChanged += (sender, e) =>
			{
				if (parent_canvas.IsVisible)
					UpdateSeriseFromMainSeries();
			};
		}
		// 清空重绘序列
		public override void ClearReDraw()
		{
			// Drops the drawn data of all three lines before the base class clears the rest of the
			// pane.
			rsi6_series.series_data = rsi12_series.series_data = rsi24_series.series_data = null;

			base.ClearReDraw();
		}

		public override void ClearDataCache()
		{
			// Only the cached results go; the lines keep their data until GetSeriesData or
			// ClearReDraw replaces it.
			rsi_dic.Clear();
		}

		// 附图根据盘面数据生成图形数据
		public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
		{
			// Collects the close of each time in sorted_time that dic contains, in ascending time
			// order, as input for get_rsi_data.
			List<double> data = new List<double>();
			for (int i = 0; i < sorted_time.Count; i++)
			{
				DateTime sub_item = sorted_time[i];
				if (dic.ContainsKey(sub_item))
				{
					var temp = dic[sub_item][QuoteFields.close];
					double high = temp.ValueAs<double>();
					data.Add(high);
				}
			}

			double[] arry = data.ToArray();
			double[] mid_price_rsi = new double[data.Count];
			double[] high_price_rsi = new double[data.Count];
			double[] close_price_rsi = new double[data.Count];

			// The three output arrays are filled by period: close_price_rsi for list_param[0],
			// mid_price_rsi for list_param[1], high_price_rsi for list_param[2].
			formulas.get_rsi_data(arry, close_price_rsi, mid_price_rsi, high_price_rsi, list_param[0], list_param[1], list_param[2]);

			rsi_dic.Clear();
			// Results are read by position in sorted_time, so they line up with their times only
			// when dic held a close for every time in sorted_time.
			for (int i = 0; i < sorted_time.Count; i++)
			{
				rsi_item_data item = new rsi_item_data();
				item.low_value = close_price_rsi[i];
				item.mid_value = mid_price_rsi[i];
				item.high_value = high_price_rsi[i];
				rsi_dic[sorted_time[i]] = item;
			}
		}


		// 数据内容的键的集合 （所有数据的时间）
		public override List<DateTime> GetListDateTime()
		{
			// Ascending order, because rsi_dic is a SortedDictionary.
			return rsi_dic.Keys.ToList();
		}
		// 由数据生成序列
		public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
		{

			// 控制范围内的数据
			polyline_series_data rsi6_data = new polyline_series_data();
			polyline_series_data rsi12_data = new polyline_series_data();
			polyline_series_data rsi24_data = new polyline_series_data();

			double highest_value = 0;
			double lowest_value = 0;

			// Interval, point width and the start index come from the shared candle_info, so this
			// pane stays aligned with the main candle pane of the same group.
			candle_info renderd_para = candle_instance.get_instance().get_candle_info(m_group_manager_id);
			//绑定当前图象绘图的间隔和宽度
			rsi6_data.stick_interval = rsi12_data.stick_interval = rsi24_data.stick_interval = renderd_para.interval_width;
			rsi6_data.stick_width = rsi12_data.stick_width = rsi24_data.stick_width = renderd_para.point_width;

			parent_canvas.axis_x.stick_interval = renderd_para.interval_width;
			parent_canvas.axis_x.stick_width = renderd_para.point_width;
			// 网格线要和x坐标的一致
			parent_canvas.grid_lines.stick_interval = renderd_para.interval_width;
			parent_canvas.grid_lines.stick_width = renderd_para.point_width;
			// Sentinel date that comes back to the caller when no visible time has a cached
			// result.
			DateTime last_time = new DateTime(1, 1, 1);// 永远不可能有
			{
				int visibleCount = visible_count();
				// Walks from m_plot_start_index across visible_count() slots and stops early at
				// the end of sorted_time; with a start of 100, 50 visible slots and 120 times, it
				// draws indexes 100 to 119.
				for (int i = renderd_para.m_plot_start_index; i < renderd_para.m_plot_start_index + visibleCount; i++)
				{
					if (i > (sorted_time.Count - 1))
						break;
					var item_inner = sorted_time[i];

					if (rsi_dic.ContainsKey(item_inner))
					{
						last_time = item_inner;

						// Keeps the time just before the last drawn one. For index 0 it uses index
						// 0 again, so the previous time equals the current time.
						last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];

						rsi_item_data item = rsi_dic[item_inner];
						rsi6_data.points.Add(new polyline_point(item.low_value, item_inner));
						rsi12_data.points.Add(new polyline_point(item.mid_value, item_inner));
						rsi24_data.points.Add(new polyline_point(item.high_value, item_inner));
					}
				}
			}
			//最高价最低价
			lowest_value = highest_value = 0;

			// Merges the highest and lowest of the three lines. A lowest of double.MaxValue is
			// taken as 0, and the range stays 0 to 0 when no line has points.
			if ((rsi6_data.points.Count > 0) )
			{
				highest_value = rsi6_data.highest;
				lowest_value = rsi6_data.lowest;
				if (lowest_value == double.MaxValue) lowest_value = 0;
			}
			if ((rsi12_data.points.Count > 0))
			{
				highest_value = Math.Max(rsi12_data.highest, highest_value);
				var low = rsi12_data.lowest;
				if (low == double.MaxValue) low = 0;
				lowest_value = Math.Min(low, lowest_value);
			}
			if ((rsi24_data.points.Count > 0))
			{
				highest_value = Math.Max(rsi24_data.highest, highest_value);
				var low = rsi24_data.lowest;
				if (low == double.MaxValue) low = 0;
				lowest_value = Math.Min(low, lowest_value);
			}

			uint y_ratios = get_y_ratios();

			parent_canvas.axis_y.base_value = 0;
			// Adds margins around the data, 10% below and 10% above; lines between 20 and 80 give
			// a range of 18 to 88.
			parent_canvas.axis_y.set_single_range(lowest_value * 0.9, highest_value * 1.1);

			parent_canvas.axis_ya.base_value = 0;
			parent_canvas.axis_ya.set_single_range(lowest_value * 0.9, highest_value * 1.1);
			//x_ratios
			parent_canvas.axes.x_ratios = Misc.average_layout(8);
			parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);

			parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);
			parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

			// Takes the pens from the list_series entries at the same positions, so the drawn
			// colors follow whatever those entries hold.
			rsi6_series.series_pen = list_series[0].series_pen;
			rsi12_series.series_pen = list_series[1].series_pen;
			rsi24_series.series_pen = list_series[2].series_pen;


			// 需要重建Axis的缓存集合
			parent_canvas.axis_x.clear();


			rsi6_series.series_data = rsi6_data;

			rsi12_series.series_data = rsi12_data;

			rsi24_series.series_data = rsi24_data;

			return last_time;
		}
		public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
		{
			// The title is filled only when both the selected time and the time before it are in
			// the cache; otherwise the title bar is left as it was.
			if (rsi_dic.Any())
			{
				DateTime key = select_time;// key为选中时间
				rsi_item_data item = null;
				double ask_price = 0;    // 最高
				double bid_price = 0;
				double open_interest = 0;
				if (rsi_dic.TryGetValue(key, out item))// 获取指定键的值
				{
					if (rsi_dic.TryGetValue(select_before_date, out item))
					{
						ask_price = rsi_dic[key].high_value;
						bid_price = rsi_dic[key].mid_value;
						open_interest = rsi_dic[key].low_value;

						double pre_ask = rsi_dic[select_before_date].high_value;
						SeriesMark ask_mark_type = SeriesMark.None;
						// A mark goes up or down when the value is higher or lower than the
						// previous time's value, and stays None when the two are equal or either
						// one is NaN.
						if (ask_price > pre_ask)
							ask_mark_type = SeriesMark.SmUp;
						else if (ask_price < pre_ask)
							ask_mark_type = SeriesMark.SmDown;

						double pre_bid = rsi_dic[select_before_date].mid_value;
						SeriesMark bid_mark_type = SeriesMark.None;
						if (bid_price > pre_bid)
							bid_mark_type = SeriesMark.SmUp;
						else if (bid_price < pre_bid)
							bid_mark_type = SeriesMark.SmDown;

						double pre_last = rsi_dic[select_before_date].low_value;
						SeriesMark open_interest_mark_type = SeriesMark.None;
						if (open_interest > pre_last)
							open_interest_mark_type = SeriesMark.SmUp;
						else if (open_interest < pre_last)
							open_interest_mark_type = SeriesMark.SmDown;


						List<summary_value> summary = new List<summary_value>();
						// The heading lists the three periods, for example "RSI(6,12,24)" with the
						// defaults; each value line below is added only while its series is shown,
						// and NaN prints as 0.00.
						summary.Add(new summary_value("RSI(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")", "Brush.SecurityName", SeriesMark.None));
						if (list_series[0].is_show)
							summary.Add(new summary_value("RSI" + list_param[0] + " " + (double.IsNaN(open_interest) ? "0.00" : open_interest.ToString("F2")), "boll.lower", open_interest_mark_type, rsi6_series.series_pen.Brush.ToString()));
						if (list_series[1].is_show)
							summary.Add(new summary_value("RSI" + list_param[1] + " " + (double.IsNaN(bid_price) ? "0.00" : bid_price.ToString("F2")), "boll.mid", bid_mark_type, rsi12_series.series_pen.Brush.ToString()));
						if (list_series[2].is_show)
							summary.Add(new summary_value("RSI" + list_param[2] + " " + (double.IsNaN(ask_price) ? "0.00" : ask_price.ToString("F2")), "boll.upper", ask_mark_type, rsi24_series.series_pen.Brush.ToString()));
						
						// The pack's runtime type is passed so the widget can tell which pack
						// filled the title.
						parent_chart_Widget.FillTitleBarContent(summary, GetType());
					}
				}
			}
		}


		// 返回当前位置上数据的摘要信息		
		public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
		{
			// 判断数据集合中是否有该位置的数据
			if (rsi_dic.ContainsKey(date_time) && rsi_dic.ContainsKey(before_time))
			{
				List<KeyValuePair<string, summary_value>> summary = new List<KeyValuePair<string, summary_value>>();
				double open_interest = rsi_dic[date_time].low_value;
				double pre_last = rsi_dic[before_time].low_value;
				SeriesMark open_interest_mark_type = SeriesMark.None;
				if (open_interest > pre_last)
					open_interest_mark_type = SeriesMark.SmUp;
				else if (open_interest < pre_last)
					open_interest_mark_type = SeriesMark.SmDown;

				double bid_price = rsi_dic[date_time].mid_value;
				double pre_bid = rsi_dic[before_time].mid_value;
				SeriesMark bid_mark_type = SeriesMark.None;
				if (bid_price > pre_bid)
					bid_mark_type = SeriesMark.SmUp;
				else if (bid_price < pre_bid)
					bid_mark_type = SeriesMark.SmDown;

				double ask_price = rsi_dic[date_time].high_value;
				double pre_ask = rsi_dic[before_time].high_value;
				SeriesMark ask_mark_type = SeriesMark.None;
				if (ask_price > pre_ask)
					ask_mark_type = SeriesMark.SmUp;
				else if (ask_price < pre_ask)
					ask_mark_type = SeriesMark.SmDown;

				// The heading pair has an empty value string; the value lines put the label in the
				// key and the formatted number in the summary_value.
				summary.Add(new KeyValuePair<string, summary_value>("RSI(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")", new summary_value("", "Brush.SecurityName", SeriesMark.None)));
				if (list_series[0].is_show)
					summary.Add(new KeyValuePair<string, summary_value>("RSI" + list_param[0] + " ", new summary_value(double.IsNaN(rsi_dic[date_time].low_value) ? "0.00" : rsi_dic[date_time].low_value.ToString("F2"), "boll.lower", open_interest_mark_type, rsi6_series.series_pen.Brush.ToString())));
				if (list_series[1].is_show)
					summary.Add(new KeyValuePair<string, summary_value>("RSI" + list_param[1] + " ", new summary_value(double.IsNaN(rsi_dic[date_time].mid_value) ? "0.00" : rsi_dic[date_time].mid_value.ToString("F2"), "boll.mid", bid_mark_type, rsi12_series.series_pen.Brush.ToString())));
				if (list_series[2].is_show)
					summary.Add(new KeyValuePair<string, summary_value>("RSI" + list_param[2] + " ", new summary_value(double.IsNaN(rsi_dic[date_time].high_value) ? "0.00" : rsi_dic[date_time].high_value.ToString("F2"), "boll.upper", ask_mark_type, rsi24_series.series_pen.Brush.ToString())));

				return summary;
			}
			// An empty list means no summary when either time is missing from the cache.
			return new List<KeyValuePair<string, summary_value>>();
		}

		public override void move_to_first_point(bool is_first)
		{
			// The first-period line is the reference series for the move.
			move_to_first_point(is_first, rsi6_series);
		}
		// 参数区 
		public override List<int> get_default_param()
		{
			// Default periods, in list_param order.
			return new List<int>() { 6, 12, 24, };
		}
		public override List<int> get_default_show()
		{
			return new List<int>() { 1, 1, 1, };
		}
		public override List<string> get_default_color()
		{
			return new List<string>() { "7", "5", "6" };
		}
		public override List<KeyValuePair<int, int>> get_list_min_max()
		{
			return list_min_max;
		}

		public override List<string> get_left_param_name()
		{
			return new List<string>() { "移动平均周期", "移动平均周期", "移动平均周期" };
		}

		/// <summary>
		/// Inclusive bounds for each period, checked by is_param_correct.
		/// </summary>
		List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(2, 200), new KeyValuePair<int, int>(2, 200), new KeyValuePair<int, int>(2, 200) };
		/// <summary>
		/// Cache of the last ReCalculateDicData call, keyed and sorted by time.
		/// </summary>
		SortedDictionary<DateTime, rsi_item_data> rsi_dic = new SortedDictionary<DateTime, rsi_item_data>();
		polyline_series rsi6_series = new polyline_series();
		polyline_series rsi12_series = new polyline_series();
		polyline_series rsi24_series = new polyline_series();
		/// <summary>
		/// Close is the only field requested as input.
		/// </summary>
		readonly List<Field> request_fields = new List<Field>() { QuoteFields.close };
		public override bool is_param_correct(List<int> load_list_param)
		{
			// Accepts exactly three periods, each within its min/max pair: {6,12,24} passes, while
			// {1,12,24} and any list of two periods fail.
			if (load_list_param.Count == 3)
			{
				if ((load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
						&& (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
						&& (load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value))
					return true;
			}
			return false;
		}
	}
}
