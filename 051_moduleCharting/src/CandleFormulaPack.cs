/*
 * Draws the lines of a formula script as a chart pane under a candle chart. plot_series_data loads
 * the script, runs it through PythonFunction over the main pack's visible candles, and keeps each
 * line's values in FormulaDic and its settings in List_Line_info. It then hands the shown lines to
 * DrawPack, which sets the axes and sends each line to a drawing routine chosen by its LineType.
 * summary_from_position and UpdateFormulaTitle read the same two dictionaries to build title text
 * for a selected time and the time before it, and get_move_next_point uses them to step the cross
 * line. is_has_data is reset before each run and set only while drawing, so the title code depends
 * on DrawPack having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.DataModel.Business;
namespace Weldalio.Widgets
{
    /// <summary>
    /// The pack registers itself with ThemeColorEventMananger in the constructor, and
    /// ReceiveWeakEvent answers every theme notification by recomputing through
    /// UpdateSeriseFromMainSeries.
    /// </summary>
    public class CandleFormulaPack : CandleBasePack, IWeakEventListener
    {
	 /// <summary>
	 /// group_manager_id selects the candle_info and the group that later calls use to look up
	 /// stick widths and the main series cache, and it defaults to -1.
	 /// </summary>
	 public CandleFormulaPack(ChartWidget chart_navi, string packname, string displayname, bool is_system, bool is_mainpack, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            this.is_system = is_system;
            this.is_mainpack = is_mainpack;
            // After this registration, each theme color event arrives at ReceiveWeakEvent and
            // redraws the pack with the new colors.
            ThemeColorEventMananger.AddListener(Theme.current, this);
            this.parent_chart_navi = chart_navi;

            // basic_series is added to the canvas before anything is drawn, because every Draw
            // routine below renders through it between OpenRender and CloseRender.
            this.parent_canvas.add_series(basic_series, true);
          
             this.pack_name = packname;
            this.display_name = displayname;
          
          // Both the x axis and the grid lines get the same font family, so labels and grid text
          // stay consistent.
          parent_canvas.axis_x.family=chart_family.af_msyh_line_1;
            parent_canvas.grid_lines.family=chart_family.af_msyh_line_1;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            // The lambda captures this pack, so a resize reruns UpdateSeriseFromMainSeries with
            // true as its second argument, but only while the canvas is visible; a resize of a
            // hidden pane does nothing.
            this.parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible == true)
                {
                    UpdateSeriseFromMainSeries(Security, true);
                }
              
            };          
            
            
        }

        /// <summary>
        /// The manager type, source and event args are ignored, so any event sent through the
        /// manager triggers the same recompute, with false and true as the extra arguments.
        /// Returning true reports the event as handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object source, EventArgs e)
        {
            UpdateSeriseFromMainSeries(Security, false, true);
            return true;
        }


        /// <summary>
        /// Set in the constructor. It names the script file that LoadPythonCode reads, and it is
        /// the key passed to FillFormulaTitleBarContent.
        /// </summary>
        public override string pack_name
        {
            get
            {
                return  _pack_name;
            }
            set
            {
                _pack_name = value;

            }
         }
        /// <summary>
        /// The base text of the title; summary_from_position and UpdateFormulaTitle append the
        /// run's parameters to it.
        /// </summary>
        public override string display_name { get { return _display_name; } set { _display_name = value; } }
      
        /// <summary>
        /// get_need_request_data_ids returns this same list instance each time, so any caller that
        /// changes it changes what later callers see.
        /// </summary>
        readonly List<QuoteField> request_fields = new List<QuoteField> { QuoteFields.close, 
            QuoteFields.rz_money, 
            QuoteFields.rq_money                        
            };
        string _pack_name = "";

        string _display_name = "";
        /// <summary>
        /// ClearReDraw and GetSeriesData set it to F5 for a foreign market and F3 otherwise, then
        /// copy it to both y axes as their format string.
        /// </summary>
        public string price_demical = "F3";//根据最新价格显示三位小数还是5位小数

        /// <summary>
        /// Keyed by time, so GetListDateTime returns its keys in ascending order; ClearDataCache
        /// and ReCalculateDicData both empty it.
        /// </summary>
        SortedDictionary<DateTime, macd_item_data> kdj_dic = new SortedDictionary<DateTime, macd_item_data>();

        //点到点指针做数据能力预留的，把主序列的交易日序号和自己序列的交易日序号对应起来
        Dictionary<int, KeyValuePair<int, bool>> dic_di_bl_index_to_a1 = new Dictionary<int, KeyValuePair<int, bool>>();
        public List<KeyValuePair<DateTime, DateTime>> list_di_bl = new List<KeyValuePair<DateTime, DateTime>>();

        /// <summary>
        /// One inclusive range per entry of get_left_param_name, in the same order;
        /// is_param_correct checks a parameter list against it position by position.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>{new KeyValuePair<int, int>( 0, 999 ),
            new KeyValuePair<int, int>( 0, 999 ),
            new KeyValuePair<int, int>( 0, 999 )};

        public BasicSeries basic_series = new BasicSeries();

        /// <summary>
        /// Maps each line's key to its LineInfo. Every run replaces it with a new dictionary that
        /// PythonFunction fills by reference. Its enumeration order sets the order of lines in the
        /// title and decides which line get_move_next_point follows.
        /// </summary>
        public Dictionary<string, LineInfo>  List_Line_info = new Dictionary<string, LineInfo>();

        /// <summary>
        /// Cleared and refilled on every run. The title code looks up a line's LineName here and
        /// shows the found name instead; a name with no entry is shown unchanged.
        /// </summary>
        public Dictionary<string, string> DicNameToChinese = new Dictionary<string, string>();

        /// <summary>
        /// Reset to NaN at the start of each formula run.
        /// </summary>
        double ya_max = double.NaN;

        /// <summary>
        /// PythonFunction gets this instance through SetDic and fills it during the run. Each
        /// line's key maps to its points by time, and element 0 of a point's ListData is the value
        /// that titles, the test table and the cross line read.
        /// </summary>
        public Dictionary<string, SortedDictionary<DateTime, line_with_base_info>> FormulaDic = new Dictionary<string, SortedDictionary<DateTime, line_with_base_info>>();  //公式的计算数据(指标名字+每条线时间+数值)

        public string _python_code = "";

        /// <summary>The editor's text, run in place of the pack's file when set (the formula editor's test and apply).</summary>
        public string EditorPythonCode = "";

        /// <summary>False until LoadPythonCode took the code; clearing it makes the next restart load it again.</summary>
        public bool is_loaded_python = false;

        /// <summary>
        /// Passed on to PythonFunction.RunAsync by plot_series_data.
        /// </summary>
        public bool is_test_mode = false;

        /// <summary>Set by the main chart's formula pack (CandleMainFormulaPack).</summary>
        public bool is_main_series = false;

        /// <summary>The title shown while the pack has no data (empty: no title).</summary>
        public string empty_title_text = "";

        /// <summary>Whether the script is a system one (under modules) or the user's, and a main-chart one (under Main).</summary>
        public bool is_system;
        public bool is_mainpack;

        /// <summary>
        /// Cleared at the start of each run and set by DrawKLine, DrawAmericanKLine, DrawCurve and
        /// DrawColumn when any point's first value is a number other than zero. When it stays
        /// false, plot_series_data shows the empty title.
        /// </summary>
        public bool is_has_data = false;

        /// <summary>
        /// Both DrawPack overloads store the list they were given before drawing it, so this holds
        /// the last list even when drawing fails.
        /// </summary>
        public List<SeriesListPoint> last_list_line;    //这个变量记录最新一次公式计算的结果
        /// <summary>
        /// Replaced after each run with pf.GetParam(). Its values are joined into the title, so
        /// [12, 26, 9] with display_name "MACD" gives "MACD(12,26,9)".
        /// </summary>
        protected List<int> ListParam = new List<int>();    //记录这次公式计算所用到的参数列表
        /// <summary>
        /// 清空自己的数据
        /// </summary>
        public override void ClearDataCache()
        {
            // Only kdj_dic is emptied; FormulaDic, List_Line_info and the drawn series keep their
            // contents.
            kdj_dic.Clear();
        }

        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        /// <summary>
        /// 图表数据面板包的清除函数
        /// </summary>
        public override void ClearReDraw()
        {
            basic_series.ClearReDraw();
            // The decimal count follows the market: five places for a foreign market, three
            // otherwise. Both y axes take the same format.
            if (Security.Market.IsOneOfForeign()) { price_demical = "F5"; } else { price_demical = "F3"; }
            parent_canvas.axis_ya.format_string = price_demical;
            parent_canvas.axis_y.format_string = price_demical;

            // The base class runs its own clearing after this pack has reset its series and
            // formats.
            base.ClearReDraw();
        }

        /// <summary>
        /// kdj_dic is always created by its initializer, so the null branch is reached only if it
        /// is set to null somewhere.
        /// </summary>
        public override List<DateTime> GetListDateTime()
        {
            if (kdj_dic != null)
            {
                return kdj_dic.Keys.ToList();
            }
            return null;
        }

        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // The index map is cleared when the main series data arrives, so the pack's own
            // indices can be matched to it again.
            dic_di_bl_index_to_a1.Clear();  //得到主序列的数据之后再把自己序列的数据对应上,点到点的指针用到

            kdj_dic.Clear();
        }

        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
        }

        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
             // Same market rule as ClearReDraw, repeated here because this runs on a different
             // call path.
             if (Security.Market.IsOneOfForeign()) { price_demical = "F5"; } else { price_demical = "F3"; }


            macd_ding_beili_series_data render_data = new macd_ding_beili_series_data();
           
           

            // The stick width and gap come from the group's shared candle_info, so this pane's
            // sticks line up with the main candle chart of the same group.
            candle_info c = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            parent_canvas.axis_x.stick_interval = c.interval_width;
            parent_canvas.axis_x.stick_width = c.point_width;
            parent_canvas.grid_lines.stick_interval = c.interval_width;
            parent_canvas.grid_lines.stick_width = c.point_width;
            basic_series.stick_interval = c.interval_width;
            basic_series.stick_width = c.point_width;
            uint y_ratios = get_y_ratios();
            parent_canvas.axis_y.base_value = 0.0;
            // The y range is symmetric about zero. With max 2.4 and min -3.1, mix_value is 3.1; a
            // foreign market adds a tenth (3.41), otherwise 0.001 is added (3.101). A NaN result
            // becomes 0, giving ±0.001, or ±0 for a foreign market.
            var mix_value = Math.Max(Math.Abs(max), Math.Abs(min));
            mix_value = double.IsNaN(mix_value) ? 0 : mix_value;
            if (_security.Market.IsOneOfForeign()) { mix_value += mix_value / 10; } else { mix_value += 0.001; }
            parent_canvas.axis_y.set_single_range(-mix_value, mix_value);
            parent_canvas.axis_ya.base_value = 0.0;
            parent_canvas.axis_ya.set_single_range(-mix_value, mix_value);
            // Eight equal x divisions, get_y_ratios() equal y divisions for both the axes and the
            // grid, and one grid column.
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);


                        parent_canvas.axis_ya.format_string = price_demical;
            parent_canvas.axis_y.format_string = price_demical;
            // The x axis is emptied here. Both DrawPack overloads refill it only when it is empty,
            // so this makes the next draw reload the times.
            parent_canvas.axis_x.clear();

            // The return value is a default DateTime (DateTime.MinValue) and carries no time of
            // the series.
            return new DateTime();
        }

        /// <summary>
        /// Returns label/value pairs for the title at date_time: a name entry first, then one entry
        /// per shown line that has points at both date_time and before_time. The value at
        /// before_time only decides the rise or fall mark.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            try
            {
                if (FormulaDic.Any())
                {
                    DateTime select_time = date_time;
                    // Parameters from the last run are appended in parentheses, one comma after
                    // each value, and the trailing comma is then removed.
                    string formula_title = display_name;    //加上参数
                    if (ListParam.Count > 0)
                    {
                        formula_title += "(";
                        foreach (var value in ListParam)
                        {
                            formula_title += value.ToString() + ",";
                        }

                        formula_title = formula_title.Substring(0 ,formula_title.Length-1);
                        formula_title += ")";
                    }

                    List<KeyValuePair<string, summary_value>> result = new List<KeyValuePair<string, summary_value>>();

                    // The first pair has the title text as its key and an empty value, drawn with
                    // the security-name brush.
                    result.Add(new KeyValuePair<string, summary_value>(formula_title, new summary_value("", "Brush.SecurityName", SeriesMark.invase, "", "")));//公式的名字，

                    foreach (var line in List_Line_info)
                    {
                        string name = line.Key;
                        LineInfo m_line_info = line.Value;
                        // Lines of type MACD_Dbl never appear in the summary.
                        if (m_line_info.Type == "MACD_Dbl")
                        {
                            continue;
                        }
                        SortedDictionary<DateTime, line_with_base_info> line_with_base_val = null;
                        if (FormulaDic.TryGetValue(name, out line_with_base_val))  //多条线中的一条
                        {
                                line_with_base_info a1 = null;
                                line_with_base_info b1 = null;
                                // A line is left out when either time is missing from it, so the
                                // first time of a series, which has no earlier time, adds no line
                                // values.
                                if (line_with_base_val.TryGetValue(select_time, out a1) && line_with_base_val.TryGetValue(before_time, out b1))
                                {
                                    int index = 0;
                                    var a_1 = a1.ListData[index];

                                //如果当前的数据为空了，就需要加一条提示了----1
                                //如果全部的数据都全部读进来了，那么就显示全部的数据
                                //如果全部的数据没有读进来，那么就显示一条文字，加上这个数据要到次日之后才会出来
                                if (double.IsNaN(a_1))
                                    {
                                        // A NaN value before any data was drawn makes the whole
                                        // summary empty, not just this line.
                                        if (!is_has_data)
                                        {
                                            return new List<KeyValuePair<string, summary_value>>();
                                        }


                                    GroupGather g = null;
                                    // When the NaN value falls on the group's last cached candle,
                                    // the summary ends with a single notice entry after the title.
                                    // Otherwise the NaN goes on through the formatting below and
                                    // is shown as "0.00".
                                    if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out g))
                                    {
                                        if (g.main_serise.group_main_series_cache_dic.Count > 0)
                                        {
                                            var last_time = g.main_serise.group_main_series_cache_dic.Last().Key;
                                            if (last_time.CompareTo(date_time) == 0)
                                            {
                                                result.Add(new KeyValuePair<string, summary_value>("当日最新数据，次日9:00更新", new summary_value("", "Brush.TextHighlight", SeriesMark.invase, "", "")));
                                                return result;
                                            }
                                        }
                                    }
                                        
                                    }

                                // The previous value only sets the mark: with a_1 = 5 and a_2 = 3
                                // the mark is bad, with a_1 = 3 it is good, and equal values keep
                                // invase.
                                var a_2 = b1.ListData[index];
                                    SeriesMark seriseMark = SeriesMark.invase;
                                    if (a_1 > a_2) { seriseMark = SeriesMark.bad; }
                                    else if (a_1 < a_2)
                                    {
                                        seriseMark = SeriesMark.good;
                                    }
                                    // A hidden line adds no entry, but index is still advanced
                                    // below.
                                    if (m_line_info.IsShow == true)
                                    {
                                    string the_color = m_line_info.Color;
                                        string displayName = m_line_info.LineName;
                                        string ChineseName = "";
                                        if (DicNameToChinese.TryGetValue(displayName, out ChineseName))
                                        {
                                        displayName = ChineseName;
                                        }
                                        string demical = m_line_info.demical;
                                        string unit = "";
                                        // A format that starts with "#" is stripped of it and
                                        // gives a percent suffix, so "#F2" shows 12.345 as
                                        // "12.35%".
                                        if (demical.IndexOf("#") == 0) 
                                    {
                                        demical = demical.Substring(1);
                                        unit = "%";                                       
                                    }
                                            string strUnitType = "";
                                            // Any non-empty UnitType scales the value by
                                            // get_unit(), which reads the y axis range. With a top
                                            // of 35000, the unit is 10000 and 35000 shows as
                                            // "3.500万" under F3.
                                            if (!string.IsNullOrEmpty(m_line_info.UnitType))
                                            {
                                                double m_unit = get_unit();
                                                if (m_unit == 10000)
                                                {
                                                    strUnitType = "万";
                                                    a_1 /= m_unit;
                                                }
                                                else if (m_unit == 100000000)
                                                {
                                                    strUnitType = "亿";
                                                    a_1 /= m_unit;
                                                }
                                            }
                                    // A COLORSTICK line is colored by sign: values above zero use
                                    // the rise brush, while zero, negative and NaN use the fall
                                    // brush.
                                    if (m_line_info.ColorSechm == "COLORSTICK")    //柱线
                                        {
                                            if (a_1 > 0)
                                            {
                                                result.Add(new KeyValuePair<string, summary_value>(displayName + ":", new summary_value(double.IsNaN(a_1) ? "0.00" : a_1.ToString(demical) + strUnitType + unit, "Brush.Rise", seriseMark, "", "")));
                                            }
                                            else
                                            {
                                                result.Add(new KeyValuePair<string, summary_value>(displayName + ":", new summary_value(double.IsNaN(a_1) ? "0.00" : a_1.ToString(demical) + strUnitType + unit, "Brush.Fall", seriseMark, "", "")));
                                            }
                                        }
                                        else if (m_line_info.ColorSechm == "VOLSTICK")  //绘制成交量
                                        {
                                            // A VOLSTICK line with more than four extra values
                                            // uses the rise brush when extra value 2 is less than
                                            // or equal to extra value 4, and the fall brush
                                            // otherwise. Without those extra values it falls back
                                            // to the sign, where NaN counts as rising.
                                            if (a1.ListOtherData.Count > 4)
                                            {
                                                if (a1.ListOtherData[2] <= a1.ListOtherData[4]) //指定索引位置的值
                                                {
                                                    result.Add(new KeyValuePair<string, summary_value>(displayName + ":", new summary_value(double.IsNaN(a_1) ? "0.00" : a_1.ToString(demical) + strUnitType + unit, "Brush.Rise", seriseMark, "", "")));
                                                }
                                                else
                                                {
                                                    result.Add(new KeyValuePair<string, summary_value>(displayName + ":", new summary_value(double.IsNaN(a_1) ? "0.00" : a_1.ToString(demical) + strUnitType + unit, "Brush.Fall", seriseMark, "", "")));
                                                }
                                            }
                                            else
                                            {
                                                if (double.IsNaN(a_1) || a_1 >= 0)
                                                {
                                                    result.Add(new KeyValuePair<string, summary_value>(displayName + ":", new summary_value(double.IsNaN(a_1) ? "0.00" : a_1.ToString(demical) + strUnitType + unit, "Brush.Rise", seriseMark, "", "")));
                                                }
                                                else
                                                {
                                                    result.Add(new KeyValuePair<string, summary_value>(displayName + ":", new summary_value(double.IsNaN(a_1) ? "0.00" : a_1.ToString(demical) + strUnitType + unit, "Brush.Fall", seriseMark, "", "")));
                                                }
                                            }
                                    }
                                    else
                                        {
                                            // A color containing "#" is taken as a literal color.
                                            // It is passed as the fourth argument together with
                                            // the "kdj.k" brush key.
                                            if (the_color.IndexOf("#") >= 0)
                                            {
                                                result.Add(new KeyValuePair<string, summary_value>(displayName + ":", new summary_value(double.IsNaN(a_1) ? "0.00" : a_1.ToString(demical) + strUnitType + unit, "kdj.k", seriseMark, m_line_info.Color, "")));
                                            }
                                            else
                                            {
                                                // Any other color is a palette index. An empty color
                                                // gets a fallback index chosen by index, which is 0
                                                // for each line at this point, and is then mapped to
                                                // a brush key again.
                                                string brushkey = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(m_line_info.Color);
                                                if (string.IsNullOrEmpty(the_color))
                                                {
                                                    if (index == 0)
                                                    {
                                                        the_color = "7";
                                                    }
                                                    else if (index == 1)
                                                    {
                                                        the_color = "15";
                                                    }
                                                    else if (index == 2)
                                                    {
                                                        the_color = "13";
                                                    }
                                                    else if (index == 4)
                                                    {
                                                        the_color = "3";
                                                    }
                                                    else if (index == 5)
                                                    {
                                                        the_color = "6";
                                                    }
                                                    brushkey = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(the_color);
                                                }
                                                result.Add(new KeyValuePair<string, summary_value>(displayName + ":", new summary_value(double.IsNaN(a_1)
                                                    ? "0.00" : a_1.ToString(demical) + strUnitType + unit, brushkey, seriseMark, "", "")));
                                            }
                                        }
                                    }
                                    index++;
                                }

                        }
                    }
                    // Any exception thrown while building the summary is caught below, and an
                    // empty list is returned.
                    return result;
                                  
                }
            }
            catch (Exception) { }
            return new List<KeyValuePair<string, summary_value>>();
            
        }

        /// <summary>
        /// Moves the cross line along the first entry of List_Line_info only, because the loop
        /// breaks after its first pass. offest -1 and 1 step one time back or forward, and -1000
        /// and 1000 jump to the first and the last time. Any other value leaves the index at 0.
        /// y_value receives the line's first value at the chosen time.
        /// </summary>
        public virtual Point get_move_next_point(int offest, DateTime date_time, ref double y_value)
        {
            Point ret = new Point();
            if (FormulaDic.Any())
            {
                int last_index = 0;
                foreach (var name in List_Line_info)
                {
                    string key = name.Key;
                    SortedDictionary<DateTime, line_with_base_info> line_with_base_val = null;
                    if (FormulaDic.TryGetValue(key, out line_with_base_val)) //多条线中的一条
                    {
                        var date_list = line_with_base_val.Keys.ToList();
                        // BinarySearch returns the bitwise complement of the insertion point for a
                        // time that is not present. That negative number becomes 0 through the
                        // clamp below, or through the step.
                        int time_index = date_list.BinarySearch(date_time);

                        if (offest == -1)
                        {
                            last_index = time_index - 1;
                        }
                        else if (offest == 1)
                        {
                            last_index = time_index + 1;
                        }
                        else if (offest == -1000)
                        {
                            last_index = 0;
                        }
                        else if (offest == 1000)
                        {
                            last_index = date_list.Count - 1;
                        }

                        // The index is clamped to the list bounds, so stepping past either end
                        // stays on the end point.
                        if (last_index < 0)
                        {
                            last_index = 0;
                        }
                        if (last_index > date_list.Count - 1)
                        {
                            last_index = date_list.Count - 1;
                        }
                        line_with_base_info line_info = null;
                        if (line_with_base_val.TryGetValue(date_list[last_index], out line_info) && line_info.ListData.Count > 0)
                        {
                            candle_info stick = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                            // The index is also capped at two below the number of sticks that fit.
                            // With a plot width of 800, point width 6 and gap 2, 100 sticks fit,
                            // so the index can be at most 98.
                            var max_point_num = (int)(parent_canvas.plot_area.Width / (stick.point_width + stick.interval_width));

                            last_index = Math.Min(last_index, max_point_num - 2);
                            ret = point_to_candle_crosee_line_drawing_point(last_index, line_info.ListData[0]
                                 , stick.point_width, stick.interval_width);
                            y_value = line_info.ListData[0];
                        }
                    }
                    // This break ends the loop after the first line, whether or not it was found
                    // in FormulaDic.
                    break;
                }              
            }
            return ret;
        }

        /// <summary>
        /// Converts a stick index and value into canvas coordinates. With index 3, stick width 6,
        /// gap 2, default margin 10 and plot left 0, x is 3*8 + 10 + 0 + 3 = 37, the middle of the
        /// fourth stick.
        /// </summary>
        public Point point_to_candle_crosee_line_drawing_point(int index, double value, double stick_width, double stick_interval)
        {
            Point base_point = parent_canvas.plot_area.TopLeft;
            double plot_width = parent_canvas.plot_area.Width; 
            double plot_height = parent_canvas.plot_area.Height;
            double translated_x = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + base_point.X + stick_width / 2.0;
            // The y coordinate comes from axis_y's ratio for the value, flipped so that larger
            // values sit higher, then offset by the plot top. It therefore depends on the range
            // DrawX_Y set last.
            double translated_y = Misc.fix_position_value(plot_height *
                (1.0 - parent_canvas.axis_y.value_to_ratio(value, double.NaN)) + base_point.Y);


            return new Point(translated_x, translated_y);
        }
       
        public override void move_to_first_point(bool is_first)
        {

        }

        public override List<string> get_left_param_name()
        {
			// Three labels, one for each range in list_min_max, in the same order.
			return new List<string>(){ "短周期", "长周期", "移动平均周期"};
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// Only a list of exactly three values passes, each within its own inclusive range. With
        /// the 0..999 ranges, [12, 26, 9] passes, while [12, 26] and [1000, 26, 9] fail.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3)
            {
                if (load_list_param[0] >= list_min_max[0].Key &&
                    load_list_param[0] <= list_min_max[0].Value &&
                    load_list_param[1] >= list_min_max[1].Key &&
                    load_list_param[1] <= list_min_max[1].Value &&
                    load_list_param[2] >= list_min_max[2].Key &&
                    load_list_param[2] <= list_min_max[2].Value
                    )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 处理公式导出的数据
        /// </summary>
        public async System.Threading.Tasks.Task<ClassCalculateData> CalculateDataByFormulaAsync(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> data,
            int begin_index, int end_index, string python_code, bool is_test_mode = false)
        {
            // Each run starts from empty state: the formula data, the data flag, the y-axis
            // maximum, the line settings and the name map are all reset before the script runs, so
            // nothing from an earlier run can appear in the titles.
            ClassCalculateData calculated = new ClassCalculateData();
            FormulaDic.Clear();
            is_has_data = false;
            ya_max = double.NaN;
            List<SeriesListPoint> list_line = new List<SeriesListPoint>();
            // List_Line_info gets a new dictionary instead of being cleared. Anything that kept
            // the old reference keeps the previous run's settings.
            List_Line_info = new Dictionary<string, LineInfo>();
            DicNameToChinese.Clear();
            PythonFunction pf = new PythonFunction(pack_name, data, new Dictionary<string, SortedDictionary<DateTime, formula_item_data>>(), ref List_Line_info,ref DicNameToChinese);
            // With SetDic, the run writes its per-line values straight into FormulaDic, which the
            // title and cross-line code read afterwards.
            pf.SetDic(FormulaDic);
            // The main pack's candles from begin_index to end_index are handed to the script
            // together with the security, candle_period and the test-mode flag.
            RetClass ret = await pf.RunAsync(Security, begin_index, end_index, true, candle_period, python_code, 0, is_test_mode);
            is_run_finish = ret.is_run_finish;
            // GetLastTime is called before lasttime and lasttime_before are read, and these two
            // times become the default title times in plot_series_data.
            pf.GetLastTime();
            calculated.lasttime = pf.lasttime;
            calculated.lasttimebefore = pf.lasttime_before;
            ListParam = pf.GetParam();
            // Only lines marked IsShow are returned for drawing. Hidden lines stay in FormulaDic
            // and List_Line_info.
            foreach (var value in ret.dicListPoint)
            {
                var line = value.Value;
                var name = value.Key;
                if (line.IsShow == true )
                {
                    // Lines with the Palette scheme take their color from their LineInfo palette
                    // index. An unknown name passes an empty index.
                    if (line.schemes == Color_Schemes.Palette)
                    {
                        line.color = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrush(GerLineColor(name, List_Line_info)).Color;
                    }
                    list_line.Add(line);
                }
               
            }

            calculated.caled_data = list_line;
            return calculated;
        }

        /// <summary>False while the last run was still going when its wait ended (the formula editor clears it before a test).</summary>
        public bool is_run_finish = true;

        /// <summary>The formula editor whose test or apply ran the code last: it gets the run's table, or its error.</summary>
        public FuncEditor CurFuncEditor;

        /// <summary>The run's values for the editor's test pane: a row per time, a column per line (a line's first value).</summary>
        private System.Data.DataTable TestTable()
        {
            // The first column holds the time and each FormulaDic key becomes a double column.
            // Rows are the union of all lines' times in ascending order, and a line with no point
            // at a time leaves its cell as DBNull.
            var table = new System.Data.DataTable();
            table.Columns.Add("时间", typeof(DateTime));
            foreach (string name in FormulaDic.Keys)
                table.Columns.Add(name, typeof(double));
            foreach (DateTime time in FormulaDic.Values.SelectMany(line => line.Keys).Distinct().OrderBy(t => t))
            {
                System.Data.DataRow row = table.NewRow();
                row["时间"] = time;
                foreach (var line in FormulaDic)
                    if (line.Value.TryGetValue(time, out line_with_base_info value) && value.ListData.Count > 0)
                        row[line.Key] = value.ListData[0];
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Takes the code the pack runs: the editor's text when set, else the pack's script file (a
        /// candle one, under modules for a system pack or the user's folder, in Main for a main-chart
        /// pack), read as GB2312 as 002's formula handler reads it.
        /// </summary>
        public void LoadPythonCode()
        {
            // Editor text takes precedence, so a test or apply from the formula editor runs the
            // editor's code even if a script file exists.
            if (!string.IsNullOrEmpty(EditorPythonCode))
            {
                _python_code = EditorPythonCode;
            }
            else
            {
                string path = IndicatorFileHelper.GetFormulaIndicatorPath(pack_name, true, is_system, is_mainpack, false, false, false);
                // A missing file gives empty code, which is still marked as loaded, so the file is
                // not read again until is_loaded_python is cleared.
                _python_code = System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path, System.Text.Encoding.GetEncoding("GB2312")) : "";
            }
            is_loaded_python = true;
        }

        /// <summary>Runs the formula again over the main pack's candles, taking the code again when is_loaded_python was cleared.</summary>
        public void RestartCandlePack()
        {
            // The code is loaded only when the flag was cleared, so a restart otherwise reruns the
            // code already held.
            if (!is_loaded_python)
                LoadPythonCode();
            UpdateSeriseFromMainSeries(Security, false, true);
        }

        /// <summary>
        /// Runs the formula over the visible candles of the main pack, draws its lines and sets the
        /// title: the emptied one when the run gave no data; while the cross line is shown over the
        /// chart the title follows the mouse and is left alone.
        /// </summary>
        public override async void plot_series_data(Security CurPacksSecurity)
        {
            // Without a group main pack, or while its cache is empty, nothing is calculated or
            // drawn.
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic = group_main_pack?.group_main_series_cache_dic;
            if (dic == null || dic.Count == 0)
                return;
            if (!is_loaded_python)
                LoadPythonCode();
            candle_info info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            basic_series.stick_interval = info.interval_width;
            basic_series.stick_width = info.point_width;
            // The run covers the visible candles from the plot start index. With 500 cached
            // candles, a start index of 400 and 120 visible, end_index is min(499, 520) = 499.
            int end_index = Math.Min(dic.Count - 1, info.m_plot_start_index + visible_count());
            ClassCalculateData calculated;
            try
            {
                // The exception filter catches an error only when an editor is attached. Without
                // one, the exception leaves this async void method.
                calculated = await CalculateDataByFormulaAsync(dic, info.m_plot_start_index, end_index, _python_code, is_test_mode);
            }
            catch (Exception ex) when (CurFuncEditor != null)
            {
                // A run the formula editor started shows its error there.
                CurFuncEditor.HandleErrorMessage(ex.Message);
                return;
            }
            // The editor's test table is filled once per button press (002's formula handler's rule).
            if (CurFuncEditor != null && CurFuncEditor.is_btn_click)
            {
                // The flag is cleared before the table is filled, so later redraws such as resizes
                // or theme changes do not send the table again.
                CurFuncEditor.is_btn_click = false;
                CurFuncEditor.UpdateTestState(TestTable());
            }
            // Drawing sets is_has_data, so it has to happen before the check below.
            DrawPack(calculated.caled_data);
            // When nothing was drawn, the title is emptied. When there is data, the title is set
            // to the run's last time only while the mouse is outside the chart or the cross line
            // is off; otherwise the cross line drives the title.
            if (!is_has_data)
                UpdateFormulaTitle(calculated.lasttimebefore, calculated.lasttime, true);
            else if (!parent_chart_Widget.IsMouseOver || !parent_chart_Widget.menu_is_show_cross_line)
                UpdateFormulaTitle(calculated.lasttimebefore, calculated.lasttime, false);
        }
        /// <summary>
        /// 得到画出线的颜色
        /// </summary>
        /// <param name="name"></param>
        /// <param name="List_Line_info"></param>
        /// <returns></returns>
        private string GerLineColor(string name, Dictionary<string, LineInfo> List_Line_info)
        {
            // Returns the line's palette index, or an empty string for a name not in the
            // dictionary.
            LineInfo m_LineInfo = null;
            if (List_Line_info.TryGetValue(name, out m_LineInfo))
            {
                return m_LineInfo.Color;
            }
            return "";
        }

        /// <summary>
        /// 设置公式CandleFormulaPack和设置公式FormulaPanePack的标题
        /// </summary>
        /// <param name="select_before_date">上一个日期</param>
        /// <param name="select_time">当前日期</param>
        /// <param name="is_empty_title">是否从显示第一列转到显示最新一天，置空数据</param>
        public virtual void UpdateFormulaTitle(DateTime select_before_date, DateTime select_time, bool is_empty_title = false)
        {
            // The empty form sends an empty content list for this pack's name, which clears its
            // title.
            if (is_empty_title)
            {
                TitleBarDataNotifyEventArgs args = new TitleBarDataNotifyEventArgs();
                args.index = 1;
                List<summary_value> temp = new List<summary_value>();
                parent_chart_Widget.FillFormulaTitleBarContent(pack_name,temp,
                    GetType(), args);
                return;
            }

            try
            {


                // This repeats summary_from_position's rules, but each line becomes a single text
                // such as "DIF:0.125" and the whole list is sent to the title bar at once.
                if (FormulaDic.Any())
                {
               
                    DateTime select_time_TEST = select_time;
                    List<summary_value> sign = new List<summary_value>();
                    //MACD(12.26.9)                
                    string formula_title = display_name;    //加上参数
                    if (ListParam.Count > 0)
                    {
                        formula_title += "(";
                        foreach (var value in ListParam)
                        {
                            formula_title += value.ToString() + ",";
                        }

                        formula_title = formula_title.Substring(0, formula_title.Length - 1);
                        formula_title += ")";
                    }
 
                    sign.Add(new summary_value(formula_title, "Brush.SecurityName", SeriesMark.invase, "", ""));
                    foreach (var line in List_Line_info)
                    {
                            string name = line.Key;
                            LineInfo m_line_info = line.Value;
                        if (m_line_info.Type == "MACD_Dbl")
                        {
                            continue;
                        }
                        SortedDictionary<DateTime, line_with_base_info> line_with_base_val = null;
                        if (FormulaDic.TryGetValue(name, out line_with_base_val))
                        {
                            line_with_base_info a1 = null;
                            line_with_base_info b1 = null;
                            // Both times must exist in the line; otherwise the line is left out of
                            // the title.
                            if (line_with_base_val.TryGetValue(select_time_TEST, out a1) && line_with_base_val.TryGetValue(select_before_date, out b1))
                            {
                                int index = 0;

                                    var a_1 = a1.ListData[index];

                                //如果当前的数据为空了，就需要加一条提示了----1
                                //如果全部的数据都全部读进来了，那么就显示全部的数据
                                //如果全部的数据没有读进来，那么就显示一条文字，加上这个数据要到次日之后才会出来
                                if (double.IsNaN(a_1))
                                {
                                    // A NaN before any data was drawn returns without sending
                                    // anything, so the title bar keeps its previous content.
                                    if (!is_has_data)
                                    {
                                        return;
                                    }

                                    GroupGather g = null;
                                    if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out g))
                                    {
                                        if (g.main_serise.group_main_series_cache_dic.Count > 0)
                                        {                                           
                                            var last_time = g.main_serise.group_main_series_cache_dic.Last().Key;
                                            if (last_time.CompareTo(select_time_TEST) == 0)
                                            {
                                                List<summary_value> sign2 = new List<summary_value>();
                                                //MACD(12.26.9)
                                                sign2.Add(new summary_value(formula_title, "Brush.SecurityName", SeriesMark.invase, "", ""));
                                                sign2.Add(new summary_value("当日最新数据，次日9:00更新", "Brush.TextHighlight", SeriesMark.invase, "", ""));

                                                // On the group's last candle, the notice replaces
                                                // the whole title (name plus notice) and no line
                                                // values are shown.
                                                parent_chart_Widget.FillFormulaTitleBarContent(pack_name, sign2,
                                                   GetType(), null);
                                                return;
                                            }
                                        }
                                    }

                                }

                                // Same rule as in the summary: a value above the previous one is
                                // marked bad, below it good, and equal values keep invase.
                                var a_2 = b1.ListData[index];
                                    SeriesMark seriseMark = SeriesMark.invase;
                                    if (a_1 > a_2) { seriseMark = SeriesMark.bad; }
                                    else if (a_1 < a_2)
                                    {
                                        seriseMark = SeriesMark.good;
                                    }
                                    if (m_line_info.IsShow == true)
                                    {
                                    string the_color = m_line_info.Color;
                                        string displayName = m_line_info.LineName;
                                        string ChineseName = "";
                                        if (DicNameToChinese.TryGetValue(displayName, out ChineseName))
                                        {
                                            displayName = ChineseName;
                                        }
                                        string demical = m_line_info.demical;
                                        string unit = "";
                                        if (demical.IndexOf("#") == 0)
                                    {
                                        demical = demical.Substring(1);
                                        unit = "%";
                                    }
                                            string strUnitType = "";
                                            if (!string.IsNullOrEmpty(m_line_info.UnitType))
                                            {
                                                double m_unit = get_unit();
                                                if (m_unit == 10000)
                                                {
                                                    strUnitType = "万";
                                                    a_1 /= m_unit;
                                                }
                                                else if (m_unit == 100000000)
                                                {
                                                    strUnitType = "亿";
                                                    a_1 /= m_unit;
                                                }
                                            }
                                    if (m_line_info.ColorSechm == "COLORSTICK")    //柱线
                                        {
                                            if (a_1 > 0)
                                            {
                                                // The value, unit and percent suffix are joined onto
                                                // the line name, for example "VOL:3.500万" for a
                                                // COLORSTICK line whose axis top is above 10000.
                                                sign.Add(new summary_value(displayName + ":" + (double.IsNaN(a_1) ? "0.00" : a_1.ToString(demical) ) + strUnitType + unit, "Brush.Rise", seriseMark, "", ""));
                                            }
                                            else
                                            {
                                                sign.Add(new summary_value(displayName + ":" + (double.IsNaN(a_1) ? "0.00" : a_1.ToString(demical) ) + strUnitType + unit, "Brush.Fall", seriseMark, "", ""));
                                            }
                                        }
                                        else if (m_line_info.ColorSechm == "VOLSTICK")  //绘制成交量
                                        {
                                            if (a1.ListOtherData.Count > 4)
                                            {
                                                if (a1.ListOtherData[2] <= a1.ListOtherData[4]) //指定索引位置的值
                                                {
                                                    sign.Add(new summary_value(displayName + ":" + (double.IsNaN(a_1) ? "0.00" : a_1.ToString(demical)) + strUnitType + unit, "Brush.Rise", seriseMark, "", ""));
                                                }
                                                else
                                                {
                                                    sign.Add(new summary_value(displayName + ":" + (double.IsNaN(a_1) ? "0.00" : a_1.ToString(demical)) + strUnitType + unit, "Brush.Fall", seriseMark, "", ""));
                                                }
                                            }
                                            else
                                            {
                                                if (double.IsNaN(a_1) || a_1 >= 0)
                                                {
                                                    sign.Add(new summary_value(displayName + ":" + (double.IsNaN(a_1) ? "0.00" : a_1.ToString(demical)) + strUnitType + unit, "Brush.Rise", seriseMark, "", ""));
                                                }
                                                else
                                                {
                                                    sign.Add(new summary_value(displayName + ":" + (double.IsNaN(a_1) ? "0.00" : a_1.ToString(demical)) + strUnitType + unit, "Brush.Fall", seriseMark, "", ""));
                                                }
                                            }
                                    }
                                    else
                                        {
                                            if (the_color.IndexOf("#") >= 0)
                                            {
                                                sign.Add(new summary_value(displayName + ":" + (double.IsNaN(a_1) ? "0.00" : a_1.ToString(demical)) + strUnitType + unit, "kdj.k", seriseMark, m_line_info.Color, ""));
                                            }
                                            else
                                            {
                                                string brushkey = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(m_line_info.Color);
                                                if (string.IsNullOrEmpty(the_color))
                                                {
                                                    if (index == 0)
                                                    {
                                                        the_color = "7";
                                                    }
                                                    else if (index == 1)
                                                    {
                                                        the_color = "15";
                                                    }
                                                    else if (index == 2)
                                                    {
                                                        the_color = "13";
                                                    }
                                                    else if (index == 4)
                                                    {
                                                        the_color = "3";
                                                    }
                                                    else if (index == 5)
                                                    {
                                                        the_color = "6";
                                                    }
                                                    brushkey = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(the_color);
                                                }
                                                sign.Add(new summary_value(displayName + ":" + (double.IsNaN(a_1)
                                                    ? "0.00" : a_1.ToString(demical) + strUnitType + unit), brushkey, seriseMark, "", ""));
                                            }
                                        }
                                    }
                                    index++;

                            }
                        }
                    }

                    // The title is sent only after every line has been processed, so a line
                    // skipped for missing times just drops out of it.
                    parent_chart_Widget.FillFormulaTitleBarContent(pack_name, sign,
                          GetType(), null);
                   
                }
                else
                {
                    // Without any formula data, a single highlighted message is sent through
                    // FillTitleBarContent rather than the formula title method.
                    List<summary_value> result = new List<summary_value>();                  
                    result.Add(new summary_value("暂无该日数据", "Brush.TextHighlight", SeriesMark.invase, "", ""));
                    parent_chart_Widget.FillTitleBarContent(result, GetType(), null);
                }           
            }
            catch (Exception) { }
                      
        }

        /// <summary>
        /// The unit comes from the top of axis_y's first range. Above 100000000 it is 100000000,
        /// above 10000 it is 10000, and otherwise 1; a top of exactly 10000 gives 1.
        /// </summary>
        protected double get_unit()
        {
            int m_unit = 1;//乘以数量级别

            double max_value = parent_canvas.axis_y.ranges[0].max;
            if (max_value > 100000000)
            {
                m_unit = 100000000;
            }
            else if (max_value > 10000)
            {
                m_unit = 10000;
            }
            return m_unit;
        }

        /// <summary>
        /// 根据公式的数据绘制Y刻度数据
        /// </summary>
        /// <param name="max"></param>
        /// <param name="min"></param>
        /// <param name="type"></param>
        /// <param name="ya_max"></param>
        public virtual void DrawX_Y(double min, double max, LineType type,double ya_max)
        {
            // Stick sizes are copied again from the group's candle_info, so the x axis, the grid
            // and the series stay in step with the main chart.
            candle_info stick = candle_instance.get_instance().get_candle_info(m_group_manager_id);
       
            parent_canvas.axis_x.stick_interval = stick.interval_width;
            parent_canvas.axis_x.stick_width = stick.point_width;
            parent_canvas.grid_lines.stick_interval = stick.interval_width;
            parent_canvas.grid_lines.stick_width = stick.point_width;
            basic_series.stick_interval = stick.interval_width;
            basic_series.stick_width = stick.point_width;
            uint y_ratios = get_y_ratios();

            parent_canvas.axis_y.base_value = 0.0;   //基准点为0

            // Math.Max returns NaN if either bound is NaN. In that case both ranges are set to
            // NaN, the layout is applied and the axes are drawn without format or unit changes.
            double mix_value = Math.Max(Math.Abs(max), Math.Abs(min));
            if (double.IsNaN(mix_value))
            {
                parent_canvas.axis_y.set_single_range(-mix_value, mix_value);
                parent_canvas.axis_ya.set_single_range(-mix_value, mix_value);
                parent_canvas.axis_ya.base_value = 0.0;
                parent_canvas.axes.x_ratios = Misc.average_layout(8);
                parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);
                parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);
                parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();
                return;
            }

            // The padding only affects the GSZF range: with max 4 and min -2, mix_value 4 becomes
            // 4.4 for a foreign market and 4.001 otherwise, giving a range of 0 to that value.
            if (_security.Market.IsOneOfForeign()) { mix_value += mix_value / 10; } else { mix_value += 0.001; }
            if (type == LineType.GSZF)
            {
                parent_canvas.axis_y.set_single_range(0, mix_value);
                parent_canvas.axis_ya.set_single_range(0, mix_value);
            }
            else if (type == LineType.MIX)
            {
                // MIX and every other type use the unpadded min and max unchanged.
                parent_canvas.axis_y.set_single_range(min, max);
                parent_canvas.axis_ya.set_single_range(min, max);
            }
            else
            {
                parent_canvas.axis_y.set_single_range(min, max);
                parent_canvas.axis_ya.set_single_range(min, max);
            }
            parent_canvas.axis_ya.base_value = 0.0;

            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // F3 with units hidden is the default, and the loop below can override it from the
            // line settings.
            parent_canvas.axis_ya.format_string = "F3";
            parent_canvas.axis_y.format_string = "F3";
            parent_canvas.axis_y.show_unit = false;
            parent_canvas.axis_ya.show_unit = false;
            // The loop stops at the first line that has a UnitType or a format. A UnitType of
            // "Y,YA" turns on units for both axes, and in that case that line's format is not
            // applied.
            if (List_Line_info.Count > 0)
            {
                foreach (var line in List_Line_info)
                {
                    var linInfo = line.Value;
                    if (!string.IsNullOrEmpty(linInfo.UnitType))
                    {
                        var strArr = linInfo.UnitType.Split(',');
                        if (strArr != null)
                        {
                            foreach (var item in strArr)
                            {
                                if (item == "Y")
                                {
                                    parent_canvas.axis_y.show_unit = true;
                                }
                                else if (item == "YA")
                                {
                                    parent_canvas.axis_ya.show_unit = true;
                                }
                            }
                        }
                        break;
                    }

                    if (!string.IsNullOrEmpty(linInfo.demical))
                    {
                        var demical = linInfo.demical;
                        if (demical.IndexOf("#") == 0)
                        {
                            demical = demical.Substring(1);                           
                        }
                                               
                        parent_canvas.axis_ya.format_string = demical;
                        parent_canvas.axis_y.format_string = demical;
                        break;
                    }
                }
            }

            // Grid lines and axes are redrawn only after all ranges, ratios and formats are set.
            parent_canvas.plot_gridlines();
            parent_canvas.plot_axes();

        }

        //传进来的是整个line的数据
        public void DrawPack(List<SeriesListPoint> list_line)
        {
            try
            {
                // From here on, drawing errors are swallowed by the catch below, and the pane
                // keeps whatever was rendered so far.
                last_list_line = list_line;  //保存本次公式计算的结果
                parent_canvas.axis_x.clear();
                basic_series.OpenRender();
                bool first = true;
                double header_max = double.NaN;
                double footer_min = double.NaN;
                foreach (var seires in list_line)
                {
                    // The shared bounds come only from series without their own axis. For highs 3
                    // and 5 and lows -1 and 0, header_max is 5 and footer_min is -1.
                    if (double.IsNaN(seires.ya_high))
                    {
                        if (double.IsNaN(header_max)) { header_max = seires.high; }
                        if (double.IsNaN(footer_min)) { footer_min = seires.low; }
                        if (header_max < seires.high)
                        {
                            header_max = seires.high;
                        }
                        if (footer_min > seires.low)
                        {
                            footer_min = seires.low;
                        }
                    }
                }
                double max_ya = double.NaN; //记录最大的ya轴的数值
                foreach (var seires in list_line)
                {
                    if (!double.IsNaN(seires.ya_high))
                    {                        
                        //将ya暂放到此处
                        max_ya = seires.ya_high;
                        // A series with its own axis puts its ya_high into auction_max now, before
                        // the series are drawn.
                        parent_canvas.axis_ya.auction_max = max_ya; //防止多个序列来回闪动，这里先初始化一下，后续会从公式系列来覆盖这里
                    }
                    else if (first && parent_canvas.axis_x.is_empty())
                    {
                        // All lines share the same time scale, so the first series without its own
                        // axis fills the x axis, and only when it is empty.
                        foreach (var value in seires.ListData)   //所有线的横轴坐标是一样的
                        {
                            parent_canvas.axis_x.add(value.time);
                        }
                        // max_ya holds only the ya_high of series earlier in the list, NaN if none
                        // came before.
                        DrawX_Y(footer_min, header_max, seires.type, max_ya);
                        first = false;
                    }
                }

                // Lines are drawn after the axes, since the series routines place points using the
                // axis state set above.
                DrawLines(list_line);
                basic_series.CloseRender();
            }
            catch (Exception) { }

        }
        /// <summary>
        /// The main-chart form: the lines are laid over the candle chart's own axes, the x axis holding
        /// the given scales and every line without an axis of its own spanning the candle range (high,
        /// low), so the candles keep their axes.
        /// </summary>
        public void DrawPack(List<SeriesListPoint> list_line, List<DateTime> scales, double high, double low)
        {
            // This overload does not lay out the y axes. The candle chart's own axes stay in place
            // and the lines are scaled into the candle range.
            if (list_line == null)
            {
                return;
            }
            try
            {
                last_list_line = list_line;
                // The x axis is filled only when empty, so the candle chart's times stay in place
                // if it was already filled.
                if (parent_canvas.axis_x.is_empty())
                {
                    foreach (DateTime time in scales)
                    {
                        parent_canvas.axis_x.add(time);
                    }
                }
                foreach (var seires in list_line)
                {
                    if (double.IsNaN(seires.ya_high))
                    {
                        // high and low are written onto the series objects themselves, so
                        // last_list_line holds the candle range for these lines afterwards.
                        seires.high = high;
                        seires.low = low;
                    }
                }
                basic_series.OpenRender();
                DrawLines(list_line);
                basic_series.CloseRender();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Each series is sent to one routine by its type, and any type not listed here is skipped
        /// without drawing.
        /// </summary>
        void DrawLines(List<SeriesListPoint> list_line)
        {
            foreach (var series in list_line)
            {
                if (series.type == LineType.MIX)
                {
                    DrawKLine(series.ListData, series.color);
                    continue;
                }
                else if (series.type == LineType.Before_adjustment)
                {
                    DrawAmericanKLine(series.ListData, series.color);
                    continue;
                }
                else if (series.type == LineType.defult)
                {
                    DrawCurve(series);
                    continue;
                }
                else if (series.type == LineType.GSZF)
                {
                    DrawColumn(series.ListData, series.schemes, series.color);
                    continue;
                }
                else if (series.type == LineType.XJZF)  //新加的技术线类型-----柱形线
                {
                    DrawColumn(series.ListData, series.schemes, series.color,true);
                    continue;
                }
                else if (series.type == LineType.BDZBX)  //新加的技术线类型-----水平点线画横线
                {
                    DrawStraightDotLine(series);
                    continue;
                }
                else if (series.type == LineType.SPZBX)  //新加的技术线类型-----水平连线
                {
                    DrawStraightLine(series);
                    continue;
                }
                else if (series.type == LineType.WZZDY)  //新加的技术线类型-----在图上输出字符串(只显示最后有数据的那一天的)
                {
                    DrawText(series);
                    continue;
                }
                else if (series.type == LineType.DFL)  //新加的技术线类型-----画矩形
                {
                    DrawDotRectangle(series);
                    continue;
                }
            }
        }

        /// <summary>
        /// 绘制水平点线
        /// </summary>
        /// <param name="seires"></param>
        void DrawStraightDotLine(SeriesListPoint seires)
        {
            // The horizontal dotted line takes its level from the first point's first value alone.
            // An empty ListData or NaN there means nothing is drawn.
            if (seires.ListData.Count == 0 || double.IsNaN(seires.ListData[0].ListData[0])) { return; }
            // The level, the series color and the series high and low go to the dotted line, and
            // the other points are not passed.
            basic_series.plot_straight_dot_curve(seires.ListData[0].ListData[0], seires.color ,seires.high, seires.low);
        }
        /// <summary>
        /// 水平连线
        /// </summary>
        /// <param name="seires"></param>
        void DrawStraightLine(SeriesListPoint seires)
        {
            // Only element 0 of the first point is checked for NaN before drawing. A series whose
            // first point is NaN is skipped entirely, even if later points hold values, and so is
            // an empty ListData.
            if (seires.ListData.Count == 0 || double.IsNaN(seires.ListData[0].ListData[0])) { return; }
            basic_series.plot_straight_curve(seires.ListData, seires.high, seires.low);
        }

        /// <summary>
        /// 在图上显示文字
        /// </summary>
        /// <param name="seires"></param>
        void DrawText(SeriesListPoint seires)
        {
            // Text is drawn only when the first point's first value is a number; an empty
            // ListData draws nothing.
            if (seires.ListData.Count == 0 || double.IsNaN(seires.ListData[0].ListData[0])) { return; }
            basic_series.plot_text(seires.ListData, seires.high, seires.low);
        }

        /// <summary>
        /// 绘制虚线矩形
        /// </summary>
        /// <param name="seires"></param>
        void DrawDotRectangle(SeriesListPoint seires)
        {
            // The rectangle is skipped when ListData is empty or the first point's first value is
            // NaN. The series' high and low are passed through for its own vertical scaling.
            if (seires.ListData.Count == 0 || double.IsNaN(seires.ListData[0].ListData[0])) { return; }
            basic_series.plot_dot_rectangle(seires.ListData, seires.high, seires.low);
        }


        //列表选股
        void DrawKLine(List<SeriesPointItem> listPoint, Color color)
        {
            // Each candle_point receives the values in the order 0, 2, 1, 3 of the point's list,
            // as the trailing comment on that line marks them.
            candle_series_data render_data = new candle_series_data();
            foreach (SeriesPointItem item in listPoint)
            {
                var temp_list = item.ListData;
                render_data.points.Add(new candle_point(item.time, temp_list[0], temp_list[2], temp_list[1], temp_list[3]));// 0开 1收 2高 3地
                if (!double.IsNaN(temp_list[0]) && temp_list[0] != 0)  //只要有一条线有数据就行了
                {
                    is_has_data = true;
                }
            }
            // Candles are plotted with false and the series color, while DrawAmericanKLine passes
            // no color.
            basic_series.plot_Kline(render_data, false, color);
        }
         
        void DrawAmericanKLine(List<SeriesPointItem> listPoint, Color color)
        {
            candle_series_data render_data = new candle_series_data();
            foreach (SeriesPointItem item in listPoint)
            {
                var temp_list = item.ListData;
                render_data.points.Add(new candle_point(item.time, temp_list[0], temp_list[2], temp_list[1], temp_list[3]));// 0开 1收 2高 3地
                if (!double.IsNaN(temp_list[0]) && temp_list[0] != 0)  //只要有一条线有数据就行了
                {
                    is_has_data = true;
                }

            }
            basic_series.plot_american_Kline(render_data);
        }


        void DrawCurve(SeriesListPoint series)
        {
            polyline_series_data render_data = new polyline_series_data();
            foreach (SeriesPointItem item in series.ListData)
            {
                var temp_list = item.ListData;
                // Only element 0 of each point is plotted, at the point's time.
                render_data.points.Add(new polyline_point(temp_list[0], item.time));
                if (!double.IsNaN(temp_list[0]) && temp_list[0] != 0)  //只要有一条线有数据就行了
                {
                    is_has_data = true;
                }
            }
            // A line without its own axis uses the shared range set by DrawX_Y, while one with
            // ya_high is scaled by its own high and low.
            if (double.IsNaN(series.ya_high))
            {
                basic_series.plot_curve(render_data, series.color, series.width);
            }
            else   //这条线是具有自己坐标系统的(如MACD黑塔)，所以需要单独调用这个函数来画线
            {               
                basic_series.plot_curve(render_data, series.color, series.width, series.high, series.low);
            }
        }

        /// <summary>
        /// is_little_column is true only for XJZF lines. GSZF lines use the default false.
        /// </summary>
        void DrawColumn(List<SeriesPointItem> listPoint, Color_Schemes schemes, Color color, bool is_little_column = false)
        {
            column_series_data render_data = new column_series_data();
            foreach (SeriesPointItem item in listPoint)
            {
                var temp_list = item.ListData;
                var temp_list2 = item.ListOtherData;
                // Two-value columns are built only when the scheme is not COLORSTICK and extra
                // data exists. In that case ListOtherData needs at least two entries, or the
                // indexer throws.
                if (schemes == Color_Schemes.COLORSTICK || temp_list2.Count == 0)
                {
                    render_data.points.Add(new column_point(0.0, temp_list[0], item.time));
                }
                else
                {
                    render_data.points.Add(new column_point(0.0, temp_list[0], item.time, temp_list2[0], temp_list2[1]));
                }                
                if (!double.IsNaN(temp_list[0]) && temp_list[0] != 0)  //只要有一条线有数据就行了
                {
                    is_has_data = true;
                }

            }
            // The scheme goes to plot_column with the points, which decides how the columns are
            // colored.
            basic_series.plot_column(render_data, schemes, color, is_little_column);
        }

        /// <summary>
        /// Four doubles per time, the value type of kdj_dic.
        /// </summary>
        public class macd_item_data
        {
            public double k_value;
            public double d_value;
            public double j_value;
            public double extra_value;
        }




    }
}
