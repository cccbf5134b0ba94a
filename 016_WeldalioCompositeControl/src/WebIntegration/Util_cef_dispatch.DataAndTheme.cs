/*
 * Exposes methods on a CEF dispatch object that turn data from the page into stored settings and
 * theme changes. Most methods serialise the incoming argument with Newtonsoft, parse it back as a
 * JObject, copy recognised keys into ParameterBag and then save. getKLineInfo instead reads a
 * fixed k_line_info object with System.Text.Json and stores user-level chart settings. The
 * appTheme methods forward to ThemeMgr. setData also refreshes the app-wide theme_main_color
 * resource when a theme colour arrives.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Weldalio.UI.Theming;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using CefSharp;
using System.Runtime.CompilerServices;
using static Weldalio.CompositeControl.WebIntegration.ThemeMgr;
using HZLog = Weldalio.Core.Protocols;

namespace Weldalio.CompositeControl.WebIntegration
{
    public partial class Util_cef_dispatch : base_cef_dispatch
    {
        public override bool isAsync => false;

        /// <summary>
        /// Serialising the argument and parsing it back gives a JObject whatever shape the bridge
        /// delivered; a value that does not serialise to a JSON object makes JObject.Parse throw.
        /// Each recognised key is stored as text, unknown keys fall to default and are ignored, and
        /// nothing is saved until the loop ends.
        /// </summary>
        public void setData(object jsion_str)
        {
            string input = Newtonsoft.Json.JsonConvert.SerializeObject(jsion_str);
            JObject jsonObj = JObject.Parse(input);
            // i acts as a flag: it becomes 1 only when theme_color is among the keys, and later
            // decides whether the theme resource is refreshed.
            int i = 0;
            foreach (var member in jsonObj)
            {
                string key = member.Key;
                // ToString gives the plain text of a string token and JSON text for a nested
                // object or array, so every setting reaches ParameterBag as a string.
                string value = member.Value.ToString();
                switch (key)
                {
                    case "theme_color":
                        i = 1;
                        //主题设置
                        ParameterBag.set("theme_color", value);
                        break;
                    case "hide_voice_call":
                        //设置隐藏语音聊天
                        ParameterBag.set("hide_voice_call", value);
                        break;
                    case "hk_sc_map_title_column":
                        //查看Tab页
                        ParameterBag.set("hk_sc_map_title_column", value);
                        break;
                    case "hk_sc_map_to_web_tab_column":
                        //切换为网页版列表
                        ParameterBag.set("hk_sc_map_to_web_tab_column", value);
                        break;
                    case "planetoid_tab_column":
                        //竞赛Tab
                        ParameterBag.set("planetoid_tab_column", value);
                        break;
                    case "live_tab_column":
                        //直播Tab
                        ParameterBag.set("live_tab_column", value);
                        break;
                    case "hk_sc_map_to_web_on_plat_close":
                        //平台关闭时启动浏览器
                        ParameterBag.set("hk_sc_map_to_web_on_plat_close", value);
                        break;
                    case "price_scale":
                        //价格标尺
                        ParameterBag.set("price_scale", value);
                        break;
                    case "price_value_display":
                        //价格标尺价格显示
                        ParameterBag.set("price_value_display", value);
                        break;
                    case "show_settle_price_line":
                        //结算价线
                        ParameterBag.set("show_settle_price_line", value);
                        break;
                    case "show_open_position_price_line":
                        //持仓线
                        ParameterBag.set("show_open_position_price_line", value);
                        break;
                    case "network_quality":
                        //显示网络质量
                        ParameterBag.set("network_quality", value);
                        break;
                    case "mmp_map_to_system":
                        //兼容屏幕缩放
                        ParameterBag.set("mmp_map_to_system", value);
                        break;
                    case "display_picture_on_chat":
                        //群聊显示图片
                        ParameterBag.set("display_picture_on_chat", value);
                        break;

                    case "st_transparent_chatBox":
                        //透明聊天框
                        ParameterBag.set("st_transparent_chatBox", value);
                        break;
                    case "stag_max_num_on_chat_win":
                        //聊天框最大显示可渲染行数
                        ParameterBag.set("stag_max_num_on_chat_win", value);
                        break;
                    case "unread_full_system_msg":
                        //逐条显示系统消息
                        ParameterBag.set("unread_full_system_msg", value);
                        break;
                    case "display_msg_len_max":
                        //聊天框单行最大限制字符
                        ParameterBag.set("display_msg_len_max", value);
                        break;

                    default:

                        break;
                }
            }
            // One save covers every key written above; for
            // {"theme_color":"#1E90FF","price_scale":"1"} both values are set, saved together, and
            // then the theme branch runs because i is 1.
            ParameterBag.save_setting();
            if (i != 0)
            {
                // The app-wide resource is reassigned only after the save, from
                // ColorsDef.color_theme, so elements that look up theme_main_color as a dynamic
                // resource see the new value.
                var theme_main_color = ColorsDef.color_theme;
                Application.Current.Resources["theme_main_color"] = theme_main_color;
            }
        }

        /// <summary>
        /// Handles only new_win_open_method, written with ParameterBag.set; every other key is
        /// skipped, and an empty object still leads to save_setting.
        /// </summary>
        public void setEnvironment(object jsion_str)
        {
            string input = Newtonsoft.Json.JsonConvert.SerializeObject(jsion_str);
            JObject jsonObj = JObject.Parse(input);
            foreach (var member in jsonObj)
            {
                string key = member.Key;
                string value = member.Value.ToString();
                switch (key)
                {
                    case "new_win_open_method":
                        ParameterBag.set("new_win_open_method", value);
                        break;
                    default:
                        break;
                }
            }
            ParameterBag.save_setting();
        }

        //主题变更
        public void appThemeDark()
        {
            // Each of the three appTheme methods forwards to the matching ThemeMgr method,
            // reachable unqualified through the using static import.
            SetCurrentDarkTheme();
        }

        public void appThemeBlack()
        {
            SetCurrentBlackTheme();
        }

        public void appThemeWhite()
        {
            SetCurrentWhiteTheme();
        }

        public object getAppTheme()
        {
            // Returns ThemeMgr's current theme as an object.
            return ThemeMgr.GetCurrentTheme();
        }

        public object getDefaultColor()
        {
            // Reads the DefaultColor entry from the white theme's colour file, whichever theme is
            // active.
            string default_color = ColorsDef.GetColorByTag(PrimaryStorage.ThemeWhiteColorsPath, "DefaultColor");
            // Substring(1) drops the first character, so a value such as "#FF8800" is returned as
            // "FF8800".
            return default_color.Substring(1);
        }

        public void getKLineInfo(object k_line_info)
        {
            string input = Newtonsoft.Json.JsonConvert.SerializeObject(k_line_info);
            // Uses the same Newtonsoft round-trip as setData, but the text is read with
            // System.Text.Json and must hold a k_line_info object. GetProperty throws
            // KeyNotFoundException for any property read below that is missing, and GetInt32 or
            // GetDouble throw when a value is not a number of that type.
            var jsonObj = System.Text.Json.JsonDocument.Parse(input).RootElement.GetProperty("k_line_info");
            int default_period = jsonObj.GetProperty("default_period").GetInt32() != null ? jsonObj.GetProperty("default_period").GetInt32() : 0;
            // zs_default_period is read as a double and later cast to int, which truncates: 2.7 is
            // stored as 2.
            double zs_default_period = jsonObj.GetProperty("zs_default_period").GetDouble() != null ? jsonObj.GetProperty("zs_default_period").GetDouble() : 0;
            int bd_default_period = jsonObj.GetProperty("bd_default_period").GetInt32() != null ? jsonObj.GetProperty("bd_default_period").GetInt32() : 0;
            int bd_melvinex_default_period = jsonObj.GetProperty("bd_melvinex_default_period").GetInt32() != null ? jsonObj.GetProperty("bd_melvinex_default_period").GetInt32() : 0;
            // ma and boll must be arrays of integers; ToArray returns an array even for an empty
            // JSON array, so [] is still stored as an empty int[].
            var ma = jsonObj.GetProperty("ma").EnumerateArray().Select(m => m.GetInt32()).ToArray() != null ? jsonObj.GetProperty("ma").EnumerateArray().Select(m => m.GetInt32()).ToArray() : null;
            var boll = jsonObj.GetProperty("boll").EnumerateArray().Select(b => b.GetInt32()).ToArray() != null ? jsonObj.GetProperty("boll").EnumerateArray().Select(b => b.GetInt32()).ToArray() : null;
            // need_keep is a required boolean: true maps to LAST_SELECTED_BLOCK and false to
            // NOT_KEEP, and NOT_KEEP is never written below.
            K_LINE_KEEPER_TYPE keep_type = jsonObj.GetProperty("need_keep").GetBoolean()?K_LINE_KEEPER_TYPE.LAST_SELECTED_BLOCK: K_LINE_KEEPER_TYPE.NOT_KEEP;
            int vitality_default_period = jsonObj.GetProperty("vitality_default_period").GetInt32() != null ? jsonObj.GetProperty("vitality_default_period").GetInt32() : 0;

            // Each non-zero or present setting is stored independently, in this order:
            // default_period, zs, bd, melvinex, ma, boll, keeper, vitality. For example,
            // default_period 3 together with ma [5,10] saves both k_period_type_default and k_cross_ma.
            if (default_period != 0)
            {
                ParameterBag.set_user_level("k_period_type_default",  default_period);
            }
            if (zs_default_period != 0)
            {
                ParameterBag.set_user_level("zs_default_interval_index",  (int)zs_default_period);
            }
            if (bd_default_period != 0)
            {
                ParameterBag.set_user_level("bd_default_interval_index",  bd_default_period);
            }
            if (bd_melvinex_default_period != 0)
            {
                ParameterBag.set_user_level("melvinex_default_interval_index",  bd_melvinex_default_period);
            }
            if (ma != null)
            {
                ParameterBag.set_user_level("k_cross_ma",  ma);
            }
            if (boll != null)
            {
                ParameterBag.set_user_level("k_cross_boll",  boll);
            }
            if (keep_type != K_LINE_KEEPER_TYPE.NOT_KEEP)
            {
                ParameterBag.set_user_level("k_keeper_type",  keep_type);
            }
            if (vitality_default_period != 0)
            {
                // Unlike the other values, the vitality period is written through set_user_args
                // rather than set_user_level.
                ParameterBag.set_user_args("k_sandboxmode_default", vitality_default_period);
            }

            // Whichever settings were stored, the user-level settings are saved and then logged.
            ParameterBag.save_user_setting();
            HZLog.Logger.D(ParameterBag.current.ToString());
        }

        public void getData(object jsion_str)
        {
            // Only logs the argument's ToString text; nothing is parsed or stored.
            HZLog.Logger.D(jsion_str.ToString());
        }

        public void setNewWinOpenMethod(object jsion_str)
        {
            string input = Newtonsoft.Json.JsonConvert.SerializeObject(jsion_str);
            JObject jsonObj = JObject.Parse(input);
            foreach (var member in jsonObj)
            {
                string key = member.Key;
                string value = member.Value.ToString();
                switch (key)
                {
                    case "new_win_open_method":
                        // Uses the same key as setEnvironment, but writes it with set_user_level;
                        // the save that follows is save_setting.
                        ParameterBag.set_user_level("new_win_open_method", value);
                        break;
                    default:
                        break;
                }
            }
            ParameterBag.save_setting();
        }
    }
}
