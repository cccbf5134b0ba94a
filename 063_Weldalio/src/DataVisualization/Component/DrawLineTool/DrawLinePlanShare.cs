/*
 * Backs draw-line plan sharing. It builds the watch list and the period list for sharing screens,
 * allows sharing only for logged-in accounts, and opens share and post windows while sending
 * tracking events. It also derives variety codes, variety names and security names for a security.
 * The constructor relays DrawLineShareHelper's subscribed-plan event to a settable handler. The
 * share window's data and security are stored on the helper before the window is shown. Security
 * names are requested once per security and then served from a cache.
 */
using System.Collections.Generic;
using System.Linq;
using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.DrawLineTool;
using Weldalio.DrawLineTool.Model;
using Weldalio.UI.StandardWindows;
using Jalsavan.Sdk;
using System.Threading.Tasks;
using Weldalio.Sdk.ModuleModel;
using Weldalio.CompositeControl;
using Weldalio.Util;
using Weldalio.DataModel.Business;
using Weldalio.Api.Web.IxleNix;
using Weldalio.Sdk.StockNameQuery;
using System.Text.RegularExpressions;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    class DrawLinePlanShare : IDrawLinePlanShare
    {
        public IDrawLinePlanShare.AppliedPeriodChanged AppliedPeriodChangedHandler { get; set; }
        public IDrawLinePlanShare.OpenSherePlanManagerWindow OpenSherePlanManagerWindowHandler { get; set; }
        public IDrawLinePlanShare.UpdateSubscribedPlanDelegate UpdateSubscribedPlanHandler { get; set; }

        /// <summary>
        /// Holds realtime field values per security for GetSecurityNameAsync; entries are added on
        /// success and never removed.
        /// </summary>
        private Dictionary<Security, Dictionary<Field, object>> _codeNameDic = new Dictionary<Security, Dictionary<Field, object>>();
        /// <summary>
        /// This field list is sent with each name request and is also used to parse the reply, so
        /// both steps use the same fields.
        /// </summary>
        private List<QuoteField> _staticListFields = new List<QuoteField>
           {
               QuoteFields.security_name,
               QuoteFields.full_code
           };

        /// <summary>
        /// Returned as the variety code whenever a security's variety cannot be isolated.
        /// </summary>
        private const string ALL = "all";
        private const string GUESTTIP = "游客账户不支持分享，请先登录账户。";
        private const int DrawLineSharePageId = 28706;
        public DrawLinePlanShare() {
            // Each instance adds its own relay to the helper's static event when it is
            // constructed.
            DrawLineShareHelper.UpdateSubscribedPlanEventHandler += DrawLineShareHelper_UpdateSubscribedPlanEventHandler;
        }

        private bool DrawLineShareHelper_UpdateSubscribedPlanEventHandler(string market, string code, string periodID, long oldShareID, long newShareID) {
            // With no handler attached, the update is reported as not handled (false).
            if (UpdateSubscribedPlanHandler == null)
                return false;
            return UpdateSubscribedPlanHandler(market, code, periodID, oldShareID, newShareID);
        }

        //获取自选股列表
        public async Task<List<Security>> GetSelftStockList()
        {
            List<Security> selfSecurityList = new List<Security>();
            var selfStocks = await Weldalio.Sdk.NewProtocol.SelfStock.Query();

            // Futures watch-list entries come first, then all others, and each group keeps its
            // query order.
            List<Security> Futureself = selfStocks.Where(f => f.Market.IsFuturesSelf()).ToList();
            List<Security> Stockself = selfStocks.Where(f => !f.Market.IsFuturesSelf()).ToList();

            selfSecurityList.AddRange(Futureself);
            selfSecurityList.AddRange(Stockself);

            return selfSecurityList;
        }

        public void OpenDrawLineCommunity(Security security)
        {
            DrawLineShareHelper.OpenDrawLineCommunity(security);
        }

       

        //获取选中的周期列表
        public List<PeriodInformation> GetSelectedPeriodsList(Market market)
        {
            List<Period> periodList = Helpers.GetShowPeriods(false);
            periodList = Helpers.sort_list_period(periodList);
            // Decides below whether second-level periods are offered for this market.
            bool hasSecondPeriodChinaFutures = market.IsHasSecondPeriodChinaFutures();
            //排序
            var periods = new List<Period>(periodList.OrderBy(x => x.GetRealId()));

            List<PeriodInformation> listBigPeriods = new List<PeriodInformation>();
            List<PeriodInformation> listPeriods = new List<PeriodInformation>();
            //获取列表
            foreach (var p in periods)
            {
                // Tick is never offered for sharing.
                if (p == Periods.tick)
                    continue;
                //如果不是中金所则不显示秒周期
                if (!hasSecondPeriodChinaFutures && p.IsSecond)
                {
                    continue;
                }
                //周期
                int pId = p.GetRealId();

                //由于后台取的时候 做过处理所以需要在端上处理
                if (pId == 0x5000)
                {
                    // Ids are remapped before use: 0x5000 becomes 0x5001, 0x6000 becomes 0x6001,
                    // 0x7000 becomes 0x7001, and every other id passes through unchanged.
                    pId = 0x5001;
                }
                else if (pId == 0x6000)
                {
                    pId = 0x6001;
                }
                else if (pId == 0x7000)
                {
                    pId = 0x7001;
                }

                PeriodInformation periodInfo = new PeriodInformation()
                {
                    PeriodName = p.name,
                    PeriodID = pId,
                };

                // Ids at or above the day id go to the first list and smaller ones to the second.
                // After the inserts below, the result reads: the intraday entry (0x2000), day, the
                // larger periods in id order, then the smaller periods in id order.
                if (pId >= Periods.day.GetRealId())
                {
                    listBigPeriods.Add(periodInfo);
                }
                else
                {
                    listPeriods.Add(periodInfo);
                }
            }

            //将分时，日线添加在数组中
            listBigPeriods.Insert(0, new PeriodInformation() { PeriodName = "分时", PeriodID = 0x2000 });
            listBigPeriods.Insert(1, new PeriodInformation() { PeriodName = Periods.day.name, PeriodID = Periods.day.GetRealId() });

            listBigPeriods.AddRange(listPeriods);

            return listBigPeriods;
        }

        public bool DrawLineShareEnable()
        {
            if (Weldalio.Sdk.NewProtocol.CurrentToken.IsGuest)
            {
                var dialogResult = DialogWindowShow.Show(GUESTTIP, "登录账户", "登录", "取消");
                // Guests always get false, even when they choose to log in; the account change is
                // only triggered here, so sharing has to be tried again.
                if (dialogResult == StandardDialogResult.Ok)
                    ConsoleEvents.InvokeChangeAccout();
                return false;
            }
            return true;
        }

        //打开画线分享窗口
        public void OpenDrawLineShareWindow(string title, string urlKey, string data, Security security)
        {
            // These are stored on the shared helper before the window is shown, so they are in
            // place when it opens.
            DrawLineShareHelper.DrawLineSharedData = data;
            DrawLineShareHelper.CurrentSecurity = security;
            //获取当前网页的url
            string strUriRequest = DrawLineToolHelper.GetDrawLineReplaceUrl(urlKey, string.Empty);
            //弹出分享窗口
            DrawLineShareHelper.ShowDrawLineShareCommunityPostWindow(true, title, strUriRequest);
            // Tracking is sent after the window call returns, under the share page id.
            BratenorControl.SendActionInPage(DrawLineSharePageId, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "画线", "分享");
        }

        //弹出web窗口
        public void OpenWebDialogWindow(string title, string urlKey, string parameters)
        {
            // Unlike the share window, this resolves the URL with the caller's parameters and
            // opens the post view (first argument false).
            var url = DrawLineToolHelper.GetDrawLineReplaceUrl(urlKey, parameters);
            //弹出帖子窗口
            DrawLineShareHelper.ShowDrawLineShareCommunityPostWindow(false, title, url);
            BratenorControl.SendActionInPage(DrawLineSharePageId, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "画线", "查看帖子");
        }

        public string GetGarviTiaBase64Encode(byte[] bytes)
        {
            return GarvitiaCloud.GarviTiaBase64Encode(bytes);
        }

        public async Task<string> GetVarityCodeAsync(Security security)
        {
            // For domestic futures the first run of letters is taken from the code, so rb2410
            // yields rb; if the code has no letters, its digits are stripped instead.
            if (security.Market.IsHomeFutures())
            {
                string originCode = security.Code.ToString();
                MatchCollection m1 = Regex.Matches(originCode, "[a-zA-Z]+");
                if (m1.Count > 0)
                    originCode = m1[0].Value;
                else
                    originCode = Regex.Replace(originCode, "[0-9]", "", RegexOptions.IgnoreCase);
                // 强制把连续合约转换成具体的品种代码
                if (originCode.Contains("ICLX"))
                    originCode = "IC";
                else if (originCode.Contains("IFLX"))
                    originCode = "IF";
                else if (originCode.Contains("IHLX"))
                    originCode = "IH";
                else if (originCode.Contains("TLX"))
                    originCode = "T";
                else if (originCode.Contains("TFLX"))
                    originCode = "TF";
                else if (originCode.Contains("TSLX"))
                    originCode = "TS";
                // Codes containing a continuous-contract marker such as IFLX are replaced by the
                // bare variety (IF); the checks run in order and the first match wins.
                return originCode;
            }
            else if (security.Market.IsOneOf(Markets.DLOption, Markets.SHOption, Markets.ZZOption))
            {
                //期权品种分享，取下im字段的字母
                string key = await StockNameCache.instance.AsyncGetOptionCodeByKey(security);
                //取品种code
                string name = StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName) ?? string.Empty;
                // The option key is cut at its first digit, so a key m2409 gives m. Regex.Match
                // has Index 0 when nothing matches, so a key with no digit, a key starting with a
                // digit, or a key equal to the security's own code falls back to all.
                Regex digit = new Regex(@"\d");
                int originIndex = digit.Match(key).Index;
                int nameIndex = digit.Match(name).Index;
                if (originIndex <= 0 || nameIndex < 0 || key == security.Code.ToString())
                {
                    //获取分享的品种带all
                    return ALL;
                }
                else
                {
                    //获取分享的品种不带
                    return string.Concat(key.Take(originIndex).ToArray());
                }
            }
            else
            {
                //获取分享的品种带all
                return ALL;
            }
        }

        public async Task<string> GetVarityNameAsync(Security security)
        {
            if (security.Market.IsHomeFutures())
            {
                string originCode = security.Code.ToString();
                var futureCode = new Code_F(originCode);
                // Variety data are loaded before the Chinese name is read from the parsed futures
                // code.
                await VarietyManager.InitVariety();
                return futureCode.GetVarietyChineseName();
            }
            else if (security.Market.IsOneOf(Markets.DLOption, Markets.SHOption, Markets.ZZOption))
            {
                //取品种code
                string name = StockNameCache.instance.GetStockNameByType(security, StockNameType.SecurityName) ?? string.Empty;
                Regex digit = new Regex(@"\d");
                int nameIndex = digit.Match(name).Index;
                string var_name = string.Empty;
                // The name is cut before its first digit, so ABC2409 gives ABC; a name with no
                // digit, or one starting with a digit, gives an empty string.
                if (nameIndex > 0)
                {
                    var_name = string.Concat(name.Take(nameIndex).ToArray());
                }
                return var_name;
            }
            else
            {
                // Other markets have no variety name.
                return string.Empty;
            }
        }

        public async Task<string> GetSecurityNameAsync(Security security)
        {
            // A cache hit skips the request; a failed lookup is not cached, so the next call asks
            // again.
            if (!_codeNameDic.ContainsKey(security))
            {
                var response = await NewProtocol.DataCenter.RequestRealtimeV2(security, _staticListFields);

                var reply = new RealtimeReplyData(response, _staticListFields);
                
                // Reset runs only after the response has been parsed into RealtimeReplyData.
                response.Reset();

                // A reply without this security is logged for inner users and yields an empty
                // name.
                if (reply.data.Count == 0 || !reply.data.ContainsKey(security))
                {
                    LogHelper.Quote.LogWhenInnerUser($"Drawline Share DoRequest reply.data.Count == 0{security.Code}");
                    return string.Empty;
                }

                var item = reply.data[security];

                _codeNameDic[security] = item;
            }
            // Formats the name from this security's cached field values in the normal format.
            return FieldTextConverter.Convert(security, QuoteFields.security_name, _codeNameDic[security], FieldValueFormat.Normal);
        }
    }
}
