/*
 * Collects current UI settings as text and reports them as tracking events. Each getter is an
 * iterator that reads one setting from personal_center, ChartConfigManager, NotificationSetManger,
 * a per-user XML file or a static field, and yields one or more display strings.
 * Get_Page_Status_Func pairs each getter with a page and a status name. PushStatusData walks that
 * list, drains each iterator and sends the yielded strings through
 * BratenorControl.SendActionAnywhere. Because the getters are iterators, none of them reads
 * anything until PushStatusData calls MoveNext, so the values reflect the settings at push time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Weldalio.Bratenor;
using Weldalio.Sdk;
using Helpers = Weldalio.Sdk.Helpers;
using System.Xml;
using Jalsavan.Sdk;
using static Weldalio.Sdk.ChartConfigManager;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using BratenorBurying = Weldalio.Bratenor.BratenorBurying;
using Weldalio.Context.Misc;

namespace Weldalio.Common
{
    /// <summary>
    /// CBS助手类
    /// </summary>
    public class CbsHelpers
    {
        /// <summary>
        /// 要展示的列表的位置
        /// </summary>
        public static string table_Item_Location;
        /// <summary>
        /// 获取日线指标个数
        /// </summary>
        internal static IEnumerator<string> GetHsCandleSeriesCount()
        {
            // Splits the comma-separated layout value and drops empty entries, so "MA,,KDJ,"
            // counts as 2 and yields "指标个数2".
            IEnumerable<string> result = personal_center.instance.GetLayoutValue("SHSZ", "candle_index").Split(new char[] { ',' }).Where(it =>
            {
                return !string.IsNullOrEmpty(it);
            });
            yield return "指标个数" + result.Count().ToString();
        }
        /// <summary>
        /// 获取K线类型
        /// </summary>
        /// <returns></returns>
        internal static IEnumerator<string> GetKLineTypeStatus()
        {
            string value = "普通K线类型";
            // Any name not listed here, including an unknown value, keeps the default "普通K线类型".
            switch (ChartConfigManager.ChartShowConfig.KLineTypeName)
            {
                case "AverageKLine":
                    value = "平均K线图";
                    break;
                case "SolidKLine":
                    value = "实心K线图";
                    break;
                case "AmericanLine":
                    value = "美国线图";
                    break;
                case "BaseLineMap":
                    value = "基准线图";
                    break;
                case "LinearMap":
                    value = "线线图";
                    break;
                default:
                    break;
            }
            yield return value;
        }
        /// <summary>
        /// 获取K线倒计时的状态
        /// </summary>
        /// <returns></returns>
        internal static IEnumerator<string> GetCountDownConfig()
        {
            string value = "";
            if (ChartConfigManager.ChartShowConfig.CountDown.CountDownStatus)
            {
                value = "K线倒计时已经开启";
            }
            else
            {
                value = "K线倒计时已经关闭";
            }
            yield return value;
        }

        /// <summary>
        /// 获取消息中心的状态
        /// </summary>
        internal static IEnumerator<string> GetNotificationSetttings()
        {
            // The position of each type in this list becomes its digit in the output, so the order
            // of these Add calls fixes what each digit means.
            var menuCoders = new List<int>();

            menuCoders.Add(NotificationTypes.WeldalioPush);
            menuCoders.Add(NotificationTypes.MustRead);
            menuCoders.Add(NotificationTypes.RealtimeAnalysis);
            menuCoders.Add(NotificationTypes.SelfStockInfo);
            menuCoders.Add(NotificationTypes.TradeChance);
            var ReceiveSubscribedKeyValues = new StringBuilder("消息订阅_");

            var ReceivePopuWindowKeyValues = new StringBuilder("弹窗提醒_");
            int index = 1;

            // Each type whose flag is set appends its 1-based position. With only the first and
            // third subscribed and no popups, the yields are "消息订阅_13" and "弹窗提醒_". Both strings
            // are always yielded, even when no digits are added.
            foreach (var value in menuCoders)
            {
                if (NotificationSetManger.Current.GetValue(value, "Subscrip"))
                {
                    ReceiveSubscribedKeyValues.Append(index);
                }
                if (NotificationSetManger.Current.GetValue(value, "popuWindow"))
                {
                    ReceivePopuWindowKeyValues.Append(index);
                }
                index++;
            }
            yield return ReceiveSubscribedKeyValues.ToString();
            yield return ReceivePopuWindowKeyValues.ToString();
        }

        /// <summary>
        /// 获取盘口信息
        /// </summary>
        internal static IEnumerator<string> GetHSindex()
        {
            // String concatenation treats a null table_Item_Location as empty, which gives "_盘口"
            // before the field is assigned.
            string hspk_value = table_Item_Location + "_盘口";
            yield return hspk_value;
        }

        /// <summary>
        /// 获取当前简版图表的周期
        /// </summary>
        internal static IEnumerator<string> GetLightChartStatus()
        {
            string ks_value = personal_center.instance.GetValue("//light_chart_group_global");
            // A missing, blank or "bad_value" setting falls back to "日线" and never touches the
            // period list.
            if (string.IsNullOrEmpty(ks_value) || string.IsNullOrWhiteSpace(ks_value) || ks_value.Equals("bad_value"))
            {
                yield return "日线";
            }
            else
            {
                // The stored setting is an index into this list, so "2" yields the week period and
                // "11" the added 120-minute period. Reordering this list changes which period each
                // stored number names.
                var list = new List<Period>() { Periods.trend, Periods.day, Periods.week, Periods.month, Periods.season, Periods.year, Periods.one_min, Periods.five_min, Periods.fifteen_min, Periods.thirty_min, Periods.sixty_min, new Period(12408, "120分") };
                yield return list[Convert.ToInt32(ks_value)].ToString();
            }
        }

        /// <summary>
        /// 获取左侧股票列表选中状态的信息
        /// </summary>
        internal static IEnumerator<string> GetLeftItemStatus()
        {
            var doc = new XmlDocument();
            string value = "";
            try
            {
                // The file is read from users/<current user name> under the app base directory. A
                // missing file, bad XML or absent attribute is swallowed by the empty catch, which
                // leaves value empty or null.
                doc.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "SpecialAttentionSecuritiesConfig.xml"));
                value = doc.SelectSingleNode("//CheckState")?.Attributes["state"].Value.ToString();
            }
            catch { }
            // Only "0" to "5" yield a label. Any other value, including an empty or null one, ends
            // the iterator with nothing yielded, so PushStatusData sends nothing for this entry.
            switch (value)
            {
                case "0":
                    yield return "恢复默认";
                    break;
                case "1":
                    yield return "分时走势预览";
                    break;
                case "2":
                    yield return "60日走势预览";
                    break;
                case "3":
                    yield return "所属细分行业";
                    break;
                case "4":
                    yield return "市盈(TTM)";
                    break;
                case "5":
                    yield return "主力净额";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 快讯状态
        /// </summary>
        internal static IEnumerator<string> GetFlashNews()
        {
            // Reads the static FlashNewsOpen flag, which starts false.
            string value = FlashNewsOpen ? "开启" : "关闭";
            yield return value;
        }


        /// <summary>
        /// 获取页头状态的方法的列表
        /// </summary>
        internal static List<Global_Status> Get_Page_Status_Func = new List<Global_Status>() {
             new Global_Status(){page=PageNames.QuotationPage,func=GetHsCandleSeriesCount,statusName="指标状态" },
             new Global_Status(){page=PageNames.GlobalPage,func=GetNotificationSetttings,statusName="消息中心" },
             new Global_Status(){page=PageNames.QuotationPage,func=GetHSindex,statusName="沪深指数"      },
             new Global_Status(){page=PageNames.QuotationPage,func=GetFlashNews,statusName="快讯" },
             new Global_Status(){page=PageNames.QuotationPage,func=GetLeftItemStatus,statusName="左侧列表"},
             new Global_Status(){page=PageNames.GlobalMarketPage,func=GetLightChartStatus,statusName="指数_简版图表"},
             new Global_Status(){page=PageNames.GlobalPage,func=GetKLineTypeStatus,statusName="K线类型"},
             new Global_Status(){page=PageNames.GlobalPage,func=GetCountDownConfig,statusName="K线倒计时"}
        };

        /// <summary>
        /// 快讯开关
        /// </summary>
        public static bool FlashNewsOpen = false;

        /// <summary>
        /// 打点-推送页面关联属性信息
        /// </summary>
        public static void PushStatusData()
        {
            // Read once per push. It is used only to prefix entries whose statusName is "盘口状态".
            bool is_Level2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
            foreach (var value in Get_Page_Status_Func)
            {
                // Each entry's iterator runs only here. index counts the strings it yields,
                // starting at 1, and feeds statusNameFormat.
                var iterator = value.func();
                int index = 1;
                while (iterator.MoveNext())
                {
                    string current_value = iterator.Current.ToString();
                    // When statusNameFormat is set, its {0} takes the index, so a format "项{0}"
                    // would name the second value "项2". No entry in Get_Page_Status_Func sets a
                    // format, so each uses statusName, and both notification strings go out under
                    // "消息中心".
                    string statusName = !string.IsNullOrEmpty(value.statusNameFormat) ? string.Format(value.statusNameFormat, index) : value.statusName;
                    // Key and value are joined with "=", so key "k" and value "1" give "k=1". No
                    // entry in the list sets send_as_keyvalue, so all of them take the branch
                    // below.
                    if (value.send_as_keyvalue)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(value.key);
                        sb.Append("=");
                        sb.Append(current_value);
                        // In this branch the sb text is sent as the value, along with statusName.
                        BratenorControl.SendActionAnywhere(24592, value.page, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.AttachParams, null, sb.ToString(), statusName);
                    }
                    else if (current_value != "-1")
                    {
                        // A yielded "-1" is not sent in this branch but still advances index.
                        // Level-2 holders get "逐笔-" prepended to entries named "盘口状态".
                        if (is_Level2 && value.statusName == "盘口状态")
                        {
                            current_value = current_value.Insert(0, "逐笔-");
                        }
                        BratenorControl.SendActionAnywhere(24592, value.page, BratenorKeyInput.NoneKey, BratenorMouseInput.NoneMouse, BratenorBurying.AttachParams, null, current_value, statusName);
                    }
                    // Advances for every yielded value, sent or skipped, so format numbering
                    // follows yield position.
                    index++;
                }
            }
        }
    }
}
