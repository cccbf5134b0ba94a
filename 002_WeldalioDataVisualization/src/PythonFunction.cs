/*
 * Runs a user's IronPython indicator script over a time-ordered bar cache and collects what the
 * script draws. The constructor splits the SortedDictionary of bars into parallel time and field
 * lists, so one index i names the same bar in both. run_thread builds a new ScriptScope, binds
 * this object, the Draw/Set/Fill helpers and many delegates under English and Chinese names, and
 * then executes the code. Script calls such as save, SetColor, DrawText or logger write into
 * DicNameToOutPutValue by series name, and RunAsync returns that dictionary after a bounded wait.
 * The indicator helpers read script lists or named series through Get and cache intermediate
 * results in dictionaries that persist for the life of the instance.
 */
using IronPython.Runtime;
using IronPython.Runtime.Exceptions;
using List = IronPython.Runtime.PythonList;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting.Interpreter;
using Microsoft.Scripting.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Weldalio;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.DrawLineLib;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.Widgets;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Holds all state for script runs on one bar cache. Output series, temporary lists, parameters
    /// and the SMA/EMA/SAR caches live in instance fields. run_thread must set begin_index,
    /// end_index and CurSecurity before the scope is built, because the scope copies some of those
    /// values when it is created.
    /// </summary>
    public class PythonFunction : PythonClass.IPythonFunction
    {
        /// <summary>
        /// Marks which section of a formula file ReadPythonParam is reading. Text that comes before
        /// any marker stays in none and is collected into strBegin.
        /// </summary>
        enum step
        {
            none = 0,
            param,
            function,
            color
        }
        /// <summary>
        /// Holds the cache keys in ascending time order. It is aligned index-for-index with
        /// list_field_value, so list_time[i] is the time of the bar whose fields are
        /// list_field_value[i].
        /// </summary>
        List<DateTime> list_time = null;
        List<Dictionary<Field, FieldValue>> list_field_value = null;
        /// <summary>
        /// Holds the full bar cache. It is read only for its count in GetCount.
        /// </summary>
        SortedDictionary<DateTime, Dictionary<Field, FieldValue>> group_main_series_cache_dic = null;
        /// <summary>
        /// Holds the caller's name dictionary itself, so names written by SetName are seen by the
        /// caller.
        /// </summary>
        Dictionary<string, string> DicNameToChinese = null;
        /// <summary>
        /// Leaves list_time, list_field_value and the shared dictionaries null. Members that index
        /// bars or read those dictionaries need the other constructor.
        /// </summary>
        public PythonFunction()
        {
        }

        /// <summary>
        /// Stores the caller's dictionaries as they are. SetColor, SetLineType, SetName and the
        /// other setters therefore change objects the caller already holds. The ref parameters are
        /// only read here.
        /// </summary>
        public PythonFunction(string python_name, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache_dic, Dictionary<string, Dictionary<DateTime, formula_item_data>> dic_wencai, ref Dictionary<string, LineInfo> lineinfo, ref Dictionary<string, string> DicName)
        {
            _dic_wencai = dic_wencai;
            group_main_series_cache_dic = cache_dic;
            List_Line_info = lineinfo;
            _python_name = python_name;
            DicNameToChinese = DicName;
            // A SortedDictionary lists Keys and Values in key order. That keeps these two lists
            // aligned and sorted by time.
            list_time = cache_dic.Keys.ToList();
            list_field_value = cache_dic.Values.ToList();
        }
        
        /// <summary>
        /// Set by the script's stop_push call and left for the caller to read. It does not
        /// interrupt the script.
        /// </summary>
        public bool IsStopPush;

        /// <summary>
        /// Binds every name the script can use. begin, end, total, visble_count and is_index are
        /// plain values copied at this moment, so the script never sees later changes. The delegate
        /// types choose overloads: MA and EMA bind the PythonList versions, and CROSS binds the
        /// list-to-list Cross. The string-based MA/EMA/LLV/HHV and the other Cross forms can be
        /// reached only through the weldalio object. Most callables get an English and a Chinese
        /// name that point to the same method.
        /// </summary>
        private void inin_python_scope(ScriptScope python_scope)
        {
            //实例化类
            Weldalio.DataVisualization.PythonClass.Draw draw = new Weldalio.DataVisualization.PythonClass.Draw(this);
            Weldalio.DataVisualization.PythonClass.Set set = new Weldalio.DataVisualization.PythonClass.Set(this);
            Weldalio.DataVisualization.PythonClass.Fill fill = new Weldalio.DataVisualization.PythonClass.Fill(this);
            //可以使用的变量或函数-------------------------------
            python_scope.SetVariable("weldalio", this);
            python_scope.SetVariable("多值", this);
            python_scope.SetVariable("draw", draw);
            python_scope.SetVariable("绘制", draw);
            python_scope.SetVariable("set", set);
            python_scope.SetVariable("设置", set);
            python_scope.SetVariable("fill", fill);
            python_scope.SetVariable("填充", fill);
            // Sets the visible window. save, DrawText and similar methods drop points outside
            // begin..end+1.
            python_scope.SetVariable("begin", begin_index);                         //surface开始的时间index
            python_scope.SetVariable("end", end_index);                             //surface结束的时间index
            python_scope.SetVariable("total", GetCount());
            python_scope.SetVariable("总数", GetCount());
            python_scope.SetVariable("visble_count", GetVisbleCount());             //屏幕内可见数量
            python_scope.SetVariable("is_index", IsIndex());                        //是否指数
            // Takes a bar index and reports whether that bar falls on the server's current date.
            python_scope.SetVariable("is_trade_day", new Func<int, bool>(IsTradeDay));
            python_scope.SetVariable("add", new Action<string, double>(Add));
            python_scope.SetVariable("get", new Func<string, int, double>(Get));
            python_scope.SetVariable("取值", new Func<string, int, double>(Get));
            python_scope.SetVariable("get_by_id", new Func<int, int, double>(GetById));//GetById Function
            python_scope.SetVariable("nan_to_num", new Func<double, double, double>(DoubleNaNToNum));
            // Binds the three-argument Save, which stores one value per point. Multi-value save
            // overloads can be reached only through weldalio.
            python_scope.SetVariable("save", new Action<string, double, int>(Save));    //save Function
            python_scope.SetVariable("画线存储", new Action<string, double, int>(Save));   //Save Function
            // Records each value passed, in call order, and returns it unchanged. The host can
            // read the list later through GetParam.
            python_scope.SetVariable("param", new Func<int, int>(Param));
            python_scope.SetVariable("参数", new Func<int, int>(Param));
            python_scope.SetVariable("get_f10", new Action(GetF10));   //get_f10 Function
            python_scope.SetVariable("show_f10", new Action<int, int>(ShowF10));    //Get F10
            python_scope.SetVariable("show_f10_concept", new Action(ShowF10Concept));   //ShowF10Concept Function
            python_scope.SetVariable("show_f10_lift_ban", new Action<int>(ShowF10LiftBan));   //ShowF10LiftBan Function
            python_scope.SetVariable("show_f10_research_days", new Action<int>(ShowF10ResearchDays));   //ShowF10ResearchDays Function
            python_scope.SetVariable("is_RZRQ", new Func<bool>(IsRZRQAsync));
            python_scope.SetVariable("是否融资融券", new Func<bool>(IsRZRQAsync));
            python_scope.SetVariable("is_LGT", new Func<bool>(IsLGTAsync));
            python_scope.SetVariable("是否陆股通", new Func<bool>(IsLGTAsync));
            python_scope.SetVariable("Exit", new Action(ExitCurPython));
            python_scope.SetVariable("结束运行", new Action(ExitCurPython));
            python_scope.SetVariable("stop_push", new Action(StopPush));        //stop_push Function
            python_scope.SetVariable("logger", new Action<string>(logger));    //logger Function
            python_scope.SetVariable("printf", new Action<double>(Printf));    //printf Function
            python_scope.SetVariable("show_title", new Action<string>(ShowTitle));    //show_title Function
            python_scope.SetVariable("显示标题", new Action<string>(ShowTitle));      //show_title功能
            python_scope.SetVariable("from_open", new Func<double>(FromOpen));    //from_open Function
            // A private method can still be bound because the delegate is created inside the
            // class.
            python_scope.SetVariable("MA", new Func<List, long, int, double>(MA));                      //MA Function
            python_scope.SetVariable("移动平均", new Func<List, long, int, double>(MA));                 //MA Function
            python_scope.SetVariable("SLOPE", new Func<List, long, int, double>(SLOPE));
            python_scope.SetVariable("线性回归斜率", new Func<List, long, int, double>(SLOPE));
            python_scope.SetVariable("STD", new Func<List, long, int, double>(STD));
            python_scope.SetVariable("标准差", new Func<List, long, int, double>(STD));
            python_scope.SetVariable("EMA", new Func<List, long, int, double>(EMA));                     //EMA Function
            python_scope.SetVariable("指数移动平均", new Func<List, long, int, double>(EMA));                 //EMA Function
            python_scope.SetVariable("LLV", new Func<List, int, int, double>(LLV));                    //LLV Function
            python_scope.SetVariable("最小值", new Func<List, int, int, double>(LLV));                     //LLV Function
            python_scope.SetVariable("HHV", new Func<List, int, int, double>(HHV));                    //HHV Function
            python_scope.SetVariable("最大值", new Func<List, int, int, double>(HHV));                     //HHV Function
            python_scope.SetVariable("SMA", new Func<List, int, int, int, double>(SMA));                 //SMA Function
            python_scope.SetVariable("简单移动平均", new Func<List, int, int, int, double>(SMA));             //SMA Function
            python_scope.SetVariable("Ceil", new Func<double, double>(Ceil));
            python_scope.SetVariable("REF", new Func<string, int, int, double>(REF));                    //REF Function
            python_scope.SetVariable("引用", new Func<string, int, int, double>(REF));                    //REF Function
            python_scope.SetVariable("BARSLAST", new Func<List, int, int>(BARSLAST));
            // Returns bar indexes where a crossing happens, not a true/false series.
            python_scope.SetVariable("CROSS", new Func<List, List, List>(Cross));             //CROSS Function
            python_scope.SetVariable("SUM", new Func<List, int, List>(SUM));                   //SUM Function
            // The script passes its previous SAR result back in as the seventh argument so that
            // each bar continues from the last.
            python_scope.SetVariable("SAR", new Func<List, List, List, int, int, int, double, int, double>(SAR));    //SAR Function
            python_scope.SetVariable("GetSarType", new Func<int, int, int, int, int>(GetSarType));             //SarType Function
            python_scope.SetVariable("STICKLINE", new Action<double, double, int, string>(DrawDotRectangle));    //DrawDotRectangle Function
            python_scope.SetVariable("draw_text", new Action<double, int, string, int>(DrawText2));  //DrawText2 Function
            python_scope.SetVariable("text", new Action<double, int, string, int>(DrawText2));          //DrawText2 Function
            python_scope.SetVariable("写文字", new Action<double, int, string, int>(DrawText2));         //DrawText2 Function
            python_scope.SetVariable("draw_text2", new Action<double, int, string, string>(DrawText));  //DrawText Function
            python_scope.SetVariable("text2", new Action<double, int, string, string>(DrawText));          //DrawText Function
            python_scope.SetVariable("写文字2", new Action<double, int, string, string>(DrawText));         //DrawText Function
            python_scope.SetVariable("ZIG", new Action<List, double, int>(ZIG));                       //ZIG Function
            python_scope.SetVariable("之字转向", new Action<List, double, int>(ZIG));                    //ZIG Function
            python_scope.SetVariable("require_data", new Action<string, string>(require_data));
            python_scope.SetVariable("请求数据", new Action<string, string>(require_data));
        }

        /// <summary>
        /// Runs run_thread on a thread-pool task and waits 10 s while is_first_run is true,
        /// otherwise 3 s. A timeout is not an error: is_run_finish reports false, and the returned
        /// dictionary is the live one the task writes into. It holds whatever the script had saved
        /// when the wait ended.
        /// </summary>
        public Dictionary<string,SeriesListPoint> RunAsync(Weldalio.Core.Security security, int begin, int end, string py_code, int PreAddLineNumber,ref bool is_run_finish,bool is_test_mode =false)
        {
            // Clears the error left by a previous run so that it is not thrown again.
            pyException = null;
            Task task = Task.Run(() =>
            {
                try
                {
                    run_thread(security,begin,end,py_code, PreAddLineNumber,is_test_mode);
                }catch(Exception e)
                {
                    // Captures any exception from run_thread so it can be thrown on the caller's
                    // thread. An exception raised after the wait has ended is not seen by this
                    // call.
                    pyException = e;
                }
            });

            var wait_time = is_first_run ? 10000 : 3000;       //第一次运行要返回所有线段，所以要多给点时间， 不是第一次运行就不用返回所有数据，主要是保存历次运行结果，所以不需要等待结束
            task.Wait(wait_time);

            // True only once the task has finished, faulted or been cancelled. A task still
            // running or not yet started does not count as finished.
            is_run_finish = task.IsCompleted;
            // The ExitCurPython message counts as a normal stop and is not thrown to the caller.
            if (pyException != null && pyException.Message != "ExitCurPython")
            {
                throw pyException;
            }

            return DicNameToOutPutValue;
        }
        Security CurSecurity = null;
        Exception pyException = null;
        /// <summary>
        /// Records the security and visible window before building the scope, since
        /// inin_python_scope copies them. Outside test mode, or when py_code is empty, every
        /// exception is swallowed here, so RunAsync reports no error. In test mode the exception is
        /// rethrown as a new Exception whose message carries the Python line number after "@" when
        /// one can be found.
        /// </summary>
        public void run_thread(Weldalio.Core.Security security, int begin, int end, string py_code, int PreAddLineNumber,bool is_test_mode = false)
        {
            CurSecurity = security;
            begin_index = begin;
            end_index = end;

            try
            {
                // Uses the shared engine, but builds a new source and scope on each run, so no
                // script variables carry over between runs.
                ScriptSource source = PythonEngine.instance.python_engine.CreateScriptSourceFromString(py_code);
                ScriptScope python_scope = PythonEngine.instance.python_engine.CreateScope();
                inin_python_scope(python_scope);
                // Runs the whole script. The string result is discarded; output arrives only
                // through the bound callbacks.
                source.Execute<string>(python_scope);
                python_scope = null;
            }
            catch (Exception exception)
            {
                // A thread abort ends the run quietly, without reporting an error.
                if (exception is ThreadAbortException)
                {
                    return;
                }
                //打印 Python的报错文件，根据出错的 行数 判断到底哪行报错了
                if (!string.IsNullOrEmpty(py_code) && is_test_mode)
                {
                    // Stays -1 when no line can be found, for example for an ImportException. The
                    // message then has no "@line" suffix.
                    int err_index = -1;
                    if (exception is IronPython.Runtime.Exceptions.ImportException)
                    {

                    }
                    else if (exception is Microsoft.Scripting.SyntaxErrorException)
                    {
                        err_index = (exception as Microsoft.Scripting.SyntaxErrorException).Line;
                    }
                    else if (exception is Exception)
                    {
                        Exception e = exception;
                        // The exit signal is passed through unchanged, and RunAsync filters it
                        // out.
                        if (e.Message == "ExitCurPython")
                        {
                            throw e;
                        }
                        // Searches the exception's Data entries for frame information. It stops at
                        // the first list of DynamicStackFrame, or at the first usable array of
                        // InterpretedFrameInfo.
                        foreach (DictionaryEntry thisDictEntry in e.Data)
                        {
                            if (thisDictEntry.Value is List<DynamicStackFrame>) //如果函数不对，出现这个，出错的函数名字一般是 trace back
                            {
                                List<DynamicStackFrame> test = thisDictEntry.Value as List<DynamicStackFrame>;
                                err_index = test[0].GetFileLineNumber();
                                break;
                            }
                            else
                            {
                                // Entries that are neither frame type are skipped. An empty frame
                                // array ends the search.
                                InterpretedFrameInfo[] ada = thisDictEntry.Value as InterpretedFrameInfo[];
                                if (ada == null) continue;
                                if(ada.Length < 1) break;
                                InterpretedFrameInfo traceback_file = ada[0];               //Exception traceback 有时有3行，Python代码里面的和C#
                                // If the first frame has no debug position, the second frame's
                                // start line is used. If neither has one, the search stops and no
                                // line is found.
                                if (traceback_file.DebugInfo == null)
                                {
                                    if (ada.Length < 2) break;
                                    if (ada[1].DebugInfo == null) break;
                                    err_index = ada[1].DebugInfo.StartLine;
                                    break;
                                }
                                else
                                {
                                    err_index = traceback_file.DebugInfo.StartLine;
                                }

                                // Stops the search when the line found is below this limit. A
                                // larger value lets later Data entries be examined.
                                if (err_index < 16707566) break;                    //文件名称的index
                            }
                        }
                    }
                    if (err_index < 0)
                    {
                        throw new Exception(Weldalio.Sdk.Helpers.GetErrorString(exception));
                    }
                    else
                    {
                        throw new Exception(Weldalio.Sdk.Helpers.GetErrorString(exception) + "@" + (err_index - PreAddLineNumber).ToString());
                    }

                }
            }
        }

        public bool IsIndex()
        {
            // Returns false for a null or bad security. Otherwise it is true only for the two
            // index markets listed.
            return !Security.IsNullOrBad(CurSecurity) && CurSecurity.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex);
        }

        /// <summary>
        /// True when the bar's date, whatever its time of day, is the server date.
        /// </summary>
        public bool IsTradeDay(int i)
        {
            // Compares date parts only, so any time of day on the server date counts. i must be a
            // valid bar index, or the list indexer throws.
            var c = list_time[i].Date;
            var today = NewProtocol.DataCenter.ServerTimeV2.Date;
            if (c == today)
                return true;
            else
                return false;
        }

        public int GetVisbleCount()
        {
            // Counts bars in the inclusive window and clamps the result at zero. For example,
            // begin 100 and end 149 give 50; end 99 with begin 100 gives 0.
            if (end_index - begin_index + 1 >= 0)
                return end_index - begin_index + 1;
            else
                return 0;
        }

        /// <summary>
        /// Counts bars back from i-1, not i, to the nearest true element. For example, ary [True,
        /// False, False, False] with i 3 checks index 2, then 1, then 0, and returns 2. It returns
        /// -1 when nothing is found, when i is 0 or less, or when i-1 is past the end. Each element
        /// is cast to bool.
        /// </summary>
        public int BARSLAST(List ary, int i)
        {
            int re = 0;
            i--;
            for (; i < ary.Count && i >= 0; i--)
            {
                if ((bool)ary[i])
                {
                    return re;
                }
                re++;
            }
            return -1;
        }

        /// <summary>
        /// Appends each message as one item of the shared "DrawLogger" series, so repeated calls
        /// pile up in order. The item carries a default DateTime and a white color.
        /// </summary>
        public void logger(string str)
        {
            string name = "DrawLogger";
            SeriesListPoint temp = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out temp))
            {
                temp = new SeriesListPoint();
            }
            temp.ListData.Add(new SeriesPointItem(new DateTime(),new List<double> { 0 }, str,"#FFFFFF",1));

            temp.type = LineType.Logger;
            DicNameToOutPutValue[name] = temp;
        }

        /// <summary>
        /// Accepts a value and does nothing with it.
        /// </summary>
        public void Printf(double str)
        {
            return;
        }

        public void ShowTitle(string text)
        {
            // Uses a fixed key, so only the last ShowTitle call in a run is kept. The text is
            // stored in the series name.
            string name = "##@EmptyTitle@##";
            SeriesListPoint temp = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out temp))
            {
                temp = new SeriesListPoint();
            }
            temp.name = text;
            temp.type = LineType.EmptyTitle;
            DicNameToOutPutValue[name] = temp;
        }

        public int Param(int param)
        {
            // Duplicate values are kept; the list grows by one entry per call.
            list_param.Add(param);
            return param;
        }

        /// <summary>
        /// Splits a formula file into sections introduced by "#Param", "#Function" and "#Color"
        /// lines. Each string output is reset first, while the two lists are appended to and never
        /// cleared here. The file is opened with read-write sharing and decoded with
        /// Encoding.Default, and an empty file returns at once with the strings empty.
        /// </summary>
        public static void ReadPythonParam(string path,ref List<KeyValuePair<string,int>> ListNameToParam, ref List<LineInfo> ListLineParam, ref string strFunction,ref string strParam,ref string strColor,ref string strBegin)
        {
            strBegin = "";
            strParam = "";
            strFunction = "";
            strColor = "";
            //读取策略公式源文件
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader sr = new StreamReader(fs, Encoding.Default))
            {
                string strReturn = sr.ReadToEnd();
                if (string.IsNullOrEmpty(strReturn))
                    return;
                // Only CRLF ends a line. A file with bare LF line ends becomes one line, and a
                // literal "@" in the text also splits a line.
                strReturn = strReturn.Replace("\r\n", "@");
                string[] temp = strReturn.Split('@');
                step curstep = step.none;

                string strParamToAnalysic = "";
                string strNameToAnalysic = "";
                foreach (string rawLine in temp)
                {
                    string line = rawLine;
                    // Spaces are stripped everywhere except in the function section. While in that
                    // section, a marker line must match exactly, with no spaces around it, to
                    // switch sections.
                    if (curstep != step.function)
                    {
                        line = rawLine.Replace(" ", "");
                    }
                    
                    if (line == "#Param")
                    {
                        curstep = step.param;
                        continue;
                    }
                    if (line == "#Function")
                    {
                        curstep = step.function;
                        continue;
                    }
                    if (line == "#Color")
                    {
                        curstep = step.color;
                        continue;
                    }

                    if (curstep == step.param)
                    {
                        strParamToAnalysic = strParamToAnalysic + line + "\r\n";
                        // Matches "=Param(...)" after spaces are removed. For example, "N =
                        // Param(10)" becomes "N=Param(10)" and adds ("N", 10) to ListNameToParam.
                        // Lines without a match go to strParam instead.
                        Regex paramForJiamizhuce = new Regex("=Param\\([^)]*\\)");        //curve = MA(CLOSE,5)  =Param(10)
                        Match match = paramForJiamizhuce.Match(line);
                        if (string.IsNullOrEmpty(match.Value))   //不是加密
                        {
                            strParam += line+"\r\n";
                        }
                        else
                        {
                            // Takes the first run of digits in the match, so a minus sign is
                            // ignored. For example, "=Param(-5)" yields 5. A match with no digits,
                            // such as "=Param()", makes Convert.ToInt32 throw.
                            Regex paramvalue = new Regex(@"\d+");                       //对跟的参数取值
                            int param = Convert.ToInt32(paramvalue.Match(match.Value).Value);

                            string name = line.Substring(0, line.IndexOf("=Param"));
                            ListNameToParam.Add(new KeyValuePair<string, int>(name, param));
                        }
                    }
                    else if (curstep == step.function)          //函数
                    {
                        // Function lines keep their original spacing so the script text is
                        // unchanged.
                        strFunction += line+"\r\n";
                    }
                    else if (curstep == step.color)
                    {
                        strNameToAnalysic += line + "\r\n";
                        // The search for "SetColor(" happens before quotes are removed. The index
                        // plus 9 skips those nine characters, and the text up to the last ");" is
                        // split on commas.
                        int index = line.IndexOf("SetColor(");
                        line = line.Replace("\"", "");
                        if (index >= 0) //加密
                        {
                            index = index + 9;
                            int end = line.LastIndexOf(");");
                            // If there is no ");" after the opening, the split result is empty and
                            // the line is ignored.
                            string[] color = end >= index ? line.Substring(index, end - index).Split(',') : new string[0];
                            //设置颜色可能有参数色、ConvertRGB色、英文色 这三种
                            if (color.Length > 5)
                            {
                                LineInfo info = new LineInfo()
                                {
                                    LineName = color[0],
                                    ColorSechm = color[1],
                                    Color = color[2],
                                    Type = color[3],
                                    Width = Convert.ToInt32(color[4]),
                                    IsShow = ((color[5] == "True") ? 1 : 0) == 1 ? true : false,
                                    demical = color.Length > 6 ? color[6] : ""
                                };
                                
                                ListLineParam.Add(info);
                            }
                        }
                        else          //色彩
                        {
                            // Color-section lines without a SetColor call are kept as plain text.
                            strColor += line + "\r\n";
                        }
                    }
                    else
                    {
                        // Text before the first marker keeps its spaces, because rawLine is used
                        // here.
                        strBegin += rawLine + "\r\n";
                    }
                }
            }
        }

        /// <summary>
        /// Reads the file without writing to it. Every non-empty line anywhere in the file that
        /// contains "=Param(...)" after spaces are removed adds a (name, value) pair, whatever its
        /// section. The digit and naming rules are the same as in ReadPythonParam.
        /// </summary>
        public static void SavePythonParam(string path, List<KeyValuePair<string, int>> ListNameToParam)
        {
            //读取策略公式源文件
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader sr = new StreamReader(fs, Encoding.Default))
            {
                string s = "";
                while ((s = sr.ReadLine()) != null)
                {
                    if (string.IsNullOrEmpty(s))
                        continue;
                    string compactLine = s.Replace(" ", "");

                    Regex paramForJiamizhuce = new Regex("=Param\\([^)]*\\)");        //curve = MA(CLOSE,5)  =Param(10)
                    Match match = paramForJiamizhuce.Match(compactLine);
                    if (!string.IsNullOrEmpty(match.Value))
                    {
                        Regex paramvalue = new Regex(@"\d+");                       //对跟的参数取值
                        int param = Convert.ToInt32(paramvalue.Match(match.Value).Value);

                        string name = compactLine.Substring(0, compactLine.IndexOf("=Param"));
                        ListNameToParam.Add(new KeyValuePair<string, int>(name, param));
                    }
                }
            }
        }

        public int GetCount()
        {
            // Returns the total number of cached bars, not the visible count, or 0 when no cache
            // was given.
            if (group_main_series_cache_dic != null)
            {
                return group_main_series_cache_dic.Count;
            }
            return 0;
        }
        private string _python_name = "";
        /// <summary>
        /// Script entry point for a single-value series. It forwards to save.
        /// </summary>
        public void Save(string name, double value, int i)    //静默调用
        {
            save(name, value, i);
        }
        
        public void save(string name, double value, int i)
        {
            // Uses param_length -1 and total_length 1, so the value loop in the full overload
            // never runs and one value is stored per point.
            save(name, value, 0, 0, 0, i, -1, 1);
        }
        /// <summary>
        /// The param_index argument becomes param_length. With the default -1, value2 goes into
        /// ListData. With 1, it goes into ListOtherData and does not count toward the range.
        /// </summary>
        public void save(string name, double value1, double value2, int i, int param_index = -1)
        {
            save(name, value1, value2, 0, 0, i, param_index, 2);
        }
        public void save(string name, double value1, double value2, double value3, int i, int param_index = -1)
        {
            save(name, value1, value2, value3, 0, i, param_index, 3);
        }
        /// <summary>
        /// Adds one point for bar i to the named series and to the DicForMouseMove table for that
        /// bar's date. Indexes outside begin_index..end_index+1 are dropped silently; a kept i must
        /// still be below list_time.Count. DicForMouseMove must already be supplied by SetDic,
        /// since TryGetValue on a null dictionary throws. Calling again with the same name and i
        /// appends a second point rather than replacing the first.
        /// </summary>
        public void save(string name, double value1, double value2, double value3, double value4, int i, int param_length = 4, int total_length = 4)
        {
            if (i < begin_index || i > end_index + 1)
            {
                return;     //无效点不显示
            };
            SeriesListPoint temp = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out temp))
            {
                temp = new SeriesListPoint();
                temp.name = name;
            }

            double val = value1;
            var date = list_time[i];
            Dictionary<DateTime, line_with_base_info> TempDic = null;
            line_with_base_info TempInfo = null;
            if (DicForMouseMove.TryGetValue(name, out TempDic))
            {
                // When the date already has an entry, the new values are appended to it. The
                // per-date list can therefore hold values from several calls.
                if (TempDic.TryGetValue(date, out TempInfo))
                {
                    TempInfo.ListData.Add(val);    //当前位置第一个值已经添加了
                }else
                {
                    TempInfo = new line_with_base_info();
                    TempInfo.ListData.Add(val);    //当前位置第一个值已经添加了
                }
            }else
            {
                TempDic = new Dictionary<DateTime, line_with_base_info>();
                TempInfo = new line_with_base_info();
                TempInfo.ListData.Add(val);    //当前位置第一个值已经添加了
            }

            SeriesPointItem ta = new SeriesPointItem(date, new List<double> { val });

            // Sends value2..value4 to positions 1..total_length-1. A position goes to ListData
            // when it is below param_length or param_length is -1; otherwise it goes to
            // ListOtherData. For example, total_length 4 with param_length 2 puts value2 in
            // ListData and value3 and value4 in ListOtherData.
            for (int j = 1; j < total_length; j++)
            {
                if (j < param_length || param_length == -1)     //参与计算的前X个值
                {
                    if (j == 1)
                    {
                        ta.ListData.Add(value2);
                        TempInfo.ListData.Add(value2);    //当前位置的其他值必定是参数值，此处填入两行数据
                    }
                    else if (j == 2)
                    {
                        ta.ListData.Add(value3);
                        TempInfo.ListData.Add(value3);
                    }
                    else if (j == 3)
                    {
                        ta.ListData.Add(value4);
                        TempInfo.ListData.Add(value4);
                    }
                }
                else        // 不参与计算的后X个值
                {
                    if (j == 1)
                    {
                        ta.ListOtherData.Add(value2);
                        TempInfo.ListOtherData.Add(value2);
                    }
                    else if (j == 2)
                    {
                        ta.ListOtherData.Add(value3);
                        TempInfo.ListOtherData.Add(value3);
                    }
                    else if (j == 3)
                    {
                        ta.ListOtherData.Add(value4);
                        TempInfo.ListOtherData.Add(value4);
                    }
                }
            }
            temp.ListData.Add(ta);
            // Writes back both levels, so newly created dictionaries become part of
            // DicForMouseMove.
            TempDic[date] = TempInfo;
            DicForMouseMove[name] = TempDic;

            // Widens high/low from every ListData value stored for this date, skipping NaN. A NaN
            // bound is seeded by the first real value, and ListOtherData never affects the range.
            foreach (var item in TempInfo.ListData)
            {
                if (double.IsNaN(item)) continue;
                if (double.IsNaN(temp.high)) temp.high = item;
                if (double.IsNaN(temp.low)) temp.low = item;
                if (item > temp.high) temp.high = item;
                if (item < temp.low) temp.low = item;
            }

            DicNameToOutPutValue[name] = temp;
        }
        /// <summary>
        /// The Chinese-named overloads map their arguments to save exactly as the English overloads
        /// do.
        /// </summary>
        public void 画线存储(string name, double value, int i)    //静默调用
        {
            save(name, value, 0, 0, 0, i, -1, 1);
        }

        public void 画线存储(string name, double value1, double value2, int i, int param_index = -1)
        {
            save(name, value1, value2, 0, 0, i, param_index, 2);
        }
        public void 画线存储(string name, double value1, double value2, double value3, int i, int param_index = -1)
        {
            save(name, value1, value2, value3, 0, i, param_index, 3);
        }
        public void 画线存储(string name, double value1, double value2, double value3, double value4, int i, int param_length = 4, int total_length = 4)
        {
            save(name, value1, value2, value3, value4, i, param_length, total_length);
        }

        /// <summary>
        /// Looks a name up in this order. First, a nonzero field id from FormulaInstance reads that
        /// field of bar i, giving NaN if the bar lacks it. Next come the external per-date table
        /// (value1 at bar i's time), then a series already saved this run, then a list built with
        /// Add. NaN is returned when none of these matches. The first two paths index the bar
        /// lists, so i must be a valid bar index there.
        /// </summary>
        public double Get(string Field_Name, int i)
        {
            Dictionary<DateTime, formula_item_data> dic;
            uint id = FormulaInstance.get_instance().GetId(Field_Name);

            if (id > 0)
            {
                double temp = double.NaN;
                FieldValue field_value = default;
                if(list_field_value[i].TryGetValue(new QuoteField(id), out field_value))
                {
                    temp = field_value.ValueAsDouble();
                }
                return temp;
            }
            else
            {
                formula_item_data temp_formula;
                if(_dic_wencai!=null && _dic_wencai.TryGetValue(Field_Name,out dic))
                {
                    if(dic.TryGetValue(list_time[i],out temp_formula))
                    {
                        return temp_formula.value1;
                    }
                }

                SeriesListPoint tp = null;
                if (DicNameToOutPutValue.TryGetValue(Field_Name, out tp))
                {
                    // For example, begin_index 100 and i 105 read the sixth saved point, at
                    // position 5.
                    int pos = i - begin_index;
                    if (pos < 0 || pos >= tp.ListData.Count)
                    {
                        return double.NaN;
                    }    
                    // Indexes the saved points by position from begin_index, since save drops bars
                    // before it. This matches bar i only when the series was saved for every bar
                    // from begin_index.
                    return tp.ListData[pos].ListData[0];
                }

                List<double> tp_temp;
                // Indexed from 0, not from begin_index. It lines up with bar i only when Add was
                // called once per bar starting at bar 0.
                if (DicNameToTempValue.TryGetValue(Field_Name, out tp_temp))
                {
                    if (i >= tp_temp.Count)
                    {
                        return double.NaN;
                    }
                    return tp_temp[i];
                }
                return double.NaN;
            }
        }

        public double GetWeb(string Field_Name,int i)
        {
            HtmlAgilityPack.HtmlWeb web = new HtmlAgilityPack.HtmlWeb();
            var doc = web.Load("http://www.baidu.com");
            return 0;
        }

        public double GetById(int data_id,int i)
        {
            // Id 0 returns NaN. Any other id reads that quote field from bar i, giving NaN if the
            // bar lacks it.
            uint id = (uint)data_id;

            if (id > 0)
            {
                double temp = double.NaN;
                FieldValue field_value = default;
                if (list_field_value[i].TryGetValue(new QuoteField(id), out field_value))
                {
                    temp = field_value.ValueAsDouble();
                }
                return temp;
            }
            return double.NaN;
        }
        
        /// <summary>
        /// Replaces only NaN; infinities pass through. For example, (NaN, 0) gives 0 and (2.5, 0)
        /// gives 2.5.
        /// </summary>
        public static double DoubleNaNToNum(double data, double defaultValue)
        {
            if (!double.IsNaN(data))
            {
                return data;
            }
            return defaultValue;
        }

        /// <summary>
        /// Appends to a named list that Get reads back by raw index, after quote fields, the
        /// external table and saved series have been tried.
        /// </summary>
        public void Add(string name,double value)
        {
            List<double> temp = null;
            if(!DicNameToTempValue.TryGetValue(name,out temp))
            {
                temp = new List<double>();
            }
            temp.Add(value);
            DicNameToTempValue[name] = temp;
        }

        public void GetLastTime(ref DateTime lasttime,ref DateTime lasttime_before)
        {
            // Returns the times of the last visible bar and the bar before it. The second index is
            // clamped at 0, so end_index 0 gives the same time twice.
            lasttime = list_time[end_index];
            lasttime_before = list_time[end_index - 1 < 0 ? 0 : end_index - 1];
        }

        public List<int> GetParam()
        {
            // Returns the internal list itself, so the caller sees later additions.
            return list_param;
        }

        /// <summary>
        /// Returns without output for a null or bad security. Otherwise it loads two pages for the
        /// security code synchronously with gb2312 decoding: first the concept names, then the
        /// lift-ban table rows. Both are combined into one logger entry.
        /// </summary>
        public void GetF10()        //显示F10
        {
            if(Security.IsNullOrBad(CurSecurity))       //如果当前股票没有 F10没有数据，直接返回
            {
                return;
            }
            HtmlAgilityPack.HtmlWeb web = new HtmlAgilityPack.HtmlWeb();
            web.OverrideEncoding = Encoding.GetEncoding("gb2312");
            var doc = web.Load("http://basic.10jqka.com.cn/" + CurSecurity.Code + "/");
            // SelectNodes returns null when nothing matches, which is why the loop is guarded.
            var titles = doc.DocumentNode.SelectNodes("//div[starts-with(@class,'f14  newconcept')]"); //找到5个a标签有的后缀是1 有的后缀是2
            
            string output_string = " 所属概念:";
            if (titles != null)
            foreach (var t in titles)
            {
                foreach (var child in t.ChildNodes)
                {
                    if (child.Name == "a")
                    {
                        // Anchors whose text contains "详情" are skipped; every other anchor's text
                        // is added, followed by a full-width semicolon.
                        if (child.InnerText.IndexOf("详情") >= 0)
                            continue;
                        output_string = output_string + child.InnerText + "；";
                    }
                }
            }
            output_string = output_string + "\r\n\r\n";

            string url = "http://basic.10jqka.com.cn/" + CurSecurity.Code + "/equity.html";
            var page = web.Load(url);
            var node = page.DocumentNode.SelectSingleNode("//*[@id=\"liftban\"]/div[2]/div/table/tbody");
            
            if (node != null)
            foreach (var tr in node.ChildNodes)
            {
                // Splits the row text on whitespace. Rows with at least four tokens report tokens
                // 0, 2 and 3 under the date, amount and ratio labels.
                var arr = tr.InnerText.Split(new char[] { '\r', '\n', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (arr.Length >= 4)
                {
                    output_string = output_string + " 解禁时间" + arr[0] + " 解禁可售数量" + arr[2] + " 解禁可售数量占比" + arr[3] +"\r\n";
                }
            }
            
            logger(output_string);
        }

        /// <summary>
        /// Fetches only the concept names on a background task and waits at most 5 s for it. The
        /// lift-ban and research strings stay empty here, so the logged text is the concept list
        /// plus two line breaks.
        /// </summary>
        public void ShowF10(int jiejin_days,int research_days)        //最近50天是否调研过 有没有解禁
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            string output_string = "";          //所属概念
            string output_string_lift_ban = "";
            string output_string_research_days = "";

            HtmlAgilityPack.HtmlWeb web = new HtmlAgilityPack.HtmlWeb();
            web.OverrideEncoding = Encoding.GetEncoding("gb2312");
            HtmlAgilityPack.HtmlWeb web_lift_ban = new HtmlAgilityPack.HtmlWeb();
            web_lift_ban.OverrideEncoding = Encoding.GetEncoding("gb2312");
            HtmlAgilityPack.HtmlWeb web_research_days = new HtmlAgilityPack.HtmlWeb();
            web_research_days.OverrideEncoding = Encoding.GetEncoding("gb2312");
            Task concept = Task.Run(() =>
            {
                var docs = web.Load("http://basic.10jqka.com.cn/" + CurSecurity.Code + "/");
                var titles = docs.DocumentNode.SelectNodes("//div[starts-with(@class,'f14  newconcept')]"); //找到5个a标签有的后缀是1 有的后缀是2
                
                if (titles != null)
                {
                    foreach (var t in titles)
                    {
                        foreach (var child in t.ChildNodes)
                        {
                            if (child.Name == "a")
                            {
                                if (child.InnerText.IndexOf("详情") >= 0)
                                    continue;
                                output_string = output_string + child.InnerText + "；";
                            }
                        }
                    }
                }
            }, cts.Token);

            // WaitAll with a timeout returns false instead of throwing when time runs out. Logging
            // then goes ahead with whatever text is there.
            Task.WaitAll(new Task[] { concept }, 5000);
            logger(output_string + "\r\n" + output_string_lift_ban + "\r\n"+ output_string_research_days);
        }

        /// <summary>
        /// Uses the same concept extraction as GetF10, but with no security check, and logs the
        /// result under the " 所属概念:" label.
        /// </summary>
        public void ShowF10Concept()        //显示F10
        {
            HtmlAgilityPack.HtmlWeb web = new HtmlAgilityPack.HtmlWeb();
            web.OverrideEncoding = Encoding.GetEncoding("gb2312");
            var doc = web.Load("http://basic.10jqka.com.cn/" + CurSecurity.Code + "/");
            var titles = doc.DocumentNode.SelectNodes("//div[starts-with(@class,'f14  newconcept')]"); //找到5个a标签有的后缀是1 有的后缀是2

            string output_string = " 所属概念:";
            if (titles != null)
            {
                foreach (var t in titles)
                {
                    foreach (var child in t.ChildNodes)
                    {
                        if (child.Name == "a")
                        {
                            if (child.InnerText.IndexOf("详情") >= 0)
                                continue;
                            output_string = output_string + child.InnerText + "；";
                        }
                    }
                }
            }
            logger(output_string);
        }

        /// <summary>
        /// Reports lift-ban rows whose first token parses exactly as yyyy-MM-dd and lies strictly
        /// between 0 and jiejin_days days in the future. For example, with jiejin_days 30 a row 10
        /// days ahead is listed, while today or exactly 30 days ahead is not. If the table exists
        /// but no row qualifies, a fixed "none within half a year" text is added whatever
        /// jiejin_days is. A missing table logs an empty string.
        /// </summary>
        public void ShowF10LiftBan(int jiejin_days)        //显示F10
        {
            HtmlAgilityPack.HtmlWeb web = new HtmlAgilityPack.HtmlWeb();
            web.OverrideEncoding = Encoding.GetEncoding("gb2312");

            //解禁
            bool is_exist = false;
            string output_string = "";
            string url = "http://basic.10jqka.com.cn/" + CurSecurity.Code + "/equity.html";
            var page = web.Load(url);
            var liftban_node = page.DocumentNode.SelectSingleNode("//*[@id=\"liftban\"]/div[2]/div/table/tbody");
            var nodes = liftban_node != null ? liftban_node.ChildNodes : null;
            if (nodes != null)
            {
                foreach (var tr in nodes)
                {
                    var arr = tr.InnerText.Split(new char[] { '\r', '\n', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (arr.Length >= 4)
                    {
                        var time = arr[0];
                        DateTime date = new DateTime();
                        if (DateTime.TryParseExact(arr[0], "yyyy-MM-dd", CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                        {
                            DateTime day_to_day = Convert.ToDateTime(date.ToShortDateString());
                            DateTime today = Convert.ToDateTime(DateTime.Today);
                            // Subtracts today from the date, so future dates give positive days.
                            TimeSpan tspan = day_to_day.Subtract(today);
                            var days = tspan.Days;
                            if (days > 0 && days < jiejin_days)
                            {
                                output_string = output_string + "距离解禁还有" + days + "天！！！  解禁时间"
                                                                + arr[0] + " 解禁可售数量"
                                                                + arr[2] + " 解禁可售数量占比"
                                                                + arr[3] + "\r\n";
                                is_exist = true;
                            }
                        }
                    }
                }
                if (!is_exist)
                {
                    output_string = output_string + "半年内没有解禁";
                }
            }
            logger(output_string);
        }

        /// <summary>
        /// Scans each survey list item and looks at its first anchor that parses as yyyy-MM-dd.
        /// That anchor ends the item's scan whether or not it qualifies. A date strictly between 0
        /// and research_days days ago adds a line. For example, with 50, a visit 20 days ago
        /// produces "机构20天前 调研过". Several items can each add a line, and "最近N天内无机构调研" is appended
        /// when none qualify.
        /// </summary>
        public void ShowF10ResearchDays(int research_days)        //显示F10
        {
            HtmlAgilityPack.HtmlWeb web = new HtmlAgilityPack.HtmlWeb();
            web.OverrideEncoding = Encoding.GetEncoding("gb2312");
            //调研
            string output_string = "";
            bool is_exist = false;
            string url = "http://basic.10jqka.com.cn/" + CurSecurity.Code + "/event.html";
            var page = web.Load(url);
            var nodes = page.DocumentNode.SelectNodes("//*[@id=\"survey\"]/div[2]/div[1]/ul/li");
            if (nodes != null)
            {
                output_string = "";
                foreach (var tr in nodes)
                {
                    foreach (var node in tr.ChildNodes)
                    {
                        if (node.Name == "a")
                        {
                            var research_day = node.InnerText;
                            DateTime date = new DateTime();
                            if (DateTime.TryParseExact(research_day, "yyyy-MM-dd", CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                            {
                                DateTime day_to_day = Convert.ToDateTime(date.ToShortDateString());
                                DateTime today = Convert.ToDateTime(DateTime.Today);
                                TimeSpan tspan = today.Subtract(day_to_day);
                                var days_through = tspan.Days;
                                if (days_through > 0 && days_through < research_days)
                                {
                                    output_string += "机构" + days_through + "天前 调研过！！  调研日期" + research_day + "\r\n";
                                    is_exist = true;
                                    break;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            if (!is_exist)
            {
                output_string += "最近" + research_days + "天内无机构调研";
            }
            logger(output_string);
        }

        /// <summary>
        /// Stops the script by throwing. run_thread and RunAsync recognise this exact message, so
        /// changing the text would make a normal exit look like an error.
        /// </summary>
        public void ExitCurPython()
        {
            throw new Exception("ExitCurPython");
        }

        /// <summary>
        /// Only sets the flag; the script keeps running.
        /// </summary>
        public void StopPush() {
            IsStopPush = true;
            return;
        }

        public bool IsRZRQAsync()            //加入信用账户的股票标识为1，不加入为0
        {
            // Runs synchronously and returns what SeurityExtension.IsRzrq reports for the current
            // security.
            return Weldalio.Sdk.SeurityExtension.IsRzrq(CurSecurity);
        }

        public bool IsLGTAsync()
        {
            return Weldalio.Sdk.SeurityExtension.IsLgt(CurSecurity);
        }

        //内部设置的变量的取值0,string formula_name,string param_name,int index
        public double InternalGetValue(string formula_name, string param_name, int index)
        {
            // Looks up three levels: formula name, then parameter name, then index. It returns 0,
            // not NaN, when any level is missing, so an uncomputed earlier value reads as 0.
            Dictionary<string, Dictionary<int, double>> name_to_index_value = null;
            if (DicFuncNameToNameToIndexToValue.TryGetValue(formula_name, out name_to_index_value))
            {
                Dictionary<int, double> index_to_value = null;
                if (name_to_index_value.TryGetValue(param_name, out index_to_value))
                {
                    double stored_value;
                    if (index_to_value.TryGetValue(index, out stored_value))
                    {
                        return stored_value;
                    }
                    return 0;
                }
                return 0;
            }
            return 0;
        }

        //内部设置的变量的取值0,string formula_name,string param_name,int index
        public void InternalSetValue(string formula_name, string param_name, int index, double value)
        {
            // Creates any missing level, overwrites the value at index, and writes each level back
            // so new dictionaries are kept.
            Dictionary<string, Dictionary<int, double>> name_to_index_value = null;
            DicFuncNameToNameToIndexToValue.TryGetValue(formula_name, out name_to_index_value);
            if (name_to_index_value == null)
                name_to_index_value = new Dictionary<string, Dictionary<int, double>>();
            Dictionary<int, double> index_to_value = null;
            name_to_index_value.TryGetValue(param_name, out index_to_value);
            if (index_to_value == null)
                index_to_value = new Dictionary<int, double>();
            index_to_value[index] = value;
            name_to_index_value[param_name] = index_to_value;
            DicFuncNameToNameToIndexToValue[formula_name] = name_to_index_value;
        }

        /// <summary>
        /// Each call makes a separate series named "DotLine" plus a running counter, so horizontal
        /// lines never overwrite one another. The value is rounded to three places, for example
        /// 12.34567 becomes 12.346. The color goes through ColorTranslator.FromHtml, which throws
        /// on text it cannot parse.
        /// </summary>
        public void DrawDotLine(double value, string color)        //横虚线
        {
            SeriesListPoint temp = new SeriesListPoint();
            var Value = Math.Round(value, 3);
            temp.ListData.Add(new SeriesPointItem(new DateTime(),new List<double> { Value }));
            if (!double.IsNaN(Value))
            {
                if (double.IsNaN(temp.high)) temp.high = Value;
                if (double.IsNaN(temp.low)) temp.low = Value;
                if (Value > temp.high) temp.high = Value;
                if (Value < temp.low) temp.low = Value;
            }

            string name = "DotLine" + LineIndex;
            temp.schemes = Color_Schemes.Custom;
            System.Drawing.Color cur_color = System.Drawing.ColorTranslator.FromHtml(color);
            temp.color = System.Windows.Media.Color.FromArgb(cur_color.A, cur_color.R, cur_color.G, cur_color.B);
            temp.type = LineType.Straight_Dot_Line;
            temp.width = 1;
            DicNameToOutPutValue[name] = temp;

            LineIndex++;
        }

        public void DrawLine(double value,int i, double value2, int j, string color)        //直线 DRAWLINE(LCW-<=107.4,INDEXOF(LCW-<=107.4)),S1,0x01CC57,2
        {
            // A segment is skipped only when both ends lie outside the window. One visible end is
            // enough to keep it.
            if (i < begin_index || i > end_index + 1)
            {
                if (j < begin_index || j > end_index + 1)
                {
                    return;     //无效点不显示
                }
            }
            string name = "DrawLineList";
            SeriesListPoint temp = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out temp))
            {
                temp = new SeriesListPoint();
            }
            // An end past the last cached bar drops the segment without error.
            if (i >= list_time.Count || j >= list_time.Count)
            {
                return;
            }
            var date = list_time[i];

            var date_end = list_time[j];
            // Adds start and end as two consecutive points of the shared "DrawLineList" series, so
            // the points pair up into segments in call order.
            temp.ListData.Add(new SeriesPointItem(date, new List<double> { value },color));
            temp.ListData.Add(new SeriesPointItem(date_end, new List<double> { value2 }, color));
            var Value = Math.Round(value, 3);
            if (!double.IsNaN(Value))
            {
                if (double.IsNaN(temp.high)) temp.high = Value;
                if (double.IsNaN(temp.low)) temp.low = Value;
                if (Value > temp.high) temp.high = Value;
                if (Value < temp.low) temp.low = Value;
            }
            Value = Math.Round(value2, 3);
            if (!double.IsNaN(Value))
            {
                if (double.IsNaN(temp.high)) temp.high = Value;
                if (double.IsNaN(temp.low)) temp.low = Value;
                if (Value > temp.high) temp.high = Value;
                if (Value < temp.low) temp.low = Value;
            }

            temp.type = LineType.Straight_Line;
            temp.width = 1;
            DicNameToOutPutValue[name] = temp;
        }
        /// <summary>
        /// Bound to STICKLINE. It adds two points at the same bar, for value and value2, to the
        /// shared "DrawDotRectangle" series, and both rounded values widen the range. Only i is
        /// checked against the window.
        /// </summary>
        public void DrawDotRectangle(double value, double value2, int i, string color)        //虚线长方形 stickline(LCW-<=107.4,LCW-<=107.4+10,2, 0xFF5353)
        {
            if (i < begin_index || i > end_index + 1)
            {
                return;     //无效点不显示
            }
            string name = "DrawDotRectangle";
            SeriesListPoint temp = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out temp))
            {
                temp = new SeriesListPoint();
            }
            var date = list_time[i];
            temp.ListData.Add(new SeriesPointItem(date, new List<double> { value }, color));
            temp.ListData.Add(new SeriesPointItem(date, new List<double> { value2 }, color));
            var Value = Math.Round(value, 3);
            if (!double.IsNaN(Value))
            {
                if (double.IsNaN(temp.high)) temp.high = Value;
                if (double.IsNaN(temp.low)) temp.low = Value;
                if (Value > temp.high) temp.high = Value;
                if (Value < temp.low) temp.low = Value;
            }
            Value = Math.Round(value2, 3);
            if (!double.IsNaN(Value))
            {
                if (double.IsNaN(temp.high)) temp.high = Value;
                if (double.IsNaN(temp.low)) temp.low = Value;
                if (Value > temp.high) temp.high = Value;
                if (Value < temp.low) temp.low = Value;
            }

            temp.type = LineType.Dot_Rectangle;
            temp.width = 1;
            DicNameToOutPutValue[name] = temp;
        }
        //DRAWTEXT(LLV(LOW,10),INDEXOF(LLV(LOW,10)),'支撑',COLOR000000)
        public void DrawText(double value, int i, string text, string color)        //写字 draw_text(LLV(LOW,10),INDEXOF(LLV(LOW,10)),'支撑',COLOR000000)
        {
            // Adds a text label at bar i and value, and keeps the color string as given. It shares
            // the "DrawTextList" series with DrawText2.
            if (i < begin_index || i > end_index + 1)
            {
                return;     //无效点不显示
            }
            string name = "DrawTextList";
            SeriesListPoint temp = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out temp))
            {
                temp = new SeriesListPoint();
            }
            var date = list_time[i];
            temp.ListData.Add(new SeriesPointItem(date, new List<double> { value }, text, color.ToString(), 1));
            var Value = Math.Round(value, 3);
            if (!double.IsNaN(Value))
            {
                if (double.IsNaN(temp.high)) temp.high = Value;
                if (double.IsNaN(temp.low)) temp.low = Value;
                if (Value > temp.high) temp.high = Value;
                if (Value < temp.low) temp.low = Value;
            }

            temp.type = LineType.DrawText;
            DicNameToOutPutValue[name] = temp;
        }

        /// <summary>
        /// Stores the integer color as its decimal text, for example 255 becomes "255". It sets
        /// bottom alignment on the whole shared DrawTextList series, so after one DrawText2 call
        /// the labels from DrawText use it too.
        /// </summary>
        public void DrawText2(double value, int i, string text, int color)        //写字 draw_text(LLV(LOW,10),INDEXOF(LLV(LOW,10)),'支撑',COLOR000000)
        {
            if (i < begin_index || i > end_index + 1)
            {
                return;     //无效点不显示
            }
            string name = "DrawTextList";
            SeriesListPoint temp = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out temp))
            {
                temp = new SeriesListPoint();
            }
            var date = list_time[i];
            temp.ListData.Add(new SeriesPointItem(date, new List<double> { value }, text, color.ToString(), 1));
            var Value = Math.Round(value, 3);
            if (!double.IsNaN(Value))
            {
                if (double.IsNaN(temp.high)) temp.high = Value;
                if (double.IsNaN(temp.low)) temp.low = Value;
                if (Value > temp.high) temp.high = Value;
                if (Value < temp.low) temp.low = Value;
            }

            temp.type = LineType.DrawText;
            temp.VTextAlign = VerticalTextAlign.BOTTOM;
            DicNameToOutPutValue[name] = temp;
        }

        public void DrawStickLine(double value1, double value2, double width, string color,int param,int i)
        {
            if (i < begin_index || i > end_index + 1)
            {
                return;     //无效点不显示
            }
            // A width of zero or less becomes 1. The width is later cut to an int, so 2.7 becomes
            // 2.
            if (width <= 0)
                width = 1;
            string name = "DrawStickLineList";
            SeriesListPoint temp = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out temp))
            {
                temp = new SeriesListPoint();
            }
            
            var date = list_time[i];
            // param travels as the item's text. Both high and low are fed only the larger of the
            // two values.
            temp.ListData.Add(new SeriesPointItem(date, new List<double> { value1, value2 },param.ToString(),color,(int)width));
            var Value = Math.Round(Math.Max(value1, value2), 3);
            if (!double.IsNaN(Value))
            {
                if (double.IsNaN(temp.high)) temp.high = Value;
                if (double.IsNaN(temp.low)) temp.low = Value;
                if (Value > temp.high) temp.high = Value;
                if (Value < temp.low) temp.low = Value;
            }

            temp.type = LineType.StickLine;
            DicNameToOutPutValue[name] = temp;
        }

        /// <summary>
        /// Keeps a single background entry; the last call wins. Path and stretch type are joined
        /// with "|", for example "bg.png|Fill".
        /// </summary>
        public void DrawBackGround(string path,string stretch_type)
        {
            string name = "DrawBackGround";

            SeriesListPoint temp = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out temp))
            {
                temp = new SeriesListPoint();
            }

            temp.name = path + "|" + stretch_type;

            temp.type = LineType.BackGround;
            DicNameToOutPutValue[name] = temp;
        }

        /// <summary>
        /// Reads the named value param bars back through Get. For example, param 2 and i 5 read bar
        /// 3. It returns 0, not NaN, when that index would be negative, and a negative param reads
        /// ahead.
        /// </summary>
        public double REF(string name, int param, int i)       //取值前N
        {
            if (i - param < 0)
                return 0;
            int j = i - param;
            return Get(name, j);
        }

        /// <summary>
        /// Returns the minimum of ary[i-count+1..i], clipped at index 0. A count of 1 or less
        /// returns ary[i]. For example, [5,3,4,6] with count 3 and i 3 gives 3. Math.Min lets any
        /// NaN in the window through.
        /// </summary>
        public double LLV(List ary, int count, int i)      //n天内发生价格下跌最大值
        {
            double re = Convert.ToDouble(ary[i]);
            for (int j = 1; j < count; j++)
            {
                if (i - j >= 0)
                {
                    re = Math.Min(re, Convert.ToDouble(ary[i - j]));
                }
            }
            return re;
        }

        /// <summary>
        /// Returns the maximum over the same window. For example, [5,3,4,6] with count 3 and i 3
        /// gives 6.
        /// </summary>
        public double HHV(List ary, int count, int i)      //n天内发生价格下跌最大值
        {
            double re = Convert.ToDouble(ary[i]);
            for (int j = 1; j < count; j++)
            {
                if (i - j >= 0)
                {
                    re = Math.Max(re, Convert.ToDouble(ary[i - j]));
                }
            }
            return re;
        }

        public double FromOpen()
        {
            // The division is in floating point, so a zero minutes value gives infinity instead of
            // an exception.
            return 241d / Sdk.Misc.OS.minutes;
        }

        /// <summary>
        /// Returns the positions i+1 where lyst1 is strictly below lyst2 at i and strictly above at
        /// i+1. For example, [1,1,3,4] against [2,2,2,2] gives [2]. Index 0 is skipped, so a cross
        /// between bars 0 and 1 is never reported. Entries that fail to convert, or a shorter
        /// lyst2, are skipped.
        /// </summary>
        public List Cross(List lyst1, List lyst2)      //CROSS(CLOSE,OPEN)
        {
            List ary = new List();
            for (int i = 0; i < lyst1.Count; i++)
            {
                if (i == 0 || i == lyst1.Count - 1)
                    continue;
                try
                {
                    if ((Convert.ToDouble(lyst1[i]) - Convert.ToDouble(lyst2[i])) < 0 && (Convert.ToDouble(lyst1[i + 1]) - Convert.ToDouble(lyst2[i + 1])) > 0)
                    {
                        ary.Add(i + 1);
                    }
                }
                catch (Exception)
                {
                    continue;
                }
               
            }
            return ary;
        }

        /// <summary>
        /// Works like the list form, with a constant in place of lyst2. For example, [1,1,3]
        /// against 2 gives [2].
        /// </summary>
        public List Cross(List lyst1, double lyst2)      //CROSS(CLOSE,OPEN)
        {
            List ary = new List();
            for (int i = 0; i < lyst1.Count; i++)
            {
                if (i == 0 || i == lyst1.Count - 1)
                    continue;
                try
                {
                    if ((Convert.ToDouble(lyst1[i]) - lyst2) < 0 && (Convert.ToDouble(lyst1[i + 1]) - lyst2) > 0)
                    {
                        ary.Add(i + 1);
                    }
                }
                catch (Exception)
                {
                    continue;
                }
                
            }
            return ary;
        }

        /// <summary>
        /// Reports the opposite direction: lyst1 strictly above the constant at i and strictly
        /// below at i+1. It adds i+1 in that case.
        /// </summary>
        public List Cross( double lyst2, List lyst1)      //CROSS(CLOSE,OPEN)
        {
            List ary = new List();
            for (int i = 0; i < lyst1.Count; i++)
            {
                if (i == 0 || i == lyst1.Count - 1)
                    continue;
                try
                {
                    if ((Convert.ToDouble(lyst1[i]) - lyst2) > 0 && (Convert.ToDouble(lyst1[i + 1]) - lyst2) < 0)
                    {
                        ary.Add(i + 1);
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }
            return ary;
        }

        /// <summary>
        /// Builds a rolling sum of up to param items ending at each index, using a shorter window
        /// at the start. For example, [1,2,3,4] with param 2 gives [1,3,5,7]. A param of 0 or less
        /// gives all zeros, and a NaN spreads into every sum whose window covers it.
        /// </summary>
        public List SUM(List lyst1, int param)     //求和 
        {
            List ary = new List();
            for (int i = 0; i < lyst1.Count; i++)
            {
                double v = 0;
                for (int j = 0; j < param; j++)
                {
                    if ((i - j) >= 0 && (i - j) < lyst1.Count)
                    {
                        v += Convert.ToDouble(lyst1[i - j]);
                    }
                }
                ary.Add(v);
            }
            return ary;
        }

        /// <summary>
        /// Computes the smoothed average Y(i) = (M*X(i) + (N-M)*Y(i-1)) / N, seeded with list[0].
        /// It returns 0 when list[i] is NaN, and NaN when N or M is 0, the list is empty, i &gt;
        /// Count, or N &lt;= M. For example, N 3, M 1 and [3,6,9] give 3, then (6+2*3)/3 = 4, then
        /// (9+2*4)/3 ≈ 5.667.
        /// </summary>
        public double SMA(List list , int N, int M,int i)          //X1掘_SMA平均值,SMA平均值(N,M)=((N-M)*Y+M*X)/N
        {                                                           //SMA平均值(N,M)=(M*X + (N-M)*上一次计算出来SMA平均值)/N
            if (double.IsNaN(Convert.ToDouble(list[i])))
                return 0;
            // The cache key is built from the list's hash code plus N and M. Calls whose lists
            // report the same hash with the same N and M share cached results.
            var list_key = list.GetHashCode().ToString();
            string list_string_extra = list_key.ToString() + "_" + N.ToString() + "_" + M.ToString();
            string func_name = "sma" + list_string_extra;
            double now_value_temp = 0;
            Dictionary<string, double> last_value = new Dictionary<string, double>();
            if (!DicParamStepToPrevEma.TryGetValue(func_name, out last_value))
            {
                last_value = new Dictionary<string, double>();
                DicParamStepToPrevEma[func_name] = last_value;
            }
            if (N == 0 || M == 0 || list.Count == 0 || i > list.Count || N <= M)
            {
                return double.NaN;
            }
            string now_key = N.ToString() + "_" + M.ToString()
                        + "_" + i.ToString();
            if (i == 0)
            {
                last_value[now_key] = Convert.ToDouble(list[0]);
                return Convert.ToDouble(list[0]);
            }

            string pre_key = N.ToString() + "_" + M.ToString()
                         + "_" + (i - 1).ToString();
            double pre_value = double.NaN;
            // Once a value is cached for this key and index, it is returned without reading the
            // list again.
            if (last_value.TryGetValue(now_key, out now_value_temp))
            {
                return now_value_temp;
            }
            if (last_value.TryGetValue(pre_key, out pre_value))
            {
                now_value_temp = (M * Convert.ToDouble(list[i]) + (N - M) * pre_value) / N;
                last_value[now_key] = now_value_temp;
                return now_value_temp;
            }
            // Without the previous index cached, it recomputes from index 0 using prev + M/N*(X -
            // prev), which equals the recurrence above. For example, 3 + (6-3)/3 = 4 for index 1.
            double value_sma = 0;
            for (int series_index = 0; series_index <= i; series_index++)
            {
                now_value_temp = series_index == 0 ? Convert.ToDouble(list[0]) : (((double)M / (double)N) * (Convert.ToDouble(list[series_index]) - value_sma)) + value_sma;
                value_sma = now_value_temp;
            }
            last_value[now_key] = now_value_temp;

            return now_value_temp;
        }

        /// <summary>
        /// Computes the exponential average Y(i) = (2*X(i) + (param-1)*Y(i-1)) / (param+1). It is
        /// cached per list hash and param in the same store as SMA under an "ema" prefix. It
        /// returns 0 when value_list[i] is NaN, and gives X itself at i 0 or param 1. For example,
        /// param 3 with [2,4] gives 2, then (8+2*2)/4 = 3.
        /// </summary>
        public double EMA(List value_list,Int64 param, int i)
        {
            if (double.IsNaN(Convert.ToDouble(value_list[i])))
                return 0;
            string valuelist_key = value_list.GetHashCode().ToString();
            string list_string_extra = valuelist_key + "_" + param.ToString();
            string func_name = "ema" + list_string_extra;
            Dictionary<string, double> last_value_dic = new Dictionary<string,double>();
            // A failed lookup sets the out value to null, so a new cache is created and
            // registered.
            if (!DicParamStepToPrevEma.TryGetValue(func_name, out last_value_dic))
            {
                if(last_value_dic == null)
                {
                    last_value_dic = new Dictionary<string, double>();
                    DicParamStepToPrevEma[func_name] = last_value_dic;
                }
            }
            
            if (i > value_list.Count || param == 0 || value_list.Count <= 0)
                return double.NaN;

            double now_value_temp = 0;
            string last_index = param.ToString() + "_" + (i - 1).ToString();
            double last_value_temp = double.NaN;
            string now_index = param.ToString() + "_" + i.ToString();

            if (i == 0 || param == 1)
            {
                if(!last_value_dic.Keys.Contains(now_index))
                    last_value_dic[now_index] = Convert.ToDouble(value_list[i]);
                now_value_temp = Convert.ToDouble(value_list[i]);
                return now_value_temp;
            }

            // A cached result for this index is returned as is. Otherwise the recurrence is used
            // when the previous index is cached.
            if (last_value_dic.TryGetValue(now_index, out now_value_temp))
            {
                return now_value_temp;
            }

            if (last_value_dic.TryGetValue(last_index, out last_value_temp))
            {
                now_value_temp = (2d * Convert.ToDouble(value_list[i]) + (param - 1) * last_value_temp) / (param + 1);
                last_value_dic[now_index] = now_value_temp;
                return now_value_temp;
            }

            for (int j = 0; j <= i; j++)
            {
                if (!double.IsNaN(Convert.ToDouble(value_list[i])))
                {
                    
                    if (double.IsNaN(Convert.ToDouble(value_list[j - 1])))
                    {
                        now_value_temp = Convert.ToDouble(value_list[j]);
                    }
                    else
                    {
                        now_value_temp = j == 0 ? Convert.ToDouble(value_list[0]) : ((2d / (param + 1)) * (Convert.ToDouble(value_list[j]) - now_value_temp)) + now_value_temp;
                    } 
                }
            }
            last_value_dic[now_index] = now_value_temp;
            return now_value_temp;
        }

        /// <summary>
        /// The trend is stored as a double in the SAR cache: 0 rising, 1 falling, 2 not yet known.
        /// </summary>
        enum SarType
        {
            Rise = 0,
            Fall = 1,
            Default = 2
        }
        /// <summary>
        /// Reads the trend SAR recorded for N, M and bar i, and returns 2 when SAR has not run for
        /// that bar. The key does not include the input lists, so SAR calls with the same N and M
        /// share entries.
        /// </summary>
        public int GetSarType(int N, int S, int M, int i)
        {
            string func_name = "SAR";
            string now_index = N.ToString()
                                + "_" + M.ToString()
                                + "_sarType_" + i.ToString();
            Dictionary<string, double> last_value_dic = new Dictionary<string, double>();
            if (!DicParamStepToPrevEma.TryGetValue(func_name, out last_value_dic))
                return (int)SarType.Default;
            double now_value_temp = 0;
            if (last_value_dic.TryGetValue(now_index, out now_value_temp))
            {
                return (int)now_value_temp;
            }
            return (int)SarType.Default;
        }

        /// <summary>
        /// Advances a parabolic stop one bar using bar i-1's high and low. The caller passes the
        /// previous result as pPreReturn, with NaN to start. S is the step increment and M the cap,
        /// both in percent. It returns NaN when N, S or M is 0, the list is empty, i &gt; Count, i
        /// &lt; N, or bar i-1's high or low is NaN.
        /// </summary>
        public double SAR(List list, List list_high, List list_low, int N, int S, int M, double pPreReturn, int i)          //N日内收盘价波动超过S%，不作判断。
        {
            if (N == 0 || S == 0 || M == 0 || list.Count == 0 || i > list.Count)
            {
                return double.NaN;
            }
            if (i < N)
                return double.NaN;
            if (i - 1 < 0 || i - 1 > list_high.Count || i - 1 > list_low.Count)         //最后一天属于起始天数，返回Nan。
            {
                return double.NaN;
            }

            string func_name = "SAR";
            double Step = S;
            Dictionary<string, double> last_value_dic = new Dictionary<string, double>();
            string now_index = N.ToString()
                                + "_" + M.ToString()
                                + "_" + i.ToString();
            string last_sarType_index = N.ToString()
                                        + "_" + M.ToString()
                                        + "_sarType_" + (i-1).ToString();
            string last_step_index = N.ToString()
                                        + "_" + M.ToString()
                                        + "_CalcStep_" + (i - 1).ToString();
            SarType last_sarType = SarType.Default;

            // The first SAR call creates the shared "SAR" cache. Later calls restore the trend and
            // step stored for i-1; without a stored step, Step starts at S.
            if (!DicParamStepToPrevEma.TryGetValue(func_name, out last_value_dic))
            {
                last_value_dic = new Dictionary<string, double>();
                DicParamStepToPrevEma[func_name] = last_value_dic;
            }
            else
            {
                double last_value_sar;
                if (last_value_dic.TryGetValue(last_sarType_index, out last_value_sar)) //属性 0 rise 1 fall 2 init
                {
                    last_sarType = (SarType)(int)last_value_sar;
                }

                double job_set_step;
                if (last_value_dic.TryGetValue(last_step_index, out job_set_step))
                {
                    Step = job_set_step;
                }
            }

            double now_high = Convert.ToDouble(list_high[i-1]);
            double now_low = Convert.ToDouble(list_low[i-1]);
            if (double.IsNaN(now_high) || double.IsNaN(now_low))
            {
                return double.NaN;
            }
            int num = 0;
            double temp_value = 0;
            bool Now_is_init = false;
            // Starts or flips to a rising trend at the lowest low of the last N bars ending at
            // i-1. This happens when there is no previous value, or when the trend was falling and
            // the previous stop is below the high.
            if (double.IsNaN(pPreReturn) || (pPreReturn < now_high && last_sarType == SarType.Fall))
            {
                for (int n = i - 1; n >= 0; --n)
                {
                    now_low = Convert.ToDouble(list_low[n]);
                    if (temp_value == 0 || temp_value > now_low)
                    {
                        temp_value = now_low;
                    }
                    if (++num >= N)
                    {
                        break;
                    }
                }
                last_sarType = SarType.Rise;
                Now_is_init = true;
            }
            else if (pPreReturn > now_low && last_sarType == SarType.Rise)
            {
                for (int n = i - 1; n >= 0; --n)
                {
                    now_high = Convert.ToDouble(list_high[n]);
                    if (temp_value == 0 || temp_value < now_high)
                    {
                        temp_value = now_high;
                    }
                    if (++num >= N)
                    {
                        break;
                    }
                }
                last_sarType = SarType.Fall;
                Now_is_init = true;
            }
            else if (pPreReturn > now_high)
            {
                last_sarType = SarType.Fall;
                temp_value = now_low;

            }
            else if (pPreReturn < now_low)
            {
                last_sarType = SarType.Rise;
                temp_value = now_high;
            }
            else
            {
                temp_value = Convert.ToDouble(pPreReturn);
            }



            string index_now_last_CalcType = N.ToString()
                        + "_" + M.ToString()
                        + "_sarType_" + (i).ToString();
            // Records this bar's trend so the next call and GetSarType can read it.
            last_value_dic[index_now_last_CalcType] = (int)last_sarType;

            double Value = double.NaN;
            if (Now_is_init)
            {
                Value = temp_value;
            }
            else
            {
                // Caps the step at M, then moves toward the extreme by Step percent. For example,
                // a previous value of 10, an extreme of 12 and Step 2 give 10 + 2*2/100 = 10.04.
                // The stored step for the next bar becomes Step + S.
                if (Step > M)
                {
                    Step = M;
                }

                Value = pPreReturn + (temp_value - Convert.ToDouble(pPreReturn)) * Step / 100;
                Step = Step + S;

                string step_index = N.ToString()
                                + "_" + M.ToString()
                                + "_CalcStep_" + (i).ToString();
                last_value_dic[step_index] = Step;
            }
            return Value;
        }

        ///均线函数     ma_param预期参数
        private double MA(List value_price, long ma_param, int i)
        {
            // Returns NaN until i reaches ma_param-1, and NaN if any value in the window is NaN.
            // Otherwise it returns the sum of the last ma_param values divided by ma_param. For
            // example, [1,2,3,4] with 3 at i 3 gives (4+3+2)/3 = 3.
            if (i < ma_param - 1)           //第一个点对应的日期，这一天和之前都不存在
            {
                return double.NaN;
            }

            double ma_value = 0;
            for (int series_index = 0; series_index < ma_param; series_index++)
            {
                if(i - series_index >=0 &&  i - series_index < value_price.Count)
                {
                    double temp = Convert.ToDouble(value_price[i - series_index]);
                    if (double.IsNaN(temp))
                    {
                        return double.NaN;
                    }
                    ma_value = ma_value + temp;
                }
            }
            return ma_value / ma_param;
        }

        private double Ceil(double x)
        {
            return Math.Ceiling(x);
        }

        /// 线性回归斜率 SLOPE(VAR7,10)
        private double SLOPE(List value_price, long ma_param, int i)
        {
            // Needs i >= ma_param, one bar more than MA. Values are read from i backwards with X
            // counting 0,1,2,… in that reverse order. The second pass weights by (ma_param - X -
            // avgX), so a rising window gives a positive slope. For example, ma_param 3 with
            // values 1,2,3 ending at i gives avgY 2 and avgX 1, and numerator 2 over denominator
            // 2, so 1. A ma_param of 1 gives 0/0, which is NaN.
            if (i < ma_param)           //第一个点对应的日期，这一天和之前都不存在
            {
                return double.NaN;
            }

            int X = 0; double sumXY = 0; double sumY = 0; double sumX = 0;
            for (int series_index = 0; series_index < ma_param; series_index++)
            {
                if (i - series_index >= 0 && i - series_index <= value_price.Count)
                {
                    double temp = Convert.ToDouble(value_price[i - series_index]);
                    if (double.IsNaN(temp))
                    {
                        return double.NaN;
                    }
                    sumY = sumY + temp;
                    sumX = sumX + X;
                    X++;
                }
            }

            double avgY = sumY / ma_param;
            double avgX = sumX / ma_param;
            X = 0;
            sumY = sumX = 0;
            for (int series_index = 0; series_index < ma_param; series_index++)
            {
                if (i - series_index >= 0 && i - series_index <= value_price.Count)
                {
                    sumY = sumY + (Convert.ToDouble(value_price[i - series_index]) - avgY) * (ma_param - X - avgX);        //(Y-yMean) * (i - xMean)
                    sumX = sumX + (X - avgX) * (X - avgX);        //(i- xMean) * (i- xMean)
                    X++;
                }
            }
            return sumY / sumX;
        }

        ///均线函数     ma_param预期参数  //n日标准差
        private double STD(List value_price, long ma_param, int i)
        {
            // Computes the sample standard deviation, dividing by n-1, of the last ma_param
            // values. It returns NaN until i+1 reaches ma_param, or if any value is NaN. For
            // example, [2,4,6] with 3 at i 2 gives a mean of 4, squared deviations summing to 8,
            // and sqrt(8/2) = 2.
            if (i + 1 < ma_param)           //第一个点对应的日期，这一天和之前都不存在
            {
                return double.NaN;
            }

            double ma_value = 0;
            for (int series_index = 0; series_index < ma_param; series_index++)
            {
                if (i - series_index >= 0 && i - series_index < value_price.Count)
                {
                    var temp = Convert.ToDouble(value_price[i - series_index]);
                    if (double.IsNaN(temp))
                    {
                        return double.NaN;
                    }
                    ma_value = ma_value + temp;
                }
            }
            double avg = ma_value / ma_param;

            ma_value = 0;
            int idx = 0;
            for (int series_index = 0; series_index < ma_param; series_index++)
            {
                if (i - series_index >= value_price.Count) continue;
                double temp = Convert.ToDouble(value_price[i - series_index]);
                if (double.IsNaN(temp))
                {
                    return double.NaN;
                }
                idx++;
                ma_value += (temp - avg) * (temp - avg);
            }
            return Math.Sqrt(ma_value / (ma_param-1));
        }

        /// <summary>
        /// Draws a zigzag line. zighelper1 finds turning points, zighelper2 fills straight lines
        /// between them, and each value is saved by index from 0, so save drops indexes outside the
        /// window. Draw.curve then applies colorIndex. Each call uses the next "ZIG" number, and
        /// calls do nothing once that number passes 65535.
        /// </summary>
        public void ZIG(List valueList, double percent,int colorIndex)
        {
            if (ZIG_index > 65535)
            {
                return;
            }
            List<int> InflectionPoint = zighelper1(valueList, percent);
            List<double> line = zighelper2(InflectionPoint, valueList);
            for (int i = 0; i <= line.Count - 1; i++)
            {
                save("ZIG" + ZIG_index, line[i], i);
            }
            Weldalio.DataVisualization.PythonClass.Draw draw = new Weldalio.DataVisualization.PythonClass.Draw(this);
            draw.curve("ZIG" + ZIG_index,colorIndex);
            ZIG_index += 1;
        }

        public void require_data(string a,string b)
        {

        }

        /// <summary>
        /// Finds turning points where the value has reversed by at least percent, given as a
        /// fraction such as 0.1 for 10%. Index 0 is the first point. It waits for a move of percent
        /// from the last point, then follows the extreme until a reversal of percent from it
        /// records that extreme. For example, [10,12,13,10,14] with 0.1 gives [0,2,3,4]. A
        /// one-element list gives [0,0].
        /// </summary>
        public List<int> zighelper1(List list, double percent)
        {
            List<double> info = new List<double>();
            List<int> infoPoint = new List<int>();
            
            //infoPoint [0,3,...]该函数为十字星的拐点组
            infoPoint.Add(0);
            int lastpos = 0;
            int waitcheck = 0;
            int up = 1;
            int down = 2;
            int state = waitcheck;
            int currentpos = 0;
            int maxorminpos = -1;
            while (true)
            {
                // At the last index it adds the pending extreme if the last value did not exceed
                // it, then the last index. With no trend started, only the last index is added.
                if (currentpos == list.Count - 1)
                {
                    if (maxorminpos == -1)
                    {
                        lastpos = currentpos;
                        infoPoint.Add(lastpos);
                    }
                    else
                    {
                        if (state == up)
                        {
                            if (Convert.ToDouble(list[currentpos]) >= Convert.ToDouble(list[maxorminpos]))
                            {
                                lastpos = currentpos;
                                infoPoint.Add(lastpos);
                            }
                            else
                            {
                                lastpos = maxorminpos;
                                infoPoint.Add(lastpos);
                                lastpos = currentpos;
                                infoPoint.Add(lastpos);
                            }
                        }
                        else if (state == down)
                        {
                            if (Convert.ToDouble(list[currentpos]) <= Convert.ToDouble(list[maxorminpos]))
                            {
                                lastpos = currentpos;
                                infoPoint.Add(lastpos);
                            }
                            else
                            {
                                lastpos = maxorminpos;
                                infoPoint.Add(lastpos);
                                lastpos = currentpos;
                                infoPoint.Add(lastpos);
                            }
                        }
                    }
                    break;
                }
                if (state == waitcheck)
                {
                    if (Convert.ToDouble(list[currentpos]) >= Convert.ToDouble(list[lastpos]) * Convert.ToDouble(1 + percent))
                    {
                        maxorminpos = currentpos;
                        state = up;
                    }
                    else if (Convert.ToDouble(list[currentpos]) <= Convert.ToDouble(list[lastpos]) * Convert.ToDouble(1 - percent))
                    {
                        maxorminpos = currentpos;
                        state = down;
                    }
                }
                else if (state == up)
                {
                    if (Convert.ToDouble(list[currentpos]) >= Convert.ToDouble(list[maxorminpos]))
                    {
                        maxorminpos = currentpos;
                    }
                    else if (Convert.ToDouble(list[currentpos]) <= Convert.ToDouble(list[maxorminpos]) * Convert.ToDouble(1 - percent))
                    {
                        lastpos = maxorminpos;
                        infoPoint.Add(lastpos);
                        state = down;
                        maxorminpos = currentpos;
                    }
                }
                else if (state == down)
                {
                    if (Convert.ToDouble(list[currentpos]) <= Convert.ToDouble(list[maxorminpos]))
                    {
                        maxorminpos = currentpos;
                    }
                    else if (Convert.ToDouble(list[currentpos]) >= Convert.ToDouble(list[maxorminpos]) * Convert.ToDouble(1 + percent))
                    {
                        lastpos = maxorminpos;
                        infoPoint.Add(lastpos);
                        state = up;
                        maxorminpos = currentpos;
                    }
                }
                currentpos = currentpos + 1;
            }
            return infoPoint;
        }

        /// <summary>
        /// Joins consecutive turning points with straight lines. Each segment's end is left out and
        /// written by the next segment, and the final value is appended. For example, points
        /// [0,2,3,4] over [10,12,13,10,14] give [10,11.5,13,10,14]. Repeated points add nothing,
        /// because their inner loop runs zero times.
        /// </summary>
        public List<double> zighelper2(List<int> InflectionPoint ,List valueList)
        {
            List<double> line = new List<double>();
            for (int i = 0; i < InflectionPoint.Count - 1; i++)
            {
                int x1 = InflectionPoint[i];
                int x2 = InflectionPoint[i + 1];
                double y1 = Convert.ToDouble(valueList[x1]);
                double y2 = Convert.ToDouble(valueList[x2]);
                double k = (y2 - y1) / (x2 - x1);
                for (int tempx = 0; tempx < x2 - x1; tempx++)
                {
                    line.Add(y1 + k * (tempx));
                }
            }
            line.Add(Convert.ToDouble(valueList.Last()));
            return line;
        }

        /// <summary>
        /// Computes an exponential average of a named value read through Get. The previous result
        /// is stored under "EMA" with the name and param joined. A missing previous result reads as
        /// 0, so calls must run for every index from 0 in order. A NaN result is stored and
        /// returned as 0. For example, param 3 with values 2 and 4 gives 2, then (8+2*2)/4 = 3.
        /// </summary>
        public double EMA(string name, Int64 param,int CurIndex)
        {
            string last_Index = name + param;
            double last_temp = 0;
            if (CurIndex - 1 >= 0)
                last_temp = (2d * Get(name, CurIndex) + (param - 1) * InternalGetValue("EMA", last_Index, CurIndex - 1)) / (param + 1);
            else
                last_temp = Get(name, CurIndex);
            if (double.IsNaN(last_temp)) last_temp = 0;
            InternalSetValue("EMA", last_Index, CurIndex, last_temp);
            return last_temp;
        }

        public double MA(string data_name, Int64 ma_param, int CurIndex)
        {
            // Works like the list MA, but each value comes from Get. Saved series are therefore
            // read relative to begin_index.
            if (CurIndex + 1 < ma_param)           //第一个点对应的日期，这一天和之前都不存在
            {
                return double.NaN;
            }

            double ma_value = 0;
            for (int series_index = 0; series_index < ma_param; series_index++)
            {
                if (CurIndex - series_index >= 0 && CurIndex - series_index <= list_field_value.Count)
                {
                    double temp = Get(data_name,CurIndex - series_index);
                    if (double.IsNaN(temp))
                    {
                        return double.NaN;
                    }
                    ma_value = ma_value + temp;
                }
            }
            return ma_value / ma_param;
        }

        public double LLV(string data_name, int count, int i)      //n天内发生价格下跌最大值
        {
            // Once the starting value is NaN the result stays NaN. An earlier NaN also passes
            // through Math.Min.
            double re = Get(data_name, i);
            for (int j = 1; j < count; j++)
            {
                if (i - j >= 0)
                {
                    if(!double.IsNaN(re))
                        re = Math.Min(re, Get(data_name, i - j));
                }
            }
            return re;
        }
        public double HHV(string data_name, int count, int i)      //n天内发生价格下跌最大值
        {
            double re = Get(data_name, i);
            for (int j = 1; j < count; j++)
            {
                if (i - j >= 0)
                {
                    if (!double.IsNaN(re))
                        re = Math.Max(re, Get(data_name, i - j));
                }
            }
            return re;
        }

        public void SetName(string name,string extra_name)
        {
            // Writes into the caller's dictionary, so the caller sees the new name.
            DicNameToChinese[name] = extra_name;
        }

        /// <summary>
        /// Sets width, scheme and color on the named series and records them in List_Line_info. A
        /// new LineInfo defaults to Type "curve". An unknown scheme string leaves the series scheme
        /// unchanged, and "VOLSTICK_WIDE" maps to COLORSTICK_Wide.
        /// </summary>
        public void SetColor(string name, string Schemes, string color, int wid)
        {
            SeriesListPoint temp = null;
            LineInfo LineParam = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out temp))
            {
                temp = new SeriesListPoint();
                temp.name = name;
            }

            temp.width = wid;

            // An existing LineInfo is changed in place, so its Type and UnitType survive while
            // demical is reset to "".
            if (List_Line_info.TryGetValue(name, out LineParam))        //添加代码，如果颜色中含有了这条线的信息
            {
                LineParam.LineName = name;
                LineParam.IsShow = true;
                LineParam.Color = color;
                LineParam.ColorSechm = Schemes;
                LineParam.demical = "";
                LineParam.Width = wid;
            }
            else                    //如果没有设置线条类型，直接用默认值设置
            {
                LineParam = new LineInfo()
                {
                    LineName = name,
                    IsShow = true,
                    Color = color,
                    ColorSechm = Schemes,
                    Type = "curve",
                    demical = "",
                    Width = wid
                };
            }



            if(Schemes == "COLORSTICK")
            {
                temp.schemes = Color_Schemes.COLORSTICK;
            }else if(Schemes == "Custom")
            {
                temp.schemes = Color_Schemes.Custom;
            }else if(Schemes == "KLINE")
            {
                temp.schemes = Color_Schemes.KLine;
            }else if(Schemes == "Palette")
            {
                temp.schemes = Color_Schemes.Palette;
            }else if(Schemes == "VOLSTICK")
            {
                temp.schemes = Color_Schemes.VOLSTICK;
            }else if(Schemes == "Palette_Without_Brush")
            {
                temp.schemes = Color_Schemes.Palette_Without_Brush;
            }
            else if (Schemes == "Custom_Without_Brush")
            {
                temp.schemes = Color_Schemes.Custom_Without_Brush;
            }else if (Schemes == "VOLSTICK_WIDE")
            {
                temp.schemes = Color_Schemes.COLORSTICK_Wide;
            }

            if (!string.IsNullOrEmpty(color))
            {
                // For palette schemes the color is an index from 0 to 19; anything outside is
                // stored as "0", and non-numeric text makes Convert.ToInt32 throw. Other schemes
                // parse the color as HTML color text.
                if (Schemes == "Palette" || Schemes == "Palette_Without_Brush")
                {
                    int index = Convert.ToInt32(color);
                    if(index>19 || index<0)
                    {
                        color = "0";
                        LineParam.Color = "0";
                    }
                }
                else
                {
                    System.Drawing.Color cur_color = System.Drawing.ColorTranslator.FromHtml(color);
                    temp.color = System.Windows.Media.Color.FromArgb(cur_color.A, cur_color.R, cur_color.G, cur_color.B);
                }
            }
            temp.IsShow = true;
            DicNameToOutPutValue[name] = temp;
            List_Line_info[name] = LineParam;
        }

        public void SetUnit(string name, string type)
        {
            // Does nothing while List_Line_info is empty. Otherwise it creates the entry if
            // needed. The same holds for SetDemical.
            if (List_Line_info.Count > 0)
            {
                GetOrAddLineInfo(name).UnitType = type;
            }
        }

        private LineInfo GetOrAddLineInfo(string name)
        {
            LineInfo info = null;
            if (!List_Line_info.TryGetValue(name, out info))
            {
                info = new LineInfo();
                info.LineName = name;
                List_Line_info[name] = info;
            }
            return info;
        }
        public void SetDemical(string name, string type)
        {
            if(List_Line_info.Count > 0)
            {
                GetOrAddLineInfo(name).demical = type;
            }
        }

        public void SetLineType(string name,string type)
        {
            SeriesListPoint temp = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out temp))
            {
                temp = new SeriesListPoint();
                temp.name = name;
            }
            // Matching is case-sensitive, and any unknown type falls back to Curve. The raw type
            // string is stored in LineInfo.
            if (type == "KLINE")
            {
                temp.type = LineType.KLine;
            }else if (type == "AmericanKLine")
            {
                temp.type = LineType.AmericanKline;
            }else if(type == "Column")
            {
                temp.type = LineType.Column;
            }
            else if (type == "Little_Column")
            {
                temp.type = LineType.Little_Column;
            }
            else if (type == "StraightDot")
            {
                temp.type = LineType.Straight_Dot_Line;
            }
            else if (type == "MACD_Dbl")
            {
                temp.type = LineType.MACD_Dbl;
            }
            else if (type == "Polygon")
            {
                temp.type = LineType.Polygon;
            }
            else if (type == "Curve_Right")
            {
                temp.type = LineType.Curve_Right;
            }
            else
            {
                temp.type = LineType.Curve;
            }

            LineInfo info = null;
            if (!List_Line_info.TryGetValue(name, out info))
            {
                info = new LineInfo();
                info.LineName = name;
            }
            info.Type = type;

            DicNameToOutPutValue[name] = temp;
            List_Line_info[name] = info;
        }

        /// <summary>
        /// The constructor replaces this dictionary with the caller's, so line settings go straight
        /// back to the caller.
        /// </summary>
        public Dictionary<string, LineInfo> List_Line_info = new Dictionary<string, LineInfo>();

        /// <summary>
        /// Must be called before any save, since save reads and writes this table for every point.
        /// </summary>
        public void SetDic(Dictionary<string, Dictionary<DateTime, line_with_base_info>> dic)
        {
            DicForMouseMove = dic;
        }

        public void SetWidth(string name,int width)
        {
            SeriesListPoint temp = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out temp))
            {
                temp = new SeriesListPoint();
                temp.name = name;
            }

            temp.width = width;

            LineInfo info = null;
            if (!List_Line_info.TryGetValue(name, out info))
            {
                info = new LineInfo();
                info.LineName = name;
            }
            info.Width = width;

            DicNameToOutPutValue[name] = temp;
            List_Line_info[name] = info;
        }

        /// <summary>
        /// Sets the series' high directly. A later save can still raise it, because save updates
        /// high only when a value is larger.
        /// </summary>
        public void SetMax(string name, double value)
        {
            SeriesListPoint temp = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out temp))
            {
                temp = new SeriesListPoint();
                temp.name = name;
            }

            temp.high = value;
            DicNameToOutPutValue[name] = temp;
        }

        public void SetYa(string name, double value,int i)
        {
        }
        /// <summary>
        /// Holds every output series by name. RunAsync returns this same object, and Get reads
        /// saved series from it.
        /// </summary>
        public Dictionary<string, SeriesListPoint> DicNameToOutPutValue = new Dictionary<string, SeriesListPoint>();
        /// <summary>
        /// Holds the lists built by the script's add calls, indexed from 0.
        /// </summary>
        private Dictionary<string, List<double>> DicNameToTempValue = new Dictionary<string, List<double>>();           //存储临时数据的dic
        private List<int> list_param = new List<int>();
        /// <summary>
        /// Holds values stored by InternalSetValue, keyed by formula name, parameter name and
        /// index.
        /// </summary>
        private Dictionary<string, Dictionary<string, Dictionary<int, double>>> DicFuncNameToNameToIndexToValue = new Dictionary<string, Dictionary<string, Dictionary<int, double>>>();        //存放python函数调用的字典
        private Dictionary<string, Dictionary<DateTime, formula_item_data>> _dic_wencai = null;

        /// <summary>
        /// Holds the visible bar window, inclusive, set by run_thread. Drawing and save methods
        /// also accept end_index+1.
        /// </summary>
        private int end_index = 0;
        private int begin_index = 0;
        /////python 操作其他线条的dic
        private Dictionary<string, Dictionary<DateTime, line_with_base_info>> DicForMouseMove;

        private bool is_first_run = true;
        /// <summary>
        /// Holds the caches used by SMA, EMA and SAR, keyed by strings built inside each method.
        /// They persist across runs on the same instance.
        /// </summary>
        private Dictionary<string, Dictionary<string, double>> DicParamStepToPrevEma = new Dictionary<string, Dictionary<string, double>>();
        /// <summary>
        /// Holds the counter that gives each DrawDotLine call its own series name.
        /// </summary>
        private int LineIndex = 0;

        /// <summary>
        /// Holds the counter that gives each ZIG call its own series name.
        /// </summary>
        private int ZIG_index = 0;
    }

}
