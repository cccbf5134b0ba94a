/*
 * Builds per-market format settings (volume unit, code unit, code decimal, price decimal) from the
 * market INI data and applies them to defaults_special_decimal. InitMarktDynamic goes through
 * GetFloatNumByMarkets to GetDecimalByMarket. GetDecimalByMarket downloads each requested market's
 * daily info and writes it through MarketIniManager. It then reads every section of
 * MarketIniManager.MarketIniDictionary back through GetAllSecurityDecimal and
 * CombineSecurityDecimal. UpdateMarketDefaults splits that result into one list per setting before
 * applying them. Because the result is read from the shared dictionary, it covers every market
 * held there, not only the requested ones.
 */
using Weldalio.Core;
using Weldalio.Core.Merge;
using Weldalio.SdkSugar;
using Weldalio.Sdk.Merge.MergeModel;
using Weldalio.Sdk.Merge;
using Weldalio.Sdk.StockDataCorrelation.Enum;
using Weldalio.Sdk.StockDataCorrelation.Model;
using Weldalio.Sdk.XmlManager.Block;
using Weldalio.Sdk.XmlManager.Spider;
using Weldalio.Sdk.XmlManager;
using Weldalio.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Sdk.IniManager;

namespace Weldalio.Sdk.StockDataCorrelation
{
    /// <summary>
    ///  请求动态数据
    /// </summary>
    public class BlockRequestDynamicClass
    {
        /// <summary>
        /// If two entries carry equal Market keys, ToDictionary throws here, outside the try below,
        /// so the exception reaches the caller and none of the four updates run.
        /// </summary>
        private static void UpdateMarketDefaults(List<KeyValuePair<Market, List<KeyValuePair<string, string>>>> dataList)
        {
            var dict = dataList.ToDictionary(it => it.Key, it => it.Value);

            var volumeUnitFilterValue = GetFilerData(dict, StaticString.VolumeUnit);
            var codeUnitFilterValue = GetFilerData(dict, StaticString.CodeUnit);
            var priceDecimalFilterValue = GetFilerData(dict, StaticString.PriceDecimal);
            var codeDecimalFilterValue = GetFilerData(dict, StaticString.CodeDecimal);

            // The four updates run in this order and an exception stops the rest and is logged,
            // leaving earlier ones applied.
            try
            {
                defaults_special_decimal.UpdateCodeDecimal(codeDecimalFilterValue);
                defaults_special_decimal.UpdateCodeUnit(codeUnitFilterValue);
                defaults_special_decimal.UpdateVolumeUnit(volumeUnitFilterValue);
                defaults_special_decimal.UpdatePriceDecimal(priceDecimalFilterValue);
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError(e.ToString());
            }
        }

        /// <summary>
        /// For each market, takes the value of the first pair whose key equals compareString
        /// exactly. A market without that setting yields a default pair with a null Value, which
        /// the Where drops. For example, a market holding only ("PriceDecimal", "2") appears in the
        /// PriceDecimal list and is left out of the CodeUnit list.
        /// </summary>
        private static List<KeyValuePair<Market, string>> GetFilerData(Dictionary<Market, List<KeyValuePair<string, string>>> data, string compareString)
        {
            return data.Select(it => new KeyValuePair<Market, string>(it.Key, it.Value.FirstOrDefault(o => o.Key == compareString).Value)).Where(it => !string.IsNullOrEmpty(it.Value)).ToList();
        }

        /// <summary>
        /// 动态设置全局小数位
        /// </summary>
        public static async Task InitMarktDynamic(bool forceRequest, bool recreateFile = false)
        {
            // The result is applied even when empty, since GetFloatNumByMarkets turns any failure
            // into an empty list.
            var dataList = await GetFloatNumByMarkets(new MarketRequestModel(defaults_special_decimal.to_dynamic_market, RequestTypeEnum.ByMarket, new List<string>{
                        StaticString.VolumeUnit,
                        StaticString.CodeUnit,
                        StaticString.CodeDecimal,
                        StaticString.PriceDecimal }),
                        forceRequest,
                        recreateFile);

            UpdateMarketDefaults(dataList);
        }

        /// <summary>
        /// 获取全局小数位 by 市场
        /// </summary>
        /// <param name="requestModel">请求入参</param>
        /// <param name="forceRequest">是否强制请求，是-请求最新数据并写入数据，不是-查询本地数据</param>
        /// <returns></returns>
        public static async Task<List<KeyValuePair<Weldalio.Core.Market, List<KeyValuePair<string, string>>>>> GetFloatNumByMarkets(MarketRequestModel requestModel, bool forceRequest, bool recreateFile)
        {
            try
            {
                List<Market> marketCodeList = new List<Market>();
                // Only ByMarket requests supply markets. Any other request type leaves the list
                // empty, so no download runs and only the INI data already held is returned.
                if (requestModel._requestType == RequestTypeEnum.ByMarket)
                {
                    marketCodeList = requestModel._markets;
                }
                return await GetDecimalByMarket(marketCodeList, requestModel._iniNodes, forceRequest, recreateFile);
            }
            catch (Exception)
            {
                // Swallowing the exception gives the caller an empty list, so UpdateMarketDefaults
                // then has nothing to apply.
                return new List<KeyValuePair<Market, List<KeyValuePair<string, string>>>>();
            }
        }

        /// <summary>
        /// 批量获取市场证券全局小数位
        /// </summary>
        /// <param name="searchMarketList">市场列表</param>
        /// <param name="iniNodes">过滤的ini节点</param>
        /// <returns></returns>
        public static async Task<List<KeyValuePair<Weldalio.Core.Market, List<KeyValuePair<string, string>>>>> GetDecimalByMarket(List<Market> searchMarketList, List<string> iniNodes, bool forceRequest, bool recreateFile)
        {
            List<string> searchStr = new List<string>();
            // Markets rejected by IsNullOrBad are skipped. A market with a nonzero OldID is queued
            // as that number's string, which Market.Parse turns back into a Market before the
            // download.
            foreach (var market in searchMarketList)
            {
                if (!Market.IsNullOrBad(market))
                {
                    if (market.Info.OldID == 0)
                    {
                        searchStr.Add(market.ToString());
                    }
                    else
                    {
                        searchStr.Add(market.Info.OldID.ToString());
                    }
                }
            }

            // 强制刷新时，异步设置小数位
            if (forceRequest)
            {
                // With forceRequest, settings already held in the INI data are applied before any
                // download; the caller applies them again after the downloads.
                var dataList = GetAllSecurityDecimal();
                // Awaited, so this update finishes before the downloads and the later update by
                // the caller.
                await Task.Run(() => UpdateMarketDefaults(dataList));
            }

            if (recreateFile)
            {
                // Runs once, before any download below; recreateFile is also passed on to each
                // write.
                MarketIniManager.RecreateMarketIni();
            }

            // Distinct drops repeated query strings, so two markets sharing an OldID are fetched
            // once. The downloads run one after another, in list order.
            foreach (var searchItem in searchStr.Distinct().ToList())
            {
                await ReqMarketIniToGetDecimalByMarket(Market.Parse(searchItem), recreateFile);
            }

            return GetAllSecurityDecimal();
        }

        /// <summary>
        /// 遍历请求市场节点数据
        /// </summary>
        /// <param name="market">市场</param>
        /// <param name="recreateFile">是否重建市场ini文件</param>
        /// <returns></returns>
        public static async Task ReqMarketIniToGetDecimalByMarket(Market market, bool recreateFile)
        {
            // The request is awaited outside the try, so its exceptions reach the caller. A null
            // or empty StringData returns without writing anything.
            var res = await StockCommonClass.RequestMarketDailyInfo(market);
            try
            {
                var data = res.StringData;
                if (string.IsNullOrEmpty(data))
                {
                    return;
                }

                MarketIniManager.WriteTempMarketAndInit(data, recreateFile);
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError(e.ToString());
            }
        }

        /// <summary>
        /// 获取板块全部市场的证券小数位
        /// </summary>
        /// <returns></returns>
        public static List<KeyValuePair<Weldalio.Core.Market, List<KeyValuePair<string, string>>>> GetAllSecurityDecimal()
        {
            // This node list is fixed and does not depend on the iniNodes of any request.
            List<string> iniNodes = new List<string>() { StaticString.VolumeUnit, StaticString.CodeUnit, StaticString.CodeDecimal, StaticString.PriceDecimal };
            var result = new List<KeyValuePair<Market, List<KeyValuePair<string, string>>>>();
            // Adds one result entry per dictionary section, keyed by Market.Parse of the section
            // name.
            foreach (KeyValuePair<string, IniSection> market in MarketIniManager.MarketIniDictionary)
            {
                List<KeyValuePair<string, IniSection>> list = new List<KeyValuePair<string, IniSection>>()
                {
                    market
                };
                result.Add(CombineSecurityDecimal(market.Key, list, iniNodes));

            }
            return result;
        }

        /// <summary>
        /// 组装板块证券的小数位
        /// </summary>
        /// <param name="marketCode">市场代码</param>
        /// <param name="codeLists">市场ini节点</param>
        /// <param name="iniNodes">过滤的ini节点</param>
        /// <returns></returns>
        public static KeyValuePair<Market, List<KeyValuePair<string, string>>> CombineSecurityDecimal(string marketCode, List<KeyValuePair<string, IniSection>> codeLists, List<string> iniNodes)
        {
            // The value list starts empty, so a market with no matching keys stays in the result
            // with an empty list, and GetFilerData later drops it.
            KeyValuePair<Market, List<KeyValuePair<string, string>>> secuDecimal = new KeyValuePair<Market, List<KeyValuePair<string, string>>>(Market.Parse(marketCode), new List<KeyValuePair<string, string>>());

            foreach (var dictionarys in codeLists)
            {
                foreach (var itemIniNode in iniNodes.Distinct())
                {
                    // Matching is by substring, so every key that contains the node name adds a
                    // pair, and each pair is labelled with the node name itself. For example, keys
                    // "PriceDecimal" and "PriceDecimalX" both add a "PriceDecimal" pair, and
                    // GetFilerData keeps only the first one.
                    IEnumerable<KeyValuePair<string, string>> filterStr = dictionarys.Value.Where(q => q.Key.Contains(itemIniNode));

                    if (filterStr.Count() != 0)
                    {
                        var newFloatList = new List<KeyValuePair<string, string>>();
                        foreach (var prop in filterStr)
                        {
                            newFloatList.Add(new KeyValuePair<string, string>(itemIniNode, prop.Value.ToString()));
                        }
                        secuDecimal.Value.AddRange(newFloatList);
                    }
                }
            }
            return secuDecimal;
        }
    }
}
