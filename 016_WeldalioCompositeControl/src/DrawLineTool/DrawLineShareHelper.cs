/*
 * Static helper that connects drawing-line sharing with quote pages and community windows.
 * OpenDrawLineShareWindow stores the share data and the current security before it opens the
 * community post window, so the H5 page can read DrawLineSharedData and DrwaLineShareSuccessPopup
 * can read CurrentSecurity. Period ids from the client are matched to local periods through
 * GetTransPeriod, and JumpToSecurity uses that to switch both the security and the period. Name
 * lookups keep their results in a static cache, and variety codes and names are worked out per
 * market. Requests to update subscriptions or open the manager window go out through static events
 * to whoever subscribes.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Jalsavan.Sdk;
using static Jalsavan.Sdk.AppService;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.CompositeControl.DrawLineTool
{
    public static class DrawLineShareHelper
    {
        /// <summary>
        /// This is returned as the variety code when no specific variety can be found.
        /// </summary>
        private const string ALL = "all";
        /// <summary>
        /// This is the period id string that JumpToSecurity treats as the trend period.
        /// </summary>
        public const string TRENDID = "8192";
        /// <summary>
        /// This market value lets a Security carry a period key for page navigation.
        /// </summary>
        private const string SPECIAL = "SPECIAL";

        /// <summary>
        /// The cache maps each security to its requested field values. Entries are added on the
        /// first successful lookup and never removed.
        /// </summary>
        private static Dictionary<Security, Dictionary<Field, object>> _codeNameDic = new Dictionary<Security, Dictionary<Field, object>>();

        /// <summary>
        /// Only the name and full code are requested for the name lookup.
        /// </summary>
        private static List<QuoteField> _staticListFields = new List<QuoteField>
        {
            QuoteFields.security_name,
            QuoteFields.full_code,
        };
        /// <summary>
        /// 与行情段交换数据使用
        /// </summary>
        static string _drawlineSharedData = null;

        /// <summary>
        /// Data from WeldalioFrame , used in h5page injected with drawlineShareNativeHelper
        /// </summary>
        public static string DrawLineSharedData
        {
            get => _drawlineSharedData;
            set
            {
                _drawlineSharedData = value;
            }
        }


        /// <summary>
        /// 修改订阅与订阅替代
        /// </summary>
        public static event Func<string, string, string, long, long, bool> UpdateSubscribedPlanEventHandler;
        //打开分享管理窗口
        public static event Action<string, string, string> OpenShareManagerWindowEvent;

        /// <summary>
        /// OpenDrawLineShareWindow sets this, and DrwaLineShareSuccessPopup reads it when its text
        /// is clicked.
        /// </summary>
        public static Security CurrentSecurity { get; set; }

        /// <summary>
        /// The week, month and year real ids go up by one and every other period is returned
        /// unchanged. For example, if week's real id is N, the result is the string of N + 1.
        /// </summary>
        public static string GetTransPeriod(int period)
        {
            if (period == Periods.week.GetRealId() || period == Periods.month.GetRealId() || period == Periods.year.GetRealId())
            {
                //Don't ask why, ask history
                period++;
            }

            return period.ToString();
        }

        /// <summary>
        /// 画线
        /// </summary>
        /// <param name="security"></param>
        public static void OpenDrawLineCommunity(Security security)
        {
            //打开详情
            ConsoleEvent.InvokeOpenCommunityTabEvent(true, security.Market.ToString(), security.Code.ToString());
        }

        /// <summary>
        /// 打开分享管理窗口
        /// </summary>
        /// <param name="marketId"></param>
        /// <param name="stockCode"></param>
        /// <param name="period"></param>
        public static void OpenDrawLineShareManagerWindow(string marketId, string stockCode, string period)
        {
            // When nothing has subscribed, the call does nothing.
            OpenShareManagerWindowEvent?.Invoke(marketId, stockCode, period);
        }

        /// <summary>
        /// 修改订阅，替代原有的分享方案，用于分享管理页面
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="periodID"></param>
        /// <param name="oldShareID"></param>
        /// <param name="newShareID"></param>
        /// <returns></returns>
        public static bool UpdateSubscribedSharePlan(string market, string code, string periodID, long oldShareID, long newShareID)
        {
            // With no subscriber there is nothing to carry out the update, so false is returned.
            if (UpdateSubscribedPlanEventHandler == null)
            {
                return false;
            }

            // For a multicast delegate, the value returned is the last handler's result.
            return UpdateSubscribedPlanEventHandler.Invoke(market, code, periodID, oldShareID, newShareID);
        }

        /// <summary>
        /// 关联行情段，跳转到证券
        /// [Exposed to H5]
        /// </summary>
        /// <param name="marketId"></param>
        /// <param name="stockCode"></param>
        /// <param name="period"></param>
        public static void JumpToSecurity(string marketId, string stockCode, string period)
        {
            // Dispatcher.Invoke runs the body on the UI thread and blocks the caller until it
            // finishes, so this can be called from a non-UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //切换证券
                var keyboardElfResultCastArgs = new KeyboardElfResultCastArgs
                {
                    NewSecurity = new Security(Market.Parse(marketId), new Code(stockCode)),
                    FromType = WhereFromType.KeyboardElf
                };

                // The security is switched in the primary layout window first, and the period
                // switch follows.
                ConsoleCommands.keyboard_elf_result_cast.ExecuteCommand(keyboardElfResultCastArgs, LayoutWindowManager.PrimaryWindow);

                //切换周期
                var item = Periods.day.Key;
                // The default is the day period. TRENDID picks trend; any other value is compared
                // with each period's converted id, and the day period stays if none match.
                if (period == TRENDID)
                {
                    item = Periods.trend.Key;
                }
                else
                {
                    //这里面的realId在枚举定义中小于等于8192，客户端传过来的值是大于8192，需要进行一个转换
                    var allPeriods = Helpers.GetAllPeiods(true, true);
                    foreach (var period_item in allPeriods)
                    {
                        // The client's id is compared with the converted local id. For example,
                        // week's real id plus one matches the client's week value.
                        string temp = GetTransPeriod(period_item.GetRealId());
                        if (period == temp)
                        {
                            item = period_item.Key;
                            break;
                        }
                    }
                }

                // The chosen period key travels as the code of a Security under the SPECIAL
                // market.
                var argsPeriod = new KeyboardElfResultCastArgs
                {
                    NewSecurity = new Security(SPECIAL, item),
                };
                LayoutWindowManager.GetProductWidget().GotoPage(PageNames.QuotationPage, argsPeriod);
            }));
        }

        public static void OpenClientVersionUpdateWindow()
        {
            ConsoleEvent.InvokeOpenCheckVersionUpdateEvent();
        }

        /// <summary>
        /// 获取证券名字
        /// {{72379}} 该方法只能在异步方法中调用
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static async Task<string> GetSecurityNameAsync(Security security)
        {
            // A null or bad security returns an empty name without any request.
            if (Security.IsNullOrBad(security))
            {
                return string.Empty;
            }

            // A cache miss requests the realtime name and code. An empty reply logs an error and
            // returns empty without caching, so the next call tries again.
            if (!_codeNameDic.ContainsKey(security))
            {
                var response = await DataCenterWrap.RequestRealtimeV2(security, _staticListFields);
                var reply = new RealtimeReplyData(response, _staticListFields);
                // The response is reset only after RealtimeReplyData has read it.
                response.Reset();
                if (reply.data.Count == 0 || !reply.data.ContainsKey(security))
                {
                    APMLogger.AddErrorLog("DrawlineShareHelper", nameof(GetSecurityNameAsync), "Drawline Share DoRequest reply.data.Count == 0 " + security.Code);
                    return string.Empty;
                }

                var fieldValue = reply.data[security];
                _codeNameDic[security] = fieldValue;
            }

            // The cached field values are formatted into display text for the security name.
            return FieldTextConverter.Convert(security, QuoteFields.security_name, _codeNameDic[security], FieldValueFormat.NormalX);
        }

        /// <summary>
        /// {{72379}} 该方法只能在异步方法中调用，期权期货界面需要区分品种代码获取
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static async Task<string> GetVarityCodeAsync(Security security)
        {
            // For home futures, non-average markets get the variety code from MainContractClass.
            // Average markets take the first run of letters, so "ab12" gives "ab", and if there
            // are no letters all digits are removed.
            if (security.Market.IsHomeFutures())
            {
                string code = security.Code.ToString();
                if (!security.Market.IsAvgFutures())
                {
                    code = MainContractClass.Getinstance().GetQuoteVarietyCode(security.Code.ToString());
                }
                else
                {
                    //500007632
                    var varities = Regex.Matches(code, "[a-zA-Z]+");
                    if (varities.Count > 0)
                    {
                        code = varities[0].Value;
                    }
                    else
                    {
                        code = Regex.Replace(code, "[0-9]", "", RegexOptions.IgnoreCase);//也没找到. then remove number is ok
                    }
                }

                // Codes holding these markers are reduced to their base code. The checks go in the
                // order listed and the first match wins.
                if (code.Contains("ICLX"))
                {
                    code = "IC";
                }
                else if (code.Contains("IFLX"))
                {
                    code = "IF";
                }
                else if (code.Contains("IHLX"))
                {
                    code = "IH";
                }
                else if (code.Contains("TLX"))
                {
                    code = "T";
                }
                else if (code.Contains("TFLX"))
                {
                    code = "TF";
                }
                else if (code.Contains("TSLX"))
                {
                    code = "TS";
                }

                return code;
            }
            else if (security.Market.IsOneOf(Markets.DLOption, Markets.SHOption, Markets.ZZOption, Markets.ZZSOption, Markets.DLSOption))
            {
                string code = await CodeDBHelper.AsyncGetOptionCodeByKey(security, false);
                //500007632
                string name = CodeDBHelper.GetSecurityName(security.Code.ToString());
                Regex regex = new Regex("\\d");
                // Match.Index is 0 when there is no digit. So a code with no digit, or one
                // starting with a digit, fails numIndex > 0 and gives ALL. Example: "ab123" gives
                // numIndex 2 and the variety "ab".
                int numIndex = regex.Match(code).Index;
                int nameNumIndex = regex.Match(name).Index;
                string varity = string.Empty;
                if (numIndex > 0 && nameNumIndex >= 0 && code != security.Code.ToString())
                {
                    //500005818 期权正在进行期权改为01,去掉01后是OP000300,此时选择该合约弹出的分享也为空
                    varity = new string(code.Take(numIndex).ToArray());
                }
                else
                {
                    varity = ALL;
                }
                return varity;
            }
            // Any other market has no variety code, so ALL is returned.
            return ALL;
        }


        /// <summary>
        /// {{72379}} 该方法只能在异步方法中调用，期权期货界面需要区分品种名字获取
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static async Task<string> GetVarityNameAsync(Security security)
        {
            // The variety table is awaited before the Chinese variety name is read from the
            // futures code.
            if (security.Market.IsHomeFutures())
            {
                string code = security.Code.ToString();
                var futureCode = new Code_F(code);
                await VarietyManager.InitVariety();
                return futureCode.GetVarietyChineseName();
            }
            else if (security.Market.IsOneOf(Markets.DLOption, Markets.SHOption, Markets.ZZOption, Markets.ZZSOption, Markets.DLSOption))
            {
                // The option name's text before its first digit becomes the variety name. It is
                // empty when the name has no digit or starts with one.
                string name = CodeDBHelper.GetSecurityName(security.Code.ToString());
                Regex regex = new Regex("\\d");
                int numIndex = regex.Match(name).Index;
                string varity = string.Empty;
                if (numIndex > 0)
                {
                    varity = new string(name.Take(numIndex).ToArray());
                }
                return varity;
            }
            // Any other market has no variety name.
            return string.Empty;
        }

        /// <summary>
        /// 打开画线分享窗口
        /// </summary>
        /// <param name="title"></param>
        /// <param name="url"></param>
        /// <param name="data"></param>
        public static void OpenDrawLineShareWindow(string title, string url, string data, Security security)
        {
            // The data and security are stored before the window opens, so the page loaded in it
            // can read them.
            _drawlineSharedData = data;
            CurrentSecurity = security;
            CommunityManager.CommunityInstance.ShowCommunityWindow(title, url, ComunityWindowType.Post.GetDescription());
        }

        /// <summary>
        /// isPost chooses between the post window type and the details window type for the same
        /// title and url.
        /// </summary>
        public static void ShowDrawLineShareCommunityPostWindow(bool isPost, string title, string url)
        {
            if (isPost)
            {
                CommunityManager.CommunityInstance.ShowCommunityWindow(title, url, ComunityWindowType.Post.GetDescription());
            }
            else
            {
                CommunityManager.CommunityInstance.ShowCommunityWindow(title, url, ComunityWindowType.Details.GetDescription());
            }
        }

        
    }
}
