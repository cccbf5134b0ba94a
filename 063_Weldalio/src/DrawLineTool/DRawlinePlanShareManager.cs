/*
 * Manages shared drawing-line plans for chart views: it builds the file paths where plans are
 * stored, remembers which shared plan each market, code and period has applied, downloads plans,
 * writes them as XML files grouped by page, and reloads matching visible charts. A download goes
 * through DownloadPlanDrawlineAsync, then SaveDrawLineXml, then LoadSharedDrawline on the UI
 * dispatcher. ApplyDrawlinePlan and LoadSharedGraphicsFromFile consult SharedPlanIsDownload to
 * pick between reading files already on disk and starting a download. It also supplies helpers for
 * the sharing UI, such as variety codes and names, security names, the period list and the
 * guest-login check. One instance is shared through GetInstance.
 */
using Flight.Base;
using Weldalio.Api.Quotes;
using Weldalio.Sdk.DrawLineTool;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Component.DrawLineTool;
using Weldalio.DrawLineTool.MVVM;
using Weldalio.DrawLineTool.Model;
using Weldalio.DrawLineTool.Util;
using Weldalio.Interface;
using Weldalio.Sdk;
using static Weldalio.Sdk.Helpers;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using Jalsavan.Sdk;
using static Weldalio.DataVisualization.Component.DrawLineTool.DrawLineChartFunction;
using Application = System.Windows.Application;
using Flight.API.IndsUtil.Native.Utils;
using System.IO;

namespace Weldalio.DrawLineTool
{
    public class DrawlinePlanShareManager
    {
        /// <summary>
        /// Lock object used only by GetInstance, so that concurrent first calls create a single
        /// instance.
        /// </summary>
        private static readonly object _locker = new object();
        /// <summary>
        /// The single instance. It is created lazily and never replaced once set.
        /// </summary>
        private static DrawlinePlanShareManager _planShareManager;
        private const string ALL = "all";//游客状态分享的时候传all
        private const string GUESTTIP = "游客账户不支持分享，请先登录账户。";
        /// <summary>
        /// Keyed by share ID. A missing key and a false value are treated the same way: the plan is
        /// downloaded before it is loaded. An entry is set to true only after a successful response
        /// (Code == 0) whose files were written without an exception.
        /// </summary>
        public Dictionary<long, bool> SharedPlanIsDownload { get; set; } = new Dictionary<long, bool>();
        public const long LOCALPLANID = -1;//我的画线的id默认为-1
        public const string LOCAL = "Local";//我的画线的folderName为Local
        public const string XML = "xml";//我的画线和社区的画线后缀名
        public const string IMAGETYPE = "png"; //画线方案截图方式
        public const string DRAWLINESHARE = "画线分享";//画线分享支持类型
        /// <summary>
        /// Caches the realtime field values fetched per security by GetSecurityNameAsync. Only
        /// successful replies are stored, so a failed lookup is requested again on the next call.
        /// </summary>
        private readonly Dictionary<Security, Dictionary<Field, object>> _codeNameDic = new Dictionary<Security, Dictionary<Field, object>>();
        /// <summary>
        /// The fields requested from the realtime service when resolving a security name. The reply
        /// is parsed against this same list.
        /// </summary>
        private readonly List<QuoteField> _staticListFields = new List<QuoteField> { QuoteFields.security_name, QuoteFields.full_code };
        private const string SHAREPLANCONFIG = "PlanConfig.ini";//guid和shareID的对应的ini名称
        private const string SHAREPLANSECTION = "AppliedSharedID";//guid和shareID的存储节点的名称
        public const string VIEWDETAIL = "正文";//查看详情对应的page字段
        public const string LOCALPLANTITLE = "我的画线";//我的画线的标题
        public event Action AppliedPeriodChangedHandler;
        public event Action<string, string, string> OpenSherePlanManagerWindowHandler;
        public event Func<string, string, string, long, long, bool> UpdateSubscribedPlanHandler;

        /// <summary>
        /// Private so that GetInstance is the only way to create the manager. The static event
        /// subscription below therefore happens once per process and is never removed.
        /// </summary>
        private DrawlinePlanShareManager()
        {
            DrawLineShareHelper.UpdateSubscribedPlanEventHandler += DrawLineShareHelper_UpdateSubscribedPlanEventHandler;
        }
        #region 产生单例对象
        /// <summary>
        /// Uses double-checked locking. The outer null test skips the lock after the first
        /// creation, and the inner test stops a second thread that waited on the lock from building
        /// another instance.
        /// </summary>
        internal static DrawlinePlanShareManager GetInstance()
        {
            if (_planShareManager == null)
            {
                lock (_locker)
                {
                    if (_planShareManager == null)
                    {
                        _planShareManager = new DrawlinePlanShareManager();
                    }
                }
            }
            return _planShareManager;
        }
        #endregion

        /// <summary>
        /// Forwards the helper's static subscription-update event to whoever subscribed to
        /// UpdateSubscribedPlanHandler. It returns false when nobody is listening, so the caller
        /// sees the update as not handled.
        /// </summary>
        private bool DrawLineShareHelper_UpdateSubscribedPlanEventHandler(string market,string code,string periodID,long oldShareID,long newShareID)
        {
            if (UpdateSubscribedPlanHandler == null)
            {
                return false;
            }
            return UpdateSubscribedPlanHandler(market,code,periodID,oldShareID,newShareID);
        }
        /// <summary>
        /// 生成说明中描述的格式的文件路径
        /// XML类型的文件路径
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="periodID"></param>
        /// <param name="page"></param>
        /// <param name="shareID"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        public string GetSharedPlanFilePath(string market, string code, string periodID, string page, string shareID, string extension)
        {
            //如果是我的画线，需要按找自己的命名方式生成路径
            if (shareID == LOCALPLANID.ToString())
            {
                // The local plan is stored per period with no share ID or page. For example,
                // market "SH", code "600000" and period "1" give
                // "{DrawLineFolder}\SH_600000\1.xml".
                return $@"{DrawLineCommon.DrawLineFolder}\{market}_{code}\{periodID}.{extension}";
            }
            // Shared plans get one file per share, period and page. With shareID "42", period "1"
            // and page "p", the path is "{DrawLineFolder}\SH_600000\42_1_p.xml". SaveDrawLineXml
            // and the loaders must build the same name, or saved files are not found.
            return $@"{DrawLineCommon.DrawLineFolder}\{market}_{code}\{shareID}_{periodID}_{page}.{extension}";
        }
        /// <summary>
        /// 生成Planlist界面的fileName
        /// </summary>
        /// <param name="periodID"></param>
        /// <param name="page"></param>
        /// <param name="shareID"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        public string GetSharedPlanFileName(string periodID, string page, string shareID, string extension)
        {
            //如果是我的画线，需要按找自己的命名方式生成路径
            if (shareID == LOCALPLANID.ToString())
            {
                // Mirrors GetSharedPlanFilePath without the folder part, so the names shown in the
                // plan list match the names written to disk.
                return periodID + "." + extension;
            }
            return $"{shareID}_{periodID}_{page}.{extension}";
        }
        /// <summary>
        /// 画线保存folder
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetSecurityFolderPath(string market, string code)
        {
            // The per-security folder that also holds the plan files and PlanConfig.ini built by
            // the other path methods.
            return $@"{DrawLineCommon.DrawLineFolder}\{market}_{code}";
        }
        /// <summary>
        /// 获取已经应用的方案的ShareID
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="periodID"></param>
        /// <returns></returns>
        public long GetAppliedPlanShareID(string market, string code, string periodID)
        {
            // Reads the INI file in the security's folder. The key is the period ID, and a null
            // period is looked up as the empty key.
            string appliedPlanConfigFile = $@"{DrawLineCommon.DrawLineFolder}\{market}_{code}\{SHAREPLANCONFIG}";
            // A missing key, missing file or non-numeric value all fail TryParse, so the method
            // falls back to the local plan ID of -1.
            if (long.TryParse(IniHelpers.GetInitKeyValue(SHAREPLANSECTION, periodID ?? "", appliedPlanConfigFile), out var shareID))
            {
                return shareID;
            }
            return LOCALPLANID;
        }
        /// <summary>
        /// 保存已经应用的方案的ShareID
        /// </summary>
        /// <param name="market"></param>
        /// <param name="code"></param>
        /// <param name="periodID"></param>
        /// <param name="sharedID"></param>
        public void SaveAppliedPlanSharedID(string market, string code, string periodID, string sharedID)
        {
            string appliedPlanConfigFile = $@"{DrawLineCommon.DrawLineFolder}\{market}_{code}\{SHAREPLANCONFIG}";
            // Market and code come from the caller and are placed straight into the path. A value
            // with relative segments could resolve outside the drawing folder, so in that case
            // nothing is written and an error is logged.
            if (!IsInDrawLineFolder(appliedPlanConfigFile))
            {
                LogHelper.Quote.LogError($@"Applied plan config path is outside the drawline folder! market = {market}, code = {code}");
                return;
            }
            IniHelpers.WriteProfileString(SHAREPLANSECTION, periodID ?? "", sharedID, appliedPlanConfigFile);
        }
        /// <summary>
        /// Resolves both paths to absolute form and compares them as prefixes, ignoring case. The
        /// trailing backslash added to the base folder stops a sibling folder whose name only
        /// starts with the same text from passing the check.
        /// </summary>
        private static bool IsInDrawLineFolder(string filePath)
        {
            string baseFolder = Path.GetFullPath(DrawLineCommon.DrawLineFolder + @"\");
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }
        public void LoadSharedGraphics(DrawLineChartFunction func)
        {
            // Without a security or data provider no path can be built. The chart is then left
            // untouched, and its graphics and history are not cleared.
            if (func.CurrentSecurity == null || func.DataProvider == null)
                return;
            // Clears the graphics and undo history before loading, so lines from the previously
            // applied plan cannot be undone into or mixed with the shared plan.
            func.GraphicsList.Clear();
            func.OperationRecord.Clear();//清除操作记录
            func.DrawLineHistoryXml.Clear();//清空历史操作
            // The indicator ID serves as the page part of the file name. Each indicator page of a
            // chart therefore reads its own plan file.
            string indicatorID = IndicatorKeyHelper.GetInditorID(func.IsCandle(), func.IndicatorKey);
            string plansPath = GetSharedPlanFilePath(((Market)func.CurrentSecurity.Market).ToString(), ((string)func.CurrentSecurity.Code).ToString(),
                                                     func.GetPeriodID(true), indicatorID, func.AppliedPlanShareID.ToString(), XML);
            // This either draws from the saved file right away or starts a background download
            // that redraws matching charts once it finishes.
            LoadSharedGraphicsFromFile(func, plansPath);
        }
        public async Task DownloadPlanDrawlineAsync(long shareID)
        {
            try
            {
                DownloadSharedDrawlineResponseModel downloadModel;
                List<string> dic;
                // The share ID is inserted into the configured plan URL template through
                // string.Format.
                var url = string.Format(HttpManager.GetReplaceUrl(UrlType.画线方案分享字典), shareID);
                string responseResult = await DrawlineUtil.DrawlineHttpCommonRequestAsync(HttpMethod.Get, url, "application/json", string.Empty);
                if (!string.IsNullOrEmpty(responseResult))
                {
                    // An empty response, or one that does not deserialize, is ignored without a
                    // log entry. Only a non-zero Code is logged as an error.
                    downloadModel = JsonHelper.DeserializeObjectByString<DownloadSharedDrawlineResponseModel>(responseResult);
                    if (downloadModel != null)
                    {
                        if (downloadModel.Code == 0)
                        {
                            // Marked as downloaded only after the files are saved. If saving
                            // fails, later loads download the plan again.
                            dic = SaveDrawLineXml(downloadModel.Data.ShareID, downloadModel.Data.Market, downloadModel.Data.Code, downloadModel.Data.Period, downloadModel.Data.LineList);
                            if (dic != null)
                            {
                                // The flag is stored under the requested share ID, not under the
                                // ID echoed in the response data. Later checks in
                                // ApplyDrawlinePlan and LoadSharedGraphicsFromFile use the
                                // requested ID.
                                SharedPlanIsDownload[shareID] = true;
                            }
                            // A response with no lines returns an empty list. The plan is then
                            // marked downloaded, but no chart is reloaded.
                            if (dic != null && dic.Count > 0)
                            {
                                // LoadSharedDrawline reads canvas visibility and changes chart
                                // graphics, so it is marshalled to the UI thread. This method may
                                // resume on a worker thread after the await.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    LoadSharedDrawline(downloadModel.Data.ShareID, downloadModel.Data.Market, downloadModel.Data.Code, downloadModel.Data.Period, dic);
                                });
                                LogHelper.Quote.LogWhenInnerUser("Download shared drawline data success!");
                            }
                        }
                        else
                        {
                            LogHelper.Quote.LogError($@"Download shared drawline data error! Code = {downloadModel.Code}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the request, parsing, saving or reloading ends up here. The share
                // is then not marked downloaded, so the next load tries again.
                APMLogger.AddQuoteExceptionAndLocal(ex, "Download shared drawline data error! url=" + HttpManager.GetReplaceUrl(UrlType.画线方案分享字典), "");
            }
        }
        /// <summary>
        /// 获取自选股列表
        /// </summary>
        /// <returns></returns>
        public async Task<List<Security>> GetSelftStockList()
        {
            // Futures entries come first, then all others. The relative order inside each group is
            // the order returned by the query.
            List<Security> selfSecurityList = new();
            var selfstockSecurities = await AppService.GetService<ISelfStockFun>().Query();

            // 将自选股列表按照期货自选、非期货自选进行区分
            var selfFutureList = selfstockSecurities.Where(f => f.Market.IsFuturesSelf()).ToList();
            var selfNotFutureList = selfstockSecurities.Where(f => !f.Market.IsFuturesSelf()).ToList();

            selfSecurityList.AddRange(selfFutureList);
            selfSecurityList.AddRange(selfNotFutureList);

            return selfSecurityList;
        }
        /// <summary>
        /// 打开画线社区首页
        /// </summary>
        /// <param name="security"></param>
        public void OpenDrawLineCommunity(Security security)
        {
            // A pass-through to the shared helper, kept here so callers only need this manager.
            DrawLineShareHelper.OpenDrawLineCommunity(security);
        }

        /// <summary>
        /// 获取价格周期列表
        /// </summary>
        /// <param name="market"></param>
        /// <returns></returns>
        public List<PeriodInformation> GetSelectedPeriodsList(Market market)
        {
            //获取分时和K线周期
            var pd = Helpers.GetShowPeriods(false);
            //分时 日k 五日k 周k 月k
            //1分钟+ + 5分钟+ 15分钟+ 30分钟+ 60分钟+ 日线 周线 月线
            var candlePeriod = Helpers.SortListPeriod(pd);
            //判断是否支持秒级周期
            var isSupportSecondPeriod = market.IsSupportSecondPeriod();

            //需要对切换周期，进行重新赋值，外盘的切换周期，按照如下进行排序。
            var periodTable = candlePeriod.OrderBy(x => x.GetRealId()).ToList();

            //重新返回周期页面
            List<PeriodInformation> listTpplPeriod = new List<PeriodInformation>();
            List<PeriodInformation> listBottomPeriod = new List<PeriodInformation>();
            foreach (Period period in periodTable)
            {
                if (period == Periods.tick)//过滤掉tick周期，因为分享和订阅没有tick周期
                {
                    continue;
                }
                //不支持秒级周期的市场，不添加秒级周期
                if (!isSupportSecondPeriod && period.IsSecond)
                {
                    continue;
                }
                var periodId = period.GetRealId();
                // The three listed IDs are replaced by the next integer before being reported. All
                // other IDs are passed through unchanged.
                switch (periodId)
                {
                    case 20480:
                        periodId = 20481; break;
                    case 24576:
                        periodId = 24577; break;
                    case 28672:
                        periodId = 28673; break;
                }

                PeriodInformation periodInformation = new()
                {
                    PeriodName = period.name,
                    PeriodID = periodId,
                };
                // Periods at or above the day ID form the top group, and shorter ones go to the
                // bottom group, which is appended after it.
                if (periodId >= Periods.day.GetRealId())
                {
                    listTpplPeriod.Add(periodInformation);
                }
                else
                {
                    listBottomPeriod.Add(periodInformation);
                }
            }
            // The fixed entry with ID 8192 is placed first and the day period second, ahead of the
            // loop results. The final order is: fixed entries, longer periods, then shorter
            // periods.
            listTpplPeriod.Insert(0, new PeriodInformation { PeriodName = "分时", PeriodID = 8192 });
            listTpplPeriod.Insert(1, new PeriodInformation { PeriodName = Periods.day.name, PeriodID = Periods.day.GetRealId() });
            listTpplPeriod.AddRange(listBottomPeriod);
            return listTpplPeriod;
        }

        #region 绘画API相关接口
        /// <summary>
        /// 判断是否允许画线分享
        /// </summary>
        /// <returns></returns>
        public bool DrawLineShareEnable()
        {
            // Guests always get a login prompt and false, whatever button they press. Only
            // signed-in users can share.
            if (NewProtocol.CurrentToken.IsGuest)
            {
                if (DialogWindowShow.Show(GUESTTIP, "登录账户", "登录", "取消", null, null, true) == UI.StandardWindows.StandardDialogResult.Cancel)
                {
                    // For a guest, a Cancel result from the prompt triggers the account-change
                    // event.
                    AppService.ConsoleEvent.InvokeChangeAccout();
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// 打开画线方案分享窗口
        /// </summary>
        /// <param name="title"></param>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <param name="security"></param>
        public void OpenDrawLineShareWindow(string title, string url, string data, Security security)
        {
            // The data and security are stored on the static helper before the window is shown, so
            // the window can read them when it opens.
            DrawLineShareHelper.DrawLineSharedData = data;
            DrawLineShareHelper.CurrentSecurity = security;
            DrawLineShareHelper.ShowDrawLineShareCommunityPostWindow(true, title, url);
            // Records a UI action after the window is opened, with the same page ID used by
            // OpenWebDialogWindow but a different action label.
            BratenorControl.SendActionInPage(28706, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "画线", "分享");
        }
        /// <summary>
        /// 打开WebView窗口
        /// </summary>
        /// <param name="title"></param>
        /// <param name="url"></param>
        public void OpenWebDialogWindow(string title, string url)
        {
            // Passes false where OpenDrawLineShareWindow passes true, and sets no share data.
            DrawLineShareHelper.ShowDrawLineShareCommunityPostWindow(false, title, url);
            BratenorControl.SendActionInPage(28706, Bratenor.BratenorKeyInput.NoneKey, Bratenor.BratenorMouseInput.LeftButtonDown, "画线", "查看帖子");
        }
        /// <summary>
        /// 获取特定格式的base64字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public string GetGarviTiaBase64Encode(byte[] bytes)
        {
            // Delegates to the cloud helper's own Base64 variant rather than
            // Convert.ToBase64String.
            return GarvitiaCloud.GarviTiaBase64Encode(bytes);
        }
        /// <summary>
        /// 获取品种code
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public async Task<string> GetVarityCodeAsync(Security security)
        {
            // For futures, the variety is the first run of letters in the code. For example,
            // "ab2409" gives "ab". If the code has no letters, its digits are stripped instead.
            if (security.Market.IsHomeFutures())
            {
                //取代码中的字母部分作为品种代码
                string code = ((string)security.Code).ToString();
                MatchCollection matches = Regex.Matches(code, "[a-zA-Z]+");
                if (matches.Count > 0)
                {
                    code = matches[0].Value;
                }
                else
                {
                    code = Regex.Replace(code, "[0-9]", "", RegexOptions.IgnoreCase);
                }
                //连续合约转换为对应品种代码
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
            else if (security.Market.IsOneOf(Markets.DLOption, Markets.DLSOption, Markets.SHOption, Markets.ZZOption, Markets.ZZSOption))
            {
                //如果发现是期权合约，给ygLocal字段传进去的也是品种代码
                string fullCode = await CodeDBHelper.AsyncGetOptionCodeByKey(security, false);
                string name = CodeDBHelper.GetSecurityName(security.Code.ToString());
                Regex regex = new Regex(@"\d");
                //找到说明名称的符合第一位数字下标和代码的符合第一位数字下标
                var numCode = regex.Match(fullCode).Index;
                var numName = regex.Match(name).Index;
                //说明获取是code有数字，并且名称和code第一位数字不是同一位的，防止传科创50 688050，这种情况正常品种code传过去到后台进行精准搜索会查不到
                if (numCode > 0 && numName >= 0 && fullCode != security.Code.ToString())
                {
                    return new string(fullCode.Take(numCode).ToArray());
                }

                // When no letter prefix can be taken from the option code, the variety falls back
                // to "all".
                return ALL;
            }
            else
            {
                //设置给品种赋值为all
                return ALL;
            }
        }
        /// <summary>
        /// 获取度量衡单位
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public async Task<string> GetVarityNameAsync(Security security)
        {
            if (security.Market.IsHomeFutures())
            {
                string code = ((string)security.Code).ToString();
                Code_F futureCode = new Code_F(code);
                // Variety data is loaded before looking up the Chinese name, so the lookup works
                // even on the first call.
                await VarietyManager.InitVariety();
                return futureCode.GetVarietyChineseName();
            }
            else if (security.Market.IsOneOf(Markets.DLOption, Markets.DLSOption, Markets.SHOption, Markets.ZZOption, Markets.ZZSOption))
            {
                string name = CodeDBHelper.GetSecurityName(security.Code.ToString());
                Regex regex = new Regex(@"\d");
                // The name prefix before its first digit becomes the variety name. A name with no
                // digit, or one that starts with a digit, gives Index 0 and an empty result.
                var numCode = regex.Match(name).Index;
                string varietyName = string.Empty;
                if (numCode > 0)
                {
                    varietyName = new string(name.Take(numCode).ToArray());
                }

                return varietyName;
            }
            else
            {
                // Securities other than futures and the listed options have no variety name, so
                // the result is empty.
                return string.Empty;
            }
        }
        /// <summary>
        /// 或者标的名字
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public async Task<string> GetSecurityNameAsync(Security security)
        {
            // Only the first request per security goes to the data center. Later calls format the
            // cached field values.
            if (!_codeNameDic.ContainsKey(security))
            {
                var listReply = await DataCenterWrap.RequestRealtimeV2(security, _staticListFields);
                RealtimeReplyData reply = new(listReply, _staticListFields);
                // The reply is parsed into RealtimeReplyData before this Reset, so the parsed copy
                // is what gets cached.
                listReply.Reset();
                if (reply.data.Count == 0 || !reply.data.ContainsKey(security))
                {
                    LogHelper.Quote.LogWhenInnerUser("Drawline Share DoRequest reply.data.Count == 0" + ((string)security.Code).ToString());
                    return string.Empty;
                }
                else
                {
                    var fieldValueDic = reply.data[security];
                    _codeNameDic.Add(security, fieldValueDic);
                }
            }
            // Converts the cached raw field into display text through the shared converter, so
            // names look the same as elsewhere.
            return FieldTextConverter.Convert(security, QuoteFields.security_name, _codeNameDic[security]);
        }

        /// <summary>
        /// 保存所有下载的drawline数据，目的是，调订阅接口的时候，操作哪个周期下载哪个周期的数据
        /// /SaveDrawLineFile/market_code/page
        /// </summary>
        /// <param name="sharedID"></param>
        /// <param name="sharedMarket"></param>
        /// <param name="sharedCode"></param>
        /// <param name="sharedPeriod"></param>
        /// <param name="allLines"></param>
        /// <returns></returns>
        private List<string>? SaveDrawLineXml(long sharedID, string sharedMarket, string sharedCode, string sharedPeriod, List<DownloadSharedLineModel> allLines)
        {
            try
            {
                //根据page进行分组
                Dictionary<string, List<DownloadSharedLineModel>> pageLines = new Dictionary<string, List<DownloadSharedLineModel>>();
                // Groups lines by Page. Every group holds at least one line, and each group
                // becomes one file named with that page.
                foreach (DownloadSharedLineModel line in allLines)
                {
                    if (pageLines.ContainsKey(line.Page))
                    {
                        pageLines[line.Page].Add(line);
                    }
                    else
                    {
                        pageLines.Add(line.Page, new List<DownloadSharedLineModel>() { line });
                    }
                }
                //遍历每一种page类型
                foreach (KeyValuePair<string, List<DownloadSharedLineModel>> lines in pageLines)
                {
                    XmlDocument doc = new XmlDocument();
                    //头
                    doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", ""));
                    //子节点
                    XmlElement xmlEle = doc.CreateElement("DrawLineData");
                    doc.AppendChild(xmlEle);
                    //每个page类型下所有的画线
                    if (lines.Value.Count != 0)
                    {
                        foreach (DownloadSharedLineModel model in lines.Value)
                        {
                            XmlElement xmlSubEle = doc.CreateElement(DrawlineConfigNames.DrawLine);
                            // Each line's XML is parsed through a wrapper element with CRLFs
                            // removed. Only its first child node is kept, so anything after the
                            // first top-level node in XmlData is dropped.
                            xmlSubEle.InnerXml = model.XmlData.Replace("\r\n", "");
                            if (xmlSubEle.FirstChild != null)
                            {
                                xmlEle.AppendChild(xmlSubEle.FirstChild);
                            }
                        }
                        //保存xml文件
                        string filePath = GetSharedPlanFilePath(sharedMarket ?? "", sharedCode ?? "", sharedPeriod ?? "", lines.Key, sharedID.ToString(), XML);
                        // Market, code and period come from the server response. A path that
                        // resolves outside the drawing folder is skipped, while the other pages
                        // are still saved.
                        if (!IsInDrawLineFolder(filePath))
                        {
                            LogHelper.Quote.LogError($@"Shared drawline file path is outside the drawline folder! shareID = {sharedID}");
                            continue;
                        }
                        doc.Save(filePath);
                    }
                }
                // Returns every grouped page key, including pages skipped by the folder check. A
                // null return means an exception happened and tells the caller not to mark the
                // plan downloaded.
                return pageLines.Keys.ToList();
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "SaveDrawLineXml.DrawlinePlanShareManager", "");
                return null;
            }
        }
        /// <summary>
        /// 判断当前加载的方案是否和操作的方案一样，如果一样，开启加载线程
        /// </summary>
        /// <param name="sharedID"></param>
        /// <param name="sharedMarket"></param>
        /// <param name="sharedCode"></param>
        /// <param name="sharedPeriod"></param>
        /// <param name="pages"></param>
        private void LoadSharedDrawline(long sharedID, string sharedMarket, string sharedCode, string sharedPeriod, List<string> pages)
        {
            //加载界面数据
            foreach (var item in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                // Hidden chart views are skipped. They pick up the plan through LoadSharedGraphics
                // when they are shown again.
                if (!item.CurrentCanvas.IsVisible)
                {
                    continue;
                }
                string currentMarket = ((Market)item.CurrentSecurity.Market).ToString();
                string currentCode = ((string)item.CurrentSecurity.Code).ToString();
                string currentPeriodID = item.GetPeriodID(true);
                string indicatorID = IndicatorKeyHelper.GetInditorID(item.IsCandle(), item.IndicatorKey);
                //判断当前加载的方案是否和操作的方案一样，如果一样开启加载线程
                if (sharedMarket == currentMarket
                 && sharedCode == currentCode
                 && currentPeriodID == sharedPeriod)
                {
                    // Each visible view with the same market, code and period switches to the
                    // downloaded plan, whether or not a file exists for its indicator page.
                    item.AppliedPlanShareID = sharedID;
                    item.GraphicsList.Clear();
                    if (pages.Contains(indicatorID))
                    {
                        // The load is started but not awaited, because this runs synchronously
                        // inside Dispatcher.Invoke.
                        item.StartLoadDrawlineDataAsync();
                    }
                    else
                    {
                        // No page was saved for this view's indicator, so it redraws with the
                        // emptied graphics list.
                        item.RefreshDrawing();
                    }
                }
            }
        }

        internal async Task UpdateSubscibedPlan(string marketId, string stockCode, string period, long oldShareId, long newShareId)
        {
            bool needDownload = false;
            foreach (var item in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                var currentMarket = ((Market)item.CurrentSecurity.Market).ToString();
                var currentCode = ((string)item.CurrentSecurity.Code).ToString();
                var currentPeriodID = item.GetPeriodID(true);
                // Only a view whose applied plan is the old share ID is switched. The loop stops
                // at the first match, so at most one view is changed here.
                if (currentMarket == marketId && currentCode == stockCode && currentPeriodID == period
                    && item.AppliedPlanShareID == oldShareId)
                {
                    item.AppliedPlanShareID = newShareId;
                    needDownload = true;
                    break;
                }
            }
            // The old plan's files are deleted even when no open view was using it.
            PlanManagerVM.GetInstance().DeletePlanFile(oldShareId);
            if (needDownload)
            {
                // ApplyDrawlinePlan writes the new share ID to the INI file and reloads or
                // downloads for every matching visible view.
                await ApplyDrawlinePlan(newShareId, marketId,
                 stockCode, period);
            }
        }
        /// <summary>
        /// 从方案文件加载分享的画线，未下载时先下载
        /// </summary>
        /// <param name="func"></param>
        /// <param name="planFilePath"></param>
        private void LoadSharedGraphicsFromFile(DrawLineChartFunction func, string planFilePath)
        {
            try
            {
                // A missing entry is treated the same as false, so a plan never seen in this
                // session is always downloaded before it is drawn from disk.
                if (SharedPlanIsDownload.ContainsKey(func.AppliedPlanShareID)
                    && SharedPlanIsDownload[func.AppliedPlanShareID]
                    )
                {
                    if (File.Exists(planFilePath))
                    {
                        func.GraphicsList.Clear();
                        var doc = new XmlDocument();
                        doc.Load(planFilePath);
                        XmlNode root = doc.SelectSingleNode("DrawLineData");
                        // An empty or rootless file still triggers a redraw, so the graphics
                        // cleared earlier do not stay on screen.
                        if (root == null || !root.HasChildNodes || root.ChildNodes.Count == 0)
                        {
                            func.RefreshDrawing();
                            return;
                        }

                        XmlNodeList nodeList = root.ChildNodes;
                        if (nodeList == null)
                            return;
                        // Candle times and scale values are read once, then reused for converting
                        // every saved node into a graphic.
                        var timeList = func.GetAllCandleDateTimes(out var priceScale, out var baseValue, out var waveInPoints);
                        foreach (var item in nodeList)
                        {
                            if (!(item is XmlNode node))
                                continue;
                            // Nodes that cannot be converted return null and are skipped, so one
                            // bad line does not stop the others from loading.
                            var graphics = DrawLineCommon.GetDrawLineFromXml(func, node, timeList, priceScale, baseValue, waveInPoints);
                            if (graphics != null)
                            {
                                func.GraphicsList.Add(graphics);
                            }
                        }
                    }
                    else
                    {
                        //当前页面没有对应的方案文件，清空画线
                        func.GraphicsList.Clear();
                    }
                    // Redraws after loading or clearing, so the canvas reflects the current plan
                    // even when the file is missing.
                    func.RefreshDrawing();
                }
                else
                {
                    //下载操作
                    _ = DownloadPlanDrawlineAsync(func.AppliedPlanShareID);
                }
            }
            catch (Exception ex)
            {
                // Errors from reading the file, such as malformed XML, are logged. The chart keeps
                // whatever graphics were added before the failure.
                APMLogger.AddQuoteExceptionAndLocal(ex, "LoadSharedGraphicsFromFile.LoadSharedGraphicsFromFile", "");
            }
        }

        #region 解订阅的时候使用的函数
        /// <summary>
        /// 应用画线方案
        /// FullMethodName	="GARVITIA.Quote.KlineService.UpdateSharingPlanChange"
        /// 根据某一个具体监控就需要下载鱼对应的文件
        /// </summary>
        public async Task ApplyDrawlinePlan(long appliedID, string currentMarket, string currentCode, string currentPeriodID)
        {
            // The applied ID is persisted before any view is updated, so the choice survives even
            // if a load or download later fails.
            SaveAppliedPlanSharedID(currentMarket, currentCode, currentPeriodID, appliedID.ToString());
            bool needDownload = false;
            foreach (var item in DrawlineManager.GetInstance().DrawLineChartFunctions)
            {
                if (!item.CurrentCanvas.IsVisible)
                {
                    continue;
                }
                string mkt = ((Market)item.CurrentSecurity.Market).ToString();
                string code = ((string)item.CurrentSecurity.Code).ToString();
                string periodID = item.GetPeriodID(true);
                if (mkt == currentMarket && code == currentCode && periodID == currentPeriodID)
                {
                    string indicatorID = IndicatorKeyHelper.GetInditorID(item.IsCandle(), item.IndicatorKey);
                    string plansPath = GetSharedPlanFilePath(mkt, code, periodID, indicatorID, appliedID.ToString(), XML);
                    item.AppliedPlanShareID = appliedID;
                    // The local plan (-1) is loaded through the chart's own loader and is never
                    // downloaded.
                    if (appliedID == LOCALPLANID)
                    {
                        await item.StartLoadDrawlineDataAsync();
                    }
                    else if (SharedPlanIsDownload.ContainsKey(appliedID)
                       && SharedPlanIsDownload[appliedID])
                    {
                        // The plan is downloaded, but this view's indicator page had no lines, so
                        // the view is cleared rather than left showing the previous plan.
                        if (File.Exists(plansPath))
                        {
                            await item.StartLoadDrawlineDataAsync();
                        }
                        else
                        {
                            item.GraphicsList.Clear();
                            item.RefreshDrawing();
                        }
                    }
                    else
                    {
                        // Stops at the first view that needs data. The single download afterwards
                        // reloads all matching visible views through LoadSharedDrawline.
                        needDownload = true;
                        break;
                    }
                }
            }
            if (needDownload)
            {
                //下载操作
                await DownloadPlanDrawlineAsync(appliedID);
            }
        }
        #endregion
        #endregion
    }
}
