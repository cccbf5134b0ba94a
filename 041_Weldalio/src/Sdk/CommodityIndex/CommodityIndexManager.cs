/*
 * Fetches two commodity-index lists over HTTP and keeps them in memory: the index securities and a
 * map from string keys to string lists. Each getter sends a request only while its collection is
 * empty. It checks that the JSON "code" field reads "0" and then fills the collection from "data".
 * A non-zero code is logged and the collection is returned still empty, so the next call requests
 * again. GetInstance builds the single instance with a double-checked lock.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading.Tasks;
using Jalsavan.Sdk;

namespace Weldalio.Sdk.CommodityIndex
{
    public class CommodityIndexManager
    {
        public static CommodityIndexManager _instance;

        private static object syncLock = new object();

        /// <summary>
        /// 使用单例模式采用局部锁的方法来创建实例
        /// </summary>
        /// <returns></returns>
        public static CommodityIndexManager GetInstance()
        {
            // The outer check skips the lock once the instance exists; the inner check stops a
            // second thread that waited on the lock from creating another instance.
            if (_instance == null)
            {
                lock (syncLock)
                {
                    if (_instance == null)
                    {
                        _instance = new CommodityIndexManager();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// Filled once from the first successful reply and returned as-is on later calls.
        /// </summary>
        private List<Security> _commoditySecurity = new List<Security>();

        private Dictionary<string, List<string>> _dicCommodityVariety = new Dictionary<string, List<string>>();



        public async Task<List<Security>> GetCommodityIndexList()
        {
            // An empty collection triggers a request, so an empty response or a reply with no
            // items leads to another request on the next call.
            if (_commoditySecurity.Count < 1)
            {
                var ret = await RequestCommodityIndex();
                if (!string.IsNullOrEmpty(ret))
                {
                    var commodityIndexJobj = JsonHelper.GetJObjectByString(ret);
                    var Respcode = commodityIndexJobj["code"];
                    if (Respcode.ToString() != "0")
                    {
                        LogHelper.Quote.LogError($"Request GetCommodityIndexList Error,code：{Respcode}," +
                            $"msg：{commodityIndexJobj["msg"]}");
                        return _commoditySecurity;
                    }
                    // Each item is parsed on its own; an item that throws, for example through a
                    // missing market or code, is logged and skipped, and the remaining items are
                    // still read.
                    foreach (var item in commodityIndexJobj["data"].Children())
                    {
                        try
                        {
                            Security tempSecurity = new Security(item["market"].ToString(), new Code(item["code"].ToString()));
                            // Duplicates in the reply are dropped through Contains, which relies
                            // on Security's equality.
                            if (!_commoditySecurity.Contains(tempSecurity))
                            {
                                _commoditySecurity.Add(tempSecurity);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Quote.LogError($"Analysis UrlCommodityIndexSecurities Error:{ex}");
                        }
                    }
                }

            }

            return _commoditySecurity;
        }

        public async Task<Dictionary<string, List<string>>> GetCommodityIndexVariety()
        {
            if (_dicCommodityVariety.Count < 1)
            {
                var ret = await RequestCommodityIndexVariety();
                if (!string.IsNullOrEmpty(ret))
                {
                    var varietyIndexJObj = JsonHelper.GetJObjectByString(ret);
                    var Respcode = varietyIndexJObj["code"];
                    // A non-zero code is logged and the current, still-empty dictionary is
                    // returned without reading the data field.
                    if (Respcode.ToString() != "0")
                    {
                        LogHelper.Quote.LogError($"Request GetCommodityIndexVariety Error,code：{Respcode}," +
                            $"msg：{varietyIndexJObj["msg"]}");
                        return _dicCommodityVariety;
                    }
                    // The "data" token is turned back into a string and deserialized, and the
                    // result replaces the whole dictionary rather than merging into it.
                    _dicCommodityVariety = JsonHelper.DeserializeObjectByString<Dictionary<string, List<string>>>(varietyIndexJObj["data"].ValueAsString());
                }

            }

            return _dicCommodityVariety;
        }
        private async Task<string> RequestCommodityIndex()
        {
            var ret = string.Empty;

            // The URL comes from HttpManager for this UrlType; an empty result leaves the caller's
            // collection empty.
            ret = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.UrlCommodityIndexSecurities), "application/x-www-form-urlencoded");
            return ret;
        }
        private async Task<string> RequestCommodityIndexVariety()
        {
            var ret = string.Empty;

            ret = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.UrlCommodityIndexVariety), "application/x-www-form-urlencoded");
            return ret;
        }
    }
}
