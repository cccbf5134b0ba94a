/*
 * Runs a user's IronPython indicator script over a window of cached bars for one security and
 * collects what the script draws into named output series. RunAsync starts run_thread on a pool
 * task and waits up to eight seconds. run_thread builds a fresh script scope, where
 * inin_python_scope binds this object and its helpers (many under both an English and a Chinese
 * name), and then executes the code. Script calls such as save, text or STICKLINE append points to
 * DicNameToOutPutValue by series name and keep each series' high and low, while the Set calls
 * record display settings in List_Line_info. Bar index i means the same bar in list_time and
 * list_field_value, begin_index and end_index limit which bars are kept, and EMA, SMA and SAR
 * cache per-step results across calls; the static ReadPythonParam and SavePythonParam parse
 * indicator files for Param declarations.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using CefSharp.WinForms;
using System.IO;
using System.Linq;
using PythonClass = Weldalio.DataVisualization.PythonClass;
using Draw = Weldalio.DataVisualization.PythonClass.Draw;

namespace Weldalio.Widgets
{
    //py函数类
    public class PythonFunction : PythonClass.IPythonFunction
    {
        string _python_name = "";

        /// <summary>
        /// Runs the script on a thread-pool task and waits at most 8000 ms for it. On timeout the
        /// task is not cancelled, and the method returns with is_run_finish false and whatever
        /// series exist so far. PreAddLineNumber goes through to run_thread, which subtracts it
        /// from reported error lines. is_test_mode decides whether script errors surface at all:
        /// outside test mode run_thread swallows them, so pyException stays null and the run looks
        /// normal.
        /// </summary>
        public async System.Threading.Tasks.Task<RetClass> RunAsync(Weldalio.Core.Security security, int begin, int end, bool is_candle, Weldalio.Core.Period candle_period, string py_code, int PreAddLineNumber, bool is_test_mode = false)
        {
             bool is_task_finish = false;
             // pyException is an instance field written by the pool task and read here after the
             // wait; resetting it keeps an error from an earlier run on this object from being
             // rethrown now.
             pyException = null;
             System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(() =>
             {
                 try
                 {
                     run_thread(security, begin, end, is_candle,candle_period, py_code, PreAddLineNumber, is_test_mode);
                 }
                 catch (Exception e)
                 {
                     // Exceptions escaping run_thread, which in practice means test-mode errors,
                     // are parked here instead of faulting the task, so the check below can pick
                     // out the exit sentinel.
                     pyException= e;
                 }
             });

            // WhenAny returns when the task ends or the delay elapses, whichever comes first, and
            // does not rethrow anything from the task, since errors were already caught inside it.
            await System.Threading.Tasks.Task.WhenAny(task, System.Threading.Tasks.Task.Delay(8000));
            // Only a task that completed, faulted or was cancelled counts as finished. A task still
            // running or not yet started counts as unfinished.
            if (task.IsCompleted)
            {
                is_task_finish = true;
            }
            else
            {

                is_task_finish = false;
            }

            // ExitCurPython is the message of the sentinel thrown by the script-side Exit call; it
            // ends the script early without counting as an error, and the output gathered so far
            // is returned as a normal result.
            if (pyException != null && pyException.Message != "ExitCurPython")
            {
                throw pyException;
            }
            else
            {
                return new RetClass() { dicListPoint = DicNameToOutPutValue, is_run_finish = is_task_finish };
            }

        }

        /// <summary>
        /// Executes py_code synchronously in a new scope on every call, so script-level variables
        /// do not carry over between runs, while this object's dictionaries and caches do. begin
        /// and end are stored before the scope is built because inin_python_scope publishes them,
        /// and counts derived from them, as script variables.
        /// </summary>
        public void run_thread(Weldalio.Core.Security security, int begin, int end, bool is_candle,Weldalio.Core.Period candle_period,string py_code, int PreAddLineNumber,bool is_test_mode = false)
        {
            try
            {
                CurSecurity = security;

                begin_index= begin;
                end_index= end;
                //python每次都新建环境
                Microsoft.Scripting.Hosting.ScriptSource source = Sdk.PythonEngine.instance.python_engine.CreateScriptSourceFromString(py_code);

                Microsoft.Scripting.Hosting.ScriptScope python_scope = Sdk.PythonEngine.instance.python_engine.CreateScope();
                // Must run before Execute: the script can reach only the helpers bound into the
                // scope.
                inin_python_scope(python_scope);
                source.Execute<string>(python_scope);
                python_scope = null;

            }
            catch (Exception e)
            {
                // A thread abort ends the method without building an error message.
                if (e is System.Threading.ThreadAbortException)
                {
                    return;
                }
                // Messages are built only in test mode with non-empty code; in every other case
                // the catch ends here and the exception is swallowed. The single & evaluates both
                // operands, which makes no difference for these two bools.
                if (!string.IsNullOrEmpty(py_code)& is_test_mode)
                {
                    int lineNumber = -1;
                    // An import failure carries no line, so lineNumber stays -1 and the message
                    // gets no @ suffix.
                    if (e is IronPython.Runtime.Exceptions.ImportException)
                    {
                    }
                    else if (e is Microsoft.Scripting.SyntaxErrorException)
                    {
                        // Syntax errors report their line directly.
                        lineNumber = (e as Microsoft.Scripting.SyntaxErrorException).Line;
                    }
                    else if (e!=null)
                    {
                        //要不然抛出去的异常，在此捕获会使消息变的奇怪
                        if (e.Message == "ExitCurPython")
                            throw e;
                        // Runtime errors carry the script stack in e.Data, and the first entry
                        // that yields a line is used. A list of dynamic stack frames gives its
                        // first frame's line. An interpreted-frame array gives the first frame's
                        // start line, or the second frame's when the first has no debug info; an
                        // empty array, or two frames without debug info, stops the search.
                        foreach (System.Collections.DictionaryEntry item in e.Data)
                        {
                            string key = item.Key.ToString();
                            if (item.Value is System.Collections.Generic.List<Microsoft.Scripting.Runtime.DynamicStackFrame>)
                            {
                                lineNumber = ((System.Collections.Generic.List<Microsoft.Scripting.Runtime.DynamicStackFrame>)item.Value).First().GetFileLineNumber();
                                break;
                            }

                            Microsoft.Scripting.Interpreter.InterpretedFrameInfo[] val = item.Value as Microsoft.Scripting.Interpreter.InterpretedFrameInfo[];
                            if (val == null)
                                continue;
                            if (val.Length < 1)
                                break;
                            if (val[0].DebugInfo == null)
                            {
                                if (val.Length < 2 || val[1].DebugInfo == null)
                                    break;
                                lineNumber = val[1].DebugInfo.StartLine;
                                break;
                            }
                            lineNumber = val[0].DebugInfo.StartLine;
                            // A start line at or above this threshold is not accepted as final:
                            // the loop moves on to the next entry, and lineNumber keeps this value
                            // only if no later entry sets another.
                            if (lineNumber < 16707566)
                                break;
                        }
                    }

                    // With no line found the message is the plain error text.
                    if (lineNumber < 0)
                    {
                        throw new Exception(Sdk.Helpers.GetErrorString(e));
                    }
                    else
                    {
                        throw new Exception(Sdk.Helpers.GetErrorString(e) + "@" + (lineNumber- PreAddLineNumber).ToString());
                    }
                }
            }

        }
        private System.Exception pyException = null;
        /// <summary>
        /// Every value passed to Param, in call order and including duplicates; GetParam hands out
        /// this same list.
        /// </summary>
        private List<int> list_param = new List<int>();
        /// <summary>
        /// Display settings per series name; the constructor replaces it with the dictionary the
        /// caller passes, so updates here are visible to the caller.
        /// </summary>
        public Dictionary<string, LineInfo> List_Line_info = new Dictionary<string, LineInfo>();
        /// <summary>
        /// All drawn output, keyed by series name; each drawing method appends to its series and
        /// keeps that series' high and low up to date.
        /// </summary>
        public Dictionary<string, SeriesListPoint> DicNameToOutPutValue = new Dictionary<string, SeriesListPoint>();
        /// <summary>
        /// Step caches for SMA, EMA and SAR, keyed by an indicator-specific string; entries persist
        /// for the life of this object.
        /// </summary>
        private Dictionary<string, Dictionary<string, double>> DicParamStepToPrevEma = new Dictionary<string, Dictionary<string, double>>();
        /// <summary>
        /// list_time and list_field_value are built from the same sorted cache, so index i in both
        /// is the same bar, oldest first.
        /// </summary>
        List<DateTime> list_time = null;
        List<Dictionary<Weldalio.Core.Field, Weldalio.Core.FieldValue>> list_field_value = null;
        SortedDictionary<DateTime, Dictionary<Core.Field, Core.FieldValue>> group_main_series_cache_dic = null;
        /// <summary>
        /// Values pushed by Add, one list per name, indexed by push order rather than by bar.
        /// </summary>
        Dictionary<string, List<double>> DicNameToTempValue = new Dictionary<string, List<double>>();
        Dictionary<string, string> DicNameToChinese;

        /// <summary>
        /// begin_index and end_index bound the shown bars; the drawing methods keep bars from
        /// begin_index through end_index + 1.
        /// </summary>
        int end_index;
        int begin_index;
        /// <summary>
        /// LineIndex gives each DrawDotLine call its own series name, and ZIG_index does the same
        /// for each ZIG call.
        /// </summary>
        int LineIndex;
        int ZIG_index;

        /// <summary>
        /// Maps a field name to values by bar time; Get consults it after quote fields.
        /// </summary>
        Dictionary<string, SortedDictionary<DateTime, formula_item_data>> _dic_wencai = null;

        /// <summary>
        /// Values stored by InternalSetValue, nested as formula name, then parameter name, then bar
        /// index.
        /// </summary>
        Dictionary<string, Dictionary<string, Dictionary<int, double>>> DicFuncNameToNameToIndexToValue = new Dictionary<string, Dictionary<string, Dictionary<int, double>>>();


        /// <summary>
        /// Set at the start of each run; IsIndex, the F10 fetches and IsRZRQorLgt read it.
        /// </summary>
        Weldalio.Core.Security CurSecurity; 

        /// <summary>
        /// Leaves the bar lists, the cache and the name map null, so only calls that do not index
        /// bars work on such an instance; GetCount returns 0.
        /// </summary>
        public PythonFunction()
        {

        }
        /// <summary>
        /// Keeps references to the caller's cache, lineinfo and DicName, so SetName, SetColor and
        /// the other Set calls change the caller's dictionaries. The time and value lists are
        /// copies taken here by ToList, so bars added to cache_dic later cannot be indexed by this
        /// instance.
        /// </summary>
        public PythonFunction(string python_name, SortedDictionary<DateTime, Dictionary<Core.Field, Core.FieldValue>> cache_dic, 
            Dictionary<string, SortedDictionary<DateTime, formula_item_data>> dic_wencai,
            ref Dictionary<string, LineInfo> lineinfo, ref Dictionary<string, string> DicName) : this()
        {
            _dic_wencai = dic_wencai;
            this.group_main_series_cache_dic = cache_dic;
            List_Line_info = lineinfo;
            this._python_name = python_name;

            this.DicNameToChinese = DicName;
            list_time = cache_dic.Keys.ToList();
            list_field_value = cache_dic.Values.ToList();
        }

        /// <summary>
        /// Publishes this object and its helpers to the script. Each delegate fixes one overload:
        /// MA, EMA, LLV and HHV bind the list versions, and CROSS binds the list-against-list
        /// version.
        /// </summary>
        private void inin_python_scope(Microsoft.Scripting.Hosting.ScriptScope python_scope)
        {
            PythonClass.Draw Draw = new PythonClass.Draw(this);
            PythonClass.Set Set = new PythonClass.Set(this);
            PythonClass.Fill Fill = new PythonClass.Fill(this);

            // weldalio and 多值 both expose the object itself, so a script can also call public
            // members not bound below, such as the string overloads of EMA, MA, LLV and HHV or the
            // other Cross overloads.
            python_scope.SetVariable("weldalio", this);
            python_scope.SetVariable("多值", this);

            python_scope.SetVariable("draw", Draw);
            python_scope.SetVariable("绘制", Draw);
            python_scope.SetVariable("set", Set);
            python_scope.SetVariable("设置", Set);
            python_scope.SetVariable("fill", Fill);
            python_scope.SetVariable("填充", Fill);

            // begin, end, total and visble_count are plain numbers copied now, so they reflect the
            // window run_thread just set and do not follow later changes.
            python_scope.SetVariable("begin", begin_index);
            python_scope.SetVariable("end", end_index);
            python_scope.SetVariable("total", GetCount());
            python_scope.SetVariable("总数", GetCount());
            python_scope.SetVariable("visble_count", GetVisbleCount());
            python_scope.SetVariable("is_index", IsIndex());
            
            python_scope.SetVariable("is_trade_day", new Func<int, bool>(IsTradeDay));
            
            // add fills DicNameToTempValue, which Get falls back to when no other source knows the
            // name.
            python_scope.SetVariable("add", new Action<string, double>(Add));

            python_scope.SetVariable("get", new Func<string, int, double>(Get));
            python_scope.SetVariable("取值", new Func<string, int, double>(Get));

            python_scope.SetVariable("get_by_id", new Func<int, int, double>(GetById));

            python_scope.SetVariable("save", new Action<string, double, int>(Save));
            python_scope.SetVariable("画线存储", new Action<string, double, int>(Save));
            python_scope.SetVariable("param", new Func<int, int>(Param));
            python_scope.SetVariable("参数", new Func<int, int>(Param));
            

            // The F10 helpers fetch web pages synchronously and report their results through
            // logger.
            python_scope.SetVariable("get_f10", new Action(GetF10));
            python_scope.SetVariable("show_f10", new Action<int, int>(ShowF10));
            python_scope.SetVariable("show_f10_concept", new Action(ShowF10Concept));
            python_scope.SetVariable("show_f10_lift_ban", new Action<int>(ShowF10LiftBan));
            python_scope.SetVariable("show_f10_research_days", new Action<int>(ShowF10ResearchDays));
            

            //添加是否融资融券和是否陆股通的python函数
            python_scope.SetVariable("is_RZRQ", new Func<bool>(IsRZRQAsync));
            python_scope.SetVariable("是否融资融券", new Func<bool>(IsRZRQAsync));
            python_scope.SetVariable("is_LGT", new Func<bool>(IsLGTAsync));
            python_scope.SetVariable("是否陆股通", new Func<bool>(IsLGTAsync));

            // Exit and 结束运行 throw the ExitCurPython sentinel to stop the script.
            python_scope.SetVariable("Exit", new Action(ExitCurPython));
            python_scope.SetVariable("结束运行", new Action(ExitCurPython));
            python_scope.SetVariable("stop_push", new Action(StopPush));
            python_scope.SetVariable("logger", new Action<string>(logger));
            python_scope.SetVariable("printf", new Action<double>(Printf));
            python_scope.SetVariable("show_title", new Action<string>(ShowTitle));
            python_scope.SetVariable("显示标题", new Action<string>(ShowTitle));

            python_scope.SetVariable("from_open", new Func<double>(FromOpen));

            python_scope.SetVariable("MA", new Func<IronPython.Runtime.PythonList, long, int, double>(MA));
            python_scope.SetVariable("移动平均", new Func<IronPython.Runtime.PythonList,  long, int, double>(MA));

            python_scope.SetVariable("SLOPE", new Func<IronPython.Runtime.PythonList, long, int, double>(SLOPE));
            python_scope.SetVariable("线性回归斜率", new Func<IronPython.Runtime.PythonList, long, int, double>(SLOPE));

            python_scope.SetVariable("STD", new Func<IronPython.Runtime.PythonList, long, int, double>(STD));
            python_scope.SetVariable("标准差", new Func<IronPython.Runtime.PythonList, long, int, double>(STD));
            
            python_scope.SetVariable("EMA", new Func<IronPython.Runtime.PythonList, long, int, double>(EMA));
            python_scope.SetVariable("指数移动平均", new Func<IronPython.Runtime.PythonList, long, int, double>(EMA));

            python_scope.SetVariable("LLV", new Func<IronPython.Runtime.PythonList, int, int, double>(LLV));
            python_scope.SetVariable("最小值", new Func<IronPython.Runtime.PythonList, int, int, double>(LLV));

            python_scope.SetVariable("HHV", new Func<IronPython.Runtime.PythonList, int, int, double>(HHV));
            python_scope.SetVariable("最大值", new Func<IronPython.Runtime.PythonList, int, int, double>(HHV));

            python_scope.SetVariable("SMA", new Func<IronPython.Runtime.PythonList, int, int, int, double>(SMA));
            python_scope.SetVariable("简单移动平均", new Func<IronPython.Runtime.PythonList, int, int, int, double>(SMA));

            python_scope.SetVariable("Ceil", new Func<double, double>(Ceil));

            python_scope.SetVariable("REF", new Func<string, int,int, double>(REF));
            python_scope.SetVariable("引用", new Func<string,int, int, double>(REF));

            python_scope.SetVariable("BARSLAST", new Func<IronPython.Runtime.PythonList, int,  int>(BARSLAST));

            python_scope.SetVariable("CROSS", new Func<IronPython.Runtime.PythonList, IronPython.Runtime.PythonList,  IronPython.Runtime.PythonList>(Cross));
            python_scope.SetVariable("SUM", new Func<IronPython.Runtime.PythonList, int, IronPython.Runtime.PythonList>(SUM));

            python_scope.SetVariable("SAR", new Func<IronPython.Runtime.PythonList, IronPython.Runtime.PythonList, IronPython.Runtime.PythonList, int, int, int, double, int, double>(SAR));
            python_scope.SetVariable("GetSarType", new Func<int, int, int, int, int>(GetSarType));


            // STICKLINE draws through DrawDotRectangle; draw_text, text and 写文字 take an integer
            // colour, while the names ending in 2 take a colour string.
            python_scope.SetVariable("STICKLINE", new Action<double, double, int, string>(DrawDotRectangle));
            python_scope.SetVariable("draw_text", new Action<double, int, string, int>(DrawText2));
            python_scope.SetVariable("text", new Action<double, int, string, int>(DrawText2));
            python_scope.SetVariable("写文字", new Action<double, int, string, int>(DrawText2));
            python_scope.SetVariable("draw_text2", new Action<double, int, string, string>(DrawText));
            python_scope.SetVariable("text2", new Action<double, int, string, string>(DrawText));
            python_scope.SetVariable("写文字2", new Action<double, int, string, string>(DrawText));
            python_scope.SetVariable("ZIG", new Action<IronPython.Runtime.PythonList,double,int>(ZIG));
            python_scope.SetVariable("之字转向", new Action<IronPython.Runtime.PythonList, double, int>(ZIG));
            
            python_scope.SetVariable("require_data", new Action<string, string>(require_data));
            python_scope.SetVariable("请求数据", new Action<string, string>(require_data));


        }

        /// <summary>
        /// True only for securities in the Shanghai or Shenzhen index markets; it reads
        /// CurSecurity, which is set at the start of a run.
        /// </summary>
        public bool IsIndex()
        {
            if (CurSecurity.Market.IsOneOf(new Weldalio.Core.Market[] { Weldalio.DataModel.Business.Markets.ShanghaiIndex, Weldalio.DataModel.Business.Markets.ShenzhenIndex }))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// A bar counts as a trade day when its date, whatever its time of day, is the server's
        /// date.
        /// </summary>
        public bool IsTradeDay(int i)
        {
            // i indexes list_time directly, so it must be a valid bar index.
            DateTime curTime = list_time[i].Date;
            DateTime server_time = Sdk.NewProtocol.DataCenter.ServerTimeV2.Date;

            return curTime == server_time;
        }
        /// <summary>
        /// Number of bars in begin..end inclusive, clamped at zero: begin 0 and end 99 give 100,
        /// begin 10 and end 5 give 0.
        /// </summary>
        public int GetVisbleCount()
        {
            if (end_index - begin_index + 1 < 0)
                return 0;
            return end_index - begin_index + 1;
        }

        /// <summary>
        /// Counts back from i - 1, not from i, to the most recent true entry and returns that
        /// distance, or -1 when there is none or i - 1 is out of range. For [True, False, False,
        /// False] and i 3 it checks indices 2, 1 and 0 and returns 2. Entries are cast straight to
        /// bool, so they must be Python bools.
        /// </summary>
        public int BARSLAST(IronPython.Runtime.PythonList ary, int i)
        {
            int n = 0;
            i = i - 1;
            while (i < ary.Count && i >= 0)
            {
                if (((bool)ary[i]))
                {
                    return n;
                }
                else
                {
                    n++;
                    i--;
                }
            }
            return -1;
        }
        //日志打印
        public void logger(string str)
        {
            // Appends one text entry to the shared DrawLogger series; each entry has a default
            // time and the value 0.0, and the text carries the message. Every F10 method reports
            // through here.
            string name = "DrawLogger";
            SeriesListPoint list_point = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out list_point))
            {
                list_point = new SeriesListPoint();
            }
            list_point.ListData.Add(new SeriesPointItem(new DateTime(), new List<double> { 0.0 }, str, "#FFFFFF",1));
            list_point.type = LineType.Logger;
            DicNameToOutPutValue[name] = list_point;
        }
        public void Printf(double str)
        {
            
        }
        public void ShowTitle(string text)
        {
            // Only one title series exists, so a later call replaces the earlier text.
            string name = "##@EmptyTitle@##";
            SeriesListPoint list_point = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out list_point))
            {
                list_point = new SeriesListPoint();
            }
            list_point.name = text;
            list_point.type = LineType.EmptyTitle;
            DicNameToOutPutValue[name] = list_point;
        }

        /// <summary>
        /// Returns its argument unchanged; the point of the call is recording the value in
        /// list_param, one entry per call.
        /// </summary>
        public int Param(int param)
        {
            list_param.Add(param);
            return param;
        }

        /// <summary>
        /// Section state for ReadPythonParam, switched by the #Param, #Function and #Color marker
        /// lines.
        /// </summary>
        private enum step
        {
            none=0,
            param=1,
            function=2,
            color=3,
        }
        //取指标的参数和函数值
        public static void ReadPythonParam(string path, ref List<KeyValuePair<string, int>> ListNameToParam, ref List<LineInfo> ListLineParam, ref string strFunction, ref string strParam, ref string strColor,ref string strBegin)
        {
            //分析参数
            strBegin = "";
            // The four text outputs are reset, but ListNameToParam and ListLineParam are only
            // appended to, so a fresh parse needs empty lists. An empty file leaves every output
            // empty.
            strParam = "";
            strFunction = "";
            strColor = "";

            // FileShare.ReadWrite lets the file be read while another writer still holds it open.
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                {


                    string content;
                    content = sr.ReadToEnd();
                    if (string.IsNullOrEmpty(content))
                    {
                        return;
                    }


                    // Lines are split only on CRLF, by turning each CRLF into @ and splitting on
                    // @; an @ already in the text therefore also ends a line, and a file with bare
                    // LF endings stays one line.
                    content = content.Replace("\r\n", "@");
                    string[] lines = content.Split('@');
                    step curStep = step.none;

                    string strParamDefine = "";
                    string strCodeDefine = "";

                    foreach (string sOne in lines)
                    {
                        string strTrim = sOne;
                        // Spaces are stripped from every line except in the #Function section,
                        // where indentation is part of the Python code. Outside that section a
                        // marker is recognised even with inner spaces; inside it, only an exact
                        // #Param or #Color line switches sections.
                        if (curStep != step.function)
                        {
                            strTrim = sOne.Replace(" ", "");
                        }

                        if (strTrim == "#Param")
                        {
                            curStep = step.param;
                        }
                        else if (strTrim == "#Function")
                        {
                            curStep = step.function;
                        }
                        else if (strTrim == "#Color")
                        {
                            curStep = step.color;
                        }
                        else
                        {
                            if (curStep == step.param)
                            {
                                strParamDefine += strTrim + "\r\n";
                                // A line like len = Param(20) becomes len=Param(20): the regex
                                // matches =Param(20), the first digit run gives 20 and the text
                                // before =Param gives the name len. A minus sign is dropped, so
                                // Param(-5) reads as 5, and Param() with no digits makes
                                // Convert.ToInt32 throw. Lines without =Param go to strParam.
                                Regex r = new Regex("=Param\\([^)]*\\)");
                                Match m = r.Match(strTrim);
                                if (string.IsNullOrEmpty(m.Value))
                                {
                                    strParam += strTrim + "\r\n";
                                }
                                else
                                {
                                    Regex digitRegex = new Regex(@"\d+");
                                    int nNum = Convert.ToInt32(digitRegex.Match(m.Value).Value);
                                    string strName = strTrim.Substring(0, strTrim.IndexOf("=Param"));
                                    ListNameToParam.Add(new KeyValuePair<string, int>(strName, nNum));
                                }

                            }
                            else if (curStep == step.function)
                            {
                                strFunction += strTrim + "\r\n";
                            }
                            else if (curStep == step.color)
                            {
                                strCodeDefine+=strTrim + "\r\n";

                                // For SetColor("ma5","Custom","#FF0000","curve",1,True); the
                                // quotes are dropped and the text between SetColor( and the last
                                // ); splits into six fields: name, scheme, colour, type, width and
                                // IsShow, plus an optional seventh for decimals. Fewer than six
                                // fields, or no closing );, adds nothing; width must parse as an
                                // integer. Colour lines without SetColor go to strColor.
                                int nIndex = strTrim.IndexOf("SetColor(");
                                strTrim = strTrim.Replace("\"", "");
                                if (nIndex >= 0)
                                {
                                    nIndex += ("SetColor(").Length;
                                    int nIndex2 = strTrim.LastIndexOf(");");

                                    string[] arry_param = nIndex2 >= nIndex ? strTrim.Substring(nIndex, nIndex2 - nIndex).Split(',') : new string[0];
                                    if (arry_param.Length > 5)
                                    {
                                        LineInfo info = new LineInfo() { LineName = arry_param[0], ColorSechm = arry_param[1], Color = arry_param[2], Type = arry_param[3],
                                            Width = Convert.ToInt32(arry_param[4]) , IsShow = arry_param[5] == "True" ? true : false, demical = arry_param.Length > 6 ? arry_param[6] : "" };
                                        ListLineParam.Add(info);
                                    }

                                }
                                else
                                {
                                    strColor += strTrim + "\r\n";
                                }
                            }
                            else
                            {
                                // Text before the first marker keeps its spaces and is returned in
                                // strBegin.
                                strBegin += sOne + "\r\n";
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Only reads the file: every non-empty line, in any section, is stripped of spaces and
        /// matched for =Param(...), and each hit is appended to ListNameToParam under the same name
        /// and number rules as ReadPythonParam. Lines come from ReadLine, so any line-ending style
        /// works here.
        /// </summary>
        public static void SavePythonParam(string path, List<KeyValuePair<string, int>> ListNameToParam)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fs, Encoding.Default))
     
                {
                    string str = "";

                    while ((str = sr.ReadLine()) != null)
                    {
                        if (!string.IsNullOrEmpty(str))
                        {
                            string str_trim = str.Replace(" ", "");
                            Regex r = new Regex("=Param\\([^)]*\\)");
                            Match m = r.Match(str_trim);
                            if (!string.IsNullOrEmpty(m.Value))
                            {
                                Regex digitRegex = new Regex(@"\d+");
                                int nNum = Convert.ToInt32(digitRegex.Match(m.Value).Value);
                                string strName = str_trim.Substring(0,str_trim.IndexOf("=Param"));
                                ListNameToParam.Add(new KeyValuePair<string, int>(strName, nNum));
                            }
                        }
                    }

                }
            }
        }




        //取全部主图系列的个数
        public int GetCount()
        {
            // Counts every cached bar, not just the visible window, and returns 0 on an instance
            // without a cache.
            if (this.group_main_series_cache_dic == null)
                return 0;
            return this.group_main_series_cache_dic.Count;
        }
        // i  第几个出来的K线，

        public void Save(string name, double value, int i)
        {
            // Save is what the script's save and 画线存储 names call; it stores a single value.
            save(name, value, i);
        }
        public void save(string name, double value, int i)
        {
            // One value: total_length 1 keeps both secondary loops from running.
            save(name, value, 0.0, 0, 0, i,-1, 1);
        }
        /// <summary>
        /// Two values; param_index is passed on as param_length, so the default -1 keeps both
        /// values in ListData, while 1 sends value2 to ListOtherData.
        /// </summary>
        public void save(string name, double value1, double value2, int i, int param_index = -1)
        {
            save(name, value1, value2, 0, 0, i, param_index, 2);
        }
        /// <summary>
        /// Three values with the same param_index rule: 2 keeps value1 and value2 in ListData and
        /// sends value3 to ListOtherData.
        /// </summary>
        public void save(string name, double value1, double value2, double value3, int i, int param_index = -1)
        {
            save(name, value1, value2, value3, 0, i, param_index, 3);
        }
        /// <summary>
        /// Appends one point for bar i to series name and records the same values in
        /// DicForMouseMove under the bar's time. The first param_length values go to ListData and
        /// the rest, up to total_length, to ListOtherData; param_length -1 means all of them. Only
        /// ListData values move the series' high and low. DicForMouseMove is assigned only by
        /// SetDic, so SetDic has to run before any save.
        /// </summary>
        public void save(string name, double value1, double value2, double value3, double value4, int i, int param_length = 4, int total_length = 4)
        {
            if ((i < begin_index || i > end_index+1)) { return; }
            SeriesListPoint list_point = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out list_point))
            {
                list_point = new SeriesListPoint();
                list_point.name = name;
            }

            double value = value1;


            //保存鼠标移动到当前点时，其它的数据
            DateTime time = list_time[i];
            SortedDictionary<DateTime, line_with_base_info> dic_time_to_line;
            line_with_base_info line;

            // A second save for the same name and bar adds to the stored line, so the mouse-over
            // data for that time accumulates every value saved there; a new time gets a fresh
            // line, which is stored further down.
            if (DicForMouseMove.TryGetValue(name, out dic_time_to_line))
            {
                if (dic_time_to_line.TryGetValue(time, out line))
                {
                    line.ListData.Add(value);
                }
                else
                {
                    line = new line_with_base_info();
                    line.ListData.Add(value);
                }
            }
            else
            {
                dic_time_to_line = new SortedDictionary<DateTime, line_with_base_info>();
                line = new line_with_base_info();
                line.ListData.Add(value);
            }

            //前param_length个值放入ListData，其余放入ListOtherData
            SeriesPointItem ele = new SeriesPointItem(time, new List<double> { value });
            int index = 1;
            // With four values, param_length 2 and total_length 4, this loop adds value2 and stops
            // at index 2, and the next loop puts value3 and value4 in ListOtherData. With
            // param_length -1 only total_length stops this loop.
            while (index < param_length || param_length == -1)
            {
                if (index >= total_length)
                    break;
                if (index == 1)
                {
                    ele.ListData.Add(value2);
                    line.ListData.Add(value2);
                }
                else if (index == 2)
                {
                    ele.ListData.Add(value3);
                    line.ListData.Add(value3);
                }
                else if (index == 3)
                {
                    ele.ListData.Add(value4);
                    line.ListData.Add(value4);
                }
                index++;
            }
            while (index < total_length)
            {
                if (index == 1)
                {
                    ele.ListOtherData.Add(value2);
                    line.ListOtherData.Add(value2);
                }
                else if (index == 2)
                {
                    ele.ListOtherData.Add(value3);
                    line.ListOtherData.Add(value3);
                }
                else if (index == 3)
                {
                    ele.ListOtherData.Add(value4);
                    line.ListOtherData.Add(value4);
                }
                index++;
            }

            //主Y轴的高低
            list_point.ListData.Add(ele);

            if(dic_time_to_line.ContainsKey(time) == false)
                dic_time_to_line[time] = line;


            DicForMouseMove[name] = dic_time_to_line;
            //一条线的高低值
            foreach (double val in line.ListData)
            {
                if (!double.IsNaN(val))
                {
                    if (double.IsNaN(list_point.high))
                    {
                        list_point.high = val;
                    }
                    if (double.IsNaN(list_point.low))
                    {
                        list_point.low = val;
                    }
                    if (val > list_point.high)
                    {
                        list_point.high = val;
                    }
                    if (val < list_point.low)
                    {
                        list_point.low = val;
                    }
                }
            }

            // Writing back matters for a newly created series; an existing one was changed in
            // place and is stored again under the same name.
            DicNameToOutPutValue[name] = list_point;

            return ;
        }
        /// <summary>
        /// Chinese-named overloads that forward unchanged to the matching save overload.
        /// </summary>
        public void 画线存储(string name, double value, int i)
        {
            save(name, value, i);
        }
        public void 画线存储(string name, double value1, double value2, int i, int param_index = -1)
        {
            save(name, value1, value2, i, param_index);
        }
        public void 画线存储(string name, double value1, double value2, double value3, int i, int param_index = -1)
        {
            save(name, value1, value2, value3, i, param_index);
        }
        public void 画线存储(string name, double value1, double value2, double value3, double value4, int i, int param_length = 4, int total_length = 4)
        {
            save(name, value1, value2, value3, value4, i , param_length, total_length);
        }

        // 取值 返回上一个输出（实际上是即时的最后一次更新）的画线点
        public double Get(string Field_Name, int i)
        {
            //明细数据
            uint id = FormulaInstance.get_instance().GetId(Field_Name);

            // Lookup order: a known quote field by id, then _dic_wencai by name and bar time, then
            // a saved output series by position, then values pushed with add by push index, and
            // NaN when none matches. A quote field name therefore hides every other source, and a
            // saved series hides add values of the same name.
            double val_double;

            if (id>0)
            { 
                val_double = double.NaN;

                // A bar without that field gives NaN rather than an error, but i must still be a
                // valid bar index.
                if (list_field_value[i].TryGetValue(new Weldalio.Core.QuoteField(id), out Core.FieldValue value))
                {
                    val_double = value.ValueAsDouble();
                }
                return val_double;
            }

            SortedDictionary<DateTime, formula_item_data> dic;
            // Needs both the name and the bar's exact time to be present in the map.
            if (_dic_wencai != null && _dic_wencai.TryGetValue(Field_Name, out dic) && dic.TryGetValue(this.list_time[i], out formula_item_data data))
            {
                return data.value1;
            }
            //指标运算
            SeriesListPoint list_point = null;
            if (DicNameToOutPutValue.TryGetValue(Field_Name, out list_point))
            {
                // Saved series are indexed by the order of saving from begin_index, since save
                // drops bars before it, so they line up only when saving started at begin_index.
                int pos = i - begin_index;
                if (pos < 0 || pos >= list_point.ListData.Count)
                {
                    return double.NaN;
                }
                return list_point.ListData[pos].ListData[0];
            }

            //回测 调试参数时要用的数据
            List<double> ListData = null;
            // add values are indexed from 0 in push order, so the n-th add for a name answers
            // get(name, n) whatever bar that is.
            if (DicNameToTempValue.TryGetValue(Field_Name, out ListData))
            {
                if (i >= ListData.Count)
                {
                    return double.NaN;
                }
                return ListData[i];
            }
            return double.NaN;

        }
        public double GetWeb(string Field_Name, int i)
        {
            HtmlAgilityPack.HtmlWeb web = new HtmlAgilityPack.HtmlWeb();
            var htmldoc = web.Load("http://www.baidu.com");
            return 0.0;


        }
        /// <summary>
        /// Works like the first step of Get with the id given directly. The int is cast to uint, so
        /// a negative id such as -1 becomes 4294967295 and is looked up like any other; only 0
        /// skips the lookup.
        /// </summary>
        public double GetById(int data_id, int i)
        {
            uint id = (uint)data_id;
            if (id > 0)
            {
                double val_double = double.NaN;

                if (list_field_value[i].TryGetValue(new Weldalio.Core.QuoteField(id), out Core.FieldValue value))
                {
                    val_double = value.ValueAsDouble();
                }
                return val_double;
            }
            return double.NaN;
        }

        /// <summary>
        /// Appends to the per-name list, creating it on first use.
        /// </summary>
        public void Add(string name, double value)
        {
            List<double> ListData = null;
            if (!DicNameToTempValue.TryGetValue(name, out ListData))
            {
                ListData = new List<double>();
            }
            ListData.Add(value);
            DicNameToTempValue[name] = ListData;
        }
        public void GetLastTime()
        {
            // Records the time of bar end_index and of the bar before it, clamped to bar 0, so
            // end_index 0 gives list_time[0] for both; end_index must be a valid bar index.
            lasttime = list_time[end_index];
            lasttime_before = list_time[end_index - 1 < 0 ? 0 : end_index - 1];

        }
        public List<int> GetParam()
        {
            return list_param;
        }

        public DateTime lasttime;
        public DateTime lasttime_before;
        /// <summary>
        /// Set by the script's stop_push call and never cleared in this class.
        /// </summary>
        public bool IsStopPush=false;

        /// <summary>
        /// Per series name, the values saved at each bar time; it is the caller's dictionary,
        /// handed over through SetDic and filled by save.
        /// </summary>
        Dictionary<string, SortedDictionary<DateTime, line_with_base_info>> DicForMouseMove;
        //f10大数据
        public void GetF10()
        {
            // Returns early when CurSecurity is null or bad; otherwise downloads the security's
            // F10 overview and equity pages synchronously, gathers concept link texts and lift-ban
            // rows, and logs them as one entry. The downloads run on the script's thread, so their
            // time counts against RunAsync's eight-second wait.
            if (Core.Security.IsNullOrBad(this.CurSecurity))
            {
                return;
            }
            string sUrl = "http://basic.10jqka.com.cn/" + this.CurSecurity.Code + "/";
            string strResult = "";
            HtmlAgilityPack.HtmlWeb web = new HtmlAgilityPack.HtmlWeb();
            web.OverrideEncoding = Encoding.GetEncoding("gb2312");
            var htmldoc = web.Load(sUrl);

            // Concept links are the a children of divs whose class starts with 'f14  newconcept',
            // two spaces included, and links whose text contains 详情 are left out.
            HtmlAgilityPack.HtmlNodeCollection collection = htmldoc.DocumentNode.SelectNodes("//div[starts-with(@class,'f14  newconcept')]");

            strResult += " 所属概念:";
            if (collection != null)
            foreach (HtmlAgilityPack.HtmlNode node in collection)
            {
                foreach (HtmlAgilityPack.HtmlNode nodeChild in node.ChildNodes)
                {
                    if (nodeChild.Name == "a" && nodeChild.InnerText.IndexOf("详情") < 0)
                    {
                        strResult += nodeChild.InnerText + "；";
                    }
                }
            }

            var equityDoc = web.Load(sUrl + "equity.html");

            // The null-conditional leaves liftBanRows null when the table is missing, which skips
            // the loop below.
            HtmlAgilityPack.HtmlNodeCollection liftBanRows = equityDoc.DocumentNode.SelectSingleNode("//*[@id=\"liftban\"]/div[2]/div/table/tbody")?.ChildNodes;
            //解禁：
            strResult += "\r\n\r\n";

            if (liftBanRows != null)
            foreach (HtmlAgilityPack.HtmlNode node in liftBanRows)
            {
                string strRealInnerText = node.InnerText;
                // Each row's text is split on whitespace; rows with at least four tokens report
                // tokens 0, 2 and 3, and token 1 is not reported.
                string[] sInnerElement = strRealInnerText.Split(new char[] { '\r', '\n', '\t',' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (sInnerElement.Length >= 4)
                {
                    strResult += " 解禁时间" + sInnerElement[0] + " 解禁可售数量" + sInnerElement[2] + " 解禁可售数量占比" + sInnerElement[3] + "\r\n";
                }
            }

            logger(strResult);
        }
        //jiejin_days 多少天，research_days调研天数
        public void ShowF10(int jiejin_days,int research_days)
        {
            // Only the concept list is fetched here, on a pool task waited on for at most 5000 ms;
            // after that the log gets whatever output_string1 holds at that moment, so a slow page
            // yields an empty or partial list.
            System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
            string output_string1 = "";
            string output_string2 = "";
            string output_string3 = "";

            HtmlAgilityPack.HtmlWeb web1 = new HtmlAgilityPack.HtmlWeb();
            HtmlAgilityPack.HtmlWeb web2 = new HtmlAgilityPack.HtmlWeb();
            HtmlAgilityPack.HtmlWeb web3 = new HtmlAgilityPack.HtmlWeb();
            web1.OverrideEncoding = Encoding.GetEncoding("gb2312");
            web2.OverrideEncoding = Encoding.GetEncoding("gb2312");
            web3.OverrideEncoding = Encoding.GetEncoding("gb2312");

            System.Threading.Tasks.Task fetchTask = System.Threading.Tasks.Task.Run(async() =>
            {
                string sUrl = "http://basic.10jqka.com.cn/" + this.CurSecurity.Code + "/";
                var htmldoc = web1.Load(sUrl);

                HtmlAgilityPack.HtmlNodeCollection collection = htmldoc.DocumentNode.SelectNodes("//div[starts-with(@class,'f14  newconcept')]");

                if (collection != null)
                {
                    foreach (HtmlAgilityPack.HtmlNode node in collection)
                    {
                        foreach (HtmlAgilityPack.HtmlNode nodeChild in node.ChildNodes)
                        {
                            if (nodeChild.Name == "a" && nodeChild.InnerText.IndexOf("详情") < 0)
                            {
                                output_string1 += nodeChild.InnerText + "；";
                            }
                        }
                    }
                }
            },cts.Token);

            // WaitAll with a timeout returns false instead of throwing when time runs out, while
            // an exception raised inside the task in time surfaces here as an AggregateException.
            System.Threading.Tasks.Task.WaitAll(new System.Threading.Tasks.Task[] { fetchTask }, 5000);
            
            logger(output_string1 + "\r\n" + output_string2 + "\r\n" + output_string3);
        }
        public void ShowF10Concept()
        {
            {
                // Same concept scrape as GetF10, run synchronously and logged on its own after a
                // leading label.
                string sUrl = "http://basic.10jqka.com.cn/" + this.CurSecurity.Code + "/";
                HtmlAgilityPack.HtmlWeb web = new HtmlAgilityPack.HtmlWeb();

                web.OverrideEncoding = Encoding.GetEncoding("gb2312");
                string output_string = " 所属概念:";

                var htmldoc = web.Load(sUrl);

                HtmlAgilityPack.HtmlNodeCollection collection = htmldoc.DocumentNode.SelectNodes("//div[starts-with(@class,'f14  newconcept')]");

                if (collection != null)
                {
                    foreach (HtmlAgilityPack.HtmlNode node in collection)
                    {
                        foreach (HtmlAgilityPack.HtmlNode nodeChild in node.ChildNodes)
                        {
                            if (nodeChild.Name == "a" && nodeChild.InnerText.IndexOf("详情") < 0)
                            {
                                output_string += nodeChild.InnerText + "；";
                            }
                        }
                    }
                }
                logger(output_string);
            }
        }
        public void ShowF10LiftBan(int jiejin_days)
        {

            {
                // Lists lift-ban rows whose date lies strictly between today and jiejin_days days
                // ahead: with jiejin_days 30, a date 10 days ahead is listed, while today or 30
                // days ahead is not. If the table exists but no row qualifies, a fixed message is
                // added; if the table is missing, the logged text is empty.
                string sUrl = "http://basic.10jqka.com.cn/" + this.CurSecurity.Code + "/equity.html";
                HtmlAgilityPack.HtmlWeb web = new HtmlAgilityPack.HtmlWeb();

                web.OverrideEncoding = Encoding.GetEncoding("GB2312");
                var htmldoc = web.Load(sUrl);

                string output_string="";

                bool nolift = true;
                HtmlAgilityPack.HtmlNodeCollection collection = htmldoc.DocumentNode.SelectSingleNode("//*[@id=\"liftban\"]/div[2]/div/table/tbody")?.ChildNodes;
                if (collection != null)
                {
                    foreach (HtmlAgilityPack.HtmlNode node in collection)
                    {
                        string strRealInnerText = node.InnerText;
                        string[] sInnerElement = strRealInnerText.Split(new char[] { '\r', '\n', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (sInnerElement.Length >= 4)
                        {
                            DateTime dt;
                            // TryParseExact rejects anything not in yyyy-MM-dd form, such as
                            // header rows, which are then skipped.
                            if (DateTime.TryParseExact(sInnerElement[0], "yyyy-MM-dd", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out dt))
                            {
                                // Both sides are reduced to midnight, so ts.Days counts whole
                                // calendar days.
                                DateTime date1 = Convert.ToDateTime(dt.ToShortDateString());
                                DateTime date2 = Convert.ToDateTime(DateTime.Today);
                                TimeSpan ts = date1.Subtract(date2);
                                int days = ts.Days;
                                if (days > 0 && days < jiejin_days)
                                {
                                    output_string += "距离解禁还有" + days.ToString() + "天！！！  解禁时间" + sInnerElement[0] + " 解禁可售数量" + sInnerElement[2] + " 解禁可售数量占比" + sInnerElement[3] + "\r\n";
                                    nolift = false;
                                }
                            }

                        }
                    }
                    if (nolift)
                    {
                        output_string += "半年内没有解禁";
                    }
                }
                logger(output_string);
            }
        }
        public void ShowF10ResearchDays(int research_days)
        {
      
            {
                // Reports a survey date from the event page when it lies strictly between today
                // and research_days days back. Within each list item only the first link that
                // parses as a yyyy-MM-dd date is judged, because both branches break, but later
                // items are still checked, so several can be reported. When none qualifies, or the
                // list is missing, a message naming research_days is logged.
                string sUrl = @"http://basic.10jqka.com.cn/" + this.CurSecurity.Code + @"/event.html";
                HtmlAgilityPack.HtmlWeb web = new HtmlAgilityPack.HtmlWeb();

                web.OverrideEncoding = Encoding.GetEncoding("GB2312");
                var htmldoc = web.Load(sUrl);

                string output_string = "";
                bool exist = false;
                HtmlAgilityPack.HtmlNodeCollection collection = htmldoc.DocumentNode.SelectNodes("//*[@id=\"survey\"]/div[2]/div[1]/ul/li");
                if (collection != null)
                {
                    output_string = "";
                    
                    foreach (HtmlAgilityPack.HtmlNode node in collection)
                    {
                        foreach (HtmlAgilityPack.HtmlNode nodeChild in node.ChildNodes)
                        {
                            if (nodeChild.Name == "a")
                            {
                                string strTitle = nodeChild.InnerText;

                                DateTime dt;
                                if (DateTime.TryParseExact(nodeChild.InnerText, "yyyy-MM-dd", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out dt))
                                {

                                    DateTime date1 = Convert.ToDateTime(dt.ToShortDateString());
                                    DateTime date2 = Convert.ToDateTime(DateTime.Today);
                                    // Today minus the date here, so days counts into the past, the
                                    // reverse of ShowF10LiftBan.
                                    TimeSpan ts = date2.Subtract(date1);
                                    int days = ts.Days;
                                    if (days > 0 && days < research_days)
                                    {
                                        output_string += "机构" + days.ToString() + "天前 调研过！！  调研日期" + strTitle + "\r\n";
                                        exist = true;
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }
                if (!exist)
                {
                    output_string += "最近" + research_days.ToString() + "天内无机构调研";
                }
                logger(output_string);
            }
        }
        /// <summary>
        /// Throws a plain Exception whose message is the ExitCurPython sentinel; in test mode
        /// run_thread rethrows it and RunAsync then returns the output as a normal result, and
        /// outside test mode run_thread's catch ends the run quietly.
        /// </summary>
        public  void ExitCurPython()
        {
            throw new Exception("ExitCurPython");
        }
        public void StopPush()
        {
            IsStopPush = true;
        }
        //是否融资融券
        public  bool IsRZRQAsync()
        {
            // Both wrappers run synchronously and read the lookups held by candle_instance.
            return IsRZRQorLgt(true);
        }
        //是否陆股通
        public bool IsLGTAsync()
        {
            return IsRZRQorLgt(false);
        }


        //判断是否融资融券和陆股通
        public bool IsRZRQorLgt(bool needRzrq)
        {
            // Keys are the security's string form. The security must appear in both maps: if
            // either lacks it, both questions answer false.
            if (Core.Security.IsNullOrBad(this.CurSecurity))
            {
                return false;
            }
            if (!candle_instance.get_instance().dic_code_is_lgt.ContainsKey(this.CurSecurity +"") || !candle_instance.get_instance().dic_code_is_rzrq.ContainsKey(this.CurSecurity + ""))
            {
                return false;
            }

            if (needRzrq)
            {
                bool temp_is_rzrq = false;
                if (candle_instance.get_instance().dic_code_is_rzrq.TryGetValue(this.CurSecurity + "", out temp_is_rzrq))
                {
                    return temp_is_rzrq;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                bool temp_is_lgt = false;
                if (candle_instance.get_instance().dic_code_is_lgt.TryGetValue(this.CurSecurity + "", out temp_is_lgt))
                {
                    return temp_is_lgt;
                }
                else
                {
                    return false;
                }
            }
        }
        //函数类的中间值存取
        public double InternalGetValue(string formula_name, string param_name, int index)
        {

            // A missing level, whether formula, parameter or index, returns 0 rather than NaN, so
            // a first step that reads its predecessor sees 0.
            if (DicFuncNameToNameToIndexToValue.TryGetValue(formula_name, out Dictionary<string, Dictionary<int, double>> name_to_indextoval))
            {
                if (name_to_indextoval.TryGetValue(param_name, out Dictionary<int, double> index_to_val))
                {
                    if (index_to_val.TryGetValue(index, out double val))
                    {
                        return val;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }

        }
        public void InternalSetValue(string formula_name, string param_name, int index, double value)
        {

            // Creates the inner dictionaries on demand and overwrites any earlier value at the
            // same index.
            DicFuncNameToNameToIndexToValue.TryGetValue(formula_name, out Dictionary<string, Dictionary<int, double>> name_to_indextoval);
            if(name_to_indextoval==null)
                name_to_indextoval = new Dictionary<string, Dictionary<int, double>>();

            name_to_indextoval.TryGetValue(param_name, out Dictionary<int, double> index_to_val);
            if (index_to_val == null)
                index_to_val = new Dictionary<int, double>();


            index_to_val[index] = value;
            name_to_indextoval[param_name] = index_to_val;
            DicFuncNameToNameToIndexToValue[formula_name] = name_to_indextoval;
        }


        //所有的图元，都是画线－这里画的是直线
        public void DrawDotLine(double value, string color)
        {
            // Each call builds a new series named DotLine plus LineIndex and then bumps the
            // counter, so every horizontal line stays separate: DotLine0, DotLine1 and so on. The
            // single value is rounded to three decimals and seeds the series' high and low.
            SeriesListPoint list_point = new SeriesListPoint();

            double val_formated = Math.Round(value, 3);

            list_point.ListData.Add(new SeriesPointItem(new DateTime(), new List<double> { val_formated }));
            // double.Equals treats NaN as equal to NaN, unlike ==, so this test does keep NaN out
            // of the bounds.
            if (!val_formated.Equals(double.NaN))
            {
                if (double.IsNaN(list_point.high))
                {
                    list_point.high = val_formated;
                }
                if (double.IsNaN(list_point.low))
                {
                    list_point.low = val_formated;
                }
                if (val_formated > list_point.high)
                {
                    list_point.high = val_formated;
                }
                if (val_formated < list_point.low)
                {
                    list_point.low = val_formated;
                }
            }


            string range_line_name = "DotLine" + LineIndex;

            list_point.schemes = Color_Schemes.Custom;

            // FromHtml accepts forms such as #RRGGBB or a colour name and throws on text it cannot
            // parse; the result is copied channel by channel into a WPF colour.
            System.Drawing.Color new_color = System.Drawing.ColorTranslator.FromHtml(color);

            list_point.color = System.Windows.Media.Color.FromArgb(new_color.A, new_color.R, new_color.G, new_color.B);
            list_point.type = LineType.Straight_Dot_Line;
            list_point.width = 1;

            DicNameToOutPutValue[range_line_name] = list_point;

            LineIndex++;
        }
        //所有的图元，都是画线－这里画的是直线
        public void DrawLine(double value, int i, double value2, int j, string color)
        {
            // A segment is kept when either end lies in begin_index..end_index + 1, and an end at
            // or past the last cached bar makes the call do nothing. All segments share the
            // DrawLineList series as two consecutive points, start then end, each with its colour.
            // The bounds use values rounded to three decimals, while the points keep the unrounded
            // values.
            if ((i < begin_index || i > end_index+1))
            {
                if ((j < begin_index || j > end_index+1))
                    return;
            }
            //所有线都加到同一根线上
            string name = "DrawLineList";
            SeriesListPoint list_point = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out list_point))
            {
                list_point = new SeriesListPoint();
            }


            if (i >= list_time.Count || j >= list_time.Count)
                return;

            DateTime time = list_time[i];
            DateTime time2 = list_time[j];
            list_point.ListData.Add(new SeriesPointItem(time, new List<double> { value },color));
            list_point.ListData.Add(new SeriesPointItem(time2, new List<double> { value2 }, color));

            double val_formated = Math.Round(value, 3);
            if (!val_formated.Equals(double.NaN))
            {
                if (double.IsNaN(list_point.high))
                {
                    list_point.high = val_formated;
                }
                if (double.IsNaN(list_point.low))
                {
                    list_point.low = val_formated;
                }
                if (val_formated > list_point.high)
                {
                    list_point.high = val_formated;
                }
                if (val_formated < list_point.low)
                {
                    list_point.low = val_formated;
                }
            }

            val_formated = Math.Round(value2, 3);
            if (!val_formated.Equals(double.NaN))
            {
                if (double.IsNaN(list_point.high))
                {
                    list_point.high = val_formated;
                }
                if (double.IsNaN(list_point.low))
                {
                    list_point.low = val_formated;
                }
                if (val_formated > list_point.high)
                {
                    list_point.high = val_formated;
                }
                if (val_formated < list_point.low)
                {
                    list_point.low = val_formated;
                }
            }
            list_point.type = LineType.Straight_Line;
            list_point.width = 1;
            DicNameToOutPutValue[name] = list_point;
        }
        //所有的图元，都是画线－这里是竖线
        public void DrawDotRectangle(double value, double value2, int i, string color)
        {
            // Bound as STICKLINE. Adds two points at the same bar time, value and value2, to the
            // shared DrawDotRectangle series, so entries come in pairs describing one vertical
            // span, and both ends update the bounds.
            if ((i < begin_index || i > end_index+1))
            {
                return;
            }
            string name = "DrawDotRectangle";
            SeriesListPoint list_point = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out list_point))
            {
                list_point = new SeriesListPoint();
            }
            DateTime time = list_time[i];

            list_point.ListData.Add(new SeriesPointItem(time, new List<double> { value }, color));
            list_point.ListData.Add(new SeriesPointItem(time, new List<double> { value2 }, color));

            double val_formated = Math.Round(value, 3);
            if (!val_formated.Equals(double.NaN))
            {
                if (double.IsNaN(list_point.high))
                {
                    list_point.high = val_formated;
                }
                if (double.IsNaN(list_point.low))
                {
                    list_point.low = val_formated;
                }
                if (val_formated > list_point.high)
                {
                    list_point.high = val_formated;
                }
                if (val_formated < list_point.low)
                {
                    list_point.low = val_formated;
                }
            }

            val_formated = Math.Round(value2, 3);
            if (!val_formated.Equals(double.NaN))
            {
                if (double.IsNaN(list_point.high))
                {
                    list_point.high = val_formated;
                }
                if (double.IsNaN(list_point.low))
                {
                    list_point.low = val_formated;
                }
                if (val_formated > list_point.high)
                {
                    list_point.high = val_formated;
                }
                if (val_formated < list_point.low)
                {
                    list_point.low = val_formated;
                }
            }
            list_point.type = LineType.Dot_Rectangle;
            list_point.width = 1;
            DicNameToOutPutValue[name] = list_point;
        }
        //所有的图元，都是画线－这里写文字
        public void DrawText(double value, int i, string text, string color)
        {
            // Labels from both DrawText overloads share DrawTextList; this one stores the colour
            // string as given, while DrawText2 stores its integer colour as decimal text, so 3
            // becomes "3".
            if ((i < begin_index || i > end_index+1))
            {
                return;
            }
            string name = "DrawTextList";
            SeriesListPoint list_point = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out list_point))
            {
                list_point = new SeriesListPoint();
            }
            DateTime time = list_time[i];

            list_point.ListData.Add(new SeriesPointItem(time, new List<double> { value }, text, color.ToString(), 1));

            double val_formated = Math.Round(value, 3);
            if (!val_formated.Equals(double.NaN))
            {
                if (double.IsNaN(list_point.high))
                {
                    list_point.high = val_formated;
                }
                if (double.IsNaN(list_point.low))
                {
                    list_point.low = val_formated;
                }
                if (val_formated > list_point.high)
                {
                    list_point.high = val_formated;
                }
                if (val_formated < list_point.low)
                {
                    list_point.low = val_formated;
                }
            }

            list_point.type = LineType.DrawText;
            DicNameToOutPutValue[name] = list_point;
        }
        //所有的图元，都是画线－这里写文字
        public void DrawText2(double value, int i, string text, int color)
        {
            if ((i < begin_index || i > end_index+1))
            {
                return;
            }
            string name = "DrawTextList";
            SeriesListPoint list_point = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out list_point))
            {
                list_point = new SeriesListPoint();
            }
            DateTime time = list_time[i];

            list_point.ListData.Add(new SeriesPointItem(time, new List<double> { value }, text, color.ToString(), 1));

            double val_formated = Math.Round(value, 3);
            if (!val_formated.Equals(double.NaN))
            {
                if (double.IsNaN(list_point.high))
                {
                    list_point.high = val_formated;
                }
                if (double.IsNaN(list_point.low))
                {
                    list_point.low = val_formated;
                }
                if (val_formated > list_point.high)
                {
                    list_point.high = val_formated;
                }
                if (val_formated < list_point.low)
                {
                    list_point.low = val_formated;
                }
            }
            list_point.type = LineType.DrawText;
            DicNameToOutPutValue[name] = list_point;
        }

        public void DrawStickLine(double value1, double value2, double width, string color, int param,  int i)
        {

            // A width at or below zero becomes 1, and a fractional width is truncated by the int
            // cast, so 2.7 draws as 2. param is stored as the point's text. Only the larger of
            // value1 and value2 updates the bounds: for 3 and 8, 8 is compared with both high and
            // low.
            if ((i < begin_index || i > end_index+1))
            {
                return;
            }
            if (width <=0)
            {
                width = 1;
            }
            string name = "DrawStickLineList";
            SeriesListPoint list_point = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out list_point))
            {
                list_point = new SeriesListPoint();
            }
            DateTime time = list_time[i];
            list_point.ListData.Add(new SeriesPointItem(time, new List<double> { value1, value2 }, param.ToString(), color, (int)width));

            double val_formated = Math.Round(Math.Max(value1, value2), 3);
            if (!val_formated.Equals(double.NaN))
            {
                if (double.IsNaN(list_point.high))
                {
                    list_point.high = val_formated;
                }
                if (double.IsNaN(list_point.low))
                {
                    list_point.low = val_formated;
                }
                if (val_formated > list_point.high)
                {
                    list_point.high = val_formated;
                }
                if (val_formated < list_point.low)
                {
                    list_point.low = val_formated;
                }
            }
            list_point.type = LineType.StickLine;
            DicNameToOutPutValue[name] = list_point;
        }
        public void DrawBackGround(string path, string stretch_type)
        {
            // There is one background series; its name field carries path and stretch_type joined
            // by |, and a later call replaces them.
            string name = "DrawBackGround";
            SeriesListPoint list_point = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out list_point))
            {
                list_point = new SeriesListPoint();
            }
            
            list_point.name = path + "|" +stretch_type;
           
            list_point.type = LineType.BackGround;
            DicNameToOutPutValue[name] = list_point;
        }
        //原本是参考麦语言手册里写的代码
        public double REF(string name, int param, int i)
        {
            // Looks back param bars through Get, so i 5 with param 2 reads bar 3; a bar before
            // index 0 gives 0, not NaN.
            if ((i - param) < 0)
            {
                return 0;
            }
            else
            {
                int ref_index = i - param;
                return Get(name, ref_index);

            }
        }
        /// <summary>
        /// Minimum of ary over the count entries ending at i. Indices below 0 are skipped, so early
        /// bars use a shorter window, and count 1 or less returns ary[i]. Math.Min returns NaN when
        /// either side is NaN, so one NaN in the window makes the result NaN; HHV mirrors this with
        /// Math.Max.
        /// </summary>
        public double LLV(IronPython.Runtime.PythonList ary, int count, int i)
        {
            double min = Convert.ToDouble(ary[i]);

            int index = 1;

            while (index < count)
            {
                if (i - index >= 0)
                {
                    min = Math.Min(min, Convert.ToDouble(ary[i - index]));
                }
                index++;
            }
            return min;
        }
        public double HHV(IronPython.Runtime.PythonList ary, int count, int i)
        {
            double max = Convert.ToDouble(ary[i]);

            int index = 1;

            while (index < count)
            {
                if (i - index >= 0)
                {
                    max = Math.Max(max, Convert.ToDouble(ary[i - index]));
                }

                index++;
            }
            return max;
        }
        /// <summary>
        /// Returns 241 divided by Sdk.Misc.OS.minutes in floating point: minutes 120 gives about
        /// 2.008, and 0 gives positive infinity rather than an exception.
        /// </summary>
        public double FromOpen()
        {
            return 241.0 / Sdk.Misc.OS.minutes;
        }

        /// <summary>
        /// Returns the indices where lyst1 moves from strictly below lyst2 to strictly above it,
        /// each reported as the later bar: for lyst1 [5, 1, 3] and lyst2 [2, 2, 2] the pair at 1
        /// and 2 qualifies and 2 is returned. Pairs start at index 1, so a cross between bars 0 and
        /// 1 is not reported, and equality does not count. A conversion or index error skips just
        /// that pair.
        /// </summary>
        public IronPython.Runtime.PythonList Cross(IronPython.Runtime.PythonList lyst1, IronPython.Runtime.PythonList lyst2)
        {
            IronPython.Runtime.PythonList ret_list = new IronPython.Runtime.PythonList();

            for (int i = 0; i < lyst1.Count; i++)
            {
                if (i != 0 && i != lyst1.Count - 1)
                    try
                    {
                        if (Convert.ToDouble(lyst1[i]) - Convert.ToDouble(lyst2[i]) < 0 &&
                            Convert.ToDouble(lyst1[i + 1]) - Convert.ToDouble(lyst2[i + 1]) > 0)
                        {
                            ret_list.Add(i + 1);
                        }
                    }
                    catch (Exception e)
                    {
                    }
            }
            return ret_list;
        }

        /// <summary>
        /// Same test against a fixed level; only the list-against-list overload is bound as CROSS,
        /// so this one is reached through the weldalio object.
        /// </summary>
        public IronPython.Runtime.PythonList Cross(IronPython.Runtime.PythonList lyst1, double lyst2)
        {
            IronPython.Runtime.PythonList ret_list = new IronPython.Runtime.PythonList();

            for (int i = 0; i < lyst1.Count; i++)
            {
                if (i != 0 && i != lyst1.Count - 1)
                    try
                    {
                        if (Convert.ToDouble(lyst1[i]) - lyst2 < 0 &&
                            Convert.ToDouble(lyst1[i + 1]) - lyst2 > 0)
                        {
                            ret_list.Add(i + 1);
                        }
                    } 
                    catch (Exception e)
                    {
                    }

            }
            return ret_list;
        }

        /// <summary>
        /// With the level first the test is reversed: it reports where lyst1 goes from above the
        /// level to below it.
        /// </summary>
        public IronPython.Runtime.PythonList Cross(double lyst2, IronPython.Runtime.PythonList lyst1)
        {
            IronPython.Runtime.PythonList ret_list = new IronPython.Runtime.PythonList();

            for (int i = 0; i < lyst1.Count; i++)
            {
                if (i != 0 && i != lyst1.Count - 1)
                    try
                    {
                        if (Convert.ToDouble(lyst1[i])- lyst2 > 0
                            && Convert.ToDouble(lyst1[i+1]) - lyst2 < 0
                            )
                        {
                            ret_list.Add(i + 1);
                        }
                    }
                    catch (Exception e)
                    {
                    }

            }
            return ret_list;
        }
        /// <summary>
        /// Rolling sum of the param entries ending at each index, with shorter windows at the
        /// start: [1, 2, 3, 4] with param 2 gives [1, 3, 5, 7]. A param of 0 or less gives all
        /// zeros.
        /// </summary>
        public IronPython.Runtime.PythonList SUM(IronPython.Runtime.PythonList lyst1, int param)
        {
            IronPython.Runtime.PythonList ret_list = new IronPython.Runtime.PythonList();
            for (int i = 0; i < lyst1.Count; i++)
            {
                double total = 0;

                for (int p = 0; p < param; p++)
                {
                    if (i - p >= 0 && i - p < lyst1.Count)
                    {
                        total += Convert.ToDouble(lyst1[i - p]);
                    }
                }
                ret_list.Add(total);


            }
            return ret_list;
        }
        /// <summary>
        /// Weighted moving average in which the newest value weighs M/N: (M*x + (N-M)*prev)/N,
        /// seeded with list[0] at i 0. Steps are cached under a key built from the list's hash
        /// code, N and M, so calling i in increasing order costs one step each, while a jump ahead
        /// recomputes from index 0. Example with N 3, M 1, prev 10 and x 16: (16 + 20) / 3 = 12.
        /// </summary>
        public double SMA(IronPython.Runtime.PythonList list, int N, int M , int i)
        {

            //N 当前数值占比
            //M 等效K线根数
            if (Double.IsNaN(Convert.ToDouble(list[i])))
            {
                // A NaN input returns 0.0 before any argument check, and nothing is cached for
                // that step.
                return 0.0;
            }

            // Calls whose list gives the same hash code and that use the same N and M share one
            // cache; inside it, step keys such as 3_1_7 add the bar index.
            string sEmaKey = "sma" + list.GetHashCode().ToString() + "_" + N.ToString()+"_" + M.ToString();

            double emaVal = 0.0;

            Dictionary<string, double> DicStepToValue = new Dictionary<string, double>();
            if (!DicParamStepToPrevEma.TryGetValue(sEmaKey, out DicStepToValue))
            {
                DicStepToValue = new Dictionary<string, double>();
                DicParamStepToPrevEma[sEmaKey] = DicStepToValue;

            }
            // A zero N or M, N not above M, an empty list or i past Count gives NaN; the cache
            // dictionary was already created above.
            if (N == 0 || M == 0 || list.Count == 0 || i > list.Count || N<= M)
            {
                return double.NaN;
            }

            string sStepKey = N.ToString()+ "_" + M.ToString()+"_" + i.ToString();
            if (i == 0)
            {
                //上一个步骤的EMA值
                DicStepToValue[sStepKey] = Convert.ToDouble(list[0]);
                return Convert.ToDouble(list[0]);
            }

            //上一个步骤

            string sPreStepKey = N.ToString() + "_" + M.ToString() + "_" + (i-1).ToString();
            double preEMAVal = Double.NaN;

            // A cached step is returned without reading list[i], so later changes to the list at
            // that index are not seen under the same key.
            if (DicStepToValue.TryGetValue(sStepKey, out emaVal))
            {
                return emaVal;
            }
            else if (DicStepToValue.TryGetValue(sPreStepKey, out preEMAVal))
            {
                emaVal = (M* Convert.ToDouble(list[i]) + (N- M) * preEMAVal) / N;
                DicStepToValue[sStepKey] = emaVal;
                return emaVal;
            }
            else
            {
                double close = 0;
                for (int k = 0; k <= i; k++)
                {

                    if (k == 0)
                    {
                        emaVal = Convert.ToDouble(list[0]);
                    }
                    else
                    {
                        // M/N * (x - prev) + prev equals the weighted form above, so both paths
                        // give the same numbers.
                        emaVal = Convert.ToDouble(M) / Convert.ToDouble(N) * (Convert.ToDouble(list[k]) - close) + close;
                    }
                    close = emaVal;
                }
                DicStepToValue[sStepKey] = emaVal;
                return emaVal;
            }

        }


        /*保存上一次EMA计算的值 
        @param value_list 价格列表 从加载出来的第一根K线开始
        @param param EMA指标参数
        i 不用自己算，字符串标识符和i值拼接而成

        ema=前值++………… + EMA = 　(2*  C+（n-1）前值)/(n+1) 
    
        EMA(N) = EMA(REF(E,1),N)+2/(N+1)*(C-EMA(REF(E,1),N))
        */
        public double EMA(IronPython.Runtime.PythonList value_list, long param  ,int i)
        {
            // Step form of the formula in the block above, with weight 2/(param+1), cached like
            // SMA under ema plus the list's hash code and param. A NaN at i returns 0.0 first;
            // param 0, an empty list or i past Count gives NaN.
            if (Double.IsNaN(Convert.ToDouble(value_list[i])))
            {
                return 0.0;
            }
  
            string sEmaKey = value_list.GetHashCode().ToString()+"_"+ param.ToString();
            //上一个值
            double emaVal = 0.0;

            Dictionary<string,double> DicStepToValue = new Dictionary<string, double>();
            if (!DicParamStepToPrevEma.TryGetValue("ema"+ sEmaKey, out DicStepToValue))
            {
                DicStepToValue = new Dictionary<string, double>();
                DicParamStepToPrevEma["ema" + sEmaKey] = DicStepToValue;

            }
            if (i > value_list.Count || param == 0 || value_list.Count <= 0)
            {
                return double.NaN;
            }
            string sStepKey = param.ToString() + "_" + i.ToString();
            //上一个步骤
            double preEMAVal = double.NaN;

            string sPreStepKey = param.ToString() + "_" + (i-1).ToString();

            // At i 0 the value itself starts the series; param 1 gives weight 2/2 = 1, so the EMA
            // always equals the input and no history is needed.
            if (i == 0|| param==1)
            {
                if (!DicStepToValue.Keys.Contains(sStepKey))
                    DicStepToValue[sStepKey] = Convert.ToDouble(value_list[i]);
                //上一个步骤的EMA值

                emaVal = Convert.ToDouble(value_list[i]);
                return emaVal;
            }
            
            if (DicStepToValue.TryGetValue(sStepKey, out emaVal))
            {
                return emaVal;
            }
            else if (DicStepToValue.TryGetValue(sPreStepKey, out preEMAVal))
            {
                // Example with param 3, prev 10 and x 14: (2*14 + 2*10) / 4 = 12.
                emaVal = (2 * Convert.ToDouble(value_list[i]) + (param - 1) * preEMAVal) / (param + 1);
                DicStepToValue[sStepKey] = emaVal ;
                
                return emaVal;
            }
            else
            {
                // Without the previous step cached, the run up to i is recomputed and only step i
                // is stored.
                for (int k = 0; k <= i ; k++)
                {
                    if (!Double.IsNaN(Convert.ToDouble(value_list[i])))
                    {
                        if (Double.IsNaN(Convert.ToDouble(value_list[k-1])))
                        {
                            emaVal = Convert.ToDouble(value_list[k]);
                        }
                        else
                        {
                            emaVal = k == 0 ? Convert.ToDouble(value_list[0]) : (2.0 / (param + 1)) * (Convert.ToDouble(value_list[k]) - emaVal) + emaVal;
                        }

                    }
                }
                DicStepToValue[sStepKey] = emaVal;
                return emaVal;
            }

        }
        /// <summary>
        /// Reads the direction SAR stored for bar i with these N and M, as the SarType value cast
        /// to int: Rise 0, Fall 1, Default 2. Default comes back when SAR has never run on this
        /// object or bar i has no entry; S is not part of the key.
        /// </summary>
        public int GetSarType(int N, int S, int M, int i)
        {
            //不要判段是否超出当前的数据长度，因为python的数据的长度是根据UI去取的
            string sSarType = "SAR" ;
            string sStepKey = N.ToString() + "_" + M.ToString() + "_sarType_" + i.ToString();

            Dictionary<string, double> DicStepToValue = new Dictionary<string, double>();
            if (!DicParamStepToPrevEma.TryGetValue(sSarType, out DicStepToValue))
            {
                return (int)SarType.Default;
            }
            if(DicStepToValue.TryGetValue(sStepKey,out double Type))
            {
                return (int)Type;
            }
            return (int)SarType.Default;

        }
        enum SarType
        {
            Rise,
            Fall,
            Default
        }
        //list_high和list_low应该是存储list中全部数据的最高值和最低值的两个列表
        public double SAR(IronPython.Runtime.PythonList list, IronPython.Runtime.PythonList list_high, IronPython.Runtime.PythonList list_low, int N, int S, int M, double pPreReturn, int i)
        {
            /*N  为计算周期
             * S  为加速因子，如1，3等
             * M  为步长，如40，100等
库函数返回值是指定周期的停损转向价格
	　	当市场处于上涨行情时“停损转向价格为一串向上逐渐推移的数值
	　	当市场处于下跌行情时”停损转向价格为一串向下逐渐推移的数值
　		当市场盘局时，停损转向价格会频繁交错，失去参考性

	　	在实际行情中，市场并非总处于趋势行情中，有时也需要判断你的买卖是否为市场认可
	　	这就需要设置一个转向条件	　	
	　	当行情处于上涨趋势时，停损转向价格停止下移，不逆势上移，直至行情发生反转，改为下移
	　	当行情处于下跌趋势时，停损转向价格停止上移，不逆势下移，直至行情发生反转，改为上移
*/
            if (N == 0 || S == 0 || M == 0 || list.Count == 0 || i > list.Count)
            {
                return double.NaN;
            }
            // Needs at least N earlier bars; list itself is read only for these count checks,
            // while the work uses list_high and list_low.
            if (i < N)
                return Double.NaN;
            if (i - 1 < 0 || i - 1 > list_high.Count || i - 1 > list_low.Count)
            {
                return Double.NaN;
            }
            // Computes the value for bar i from bar i - 1's high and low, the caller's previous
            // result pPreReturn, and the direction and acceleration saved for i - 1 in the shared
            // SAR cache. The acceleration is a percentage that starts at S, grows by S per bar and
            // is capped at M when used. Bars have to be computed in increasing order so that each
            // finds its predecessor's state.
            string sSarType = "SAR";
            //初始化的加速因子，M是终止值，加速因子不会超过M
            double accelerateFactor     = S;

            //这里保存是为了SAR在绘制点的时候能拿到Rise还是fall 的标志位
            Dictionary<string, double> DicStepToValue = new Dictionary<string, double>();
            string sSarTypeKey = N.ToString() + "_" + M.ToString() + "_sarType_" + (i-1).ToString();
            string sSarCalcStepKey = N.ToString() + "_" + M.ToString() + "_CalcStep_" + (i-1).ToString();

            SarType type = SarType.Default;
            // One SAR dictionary holds every N, M and bar key, created on the first call.
            if (!DicParamStepToPrevEma.TryGetValue(sSarType, out DicStepToValue))
            {
                DicStepToValue = new Dictionary<string, double>();
                DicParamStepToPrevEma[sSarType] = DicStepToValue;
            }
            else
            {
                if (DicStepToValue.TryGetValue(sSarTypeKey, out double val))
                {
                    type = (SarType)val;
                }
                if (DicStepToValue.TryGetValue(sSarCalcStepKey, out double savedStep))
                {
                    accelerateFactor = savedStep;
                }
            }

            // A NaN high or low at i - 1 gives NaN and stores nothing for bar i.
            double hight = Convert.ToDouble(list_high[i - 1]);
            double low = Convert.ToDouble(list_low[i - 1]);
            if (double.IsNaN(hight) || double.IsNaN(low))
            {
                return double.NaN;
            }
            int index = 0;
            double tempReturn = 0;
            
            bool isFirstInStatus = false ;
            // A flip to Rise happens with no previous value, or when a Fall trend's pPreReturn
            // sits below the high; it starts at the lowest low of the last N bars. The branch
            // below mirrors it: a Rise trend with pPreReturn above the low flips to Fall at the
            // highest high.
            if (double.IsNaN(pPreReturn) || (pPreReturn < hight && type == SarType.Fall))
            {

                for (int j = i - 1; j >= 0; j--)
                {
                    low = Convert.ToDouble(list_low[j]);
                    if (tempReturn == 0 || tempReturn > low)
                    {
                        tempReturn = low;

                    }
                    index++;
                    if (index >= N)
                    {
                        break;
                    }
                }
                type = SarType.Rise;
                isFirstInStatus = true;
            }
            else if (pPreReturn > low && type == SarType.Rise)
            {
                for (int j = i - 1; j >= 0; j--)
                {
                    hight = Convert.ToDouble(list_high[j]);
                    if (tempReturn == 0 || tempReturn < hight)
                    {
                        tempReturn = hight;
                    }
                    index++;
                    if (index >= N)
                    {
                        break;
                    }
                }
                type = SarType.Fall;
                isFirstInStatus = true;
            }
            else
            {
                // Without a flip, a pPreReturn above the high marks Fall with the low as target,
                // one below the low marks Rise with the high as target, and one inside the bar
                // keeps the direction with itself as target, which makes the step zero.
                if (pPreReturn > hight)
                {
                    type = SarType.Fall;

                    tempReturn = low ;

                }
                else if (pPreReturn < low)
                {
                    type = SarType.Rise;
                    tempReturn = hight;
                }
                else
                {
                    tempReturn = Convert.ToDouble(pPreReturn);
                }

            }
            // The direction for bar i is stored even on a flip, so the next bar and GetSarType can
            // read it.
            string sTypeKey = N.ToString() + "_" + M.ToString() + "_sarType_" + i.ToString();
            DicStepToValue[sTypeKey] = (double)type;

            //获取计算后的值

            double sarResult = Double.NaN; 

            // On a flip the result is the target itself and no acceleration is stored for i, so
            // the next bar starts again from S.
            if (isFirstInStatus)
            {
                 sarResult = tempReturn ;

            }
            else
            {
                
                if (accelerateFactor > M)
                {
                    accelerateFactor = M;
                }
                // Example with S 2, M 20, acceleration 2, pPreReturn 10 and target 12: 10 + 2 * 2
                // / 100 = 10.04, and 4 is saved for the next bar. The saved value can pass M, but
                // the cap above applies before use.
                sarResult = pPreReturn + (tempReturn - Convert.ToDouble(pPreReturn)) * accelerateFactor / 100.0;
                
                accelerateFactor += S;
                //声明一个变量把后面的加速因子S带到下一根能拿到！
                string sCalcStepKey = N.ToString() + "_" + M.ToString() + "_CalcStep_" + i.ToString();

                //存储最新的加速因子
                DicStepToValue[sCalcStepKey] = accelerateFactor;
            }
            return sarResult;

        }

        /// <summary>
        /// Plain average of the ma_param entries ending at i: [1, 2, 3, 4] with ma_param 3 and i 3
        /// gives 3. Fewer than ma_param bars up to i, or any NaN in the window, gives NaN, and
        /// ma_param 0 gives 0/0, which is NaN.
        /// </summary>
        private double MA(IronPython.Runtime.PythonList value_price, long ma_param, int i)
        {
            if (i < ma_param - 1)
                return Double.NaN;
            
            double total_price = 0.0;
            for (int j = 0; j < ma_param; j++)
            {
                if (i - j >= 0 && i - j < value_price.Count)
                {
                    double val = Convert.ToDouble(value_price[i - j]);
                    if (Double.IsNaN(val))
                    {
                        return Double.NaN;
                    }
                    else
                    {
                        total_price += val;
                    }
                }

            }
            return total_price / ma_param;
        }
        private double Ceil(double x)
        {
            return Math.Ceiling(x);
        }
      
        //海龟－SLOPE
        private double SLOPE(IronPython.Runtime.PythonList value_price, long ma_param, int i)
        {
            // Least-squares slope per bar over the ma_param entries ending at i, with time running
            // toward i, so a rise gives a positive slope; it needs i >= ma_param, one bar more
            // than MA. The x offsets in the numerator sit one above the centred ones, which leaves
            // the sum unchanged because the y deviations sum to zero. Example: 1, 2, 3 ending at i
            // with ma_param 3 gives numerator 2, denominator 2, slope 1.
            if (i < ma_param)
                return Double.NaN;
            int index_sum_tmp = 0;
            double y_sum_tmp = 0;
            double index_sum_tmp2 = 0;
            for (int j = 0; j < ma_param; j++)
            {
                if (i - j >= 0 && i - j <= value_price.Count)
                {
                    double val = Convert.ToDouble(value_price[i - j]);
                    if (Double.IsNaN(val))
                    {
                        return Double.NaN;
                    }
                    else
                    {
                        y_sum_tmp += val;
                        index_sum_tmp2 += index_sum_tmp;

                        index_sum_tmp++;
                    }
                }
            }

            double y_mean_tmp = y_sum_tmp / ma_param;
            double index_mean_tmp = index_sum_tmp2 / ma_param;
            index_sum_tmp = 0; y_sum_tmp = 0; index_sum_tmp2 = 0; double index_2_sum_tmp = 0;
            for (int j = 0; j < ma_param; j++)
            {
                if (i - j >= 0 && i - j <= value_price.Count)
                {
                    y_sum_tmp += (Convert.ToDouble(value_price[i - j]) - y_mean_tmp) * (ma_param - index_sum_tmp - index_mean_tmp);
                    index_2_sum_tmp += (index_sum_tmp - index_mean_tmp) * (index_sum_tmp - index_mean_tmp);
                    index_sum_tmp++;
                }
            }

            return y_sum_tmp / index_2_sum_tmp;
        }

        //海龟－STD／标准差
        private double STD(IronPython.Runtime.PythonList value_price, long ma_param, int i)
        {
            // Sample standard deviation, dividing by ma_param - 1, of the window ending at i: [2,
            // 4, 6] with ma_param 3 gives squares 4 + 0 + 4 = 8, then 8 / 2 = 4, result 2. Fewer
            // than ma_param bars, any NaN, or ma_param 1 (0/0) gives NaN.
            if (i  + 1< ma_param)
                return Double.NaN;

            double total_price = 0.0;
            for (int j = 0; j < ma_param; j++)
            {
                if (i - j >= 0 && i - j < value_price.Count)
                {
                    double val = Convert.ToDouble(value_price[i - j]);
                    if (Double.IsNaN(val))
                    {
                        return Double.NaN;
                    }
                    else
                    {
                        total_price += val ;
                    }
                }

            }
            double mean = total_price / ma_param;
            total_price = 0;
            // The guard above keeps i - j at or above 0 here, so only the upper bound is checked.
            for (int j = 0; j < ma_param; j++)
            {
                if (i - j < value_price.Count)
                {
                    double val = Convert.ToDouble(value_price[i - j]);
                    if (Double.IsNaN(val))
                    {
                        return Double.NaN;
                    }
                    total_price += (val - mean) * (val - mean);
                }


            }

            return Math.Sqrt(total_price / (ma_param - 1));
        }
        /// <summary>
        /// Builds a zigzag of valueList and saves it as a new series ZIG plus ZIG_index, treating
        /// list position i as bar i, so save drops positions before begin_index; Draw then shows it
        /// as a curve with colorIndex. ZIG_index grows with each call so repeated calls draw
        /// separate series, and once it passes 65535 the call does nothing.
        /// </summary>
        public void ZIG(IronPython.Runtime.PythonList valueList, double percent, int colorIndex)
        {
            if (ZIG_index > 65535)
                return;
            List<int> InflectionPoint = zighelper1(valueList, percent);
            List<double> newzig = zighelper2(InflectionPoint, valueList);

            for (int i = 0; i <= newzig.Count - 1; i++)
            {
                string name = "ZIG" + ZIG_index;
                save(name, newzig[i] ,i);
            }
            Draw Draw = new Draw(this);

            Draw.curve("ZIG" + ZIG_index,colorIndex);
            ZIG_index++;
        }
        public void require_data(string a,string b)
        {
            return;

        }
        //min_chunk 最小的串联数据，一旦数据超出这个域值-价格百分比，就当形成了波段  
        //取较低点
        public List<int> zighelper1(IronPython.Runtime.PythonList list, double percent)
        {
            // Finds turning points, with percent as a fraction, so 0.05 needs a 5% move. From
            // index 0 it waits for the first move of percent up or down, then follows the running
            // extreme and records it when price reverses by percent from it. At the last index it
            // appends that index, preceded by the pending extreme if the last value does not
            // extend it. [10, 11, 12, 11.5] with 0.05 gives [0, 2, 3], and a list that never moves
            // by percent gives [0, last].
            List<int> index_list = new List<int> { 0 };
            int CurrPoint = 0;
            int flag = 0;
            int Init_list = 0;
            int Up = 1;
            int Down = 2;
            int last_index = -1;
            int mind = Init_list;
            while (true)
            {
                if (mind == list.Count - 1)
                {
                    if (last_index == -1)
                    {
                        last_index = mind;
                        index_list.Add(last_index);
                        break;
                    }
                    if (flag == Up)
                    {
                        if (Convert.ToDouble(list[mind]) >= Convert.ToDouble(list[last_index]))
                        {
                            last_index = mind;
                            index_list.Add(last_index);
                        }
                        else
                        {
                            last_index = last_index;
                            index_list.Add(last_index);

                            last_index = mind;
                            index_list.Add(last_index);
                        }
               
                       
                    }
                    else if (flag == Down)
                    {
                        if (Convert.ToDouble(list[mind]) <= Convert.ToDouble(list[last_index]))
                        {
                            last_index = mind;
                            index_list.Add(last_index);
                        }
                        else
                        {
                            last_index = last_index;
                            index_list.Add(last_index);

                            last_index = mind;
                            index_list.Add(last_index);
                        }
                    }
                    else
                    { 
                    }
                    break;
                }

                
                // Before the first reversal the base is list[0]: with 0.05 and list[0] 10, a value
                // of 10.5 or more starts Up and 9.5 or less starts Down.
                if (flag == Init_list)
                {
                    //如果新的价格大于旧价格
                    if (Convert.ToDouble(list[mind]) >= Convert.ToDouble(list[CurrPoint]) * (Convert.ToDouble(1 + percent)))
                    {
                        last_index = mind;
                        flag = Up;
                    }
                    else if (Convert.ToDouble(list[mind]) <= Convert.ToDouble(list[CurrPoint]) * (Convert.ToDouble(1 - percent)))
                    {
                        last_index = mind;
                        flag = Down;
                    }

                }
                else if (flag == Up)//arry[Point] 最低点
                {

                    // While rising, a new high just moves the extreme; only a fall of percent from
                    // it records the high and turns to Down. The Down branch mirrors this with
                    // lows.
                    if (Convert.ToDouble(list[mind]) >= Convert.ToDouble(list[last_index]))
                    {
                        last_index = mind;
                    }
                    else if (Convert.ToDouble(list[mind]) <= Convert.ToDouble(list[last_index]) * Convert.ToDouble(1 - percent))
                    {
                        CurrPoint = last_index;
                        index_list.Add(CurrPoint);
                        flag = Down;
                        last_index = mind;
                    }
                }
                else if (flag == Down)//arry[Point] 最高点
                {
                    if (Convert.ToDouble(list[mind]) <= Convert.ToDouble(list[last_index]))
                    {
                        last_index = mind;
                    }
                    else if (Convert.ToDouble(list[mind]) >= Convert.ToDouble(list[last_index]) * Convert.ToDouble(1 + percent))
                    {
                        CurrPoint = last_index;
                        index_list.Add(CurrPoint);
                        flag = Up;
                        last_index = mind;
                    }
                }
    
                mind++;
            }
            return index_list;
        }

        //插值计算
        public List<double> zighelper2(List<int> InflectionPoint, IronPython.Runtime.PythonList valueList)
        {
            // Fills in straight-line values between neighbouring turning points, one per index
            // from each point up to but not including the next, then appends the list's last
            // value. With [0, 2, 3] over [10, 11, 12, 11.5] it gives 10, 11, 12, 11.5; equal
            // neighbouring indices add nothing for that pair.
            List<double> newzig = new List<double>();
            for (int i = 0; i < InflectionPoint.Count - 1; i++)
            {
                // 取出两个相邻极点， 并计算差值数
                int index1 = InflectionPoint[i];
                int index2 = InflectionPoint[i + 1];

                double bottom = Convert.ToDouble(valueList[index1]);
                // steps is the change per index between the two points: from 10 at index 0 to 12
                // at index 2 it is 1.
                double steps = (Convert.ToDouble(valueList[index2]) - bottom) / (index2 - index1);
                //这两个极端中间的数据点都取软等分的间距插值
                for (int j = 0; j < (index2 - index1); j++)
                {
                    newzig.Add(bottom + steps * j);
                }
            }
            //当前的最后一个指，用最后归结束时间的值
            newzig.Add(Convert.ToDouble(valueList.Last()));

            return newzig;
        }



        //作为海龟指标
        public double EMA(string name, long param, int CurIndex)
        {

            // EMA over a named series read through Get, with each step stored by InternalSetValue
            // under EMA and name plus param, so close with 12 becomes close12. The previous step
            // comes from that store and reads as 0 when missing, so CurIndex must be visited in
            // increasing order from 0. NaN results are stored as 0. Example with param 3, current
            // 14 and previous 10: 12.
            string param_name = name + param;

            double val = 0;
            if (CurIndex - 1 >= 0)
            {
                val = (2 * this.Get(name, CurIndex) + 
                (param - 1) * InternalGetValue("EMA", param_name, CurIndex - 1)) / ( param + 1);
            }
            else
            {
                val = this.Get(name, CurIndex);
            }
            if(double.IsNaN(val))
                        {
                val = 0;
            }

            InternalSetValue("EMA", param_name, CurIndex, val);
            return val;
        }      //作为海龟指标

        public double MA(string data_name, long ma_param, int CurIndex)
        {
            // Same average as the list MA, but values come from Get and the window needs CurIndex
            // + 1 >= ma_param.
            if (CurIndex + 1 < ma_param)
                return Double.NaN;

            double total_price = 0.0;
            for (int j = 0; j < ma_param; j++)
            {
                if (CurIndex - j >= 0 && CurIndex - j <= list_field_value.Count)
                {
                    double val = Get(data_name, CurIndex - j);
                    if (Double.IsNaN(val))
                    {
                        return Double.NaN;
                    }
                    else
                    {
                        total_price += val;
                    }
                }

            }
            return total_price / ma_param;
        }
        public double LLV(string data_name, int count, int i)
        {
            // Like the list LLV but reads through Get; once the minimum is NaN no further values
            // are compared, so the result stays NaN. HHV below is the mirror.
            double min = Get(data_name, i);

            int index = 1;

            while (index < count)
            {
                if (i - index >= 0)
                {
                    if (!double.IsNaN( min))
                        min = Math.Min(min, Get(data_name, i - index));
                }
                index++;
            }
            return min;
        }
        public double HHV(string data_name, int count, int i)
        {
            double max = Get(data_name, i);

            int index = 1;

            while (index < count)
            {
                if (i - index >= 0)
                {
                    if (!double.IsNaN(max))
                        max = Math.Max(max, Get(data_name, i - index));
                }

                index++;
            }
            return max;
        }

        //作为插件重写保证能跑
        public void SetName(string name, string extra_name)
        {
            // Writes into the caller's name map given to the constructor; an instance made with
            // the default constructor has no map.
            DicNameToChinese[name] = extra_name;
        }
        /// <summary>
        /// Records scheme, colour and width on the series' output entry and as a fresh LineInfo
        /// with Type curve and IsShow true, which replaces any earlier one for the name; values set
        /// before by SetUnit, SetDemical or SetLineType are lost, so those calls belong after
        /// SetColor. An unrecognised scheme leaves the entry's scheme as it was.
        /// </summary>
        public void SetColor(string name, string Schemes, string color, int wid)
        {

            SeriesListPoint list_point = null;

            if (!DicNameToOutPutValue.TryGetValue(name, out list_point))
            {
                list_point = new SeriesListPoint();
                list_point.name = name;
            }
            list_point.width = wid;

            LineInfo info = new LineInfo() { LineName= name ,IsShow=true,Color=color,ColorSechm=Schemes,Type="curve",demical="",Width= wid};

            if (Schemes == "COLORSTICK")
            {
                list_point.schemes = Color_Schemes.COLORSTICK;
            }
            else if (Schemes == "Custom")
            {
                list_point.schemes = Color_Schemes.Custom;
            }
            else if (Schemes == "KLINE")
            {
                list_point.schemes = Color_Schemes.KLine;
            }
            else if (Schemes == "Palette")
            {
                list_point.schemes = Color_Schemes.Palette;
            }
            else if (Schemes == "VOLSTICK")
            {
                list_point.schemes = Color_Schemes.VOLSTICK;
            }
            else if (Schemes == "VOLSTICK_WIDE")
            {
                list_point.schemes = Color_Schemes.COLORSTICK_Wide;
            }
            else if (Schemes == "Palette_Without_Brush")
            {
                list_point.schemes = Color_Schemes.Palette_Without_Brush;
            }
            else if (Schemes == "Custom_Without_Brush")
            {
                list_point.schemes = Color_Schemes.Custom_Without_Brush;
            }
            if (!string.IsNullOrEmpty(color))
            {

                // Palette schemes take the colour as an index from 0 to 19; anything outside
                // becomes 0 in the LineInfo, non-numeric text makes Convert.ToInt32 throw, and the
                // entry's colour field is left as it was.
                if (Schemes == "Palette" || Schemes == "Palette_Without_Brush")
                {
                    int val = Convert.ToInt32(color);
                    if (val > 19 || val < 0)
                    {
                        color = "0";

                        
                        info.Color = "0";
                    }
                }
                else
                {
                    // Other schemes parse the text as an HTML colour, as DrawDotLine does.
                    System.Drawing.Color new_color = System.Drawing.ColorTranslator.FromHtml(color);

                    list_point.color = System.Windows.Media.Color.FromArgb(new_color.A, new_color.R, new_color.G, new_color.B);
                }
            }

            // IsShow is switched on for the entry on every call.
            list_point.IsShow = true;

            DicNameToOutPutValue[name] = list_point;

            List_Line_info[name] = info;
        }
        public void SetUnit(string name, string type)
        {
            // This applies only once some line info exists; a name not yet present gets its own.
            if (List_Line_info.Count > 0)
            {
                GetOrAddLineInfo(name).UnitType = type;
            }

        }

        /// <summary>
        /// Returns the stored LineInfo for the name, adding one named after the series when absent.
        /// </summary>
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
        /// <summary>
        /// Same rule as SetUnit: nothing happens while no line info exists.
        /// </summary>
        public void SetDemical(string name, string type)
        {
            if(List_Line_info.Count>0)
            {
                GetOrAddLineInfo(name).demical = type;
            }


        }
        //作为插件重写保证能跑
        public void SetLineType(string name, string type)
        {
            // Maps the type text to a LineType, falling back to Curve for anything unknown, and
            // stores the text in the series' LineInfo while keeping its other fields. KLINE and
            // AmericanKLine also replace low and high with the m_minprice and m_maxprice that
            // calc_candle_axis_info derives from them, using the bounds present at the time of the
            // call.
            SeriesListPoint list_point = null;

            if (!DicNameToOutPutValue.TryGetValue(name, out list_point))
            {
                list_point = new SeriesListPoint();
                list_point.name = name;
            }
            if (type == "KLINE")
            {
                list_point.type = LineType.KLine;
                double low = list_point.low;
                double high = list_point.high;

                Sdk.calc_candle_axis_info new_info = new Sdk.calc_candle_axis_info(low, high);

                list_point.low = new_info.m_minprice;
                list_point.high = new_info.m_maxprice;
            }
            else if (type == "9Zhuan")
                list_point.type = LineType.Zhuan9;
            //美国线
            else if (type == "AmericanKLine")
            {
                list_point.type = LineType.AmericanKline;
                double low = list_point.low;
                double high = list_point.high;

                Sdk.calc_candle_axis_info new_info = new Sdk.calc_candle_axis_info(low, high);

                list_point.low = new_info.m_minprice;
                list_point.high = new_info.m_maxprice;
            }
            else if (type == "Column")
                list_point.type = LineType.Column;
            else if (type == "Little_Column")
                list_point.type = LineType.Little_Column;
            //直线
            else if (type == "StraightDot")
                list_point.type = LineType.Straight_Dot_Line;
         
            else if (type == "MACD_Dbl")
                list_point.type = LineType.MACD_Dbl;
            else if (type == "Polygon")//这里写对应插件的参数，所以不用考虑扩展性
                list_point.type = LineType.Polygon;
            else if (type == "Curve_Right")
                list_point.type = LineType.Curve_Right;
            else
                list_point.type = LineType.Curve;



            LineInfo info = null;
            if(!List_Line_info.TryGetValue(name,out info))
            {
                info = new LineInfo();
                info.LineName = name;
            }

            info.Type = type;


            DicNameToOutPutValue[name] = list_point;
            List_Line_info[name] = info;
        }
        public void SetDic(Dictionary<string, SortedDictionary<DateTime, line_with_base_info>> dic)
        {
            // Supplies the DicForMouseMove map that save writes into; the caller keeps the same
            // dictionary and sees every entry save adds.
            this.DicForMouseMove = dic;
        }
        public void SetWidth(string name, int width)
        {

            // Updates the width on both the output entry and its LineInfo, creating either one
            // when absent.
            SeriesListPoint list_point = null;

            if (!DicNameToOutPutValue.TryGetValue(name, out list_point))
            {
                list_point = new SeriesListPoint();
                list_point.name = name;
            }

            list_point.width = width;
            LineInfo info = null;
            if (!List_Line_info.TryGetValue(name, out info))
            {
                info = new LineInfo();
                info.LineName = name;
            }
            info.Width = width;

            DicNameToOutPutValue[name] = list_point;
            List_Line_info[name] = info;
        }
        //将曲线的最大值设为高值，这样显示区域才能兼容
        public void SetMax(string name, double value)
        {
            // Sets only the high bound; a later save or draw with a larger value still raises it,
            // since those only compare and grow, and the low is left alone.
            SeriesListPoint list_point = null;
            if (!DicNameToOutPutValue.TryGetValue(name, out list_point))
            {
                list_point = new SeriesListPoint();
                list_point.name = name;
            }
            
                list_point.high = value;

            DicNameToOutPutValue[name] = list_point;
        }
        public void SetYa(string name, double value, int i)
        {
            return;
        }

    }
}
