/*
 * Runs an indicator formula written in Python over a series of price bars and collects the lines
 * it draws for a chart. Run binds this object and a set of delegates into a fresh IronPython
 * scope, then executes either the script text it is given or a formula file. The script reads bar
 * fields with get and get_by_id, keeps scratch values with add, and writes plotted values with
 * save and the draw functions. Output accumulates in DicNameToOutPutValue, keyed by line name,
 * while style settings go to List_Line_info and per-bar values go to the mouse-move dictionary
 * that SetDic installs. EMA and SMA keep the previous smoothed value between calls, so a script
 * must call them once per bar in ascending bar order.
 */
using Weldalio.Core;
using Weldalio.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Scripting.Hosting;
using IronPython.Hosting;
using System.Drawing;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using ChnCharInfo;
using Weldalio.Sdk.Misc;
using ChineseConverter;
using System.Windows.Media;
using Weldalio.DataVisualization;

namespace Weldalio.Sdk
{
    /// <summary>
    /// An instance never clears its output, smoothing state, scratch values, recorded params or
    /// dotline counter, so a second Run on the same instance adds to the results of the first.
    /// </summary>
    public class PythonFunction
    {
        /// <summary>
        /// Shared by every instance; only the scope is made per Run, so Python variables do not
        /// carry over between runs.
        /// </summary>
        private static ScriptEngine python_engine = Python.CreateEngine();
        private string _python_name = "";
        /// <summary>
        /// Parallel lists copied from the bar dictionary in time order; index i in every script
        /// function is a position in these lists.
        /// </summary>
        private List<DateTime> list_time;
        private List<Dictionary<Field, FieldValue>> list_field_value;
        /// <summary>
        /// Every value passed to param, in call order with duplicates kept; GetParam hands this
        /// list out.
        /// </summary>
        private List<Int32> list_param = new List<Int32>();
        /// <summary>
        /// Style record per line name; the constructor replaces it with the caller's dictionary, so
        /// entries written by SetColor, SetLineType and the other setters land in the caller's
        /// object.
        /// </summary>
        public Dictionary<String, LineInfo> List_Line_info = new Dictionary<String, LineInfo>();
        private SortedDictionary<DateTime, Dictionary<Field, FieldValue>> group_main_series_cache_dic = null;
        private Dictionary<String, Double> dic_name_to_PreEma = new Dictionary<string, double>();
        /// <summary>
        /// Per-date values that get_by_id returns for the DQLTG field id.
        /// </summary>
        private Dictionary<DateTime, Double> DicDQLTG = null;
        /// <summary>
        /// Last smoothed value per key of name plus step, written by EMA and sma_series; both use
        /// the same key format, so an EMA and an SMA over the same name and step overwrite each
        /// other.
        /// </summary>
        private Dictionary<String, double> DicParamStepToPrevEma = new Dictionary<string, double>();
        /// <summary>
        /// Result of Run: one series per line name, filled by save, the draw functions and the
        /// style setters.
        /// </summary>
        private Dictionary<String, SeriesListPoint> DicNameToOutPutValue = new Dictionary<string, SeriesListPoint>();
        /// <summary>
        /// Display name per line, written by set_name; only the five-argument constructor sets it.
        /// </summary>
        private Dictionary<String, String> DicNameToChinese = null;
        /// <summary>
        /// Scratch lists filled by add; values are appended in call order, so an index is the call
        /// count and matches a bar index only if the script adds once per bar from bar 0.
        /// </summary>
        private Dictionary<String, List<double>> DicNameToTempValue = new Dictionary<string, List<double>>();
        /// <summary>
        /// Visible bar range set by Run; save and set_y_right accept bars from begin_index through
        /// end_index + 1.
        /// </summary>
        private int end_index;
        private int begin_index;
        /// <summary>
        /// Live only while a script runs; Run drops it afterwards, and EMA reads script variables
        /// through it.
        /// </summary>
        private ScriptScope python_scope;
        private Security CurSecurity;
        /// <summary>
        /// Per line name and bar time, all values saved for that bar; save needs it to be set, so
        /// SetDic must run before any script that saves.
        /// </summary>
        private Dictionary<String, SortedDictionary<DateTime, line_with_base_info>> DicForMouseMove = null;
        /// <summary>
        /// Counter that names horizontal lines DotLine0, DotLine1 and so on; Run does not reset it.
        /// </summary>
        int LineIndex = 0;
        public PythonFunction()
        {

        }
        /// <summary>
        /// The dictionaries passed in are kept as references, so the caller sees every change the
        /// script makes to line info and display names; the bar lists are copies, so bars added to
        /// cache_dic later are not seen.
        /// </summary>
        public PythonFunction(string python_name, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache_dic, Dictionary<DateTime, Double> Dic
            , ref Dictionary<String, LineInfo> lineinfo, ref Dictionary<String, String> DicName)
        {
            group_main_series_cache_dic = cache_dic;
            DicDQLTG = Dic;
            List_Line_info = lineinfo;
            _python_name = python_name;
            DicNameToChinese = DicName;
            list_time = cache_dic.Keys.ToList();
            list_field_value = cache_dic.Values.ToList();
        }

        /// <summary>
        /// Runs the formula named MACD once on a one-bar sample series whose price fields are all
        /// 33.33, with an empty mouse-move dictionary; any exception is swallowed, so Init never
        /// throws.
        /// </summary>
        public void Init()
        {
            try
            {
                _python_name = "MACD";
                group_main_series_cache_dic = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
                Dictionary<Field, FieldValue> temp = new Dictionary<Field, FieldValue>();
                temp.Add(QuoteFields.close, new FieldValue("33.33"));
                temp.Add(QuoteFields.high, new FieldValue("33.33"));
                temp.Add(QuoteFields.open, new FieldValue("33.33"));
                temp.Add(QuoteFields.low, new FieldValue("33.33"));

                group_main_series_cache_dic.Add(System.DateTime.Today, temp);
                list_time = group_main_series_cache_dic.Keys.ToList();
                list_field_value = group_main_series_cache_dic.Values.ToList();
                Dictionary<String, SortedDictionary<DateTime, line_with_base_info>> DicForMouseMove_temp = new Dictionary<string, SortedDictionary<DateTime, line_with_base_info>>();
                // SetDic has to come before Run, because save writes into this dictionary.
                SetDic(DicForMouseMove_temp);
                Run(new Security((Market)"USZA", new Code("300033")), 0, 100, true, Periods.day, "");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Errors from the script are rethrown only for non-empty PythonCode in test mode;
        /// otherwise they are swallowed and whatever the script saved before failing is returned.
        /// </summary>
        public Dictionary<String, SeriesListPoint> Run(Security security, int begin, int end, bool is_candle, Period candle_period
            , string PythonCode, bool is_test_mode = false)
        {
            // Set before the scope is filled, since is_index and the range variables below read
            // these fields.
            CurSecurity = security;
            begin_index = begin;
            end_index = end;
            try
            {
                python_scope = python_engine.CreateScope();

                var package_file = Helpers.GetFormulaPythonFile(_python_name, is_candle, candle_period);
                ScriptSource script_source = null;
                // Non-empty PythonCode wins over the formula file found for the name and period.
                if (!String.IsNullOrEmpty(PythonCode))
                {
                    script_source = python_engine.CreateScriptSourceFromString(PythonCode);
                }
                else if (System.IO.File.Exists(package_file))
                {
                    // Formula files are read as GB2312 text.
                    script_source = python_engine.CreateScriptSourceFromFile(package_file, Encoding.GetEncoding("GB2312"));
                }
                else
                {
                    // No source: returns the output collected so far, which is empty for a fresh
                    // instance.
                    return DicNameToOutPutValue;
                }

                var draw = new Weldalio.Sdk.PythonClass.Draw(this);

                // Through this variable the script can also reach public members that are not
                // bound by name, such as SetWidth.
                python_scope.SetVariable("weldalio", this);
                python_scope.SetVariable("draw", draw);
                python_scope.SetVariable("begin", begin_index);
                python_scope.SetVariable("end", end_index);
                // total, visble_count and is_index are values computed once here, not functions,
                // so they stay fixed while the script runs.
                python_scope.SetVariable("total", GetCount());
                python_scope.SetVariable("visble_count", GetVisbleCount());
                python_scope.SetVariable("is_index", IsIndex());
                // The quoted names are what the script calls and several differ from the C# names,
                // for example set_y_right runs SetYa and STICKLINE runs DrawDotRectangle.
                python_scope.SetVariable("is_trade_day", new Func<Int32, bool>(IsTradeDay));
                python_scope.SetVariable("add", new Action<string, double>(Add));
                python_scope.SetVariable("get", new Func<string, Int32, double>(Get));
                python_scope.SetVariable("get_by_id", new Func<Int32, Int32, double>(GetById));
                python_scope.SetVariable("save", new Action<string, double, Int32>(Save));
                python_scope.SetVariable("param", new Func<Int32, Int32>(Param));
                python_scope.SetVariable("set_name", new Action<string, string>(SetName));
                python_scope.SetVariable("set_max", new Action<string, double>(SetMax));
                python_scope.SetVariable("set_y_right", new Action<string, double, Int32>(SetYa));
                python_scope.SetVariable("set_color", new Action<string, string, string>(SetColor));
                python_scope.SetVariable("set_line_type", new Action<string, string>(SetLineType));
                python_scope.SetVariable("set_unit", new Action<string, string>(SetUnit));
                python_scope.SetVariable("set_demical", new Action<string, string>(SetDemical));
                // print and printf are bound to methods that do nothing, and max replaces the
                // Python built-in with a two-argument version.
                python_scope.SetVariable("print", new Action<string>(Print));
                python_scope.SetVariable("printf", new Action<double>(Printf));
                python_scope.SetVariable("max", new Func<double, double, double>(MAX));
                python_scope.SetVariable("from_open", new Func<double>(FromOpen));
                python_scope.SetVariable("MA", new Func<List<double>, long, Int32, double>(MA));
                python_scope.SetVariable("STD", new Func<List<double>, long, Int32, double>(STD));
                python_scope.SetVariable("EMA", new Func<String, long, double>(EMA));
                python_scope.SetVariable("LLV", new Func<List<double>, Int32, Int32, double>(LLV));
                python_scope.SetVariable("HHV", new Func<List<double>, Int32, Int32, double>(HHV));
                python_scope.SetVariable("SMA", new Func<List<double>, string, Int32, Int32, Int32, double>(sma_series));
                python_scope.SetVariable("REF", new Func<String, Int32, Int32, double>(REF));
                python_scope.SetVariable("BARSLAST", new Func<List<bool>, Int32, Int32>(BARSLAST));

                python_scope.SetVariable("draw_dotline", new Action<double, string>(DrawDotLine));
                python_scope.SetVariable("draw_line", new Action<double, int, double, int, string>(DrawLine));
                python_scope.SetVariable("STICKLINE", new Action<double, double, int, string>(DrawDotRectangle));
                python_scope.SetVariable("draw_text", new Action<double, int, string, string>(DrawText));

                // Runs the whole script; every save and draw call happens inside this call.
                script_source.Execute<string>(python_scope);
                // Dropped once the script finishes; EMA is the only reader.
                python_scope = null;
            }
            catch (Exception ex)
            {
                // The non-short-circuit & evaluates both sides but gives the same result as &&.
                if (!String.IsNullOrEmpty(PythonCode) & is_test_mode)
                {
                    throw new Exception(GetErrorString(ex));
                }
            }

            return DicNameToOutPutValue;
        }
        /// <summary>
        /// Returns a fixed label followed by the exception message.
        /// </summary>
        private string GetErrorString(Exception ex)
        {
            var info = ex.Data;
            return "编译错误：" + ex.Message;
        }
        /// <summary>
        /// True only for the Shanghai and Shenzhen index markets; CurSecurity must already have
        /// been set by Run.
        /// </summary>
        public Boolean IsIndex()
        {
            if (CurSecurity.market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                return true;
            }
            return false;
        }
        // 第i个bar是否为今天
        public Boolean IsTradeDay(Int32 i)
        {
            // Compares calendar dates only, taking today from the server clock rather than the
            // local one.
            DateTime check_date = list_time[i].Date;
            DateTime cur_date = ServerTimerManager.current.GetServerDateTime().Date;
            if (check_date == cur_date)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Number of bars from begin_index to end_index inclusive, or 0 when end is before begin;
        /// begin 0 and end 100 give 101.
        /// </summary>
        public Int32 GetVisbleCount()
        {
            return end_index - begin_index < 0 ? 0 : end_index - begin_index + 1;
        }

        /// <summary>
        /// Counts back from the bar before i to the nearest true entry and returns how many false
        /// bars lay between; bar i itself is never checked. For ary [true, false, false] and i 3 it
        /// checks index 2 and index 1 (both false), then index 0 (true), and returns 2. It returns
        /// -1 when no true is found or i - 1 is past the end of the list.
        /// </summary>
        public Int32 BARSLAST(List<Boolean> ary, Int32 i)
        {
            var result = 0;
            i--;
            while (i < ary.Count && i >= 0)
            {
                if (ary[i])
                {
                    return result;
                }
                result++;
                i--;
            }
            return -1;
        }

        public void Print(string str) { return; }
        public void Printf(double str) { return; }
        /// <summary>
        /// Returns its argument unchanged and records it, so the host can read back through
        /// GetParam the parameters a script used.
        /// </summary>
        public Int32 Param(Int32 param)
        {
            list_param.Add(param);
            return param;
        }

        /// <summary>
        /// Section of a formula file that ReadPythonParam is currently reading.
        /// </summary>
        enum step
        {
            none,
            param,
            function,
            color
        }
        /// <summary>
        /// Splits a formula file into sections started by the lines #Param, #Function and #Color.
        /// Lines before any marker go to strBegin, function lines go to strFunction, and plain
        /// parameter and color lines go to strParam and strColor. Lines of the form name=Param(n)
        /// add a name and value pair to ListNameToParam, and SetColor(...) lines add a LineInfo to
        /// ListLineParam. Both lists are appended to, never cleared.
        /// </summary>
        public static void ReadPythonParam(string path, ref List<KeyValuePair<String, Int32>> ListNameToParam
            , ref List<LineInfo> ListLineParam, ref String strFunction
            , ref String strParam, ref String strColor, ref String strBegin)
        {
            strBegin = "";
            strParam = "";
            strFunction = "";
            strColor = "";
            // FileMode.Open throws when the file does not exist; the text is read with the system
            // default encoding, unlike Run, which reads GB2312.
            using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open))
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(fs, System.Text.Encoding.Default))
                {
                    string text = reader.ReadToEnd();
                    if (String.IsNullOrEmpty(text))
                    {
                        return;
                    }
                    // Windows line ends become \n, so splitting on '\n' leaves no trailing
                    // carriage return on each line.
                    text = text.Replace("\r\n", "\n");
                    string[] list = text.Split('\n');
                    step stp = step.none;
                    string str_param = "";
                    string str_color = "";
                    foreach (string value in list)
                    {
                        string val = value;
                        // Spaces are removed from every line outside the function section, so
                        // markers and assignments still match when spaced: ' N = Param( 12 ) '
                        // becomes 'N=Param(12)'. Function lines keep their spaces, which Python
                        // indentation needs.
                        if (stp != step.function)
                        {
                            val = value.Replace(" ", "");
                        }
                        if (val == "#Param")
                        {
                            stp = step.param;
                        }
                        else if (val == "#Function")
                        {
                            stp = step.function;
                        }
                        else if (val == "#Color")
                        {
                            stp = step.color;
                        }
                        else if (stp == step.param)
                        {
                            str_param += val + "\r\n";
                            // Text of the form =Param( ... ) anywhere on the line marks it as a
                            // parameter line.
                            Regex reg = new Regex(@"=Param\([^)]*\)");
                            var match = reg.Match(val);
                            if (String.IsNullOrEmpty(match.Value))
                            {
                                strParam += val + "\r\n";
                            }
                            else
                            {
                                //匹配参数
                                Regex reg_rg = new Regex(@"\d+");
                                // Takes the first run of digits inside the parentheses:
                                // 'N=Param(12)' gives 12, a sign or a decimal part is dropped so
                                // 'Param(1.5)' gives 1, and with no digits at all Convert.ToInt32
                                // throws on the empty string.
                                int param = Convert.ToInt32(reg_rg.Match(match.Value).Value);
                                // The name is everything before =Param, N in the example above.
                                string name = val.Substring(0, val.IndexOf("=Param"));
                                ListNameToParam.Add(new KeyValuePair<string, Int32>(name, param));
                            }
                        }
                        else if (stp == step.function)
                        {
                            strFunction += val + "\r\n";
                        }
                        else if (stp == step.color)
                        {
                            str_color += val + "\r\n";
                            // Color lines that call SetColor yield a LineInfo built from their
                            // comma-separated arguments; other color lines go to strColor.
                            int index = val.IndexOf("SetColor(");
                            val = val.Replace("\"", "");
                            if (index >= 0)
                            {
                                // 9 is the length of 'SetColor(', which moves index to the start
                                // of the first argument.
                                index += 9;
                                int last_index = val.LastIndexOf(");");
                                // Empty when no ');' follows the argument start, which leaves a
                                // single field and so adds nothing.
                                string new_val = last_index >= index ? val.Substring(index, last_index - index) : "";
                                String[] list_temp = new_val.Split(',');
                                // At least six fields are needed, in order: name, scheme, color,
                                // type, width and show flag, plus an optional seventh for
                                // decimals. Show is true only for the exact text True, and a width
                                // that is not a number makes Convert.ToInt32 throw.
                                if (list_temp.Length > 5)
                                {
                                    LineInfo temp = new LineInfo() { LineName = list_temp[0], ColorSechm = list_temp[1], Color = list_temp[2], Type = list_temp[3], Width = Convert.ToInt32(list_temp[4]), IsShow = list_temp[5] == "True" ? true : false, demical = list_temp.Length > 6 ? list_temp[6] : "" };
                                    ListLineParam.Add(temp);
                                }
                            }
                            else
                            {
                                strColor += val + "\r\n";
                            }
                        }
                        else
                        {
                            // Uses the original line, so text before any marker keeps its spaces.
                            strBegin += value + "\r\n";
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads the file and writes nothing: it scans every non-empty line regardless of section
        /// and appends each name=Param(n) pair to ListNameToParam, parsed the same way as in
        /// ReadPythonParam.
        /// </summary>
        public static void SavePythonParam(string path, List<KeyValuePair<String, Int32>> ListNameToParam)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open))
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(fs, System.Text.Encoding.Default))
                {
                    string text;
                    while ((text = reader.ReadLine()) != null)
                    {
                        if (String.IsNullOrEmpty(text))
                        {
                            continue;
                        }
                        string val = text.Replace(" ", "");
                        Regex reg = new Regex(@"=Param\([^)]*\)");
                        var match = reg.Match(val);
                        if (String.IsNullOrEmpty(match.Value))
                        {
                            continue;
                        }
                        else
                        {
                            //匹配参数
                            Regex reg_rg = new Regex(@"\d+");
                            int param = Convert.ToInt32(reg_rg.Match(match.Value).Value);
                            string name = val.Substring(0, val.IndexOf("=Param"));
                            ListNameToParam.Add(new KeyValuePair<string, Int32>(name, param));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Counts all bars, not just the visible ones; 0 when no bar dictionary was given.
        /// </summary>
        public int GetCount()
        {
            return group_main_series_cache_dic == null ? 0 : group_main_series_cache_dic.Count;
        }

        /// <summary>
        /// Bound to the script as save: stores one value for bar i.
        /// </summary>
        public void Save(string name, double value, Int32 i)
        {
            save(name, value, i);
        }
        #region Save

        public void save(string name, double value, Int32 i)
        {
            save(name, value, 0, 0, 0, i, -1, 1);
        }
        /// <summary>
        /// value2 goes to ListOtherData unless param_index is 2 or more, in which case it joins
        /// value1 in ListData.
        /// </summary>
        public void save(string name, double value1, double value2, Int32 i, Int32 param_index = -1)
        {
            save(name, value1, value2, 0, 0, i, param_index, 2);
        }
        public void save(string name, double value1, double value2, double value3, Int32 i, Int32 param_index = -1)
        {
            save(name, value1, value2, value3, 0, i, param_index, 3);
        }
        /// <summary>
        /// param_length is how many of the values, counting value1, go to ListData, and the rest up
        /// to total_length go to ListOtherData. For the three-value form with param_index 2, value1
        /// and value2 go to ListData and value3 to ListOtherData; with the default -1, value2 and
        /// value3 both go to ListOtherData.
        /// </summary>
        public void save(string name, double value1, double value2, double value3, double value4, Int32 i, Int32 param_length = 4, Int32 total_length = 4)
        {
            // Bars outside begin_index..end_index+1 are dropped, so a saved series starts at
            // begin_index; Get relies on this when it looks up saved points by position.
            if (i < begin_index || i > end_index + 1)
            {
                return;
            }
            SeriesListPoint point_value;
            if (!DicNameToOutPutValue.TryGetValue(name, out point_value))
            {
                point_value = new SeriesListPoint();
                point_value.name = name;
            }


            double temp_value = value1;
            
            // i must be a valid bar index, or the list lookup throws.
            DateTime j = list_time[i];
            SortedDictionary<DateTime, line_with_base_info> Dic_Mouse_Inside = null;
            line_with_base_info LBase = null;
            if (DicForMouseMove.TryGetValue(name, out Dic_Mouse_Inside))//存在指定线段
            {
                if (Dic_Mouse_Inside.TryGetValue(j, out LBase))//存在指定线段的时间点
                {
                    // Saving the same name twice for one bar appends to the existing mouse entry,
                    // so it holds both sets of values, while the series gets a second point.
                    LBase.ListData.Add(temp_value);
                }
                else
                {
                    LBase = new line_with_base_info();
                    LBase.ListData.Add(temp_value);
                }
            }
            else 
            {
                Dic_Mouse_Inside = new SortedDictionary<DateTime, line_with_base_info>();
                LBase = new line_with_base_info();
                LBase.ListData.Add(temp_value);
            }
            SeriesPointItem item = new SeriesPointItem(j, new List<Double>()
                {
                    temp_value
                });
            int tt = 1;
            for (; tt < param_length && tt < total_length; tt++)
            {
                if (tt == 1)
                {
                    item.ListData.Add(value2);
                    LBase.ListData.Add(value2);
                }
                else if (tt == 2)
                {
                    item.ListData.Add(value3);
                    LBase.ListData.Add(value3);
                }
                else if (tt == 3)
                {
                    item.ListData.Add(value4);
                    LBase.ListData.Add(value4);
                }
            }
            for (; tt < total_length; tt++)
            {
                if (tt == 1)
                {
                    item.ListOtherData.Add(value2);
                    LBase.ListOtherData.Add(value2);
                }
                else if (tt == 2)
                {
                    item.ListOtherData.Add(value3);
                    LBase.ListOtherData.Add(value3);
                }
                else if (tt == 3)
                {
                    item.ListOtherData.Add(value4);
                    LBase.ListOtherData.Add(value4);
                }
            }
            point_value.ListData.Add(item);
            // Written back for both new and existing entries, so the first save of a name creates
            // its dictionaries in DicForMouseMove.
            Dic_Mouse_Inside[j] = LBase;
            DicForMouseMove[name] = Dic_Mouse_Inside;
            //数据鼠标获取
            foreach (var ttt in LBase.ListData)
            {
                // Widens the series' low and high with every non-NaN value in this bar's mouse
                // entry ListData, including values from earlier saves of the same bar;
                // ListOtherData never affects the range. A NaN bound is seeded by the first number
                // seen, so values 5 then 3 give low 3 and high 5.
                if (!Double.IsNaN(ttt))
                {
                    if (Double.IsNaN(point_value.high))
                    {
                        point_value.high = ttt;
                    }
                    if (Double.IsNaN(point_value.low))
                    {
                        point_value.low = ttt;
                    }
                    if (ttt > point_value.high)
                    {
                        point_value.high = ttt;
                    }
                    if (ttt < point_value.low)
                    {
                        point_value.low = ttt;
                    }                
                }
            }
            DicNameToOutPutValue[name] = point_value;
        }
        #endregion
        /// <summary>
        /// Both overloads accept their arguments and do nothing.
        /// </summary>
        public void saves(string args, Int32 i)
        {
            return;
        }
        public void saves(string args, string args1, Int32 i)
        {
            return;
        }

        /// <summary>
        /// 返回第i个bar的提取的值
        /// </summary>
        public double Get(String Field_Name, Int32 i)
        {
            // A name known to FormulaInstance, with a non-zero id, reads that quote field of bar
            // i; otherwise the name is looked up first among saved series and then among add
            // scratch lists, and NaN comes back if neither has it.
            uint data_id = FormulaInstance.get_instance().GetId(Field_Name);
            if (data_id > 0)
            {
                double d_Value = double.NaN;
                FieldValue fieldValue;
                if (list_field_value[i].TryGetValue(DataModelConstants.GetQuoteField(data_id, TradeClass.Stock), out fieldValue))
                {
                    // A bar without the field gives NaN.
                    d_Value = fieldValue.ValueAs<Double>();
                }
                return d_Value;
            }
            else
            {
                SeriesListPoint point_value;
                if (DicNameToOutPutValue.TryGetValue(Field_Name, out point_value))
                {
                    // Indexes by position among saved points from begin_index, since save drops
                    // bars before it.
                    int pos = i - begin_index;
                    // With begin_index 100, bar 105 reads the sixth saved point; this holds only
                    // if the script saved the name once per bar in bar order, since extra saves
                    // shift the positions.
                    if (pos < 0 || pos >= point_value.ListData.Count)
                    {
                        return Double.NaN;
                    }
                    // Only the first value of the point is returned.
                    return point_value.ListData[pos].ListData[0];
                }
                List<Double> temp_value;
                if (DicNameToTempValue.TryGetValue(Field_Name, out temp_value))
                {
                    // Indexed by add call order.
                    if (i >= temp_value.Count)
                    {
                        return Double.NaN;
                    }
                    return temp_value[i];
                }

            }
            return double.NaN;
        }
        public double GetById(Int32 data_id, Int32 i)
        {
            // The DQLTG id reads the per-date table, any other non-zero id reads that quote field
            // of bar i, and 0 gives NaN.
            var field_id = (uint)data_id;
            if (field_id == QuoteFields.DQLTG.FieldID)
            {
                var value = double.NaN;
                var date = list_time[i];
                // A date missing from the table gives 0, not NaN, because TryGetValue sets value
                // to the default double on a miss.
                DicDQLTG.TryGetValue(date, out value);
                return value;
            }
            else if (field_id > 0)
            {
                double d_Value = double.NaN;
                FieldValue fieldValue;
                if (list_field_value[i].TryGetValue(DataModelConstants.GetQuoteField(field_id, TradeClass.Stock), out fieldValue))
                {
                    d_Value = fieldValue.ValueAs<Double>();
                }
                return d_Value;
            }
            return double.NaN;
        }

        /// <summary>
        /// 加入临时变量区
        /// </summary>
        public void Add(string name, double value)
        {
            // Appends value to the list for name and creates the list on first use; the lists are
            // never cleared.
            List<Double> temp_value;
            if (!DicNameToTempValue.TryGetValue(name, out temp_value))
            {
                temp_value = new List<double>();
            }
            temp_value.Add(value);
            DicNameToTempValue[name] = temp_value;
        }
        /// <summary>
        /// Returns the times of bar end_index and of the bar before it, with the second clamped to
        /// bar 0: for end_index 0 both are bar 0's time.
        /// </summary>
        public void GetLastTime(ref DateTime lasttime, ref DateTime lasttime_before)
        {
            lasttime = list_time[end_index];
            lasttime_before = list_time[end_index - 1 < 0 ? 0 : end_index - 1];
        }
        #region 返回参数或者名字
        /// <summary>
        /// Returns the live list, not a copy, so later param calls show up in it.
        /// </summary>
        public List<int> GetParam()
        {
            return list_param;
        }
        #endregion

        /// <summary>
        /// 水平线
        /// </summary>
        public void DrawDotLine(double value, string color)
        {

            // Each call makes a separate one-point series named DotLine plus the counter, with a
            // default DateTime because a horizontal line needs no bar; the value is rounded to
            // three decimals.
            SeriesListPoint point_value = new SeriesListPoint();
            double temp_value = Math.Round(value, 3);
            point_value.ListData.Add(new SeriesPointItem(new DateTime(), new List<double>()
                {
                    temp_value
                }));
            if (!Double.IsNaN(temp_value))
            {
                // Feeds the rounded value into the series' low and high the same way save does.
                if (Double.IsNaN(point_value.high))
                {
                    point_value.high = temp_value;
                }
                if (Double.IsNaN(point_value.low))
                {
                    point_value.low = temp_value;
                }
                if (temp_value > point_value.high)
                {
                    point_value.high = temp_value;
                }
                if (temp_value < point_value.low)
                {
                    point_value.low = temp_value;
                }
            }
            string name = "DotLine" + LineIndex.ToString();
            point_value.schemes = Color_Schemes.Custom;
            // color is parsed with ColorTranslator.FromHtml, which accepts forms such as #FF0000
            // or a color name.
            System.Drawing.Color color1 = System.Drawing.ColorTranslator.FromHtml(color);
            point_value.color = System.Windows.Media.Color.FromArgb(color1.A, color1.R, color1.G, color1.B);
            point_value.type = LineType.Straight_Dot_Line;
            point_value.width = 1;
            DicNameToOutPutValue[name] = point_value;
            LineIndex++;
        }
        /// <summary>
        /// 画线
        /// </summary>
        public void DrawLine(double value, Int32 i, double value2, Int32 j, string color)
        {
            // Every segment drawn in a run joins one series, DrawLineList, as two points, the
            // start at bar i and the end at bar j, each carrying its color. A call with (10, 3,
            // 12, 8) adds points at bars 3 and 8 with values 10 and 12.
            string name = "DrawLineList";
            SeriesListPoint point_value;
            if (!DicNameToOutPutValue.TryGetValue(name, out point_value))
            {
                point_value = new SeriesListPoint();
            }
            DateTime first_date = list_time[i];
            DateTime second_date = list_time[j];
            point_value.ListData.Add(new SeriesPointItem(first_date, new List<double>()
                {
                    value
                }, color));
            point_value.ListData.Add(new SeriesPointItem(second_date, new List<double>()
                {
                    value2
                }, color));
            // The range uses the values rounded to three decimals, while the points keep the exact
            // values.
            double temp_value = Math.Round(value, 3);
            if (!Double.IsNaN(temp_value))
            {
                if (Double.IsNaN(point_value.high))
                {
                    point_value.high = temp_value;
                }
                if (Double.IsNaN(point_value.low))
                {
                    point_value.low = temp_value;
                }
                if (temp_value > point_value.high)
                {
                    point_value.high = temp_value;
                }
                if (temp_value < point_value.low)
                {
                    point_value.low = temp_value;
                }
            }
            temp_value = Math.Round(value2, 3);
            if (!Double.IsNaN(temp_value))
            {
                if (Double.IsNaN(point_value.high))
                {
                    point_value.high = temp_value;
                }
                if (Double.IsNaN(point_value.low))
                {
                    point_value.low = temp_value;
                }
                if (temp_value > point_value.high)
                {
                    point_value.high = temp_value;
                }
                if (temp_value < point_value.low)
                {
                    point_value.low = temp_value;
                }
            }
            point_value.type = LineType.Straight_Line;
            point_value.width = 1;
            DicNameToOutPutValue[name] = point_value;
        }
        /// <summary>
        /// 线段宽矩形
        /// </summary>
        public void DrawDotRectangle(double value, double value2, Int32 i, string color)
        {
            // Bound as STICKLINE: each call adds two points at the same bar i, holding value and
            // value2, to the single series DrawDotRectangle.
            string name = "DrawDotRectangle";
            SeriesListPoint point_value;
            if (!DicNameToOutPutValue.TryGetValue(name, out point_value))
            {
                point_value = new SeriesListPoint();
            }
            DateTime first_date = list_time[i];
            point_value.ListData.Add(new SeriesPointItem(first_date, new List<double>()
                {
                    value
                }, color));
            point_value.ListData.Add(new SeriesPointItem(first_date, new List<double>()
                {
                    value2
                }, color));
            double temp_value = Math.Round(value, 3);
            if (!Double.IsNaN(temp_value))
            {
                if (Double.IsNaN(point_value.high))
                {
                    point_value.high = temp_value;
                }
                if (Double.IsNaN(point_value.low))
                {
                    point_value.low = temp_value;
                }
                if (temp_value > point_value.high)
                {
                    point_value.high = temp_value;
                }
                if (temp_value < point_value.low)
                {
                    point_value.low = temp_value;
                }
            }
            temp_value = Math.Round(value2, 3);
            if (!Double.IsNaN(temp_value))
            {
                if (Double.IsNaN(point_value.high))
                {
                    point_value.high = temp_value;
                }
                if (Double.IsNaN(point_value.low))
                {
                    point_value.low = temp_value;
                }
                if (temp_value > point_value.high)
                {
                    point_value.high = temp_value;
                }
                if (temp_value < point_value.low)
                {
                    point_value.low = temp_value;
                }
            }
            point_value.type = LineType.Dot_Rectangle;
            point_value.width = 1;
            DicNameToOutPutValue[name] = point_value;
        }
        /// <summary>
        /// 文本
        /// </summary>
        public void DrawText(double value, Int32 i, string text, string color)
        {
            // Adds one labelled point at bar i to the single series DrawTextList; unlike the other
            // draw functions it leaves width unset.
            string name = "DrawTextList";
            SeriesListPoint point_value;
            if (!DicNameToOutPutValue.TryGetValue(name, out point_value))
            {
                point_value = new SeriesListPoint();
            }
            DateTime first_date = list_time[i];
            point_value.ListData.Add(new SeriesPointItem(first_date, new List<double>()
                {
                    value
                }, text, color));
            double temp_value = Math.Round(value, 3);
            if (!Double.IsNaN(temp_value))
            {
                if (Double.IsNaN(point_value.high))
                {
                    point_value.high = temp_value;
                }
                if (Double.IsNaN(point_value.low))
                {
                    point_value.low = temp_value;
                }
                if (temp_value > point_value.high)
                {
                    point_value.high = temp_value;
                }
                if (temp_value < point_value.low)
                {
                    point_value.low = temp_value;
                }
            }
            point_value.type = LineType.DrawText;
            DicNameToOutPutValue[name] = point_value;
        }

        #region 数学计算

        /// <summary>
        /// Value of name param bars before i, clamped to bar 0: i 2 and param 5 give Get(name, 0).
        /// Saved names follow Get's position rule.
        /// </summary>
        public double REF(string name, Int32 param, Int32 i)
        {
            int p = i - param < 0 ? 0 : i - param;
            return Get(name, p);
        }


        /// <summary>
        /// 最低价数据集合计算
        /// </summary>
        public double LLV(List<Double> ary, Int32 count, Int32 i)
        {
            // Lowest of up to count entries ending at i, cut short at index 0; count 1 or less
            // returns ary[i]. For count 3 at i 1, only ary[1] and ary[0] are compared.
            var res = ary[i];
            for (int tt = 1; tt < count && i - tt >= 0; tt++)
            {
                res = Math.Min(res, ary[i - tt]);
            }
            return res;
        }
        /// <summary>
        /// 最高数据集合值计算
        /// </summary>
        public double HHV(List<double> ary, Int32 count, Int32 i)
        {
            // Uses the same window as LLV but takes the highest value.
            double res = ary[i];
            for (int tt = 1; tt < count && i - tt >= 0; tt++)
            {
                res = Math.Max(res, ary[i - tt]);
            }
            return res;
        }

        /// <summary>
        /// Returns 241 divided by the minute count from OS.get_minutes.
        /// </summary>
        public double FromOpen()
        {
            return 241.0 / Weldalio.Sdk.Misc.OS.get_minutes();
        }

        public double MAX(double item1, double item2)
        {
            return Math.Max(item1, item2);
        }


        #region sma
        /// <summary>
        /// Bar 0 returns param_x[0] clamped to 0..100 and stores nothing. Later bars take the
        /// cached result for param_name plus step, or param_x[0] when there is none, and smooth
        /// param_x[i] into it. The result is cached for the next bar, so calls must go in bar
        /// order.
        /// </summary>
        public double sma_series(List<double> param_x, string param_name, Int32 step, Int32 m, Int32 i)
        {
            if (param_x.Count >= 1)
            {
                if (i == 0)
                {
                    if (param_x[0] < 0)
                    {
                        return 0;
                    }
                    if (param_x[0] > 100)
                    {
                        return 100;
                    }
                    return param_x[0];
                }

                double prev_sma = double.NaN;
                var output_name = param_name + step.ToString();
                if (!DicParamStepToPrevEma.TryGetValue(output_name, out prev_sma))
                {
                    prev_sma = param_x[0];
                }
                var result_sma = sma(param_x[i], step, m, prev_sma);
                DicParamStepToPrevEma[output_name] = result_sma;
                return result_sma;
            }
            return Double.NaN;
        }
        /// <summary>
        /// Weights the new value by m out of step and the previous value by step - m, then clamps
        /// to 0..100: x 60, step 3, m 1 and previous 30 give (60 + 2*30)/3 = 40.
        /// </summary>
        public double sma(double param_x, Int32 step, Int32 m, double prev_sma)
        {
            double result_sma = (param_x * m + (step - m) * prev_sma) / step;
            if (result_sma < 0)
            {
                result_sma = 0;
            }

            if (result_sma > 100)
            {
                result_sma = 100;
            }
            return result_sma;
        }
        #endregion

        /// <summary>
        /// 指数平滑移动平均
        /// </summary>
        public double EMA(String param_name, long step)
        {
            // Reads the current value of the Python variable named param_name from the running
            // script, so it works only during Run and only for a variable the script has already
            // set; an unset variable gives NaN. The first call for a name and step seeds the
            // previous value with the input, which returns the input unchanged.
            double param_x = double.NaN;
            if (!python_scope.TryGetVariable(param_name, out param_x))
            {
                return double.NaN;
            }
            //获取临时存取的数值
            double prev_ema = double.NaN;
            string name = param_name + step.ToString();
            if (!DicParamStepToPrevEma.TryGetValue(name, out prev_ema))
            {
                prev_ema = param_x;
            }
            // step 12, x 10 and previous 8 give (20 + 11*8)/13 ≈ 8.31.
            prev_ema = ema(param_x, step, prev_ema);

            // The value kept for the next bar is rounded to three decimals except for the variable
            // diff; the returned value is never rounded.
            if (param_name == "diff")
            {
                DicParamStepToPrevEma[name] = prev_ema;
            }
            else
            {
                DicParamStepToPrevEma[name] = Math.Round(prev_ema, 3);
            }
            return prev_ema;
        }
        private static double ema(double param_x, Int64 step, double prev_ema)
        {
            // A NaN previous value makes this return the input, which restarts the average.
            if (Double.IsNaN(prev_ema))
            {
                return param_x;
            }
            return (2 * (param_x) + (step - 1) * prev_ema) / (step + 1);
        }
        /// <summary>
        /// Average of the ma_param entries ending at i. It is NaN until i reaches ma_param, so with
        /// ma_param 5 bar 4 is NaN and bar 5 averages entries 1 through 5. Any NaN in the window
        /// makes the result NaN, and entries past the end of the list are skipped but still counted
        /// in the divisor.
        /// </summary>
        private double MA(List<double> value_price, long ma_param, Int32 i)
        {
            double result_ma = 0;
            if (i < ma_param)
            {
                return Double.NaN;
            }
            for (int tt = 0; tt < ma_param; tt++)
            {
                if (i - tt >= 0 && i - tt < value_price.Count)
                {
                    double value_x = value_price[i - tt];
                    if (Double.IsNaN(value_x))
                    {
                        return Double.NaN;
                    }
                    result_ma += value_x;
                }
            }
            result_ma /= ma_param;

            return result_ma;
        }
        /// <summary>
        /// Population standard deviation, dividing by ma_param, over the same window and with the
        /// same NaN rules as MA: values 1, 2 and 3 with ma_param 3 give mean 2 and sqrt(2/3) ≈
        /// 0.816.
        /// </summary>
        private double STD(List<double> value_price, long ma_param, Int32 i)
        {
            double result_ma = 0, stdev = 0;
            Int32 count = 0;
            if (i < ma_param)
            {
                return Double.NaN;
            }
            for (int tt = 0; tt < ma_param; tt++)
            {
                if (i - tt >= 0 && i - tt < value_price.Count)
                {
                    double value_x = value_price[i - tt];
                    if (Double.IsNaN(value_x))
                    {
                        return Double.NaN;
                    }
                    result_ma += value_x;
                }
            }
            result_ma /= ma_param;
            // Here i >= ma_param, so i - tt never goes below 1.
            for (int tt = 0; tt < ma_param; tt++)
            {
                if (i - tt >= value_price.Count)
                {
                    continue;
                }
                double value_x = value_price[i - tt];
                if (Double.IsNaN(value_x))
                {
                    return Double.NaN;
                }
                count++;
                stdev += (value_x - result_ma) * (value_x - result_ma);
            }
            long devide = ma_param;
            return Math.Sqrt(stdev / devide);
        }
        #endregion

        #region Dic
        public void SetName(String name, String extra_name)
        {
            DicNameToChinese[name] = extra_name;
        }
        /// <summary>
        /// Replaces the line's LineInfo with a fresh one of type curve and decimals F2, which
        /// discards any unit, decimals or type set earlier; set_color must therefore come before
        /// set_line_type, set_unit and set_demical.
        /// </summary>
        public void SetColor(String name, String Schemes, String color)
        {
            SeriesListPoint point_value;
            if (!DicNameToOutPutValue.TryGetValue(name, out point_value))
            {
                point_value = new SeriesListPoint();
                point_value.name = name;
            }
            var line_info = new LineInfo() { LineName = name, IsShow = true, Color = color, ColorSechm = Schemes, Type = "curve", demical = "F2" };
            // A scheme not in this list leaves the series' scheme as it was.
            if (Schemes == "COLORSTICK")
            {
                point_value.schemes = Color_Schemes.COLORSTICK;
            }
            else if (Schemes == "Custom")
            {
                point_value.schemes = Color_Schemes.Custom;
            }
            else if (Schemes == "KLINE")
            {
                point_value.schemes = Color_Schemes.KLine;
            }
            else if (Schemes == "Palette")
            {
                point_value.schemes = Color_Schemes.Palette;
            }
            else if (Schemes == "VOLSTICK")
            {
                point_value.schemes = Color_Schemes.VOLSTICK;
            }

            // Palette ignores the color text, and an empty color leaves the series color
            // unchanged.
            if (!String.IsNullOrEmpty(color) && Schemes != "Palette")
            {
                System.Drawing.Color color1 = System.Drawing.ColorTranslator.FromHtml(color);
                point_value.color = System.Windows.Media.Color.FromArgb(color1.A, color1.R, color1.G, color1.B);
            }
            point_value.IsShow = true;
            DicNameToOutPutValue[name] = point_value;
            List_Line_info[name] = line_info;

        }
        //设置单位
        private void SetUnit(String name, string type)
        {
            // A name with no line entry yet, for example one not set by set_color, gets its own.
            if (List_Line_info.Count > 0)
            {
                GetOrAddLineInfo(name).UnitType = type;
            }
        }

        /// <summary>
        /// Used by SetUnit and SetDemical: returns the existing entry, or adds an empty one holding
        /// only the name.
        /// </summary>
        private LineInfo GetOrAddLineInfo(String name)
        {
            LineInfo info;
            if (!List_Line_info.TryGetValue(name, out info))
            {
                info = new LineInfo();
                info.LineName = name;
                List_Line_info[name] = info;
            }
            return info;
        }
        //设置所绘制线段的小数点位数
        private void SetDemical(String name, string type)
        {
            if (List_Line_info.Count > 0)
            {
                GetOrAddLineInfo(name).demical = type;
            }
        }

        /// <summary>
        /// Maps the type text to a LineType, with anything unrecognised becoming Curve, and stores
        /// the raw text in the line's LineInfo.
        /// </summary>
        public void SetLineType(String name, string type)
        {
            SeriesListPoint point_value;
            if (!DicNameToOutPutValue.TryGetValue(name, out point_value))
            {
                point_value = new SeriesListPoint();
                point_value.name = name;
            }
            switch (type)
            {
                case "KLINE":
                    // KLINE and AmericanKLine recompute low and high through calc_candle_axis_info
                    // from the range known at the time of the call, so the axis fits only values
                    // saved before it; later saves still widen it.
                    point_value.type = LineType.KLine;
                    double price_low_temp = point_value.low;
                    double price_high_temp = point_value.high;
                    calc_candle_axis_info Info = new calc_candle_axis_info(price_low_temp, price_high_temp);
                    point_value.low = Info.m_minprice;
                    point_value.high = Info.m_maxprice;
                    break;
                case "AmericanKLine":
                    point_value.type = LineType.AmericanKline;
                    double price_low_temp1 = point_value.low;
                    double price_high_temp1 = point_value.high;
                    calc_candle_axis_info Info1 = new calc_candle_axis_info(price_low_temp1, price_high_temp1);
                    point_value.low = Info1.m_minprice;
                    point_value.high = Info1.m_maxprice;
                    break;
                case "Column":
                    point_value.type = LineType.Column;
                    break;
                case "Little_Column":
                    point_value.type = LineType.Little_Column;
                    break;
                case "StraightDot":
                    point_value.type = LineType.Straight_Dot_Line;
                    break;
                case "MACD_Dbl":
                    point_value.type = LineType.MACD_Dbl;
                    break;
                default:
                    point_value.type = LineType.Curve;
                    break;
            }
            LineInfo temp;
            if (!List_Line_info.TryGetValue(name, out temp))
            {
                temp = new LineInfo();
                temp.LineName = name;
            }
            temp.Type = type;
            DicNameToOutPutValue[name] = point_value;
            List_Line_info[name] = temp;
        }
        /// <summary>
        /// Must be called before Run for any script that saves.
        /// </summary>
        public void SetDic(Dictionary<String, SortedDictionary<DateTime, line_with_base_info>> dic)
        {
            DicForMouseMove = dic;
        }
        /// <summary>
        /// Not bound by name in Run; a script reaches it through the weldalio variable.
        /// </summary>
        public void SetWidth(String name, Int32 width)
        {
            SeriesListPoint point_value;
            if (!DicNameToOutPutValue.TryGetValue(name, out point_value))
            {
                point_value = new SeriesListPoint();
                point_value.name = name;
            }
            point_value.width = width;
            LineInfo temp;
            if (!List_Line_info.TryGetValue(name, out temp))
            {
                temp = new LineInfo();
                temp.LineName = name;
            }
            temp.Width = width;
            DicNameToOutPutValue[name] = point_value;
            List_Line_info[name] = temp;
        }
        /// <summary>
        /// Sets high outright; a later save still raises it if a larger value arrives.
        /// </summary>
        public void SetMax(String name, double value)
        {
            SeriesListPoint point_value;
            if (!DicNameToOutPutValue.TryGetValue(name, out point_value))
            {
                point_value = new SeriesListPoint();
                point_value.name = name;
            }
            point_value.high = value;
            DicNameToOutPutValue[name] = point_value;
        }
        /// <summary>
        /// Bound as set_y_right: keeps the largest value given for bars in begin_index..end_index+1
        /// as ya_high, and ignores NaN values and bars outside that range.
        /// </summary>
        public void SetYa(String name, double value, Int32 i)
        {
            if (Double.IsNaN(value))
            {
                return;
            }
            if (i < begin_index || i > end_index + 1)
            {
                return;
            }
            SeriesListPoint point_value;
            if (!DicNameToOutPutValue.TryGetValue(name, out point_value))
            {
                point_value = new SeriesListPoint();
                point_value.name = name;
            }
            if (Double.IsNaN(point_value.ya_high))
            {
                point_value.ya_high = value;
            }
            else
            {
                if (value > point_value.ya_high)
                {
                    point_value.ya_high = value;
                }
            }
            DicNameToOutPutValue[name] = point_value;
        }
        #endregion
    }
}
