/*
 * Loads lists of futures securities once for a shared cache instance, grouped by exchange block,
 * plus main contracts, variety-to-industry mappings, night-session securities and delayed-quote
 * varieties. The private constructor starts all loads together through InitCache and returns
 * without waiting, so the lists start empty and fill in as each request finishes. Block loaders
 * fill the existing list objects in place. The other loaders replace whole properties or add into
 * DicDelayKind. A failing load is logged and leaves its own target empty or partly filled, while
 * the other loads keep their results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json.Nodes;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.FuturePro;
using Weldalio.Util;
using Jalsavan.Sdk;
using static Weldalio.Sdk.NewProtocol;

namespace Weldalio.Widgets.FuturesWatchAssist;

public class FuturesWatchAssistFilterCache
{
    #region 单例

    /// <summary>
    /// Marked volatile so that a thread reading outside the lock sees the fully built instance that
    /// another thread assigned.
    /// </summary>
    private static volatile FuturesWatchAssistFilterCache? _instance;
    private static readonly object _syncLock = new object();

    /// <summary>
    /// 缓存实例
    /// </summary>
    public static FuturesWatchAssistFilterCache Instance
    {
        get
        {
            // Double-checked locking: the first check skips the lock once the instance exists, and
            // the ??= inside the lock stops two racing threads from each building a cache.
            if (_instance == null)
            {
                lock (_syncLock)
                {
                    _instance ??= new FuturesWatchAssistFilterCache();
                }
            }

            return _instance;
        }
    }

    #endregion

    /// <summary>
    /// 主力合约证券集
    /// </summary>
    public List<Security> MainContractSecutiry { get; private set; } = new List<Security>();

    /// <summary>
    /// 品种名字-所属行业
    /// </summary>
    public Dictionary<string, List<string>> DicVarietyIndustry = new Dictionary<string, List<string>>();

    /// <summary>
    /// 国际夜盘
    /// </summary>
    public List<Security> NightSecurity { get; private set; } = new List<Security>();

    #region 品种

    /// <summary>
    /// 美国-NYMEX
    /// </summary>
    public List<Security> NewYorkNYMEXSecurities { get; private set; } = new List<Security>();

    /// <summary>
    /// 美国-COMEX
    /// </summary>
    public List<Security> NewYorkCOMEXSecurities { get; private set; } = new List<Security>();

    /// <summary>
    /// 美国-CBOT
    /// </summary>
    public List<Security> ChicagoCBOTSecurities { get; private set; } = new List<Security>();

    /// <summary>
    /// 美国-ICE
    /// </summary>
    public List<Security> NewYorkICESecurities { get; private set; } = new List<Security>();

    /// <summary>
    /// 英国-ICE
    /// </summary>
    public List<Security> LondonICESecurities { get; private set; } = new List<Security>();

    /// <summary>
    /// 英国-LME
    /// </summary>
    public List<Security> LondonLMESecurities { get; private set; } = new List<Security>();

    /// <summary>
    /// 新加坡-SGX
    /// </summary>
    public List<Security> SingaporeSGXSecurities { get; private set; } = new List<Security>();

    /// <summary>
    /// 马来西亚-BMD
    /// </summary>
    public List<Security> MalaysiaBMDSecurities { get; private set; } = new List<Security>();

    /// <summary>
    /// 上海能源
    /// </summary>
    public List<Security> ShangHaiEngery { get; private set; } = new List<Security>();

    /// <summary>
    /// 股指
    /// </summary>
    public List<Security> StockIndexSecurities { get; private set; } = new List<Security>();

    /// <summary>
    /// 国债
    /// </summary>
    public List<Security> TreasurySecurities { get; private set; } = new List<Security>();

    #endregion

    #region 延时品种

    /// <summary>
    /// Keyed by the market value of the delayed-time reply. Each tuple holds a quote_variety and
    /// that entry's delayed_time, both as strings.
    /// </summary>
    public Dictionary<string, List<Tuple<string, string>>> DicDelayKind = new Dictionary<string, List<Tuple<string, string>>>();

    #endregion

    private FuturesWatchAssistFilterCache()
    {
        // The returned task is not awaited, so construction finishes at once and the requests
        // carry on in the background.
        InitCache();
    }

    private async Task InitCache()
    {
        var taskList = new List<Task>
        {
            RequestBlockSecurity(Blocks.NewYork_Nymex.id, NewYorkNYMEXSecurities),
            RequestBlockSecurity(Blocks.NewYork_Comex.id, NewYorkCOMEXSecurities),
            RequestBlockSecurity(Blocks.Chicago_Cbot.id, ChicagoCBOTSecurities),
            RequestBlockSecurity(Blocks.NewYork_Ice.id, NewYorkICESecurities),
            RequestBlockSecurity(Blocks.London_Ice.id, LondonICESecurities),
            RequestBlockSecurity(Blocks.London_Lme.id, LondonLMESecurities),
            RequestBlockSecurity(Blocks.Singapore_Sgx.id, SingaporeSGXSecurities),
            RequestBlockSecurity(Blocks.Malaysia_Bmd.id, MalaysiaBMDSecurities),
            RequestBlockSecurity(Blocks.ShanghaiEngery.id, ShangHaiEngery),
            RequestBlockSecurity(Blocks.index_futures.id, StockIndexSecurities),
            RequestBlockSecurity(Blocks.country_futures.id, TreasurySecurities),
            InitMainContract(),
            InitNightSecurity(),
            InitDelayedVarietyDictionary()
        };

        // Task.WhenAll rethrows only one exception, so the catch walks every faulted task to log
        // each failure separately.
        try
        {
            await Task.WhenAll(taskList);
        }
        catch (Exception)
        {
            foreach (var task in taskList.Where(t => t.IsFaulted))
            {
                LogHelper.Quote.LogError($"Init FuturesWatchAssistFilterCache error：{task.Exception?.GetBaseException()}");
            }
        }
    }

    /// <summary>
    /// 获取国际夜盘清单
    /// </summary>
    private async Task InitNightSecurity()
    {
        NightSecurity = await FuturesNightClass.Getinstance().GetFuturesNightInfo();
    }

    /// <summary>
    /// 请求板块品种
    /// </summary>
    /// <param name="blockId"></param>
    /// <param name="resultList"></param>
    private async Task RequestBlockSecurity(int blockId, List<Security> resultList)
    {
        // The reply is passed, together with these same sort arguments, into
        // SortedCollectionReplyData, which builds the security list from it.
        var sortArgs = new SortArgs(begin: 0, end: 0, order: SortOrder.BySortIndex, field: QuoteFields.security_name);
        var reply = await DataCenter.RequestSortedCollectionV2(blockId, sortArgs);
        var replyData = new SortedCollectionReplyData(reply, sortArgs);

        if (replyData.securities != null)
        {
            // Adds to the list the caller passed in, so the public block property keeps its
            // original list object and gains the new items.
            resultList.AddRange(replyData.securities);
        }
    }

    /// <summary>
    /// 获取主力合约证券集
    /// </summary>
    private async Task InitMainContract()
    {
        // Runs in order: the industry dictionary is fetched only after the main contracts arrive,
        // and if the first call throws, DicVarietyIndustry keeps its empty default.
        MainContractSecutiry = await MainContractClass.Getinstance().GetCacheMainContractSecutiry();
        DicVarietyIndustry = await IndustrySecurityClass.Getinstance().GetVarietyIndustryDic();
    }

    /// <summary>
    /// 获取延时品种
    /// </summary>
    private async Task InitDelayedVarietyDictionary()
    {
        string httpData = string.Empty;
        httpData = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.v_delayed_time), retryCount: 1);
        if (!string.IsNullOrEmpty(httpData))
        {
            var jsonMsg = JsonHelper.GetJObjectByString(httpData);
            var code = jsonMsg["code"];
            // Any code other than "0" is logged with the reply's msg, and the method returns with
            // DicDelayKind unchanged.
            if (code.ToString() != "0")
            {
                LogHelper.Quote.LogError($"Request DelayedVariety error,code：{code},msg：{jsonMsg["msg"]}");
                return;
            }

            // Collects the distinct market values so that each market's entries can be handled as
            // one group in the loop below.
            var dataList = jsonMsg["data"]?.AsArray().Select(p => p["market"]).Distinct().ToList();
            if (dataList != null)
            {
                for (int i = 0; i < dataList.Count; i++)
                {
                    var key = dataList[i];
                    // Keeps only the data entries whose market matches the current key. Each entry
                    // has its own delayed_time and its own list of varieties.
                    var list = jsonMsg["data"]?.AsArray().Where(p => p["market"].Equals(key)).ToList();
                    if (list != null)
                    {
                        for (int j = 0; j < list.Count; j++)
                        {
                            var json = list[j];
                            var delayedVarietyList = json["list"];
                            var delayedTime = json["delayed_time"];
                            if (delayedVarietyList != null)
                            {
                                foreach (var item in delayedVarietyList.AsArray())
                                {
                                    // Creates the market's list on its first variety. Later
                                    // varieties are appended to it, and a repeated quote_variety
                                    // is added again rather than merged.
                                    if (!DicDelayKind.TryGetValue(key.ToString(), out var delayedInfoList))
                                    {
                                        DicDelayKind[key.ToString()] = new List<Tuple<string, string>>();
                                    }

                                    DicDelayKind[key.ToString()].Add(new Tuple<string, string>(item["quote_variety"].ToString(), delayedTime.ToString()));
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
