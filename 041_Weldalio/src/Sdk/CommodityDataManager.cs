/*
 * Fetches and caches commodity spot-price series for futures contracts so they can be plotted and
 * shown in tooltips. InitCurrentSecurityCommodityDataAsync sets the per-account config path, loads
 * the user's saved spotId choices, fetches the variety-to-spot-index list, then requests the price
 * series for the chosen spotId. GetSpotPlotData later turns that cached series into date-keyed
 * plot points without a network call. A contract's spotId comes from the saved choice, or else
 * from the first spot index of its home variety, and UpdateDataSourceLocalCache writes a new
 * choice to the JSON config. All state sits in static concurrent dictionaries shared by every
 * caller.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using static Weldalio.Sdk.NewProtocol;
namespace Weldalio.Sdk
{
    /// <summary>
    /// Reply of the basic-info request; GetSpotBasicItemListAsync caches its data only when code is
    /// 0 and data is non-empty.
    /// </summary>
    public class SpotInfoResp
    {
        public int code { get; set; }
        public string msg { get; set; }
        public List<SpotBasicInfoList> data { get; set; }
    }

    public class SpotBasicInfoList
    {
        public string variety {  get; set; }
        public List<SpotIndexItem> spotIndex { get; set; }
    }
    /// <summary>
    /// One selectable spot index of a variety; dataSource and measure joined by one space form the
    /// label GetSpotIdBySource matches, and unit is what GetDisplayUnit returns.
    /// </summary>
    public class SpotIndexItem
    {
        public string spotIndexId { get; set; }
        public string dataSource { get; set; }
        public string measure { get; set; }
        public string unit { get; set; }
    }
    public class SpotPriceListResp
    {
        public int code { get; set; }
        public string msg { get; set; }
        public List<PriceItem> data { get; set; }
    }

    /// <summary>
    /// One price point: tranDate is parsed as yyyyMMdd and convertPrice is converted with
    /// ValueAsDouble when plot data is built.
    /// </summary>
    public class PriceItem
    {
        public string tranDate { get; set; }
        public string convertPrice { get; set; }
    }
    /// <summary>
    /// Static caches are shared by every chart. Price data is keyed "code_spotId_periodType". Basic info is
    /// keyed by home variety code, and the user's chosen spotId by full contract code.
    /// </summary>
    public static class CommodityDataManager
    {
        private static readonly ConcurrentDictionary<string, SpotPriceListResp> _spotPriceMap = new ConcurrentDictionary<string, SpotPriceListResp>();
        private static readonly ConcurrentDictionary<string, List<SpotIndexItem>> _spotBasicInfoListDic = new ConcurrentDictionary<string, List<SpotIndexItem>>();
        private static string _localConfigPath = string.Empty;
        private static readonly ConcurrentDictionary<string, string> _localSecurityToSelectIdMap = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Passed as the count argument of the price request made by
        /// InitCurrentSecurityCommodityDataAsync.
        /// </summary>
        private static readonly int _commodityDataRequestCount = 5000; //需求过来的，写死5000
        
        private static void InitConfigPath()
        {
            // The path is built from the account on the first call and reused unchanged by every
            // later call.
            if (!string.IsNullOrEmpty(_localConfigPath))
            {
                return;
            }
            _localConfigPath = AppDomain.CurrentDomain.BaseDirectory + "users\\" + CurrentToken.Info.Account + "\\" + "CommodityDataIndicatorConfig.json";
        }

        /// <summary>
        /// Replaces the in-memory spotId choices with the saved file's entries, skipping pairs
        /// whose key or value is empty; if the file can't be read, the current map is left
        /// untouched.
        /// </summary>
        private static void LoadSelectedDataSourceFromConfig(Security sec)
        {
            if (!Security.IsGood(sec))
            {
                return;
            }
            if (!File.Exists(_localConfigPath))
            {
                // 没有本地配置文件（第一次登入），则通过GetSelectedSpotId赋值
                GetSelectedSpotId(sec);
                return;
            }
            var dic = JsonHelper.ReadJsonFileData<Dictionary<string, string>>(_localConfigPath, out bool succeed);
            if (!succeed || dic == null)
            {
                return;
            }
            // Clearing first makes the file the only source of choices, so defaults that
            // GetSelectedSpotId filled only in memory are dropped.
            _localSecurityToSelectIdMap.Clear();
            foreach (var kv in dic)
            {
                if (string.IsNullOrEmpty(kv.Key) || string.IsNullOrEmpty(kv.Value))
                {
                    continue;
                }
                _localSecurityToSelectIdMap[kv.Key] = kv.Value;
            }
        }

        /// <summary>
        /// 从API获取的价格数据转成ConcurrentDictionary，richtooltip使用
        /// </summary>
        /// <param name="priceItemList"></param>
        /// <returns></returns>
        private static ConcurrentDictionary<DateTime, PriceItemPlotData> GetCommodityDataMap(List<PriceItem> priceItemList)
        {
            ConcurrentDictionary<DateTime, PriceItemPlotData> commodityPriceItemDic = new ConcurrentDictionary<DateTime, PriceItemPlotData>();
            foreach (var item in priceItemList)
            {
                // A date that fails to parse leaves key as DateTime.MinValue; for repeated dates,
                // including that one, only the first item is kept, and parsed dates fall at
                // midnight.
                DateTime.TryParseExact(item.tranDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var key);
                if (commodityPriceItemDic.ContainsKey(key))
                {
                    continue;
                }
                var priceItemPlotData = new PriceItemPlotData
                {
                    TranDateTiime = key,
                    ConvertPrice = item.convertPrice.ValueAsDouble()
                };
                commodityPriceItemDic[key] = priceItemPlotData;
            }
            return commodityPriceItemDic;
        }
        /// <summary>
        /// Reads only what RequestCommodityDataAsync already stored for the currently selected
        /// spotId, so after the selection changes this returns null until that key has been
        /// fetched.
        /// </summary>
        private static SpotPriceListResp GetCachedCommodityData(Security security, int periodType)
        {
            if (!Security.IsGood(security))
            {
                return null;
            }
            var spotId = GetSelectedSpotId(security);
            if (string.IsNullOrEmpty(spotId))
            {
                return null;
            }
            var key = security.Code + "_" + spotId + "_" + periodType;
            if (_spotPriceMap.TryGetValue(key, out var value)) 
            {
                return value;
            }
            return null;
        }

        private static async Task RequestCommodityDataAsync(Security security, string spotId, int periodType, int count)
        {
            if (!Security.IsGood(security))
            {
                return;
            }
            if (string.IsNullOrEmpty(spotId))
            {
                return;
            }
            var code = FuturesKindTypeClass.GetHomeSecurityTypeStr(security.Code.ToString());
            // Basic info is keyed by home variety, so a contract whose variety is absent,
            // including while the list is still empty, is never requested.
            if (!_spotBasicInfoListDic.ContainsKey(code))
            {
                return;
            }
            var key = security.Code + "_" + spotId + "_" + periodType;
            // A cached entry for this contract, spotId and period means the request is skipped, so each
            // key is fetched at most once per process.
            if (_spotPriceMap.TryGetValue(key, out var value) && value != null)
            {
                // 历史数据不会变动，仅在第一次的时候请求接口赋值
                return;
            }
            try
            {
                // The URL template receives, in order, the home variety code, spotId, count and
                // periodType.
                var composedUrl = string.Format(HttpManager.GetReplaceUrl(UrlType.CommodityDataV2), code, spotId, count, periodType);
                var stringData = await HttpHelper.HttpGetStringAsync(composedUrl, "application/x-www-form-urlencoded", 4000, WeldalioHelper.GbkEncoding, null, null);
                SpotPriceListResp response = JsonParser.Instanse.DeserializeToStr<SpotPriceListResp>(stringData);
                // Empty or failed replies are not cached, so a later call retries; the ContainsKey
                // check keeps a result stored by a concurrent request instead of overwriting it.
                if (response != null && response?.data?.Count>0 && !_spotPriceMap.ContainsKey(key))
                {
                    _spotPriceMap[key] = response;
                }
            }
            catch (Exception e)
            {
                // Network and parse failures are logged and swallowed, leaving the key uncached.
                LogHelper.Quote.LogError($"[CommodityDataManager] RequestCommodityDataAsync Error {e}");
            }
        }
        private static string GetDefaultSpotIndexIdStr(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return string.Empty;
            }
            // The default is the first spot index of the variety; an unknown variety or an empty
            // list yields an empty string.
            if (_spotBasicInfoListDic.TryGetValue(code, out var list))
            {
                if (list.Count>0)
                {
                    return list[0].spotIndexId;
                }
            }
            return string.Empty;
        }
        // 根据datasource从_spotBasicInfoDic找到对应的spotId
        private static string GetSpotIdBySource(string code, string dataSource)
        {
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(dataSource))
            {
                return string.Empty;
            }
            if (_spotBasicInfoListDic.TryGetValue(code, out var list))
            {
                foreach (var item in list)
                {
                    // The label is the two fields joined by one space, e.g. dataSource "A" and
                    // measure "B" match "A B"; GetDataSourceList adds a prefix to these labels, so
                    // only the bare pair matches here.
                    var source = item.dataSource + " " + item.measure;
                    if (source == dataSource)
                    {
                        return item.spotIndexId;
                    }
                }
            }
            // With no match, the variety's default is returned rather than an empty string, so
            // UpdateDataSourceLocalCache still stores a choice for an unmatched label.
            return GetDefaultSpotIndexIdStr(code);
        }
        /// <summary>
        /// 当前安全码的指标数据（上退格子）设置
        /// </summary>
        /// <param name="sec"></param>

        public static async Task InitCurrentSecurityCommodityDataAsync(Security sec, int periodType)
        {
            if (!Security.IsGood(sec))
            {
                return;
            }
            // 加载本地配置和基础数据
            InitConfigPath();
            LoadSelectedDataSourceFromConfig(sec);
            // Basic info must be loaded before the price request, because
            // RequestCommodityDataAsync returns early for varieties missing from it.
            await GetSpotBasicItemListAsync();
            // 请求对应的指标数据
            await RequestCommodityDataAsync(sec, GetSelectedSpotId(sec), periodType, _commodityDataRequestCount);
        }

        // 获得选择的spotId， 用于业务线选项弹窗的业务线，并排除品种影响因素时使用。
        public static string GetSelectedSpotId(Security sec)
        {
            if (!Security.IsGood(sec))
            {
                return string.Empty;
            }
            var code = sec.Code.ToString();
            // A saved choice keyed by full contract code wins; otherwise the home variety's
            // default is returned and remembered in memory only, not written to the file, when it
            // is non-empty.
            if (_localSecurityToSelectIdMap.TryGetValue(code, out var spotId))
            {
                return spotId;
            }
            var homeCode = FuturesKindTypeClass.GetHomeSecurityTypeStr(code);
            var defaultId = GetDefaultSpotIndexIdStr(homeCode);
            if (!string.IsNullOrEmpty(defaultId))
            {
                _localSecurityToSelectIdMap[code] = defaultId;
            }
            return defaultId;
        }
        public static void UpdateDataSourceLocalCache(string dataSource, Security sec)
        {
            if (!Security.IsGood(sec))
            {
                return;
            }
            var code = sec.Code.ToString();
            var homeSecurityCode = FuturesKindTypeClass.GetHomeSecurityTypeStr(code);

            // The label is resolved within the contract's home variety, while the result is stored
            // under the full contract code.
            var spotId = GetSpotIdBySource(homeSecurityCode, dataSource);
            if (!string.IsNullOrEmpty(spotId))
            {
                _localSecurityToSelectIdMap[code] = spotId;
                // The whole map is written, so in-memory defaults are saved along with the new
                // choice.
                JsonHelper.SaveJsonFile(_localSecurityToSelectIdMap, _localConfigPath);
            }
        }

        public static async Task GetSpotBasicItemListAsync()
        {
            // Fetching happens only while the map is empty, so after one successful load the list
            // is not requested again; an empty or failed reply leaves it empty and a later call
            // retries.
            if (_spotBasicInfoListDic.Count != 0)
            {
                return;
            }
            var stringData = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.CommodityDataInfoV2), "application/x-www-form-urlencoded", 4000, null, null, null);
            if (!string.IsNullOrEmpty(stringData) && CloudStorageUtil.IsValidJson(stringData))
            {
                // 在这里解析 JSON 数据
                SpotInfoResp response = JsonParser.Instanse.DeserializeToStr<SpotInfoResp>(stringData);
                if (response != null && response.code == 0 && response.data?.Count > 0)
                {
                    foreach (var item in response.data)
                    {
                        // A later entry with the same variety overwrites an earlier one.
                        _spotBasicInfoListDic[item.variety] = item.spotIndex;
                    }
                }
            }
        }

        public static ConcurrentDictionary<DateTime, PriceItemPlotData> GetSpotPlotData(Security security, int periodType)
        {
            // Returns an empty map, never null, when nothing is cached, the selection is empty or
            // building the map throws.
            try
            {
                var response = GetCachedCommodityData(security, periodType);
                if (response == null)
                {
                    return new ConcurrentDictionary<DateTime, PriceItemPlotData>();
                }
                if (response.data?.Count > 0)
                {
                    return GetCommodityDataMap(response.data);
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError($"[CommodityDataManager] GetSpotPlotData error {e}");
            }

            return new ConcurrentDictionary<DateTime, PriceItemPlotData>();
        }


        // 用于业务线选项弹窗
        public static List<string>GetDataSourceList(string code, string spotId)
        {
            // code is looked up directly in the variety-keyed map, so it must be a home variety
            // code, not a full contract code.
            if (_spotBasicInfoListDic.TryGetValue(code, out var list))
            {
                List<string> res = new List<string>();
                int index = 0;
                int selectIndex = -1;
                foreach (var item in list)
                {
                    // 返回的selectId应当在dataSource之后
                    if (item.spotIndexId == spotId)
                    {
                        selectIndex = index;
                    }
                    // 需求 checkbox显示改成 基准地 + datasource + Measure
                    res.Add("基准地:" + item.dataSource + " " + item.measure);
                    index++;
                }
                // When spotId matches an item, its zero-based index is added after all labels, so
                // ids X, Y, Z with spotId Y give three labels followed by "1"; if several items
                // match, the last index is used.
                if (selectIndex != -1)
                {
                    res.Add(selectIndex.ToString());
                }
                return res;
            }
            return new List<string>();
        }

        public static void ClearCacheData()
        {
        }

        // 业务线展示单位，只在richtooltip中使用
        public static string GetDisplayUnit(string code, string spotId)
        {
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(spotId))
            {
                return string.Empty;
            }
            // As in GetDataSourceList, code must be the home variety code; an unknown code or
            // spotId yields an empty string.
            if (_spotBasicInfoListDic.TryGetValue(code, out var list))
            {
                foreach (var item in list)
                {
                    if (item.spotIndexId == spotId)
                    {
                        return item.unit;
                    }
                }
            }
            return string.Empty;
        }


    }
    public class IndicatorConfigModel
    {
        /// <summary>
        /// 指标名称
        /// </summary>
        public string IndicatorName { get; set; }
        /// <summary>
        /// 业务线KEY
        /// </summary>
        public string OriginalIndicatorKey { get; set; }
        /// <summary>
        /// 业务线KEY
        /// </summary>
        public string IndicatorKey { get; set; }
        /// <summary>
        /// 是否被选中状态
        /// </summary>
        public bool IsSelected { get; set; }
        /// <summary>
        /// 是否主图指标
        /// </summary>
        public bool IsMain { get; set; }
        public bool IsTrendChartgroup { get; set; }
        /// <summary>
        /// 指标ID
        /// </summary>
        public string IndicatorId { get; set; }
    }
}
