/*
 * Builds a volume sub-chart with one volume column per bar and up to three moving-average lines of
 * that volume, plus the title-bar summary for the bar under the cursor. ReCalculateDicData caches
 * each bar's volume, open and close in kdj_dic. UpdateSeriseFromMainSeriesStep2 fills three
 * moving-average lists from the same source dictionary. GetSeriesData then copies the visible
 * window of both caches into series data and rescales the y axis. The summary methods read the
 * same caches, so they show nothing until the caches are filled. Lookups into the moving-average
 * lists use binary search by time, so those lists must stay in ascending time order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.Sdk.Misc;
using System.Windows.Controls;
using System.Windows;

using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
	public class CandleTASVolumePack : CandleBasePack
	{
		public override List<QuoteField> get_need_request_data_ids()
		{ 
			return this.request_fields;
		}

		/// <summary>
		/// Only close is requested here, although ReCalculateDicData and calculate_mavol_data also
		/// read QZXCJL and open from the dictionary they are given.
		/// </summary>
		private readonly List<QuoteField> request_fields = new List<QuoteField>(new QuoteField[] { QuoteFields.close });

		public override string pack_name
		{
			get
			{
				return "TAS成交量";
			}
			set
			{
			}
		}
		public override string display_name
		{
			get
			{
				return "TAS成交量";
			}
			set
			{
			}
		}

		private column_series candle_volume_series = new column_series();

		public List<polyline_series> mavol_series_list = new List<polyline_series>();

		private List<polyline_series_data> mavol_series_data_list = new List<polyline_series_data>();

		/// <summary>
		/// One list per moving-average line, at the same index as mavol_series_list and
		/// mavol_series_data_list. Each list is in ascending time order so BinarySearch with
		/// mavol_data_compare can find a bar.
		/// </summary>
		private List<List<MavolData>> dic_mavol_list = new List<List<MavolData>>();

		/// <summary>
		/// Per-bar cache keyed by bar time, reusing the k/d/j slots: k_value holds the volume,
		/// d_value the close and j_value the open.
		/// </summary>
		private readonly SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

		/// <summary>
		/// Allowed range for each of the three moving-average periods, the same 0 to 999 range that
		/// is_param_correct enforces.
		/// </summary>
		private readonly List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>
		{
			new KeyValuePair<int, int> (0, 999),
			new KeyValuePair<int, int> (0, 999),
			new KeyValuePair<int, int> (0, 999)
		};

		public column_series gets_candle_volume_series { get { return candle_volume_series; } }

		/// <summary>
		/// The order of list_series is fixed here: MA1, MA2 and MA3 at indexes 0 to 2, then the
		/// volume column. summary_from_position and make_mavol_volume_unit read list_series[0..2]
		/// as the three lines.
		/// </summary>
		public CandleTASVolumePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi, 0)
		{
			this.parent_chart_navi = chart_navi;
			this.parent_canvas.axis_y.show_unit = true;
			this.parent_canvas.axis_ya.show_unit = true;
			parent_canvas.add_series(candle_volume_series, true);
			parent_canvas.axis_x.family = chart_family.STOCK;
			candle_volume_series.family = chart_family.STOCK;
			parent_canvas.grid_lines.family = chart_family.STOCK;
			candle_volume_series.name = "虚拟成交量";
			this.m_group_manager_id = group_manager_id;
			_is_main_serise_in_group = is_main_series_in_group;
			for (int i = 0; i < 3; i++)
			{
				polyline_series tmp_line_series = new polyline_series();
				if (i == 0)
				{
					tmp_line_series.series_pen = Theme.Pens.MakePen(BrushKeys.Gray8, tmp_line_series._line_width);
					tmp_line_series.name = "MA1";
				}
				else if (i == 1)
				{
					tmp_line_series.series_pen = Theme.Pens.MakePen(BrushKeys.DataUnchanged, tmp_line_series._line_width);
					tmp_line_series.name = "MA2";
				}
				else
				{
					tmp_line_series.series_pen = Theme.Pens.MakePen(BrushKeys.Pink6, tmp_line_series._line_width);
					tmp_line_series.name = "MA3";
					// The third line starts hidden, which matches get_default_show listing only
					// two entries.
					tmp_line_series.is_show = false;
				}
				this.list_series.Add(tmp_line_series);
				mavol_series_list.Add(tmp_line_series);
				mavol_series_data_list.Add(new polyline_series_data());
				dic_mavol_list.Add(new List<MavolData>());
			}
			this.list_series.Add(candle_volume_series);
			foreach (polyline_series series in mavol_series_list)
			{
				parent_canvas.add_series(series,false);
				series.family = chart_family.STOCK;
			}

			// A resize requested through IsNeedReSize is redrawn only once the canvas is visible.
			// Clearing the flag afterwards stops later size changes from redrawing again.
			this.parent_canvas.SizeChanged += (sender, e) =>
			{
				if (this.IsNeedReSize && this.parent_canvas.IsVisible)
				{
					this.UpdateSeriseFromMainSeries(this.Security, false, true);
					this.IsNeedReSize = false;
				}
			};

			list_check = new List<int>() { 1, 1, 0, 1 };
		}

		public override int get_cache_count()
		{
			return this.kdj_dic.Count;
		}

		public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
		{
			// Rebuilt from scratch each time, so bars missing from dic are dropped rather than
			// kept from an earlier call.
			this.kdj_dic.Clear();
			for (int i = 0; i < sorted_time.Count; i++)
			{
				DateTime item = sorted_time[i];
				if (dic.ContainsKey(item))
				{
					Dictionary<Field, FieldValue> d = dic[item];
					// The indexer throws if a bar lacks QZXCJL, open or close, which ends the
					// whole rebuild partway.
					var volume = d[QuoteFields.QZXCJL].ValueAsDouble();
					var dopen = d[QuoteFields.open].ValueAsDouble();
					var close = d[QuoteFields.close].ValueAsDouble();
					kdj_item_data kdj_item_data = new kdj_item_data()
					{
						k_value = volume,
						d_value = close,
						j_value = dopen
					};
					this.kdj_dic[item] = kdj_item_data;
				}
			}
			return;
		}

		public override List<DateTime> GetListDateTime()
		{
			return kdj_dic.Keys.ToList();
		}

		/// <summary>
		/// Plots visible_count bars starting at m_plot_start_index. It returns the last plotted
		/// time, or DateTime(1,1,1) if none was plotted, and reports the bar before that one
		/// through last_time_before.
		/// </summary>
		public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
		{
			column_series_data column_Series_Data = new column_series_data();
			candle_info info = candle_instance.get_instance().get_candle_info(this.m_group_manager_id);
			column_Series_Data.stick_interval = info.interval_width;
			column_Series_Data.stick_width = info.point_width;
			parent_canvas.axis_x.stick_interval = info.interval_width;
			parent_canvas.axis_x.stick_width = info.point_width;
			parent_canvas.grid_lines.stick_interval = info.interval_width;
			parent_canvas.grid_lines.stick_width = info.point_width;
			DateTime cur_last_time = new DateTime(1, 1, 1);
			double max_value = 0;

			foreach (polyline_series_data tmp_data in mavol_series_data_list)
			{
				tmp_data.points.Clear();
				tmp_data.stick_interval = info.interval_width;
				tmp_data.stick_width = info.point_width;
			}

			int count = this.visible_count(true);
			DateTime local_time = Sdk.NewProtocol.DataCenter.ServerTimeV2.Date;
			bool is_today = false;
			// The newest bar decides whether the volume estimate further down can be taken.
			if (sorted_time.Count > 0)
			{
				is_today = (sorted_time[sorted_time.Count - 1].Date == local_time);
			}

			this.candle_volume_series.is_draw_vr_volume = ( this.Security.Market.IsOneOfShanghaiShenzhenStockA() || 
				this.Security.Market.IsOneOf(Markets. ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.JalsavanTreeIndustry));
			for (int index = info.m_plot_start_index; index < info.m_plot_start_index + count; index++)
			{
				// Stops at the end of sorted_time. A negative start index plots nothing at all,
				// because the loop breaks on its first pass.
				if (index > sorted_time.Count - 1 || index < 0) break;
				DateTime date_time = sorted_time[index];
				cur_last_time = date_time;
				// For the first bar (index 0) the previous bar is taken to be itself.
				last_time_before = sorted_time[index - 1 >= 0 ? index - 1 : 0];

				if (kdj_dic.ContainsKey(date_time))
				{
					kdj_item_data temp = kdj_dic[date_time];
					column_Series_Data.points.Add(new column_point(0, temp.k_value, date_time, temp.j_value, temp.d_value, String.Empty));
					if (temp.k_value > max_value)
					{
						max_value = temp.k_value;
					}
				}
				foreach (polyline_series_data tmp_data in mavol_series_data_list)
				{
					// Looks up the cache list that sits at the same index as this series data.
					List<MavolData> list_Mavol_Data = dic_mavol_list[mavol_series_data_list.IndexOf(tmp_data)];
					MavolData tmp = new MavolData(date_time, 0);
					// The probe has volume 0 and matches only by time, so a bar missing from the
					// moving-average list (pos < 0) simply gets no line point.
					var pos = list_Mavol_Data.BinarySearch(tmp, new CandleTASVolumePack.mavol_data_compare());
					if(pos >= 0)
					{
						MavolData temp = list_Mavol_Data[pos];
						tmp_data.points.Add(new polyline_point( temp.volume, temp.time));
						if (temp.volume > max_value)
						{
							max_value = temp.volume;
						}
					}
				}
				// Applies only to the last bar overall, and only when it is a daily bar from today
				// on a market that draws the estimated volume.
				if (sorted_time.IndexOf(date_time) == sorted_time.Count - 1 && candle_volume_series.is_show
					&& candle_volume_series.is_draw_vr_volume && candle_volume_series.volume_candle_period == Periods.day && is_today)
				{
					// Scales the day's volume so far up to a whole session: 241 minutes over the
					// minutes elapsed, e.g. 1,000,000 shares after 60 minutes gives about
					// 4,016,667.
					double volume_estimate = kdj_dic[date_time].k_value * (241) / OS.minutes;
					if (volume_estimate > max_value)
					{
						max_value = volume_estimate;
					}
				}
			}
			
			// A 10% headroom above the tallest column, line or estimate: a peak of 2,000,000 gives
			// a range of 0 to 2,200,000. With no data the range is 0 to 0.
			var ratio_range = max_value * 1.1f;
			this.parent_canvas.axis_y.base_value = 0;
			this.parent_canvas.axis_y.set_single_range(0, ratio_range);
			this.parent_canvas.axis_ya.base_value = 0;
			this.parent_canvas.axis_ya.set_single_range(0, ratio_range);
			if (!Security.IsNullOrBad(this._security))
			{
				// Labels are scaled by shares per trading unit, the same divisor the title summary
				// uses.
				this.parent_canvas.axis_y.unit_scale = this._security.Market.Info.ShareCountPerUnit;
				this.parent_canvas.axis_ya.unit_scale = this._security.Market.Info.ShareCountPerUnit;
			}

			uint num = get_y_ratios();
			//7分割线
			this.parent_canvas.axes.x_ratios = Misc.average_layout(8);
			this.parent_canvas.axes.y_ratios = Misc.average_layout(num);
			this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(num);

			this.parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
			
			// The x axis is cleared before new series data is attached, so no stale labels remain
			// from the previous window.
			this.parent_canvas.axis_x.clear();
			candle_volume_series.series_data = column_Series_Data;
			foreach (polyline_series series in mavol_series_list)
			{
				series.series_data = mavol_series_data_list[mavol_series_list.IndexOf(series)];
			}

			return cur_last_time;
		}

		/// <summary>
		/// Each moving-average line is computed only if list_param has a period for it. Lines
		/// without a period keep their previous cache.
		/// </summary>
		public override void UpdateSeriseFromMainSeriesStep2(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
		{
			if (list_param.Count > 0)
			{
				calculate_mavol_data(sorted_time, list_param[0], 0, dic);
			}
			if (list_param.Count > 1)
			{
				calculate_mavol_data(sorted_time, list_param[1], 1, dic);
			}

			if (list_param.Count > 2)
			{
				
				calculate_mavol_data(sorted_time, list_param[2], 2, dic);
			}
		}

		/// <summary>
		/// Collects the QZXCJL volume of every bar in list_time and averages it over count bars. It
		/// stores the j-th result with the j-th time, which keeps the list in the same ascending
		/// order as list_time.
		/// </summary>
		public void calculate_mavol_data(List<DateTime> list_time, int count, int index, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
		{
			// The list is cleared first. If any bar lacks the volume field, the exception is
			// caught and the list stays empty, so that line shows "--" and no points.
			try
			{
				dic_mavol_list[index].Clear();
				List<double> ma5_value = new List<double>();
				for (int i = 0; i < list_time.Count; i++)
				{
					var volume = dic[list_time[i]][QuoteFields.QZXCJL].ValueAsDouble();
					ma5_value.Add(volume);
				}

				List<double> results = formulas.moving_average(ma5_value, count);
				for (int j = 0; j < results.Count; j++)
				{
					dic_mavol_list[index].Add(new MavolData(list_time[j], results[j]));
				}
			}
			catch (Exception)
			{
			}
		}

		public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
		{
			// A time before year 1500, such as the DateTime(1,1,1) that GetSeriesData returns when
			// nothing is plotted, clears the title bar instead.
			if (select_time.Year < 1500)
			{
				this.parent_chart_Widget.FillTitleBarContent(null, typeof(int));
				return;
			}
			if (kdj_dic.Any())
			{
				DateTime datetime = select_time;
				kdj_item_data kdj_item_data = null;
				if (kdj_dic.TryGetValue(datetime, out kdj_item_data))
				{
					summary_value volume_series = make_volume_unit(datetime, select_before_date, kdj_dic);
					List<string> tips_list = new List<string>();
					if (volume_series != null)
					{
						tips_list.Add(volume_series.string_value);
					}
					// The rest runs only for v4 styles or quotation chart groups, and never for
					// v5.
					if (!(this.parent_chart_Widget.chart_style_type == ChartGroupType.v4 || this.parent_chart_Widget.is_quotation_chart_group) ||
						this.parent_chart_Widget.chart_style_type == ChartGroupType.v5)
					{
						return;
					}
					List<KeyValuePair<string, summary_value>> summary_from_position = this.summary_from_position(datetime, select_before_date);
					// Pushes the same summary to every chart in the grid that hosts a pack of this
					// type.
					foreach (var item in this.parent_chart_Widget.chart_grid.Children)
					{
						if (item is ChartWidget && (item as ChartWidget).series_pack is CandleTASVolumePack)
						{
							this.parent_chart_Widget.update_chart_Widget_ui((item as ChartWidget), summary_from_position);
						}
					}
				}
			}
		}

		public override void ClearReDraw()
		{
			if (candle_volume_series.series_data != null)
			{
				candle_volume_series.series_data = null;
			}
			base.ClearReDraw();
			if (dic_mavol_list != null)
			{
				foreach (var list in dic_mavol_list)
				{
					list.Clear();
				}
			}
			foreach (polyline_series series in mavol_series_list)
			{
				series.series_data = null;
			}
		}

		/// <summary>
		/// Returns an empty list unless both the cursor bar and the previous bar are cached,
		/// because make_volume_unit indexes kdj_dic with both times.
		/// </summary>
		public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, DateTime before_time)
		{
			List<KeyValuePair<string, summary_value>> list_string = new List<KeyValuePair<string, summary_value>>();
			if (kdj_dic.ContainsKey(cur_mouse_x_date_time) && kdj_dic.ContainsKey(before_time))
			{
				list_string.Add(new KeyValuePair<string, summary_value>("TAS成交量", new summary_value("", BrushKeys.Gray8, SeriesMark.Empty)));

				list_string.Add(new KeyValuePair<string, summary_value>(
					"总量:", make_volume_unit(cur_mouse_x_date_time, before_time, kdj_dic)));

				// Each moving-average entry is labelled with its period from list_param and
				// appears only while its line is shown.
				if (this.list_series[0].is_show)
				{
					list_string.Add(new KeyValuePair<string, summary_value>("MA" + list_param[0].ToString() + ":", make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list, 0)));
				}
				if (this.list_series[1].is_show)
				{
					list_string.Add(new KeyValuePair<string, summary_value>("MA" + list_param[1].ToString() + ":", make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list, 1)));
				}
				if (this.list_series[2].is_show)
				{
					list_string.Add(new KeyValuePair<string, summary_value>("MA" + list_param[2].ToString() + ":", make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list,2)));
				}

				// Adds an adjustment note when volume is adjusted and the status is anything but
				// before_slipt_share.
				if (right_opt.IsVolumeExclude && right_opt.Status != RightStatus.before_slipt_share)
				{
					list_string.Add(new KeyValuePair<string, summary_value>("TAS成交量已复权", new summary_value(" ", BrushKeys.Gray8, SeriesMark.Empty)));
				}
				return list_string;
			}
			return new List<KeyValuePair<string, summary_value>>();
		}

		/// <summary>
		/// Turns the bar's volume into trading units, dividing by 100 when the market has no unit
		/// info. It uses Chinese magnitude suffixes: 2,500,000 units becomes "250.00万" and
		/// 350,000,000 becomes "3.50亿".
		/// </summary>
		private summary_value make_volume_unit(DateTime datetime, DateTime before_time, SortedDictionary<DateTime, kdj_item_data> kdj_dic)
		{
			kdj_item_data KdjItem = kdj_dic[datetime];
			double num = 100;
			if (this._security.Market.Info != null)
			{
				num = this._security.Market.Info.ShareCountPerUnit;
			}
			double volume = KdjItem.k_value / num;
			summary_value summary_value = new summary_value("", BrushKeys.DataRise, SeriesMark.Empty);
			if (KdjItem == null)
			{
				return summary_value;
			}
			if (double.IsNaN(volume))
			{
				summary_value.string_value = string.Empty;
			}
			else if (volume >= 1000000000000d)
			{
				summary_value.string_value = ((volume / 1000000000000d).ToString("F2") + "万亿");
			}
			else if (volume >= 100000000 && volume < 1000000000000d)
			{
				summary_value.string_value = ((volume / 100000000.0).ToString("F2") + "亿");
			}
			else if (volume >= 10000 && volume < 100000000)
			{
				summary_value.string_value = ((volume / 10000.0).ToString("F2") + "万");
			}
			else
			{
				summary_value.string_value = volume.ToString("F2");
			}

			// The colour comes from open versus close: within 0.00001 of each other or open below
			// close gives DataRise, and open above close gives DataFall.
			if (!double.IsNaN(KdjItem.j_value) && !double.IsNaN(KdjItem.d_value))
			{
				if (KdjItem.j_value - KdjItem.d_value < 0.00001 && KdjItem.j_value - KdjItem.d_value > -0.00001)
				{
					summary_value.foreground_resource_key = BrushKeys.DataRise;
				}
				else if (KdjItem.j_value > KdjItem.d_value)
				{
					summary_value.foreground_resource_key = BrushKeys.DataFall;
				}
				else
				{
					summary_value.foreground_resource_key = BrushKeys.DataRise;
				}
			}
			// The mark compares raw volume with the previous bar's volume: higher is Increase,
			// lower is Decrease, equal stays Empty.
			var cur_value = kdj_dic[datetime].k_value;
			var before_value = kdj_dic[before_time].k_value;
			SeriesMark diff_current_index = SeriesMark.Empty;
			if (cur_value > before_value)
			{
				diff_current_index = SeriesMark.Increase;
			}
			else if (cur_value < before_value)
			{
				diff_current_index = SeriesMark.Decrease;
			}
			summary_value.show_mark = diff_current_index;
			return summary_value;
		}

		/// <summary>
		/// Formats one moving-average value the same way as make_volume_unit. It returns "--" when
		/// the cache does not hold exactly three lists, the index is out of range, the list is
		/// empty or the bar time is not found.
		/// </summary>
		private summary_value make_mavol_volume_unit(DateTime datetime, DateTime before_time, List<List<MavolData>> dic_mavol_list, int index)
		{
			double volume = 0;
			
			if (dic_mavol_list.Count != 3 || index >= dic_mavol_list.Count)
			{
				return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.Empty);
			}

			var list_Mavol_Data = this.dic_mavol_list[index];
			MavolData tmp = new MavolData(datetime, 0);
			if (list_Mavol_Data.Count <= 0)
			{
				return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.Empty);
			}
			var pos = list_Mavol_Data.BinarySearch(tmp, new CandleTASVolumePack.mavol_data_compare());
			if (pos >= list_Mavol_Data.Count || pos < 0)
			{
				return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.Empty);
			}
			MavolData data = list_Mavol_Data[pos];
			if (data == null)
			{
				return new summary_value("", BrushKeys.DataUnchanged, SeriesMark.Empty); ;
			}
			volume = data.volume;
			double money = 0;
			// Without a valid security or unit info, money stays 0 and is shown as "0.00".
			if (!Security.IsNullOrBad(this._security) && this._security.Market.Info != null)
			{
				money = volume /(double)this._security.Market.Info.ShareCountPerUnit;
			}
			summary_value summary_value = new summary_value("", BrushKeys.DataRise, SeriesMark.Empty);
			if (double.IsNaN(money))
			{
				summary_value.string_value = "--";
			}
			else if (money >= 1000000000000d)
			{
				summary_value.string_value = ((money / 1000000000000d).ToString("F2") + "万亿");
			}
			else if (money >= 100000000 && money < 1000000000000d)
			{
				summary_value.string_value = ((money / 100000000.0).ToString("F2") + "亿");
			}
			else if (money >= 10000 && money < 100000000)
			{
				summary_value.string_value = ((money / 10000.0).ToString("F2") + "万");
			}
			else
			{
				summary_value.string_value = money.ToString("F2");
			}

			// The text colour follows the palette index chosen for that line. diy_color_str
			// carries the brush's string form alongside the key.
			string key = IndexedPalette.IndexToBrushKey(this.list_series[index].ColorIndex);
			if (index == 0)
			{
				summary_value.foreground_resource_key = key;
			}
			else if (index == 1)
			{
				summary_value.foreground_resource_key = key;
			}
			else
			{
				summary_value.foreground_resource_key = key;
			}
			summary_value.diy_color_str = Theme.Brushes[key].ToString();

			// The trend mark compares unscaled averages. If the previous bar is not in the list,
			// the value is returned with no mark.
			tmp = new MavolData(before_time, 0);
			pos = list_Mavol_Data.BinarySearch(tmp, new CandleTASVolumePack.mavol_data_compare());
			if (pos >= list_Mavol_Data.Count || pos < 0)
			{
				return summary_value;
			}
			data = list_Mavol_Data[pos];
			if (data == null)
			{
				return summary_value;
			}
			var before_money = data.volume;
			SeriesMark series_mark = SeriesMark.Empty;
			if (volume > before_money)
			{
				series_mark = SeriesMark.Increase;
			}
			else if (volume < before_money)
			{
				series_mark = SeriesMark.Decrease;
			}
			summary_value.show_mark = series_mark;
			return summary_value;
		}

		/// <summary>
		/// Drops both the bar cache and the moving-average caches but leaves the attached series
		/// data, unlike ClearReDraw, which drops the series data and the averages but keeps
		/// kdj_dic.
		/// </summary>
		public override void ClearDataCache()
		{
			this.kdj_dic.Clear();
			foreach (var item in dic_mavol_list)
			{
				item.Clear();
			}
		}

		public override void move_to_first_point(bool is_first)
		{
		}

		/// <summary>
		/// Orders MavolData by time ticks only, ignoring volume, which lets a probe with volume 0
		/// find an entry at the same time.
		/// </summary>
		public class mavol_data_compare : IComparer<MavolData>
		{
			public virtual int Compare(MavolData x, MavolData y)
			{
				var cmpvalue1 = x.time.Ticks;
				var cmpvalue2 = y.time.Ticks;
				if (cmpvalue1 > cmpvalue2)
				{
					return 1;
				}
				else if (cmpvalue1 < cmpvalue2)
				{
					return -1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Default periods for the three lines. Each falls inside list_min_max.
		/// </summary>
		public override List<int> get_default_param()
		{
			return new List<int> { 5, 10,20 };
		}

		public override List<int> get_default_show()
		{
			return new List<int> { 1, 1 };
		}

		public override List<string> get_default_color()
		{
			return new List<string> { "15", "7", "13" };
		}

		public override List<KeyValuePair<int, int>> get_list_min_max()
		{
			return this.list_min_max;
		}

		public override List<string> get_left_param_name()
		{
			List<string> list = new List<string>();
			for (int i = 0; i < 3; i ++)
			{
				list.Add("移动平均周期");
			}
			return list;
		}

		/// <summary>
		/// Accepts only exactly three periods, each from 0 to 999 inclusive. A list of any other
		/// length is rejected.
		/// </summary>
		public override bool is_param_correct(List<int> load_list_param)
		{
			if (load_list_param.Count == 3)
			{
				foreach (int value in load_list_param)
				{
					if ((value < 0) || (value > 999))
					{
						return false;
					}

				}
				return true;
			}

			return false;
		}

		public override void DoThemeColorChanged()
		{
			base.DoThemeColorChanged();
			candle_volume_series.DoThemeColorChanged();
		}
    }
}
