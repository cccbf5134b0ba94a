/*
 * Reports user actions to the BratenorService as query-string records and tracks which page the
 * user is on. The SendAction overloads feed SendActionImpl. It stamps each record with server
 * time, the per-process xi value, an increasing action rank and the flattened current path, then
 * appends only the optional fields that are set. PushC10 forwards the result only while the
 * service reports itself enabled. SetCurrentPath edits m_cur_path, a chain of "level:name;"
 * segments, and calls SendPathChange. That method stores the flattened path for later records and,
 * once is_start_send_bratenor is set, may emit a page.show action. All of this runs through the
 * single Current instance.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public class Bratenor
    {
        /// <summary>
        /// Sent as xi; the private constructor sets it to a value from 0 to 99, and within this
        /// class it runs only to create Current.
        /// </summary>
        private static int m_xid = 0;
        /// <summary>
        /// Sent as ar; get_next_action_rank advances it before each record, so the first record
        /// carries 1.
        /// </summary>
        private static int m_action_rank = 0;
        public static readonly Bratenor Current = new Bratenor();
        public bool is_enable_blur;
        private bool _is_enable_bratenor;
        /// <summary>
        /// Segments have the form "level:name;", in level order; level 1 starts the string without
        /// a leading semicolon, which SetCurrentPath and FindParam rely on.
        /// </summary>
        private string m_cur_path = "1:自选股;";
        /// <summary>
        /// Flattened copy of m_cur_path sent as ap; it stays empty until SendPathChange first runs.
        /// </summary>
        private string m_send_path = string.Empty;
        /// <summary>
        /// Gates only the page.show record in SendPathChange; SendAction calls made directly are
        /// not affected.
        /// </summary>
        public bool is_start_send_bratenor = false;
        public Dictionary<string, string> dic_page_to_name = new Dictionary<string, string>();

        /// <summary>
        /// Several names are aliases sharing one value (Pointer, click, HuaCode, right_tool_bar,
        /// none), so SendActionImpl reports them exactly like the value they alias.
        /// </summary>
        public enum input_mode_type
        {
            DEFAULT = 0,
            BUTTON_CLICK = 16,
            KEYBOARD = 32,
            MOUSE_L_CLICK = 48,
            MOUSE_R_CLICK = 49,
            MOUSE_DBCLICK = 50,
            MOUSE_WHEEL_UP = 51,
            MOUSE_WHEEL_DOWN = 52,
            MOUSE_MOVE_ON = 53,
            L_MENU_CLICK = 64,
            R_MENU_CLICK = 65,
            secondary_menu_option = 66,
            二次输入 = 67,
            直接输入 = 68,
            input_mode_type_ask = 69,
            // 079's bid/ask board's name for its flash-trade click (a left mouse click).
            Pointer = MOUSE_L_CLICK,
            // 015's watch assistant opening the mini window.
            action_mini_app_watch_assist = 70,
            // 070's super-funds windows: their share click is a button click, none no input mode; the calculation, started by the button or the Enter key.
            click = BUTTON_CLICK,
            HuaCode = BUTTON_CLICK,
            none = DEFAULT,
            // 070's transaction-details title opening the super-funds window from its tool-bar button (a button click).
            right_tool_bar = BUTTON_CLICK,
            both_have = 71,
        }
        private Bratenor()
        {
            m_xid = new Random((int)DateTime.Now.Ticks / 10000).Next(100);
        }
        
        /// <summary>
        /// Wraps before reaching 1000000: from 999999 the counter becomes 1000000, is reset, and 0
        /// is returned.
        /// </summary>
        private int get_next_action_rank()
        {
            m_action_rank++;
            if(m_action_rank >= 1000000)
            {
                m_action_rank = 0;
            }
            return m_action_rank;
        }
        /*
上报的参数：
pm :市场
ps:代号
lt：list time 客户端列表时间
ac：action 动作
ls:list_order
im：input_mode 输入模式
mi：mode_instr 输入模式的补充说明，如右键还是左键之类
tt：to_type 跳转到类型，如资讯到个股， 
tc：to_code 跳转到代码
rt:remark_type 备注类型
rc:remark_code 备注代码
xi：每次客户端启动不变，用于区分一次usesession的动作
ar：action_rank一次xi内客户端action的顺序
*/
        
        public void PushC10(string value, bool rightnow)
        {
            // Re-reads the enabled state on every call, and PushAll reuses this cached flag.
            _is_enable_bratenor = DataService.Current.FindService<Weldalio.Core.BratenorService>().IsEnabled();
            if (_is_enable_bratenor)
            {
                DataService.Current.FindService<Weldalio.Core.BratenorService>().PushC10(value, rightnow);            
            }
        }
        public void PushAll()
        {
            // PushAll does nothing until some PushC10 call has found the service enabled.
            if (_is_enable_bratenor)
            {
                DataService.Current.FindService<Weldalio.Core.BratenorService>().PushC10("", true);
            }
        }
        public void SendAction(string market, string code, string action, input_mode_type input_mode, string to_type)
        {
            // Empty strings and a list_order of -1 make SendActionImpl leave out the mi, tc, ls,
            // rt and rc fields.
            SendActionImpl(market, code, action, input_mode, "", to_type, "", -1, "", "");
        }

        public void SendAction(string market, string code, string action, input_mode_type input_mode, string mode_instr, string to_type, string to_code)
        {
            SendActionImpl(market, code, action, input_mode, mode_instr, to_type, to_code, -1, "", "");
        }

        public void SendActionImpl(string market, string code, string action, input_mode_type input_mode, string mode_instr, string to_type, string to_code, int list_order, string remark_type, string remark_code)
        {
            long bratenorTicks = DataService.Current.FindService<Weldalio.Core.BratenorService>().GetServerTime();
            string sim = "";
            // Mouse, menu and hover modes overwrite any mode_instr the caller passed with fixed
            // text, so a caller's mode_instr survives only for the other modes.
            switch (input_mode)
            {
                case input_mode_type.BUTTON_CLICK:
                    sim = "1";
                    break;
                case input_mode_type.KEYBOARD:
                    sim = "2";
                    break;
                case input_mode_type.MOUSE_L_CLICK:
                    sim = "3";
                    mode_instr = "左键单击";
                    break;
                case input_mode_type.MOUSE_R_CLICK:
                    sim = "3";
                    mode_instr = "右键单击";
                    break;
                case input_mode_type.MOUSE_DBCLICK:
                    sim = "3";
                    mode_instr = "双击";
                    break;
                case input_mode_type.MOUSE_WHEEL_UP:
                    sim = "3";
                    mode_instr = "滚轮向上";
                    break;
                case input_mode_type.MOUSE_WHEEL_DOWN:
                    sim = "3";
                    mode_instr = "滚轮向下";
                    break;
                case input_mode_type.L_MENU_CLICK:
                    sim = "4";
                    mode_instr = "左键单击";
                    break;
                case input_mode_type.R_MENU_CLICK:
                    sim = "4";
                    mode_instr = "右键单击";
                    break;
                case input_mode_type.MOUSE_MOVE_ON:
                    sim = "4";
                    mode_instr = "鼠标悬停";
                    break;
                // Covers DEFAULT and values 66 to 71, so those are reported as im=0.
                default:
                    sim = "0";
                    break;
            }

            DateTime dt = DateTime.Now;
            string list_time = string.Empty;
            list_time = dt.ToString("yyyyMMddHHmm");
            string url_param = string.Empty;
            string single_param = string.Empty;
            // Fixed fields come first in this order; values are inserted as they are, and ap
            // carries whatever path SendPathChange stored last.
            url_param = string.Format("cv=1&ui={0}&st={1}&xi={2}&ar={3}&ap={4}&hv={5}",
                DataService.Current.auth_info.UserID, bratenorTicks,
                m_xid, get_next_action_rank(),
                m_send_path,
                Weldalio.Sdk.Misc.application.get_version());

            // Each optional field is appended only when set, in the order ps, pm, rt, rc, ac, ls,
            // im, mi, tt, tc, lt.
            if (!string.IsNullOrEmpty(code))
            {
                single_param = string.Format("&ps={0}", code);
                url_param += single_param;
            }
            if (!string.IsNullOrEmpty(market))
            {
                single_param = string.Format("&pm={0}", market);
                url_param += single_param;
            }
            if (!string.IsNullOrEmpty(remark_type))
            {
                single_param = string.Format("&rt={0}", remark_type);
                url_param += single_param;
            }
            if (!string.IsNullOrEmpty(remark_code))
            {
                single_param = string.Format("&rc={0}", remark_code);
                url_param += single_param;
            }
            if (!string.IsNullOrEmpty(action))
            {
                single_param = string.Format("&ac={0}", action);
                url_param += single_param;
            }
            // Negative positions are omitted, so both public overloads, which pass -1, never send
            // ls.
            if (list_order >= 0)
            {
                single_param = string.Format("&ls={0}", list_order);
                url_param += single_param;
            }
            // sim is set in every switch branch, so im is present in every record.
            if (!string.IsNullOrEmpty(sim))
            {
                single_param = string.Format("&im={0}", sim);
                url_param += single_param;
            }
            if (!string.IsNullOrEmpty(mode_instr))
            {
                single_param = string.Format("&mi={0}", mode_instr);
                url_param += single_param;
            }
            if (!string.IsNullOrEmpty(to_type))
            {
                single_param = string.Format("&tt={0}", to_type);
                url_param += single_param;
            }
            if (!string.IsNullOrEmpty(to_code))
            {
                single_param = string.Format("&tc={0}", to_code);
                url_param += single_param;
            }
            // list_time is always a 12-digit minute stamp, so lt closes every record.
            if (!string.IsNullOrEmpty(list_time))
            {
                single_param = string.Format("&lt={0}", list_time);
                url_param += single_param;
            }
            // The record is dropped if PushC10 finds the service disabled.
            PushC10(url_param, Weldalio.Bratenor.BratenorData.IsSendRightNow);
        }
        public void SendActionWithTimeLimit(string market, string code, string action,
            input_mode_type input_mode, string mode_instr,  int time)
        {
        }

        /// <summary>
        /// Level 1 replaces the whole path, while deeper levels keep their ancestors and drop any
        /// deeper segments. Tracing "1:A;2:B;3:C;" with (2,"D") gives "1:A;2:D;". Exceptions are
        /// caught and ignored.
        /// </summary>
        public void SetCurrentPath(int cur_index, string name)
        {
            try
            {
                if (string.IsNullOrEmpty(name))
                {
                    return;
                }
                if (cur_index == 1)
                {
                    string temp = string.Format("1:{0};", name);
                    // Re-selecting the current level-1 page returns early and keeps the deeper
                    // segments.
                    if (m_cur_path.IndexOf(temp) == 0)
                        return;
                    m_cur_path = temp;
                    // Only these two level-1 names trigger page.show; other names still reset the
                    // path.
                    if (name == "个股" || name == "交易")
                    {
                        SendPathChange(m_cur_path, true);
                    }
                    else
                    {
                        SendPathChange(m_cur_path, false);
                    }
                }
                else
                {
                    string temp = string.Format(";{0}:{1};", cur_index, name);
                    // An identical segment anywhere in the path ends the call with no change and
                    // no record.
                    if (m_cur_path.IndexOf(temp) >= 0)
                        return;
                    int pos_start = -1;
                    int pos_end = -1;
                    // For the example path, FindParam finds ";2:" at index 3, so first is
                    // Substring(0, 4) = "1:A;".
                    if (FindParam(ref cur_index, ref pos_start, ref pos_end))
                    {
                        string first = m_cur_path.Substring(0, pos_start + 1);
                        string third = string.Format("{0}:{1};",
                                        cur_index, name);


                        m_cur_path = first + third;
                    }

                    else
                    {
                        /*一层层找到第一个父节点的末尾;*/
                        int pos = 0;
                        // Without a same-level segment, the loop keeps everything up to the
                        // (cur_index-1)th semicolon: from "1:A;" with level 2, pos is 4.
                        for (int index = 1; index < cur_index; ++index)
                        {
                            pos = m_cur_path.IndexOf(";", pos) + 1;
                        }
                        m_cur_path = m_cur_path.Substring(0, pos);
                        string newSegment = string.Format("{0}:{1};", cur_index, name);
                        m_cur_path += newSegment;
                    }

                    if (cur_index == 2)
                    {
                        // IndexOf is a substring test, so "选股" also matches any path containing
                        // "自选股".
                        if (m_cur_path.IndexOf("自选股") >= 0 || m_cur_path.IndexOf("选股") >= 0 || m_cur_path.IndexOf("资讯") >= 0 || m_cur_path.IndexOf("同花顺基金") >= 0 || m_cur_path.IndexOf("沪深港通")>=0)
                        {
                            SendPathChange(m_cur_path, true);
                        }
                    }
                    // Level 3 changes always go to SendPathChange with is_send true; level 4 and
                    // deeper update the path but send nothing.
                    if (cur_index == 3)
                    {
                        SendPathChange(m_cur_path, true);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// cur_index不允许为1.从1开始计数.
        /// </summary>
        /// <param name="cur_index"></param>
        /// <param name="pos_start"></param>
        /// <param name="pos_end"></param>
        /// <returns></returns>
        private bool FindParam(ref int cur_index, ref int pos_start, ref int pos_end)
        {
            // Level 1 has no leading semicolon to match, so it is rejected here.
            if (cur_index <= 1)
            {
                return false;
            }
            // Matching ";n:" ties the search to a segment boundary, and pos_end is set to the
            // semicolon that closes that segment.
            string temp = string.Format(";{0}:",cur_index);
            int temp_start = m_cur_path.IndexOf(temp);
            if (temp_start >= 0)
            {
                pos_start = temp_start;
                int temp_end = m_cur_path.IndexOf(":", temp_start+1);
                if (temp_end >= 0)
                {
                    int temp_end2 = m_cur_path.IndexOf(";", temp_end+1);
                    if (temp_end2 >= 0)
                    {
                        pos_end = temp_end2;
                        return true;
                    }
                }
            }
            //如果没有找到,向上推索引去找.
            if (cur_index <= 2)
                return false;
            // The parent search may write pos_start and pos_end through ref, but false is returned
            // here anyway, so SetCurrentPath takes its separator-counting branch.
            int parrent_index = cur_index - 1;
            this.FindParam(ref parrent_index, ref pos_start, ref pos_end);
            return false;
        }

        /// <summary>
        /// Flattens the path: "1:A;2:B;3:C;" becomes "A:B:C". Only the "1:" to "3:" prefixes are
        /// rewritten, so a level-4 segment would leave "C4:D".
        /// </summary>
        private void SendPathChange(string path, bool is_send)
        {
            //去掉层级的前缀，去掉分号
            for (int i = 1; i <= 3; i++)
            {
                string temp = string.Format("{0}:", i);
                if (i != 1)
                {
                    path = path.Replace(temp, ":");
                }
                else
                {
                    path = path.Replace(temp, "");
                }
                path = path.Replace(";", "");
            }
            // Stored even when sending is off, so later SendAction records still carry the latest
            // path.
            m_send_path = path;            
            if (!is_start_send_bratenor)
            {
                return;
            }
            if (is_send)
            {
                // Sent with DEFAULT, so the record carries im=0 and an empty market, code and
                // to_type.
                this.SendAction("", "", "page.show", input_mode_type.DEFAULT, "");
            }
        }



    }
}
