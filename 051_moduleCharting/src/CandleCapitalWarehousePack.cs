/*
 * Turns candle close prices into a per-bar 资金仓位 score drawn as columns in a chart panel.
 * ReCalculateDicData reads the close of each time in order, passes the closes to
 * CapitalWarehouseAlgorithm and stores one score per time in kdj_dic. GetSeriesData then turns
 * only the visible window of that dictionary into column points and sets the y-axis range from
 * them. UpdateTitleData and summary_from_position read the same dictionary to show the score at a
 * selected bar, marked up or down against an earlier bar. Drawing and title lookups find no scores
 * until ReCalculateDicData has filled kdj_dic, and ClearDataCache empties it.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Weldalio.Core;
namespace Module.Charting
{
	public class CandleCapitalWarehousePack : CandleBasePack
	{
		/// <summary>
		/// Only the close is requested, and ReCalculateDicData reads no other field from a quote
		/// entry.
		/// </summary>
		readonly List<Weldalio.Sdk.Field> request_fields = new List<Weldalio.Sdk.Field>() { QuoteFields.close };

		private column_series CapitalWarehouseSeries = new column_series()
		{
			IsDrawCapitalWareHouseColumn = true
		};

		private column_series_data CapitalWarehouseSeriesData = new column_series_data();

		// 保存组合数据的字典
		private SortedDictionary<DateTime, CapitalWarehouseItemData> kdj_dic = new SortedDictionary<DateTime, CapitalWarehouseItemData>();

		// 默认参数范围设置
		private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>
		{
			new KeyValuePair<int,int>(1,300),
			new KeyValuePair<int,int>(1,300),
		};

		#region 构造函数和相关属性方法
		public CandleCapitalWarehousePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
			: base(chart_navi)
		{
			this.parent_chart_navi = chart_navi;
			this.parent_canvas.add_series(CapitalWarehouseSeries, true);

			CapitalWarehouseSeries.name = "CapitalWarehouse";

			this.list_series.Add(CapitalWarehouseSeries);

			this.parent_canvas.axis_x.family = chart_family.candle;
			this.parent_canvas.grid_lines.family = chart_family.candle;
			CapitalWarehouseSeries.family = chart_family.candle;

			this.m_group_manager_id = group_manager_id;
			this._is_main_serise_in_group = is_main_series_in_group;
			// Redraws on resize only while the canvas is visible, so a hidden panel does no
			// drawing work when its size changes.
			this.parent_canvas.SizeChanged += delegate (object sender, System.Windows.SizeChangedEventArgs e)
			{
				// 只有可见时才执行绘制
				if (this.parent_canvas.IsVisible == true)
				{
					base.UpdateSeriseFromMainSeries();
				}
			};
		}

		public override List<Field> get_need_request_data_ids()
		{
			return this.request_fields;
		}
		public override string pack_name
		{
			get { return "资金仓位"; }
		}

		public override string display_name
		{
			get { return "资金仓位"; }
		}

		#endregion 构造函数和相关属性方法
		public override void ClearReDraw()
		{
			// Only the drawn columns are dropped here; the scores in kdj_dic stay until
			// ClearDataCache runs.
			CapitalWarehouseSeries.series_data = null;
			base.ClearReDraw();
		}

		public override void ClearDataCache()
		{
			if (this.kdj_dic != null) this.kdj_dic.Clear();
		}

		public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
		{
			// 第一步 提取需要的数据
			List<double> closeData = new List<double>();

			for (int i = 0; i < sorted_time.Count; i++)
			{
				DateTime time = sorted_time[i];

				if (dic.ContainsKey(time))
				{
					// Throws KeyNotFoundException if the entry has no close value; times absent
					// from dic are skipped, not filled.
					double value = dic[time][QuoteFields.close].ValueAs<double>();
					closeData.Add(value);
				}
			}

			// 第二步 计算组合数据集合
			List<double> CapitalWarehouseData = GetCapitalWarehouseData(new AlgorithmData(closeData));

			// 第三步 完成数据的回填
			this.kdj_dic.Clear();
			// The i-th score goes to sorted_time[i], so scores sit on the right times only when
			// every listed time was found in dic.
			for (int i = 0; i < closeData.Count; i++)
			{
				DateTime time = sorted_time[i];

				CapitalWarehouseItemData data = new CapitalWarehouseItemData()
				{
					WarehouseValue = CapitalWarehouseData[i]
				};

				this.kdj_dic[time] = data;
			}
		}

		private List<double> GetCapitalWarehouseData(AlgorithmData data)
		{
			CapitalWarehouseAlgorithm alg = new CapitalWarehouseAlgorithm(data);
			return alg.GetCapitalWarehouseData();
		}
		/// <summary>
		/// Returns the last visible time that has a score, or DateTime.MinValue when none does, and
		/// leaves last_time_before at the time before the last bar visited.
		/// </summary>
		public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
		{
			double all_data_max = double.MinValue;
			double all_data_min = double.MaxValue;

			// 设置这个数据，并且设置柱子大小
			candle_info info = candle_instance.get_instance().get_candle_info(this.m_group_manager_id);
			this.CapitalWarehouseSeriesData = new column_series_data
			{
				stick_interval = info.interval_width,
				stick_width = info.point_width,
			};

			// 这个也是控制选中的K线序号值，这里只要是选中的K线时间
			DateTime last_time = new DateTime(1, 1, 1);
			bool is_any = false; // 是否有数据

			// TIP:这里获取的是主图可视范围的K线数
			int visible_candle_count = this.visible_count();

			// 遍历K线可视区内的时间
			int i = 0;
			// Walks visible_count bars starting at the candle info's plot start index, stopping
			// early when the window runs past the last time.
			for (int k = info.m_plot_start_index; k < info.m_plot_start_index + visible_candle_count; k++)
			{
				if (k > sorted_time.Count - 1) break;
				DateTime dt = sorted_time[k];
				// At k = 0 there is no earlier bar, so the first time is used as the previous one.
				last_time_before = sorted_time[k - 1 >= 0 ? k - 1 : 0];
				if (this.kdj_dic.ContainsKey(dt))
				{
					column_point point;
					CapitalWarehouseItemData data;
					last_time = dt;
					var time = this.kdj_dic[dt];
					data = time;
					point = new column_point(0, data.WarehouseValue, dt, "");
					// NaN scores still get a column, keeping one point per bar, but they are kept
					// out of the axis range below.
					this.CapitalWarehouseSeriesData.points.Add(point); // 添加柱子
					if (!data.WarehouseValue.Equals(double.NaN))
					{
						all_data_max = Math.Max(all_data_max, data.WarehouseValue); // 获取最大值
						all_data_min = Math.Min(all_data_min, data.WarehouseValue); // 获取最小值

						// 设置为真，对应下面的画图
						is_any = true;

						// A flat range is widened to 0..100, and later values only extend it:
						// scores 100, 100, 130 give 100/100, reset to 0..100, stay at 0..100, then
						// end at 0..130.
						if (all_data_max == all_data_min)
						{
							all_data_max = 100;
							all_data_min = 0;
						}
					}
				}

				i++;
			}

			this.CapitalWarehouseSeriesData.stick_interval = info.interval_width;
			this.CapitalWarehouseSeriesData.stick_width = info.point_width;

			this.parent_canvas.axis_x.stick_interval = info.interval_width;
			this.parent_canvas.axis_x.stick_width = info.point_width;

			this.parent_canvas.grid_lines.stick_interval = info.interval_width;
			this.parent_canvas.grid_lines.stick_width = info.point_width;
			uint y_ratios = 0;

			// 设置坐标.计算Y轴分割比例
			y_ratios = get_y_ratios();

			parent_canvas.axis_y.base_value = 0;
			parent_canvas.axis_ya.base_value = 0;


			// 设置X轴的条数
			parent_canvas.axes.x_ratios = Misc.average_layout(8);

			parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);

			// TIP:这里水平表格线需要动态设置，垂直表格线不需要动态设置
			parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);

			parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

			// When no visible score is a number, the y axes keep whatever range they had before.
			if (is_any)
			{
				// 设置明确的刻度范围
				this.parent_canvas.axis_y.set_single_range(all_data_min, all_data_max);
				this.parent_canvas.axis_ya.set_single_range(all_data_min, all_data_max);
			}
			this.parent_canvas.axis_x.clear();
			CapitalWarehouseSeries.series_data = CapitalWarehouseSeriesData;
			return last_time;
		}

		/// <summary>
		/// A new list of the score times, ascending because kdj_dic is a SortedDictionary.
		/// </summary>
		public override List<DateTime> GetListDateTime()
		{
			return kdj_dic.Keys.ToList();
		}
		// 刷新标题的数据
		public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
		{
			// 从视图向上找最近的组合窗口
			chart_group_Widget parent_group = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);

			// 日期和数据都是匹配的存在的话
			if (kdj_dic.Any())
			{
				// The title is only refreshed when both the selected bar and the bar before it
				// have scores; otherwise the title bar is left as it was.
				DateTime date_dt = select_time;
				CapitalWarehouseItemData data = null;
				double WarehouseValue = 0;

				// 这里获取的是当前K线上的值
				if (this.kdj_dic.TryGetValue(date_dt, out data) && this.kdj_dic.TryGetValue(select_before_date, out data))
				{
					WarehouseValue = this.kdj_dic[date_dt].WarehouseValue;
					var v1 = this.kdj_dic[select_before_date];

					Brush valueColor = QuickBrushes.DataSecurityName;
					SeriesMark mark = SeriesMark.None; // 空格用于补位


					// Compared with the earlier bar, 130 after 100 gives Up, 100 after 130 gives
					// Down, and equal or NaN values give None.
					if (WarehouseValue > v1.WarehouseValue) // 按照红涨绿跌
					{
						mark = SeriesMark.Up;
					}
					else if (WarehouseValue < v1.WarehouseValue)
					{
						mark = SeriesMark.Down;
					}
					else
					{
						mark = SeriesMark.None;
					}


					var summary_info = new List<summary_value>();

					summary_info.Add(new summary_value($"资金仓位", "Brush.SecurityName", SeriesMark.None, $""));

					if (this.list_series[0].is_show)
					{
						// Scores above 50 take the rise brush; 50 itself, lower scores and NaN
						// take the fall brush.
						if (WarehouseValue > 50)
						{
							valueColor = QuickBrushes.DataRise;
						}
						else
						{
							valueColor = QuickBrushes.DataFall;
						}

						// NaN shows as 0.00 and numbers show with two decimals, so 130 reads
						// 130.00.
						summary_info.Add(new summary_value($"{(double.IsNaN(WarehouseValue) ? "0.00" : WarehouseValue.ToString("F2"))}", "", mark, valueColor.ToString()));
					}

					// With the first series hidden, the title bar still gets the name entry but no
					// value.
					parent_group.FillTitleBarContent(summary_info, this.GetType());
				}
			}
		}

		/// <summary>
		/// Returns an empty list when either time lacks a score or the first series is hidden;
		/// otherwise a name entry followed by the value entry.
		/// </summary>
		public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
		{
			// 优先判断数据是否有，有就会正常显示
			if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
			{
				List<KeyValuePair<string, summary_value>> summary_info = new List<KeyValuePair<string, summary_value>>();

				if (this.list_series[0].is_show)
				{
					double WarehouseValue;
					double WarehouseValue_before;
					WarehouseValue = this.kdj_dic[date_time].WarehouseValue;
					WarehouseValue_before = this.kdj_dic[before_time].WarehouseValue;

					SeriesMark mark = SeriesMark.None; // 空格用于补位
					Brush valueColor = QuickBrushes.DataSecurityName;

					// A NaN on either side fails both tests, leaving the mark at None.
					if (WarehouseValue > WarehouseValue_before) // 按照红涨绿跌
					{
						mark = SeriesMark.Up;
					}
					else if (WarehouseValue < WarehouseValue_before)
					{
						mark = SeriesMark.Down;
					}

					summary_info.Add(new KeyValuePair<string, summary_value>("资金仓位", new summary_value("", "Brush.SecurityName", SeriesMark.None, "")));

					if (this.list_series[0].is_show)
					{
						if (this.kdj_dic[date_time].WarehouseValue > 50)
						{
							valueColor = QuickBrushes.DataRise;
						}
						else
						{
							valueColor = QuickBrushes.DataFall;
						}

						summary_info.Add(new KeyValuePair<string, summary_value>("",
							new summary_value($"{(double.IsNaN(this.kdj_dic[date_time].WarehouseValue) ? "0.00" : this.kdj_dic[date_time].WarehouseValue.ToString("F2"))}",
											  "boll.mid", mark, valueColor.ToString(), "", true)));
					}
				}

				return summary_info;
			}
			else
			{
				return new List<KeyValuePair<string, summary_value>>();
			}
		}
		public override List<int> get_default_param()
		{
			return new List<int> { 14, 6 };
		}

		public override List<int> get_default_show()
		{
			return new List<int> { 1, 1, 1, 1 };
		}

		// 设置默认颜色绘制
		public override List<string> get_default_color()
		{
			return new List<string> { "7", "10", "5", "9" };
		}

		/// <summary>
		/// Hands out the field itself, so a caller that edits it changes the ranges
		/// is_param_correct checks.
		/// </summary>
		public override List<KeyValuePair<int, int>> get_list_min_max()
		{
			return this.list_min_max;
		}

		public override List<string> get_left_param_name()
		{
			return new List<string> { "计算周期", "计算周期" };
		}

		/// <summary>
		/// Needs exactly two values, each within its inclusive range: {14, 6} and {1, 300} pass,
		/// while {0, 6} and {14, 6, 1} fail.
		/// </summary>
		public override bool is_param_correct(List<int> load_list_param)
		{
			if (load_list_param.Count == 2)
			{
				if (load_list_param[0] >= this.list_min_max[0].Key && load_list_param[0] <= this.list_min_max[0].Value)
				{
					if (load_list_param[1] >= this.list_min_max[1].Key && load_list_param[1] <= this.list_min_max[1].Value)
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
