/*
 * Builds usage-tracking records from UI actions, page views, status values and hardware details,
 * and sends them as text through NewProtocol.DataCenter. The many public Send overloads narrow
 * down to SendAction or the StartTask overloads, which create a model with
 * BratenorModel.InitState, fill it and, under a per-instance lock, either cache it as lazy or hand
 * it to a ToMe subscriber or format it from the static BratenorData fields and pass it to
 * PushWeldalio. Cached lazy records wait in BratenorData.CachedData until PushCacheData refreshes
 * the lazy fields and sends them again at once. PushStatusData and PushNewStatusData poll
 * registered status functions and send one record per yielded value, while hardware details take a
 * separate tab-joined route. After each non-lazy send, the Input_KeyValuePairs values are reset so
 * the next record starts from empty fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections;
using System.Text;
using System.Threading.Tasks;
using System.Linq;

using Weldalio.Sdk.Util;
using Weldalio.Core;
using Weldalio.Core.Auth;
using Weldalio.Core.Auth.V1;
using Weldalio.Sdk.Internals;
using Weldalio.Context;
using Weldalio.Measurablity;
using Weldalio.Bratenor;
using Weldalio.Context.Misc;
using Weldalio.UGC.Service;
using System.Timers;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One tracking record; old-rule sends fill BratenorInputDevice and BratenorUserInput, new-rule
    /// sends fill BratenorKeyInput and BratenorMouseInput instead, and the unused pair stays at its
    /// default.
    /// </summary>
    public class BratenorModel
    {
        public int Id { set; get; }
        public int No { get; set; }
        public long OpTime { get; set; }
        public string Theme { get; set; }
        public bool IsDelegate { get; set; }
        public string UserId { set; get; }
        public string QsId { set; get; }
        public string OsVersion { set; get; }
        public string SoftWareVersion { set; get; }
        public string Mark { get; set; }
        /// <summary>
        /// Extra key-value pairs given by the caller; most send paths in WeldalioBratenor pass null
        /// here.
        /// </summary>
        public Dictionary<string, string> KeyValuePair { get; set; }
        public BratenorInputDevice BratenorInputDevice { get; set; }
        public BratenorUserInput BratenorUserInput { get; set; }
        public BratenorKeyInput BratenorKeyInput { get; set; }
        public BratenorMouseInput BratenorMouseInput { get; set; }
        public BratenorBurying BratenorBurying { get; set; }
        /// <summary>
        /// In old-rule records the page is at index 0 and the non-empty action names follow;
        /// PushCacheData reads Path[0] back as the page and the rest as the actions.
        /// </summary>
        public List<string> Path { get; set; }
        public bool IsPath { get; set; }

        /// <summary>
        /// isLazy is passed to BratenorData.GetOpTime, so lazy records can carry a different timestamp
        /// from records sent at once.
        /// </summary>
        public static BratenorModel InitState(bool isLazy)
        {
            // No and OpTime are fixed when the model is built, so a lazy record keeps the values
            // it got here even though it is sent later.
            return new BratenorModel
            {
                No = BratenorData.GetOpNumber(),
                OpTime = BratenorData.GetOpTime(isLazy),
                IsDelegate = false,
                QsId = Qsid.Current,
                OsVersion = BratenorData.OsVersion,
                SoftWareVersion = BratenorData.SoftwareVersion,
                Mark = BratenorData.Mark,
                Theme = BratenorData.GetThemeType()
            };
        }

        /// <summary>
        /// Every StartTask overload and StartStatTask replace this default with
        /// BratenorData.current_security.
        /// </summary>
        public Security Security { get; set; } = Security.BadSecurity;
        public string Extra1 { get; set; } = string.Empty;
        public string Extra2 { get; set; } = string.Empty;
        public string Extra3 { get; set; } = string.Empty;
    }

    internal static class BratenorExtension
    {
        /// <summary>
        /// Appends each element's ToString and a separator after every element whose index is below
        /// length-1, so length must equal the element count for a clean join: three elements
        /// "a","b","c" with length 3 and "\t" give "a\tb\tc", while length 2 would give "a\tbc". A
        /// null builder starts a new one, which lets SendHardwareInfo call it with null; a null
        /// element throws from ToString.
        /// </summary>
        internal static StringBuilder GetStringStartEndTrim(this StringBuilder str, IEnumerator iterator, int length, string split_char, bool filterActionName = true)
        {
            if (str == null)
            {
                str = new StringBuilder();
            }
           
            // Counts elements already appended, so the separator test sees the index of the
            // element just added.
            int i = 0;
            while(iterator.MoveNext())
            {
                string temp = iterator.Current.ToString();
                str.Append(temp);

                if (i < length-1)
                {
                    str.Append(split_char);
                }
                ++i;
            }

            return str;
        }
    }

    /// <summary>
    /// CBAS相关接口入口
    /// </summary>
    public partial class WeldalioBratenor
    {
        /// <summary>
        /// 后台获取值
        /// </summary>
        public static bool IsSendRightNow { get; set; } = false;

        /// <summary>
        ///模糊显示
        /// </summary>
        public bool is_enable_blur = false;

        /// <summary>
        /// Per instance. Every send through Current shares this lock, so the shared BratenorData fields
        /// filled and cleared for one record do not mix with another.
        /// </summary>
        private object lock_obj = new object();

        /// <summary>
        /// Presets for new-rule sends: no modifier keys and Key.None, used where a record has no
        /// keyboard input.
        /// </summary>
        public static BratenorKeyInput NoneKey { get; } = new BratenorKeyInput { Ctrl_press = false, Shift_press = false, Alt_press = false, Key_value = Key.None };
        /// <summary>
        /// The mouse presets below differ only in Left_value; Roll_value and Right_value are always
        /// none.
        /// </summary>
        public static BratenorMouseInput NoneMouse { get; } = new BratenorMouseInput { Left_value = BratenorUserInput.none, Roll_value = BratenorUserInput.none, Right_value = BratenorUserInput.none };
        public static BratenorMouseInput LeftButtonDown { get; } = new BratenorMouseInput { Left_value = BratenorUserInput.click, Roll_value = BratenorUserInput.none, Right_value = BratenorUserInput.none };
        public static BratenorMouseInput LeftButtonDoubleClick { get; } = new BratenorMouseInput { Left_value = BratenorUserInput.d_click, Roll_value = BratenorUserInput.none, Right_value = BratenorUserInput.none };
        public static BratenorMouseInput LeftButtonDrag { get; } = new BratenorMouseInput { Left_value = BratenorUserInput.c_roll, Roll_value = BratenorUserInput.none, Right_value = BratenorUserInput.none };
        public static BratenorMouseInput MouseHover { get; } = new BratenorMouseInput { Left_value = BratenorUserInput.hover, Roll_value = BratenorUserInput.none, Right_value = BratenorUserInput.none };

        /// <summary>
        /// 全局只读实例
        /// </summary>
        public static readonly WeldalioBratenor Current = new WeldalioBratenor();

        /// <summary>
        /// 发送数据到新协议
        /// </summary>
        public event TransferHandler ToMe;

        /// <summary>
        /// 尝试监听数据埋点的结果
        /// </summary>
        public event MonitorBratenorHandler FromBratenor;

        public static BratenorModel BratenorModel = new BratenorModel();

        /// <summary>
        /// CBAS发送导航栏埋点
        /// </summary>
        /// <param name="tabItem"></param>
        /// <param name="isPush"></param>
        public void BRATENORSendNavigation(object tabItem, bool isPush = true)
        {
            // Anything that is not a TabItem whose Tag is an Info is ignored without sending.
            var item = tabItem as TabItem;
            Info info;

            if (item == null || (info = item.Tag as Info) == null)
                return;

            try
            {
                // Sets level 1 of the current page path to the tab's display name; any exception
                // from SetCurPath is swallowed, so the tab change that calls this is not
                // interrupted.
                BratenorData.SetCurPath(1, info.DisplayName, isPush);
            }
            catch (Exception)
            {
            }
        }

        internal string GeneratePageId(string pageName)
        {
            // The id is the string's hash code, so it is only as stable as string.GetHashCode,
            // which .NET does not promise across processes or runtime versions; a null pageName
            // throws.
            return pageName.GetHashCode().ToString();
        }

        /// <summary>
        /// 发送动态路径
        /// </summary>
        /// <param name="dynamicPageNames"></param>
        public void SendDynamicPathAction(params string[] dynamicPageNames)
        {
            // Keeps the stored path after the home page and appends the dynamic names: a path of
            // "A","B" with dynamic "C" sends page "A" with actions "B","C".
            var currentDynamicPageNames = BratenorData.cur_page_path.Skip(1).Concat(dynamicPageNames);
            //BratenorData.cur_page_path[0]-->主页名称，eg:行情页，记录最初打开tab的主页名称
            SendAction(24578, BratenorData.cur_page_path[0], false, true, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, null, false, false, false, currentDynamicPageNames.ToArray());
        }

        /// <summary>
        /// 发送静态路径
        /// </summary>
        public void SendPathAction()
        {
            //BratenorData.cur_page_path[0]-->主页名称
            var currentStaticPageNames = BratenorData.cur_page_path.Skip(1).ToArray();
            // The page is the current home page itself, so StartTask's current-page check
            // (need_cache_page false) always lets this record through; isPath marks it as a path
            // record.
            SendAction(24578, BratenorData.cur_page_path[0], false, true, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, null, false, false, false, currentStaticPageNames);
        }

        /// <summary>
        /// 发送静态路径延迟
        /// </summary>
        internal void SendPathActionLazy()
        {
            var currentStaticPageNames = BratenorData.cur_page_path.Skip(1).ToArray();
            // Same record as SendPathAction, but is_lazy is true, so it goes to
            // BratenorData.CachedData and is sent only by PushCacheData.
            SendAction(24578, BratenorData.cur_page_path[0], false, true, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, null, false, true, false, currentStaticPageNames);
        }

        /// <summary>
        /// 发送硬件信息
        /// </summary>
        public void SendHardwareInfos()
        {
            // Each hardware value is a "Name=value" string; the resolution string is used as
            // AppHelpers returns it.
            var osversion = $"SystemName=" + SystemInfosHelper.GetWindowsVersionName();
            var cpuVersion = $"CPU=" + SystemInfosHelper.GetCpuName();
            var phymeomry = $"PhysicalMemory=" + SystemInfosHelper.GetTotalPhyMemory();
            var resolution = AppHelpers.GetCurrentResolution();
            var dotNetVersion = $".NetVersion={DotNetEnvHelper.GetDotnetVersion()}";

            var hardWareOld = $"{osversion};{cpuVersion};{phymeomry};{resolution};{dotNetVersion}";
            var hardWareNew = new string[] { osversion, cpuVersion, phymeomry, resolution, dotNetVersion };

            // The array form goes on, one field per element, in the order built above.
            SendHardwareInfo(hardWareNew);

        }

        private void SendHardwareInfo(params string[] fieldvalue)
        {
            // Joins the fields with tabs and then adds a tab and the mark: five fields give
            // "f1\tf2\tf3\tf4\tf5\t" followed by BratenorFields.Mark.Value.
            StringBuilder builder = BratenorExtension.GetStringStartEndTrim(null, fieldvalue.GetEnumerator(), fieldvalue.Length, "\t", false);
            builder.Append("\t");
            builder.Append(BratenorFields.Mark.Value);

            // Whether this goes out right away depends only on the static IsSendRightNow flag.
            PushHarewareWeldalio(builder.ToString(), IsSendRightNow);
        }


        /// <summary>
        /// 发送一次埋点
        /// </summary>
        /// <param name="id"></param>
        /// <param name="mark"></param>
        /// <param name="page"></param>
        /// <param name="op_type"></param>
        /// <param name="input_type"></param>
        /// <param name="action_name"></param>
        public void SendActionOnce(int id, string mark, string page, BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, params string[] action_name)
        {
            // The mark here is a caller's dedupe key, not the model's Mark: a second call with the
            // same mark within five minutes returns without sending.
            if (BratenorData.ShieldingMarkList.Contains(mark))
            {
                return;
            }
            // Goes through SendActionExactPage, so a page other than the current home page or
            // PageNames.GlobalPage sends nothing, yet the mark below is still shielded for five
            // minutes.
            SendActionExactPage(id, page, op_type, input_type, burying_type, action_name);
            BratenorData.ShieldingMarkList.Add(mark);
            // A System.Timers.Timer with AutoReset false fires once on a pool thread, removes the
            // mark so the next call can send again, and disposes itself.
            var timer = new Timer();
            timer.Interval = 300000;//5min
            timer.AutoReset = false;
            timer.Elapsed += (_, __) =>
            {
                BratenorData.ShieldingMarkList.Remove(mark);
                timer.Dispose();
            };
            timer.Start();
        }

        /// <summary>
        /// 根据module key获取module路径
        /// </summary>
        /// <param name="id"></param>
        /// <param name="moduleKey"></param>
        /// <param name="op_type"></param>
        /// <param name="input_type"></param>
        /// <param name="burying_type"></param>
        /// <param name="action_name"></param>
        public void SendActionByModulePath(int id, string moduleKey, BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, params string[] action_name)
        {
            // The module key is resolved to a stored module path, which becomes the page; nothing
            // is sent for a null or empty moduleKey.
            string path = BratenorData.get_module_path(moduleKey);
            if(!String.IsNullOrEmpty(moduleKey))
                SendInnerActionAnywhere(id, path, op_type, input_type, burying_type, action_name);
        }

        /// <summary>
        /// The security grid's form for an action in the given page: the action's names only, a click as the
        /// in-page form of the same shape (Bratenor.InPage) records it.
        /// </summary>
        public void SendActionAnywhere(int id, string page, string[] args)
        {
            // A null args array becomes empty, so the record's path then holds just the page.
            SendActionAnywhere(id, page, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, args ?? new string[0]);
        }

        /// <summary>
        /// The older forms without an id (049's strategy board): the record carries no id (0).
        /// </summary>
        public void SendActionAnywhereKeyvalue(string page, BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, Dictionary<string, string> keyvalue, params string[] action_name)
        {
            SendActionAnywhereKeyvalue(0, page, op_type, input_type, burying_type, keyvalue, action_name);
        }

        public void SendActionAnywhere(string page, BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, params string[] action_name)
        {
            // Overload without an id; the record carries id 0.
            SendActionAnywhere(0, page, op_type, input_type, burying_type, action_name);
        }

        public void SendActionInPage(BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, params string[] action_name)
        {
            // Overload without an id; the record is sent for the current home page with id 0.
            SendActionInPage(0, op_type, input_type, burying_type, action_name);
        }

        /// <summary>
        /// 发送基于当前页面的操作, 可以为任意大层级的页面，页面名称类似“行情页.资金流向图.八档快照.路径”(包括路径)
        /// </summary>
        public void SendActionInPage(int id, BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, params string[] action_name)
        {
            // The page is the current home page, so StartTask's current-page check always passes
            // here.
            SendAction(id, BratenorData.cur_page_path[0], false, false, op_type, input_type, burying_type, null, false, false, false, action_name);
        }

        /// <summary>
        /// 发送基于目标页面的操作，页面名称类似“行情页.沪深A股.资金流向图.八档快照.路径”(包括路径)
        /// </summary>
        public void SendActionExactPage(int id, string page, BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, params string[] action_name)
        {
            // need_cache_page is false, so StartTask drops the record unless page equals the
            // current home page or PageNames.GlobalPage.
            SendAction(id, page, false, false, op_type, input_type, burying_type, null, false, false, false, action_name);
        }
        /// <summary>
        /// 直接替换当前的页面名称，页面名称可能为“分析图”等(不包括路径)
        /// </summary>
        public void SendActionAnywhere(int id, string page, BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, params string[] action_name)
        {
            // A page found in PathNodes is replaced by that node's Name; any other name is sent as
            // given, and both routes skip the current-page check.
            if (BratenorData.PathNodes.ContainsKey(page))
            {
                SendInnerActionAnywhere(id, BratenorData.PathNodes[page].Name, op_type, input_type, burying_type, action_name);
            }
            else
            {
                SendInnerActionAnywhere(id, page, op_type, input_type, burying_type, action_name);
            }
        }
        public void SendActionAnywhereKeyvalue(int id, string page, BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, Dictionary<string, string> keyvalue, params string[] action_name)
        {
            
            // Joins the pairs as "k1=v1,k2=v2" in the dictionary's enumeration order into the
            // shared Extra_Fields value; an empty dictionary gives an empty string, and a null one
            // throws.
            var sb = new StringBuilder();
            var count = 0;
            foreach (var v in keyvalue)
            {
                if (count != 0)
                    sb.Append(",");
                sb.Append(v.Key);
                sb.Append("=");
                sb.Append(v.Value);
                count++;
            }
            BratenorFields.Extra_Fields.Value = sb.ToString();
            // The caller's op_type, input_type and burying_type are not used: the record always
            // goes out with device none, input extra and burying status.
            SendActionAnywhere (id, page, BratenorInputDevice.none, BratenorUserInput.extra, BratenorBurying.status, action_name);

        }

        private void SendInnerActionAnywhere(int id, string page, BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, params string[] action_name)
        {
            // need_cache_page true means no current-page check; the record is sent at once on the
            // calling thread.
            SendAction(id, page, true, false, op_type, input_type, burying_type, null, false, false, false, action_name);
        }

        /// <summary>
        /// 发送延迟拿到的数据
        /// </summary>
        public void SendActionLazy(int id, string page, BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, params string[] action_name)
        {
            // Lazy, so the record only joins CachedData and waits for PushCacheData.
            SendAction(id, page, true, false, op_type, input_type, burying_type, null, false, true, false, action_name);
        }
        public void SendActionRightNow(int id, string page, BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, params string[] action_name)
        {
            // StartTask's lazy branch does not read is_rightnow, so this record also waits in
            // CachedData; PushCacheData later sends every cached record with is_rightnow true.
            SendAction(id, page, true, false, op_type, input_type, burying_type, null, false, true, true, action_name);
        }

        /// <summary>
        /// 发送缓存下来的行情页操作动作
        /// </summary>
        public static void SendActionByCachedOperations(string moduleKey, Action<BratenorInputDevice, BratenorUserInput> action)
        {
            // TryGetValue replaces this list with the stored one, or with null when the key is
            // missing.
            var opPair = new List<Tuple<BratenorInputDevice, BratenorUserInput>>();
            if (BratenorData.ToModuleOpPair.TryGetValue(moduleKey, out opPair))
            {
                foreach (var pair in opPair)
                {
                    // Replays each cached device and input pair in stored order through the
                    // caller's action.
                    action.Invoke(pair.Item1, pair.Item2);
                }
                // The stored list is emptied but its key stays, so a second call for the same
                // module key invokes nothing until new pairs are added; an exception from the
                // action leaves the list uncleared.
                opPair.Clear();
            }
        }

        /// <summary>
        /// 发送单个埋点数据
        /// </summary>
        /// <param name="need_cache_page">页面路径是否需要和当前路径是同一个才发送数据，非缓存的数据为true</param>
        /// <param name="isPath">是否是路径类型的数据</param>
        /// <returns></returns>
        public void SendAction(int id, string page, bool need_cache_page, bool isPath, BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, Dictionary<string, string> keyvaluepair, bool is_async, bool is_lazy, bool is_rightnow, string[] action_name)
        {
            // With is_async the record is built on a pool thread and this returns at once, but
            // every SendAction call in this class passes false.
            if (is_async)
            {
                Task.Run(() => StartTask(id, page, need_cache_page, isPath, op_type, input_type, burying_type, keyvaluepair, is_lazy, action_name, is_rightnow));
            }
            else
            {
                StartTask(id, page, need_cache_page, isPath, op_type, input_type, burying_type, keyvaluepair, is_lazy, action_name, is_rightnow);
            }
        }

        /// <summary>
        /// 发送单个埋点数据(推荐使用此方式)
        /// </summary>
        public void SendActionNew(int id, BratenorKeyInput keyInput, BratenorMouseInput mouseInput, params string[] action_name)
        {
            // New-rule action record: not a path record, not lazy and not sent right away unless
            // IsSendRightNow is set.
            StartTask(id, false, keyInput, mouseInput, BratenorBurying.action, null, false, false, action_name);
        }

        internal void SendActionWithLogmap(int id, BratenorKeyInput keyInput, BratenorMouseInput mouseInput, Dictionary<string, string> logmap, params string[] action_name)
        {
            // Same as SendActionNew, but the logmap becomes the model's KeyValuePair.
            StartTask(id, false, keyInput, mouseInput, BratenorBurying.action, logmap, false, false, action_name);
        }

        /// <summary>
        /// 发送页面显示埋点数据(推荐使用此方式)
        /// </summary>
        public void SendShow(int id, params string[] action_name)
        {
            // Page-show record with no key or mouse input.
            StartTask(id, false, NoneKey, NoneMouse, BratenorBurying.show, null, false, false, action_name);
        }
        /// <summary>
        /// 发送统计带logmap的埋点数据
        /// </summary>
        public void SendStatWithLogmap(int id, BratenorKeyInput keyInput, BratenorMouseInput mouseInput, Dictionary<string, string> logmap, params string[] action_name)
        {
            // StartStatTask adds no mark prefix to the path and is never lazy.
            StartStatTask(id, keyInput, mouseInput, logmap, action_name);
        }
        /// <summary>
        /// 发送页面统计显示埋点数据
        /// </summary>
        public void SendStatShow(int id, params string[] action_name)
        {
            StartStatTask(id, NoneKey, NoneMouse, null, action_name);
        }

        private void StartTask(int id, string page, bool need_cache_page, bool isPath, BratenorInputDevice op_type, BratenorUserInput input_type, BratenorBurying burying_type, Dictionary<string, string> keyValuePair, bool is_lazy, string[] action_name, bool is_rightnow = false)
        {
            // Only records with need_cache_page false are checked: with cur_page_path[0] "A", page
            // "B" is dropped, while page "A" or PageNames.GlobalPage is sent; need_cache_page true
            // sends page "B" too.
            if (!need_cache_page && !page.Equals(BratenorData.cur_page_path[0]) && !page.Equals(PageNames.GlobalPage))
                return;

            var model = BratenorModel.InitState(is_lazy);
            model.Id = id;
            model.BratenorInputDevice = op_type;
            model.BratenorUserInput = input_type;
            model.BratenorBurying = burying_type;
            model.Security = BratenorData.current_security;

            // Null and empty names are dropped before the page goes in front: page "P" with
            // actions "x","","y" gives the path "P","x","y".
            model.Path = new List<string>(action_name.Where(x => !String.IsNullOrEmpty(x)));
            model.Path.Insert(0, page);
            model.KeyValuePair = keyValuePair;
            model.IsPath = isPath;
            // The lock keeps the fill, send and clear of the shared BratenorData fields for one
            // record from mixing with another record sent through the same instance.
            lock(lock_obj)
            {
                // Every record is pushed to BratenorData, lazy or not, before it is cached or sent.
                BratenorData.PushModel(model);

                // A lazy record is only cached; is_rightnow is not read and the input fields are
                // not reset.
                if (is_lazy)
                {
                    BratenorData.CachedData.Add(model);
                }
                else
                {
                    BratenorData.DealWithLazyFields(model);

                    // A ToMe subscriber takes the model instead of the built text; PushWeldalio and
                    // FromBratenor are then skipped.
                    if (ToMe != null)
                    {
                        ToMe(model);
                    }
                    else
                    {
                        // Old-rule text: the model is copied into the static fields and formatted
                        // in the All_Ordered_KeyValuePairs order.
                        BratenorData.ConvertToStatic(model);
                        StringBuilder builder = BratenorData.Get_Data(BratenorData.All_Ordered_KeyValuePairs);
                        // The record goes out right away if either the global IsSendRightNow flag
                        // or this call's is_rightnow is set.
                        PushWeldalio(id, builder.ToString(), IsSendRightNow || is_rightnow);
                    }

                    // Resetting the input fields here, inside the lock and after sending, stops
                    // one record's input values from leaking into the next.
                    foreach (var fields in BratenorData.Input_KeyValuePairs)
                        fields.Value = string.Empty;
                }
            }
        }

        /// <summary>
        /// New-rule record: there is no page and no current-page check, and the path starts with a
        /// prefix chosen from the mark; every caller in this class passes is_lazy false.
        /// </summary>
        private void StartTask(int id, bool isPath, BratenorKeyInput keyInput, BratenorMouseInput mouseInput, BratenorBurying burying_type, Dictionary<string, string> keyValuePair, bool is_lazy, bool is_rightnow, params string[] action_name)
        {
            var model = BratenorModel.InitState(is_lazy);
            model.Id = id;
            model.BratenorKeyInput = keyInput;
            model.BratenorMouseInput = mouseInput;
            model.BratenorBurying = burying_type;
            model.Security = BratenorData.current_security;

            // Null and empty action names are dropped before the mark prefix is put in front.
            model.Path = new List<string>(action_name.Where(x => !String.IsNullOrEmpty(x)));
            // The first path item depends on the mark: "h" for "weldalio", "hf" for "hevofuture",
            // and none for any other mark.
            if(model.Mark == "weldalio")
            {
                model.Path.Insert(0, "h");
            }else if(model.Mark == "hevofuture")
            {
                model.Path.Insert(0, "hf");
            }
            model.KeyValuePair = keyValuePair;
            model.IsPath = isPath;
            lock (lock_obj)
            {
                if (is_lazy)
                {
                    // Unlike the old-rule overload, the model is cached before PushModel is
                    // called.
                    BratenorData.CachedData.Add(model);
                    BratenorData.PushModel(model);
                }
                else
                {
                    BratenorData.DealWithLazyFields(model);

                    if (ToMe != null)
                    {
                        ToMe(model);
                    }
                    else
                    {
                        // New-rule text: ConvertToStatic with true and the
                        // All_Ordered_KeyValuePairs_new_rule field order.
                        BratenorData.ConvertToStatic(model, true);
                        StringBuilder builder = BratenorData.Get_Data(BratenorData.All_Ordered_KeyValuePairs_new_rule);
                        PushWeldalio(id, builder.ToString(), IsSendRightNow || is_rightnow);
                    }

                    foreach (var fields in BratenorData.Input_KeyValuePairs)
                        fields.Value = string.Empty;
                }
            }
        }

        /// <summary>
        /// Builds a page-show record like the new-rule StartTask, but with no mark prefix, never
        /// lazy, IsPath false, and sent right away only when IsSendRightNow is set.
        /// </summary>
        private void StartStatTask(int id, BratenorKeyInput keyInput, BratenorMouseInput mouseInput, Dictionary<string, string> keyValuePair, params string[] action_name)
        {
            var model = BratenorModel.InitState(false);
            model.Id = id;
            model.BratenorKeyInput = keyInput;
            model.BratenorMouseInput = mouseInput;
            model.BratenorBurying = BratenorBurying.show;
            model.Security = BratenorData.current_security;

            model.Path = new List<string>(action_name.Where(x => !String.IsNullOrEmpty(x)));
            model.KeyValuePair = keyValuePair;
            model.IsPath = false;
            lock (lock_obj)
            {
                // Runs under the same lock as the StartTask overloads, so stat records and other
                // records do not share half-filled fields.
                BratenorData.DealWithLazyFields(model);

                if (ToMe != null)
                {
                    ToMe(model);
                }
                else
                {
                    BratenorData.ConvertToStatic(model, true);
                    StringBuilder builder = BratenorData.Get_Data(BratenorData.All_Ordered_KeyValuePairs_new_rule);
                    PushWeldalio(id, builder.ToString(), IsSendRightNow);
                }

                foreach (var fields in BratenorData.Input_KeyValuePairs)
                    fields.Value = string.Empty;
            }
        }

        /// <summary>
        /// 主动push未发送的数据
        /// </summary>
        public void PushCacheData()
        {
            // Calls every registered getter first, so cached records are sent with current values
            // for the lazy fields; a getter that throws stops the method before any record is sent
            // or CachedData is cleared.
            foreach (var dic in BratenorData.LaziliyGetFunc)
            {
                dic.Key.Value = dic.Value();
            }

            // Each cached record is sent again as a new old-rule record: Path[0] becomes the page,
            // the rest the actions, with no current-page check, not lazy and right away; StartTask
            // builds a fresh model, so No and OpTime come from that new InitState call.
            foreach (var model in BratenorData.CachedData)
            {
                var the_model = BratenorData.DealWithLazyFields(model);
                var page_and_paths = the_model.Path.Skip(1).ToList();
                SendAction(model.Id, model.Path[0], true, false, the_model.BratenorInputDevice, the_model.BratenorUserInput, the_model.BratenorBurying, the_model.KeyValuePair, false, false, true, page_and_paths.ToArray());
            }
            // Cleared only after every cached record has been sent.
            BratenorData.CachedData.Clear();
        }

        public void PushStatusData()
        {
            // The level-2 flag is read once and used for every status value in this call.
            var has_level2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
            // Each registered function yields values; i counts them from 1 per function for
            // statusNameFormat, so format "W{0}" names the values "W1","W2", while without a
            // format every value uses statusName.
            foreach (var pair in BratenorData.Get_Page_Status_Func)
            {
                var func_result = pair.func();
                int i = 1;
                while (func_result.MoveNext())
                {
                    var element = func_result.Current.ToString();
                    string statusNameValue = !string.IsNullOrEmpty(pair.statusNameFormat) ? string.Format(pair.statusNameFormat, i) : pair.statusName;
                    // Key-value entries put "key=element" into Extra_Fields and send the status
                    // name alone as the path.
                    if (pair.send_as_keyvalue)
                    {
                        StringBuilder builder = new StringBuilder();
                        builder.Append(pair.key);
                        builder.Append("=");
                        builder.Append(element);
                        BratenorFields.Extra_Fields.Value = builder.ToString();
                        SendActionAnywhere(24592, pair.page, BratenorInputDevice.none, BratenorUserInput.extra, BratenorBurying.status,  new string[] { statusNameValue });
                    }
                    else
                    {
                        // A value of "-1" sends nothing; other values are sent with the value
                        // first and the status name after it.
                        if (element != "-1")
                        {
                            //MF多数函数会用到多次,这里只能特殊处理一下成交明细
                            if (has_level2 && pair.statusName == "盘口状态")
                                element = element.Insert(0, "逐笔-");
                            SendActionAnywhere(24592, pair.page, BratenorInputDevice.none, BratenorUserInput.extra, BratenorBurying.status, new string[] { element, statusNameValue });
                        }
                    }
                    ++i;
                }
            }
        }

        /// <summary>
        /// New-rule status push: the registered status functions under id 24592, then with level 2
        /// the trade-detail settings under id 28863, then every stored analysis chart menu choice
        /// under id 28915.
        /// </summary>
        public void PushNewStatusData()
        {
            var has_level2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
            foreach (var pair in BratenorData.GetPageStatusFuncNewRules)
            {
                var func_result = pair.func();
                int i = 1;
                while (func_result.MoveNext())
                {
                    var element = func_result.Current.ToString();
                    if (pair.send_as_keyvalue)
                    {
                        StringBuilder builder = new StringBuilder();
                        builder.Append(pair.key);
                        builder.Append("=");
                        builder.Append(element);
                        BratenorFields.Extra_Fields.Value = builder.ToString();
                        // The path is just the status name list; the value goes only into
                        // Extra_Fields.
                        StartTask(24592, true, NoneKey, NoneMouse, BratenorBurying.status, null, false, false, pair.statusNameList.ToArray());
                    }
                    else
                    {
                        if (element != "-1")
                        {
                            //MF多数函数会用到多次,这里只能特殊处理一下成交明细
                            if (has_level2 && pair.statusName == "盘口状态")
                                element = element.Insert(0, "逐笔-");

                            // Copies the list so the registered statusNameList is not changed,
                            // then appends the value as the last path item: "A","B" with value "x"
                            // gives "A","B","x".
                            var temp = pair.statusNameList.ToList();
                            temp.Add(element);
                            StartTask(24592, true, NoneKey, NoneMouse, BratenorBurying.status, null, false, false, temp.ToArray());
                        }
                    }
                    ++i;
                }
            }

            if (has_level2)
            {
                // One record per stored show-money flag; the bool picks one of the two state
                // labels.
                foreach (var status in BratenorData.TRADEDETAIL_SHOWMONEY)
                {
                    StartTask(28863, true, NoneKey, NoneMouse, BratenorBurying.status, null, false, false, "组件库", "逐笔成交", "买卖盘显示金额", status.Value ? "选中" : "未选中");
                }

                // Reads the stored setting and treats a missing one as false.
                var linkageState = personal_center.instance.GetBoolValue("super_trade/super_trade", false)
                    ? "选中"
                    : "未选中";
                StartTask(28863, true, NoneKey, NoneMouse, BratenorBurying.status, null, false, false, "组件库", "逐笔成交", "超级资金", "代码联动", linkageState);

                var autoRefreshState = personal_center.instance.GetBoolValue("super_trade/auto_refresh", false) ? "选中" : "未选中";
                StartTask(28863, true, NoneKey, NoneMouse, BratenorBurying.status, null, false, false, "组件库", "逐笔成交", "超级资金", "自动刷新", autoRefreshState);
            }

            // One record per plugin entry stored by UpdateAnalysisMenuType, carrying that plugin's
            // menu text as the last path item.
            foreach (var status in _analysisChartMenuType)
            {
                StartTask(28915, true, NoneKey, NoneMouse, BratenorBurying.status, null, false, false, "自选", "分析图", "显示内容", status.Value);
            }
        }

        /// <summary>
        /// Being async void, the caller returns once the push starts awaiting and can neither wait
        /// for it nor catch its exceptions.
        /// </summary>
        private async void PushWeldalio(int id, string value, bool is_right_now = false)
        {
            // FromBratenor sees every record, even when sending is turned off by config or
            // BratenorEnabled. Actions pass 1507 and hardware 1508, so a listener can tell them apart.
            FromBratenor?.Invoke(id, 1507, value);
            // The config switch is checked on every record, so turning it on stops sending without
            // stopping FromBratenor.
            if (Helpers.GetSpecialConfig(Functions.Disable_Send_Weldalio_Bratenor_Action, false))
            {
                return;
            }
            if (NewProtocol.DataCenter.BratenorEnabled)
                await NewProtocol.DataCenter.PushBratenor(value, is_right_now);
        }

        private async void PushHarewareWeldalio(string value,  bool is_right_now)
        {
            // Hardware records always report the fixed id 0x6001 to listeners.
            FromBratenor?.Invoke(0x6001, 1508, value);

            if (Helpers.GetSpecialConfig(Functions.Disable_Send_Weldalio_Bratenor_Action, false))
            {
                return;
            }
            if (NewProtocol.DataCenter.BratenorEnabled)
                await NewProtocol.DataCenter.PushHardwareBratenor(value, is_right_now);
        }
        /// <summary>
        /// 填写之前收集好的Cbas数据
        /// </summary>
        public async void PushAll()
        {
            if (Helpers.GetSpecialConfig(Functions.Disable_Send_Weldalio_Bratenor_Action, false))
            {
                return;
            }
            if (NewProtocol.DataCenter.BratenorEnabled)
            {
                await NewProtocol.DataCenter.PushBratenor("", true);
                await NewProtocol.DataCenter.PushHardwareBratenor("", true);
            }
        }

        /// <summary>
        /// 分析图菜单埋点
        /// </summary>
        /// <param name="pluginGuid"></param>
        /// <param name="bratenorContent"></param>
        public static void UpdateAnalysisMenuType(string pluginGuid, string bratenorContent)
        {
            // Null or empty input is ignored; a second call for the same plugin replaces its
            // earlier menu text.
            if (string.IsNullOrEmpty(pluginGuid) || string.IsNullOrEmpty(bratenorContent))
            {
                return;
            }
            _analysisChartMenuType[pluginGuid] = bratenorContent;
        }

        public static void RemoveAnalysisMenuType(string pluginGuid)
        {
            if (string.IsNullOrEmpty(pluginGuid))
            {
                return;
            }
            // Removing a plugin that has no entry does nothing.
            _analysisChartMenuType.Remove(pluginGuid);
        }

        /// <summary>
        /// Static, so all instances share it; keyed by plugin guid with the menu text
        /// PushNewStatusData sends.
        /// </summary>
        private static Dictionary<string, string> _analysisChartMenuType = new Dictionary<string, string>();
    }
}
