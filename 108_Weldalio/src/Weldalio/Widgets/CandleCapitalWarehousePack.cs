/*
 * Computes one value per bar from the close prices with CapitalWarehouseAlgorithm and draws it as
 * a column series, then fills the chart's title bar and hover summary with the value.
 * ReCalculateDicData must run first: it stores the results in kdj_dic, keyed by bar time.
 * GetSeriesData, UpdateTitleData, summary_from_position and GetListDateTime all read that
 * dictionary. GetSeriesData walks only the visible window, which comes from the shared candle_info
 * of this pack's group, and sets the axes and grid to match it. The two period parameters are
 * checked against list_min_max, but nothing in this class passes them to the algorithm.
 */
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.DataModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets
{

    /// <summary>
    /// 资金仓位
    /// </summary>
    public class CandleCapitalWarehousePack : CandleBasePack
    {
        #region 字段

        /// <summary>
        /// Only the close price is requested, and ReCalculateDicData reads no other field from the
        /// quote dictionary.
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>()
        {
            QuoteFields.close
        };

        /// <summary>
        ///  资金仓位
        /// </summary>
        private column_series CapitalWarehouseSeries = new column_series()
        {
            IsDrawCapitalWareHouseColumn = true
        };

        /// <summary>
        /// GetSeriesData replaces this object on every call, so points never pile up across
        /// redraws.
        /// </summary>
        private column_series_data CapitalWarehouseSeriesData = new column_series_data();

        /// <summary>
        /// Holds one computed value per bar time, ordered by time. ReCalculateDicData rebuilds it,
        /// ClearDataCache empties it, and every drawing and summary method reads from it.
        /// </summary>
        private SortedDictionary<DateTime, CapitalWarehouseItemData> kdj_dic = new SortedDictionary<DateTime, CapitalWarehouseItemData>();

        /// <summary>
        /// 存储最小值和最大值
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(1, 300), new KeyValuePair<int, int>(1, 300) };
        #endregion

        #region construct func
        /// <summary>
        /// Passes 0 to the base constructor. Afterwards it registers the single column series both
        /// with the canvas and in list_series, so list_series[0] is this series when later methods
        /// check is_show.
        /// </summary>
        public CandleCapitalWarehousePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi, 0)
        {
            // 设置参数 名字 和 最大最小值
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(CapitalWarehouseSeries, true);
            CapitalWarehouseSeries.name = "CapitalWarehouse";
            list_series.Add(CapitalWarehouseSeries);
            // The x axis, grid lines and series are all put in the secondary family, so they are
            // laid out together as a sub-chart.
            parent_canvas.axis_x.family = chart_family.secondary;
            parent_canvas.grid_lines.family = chart_family.secondary;
            CapitalWarehouseSeries.family = chart_family.secondary;
            this.m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            parent_canvas.SizeChanged += (sender, e) =>
            {
                // The redraw on resize runs only when the pack asks for it and the canvas is
                // visible, which avoids recalculating a hidden chart.
                if (IsNeedReSize && parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(Security);
                }
            };

        }
        #endregion

        #region override
        /// <summary>
        /// 当主题变化时
        /// </summary>
        public override void DoThemeColorChanged()
        {
            CapitalWarehouseSeries.DoThemeColorChanged();
        }

        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get
            {
                return "资金仓位";
            }

            set
            {
            }
        }

        public override string display_name
        {
            get
            {
                return "资金仓位";
            }

            set
            {
            }
        }

        /// <summary>
        /// Drops the drawn data before the base clear, so the series has nothing to paint until
        /// GetSeriesData runs again.
        /// </summary>
        public override void ClearReDraw()
        {
            CapitalWarehouseSeries.series_data = null;
            base.ClearReDraw();
        }
        #endregion

        #region 数据

        /// <summary>
        /// Clears only the computed values, so the next draw finds no points until
        /// ReCalculateDicData runs again.
        /// </summary>
        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }
        /// <summary>
        /// 重新计算
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> new_close_list = new List<double>();

            for (int i = 0; i < sorted_time.Count; i++)
            {
                var _time = sorted_time[i];
                // Times missing from the quote dictionary add no close price, so new_close_list
                // can be shorter than sorted_time.
                if (!dic.ContainsKey(_time))
                {
                    continue;
                }
                double new_close = dic[_time][QuoteFields.close].ValueAsDouble();

                new_close_list.Add(new_close);
            }
            // The algorithm takes the whole close history at once, and its output is read by
            // position in the loop below.
            List<double> kdj_result = GetCapitalWarehouseData(new AlgorithmData(new_close_list));
            kdj_dic.Clear();
            // Result i is stored under sorted_time[i]. The times and results only line up when
            // every time in sorted_time had a quote entry and the algorithm returns at least one
            // value per close.
            for (int i = 0; i < new_close_list.Count; i++)
            {
                DateTime _time = sorted_time[i];

                CapitalWarehouseItemData kdj_info = new CapitalWarehouseItemData()
                {
                    WarehouseValue = kdj_result[i]
                };
                kdj_dic[_time] = kdj_info;
            }
        }

        /// <summary>
        /// Builds a fresh algorithm object on each recalculation, so no state carries over between
        /// calls.
        /// </summary>
        private List<double> GetCapitalWarehouseData(AlgorithmData data)
        {
            CapitalWarehouseAlgorithm algorithm = new CapitalWarehouseAlgorithm(data);
            return algorithm.GetCapitalWarehouseData();
        }
        #endregion

        #region 视图
        /// <summary>
        /// 获取数据并绘图
        /// </summary>
        /// <param name="sorted_time">已经排序好的时间列表</param>
        /// <param name="last_time_before">sorted_time在视图最左边的前一个值</param>
        /// <returns></returns>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            // The range starts inverted, so the first valid value sets both ends.
            double max = double.MinValue;
            double min = double.MaxValue;
            candle_info info = candle_instance.get_instance().get_candle_info(this.m_group_manager_id);
            CapitalWarehouseSeriesData = new column_series_data()
            {
                stick_interval = info.interval_width,
                stick_width = info.point_width,
            };
            // Returned unchanged when no visible bar has a computed value.
            DateTime last_time = new DateTime(1, 1, 1);
            bool is_valid = false;

            var count = this.visible_count();
            int i = 0;
            // Walks visible_count() slots from the group's start index. A negative start skips the
            // leading slots, and indices past the end of sorted_time stop the loop.
            for (var index = info.m_plot_start_index; index < info.m_plot_start_index + count; index++)
            {
                if (index > sorted_time.Count - 1)
                {
                    break;
                }
                if (index >= 0)
                {
                    DateTime dt = sorted_time[index];
                    // Stores the bar just before this one, or index 0 at the left edge. The final
                    // value is the bar before the last visible index, even if that index has no
                    // computed value.
                    last_time_before = sorted_time[index - 1 >= 0 ? index - 1 : 0];
                    if (kdj_dic.ContainsKey(dt))
                    {
                        last_time = dt;
                        CapitalWarehouseItemData item = kdj_dic[dt];
                        // NaN values still get a point, so column positions stay aligned with
                        // bars, but they are left out of the range below.
                        CapitalWarehouseSeriesData.points.Add(new column_point( 0.0,item.WarehouseValue, dt,""));

                        if (!double.IsNaN(item.WarehouseValue))
                        {
                            max = Math.Max(max, item.WarehouseValue);
                            min = Math.Min(min, item.WarehouseValue);
                            is_valid = true;
                            // After the first valid value, max equals min, so the range resets to
                            // 0–100; later values can only widen it. For example, values 30 and
                            // 150 give 0–150, and 30 alone gives 0–100.
                            if (max == min)
                            {
                                max = 100;
                                min = 0;
                            }
                        }

                    }
                }

                i++;
            }

            CapitalWarehouseSeriesData.stick_interval = info.interval_width;
            CapitalWarehouseSeriesData.stick_width = info.point_width;
            //柱子位置
            this.parent_canvas.axis_x.stick_interval = info.interval_width;
            this.parent_canvas.axis_x.stick_width = info.point_width;
            this.parent_canvas.grid_lines.stick_interval = info.interval_width;
            this.parent_canvas.grid_lines.stick_width = info.point_width;

            //获取小节方格数 布局分布
            var nb_sections = this.get_y_ratios();
            //以曲线系列的最大最小值动态显示最大最小值
            this.parent_canvas.axis_y.base_value = 0;
            this.parent_canvas.axis_ya.base_value = 0;
            //x布局
            this.parent_canvas.axes.x_ratios = Misc.average_layout(8);
            //y布局
            this.parent_canvas.axes.y_ratios = Misc.average_layout(nb_sections);
            //网格线
            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(nb_sections);
            //网格列数量
            this.parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            // When the window holds no valid value, both y axes keep their previous range.
            if (is_valid)
            {
                this.parent_canvas.axis_y.set_single_range(min, max);
                // 右侧坐标
                this.parent_canvas.axis_ya.set_single_range(min, max);
            }

            this.parent_canvas.axis_x.clear();
            CapitalWarehouseSeries.series_data = CapitalWarehouseSeriesData;
            // The time of the last visible bar that had a computed value.
            return last_time;
        }

        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// Needs both the selected time and the one before it in kdj_dic; if either is missing, the
        /// title bar is left unchanged.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            // A chart that is not a tab sub-chart has no parent, so the title bar is filled on the
            // group the chart group gave the pack.
            ChartGroupWidget n = null;
            // 非tab子图的chart_navi没有parent
            if (parent_chart_navi.Parent != null)
            {
                n = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);
            }
            else
            {
                n = parent_chart_Widget;
            }

            // An empty cache returns before any lookup.
            if (!kdj_dic.Any())
            {
                return;
            }

            DateTime last_time = select_time;
            CapitalWarehouseItemData last_kdj = null;
            double last_k = 0;
            // The first two lookups only test that the keys exist; the values are read again by
            // indexer below.
            if (!kdj_dic.TryGetValue(last_time, out last_kdj))
            {
                return;
            }
            if (!kdj_dic.TryGetValue(select_before_date, out last_kdj))
            {
                return;
            }
            last_k = kdj_dic[last_time].WarehouseValue;
            double last_before_k = kdj_dic[select_before_date].WarehouseValue;

            Brush last_brush = Theme.Brushes[BrushKeys.Gray8];

            // The arrow comes from comparing the two values: greater means up, smaller means down,
            // and equal stays normal.
            SeriesMark mark = SeriesMark.normal;
            if (last_k > last_before_k)
            {
                mark = SeriesMark.up;
            }
            else if (last_k < last_before_k)
            {
                mark = SeriesMark.down;
            }

            var parm = new List<summary_value>();
            parm.Add(new summary_value("资金仓位", BrushKeys.Gray8, SeriesMark.normal, "", ""));
            if (this.list_series[0].is_show)
            {
                // Values above 50 take palette colour 0, and all others take colour 6, including
                // exactly 50 and NaN.
                if (last_k > 50)
                {
                    last_brush = Theme.Brushes[IndexedPalette.IndexToBrushKey(0)];
                }
                else
                {
                    last_brush = Theme.Brushes[IndexedPalette.IndexToBrushKey(6)];
                }

                // NaN is shown as 0.00; every other value is shown with two decimals.
                parm.Add(new summary_value(double.IsNaN(last_k) ? "0.00" : last_k.ToString("F2"), "", mark, last_brush.ToString(), ""));
            }

            n.FillTitleBarContent(parm, GetType());
        }

        /// <summary>
        /// Returns an empty list unless both times have computed values. When series 0 is hidden,
        /// it also returns an empty list.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> display = new List<KeyValuePair<string, summary_value>>();
                if (this.list_series[0].is_show)
                {
                    double now_k = kdj_dic[date_time].WarehouseValue;
                    double pre_k = kdj_dic[before_time].WarehouseValue;

                    SeriesMark mark = SeriesMark.normal;
                    Brush b = Theme.Brushes[BrushKeys.Gray8];
                    if (now_k > pre_k)
                    {
                        mark = SeriesMark.up;
                    }
                    else if (now_k < pre_k)
                    {
                        mark = SeriesMark.down;
                    }

                    // The first entry is the label row with no value. The second row holds the
                    // value, arrow and colour, using the same 50 threshold as the title bar.
                    display.Add(new KeyValuePair<string, summary_value>("资金仓位", new summary_value("", BrushKeys.Gray8, SeriesMark.normal, "", "")));
                    if (this.list_series[0].is_show)
                    {
                        if (kdj_dic[date_time].WarehouseValue > 50)
                        {
                            b = Theme.Brushes[IndexedPalette.IndexToBrushKey(0)];
                        }
                        else
                        {
                            b = Theme.Brushes[IndexedPalette.IndexToBrushKey(6)];
                        }
                        display.Add(new KeyValuePair<string, summary_value>("", new summary_value(double.IsNaN(kdj_dic[date_time].WarehouseValue) ? "0.00" : kdj_dic[date_time].WarehouseValue.ToString("F2"), "boll.mid", mark, b.ToString(), "", true)));
                    }
                }

                return display;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Two period defaults, 14 and 6; each must fall within the matching list_min_max range.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>()
            {
                14,6
            };
        }

        public override List<int> get_default_show()
        {
            return new List<int>()
            {
                1,1,1,1
            };
        }
        public override List<string> get_default_color()
        {
            return new List<string>()
            {
                "7","10","5","9"
            };
        }


        /// <summary>
        /// Returns the field itself, so a caller that changes the list changes the limits used by
        /// is_param_correct.
        /// </summary>
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string>()
            {
                "计算周期","计算周期"
            };
        }

        /// <summary>
        /// Accepts exactly two values, each within its inclusive range of 1 to 300. For example,
        /// [14, 6] passes, while [0, 6], [14, 301] and [14] fail.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 2)
            {
                if (load_list_param[0] >= list_min_max[0].Key)
                {
                    if (load_list_param[0] <= list_min_max[0].Value)
                    {
                        if (load_list_param[1] >= list_min_max[1].Key)
                        {
                            if (load_list_param[1] <= list_min_max[1].Value)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
