/*
 * Computes the DBCD indicator and its MM companion line from close prices and draws both as
 * polylines in a bottom sub-chart. It also fills the title bar and crosshair summaries and
 * validates the three user parameters. ReCalculateDicData runs the formula over the close values
 * and rebuilds _dbcdDic, which is keyed by bar time. GetSeriesData, UpdateTitleData and
 * summary_from_position all read that same dictionary, so they yield nothing until a recalculation
 * has filled it. ClearDataCache empties the computed values, while ClearReDraw removes only what
 * is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Two series, DBCD and MM, share one bottom chart family and one y-axis range; list_series
    /// index 0 is DBCD and index 1 is MM, and the drawing, title and summary code index it that
    /// way.
    /// </summary>
    public class CandleDBCDPack : CandleBasePack
    {
        #region 数据源ID及指标数据 | Data source ID and data

        /// <summary>
        /// 获取所需的服务端数据
        /// </summary>
        /// <returns></returns>
        public override List<QuoteField> get_need_request_data_ids()
        {
            // Returns the field list itself rather than a copy, so a caller that edits it changes
            // what every later request asks for; it holds only the close field.
            return request_fields;
        }

        /// <summary>
        /// 指标名称
        /// </summary>
        public override string pack_name
        {
            get { return "DBCD"; }
            // The setter ignores the assigned value, so the name stays "DBCD" whatever callers
            // set.
            set { }
        }

        /// <summary>
        /// 显示名称
        /// </summary>
        public override string display_name
        {
            get { return "DBCD"; }
            set { }
        }

        /// <summary>
        /// 要求的服务端数据
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>()
        {
            QuoteFields.close
        };


        /// <summary>
        /// 指标所需要订阅的行情字段
        /// </summary>
        private readonly List<QuoteField> subscription_fields = new List<QuoteField>()
        {
            QuoteFields.latest
        };

        /// <summary>
        ///DBCDValu
        /// </summary>
        private polyline_series _dbcdSeries = new polyline_series();

        /// <summary>
        ///MM
        /// </summary>
        private polyline_series _mmSeries = new polyline_series();

        /// <summary>
        /// 主数据结构
        /// </summary>
        private SortedDictionary<DateTime, DBCDPack> _dbcdDic = new SortedDictionary<DateTime, DBCDPack>();

        /// <summary>
        /// 参数结构
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
        {
            new KeyValuePair<int, int>(1, 100),
            new KeyValuePair<int, int>(1, 100),
            new KeyValuePair<int, int>(1, 100)
        };

        #endregion

        #region 构造函数及重载函数 | Constructor and overloaded function        

        /// <summary>
        /// CandleDBCDPack构造函数
        /// </summary>
        public CandleDBCDPack(ChartWidget chart_navi,
                           bool is_main_series_in_group = false,
                           int group_manager_id = -1) : base(chart_navi, 0)
        {
            /// 图形初始化
            parent_chart_navi = chart_navi;

            /// 图形添加线条
            parent_canvas.add_series(_dbcdSeries, true);
            parent_canvas.add_series(_mmSeries, false);

            /// 设置名称图例
            _dbcdSeries.name = "DBCD";
            _mmSeries.name = "MM";

            // The order of these two Add calls fixes list_series[0] as DBCD and list_series[1] as
            // MM, which later code uses when picking pens and checking is_show.
            list_series.Add(_dbcdSeries);
            list_series.Add(_mmSeries);
            /// 设置族
            parent_canvas.axis_x.family = chart_family.bottom;
            // The x axis, the grid lines and both series are put in the bottom family so they
            // share one sub-chart area.
            parent_canvas.grid_lines.family = chart_family.bottom;

            _dbcdSeries.family = chart_family.bottom;

            _mmSeries.family = chart_family.bottom;

            /// 子图包id分配
            m_group_manager_id = group_manager_id;

            /// K线图包
            _is_main_serise_in_group = is_main_series_in_group;

            // Both y axes use PriceDecimal, the same format string used for the numbers shown in
            // the title bar.
            parent_canvas.axis_y.format_string = PriceDecimal;
            parent_canvas.axis_ya.format_string = PriceDecimal;

            // A resize redraws from the main series only when IsNeedReSize is set and the canvas
            // is visible, so hidden panes skip the work.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                {
                    base.UpdateSeriseFromMainSeries(Security, false, true);
                }
            };
        }

        public override void DoThemeColorChanged()
        {
            // The base class is updated first, then each series refreshes its own colours.
            base.DoThemeColorChanged();
            _dbcdSeries.DoThemeColorChanged();
            _mmSeries.DoThemeColorChanged();
        }

        /// <summary>
        /// 清除本地存储数据
        /// </summary>
        public override void ClearDataCache()
        {
            // Only the computed values are cleared; the polylines already drawn stay until
            // ClearReDraw or the next GetSeriesData.
            _dbcdDic.Clear();
        }

        /// <summary>
        /// 清除指标绘图
        /// </summary>
        public override void ClearReDraw()
        {
            // Both series lose their point data before the base clears the rest of the drawing.
            _dbcdSeries.series_data = null;
            _mmSeries.series_data = null;
            base.ClearReDraw();
        }
        #endregion

        #region 指标下载重计算 | Calculate indicator when data is downloaded
        /// <summary>
        /// 重计算
        /// </summary>
        /// <param name="sorted_time"></param>
        /// <param name="dic"></param>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // A close value is collected only for times that have an entry in dic, so close can be
            // shorter than sorted_time.
            List<double> close = new List<double>();
            foreach (var key in sorted_time)
            {
                if (dic.ContainsKey(key))
                {
                    double value = dic[key][QuoteFields.close].ValueAsDouble();
                    close.Add(value);
                }
            }
            ///函数1
            double[] dBCDValueArray = new double[close.Count];
            double[] mMValueArray = new double[close.Count];
            // DBCD fills both output arrays, one slot per close value, using list_param in the
            // order calculation period, moving average period, weight.
            Weldalio.Sdk.Misc.formulas.DBCD(close.ToArray(), dBCDValueArray, mMValueArray, list_param[0], list_param[1], list_param[2]);
            // The dictionary is cleared only after the formula has run, and every recalculation
            // replaces its contents entirely.
            _dbcdDic.Clear();
            ///数据数组赋值数据结构
            for (int i = 0; i < close.Count; i++)
            {
                // Close index i is paired with sorted_time[i]; the two line up when every time in
                // sorted_time had an entry in dic.
                DateTime time = sorted_time[i];
                DBCDPack data = new DBCDPack
                {
                    DBCDValue = dBCDValueArray[i],
                    MMValue = mMValueArray[i]
                };
                _dbcdDic[time] = data;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            // SortedDictionary returns its keys in ascending time order, so the list comes back
            // sorted.
            return _dbcdDic.Keys.ToList();
        }

        #endregion

        #region 从数据结构中准备好当前显示周期的绘图点集 | Prepare drawing points set with sorted_time

        /// <summary>
        /// 获取阈值返回开始时间 | Get threshold and return start time
        /// </summary>
        /// <param name="sorted_time"></param>
        /// <returns></returns>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            /// DBCD阈值
            polyline_series_data polyline_data_dbcdValue = new polyline_series_data();
            ///MM阈值
            polyline_series_data polyline_data_mMValue = new polyline_series_data();
            // Returned unchanged, equal to DateTime.MinValue, when no visible index has a computed
            // value.
            DateTime start_time = new DateTime(1, 1, 1);

            /// 最大值最小值 | Calculate min and max
            double min_y = 0;
            // Both bounds start at 0, so the y range always includes zero; for example, values 2
            // to 5 give a range of 0 to 5, and values -3 to -1 give -3 to 0.
            double max_y = 0;
            bool calc_min_max_y = false;

            var info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int count = visible_count(true);
            // Walks the visible window starting at the chart's plot start index; negative indexes
            // are skipped and the loop stops at the end of the data.
            for (int i = info.m_plot_start_index; i < info.m_plot_start_index + count; i++)
            {
                ///超出数据范围
                if (i > sorted_time.Count - 1)
                {
                    break;
                }

                if (i >= 0)
                {
                    DateTime time = sorted_time[i];
                    if (_dbcdDic.ContainsKey(time))
                    {
                        start_time = time;
                        // Set on every hit, so it ends as the time just before the last visible
                        // point; at index 0 it falls back to the first time itself.
                        last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                        DBCDPack dBCD = _dbcdDic[time];

                        polyline_data_dbcdValue.points.Add(
                            new polyline_point(dBCD.DBCDValue, time));
                        polyline_data_mMValue.points.Add(
                            new polyline_point(dBCD.MMValue, time));

                        // NaN values are still added as points but are left out of the range;
                        // calc_min_max_y becomes true only when some value is a real number.
                        if (!double.IsNaN(dBCD.DBCDValue))
                        {
                            max_y = Math.Max(max_y, dBCD.DBCDValue);
                            min_y = Math.Min(min_y, dBCD.DBCDValue);
                            calc_min_max_y = true;
                        }
                        if (!double.IsNaN(dBCD.MMValue))
                        {
                            max_y = Math.Max(max_y, dBCD.MMValue);
                            min_y = Math.Min(min_y, dBCD.MMValue);
                            calc_min_max_y = true;
                        }
                    }
                }
            }

            // Stick interval and width are copied from the shared candle info so the indicator
            // points line up with the main chart's bars.
            polyline_data_dbcdValue.stick_interval = polyline_data_mMValue.stick_interval = info.interval_width;
            polyline_data_dbcdValue.stick_width = polyline_data_mMValue.stick_width = info.point_width;

            /// 这里可能会导致轴的时间无法正常显示，因为它运行时设置stick_interval为按比例的，且只设1次，因此先这样修改保证不出错
            parent_canvas.axis_x.stick_interval = info.interval_width;
            parent_canvas.axis_x.stick_width = info.point_width;

            /// 网格线处理
            parent_canvas.grid_lines.stick_interval = info.interval_width;
            parent_canvas.grid_lines.stick_width = info.point_width;
            uint y_ration = get_y_ratios();
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;
            // The x axis is divided into 8 equal parts and the y axis and grid into get_y_ratios
            // parts; the grid has a single x part.
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ration);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ration);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            /// 计算最大值最小值 | Calculate min and max
            if (calc_min_max_y)
            {
                // The y range is updated only when at least one value in the window is a number;
                // otherwise both axes keep their previous range.
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(min_y, max_y);
                parent_canvas.axis_ya.set_single_range(min_y, max_y);
            }

            /// 绘图
            _dbcdSeries.series_pen = list_series[0].series_pen;
            _mmSeries.series_pen = list_series[1].series_pen;

            // New point sets replace the previous ones; the return value is the time of the last
            // visible point found.
            _dbcdSeries.series_data = polyline_data_dbcdValue;
            _mmSeries.series_data = polyline_data_mMValue;
            return start_time;
        }

        #endregion

        #region 数据结构中查找日期和对应的绘图点序列更新标题数据 | Find data by date then update title data
        /// <summary>
        /// 更新标题栏数值
        /// </summary>
        /// <param name="select_time"></param>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            // With no computed data, the title bar is left as it was.
            if (_dbcdDic.Any())
            {
                DateTime greater_or_equal_time = select_time;
                DBCDPack dBCD;
                ///防止超出引起下次cal时数据结构里没有的数据
                if(_dbcdDic.TryGetValue(greater_or_equal_time, out dBCD) && _dbcdDic.TryGetValue(select_before_date, out dBCD))
                {
                    double last_dBCD = _dbcdDic[greater_or_equal_time].DBCDValue;
                    double lastMM = _dbcdDic[greater_or_equal_time].MMValue;

                    // Each mark is chosen by comparing the selected bar's value with the previous
                    // bar's value.
                    SeriesMark dbcd_mark = GetSeriesMark(last_dBCD,
                    _dbcdDic[select_before_date].DBCDValue);
                    SeriesMark mm_mark = GetSeriesMark(lastMM,
                    _dbcdDic[select_before_date].MMValue);
                    
                    /// 填充标题栏
                    List<summary_value> values = new List<summary_value>();

                    // The header lists the three parameters; with the defaults it reads
                    // "DBCD(5,16,76)".
                    values.Add(new summary_value("DBCD(" + 
                                                            list_param[0].ToString() + "," +
                                                            list_param[1].ToString() + "," +
                                                            list_param[2].ToString() + ")",
                                                            BrushKeys.Gray8, SeriesMark.none));

                    // Hidden lines are left out, and a NaN value is shown as
                    // SeriesPackDefaultValue instead of a number.
                    if (list_series[0].is_show)
                    {
                        values.Add(new summary_value("DBCD:" +
                                                                ((double.IsNaN(last_dBCD)) ? SeriesPackDefaultValue : last_dBCD.ToString(PriceDecimal)), 
                                                                "kdj.k", 
                                                                dbcd_mark,
                                                                _dbcdSeries.series_pen.Brush.ToString()));
                    }
                    if (list_series[1].is_show)
                    {
                        values.Add(new summary_value("MM:" +
                                                                ((double.IsNaN(lastMM)) ? SeriesPackDefaultValue : lastMM.ToString(PriceDecimal)), 
                                                                "kdj.d", 
                                                                mm_mark,
                                                                _mmSeries.series_pen.Brush.ToString()));
                    }
                    // Passing GetType identifies this pack's content by its concrete type in the
                    // title bar.
                    parent_chart_Widget.FillTitleBarContent(values, GetType());
                }
            }
        }

        /// <summary>
        /// 十字光标标题栏
        /// </summary>
        /// <param name="date_time"></param>
        /// <param name="before_time"></param>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            // Needs both the hovered time and the previous time in the dictionary; if either is
            // missing, an empty list is returned.
            if (_dbcdDic.ContainsKey(date_time) && _dbcdDic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> values = new List<KeyValuePair<string, summary_value>>();
                    double value = _dbcdDic[date_time].DBCDValue;
                    SeriesMark dbcd_mark = GetSeriesMark(value,
                    _dbcdDic[before_time].DBCDValue);
                    double last_std = _dbcdDic[date_time].MMValue;
                    SeriesMark mm_mark = GetSeriesMark(last_std,
                    _dbcdDic[before_time].MMValue);

                    // Same content as the title bar, but each label is a key and the formatted
                    // number is its value; the header entry has an empty value.
                    values.Add(new KeyValuePair<string, summary_value>("DBCD(" +
                                                                                 list_param[0].ToString() + "," +
                                                                                 list_param[1].ToString() + "," +
                                                                                 list_param[2].ToString() + ")",
                                                                                 new summary_value("", 
                                                                                                        BrushKeys.Gray8,
                                                                                                        SeriesMark.none)));

                    if (list_series[0].is_show)
                    {
                        values.Add(new KeyValuePair<string, summary_value>("DBCD:",
                                      new summary_value((double.IsNaN(value)) ? SeriesPackDefaultValue : value.ToString(PriceDecimal),
                                                                "kdj.k",
                                                               dbcd_mark,
                                                                _dbcdSeries.series_pen.Brush.ToString())));
                    }

                    if (list_series[1].is_show)
                    {
                        values.Add(new KeyValuePair<string, summary_value>("MM:",
                                      new summary_value((double.IsNaN(last_std)) ? SeriesPackDefaultValue : last_std.ToString(PriceDecimal),
                                                                "kdj.d",
                                                               mm_mark,
                                                                _mmSeries.series_pen.Brush.ToString())));
                    }
                return values;
            }
            // An empty list, rather than null, is returned when no summary is possible.
            return new List<KeyValuePair<string, summary_value>>();
        }
        #endregion

        #region 移动绘图区域 | Move drawing area
        /// <summary>
        /// 绘制前显示起始点
        /// </summary>
        /// <param name="is_first"></param>
        public override void move_to_first_point(bool is_first)
        {
            // The DBCD series serves as the reference for positioning at the first point.
            move_to_first_point(is_first, _dbcdSeries);
        }
        #endregion

        #region 界面设置指标对接 | Setting window
        /// <summary>
        /// 获取默认参数
        /// </summary>
        /// <returns></returns>
        public override List<int> get_default_param()
        {
            // The defaults go in list_param order, and each one lies inside the 1 to 100 bounds
            // that is_param_correct checks.
            return new List<int>() { 5,16,76 };
        }

        /// <summary>
        /// 默认显示
        /// </summary>
        /// <returns></returns>
        public override List<int> get_default_show()
        {
            return new List<int>() { 1,1,1 };
        }

        /// <summary>
        /// 获取默认颜色
        /// </summary>
        /// <returns></returns>
        public override List<string> get_default_color()
        {
            return new List<string>() { "7", "6", "13" };
        }

        /// <summary>
        /// 界面参数栏文本
        /// </summary>
        /// <returns></returns>
        public override List<string> get_left_param_name()
        {
            // These labels follow the same order as the parameters passed to the formula and shown
            // in the title header.
            return new List<string>() { "计算周期", "移动平均周期", "加权值" };
        }

        /// <summary>
        /// 获取边界值
        /// </summary>
        /// <returns></returns>
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            // Returns the bounds list itself, the same list is_param_correct checks against.
            return list_min_max;
        }


        /// <summary>
        /// 参数这块正常不同指标这块逻辑都相同，仅边界不同
        /// </summary>
        /// <param name="load_list_param"></param>
        /// <returns></returns>
        public override bool is_param_correct(List<int> load_list_param)
        {
            // Needs exactly three values, each within its inclusive bounds; {5,16,76} passes,
            // while {0,16,76} and {5,16} fail, and a null list throws on Count.
            if (load_list_param.Count == 3)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                    {
                        if (load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion
    }

    /// <summary>
    /// Holds the two formula outputs for one bar time; GetSeriesData, the title code and the
    /// summary code read from it.
    /// </summary>
    class DBCDPack
    {
        //DBCD指标
        public double DBCDValue;
        //MM指标
        public double MMValue;
    }

    /// <summary>
    /// A plain holder with three double fields, each 0 until assigned.
    /// </summary>
    class DDIPack
    {
        //DDI指标
        public double DDIValue;
        //ADDI指标
        public double ADDIValue;
        //AD指标
        public double ADValue;
    }
}
