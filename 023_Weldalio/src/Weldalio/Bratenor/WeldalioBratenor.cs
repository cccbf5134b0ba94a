/*
 * Builds tab-separated behaviour-log records and passes them to BratenorData's push events. Every
 * public Send method except SendHardwareInfo goes through Concrete. Concrete either stores a
 * BratenorModel in BratenorData.CachedData (the lazy case) or, under one lock, writes the model
 * into the shared static BratenorFields values, joins the full field list in UUID order, sends the
 * line and empties the trade-related fields. PushCacheData later replays cached models through
 * Concrete as non-lazy sends. Hardware info takes its own path: the given values are joined
 * directly, the current Mark value is appended, and the line goes to the hardware push event.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;

namespace Weldalio.Bratenor
{
    /// <summary>
    /// Cbas用于补全前端界面配置接口，用于后台调用，目前包含实盘页面埋点，复盘顶部钻石埋点
    /// 关于cbas本身详情信息概述一句话：用于数据统计服务，服务端提供互动客户端行为日志记录的接口，强化常用业务数据的查询速度，且为行为分析提供基础数据。
    /// </summary>
    public class WeldalioBratenor
    {
        // 交易 
        readonly List<BratenorField> fields = new List<BratenorField>
        {
            BratenorFields.Action_Name,
            BratenorFields.Key_Input,
            BratenorFields.Mouse_Input,
            BratenorFields.Burying_Type,
            BratenorFields.Extra_01,
            BratenorFields.Extra_02,
            BratenorFields.Extra_03,
            BratenorFields.Security_Code,
            BratenorFields.Security_Market,
            BratenorFields.Extra_Fields };

        // 基本信息
        readonly List<BratenorField> fields1 = new List<BratenorField>
        {
            BratenorFields.Op_No,
            BratenorFields.Op_Time,
            BratenorFields.Theme_Type,
            BratenorFields.Is_Delegate,
            BratenorFields.User_ID,
            BratenorFields.Qs_ID,
            BratenorFields.OS_Version,
            BratenorFields.Software_Version,
            BratenorFields.Action_Name,
            BratenorFields.Mouse_Input,
            BratenorFields.Key_Input,
            BratenorFields.Burying_Type,
            BratenorFields.Security_Code,
            BratenorFields.Security_Market,
            BratenorFields.Extra_01,
            BratenorFields.Extra_02,
            BratenorFields.Extra_03,
            BratenorFields.Extra_Fields,
            BratenorFields.Mark
        };
        /// <summary>
        /// 用于构建一个实例对象
        /// </summary>
        public static readonly WeldalioBratenor Current = new WeldalioBratenor();
        /// <summary>
        /// lock
        /// </summary>
        readonly object weldalioBratenorLock = new object();

        /// <summary>
        /// 向Cbas发送硬件信息
        /// </summary>
        /// <param name="fieldvalue"></param>
        public void SendHardwareInfo(params string[] fieldvalue)
        {
            // Values are joined in array order with a tab between them and none after the last
            // one, so ("a","b") gives "a\tb". A null element makes ToString throw.
            var sb = getBuilder(fieldvalue.GetEnumerator(), fieldvalue.Length, "\t");
            // This tab is added even for an empty array. ("a","b") therefore ends as "a\tb\t"
            // followed by the Mark value the shared field holds, which SetBratenorValues sets from
            // each sent model.
            sb.Append('\t');
            sb.Append(BratenorFields.Mark.Value);
            // Only the global IsSendRightNow flag decides whether this hardware line is pushed
            // immediately.
            SendData(sb.ToString(), BratenorData.IsSendRightNow);
        }

        /// <summary>
        /// 用于在点击控件的时候把埋点信息传给后台
        /// </summary>
        /// <param name="keyInput">键盘输入</param>
        /// <param name="mouseInput">鼠标输入</param>
        /// <param name="logmap">附加字段</param>
        /// <param name="isLazy">是否先缓存再发送</param>
        /// <param name="isSendRightNow">是否立即发送</param>
        /// <param name="action_name">埋点路径</param>
        public void SendAction(BratenorKeyInput keyInput, BratenorMouseInput mouseInput, Dictionary<string, string> logmap, bool isLazy, bool isSendRightNow, List<string> action_name)
        {

            // Records of burying type action have their last path separator turned into '.' in
            // SetBratenorValues.
            Concrete(keyInput, mouseInput, BratenorBurying.action, isLazy, isSendRightNow, logmap, action_name);
        }

        /// <summary>
        /// 用于切换弹窗和TAB页等控件展示时的埋点
        /// </summary>
        /// <param name="isLazy"></param>
        /// <param name="isSendRgihtNow"></param>
        /// <param name="action_name"></param>
        public void SendShow(bool isLazy, bool isSendRgihtNow, List<string> action_name)
        {
            // Show records carry the None key and mouse inputs and no extra fields, so
            // Extra_Fields keeps the value Concrete emptied after the previous send.
            Concrete(BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.show, isLazy, isSendRgihtNow, null, action_name);
        }

        /// <summary>
        /// 记录状态相关的埋点
        /// </summary>
        /// <param name="isLazy">是否需要放在本地再发送</param>
        /// <param name="buryingType">记录的状态类型</param>
        /// <param name="paths"></param>
        public void SendStatus(bool isLazy, BratenorBurying buryingType, List<string> paths)
        {
            // Status records never request an immediate send themselves; only the global
            // BratenorData.IsSendRightNow flag can force one.
            Concrete(BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, buryingType, isLazy, false, null, paths);
        }

        /// <summary>
        /// 记录展示相关的埋点
        /// </summary>
        /// <param name="isLazy">是否先缓存再发送</param>
        /// <param name="isSendRightNow">是否立即发送</param>
        /// <param name="action_name">埋点路径</param>
        public void SendDisplay(bool isLazy, bool isSendRightNow, List<string> action_name)
        {
            // Display records differ from show records only in their burying type, which encodes
            // as "dis".
            Concrete(BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.dis, isLazy, isSendRightNow, null, action_name);
        }
        /// <summary>
        /// Flushes whatever BratenorData holds by passing an empty payload with the immediate flag set,
        /// once on the hardware push and once on the action push.
        /// </summary>
        public void PushAll()
        {
            if (BratenorData.IsBratenorEnabled)
            {
                BratenorData.RaisePushHardwareBratenor("", true);
                BratenorData.RaisePushBratenor("", true);
            }
        }

        /// <summary>
        /// 单独增加一个用于处理缓存的接口
        /// </summary>
        public void PushCacheData()
        {
            lock (WeldalioBratenorLock)
            {
                for (int index = 0; index < BratenorData.CachedData.Count; ++index)
                {
                    var cached = BratenorData.CachedData[index];
                    // Each cached model is replayed with isLazy false, so Concrete formats and
                    // sends it instead of adding it back to the cache. isSendRightNow is false, so
                    // only the global flag can make the push immediate. The lock is reentrant, so
                    // Concrete taking the same lock does not block here.
                    Concrete(cached.BratenorKeyInput, cached.BratenorMouseInput, cached.BratenorBurying, false, false, cached.KeyValuePair, cached.Path);
                }
                // Clearing after the loop drops every cached entry; the lock keeps new entries
                // from being added while the loop runs.
                BratenorData.CachedData.Clear();
            }
        }
        /// <summary>
        /// 以防万一，这个属性直接使用
        /// </summary>
        private List<BratenorField> Fields { get => fields; }
        /// <summary>
        /// 完整的埋点字段列表
        /// </summary>
        private List<BratenorField> Fields1 { get => fields1; }
        /// <summary>
        /// 锁类型添加Getter方法
        /// </summary>
        private object WeldalioBratenorLock { get => weldalioBratenorLock; }

        /// <summary>
        /// 添加默认参数false，方法重载规避参数
        /// </summary>
        /// <param name="data"></param>
        private void Send(string data, bool isImmediately = false)
        {
            // Action, show, status and display records go to RaisePushBratenor; hardware lines use
            // the separate event in SendData.
            if (BratenorData.IsBratenorEnabled)
                BratenorData.RaisePushBratenor(data, isImmediately);
        }

        /// <summary>
        /// 拼接埋点的具体数据
        /// </summary>
        /// <param name="keyInput"></param>
        /// <param name="mouseInput"></param>
        /// <param name="buryingType"></param>
        /// <param name="isLazy"></param>
        /// <param name="isSendRightNow"></param>
        /// <param name="keyValuePair"></param>
        /// <param name="paths"></param>
        private void Concrete(BratenorKeyInput keyInput, BratenorMouseInput mouseInput, BratenorBurying buryingType, bool isLazy, bool isSendRightNow, Dictionary<string, string> keyValuePair, List<string> paths)
        {
            // The BratenorFields values are shared static state, so setting, joining and resetting
            // them must stay inside one lock to keep two records from mixing.
            lock (WeldalioBratenorLock)
            {
                // The model is built before the lazy check so the lazy path can store it; UserId
                // is filled only on the non-lazy path below, at send time.
                var model = BratenorModel.InitState(isLazy);
                model.BratenorKeyInput = keyInput;
                model.BratenorMouseInput = mouseInput;
                model.BratenorBurying = buryingType;
                model.Path = paths;
                model.KeyValuePair = keyValuePair;
                // Lazy records leave the shared fields untouched and return before any formatting,
                // so nothing is built until PushCacheData replays them.
                if (isLazy)
                {
                    BratenorData.CachedData.Add(model);
                    return;
                }
                // model.Path is the caller's own list, so for this mark "hf" is inserted into that
                // list and the action name starts with "hf_". For an action, ["a","b"] becomes
                // "hf_a.b".
                if (model.Mark == "hevofuture") model.Path.Insert(0, "hf");
                model.UserId = BratenorData.UserId();
                // The fields must be written before getBuilder runs, because the builder reads
                // only the shared BratenorFields values.
                SetBratenorValues(model);
                // Fields1 lists all 19 fields. getBuilder emits them in UUID order, not list
                // order, giving 19 values and 18 tabs.
                var sb = getBuilder(Fields1);
                // The | operator ORs the global flag and the per-call flag, so either one forces
                // an immediate push. After the send only the ten fields in Fields are emptied;
                // identity fields such as user, time and version keep their values until
                // SetBratenorValues overwrites them.
                Send(sb.ToString(), BratenorData.IsSendRightNow | isSendRightNow);
                // 用于如果是实时发送则清除之前的数据
                foreach (var item in Fields)
                    item.Value = string.Empty;
            }
        }

        /// <summary>
        /// 获取生成Cbas请求参数的StringBuilder
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        private StringBuilder getBuilder(List<BratenorField> fields)
        {
            var stringBuilder = new StringBuilder();
            var count = 0;
            var maxCount = fields.Count;
            // Output order follows each field's UUID, so reordering the list does not change the
            // line. A tab goes after every value except the last: values "x","y","z" give
            // "x\ty\tz".
            foreach (var field in fields.OrderBy(x => x.UUID))
            {
                stringBuilder.Append(field.Value);
                if (count < maxCount - 1) stringBuilder.Append('\t');
                count++;
            }
            return stringBuilder;
        }

        /// <summary>
        /// 直接发送数据
        /// </summary>
        /// <param name="strStatementSql"></param>
        private void SendData(string strStatementSql, bool isImmediately)
        {
            if (BratenorData.IsBratenorEnabled)
                BratenorData.RaisePushHardwareBratenor(strStatementSql, isImmediately);
        }

        /// <summary>
        /// 按分隔符拼接各个值
        /// </summary>
        /// <param name="enumerator"></param>
        /// <param name="maxCount"></param>
        /// <param name="joinChar"></param>
        /// <returns></returns>
        private StringBuilder getBuilder(System.Collections.IEnumerator enumerator, int maxCount, string joinChar)
        {
            var stringBuilder = new StringBuilder();
            var count = 0;
            while (enumerator.MoveNext())
            {
                // maxCount comes from the caller and is not checked against the item count, so the
                // no-trailing-tab rule relies on it matching. SendHardwareInfo passes the array
                // length.
                var field = enumerator.Current.ToString();
                stringBuilder.Append(field);
                if (count < maxCount - 1) stringBuilder.Append(joinChar);
                count++;
            }
            return stringBuilder;
        }

        /// <summary>
        /// 埋点类型对应的字符串
        /// </summary>
        /// <param name="burying"></param>
        /// <returns></returns>
        private string BuryingType(BratenorBurying burying)
        {
            // Only the four base types have strings. Aliases such as Click or PAGE equal action or
            // show and map to "act" or "show". None, NONE and BlackList have no entry and throw
            // KeyNotFoundException.
            Dictionary<BratenorBurying, string> buryingType = new Dictionary<BratenorBurying, string>()
            {
            { BratenorBurying.action ,"act"},
            { BratenorBurying.status ,"sta"},
            { BratenorBurying.show, "show" },
            { BratenorBurying.dis ,"dis"}
            };
            return buryingType[burying];
        }

        /// <summary>
        /// 关于Cbas中表示键盘输入
        /// </summary>
        /// <param name="bratenor_KeyInput"></param>
        /// <returns></returns>
        private string KeyInput(BratenorKeyInput bratenor_KeyInput)
        {
            // Produces "[ctrl,shift,alt,key]": each modifier value goes through Convert.ToInt32
            // and the key value is appended as it is.
            StringBuilder sbKeyInput = new StringBuilder();
            sbKeyInput.Append('[');
            sbKeyInput.Append(Convert.ToInt32(bratenor_KeyInput.Ctrl_press));
            sbKeyInput.Append(',');
            sbKeyInput.Append(Convert.ToInt32(bratenor_KeyInput.Shift_press));
            sbKeyInput.Append(',');
            sbKeyInput.Append(Convert.ToInt32(bratenor_KeyInput.Alt_press));
            sbKeyInput.Append(',');
            sbKeyInput.Append(bratenor_KeyInput.Key_value);
            sbKeyInput.Append(']');
            return sbKeyInput.ToString();
        }

        /// <summary>
        /// 关于Cbas中表示鼠标输入
        /// </summary>
        /// <param name="bratenor_MouseInput"></param>
        /// <returns></returns>
        private string MouseInput(BratenorMouseInput bratenor_MouseInput)
        {
            // Produces "[left,roll,right]". Left: click 1, double click 2, c_roll 3, hover 4,
            // anything else 0. Roll: up 1, down -1, anything else 0. Right: click 1, anything else
            // 0. A double click with no roll gives "[2,0,0]".
            StringBuilder sbMouseInput = new StringBuilder();
            sbMouseInput.Append('[');
            // 左键
            switch (bratenor_MouseInput.Left_value)
            {
                case BratenorUserInput.click: sbMouseInput.Append(1); break;
                case BratenorUserInput.d_click: sbMouseInput.Append(2); break;
                case BratenorUserInput.c_roll: sbMouseInput.Append(3); break;
                case BratenorUserInput.hover: sbMouseInput.Append(4); break;
                default: sbMouseInput.Append(0); break;
            }
            sbMouseInput.Append(',');
            // 滚轮键
            switch (bratenor_MouseInput.Roll_value)
            {
                case BratenorUserInput.up_roll: sbMouseInput.Append(1); break;
                case BratenorUserInput.down_roll: sbMouseInput.Append(-1); break;
                default: sbMouseInput.Append(0); break;
            }
            sbMouseInput.Append(',');
            // 右键
            if (bratenor_MouseInput.Right_value == BratenorUserInput.click) sbMouseInput.Append(1);
            else sbMouseInput.Append(0);
            sbMouseInput.Append(']');
            return sbMouseInput.ToString();
        }

        /// <summary>
        /// 用于设置Cbas埋点请求参数
        /// </summary>
        /// <param name="model"></param>
        private void SetBratenorValues(BratenorModel model)
        {

            // These writes go to static shared fields, which is why callers hold the lock. Op_No
            // and Op_Time use the ToString forms of the model's values.
            BratenorFields.Op_No.Value = model.No.ToString();
            BratenorFields.Op_Time.Value = model.OpTime.ToString();
            BratenorFields.Key_Input.Value = KeyInput(model.BratenorKeyInput);
            BratenorFields.Mouse_Input.Value = MouseInput(model.BratenorMouseInput);
            BratenorFields.Burying_Type.Value = BuryingType(model.BratenorBurying);
            BratenorFields.OS_Version.Value = model.OsVersion;
            // Mark and version are joined with no separator: mark "m" and version "2.1" give
            // "m2.1".
            BratenorFields.Software_Version.Value = $"{model.Mark}{model.SoftWareVersion}";
            BratenorFields.Theme_Type.Value = model.Theme;
            BratenorFields.User_ID.Value = model.UserId;
            BratenorFields.Security_Code.Value = model.Security_Code;
            BratenorFields.Security_Market.Value = model.Security_Market;
            BratenorFields.Qs_ID.Value = model.QsId;
            var action = new StringBuilder();
            // Segments are joined with '_' and the trailing '_' is removed, so ["a","b","c"] gives
            // "a_b_c". For an action with more than one segment the last '_' becomes '.', giving
            // "a_b.c". An empty list makes Remove throw ArgumentOutOfRangeException.
            model.Path.ForEach(x => action.Append(x + "_"));
            action.Remove(action.Length - 1, 1);
            if (model.BratenorBurying == BratenorBurying.action && model.Path.Count > 1)
                action[action.ToString().LastIndexOf('_')] = '.';
            BratenorFields.Action_Name.Value = action.ToString();
            var isfirst = 0;
            // Extra fields become "key:value" pairs joined by commas in dictionary enumeration
            // order, so {a:1, b:2} gives "a:1,b:2". With a null dictionary Extra_Fields keeps its
            // current value, which Concrete empties after each send.
            if (model.KeyValuePair != null)
            {
                var builder = new StringBuilder();
                foreach (var item in model.KeyValuePair)
                {
                    if (isfirst != 0) builder.Append(',');
                    builder.Append(item.Key);
                    builder.Append(':');
                    builder.Append(item.Value);
                    isfirst++;
                }
                BratenorFields.Extra_Fields.Value = builder.ToString();
            }
            // Is_Delegate is sent empty in every record.
            BratenorFields.Is_Delegate.Value = "";
            BratenorFields.Mark.Value = model.Mark;
        }
    }
}
