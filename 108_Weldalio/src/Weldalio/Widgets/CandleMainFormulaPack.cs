/*
 * Computes and shows one formula pack drawn over the main candle chart. GetResultAsync runs the
 * pack's formula over the visible slice of the group's main candle series and keeps the points in
 * Cache_Caled_Data. DrawMainPack and Replot later draw that cache against the chart's current axes
 * without recalculating. Three title builders read each line's values in FormulaDic at a selected
 * bar and at the bar before it: UpdateMainFormulaTitle appends a row to the caller's list,
 * summary_from_position returns name/value pairs, and UpdateFormulaTitle pushes rows straight to
 * the chart widget. Each builder formats values by decimal pattern, unit and colour scheme, marks
 * rise or fall against the earlier bar, and swallows exceptions.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Main-chart formula pack. The constructor forwards every argument to CandleFormulaPack and
    /// then flags the pack as a main series.
    /// </summary>
    public class CandleMainFormulaPack : CandleFormulaPack
    {
        /// <summary>
        /// Backing field for pack_name. GetResultAsync and UpdateFormulaTitle compare the name with
        /// one fixed pack name to switch their behaviour, and summary_from_position uses it as its
        /// header key.
        /// </summary>
        private string _pack_name = "";
        public override string pack_name 
        {
            get => _pack_name; 
            set => _pack_name = value;
        }
        /// <summary>
        /// Backing field for display_name, which heads the title rows built below.
        /// UpdateMainFormulaTitle adds the parameter list to it; UpdateFormulaTitle shows it bare.
        /// </summary>
        private string _display_name = "";
        public override string display_name 
        { 
            get => _display_name; 
            set => _display_name = value; 
        }

        /// <summary>
        /// Starts as NaN and changes only through SetOpenPrice.
        /// </summary>
        public double open_price = double.NaN;//真实的开盘价，主要是为了主图更新的时候，不拉框
        //有时候快速切换周期的时候，需要不用重新计算，直接绘制
        public List<SeriesListPoint>? Cache_Caled_Data = null;
        /// <summary>
        /// Passes every argument unchanged to the base constructor. is_main_series_in_group
        /// defaults to false and main_chart_group_manager to -1.
        /// </summary>
        public CandleMainFormulaPack(ChartWidget? chart_navi, string packname, string displayname, bool is_system, bool is_mainpack, bool is_main_series_in_group = false, int main_chart_group_manager = -1) : base(chart_navi, packname, displayname, is_system, is_mainpack, is_main_series_in_group, main_chart_group_manager)
        {
            // Set after the base constructor has run, so this pack is always marked as a main
            // series, whatever the base set.
            this.is_main_series = true;
        }

        /// <summary>
        /// Returns the point (0, 0) for any offset and date, and leaves y_value as the caller
        /// passed it.
        /// </summary>
        public override Point get_move_next_point(int offest, DateTime date_time, ref double y_value)
        {
            return new Point(0, 0);
        }

        public override void move_to_first_point(bool is_first)
        {

        }
        
        /// <summary>
        /// Runs the pack's formula over the visible bars of the group's main candle series. It
        /// returns the resulting points and also caches them for DrawMainPack and Replot. info
        /// supplies the first visible index and the stick geometry; gather supplies the main
        /// series, which must be a CandlePack. Returns null when the calculation is skipped or
        /// fails.
        /// </summary>
        public async Task<List<SeriesListPoint>?> GetResultAsync(candle_info info, bool is_lastest_update, bool is_need_re_cal, GroupGather gather)
        {
            // In test mode with no editor code there is nothing to run. Nothing is calculated and
            // the cache keeps its previous content.
            if (is_test_mode && string.IsNullOrEmpty(EditorPythonCode))
            {
                return null;
            }
            // A chart with zero height has no room to draw, so the calculation is skipped and null
            // is returned.
            if (parent_chart_Widget.Height == 0)
            {
                return null;
            }
            // Copies the bar spacing and bar width from info into the base series, so the pack's
            // sticks use the geometry that info describes.
            basic_series.stick_interval = info.interval_width;
            basic_series.stick_width = info.point_width;

            // The cache dictionary of the group's main series is keyed by bar time. Only the Count
            // of its key list is used below, to cap the end index.
            var group_main_periods = (gather.main_serise as CandlePack).group_main_series_cache_dic;
            List<DateTime> group_main_period = group_main_periods.Keys.ToList();

            try
            {
                int calc_start_index = info.m_plot_start_index;
                // The end index is the first visible index plus the visible count, clamped to the
                // last key index. Example: with start 100, visible_count 60 and 150 keys, 160 >
                // 149, so the end is 149. With 300 keys the end is 160.
                int calc_end_index = info.m_plot_start_index + visible_count(true) > group_main_period.Count - 1 ? group_main_period.Count - 1 : info.m_plot_start_index + visible_count(true);

                if (pack_name == "神奇九转")
                {
                    // For this one pack name the start moves back 15 bars, clamped at 0, so the
                    // calculation also covers bars before the visible range. Example: start 40
                    // gives 25; start 10 gives 0.
                    calc_start_index = info.m_plot_start_index - 15 >= 0 ? info.m_plot_start_index - 15 : 0;
                }

                ClassCalculateData CalcFormulaList = null;
                // Passes the whole main-series dictionary, the index range, the test-mode flag and
                // the pack's stored code. The stored code is _python_code, not the
                // EditorPythonCode checked above.
                CalcFormulaList = await CalculateDataByFormulaAsync(group_main_periods, calc_start_index, calc_end_index, _python_code, is_test_mode);
                // The cache is replaced only after the await succeeds. If the calculation throws,
                // the catch below returns null, and Cache_Caled_Data keeps the earlier result,
                // which DrawMainPack and Replot will still draw.
                Cache_Caled_Data = CalcFormulaList.caled_data;
                return Cache_Caled_Data;
            }
            catch (Exception)
            {

            }
            
            // Reached only through the catch. The exception is swallowed and the caller sees null,
            // the same as after the early exits above.
            return null;

        }

        public void SetOpenPrice(double op)
        {
            this.open_price = op;
        }

        /// <summary>
        /// Draws Cache_Caled_Data against the current x-axis scales and the given high/low price
        /// range. This method does not check that the cache is filled. Call it after a successful
        /// GetResultAsync; Replot makes that check itself before calling it.
        /// </summary>
        public void DrawMainPack(double high, double low)
        {
            // The scales are read on every call, so a redraw uses the x axis as it is now, not as
            // it was when the data was calculated.
            var dp_list = parent_canvas.axis_x.get_scales();
            base.DrawPack(Cache_Caled_Data, dp_list, high, low);
        }

        /// <summary>
        /// Draws the cached result again on the chart's current range (after a theme change).
        /// </summary>
        public void Replot()
        {
            if (Cache_Caled_Data != null && parent_canvas.axis_y.ranges.Count > 0)
            {
                // The first y-axis range supplies the high (max) and low (min) passed to
                // DrawMainPack. The Count check above keeps index 0 valid.
                DrawMainPack(parent_canvas.axis_y.ranges[0].max, parent_canvas.axis_y.ranges[0].min);
            }
        }

        /// <summary>
        /// Hands a prepared title list, such as one built by UpdateMainFormulaTitle, to the chart
        /// widget. With no parent widget the call does nothing.
        /// </summary>
        public void SetTitle(List<List<summary_value>> kdj_value_list)
        {
            if (parent_chart_Widget != null)
            {
                parent_chart_Widget.FillMainFormulaTitleBarContent(kdj_value_list);
            }
        }

        //不是空指标的时候，会往kdj_value_list里面追加标题栏
        public List<List<summary_value>> UpdateMainFormulaTitle(List<List<summary_value>> kdj_value_list, DateTime select_before_date, DateTime select_time, bool is_empty_title = false)
        {
            // Appends this pack's title row to kdj_value_list and returns the same list. With
            // is_empty_title it adds only the empty-title text row, or nothing when that text is
            // empty. Otherwise it adds one row: the display name with its parameters, then one
            // cell for each shown value line at select_time. select_before_date only sets the
            // rise/fall mark, so a missing previous bar still shows the value.
            if (is_empty_title)
            {
                TitleBarDataNotifyEventArgs event_args = new TitleBarDataNotifyEventArgs();
                event_args.index = 1;
                if (!string.IsNullOrEmpty(empty_title_text))
                {
                    // One cell holding empty_title_text with SeriesMark.INVALID, so no rise/fall
                    // mark is shown.
                    kdj_value_list.Add(new List<summary_value>() { new summary_value(empty_title_text, "", SeriesMark.INVALID, "", "", false) });
                }
                return kdj_value_list;
            }

            try
            {
                List<summary_value> summary_item = new List<summary_value>();
                // With no formula results, the row holds only the display name, without parameters
                // (see the else branch).
                if (FormulaDic.Any())
                {
                    DateTime temp_draw_date_time = select_time;

                    string temp_param_str = display_name;
                    // Appends the integer parameters in brackets, separated by commas. Example:
                    // display_name MACD with ListParam 12, 26, 9 builds MACD(12,26,9, then the
                    // Substring drops the last comma and the closing bracket gives MACD(12,26,9).
                    if (ListParam.Count > 0)
                    {
                        temp_param_str += "(";
                        foreach (int p in ListParam)
                        {
                            temp_param_str += p.ToString() + ",";
                        }
                        temp_param_str = temp_param_str.Substring(0, temp_param_str.Length - 1);
                        temp_param_str += ")";
                    }

                    // The first cell of the row is the name with its parameters, in the Gray8
                    // brush.
                    summary_item.Add(new summary_value(temp_param_str, BrushKeys.Gray8));
                    foreach (var kvp in List_Line_info)
                    {
                        string linename = kvp.Key;
                        var item = kvp.Value;

                        // Lines of these ten types are left out of the title. This list includes
                        // 9Zhuan; the list in UpdateFormulaTitle does not.
                        if (item.Type == "MACD_Dbl" || item.Type == "KLINE" || item.Type == "AmericanKLine" || item.Type == "Polygon" || item.Type == "DrawText" || item.Type == "Straight_Dot_Line" || item.Type == "Straight_Line" || item.Type == "Dot_Rectangle" || item.Type == "BackGround" || item.Type == "9Zhuan")
                        {
                            continue;
                        }
                        SortedDictionary<DateTime, line_with_base_info>? item_value = null;
                        if (FormulaDic.TryGetValue(linename, out item_value))
                        {
                            line_with_base_info? now_temp_item = null;
                            // A line with no entry at select_time is skipped and adds no cell.
                            if (item_value.TryGetValue(temp_draw_date_time, out now_temp_item))
                            {
                                line_with_base_info? before_temp_item = null;
                                int line_no = 0;
                                // Only the first value of the line's data is shown; line_no stays
                                // 0 throughout this method.
                                double now_last_value = now_temp_item.ListData[0];
                                if (double.IsNaN(now_last_value))
                                {
                                    // A NaN current value ends the whole method at once. The list
                                    // is returned without this pack's row, so cells already
                                    // gathered for earlier lines are dropped too.
                                    return kdj_value_list;
                                }

                                // A hidden line still passes the NaN check above but adds no cell.
                                if (item.IsShow)
                                {
                                    string temp_brush = item.Color;
                                    string temp_linename = item.LineName;
                                    string temp_linename_str = "";
                                    // A name found in DicNameToChinese is replaced by its entry;
                                    // any other name shows LineName as it is.
                                    if (DicNameToChinese.TryGetValue(temp_linename, out temp_linename_str))
                                    {
                                        temp_linename = temp_linename_str;
                                    }

                                    // Decimal format: an empty pattern falls back to
                                    // price_demical, and a pattern starting with # loses the # and
                                    // gains a % suffix. Example: #0.00 formats 1.5 as 1.50
                                    // followed by %.
                                    string temp_demical = item.demical;
                                    string temp_percent = "";
                                    if (string.IsNullOrEmpty(temp_demical))
                                    {
                                        temp_demical = base.price_demical;
                                    }
                                    else if (temp_demical.IndexOf("#") == 0)
                                    {
                                        temp_demical = temp_demical.Substring(1);
                                        temp_percent = "%";
                                    }

                                    string unit_str = "";
                                    // Large values are scaled by the base unit and given a suffix.
                                    // With unit 10000, 123456 becomes 12.3456 and shows as 12.35万
                                    // under pattern 0.00; with unit 100000000 the suffix is 亿. Any
                                    // other unit leaves the value unscaled and without a suffix.
                                    double unit = base.get_unit();
                                    if (unit == 10000.0)
                                    {
                                        unit_str = "万";
                                        now_last_value = now_last_value / unit;
                                    }
                                    else if (unit == 100000000.0)
                                    {
                                        unit_str = "亿";
                                        now_last_value = now_last_value / unit;
                                    }

                                    // A % unit type overrides the scaling above: the raw value is
                                    // reloaded and multiplied by 100. Example: 0.0523 shows as
                                    // 5.23%.
                                    if (!string.IsNullOrEmpty(item.UnitType) && item.UnitType == "%")
                                    {
                                        now_last_value = now_temp_item.ListData[0];
                                        now_last_value = now_last_value * 100;
                                        unit_str = "%";
                                    }

                                    SeriesMark mark = SeriesMark.INVALID;
                                    // The mark compares the raw current value with the raw
                                    // previous-bar value. It stays INVALID when there is
                                    // no previous bar or the two values are equal.
                                    if (item_value.TryGetValue(select_before_date, out before_temp_item))
                                    {
                                        // line_no is 0 here, so the first values of both bars are
                                        // compared.
                                        double before_last_value = before_temp_item.ListData[line_no];
                                        double now_raw_value = now_temp_item.ListData[line_no];
                                        if (now_raw_value > before_last_value)
                                        {
                                            mark = SeriesMark.UP;
                                        }
                                        else if (now_raw_value < before_last_value)
                                        {
                                            mark = SeriesMark.DOWN;
                                        }
                                    }

                                    // The colour scheme picks the brush. COLORSTICK uses the rise
                                    // brush above zero and the fall brush otherwise, so exactly
                                    // zero shows as falling. VOLSTICK with five or more extra
                                    // values is rising when the entry at 2 is at most the entry at
                                    // 4. With fewer extra values, it is rising when the value is
                                    // NaN or not negative. Scaling never changes the sign tested.
                                    if (item.ColorSechm == "COLORSTICK")
                                    {
                                        if (now_last_value > 0)
                                            summary_item.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical)) + unit_str + temp_percent, BrushKeys.DataRise, mark));
                                        else
                                            summary_item.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical)) + unit_str + temp_percent, BrushKeys.DataFall, mark));
                                    }
                                    else if (item.ColorSechm == "VOLSTICK")
                                    {
                                        // With at least five extra values, entries at offsets 2
                                        // and 4 decide the colour.
                                        if (now_temp_item.ListOtherData.Count >= 5)
                                        {
                                            //处理多个指标，每个指标颜色不一样的情况
                                            if (now_temp_item.ListOtherData[line_no + 2] <= now_temp_item.ListOtherData[line_no + 4])
                                                summary_item.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical)) + unit_str + temp_percent, BrushKeys.DataRise, mark));
                                            else
                                                summary_item.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical)) + unit_str + temp_percent, BrushKeys.DataFall, mark));
                                        }
                                        else
                                        {
                                            //主图成交量柱
                                            //处理多个指标，每个指标颜色不一样的情况
                                            if (double.IsNaN(now_last_value) || now_last_value >= 0)
                                                summary_item.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical)) + unit_str + temp_percent, BrushKeys.DataRise, mark));
                                            else
                                                summary_item.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical)) + unit_str + temp_percent, BrushKeys.DataFall, mark));
                                        }

                                    }
                                    else if (temp_brush.IndexOf("#") >= 0)
                                    {
                                        // A colour containing # is passed through as an explicit
                                        // colour, with kdj.k as the brush key.
                                        summary_item.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical)) + unit_str + temp_percent, "kdj.k", mark, item.Color));
                                    }
                                    else
                                    {
                                        // Otherwise the colour is an index into IndexedPalette. An
                                        // empty colour falls back by line_no, which is always 0
                                        // here, so palette index 7 is used.
                                        string src = IndexedPalette.IndexToBrushKey(item.Color);
                                        if (string.IsNullOrEmpty(temp_brush))
                                        {
                                            if (line_no == 0) { temp_brush = "7"; }
                                            else if (line_no == 1) { temp_brush = "15"; }
                                            else if (line_no == 2) { temp_brush = "13"; }
                                            else if (line_no == 4) { temp_brush = "3"; }
                                            else if (line_no == 5) { temp_brush = "6"; }
                                            src = IndexedPalette.IndexToBrushKey(temp_brush);
                                        }
                                        summary_item.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical) + unit_str + temp_percent), src, mark));
                                    }

                                }


                            }
                        }
                    }
                    // The row is added only after every line has been handled, so the NaN early
                    // return or an exception leaves the list without it.
                    kdj_value_list.Add(summary_item);
                    return kdj_value_list;
                }
                else
                {
                    // The no-results row: the bare display name in Gray8, with no value cells.
                    summary_item.Add(new summary_value(display_name, BrushKeys.Gray8));
                    kdj_value_list.Add(summary_item);
                    return kdj_value_list;
                }
            }
            catch (Exception)
            {

            }
            // Reached after a swallowed exception. The list comes back as it was passed in,
            // without this pack's row.
            return kdj_value_list;
        }


        /// <summary>
        /// Builds name/value pairs for the bar at date_time, marked against before_time. The first
        /// pair is pack_name plus a colon, with an empty value. Each shown value line then adds its
        /// name and formatted value. A line is skipped unless both bars are present. Any exception
        /// returns an empty list, discarding pairs already built.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            try
            {
                List<KeyValuePair<string, summary_value>> title_text = new List<KeyValuePair<string, summary_value>>();

                // Without formula results, only the header pair is returned (else branch).
                if (FormulaDic.Any())
                {
                    DateTime temp_draw_date_time = date_time;

                    string temp_param_str = display_name;
                    if (ListParam.Count > 0)
                    {
                        temp_param_str += "(";
                        foreach (int p in ListParam)
                        {
                            temp_param_str += p.ToString() + ",";
                        }
                        temp_param_str = temp_param_str.Substring(0, temp_param_str.Length - 1);
                        temp_param_str += ")";
                    }
                    title_text.Add(new KeyValuePair<string, summary_value>(pack_name + ":", new summary_value("", BrushKeys.C1)));
                    foreach (var kvp in List_Line_info)
                    {
                        string linename = kvp.Key;
                        var item = kvp.Value;

                        // The same ten types as in UpdateMainFormulaTitle are left out.
                        if (item.Type == "MACD_Dbl" || item.Type == "KLINE" || item.Type == "AmericanKLine" || item.Type == "Polygon" || item.Type == "DrawText" || item.Type == "Straight_Dot_Line" || item.Type == "Straight_Line" || item.Type == "Dot_Rectangle" || item.Type == "BackGround" || item.Type == "9Zhuan")
                        {
                            continue;
                        }
                        SortedDictionary<DateTime,line_with_base_info>? item_value = null;
                        if (FormulaDic.TryGetValue(linename, out item_value))
                        {
                            line_with_base_info now_temp_item = null;
                            line_with_base_info before_temp_item = null;

                            // Unlike UpdateMainFormulaTitle, the previous bar must exist too.
                            // Without it the line gives no pair at all.
                            if (item_value.TryGetValue(temp_draw_date_time, out now_temp_item) && item_value.TryGetValue(before_time, out before_temp_item))
                            {
                                int line_no = 0;
                                double now_last_value = now_temp_item.ListData[line_no];
                                if (double.IsNaN(now_last_value))
                                {
                                    // A NaN value on a pack that has no data at all empties the
                                    // whole result. On a pack that has data elsewhere, the NaN
                                    // carries on and shows as 0.00.
                                    if (!is_has_data)//完全的空指标
                                    {
                                        return new List<KeyValuePair<string, summary_value>>();
                                    }
                                }

                                double next_day_last_value = before_temp_item.ListData[line_no];
                                SeriesMark mark = SeriesMark.INVALID;
                                // The mark compares raw first values before any scaling. A NaN on
                                // either side fails both tests and leaves INVALID. Example: 10.2
                                // now against 9.8 before gives UP.
                                if (now_last_value > next_day_last_value)
                                    mark = SeriesMark.UP;
                                if (now_last_value < next_day_last_value)
                                    mark = SeriesMark.DOWN;
                                if (item.IsShow)
                                {
                                    string temp_brush = item.Color;
                                    string temp_linename = item.LineName;
                                    string temp_linename_str = "";
                                    if (DicNameToChinese.TryGetValue(temp_linename, out temp_linename_str))
                                    {
                                        temp_linename = temp_linename_str;
                                    }

                                    string temp_demical = item.demical;
                                    string temp_percent = "";
                                    if (string.IsNullOrEmpty(temp_demical))
                                    {
                                        temp_demical = base.price_demical;
                                    }
                                    else if (temp_demical.IndexOf("#") == 0)
                                    {
                                        temp_demical = temp_demical.Substring(1);
                                        temp_percent = "%";
                                    }

                                    string unit_str = "";
                                    // Unit scaling and the % unit type follow the same rules as in
                                    // UpdateMainFormulaTitle; the % case reloads the raw value,
                                    // undoing any division.
                                    double unit = base.get_unit();
                                    if (unit == 10000.0)
                                    {
                                        unit_str = "万";
                                        now_last_value = now_last_value / unit;
                                    }
                                    else if (unit == 100000000.0)
                                    {
                                        unit_str = "亿";
                                        now_last_value = now_last_value / unit;
                                    }
                                    if (!string.IsNullOrEmpty(item.UnitType))
                                    {
                                        if (item.UnitType == "%")
                                        {
                                            now_last_value = now_temp_item.ListData[line_no];
                                            now_last_value = now_last_value * 100;
                                            unit_str = "%";
                                        }
                                    }

                                    // The brush rules match UpdateMainFormulaTitle. Here the unit
                                    // and % suffix sit inside the non-NaN branch of each value, so
                                    // a NaN value shows as a bare 0.00.
                                    if (item.ColorSechm == "COLORSTICK")
                                    {
                                        if (now_last_value > 0)
                                            title_text.Add(new KeyValuePair<string, summary_value>(temp_linename + ":", new summary_value(double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical) + unit_str + temp_percent, BrushKeys.DataRise, mark)));
                                        else
                                            title_text.Add(new KeyValuePair<string, summary_value>(temp_linename + ":", new summary_value(double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical) + unit_str + temp_percent, BrushKeys.DataFall, mark)));
                                    }
                                    else if (item.ColorSechm == "VOLSTICK")
                                    {
                                        if (now_temp_item.ListOtherData.Count >= 5)
                                        {
                                            //处理多个指标，每个指标颜色不一样的情况
                                            if (now_temp_item.ListOtherData[line_no + 2] <= now_temp_item.ListOtherData[line_no + 4])
                                                title_text.Add(new KeyValuePair<string, summary_value>(temp_linename + ":", new summary_value(double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical) + unit_str + temp_percent, BrushKeys.DataRise, mark)));
                                            else
                                                title_text.Add(new KeyValuePair<string, summary_value>(temp_linename + ":", new summary_value(double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical) + unit_str + temp_percent, BrushKeys.DataFall, mark)));
                                        }
                                        else
                                        {
                                            //主图成交量柱
                                            //处理多个指标，每个指标颜色不一样的情况
                                            if (double.IsNaN(now_last_value) || now_last_value >= 0)
                                                title_text.Add(new KeyValuePair<string, summary_value>(temp_linename + ":", new summary_value(double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical) + unit_str + temp_percent, BrushKeys.DataRise, mark)));
                                            else
                                                title_text.Add(new KeyValuePair<string, summary_value>(temp_linename + ":", new summary_value(double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical) + unit_str + temp_percent, BrushKeys.DataFall, mark)));
                                        }

                                    }
                                    else if (temp_brush.IndexOf("#") >= 0)
                                    {
                                        // The explicit # colour travels as the last argument, with
                                        // kdj.k as the brush key, as in the other builders.
                                        title_text.Add(new KeyValuePair<string, summary_value>(temp_linename + ":", new summary_value(double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical) + unit_str + temp_percent, "kdj.k", mark, item.Color)));
                                    }
                                    else
                                    {
                                        string src = IndexedPalette.IndexToBrushKey(item.Color);
                                        if (string.IsNullOrEmpty(temp_brush))
                                        {
                                            // line_no is set to 0 for every line, so an empty
                                            // colour always falls back to palette index 7.
                                            if (line_no == 0) { temp_brush = "7"; }
                                            else if (line_no == 1) { temp_brush = "15"; }
                                            else if (line_no == 2) { temp_brush = "13"; }
                                            else if (line_no == 4) { temp_brush = "3"; }
                                            else if (line_no == 5) { temp_brush = "6"; }
                                            src = IndexedPalette.IndexToBrushKey(temp_brush);
                                        }
                                        title_text.Add(new KeyValuePair<string, summary_value>(temp_linename + ":", new summary_value((double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical) + unit_str + temp_percent), src, mark)));
                                    }

                                }
                                line_no++;


                            }
                        }


                    }
                    // Pairs come back in List_Line_info order, header first.
                    return title_text;
                }
                else
                {
                    // No formula results: only the header pair, with an empty value in C1.
                    title_text.Add(new KeyValuePair<string, summary_value>(pack_name + ":", new summary_value("", BrushKeys.C1)));
                    return title_text;
                }
            }
            catch (Exception)
            {

            }

            // Reached only after an exception. The caller gets an empty list, the same as for a
            // pack with no data at all.
            return new List<KeyValuePair<string, summary_value>>();

        }

        //主图里的更新标题栏的方法
        public override void UpdateFormulaTitle(DateTime select_before_date, DateTime select_time, bool is_empty_title = false)
        {


            // Builds this pack's title from scratch and pushes it to the chart widget instead of
            // returning it. The fixed-name pack and any empty-title request always take this
            // branch. The widget then gets one row with empty_title_text, or an empty list when
            // that text is empty, and no values are shown.
            if (is_empty_title || pack_name == "神奇九转")
            {
                TitleBarDataNotifyEventArgs event_args = new TitleBarDataNotifyEventArgs();
                event_args.index = 1;
                List<List<summary_value>> kdj_value_list = new List<List<summary_value>>();
                if (!string.IsNullOrEmpty(empty_title_text))
                {
                    kdj_value_list.Add(new List<summary_value>() { new summary_value(empty_title_text, "", SeriesMark.INVALID, "", "", false)});
                }
                this.parent_chart_Widget.FillMainFormulaTitleBarContent(kdj_value_list);
                return;
            }


            try
            {
                List<List<summary_value>> kdj_value_list = new List<List<summary_value>>();
                // With results, one row is built: display_name in Gray8, then one cell for each
                // shown line that has values at both select_time and select_before_date.
                if (FormulaDic.Any())
                {
                    DateTime temp_draw_date_time = select_time;

                    List<summary_value> first_row_value = new List<summary_value>();
                    string temp_param_str = display_name;
                    // The name cell is added before the parameters are appended, so the row shows
                    // the bare display name. The bracketed version is used only in the notice row
                    // below.
                    first_row_value.Add(new summary_value(temp_param_str, BrushKeys.Gray8));
                    if (ListParam.Count > 0)
                    {
                        temp_param_str += "(";
                        foreach (int p in ListParam)
                        {
                            temp_param_str += p.ToString() + ",";
                        }
                        temp_param_str = temp_param_str.Substring(0, temp_param_str.Length - 1);
                        temp_param_str += ")";
                    }

                    foreach (var kvp in List_Line_info)
                    {
                        string linename = kvp.Key;
                        var item = kvp.Value;

                        // This list has nine types and does not skip 9Zhuan. The fixed-name pack
                        // never reaches this loop because of the early return above.
                        if (item.Type == "MACD_Dbl" || item.Type == "KLINE" || item.Type == "AmericanKLine" || item.Type == "Polygon" || item.Type == "DrawText" || item.Type == "Straight_Dot_Line" || item.Type == "Straight_Line" || item.Type == "Dot_Rectangle" || item.Type == "BackGround")
                        {
                            continue;
                        }
                        SortedDictionary<DateTime, line_with_base_info>? item_value = null;
                        if (FormulaDic.TryGetValue(linename, out item_value))
                        {
                            line_with_base_info now_temp_item = null;
                            line_with_base_info before_temp_item = null;
                            if (item_value.TryGetValue(temp_draw_date_time, out now_temp_item) && item_value.TryGetValue(select_before_date, out before_temp_item))
                            {
                                int line_no = 0;
                                double now_last_value = now_temp_item.ListData[line_no];

                                // A NaN value has three outcomes. For a pack with no data at all,
                                // the method returns and the title bar is left unchanged. If the
                                // selected bar is the last bar of the group's main series, a
                                // notice is shown instead. Otherwise the NaN carries on and shows
                                // as 0.00.
                                if (double.IsNaN(now_last_value))
                                {
                                    if (!is_has_data)//完全的空指标
                                    {
                                        return;
                                    }
                                    else//有数据的指标，当日被隔离，属于空数据
                                    {
                                        //两种情况，遇到停牌的情况，遇到周期太小，这一天没数据的情况
                                        GroupGather? gather = null;
                                        // The group is looked up in the ChartGroupManager
                                        // singleton by this pack's group id. If no group is
                                        // registered, the notice check is skipped and the NaN
                                        // carries on.
                                        if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out gather))
                                        {
                                            if (gather.main_serise.group_main_series_cache_dic.Count > 0)
                                            {
                                                var list = gather.main_serise.group_main_series_cache_dic.Last();

                                                // CompareTo returns 0 only when the last cached bar
                                                // time equals the selected time exactly.
                                                int compare_value = list.Key.CompareTo(temp_draw_date_time);
                                                if (compare_value == 0)//停牌
                                                {
                                                    List<List<summary_value>> kdj_value = new List<List<summary_value>>();
                                                    // Both notice rows, the bracketed name and a fixed
                                                    // text in C1, are added only when empty_title_text
                                                    // is set; otherwise an empty list is pushed.
                                                    if (!string.IsNullOrEmpty(empty_title_text))
                                                    {
                                                        kdj_value.Add(new List<summary_value>() { new summary_value(temp_param_str, BrushKeys.Gray8, SeriesMark.INVALID, "", "", false)});
                                                        kdj_value.Add(new List<summary_value>() { new summary_value("当日最新数据，次日9:00更新", BrushKeys.C1, SeriesMark.INVALID, "", "", false) });
                                                    }
                                                    // Pushes the notice and stops, so cells gathered for
                                                    // earlier lines are not shown.
                                                    parent_chart_Widget.FillMainFormulaTitleBarContent(kdj_value);
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Both lookups succeeded, so the previous-bar entry is present.
                                // The mark uses raw values, and NaN on either side leaves INVALID.
                                double next_day_last_value = before_temp_item.ListData[line_no];
                                SeriesMark mark = SeriesMark.INVALID;
                                if (now_last_value > next_day_last_value)
                                    mark = SeriesMark.UP;
                                if (now_last_value < next_day_last_value)
                                    mark = SeriesMark.DOWN;
                                if (item.IsShow)
                                {
                                    string temp_brush = item.Color;
                                    string temp_linename = item.LineName;
                                    string temp_linename_str = "";
                                    if (DicNameToChinese.TryGetValue(temp_linename, out temp_linename_str))
                                    {
                                        temp_linename = temp_linename_str;
                                    }

                                    string temp_demical = item.demical;
                                    string temp_percent = "";
                                    if (string.IsNullOrEmpty(temp_demical))
                                    {
                                        temp_demical = base.price_demical;
                                    }
                                    else if (temp_demical.IndexOf("#") == 0)
                                    {
                                        temp_demical = temp_demical.Substring(1);
                                        temp_percent = "%";
                                    }
                                    string unit_str = "";
                                    double unit = base.get_unit();
                                    // Unit scaling and the % unit type work as in
                                    // UpdateMainFormulaTitle; the % case reloads the raw value,
                                    // undoing the division.
                                    if (unit == 10000.0)
                                    {
                                        unit_str = "万";
                                        now_last_value = now_last_value / unit;
                                    }
                                    else if (unit == 100000000.0)
                                    {
                                        unit_str = "亿";
                                        now_last_value = now_last_value / unit;
                                    }
                                    if (!string.IsNullOrEmpty(item.UnitType))
                                    {
                                        if (item.UnitType == "%")
                                        {
                                            now_last_value = now_temp_item.ListData[line_no];
                                            now_last_value = now_last_value * 100;
                                            unit_str = "%";
                                        }
                                    }

                                    // The brush rules match UpdateMainFormulaTitle, including the
                                    // VOLSTICK test on the extra values at 2 and 4.
                                    if (item.ColorSechm == "COLORSTICK")
                                    {
                                        if (now_last_value > 0)
                                            first_row_value.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical)) + unit_str + temp_percent, BrushKeys.DataRise, mark));
                                        else
                                            first_row_value.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical)) + unit_str + temp_percent, BrushKeys.DataFall, mark));
                                    }
                                    else if (item.ColorSechm == "VOLSTICK")
                                    {
                                        if (now_temp_item.ListOtherData.Count >= 5)
                                        {
                                            //处理多个指标，每个指标颜色不一样的情况
                                            if (now_temp_item.ListOtherData[line_no + 2] <= now_temp_item.ListOtherData[line_no + 4])
                                                first_row_value.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical)) + unit_str + temp_percent, BrushKeys.DataRise, mark));
                                            else
                                                first_row_value.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical)) + unit_str + temp_percent, BrushKeys.DataFall, mark));
                                        }
                                        else
                                        {
                                            //主图成交量柱
                                            //处理多个指标，每个指标颜色不一样的情况
                                            if (double.IsNaN(now_last_value) || now_last_value >= 0)
                                                first_row_value.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical)) + unit_str + temp_percent, BrushKeys.DataRise, mark));
                                            else
                                                first_row_value.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical)) + unit_str + temp_percent, BrushKeys.DataFall, mark));
                                        }

                                    }
                                    else if (temp_brush.IndexOf("#") >= 0)
                                    {
                                        first_row_value.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical)) + unit_str + temp_percent, "kdj.k", mark, item.Color));
                                    }
                                    else
                                    {
                                        string src = IndexedPalette.IndexToBrushKey(item.Color);
                                        if (string.IsNullOrEmpty(temp_brush))
                                        {
                                            // line_no is 0 for every line here, so an empty colour
                                            // falls back to palette index 7.
                                            if (line_no == 0) { temp_brush = "7"; }
                                            else if (line_no == 1) { temp_brush = "15"; }
                                            else if (line_no == 2) { temp_brush = "13"; }
                                            else if (line_no == 4) { temp_brush = "3"; }
                                            else if (line_no == 5) { temp_brush = "6"; }
                                            src = IndexedPalette.IndexToBrushKey(temp_brush);
                                        }
                                        first_row_value.Add(new summary_value(temp_linename + ":" + (double.IsNaN(now_last_value) ? "0.00" : now_last_value.ToString(temp_demical) + unit_str + temp_percent), src, mark));
                                    }

                                }


                            }
                        }
                    }
                    // All visible lines of this pack go into one row, added once.
                    kdj_value_list.Add(first_row_value);
                    // Each call sends a newly built list, so nothing from an earlier call is
                    // carried into this title.
                    this.parent_chart_Widget.FillMainFormulaTitleBarContent(kdj_value_list);
                }
                else
                {
                    List<List<summary_value>> temp = new List<List<summary_value>>();
                    temp.Add(new List<summary_value>() { new summary_value("暂无该日数据", BrushKeys.C1, SeriesMark.INVALID, "", "", false) });
                    // No formula results: the widget gets one fixed notice row in C1, with no
                    // mark.
                    this.parent_chart_Widget.FillMainFormulaTitleBarContent(temp);
                }

            }
            catch (Exception)
            {

            }
        }
    }
}
