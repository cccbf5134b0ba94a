/*
 * Gathers futures securities from four exchange markets and two blocks, fetches a commodity-index
 * mapping over HTTP, and serves both through async getters. The constructor starts InitData, which
 * runs three steps in order: ReqeustMarketAndReturnSecurityList fills the static
 * _hyflSecurityList, InitCommodityIndex fills _dicCommodityIndex, and InitKindSecurityDictionary
 * groups that list into _dicKindSecurities by upper-cased type string. GetKindIndexSecurity joins
 * the two dictionaries: a code maps to type strings, and each type string maps to its securities.
 * A refresh through GetAllSecurities refills only the list, so the grouping built at start-up
 * stays as it was.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk.FuturePro
{
    public class IndustrySecurityClass
    {
        /// <summary>
        /// Set by Getinstance on its first call; instances made through the public constructor are
        /// not stored here.
        /// </summary>
        private static IndustrySecurityClass _instance;

        private static object _lock = new object();

        /// <summary>
        /// Task of InitData, started by the constructor; the getters await it only while it is not
        /// yet completed, so later calls read the dictionaries directly.
        /// </summary>
        private Task _initTask;

        /// <summary>
        /// 存储每种类型对应的证券列表
        /// </summary>
        private Dictionary<string, List<Security>> _dicKindSecurities = new Dictionary<string, List<Security>>();

        /// <summary>
        /// 存储品种对应的钮扣指数
        /// </summary>
        private Dictionary<string, List<string>> _dicCommodityIndex = new Dictionary<string, List<string>>();
        /// <summary>
        /// 获取品种对应的钮扣指数的字典
        /// </summary>
        /// <returns>
        /// 包含品种代码(键)及其对应钮扣指数列表(值)的字典。
        /// </returns>
        public async Task<Dictionary<string, List<string>>> GetDicCommodityIndex()
        {
            if (_initTask != null && !_initTask.IsCompleted)
            {
                // Every public getter waits for an initial load still running, so callers never see
                // half-filled dictionaries; a faulted load throws only to the calls waiting on it.
                await _initTask;
            }
            // Returns the stored dictionary itself, not a copy; after a successful load it is the
            // one InitCommodityIndex assigned, not the empty one created with the field.
            return _dicCommodityIndex;
        }
        /// <summary>
        /// Static, so every instance shares one list; it is cleared and refilled in place, so a
        /// reference returned by GetAllSecurities sees later refreshes.
        /// </summary>
        static List<Security> _hyflSecurityList = new List<Security>();
        /// <summary>
        /// 获取IndustrySecurityClass类的单例实例
        /// </summary>
        /// <returns>IndustrySecurityClass的单例实例</returns>
        public static IndustrySecurityClass Getinstance()
        {
            // Double-checked locking: the outer test skips the lock once the instance exists, and
            // the inner test stops two threads that both saw null from creating two instances.
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new IndustrySecurityClass();
                    }
                }
            }
            return _instance;
        }
        public IndustrySecurityClass()
        {
            // InitData runs up to its first await here and continues in the background; the task
            // is kept so that each getter can wait for it.
            _initTask = InitData();
        }

        /// <summary>
        /// 获取商品指数的证券列表
        /// </summary>
        /// <returns>商品指数证券列表</returns>
        public async Task<List<Security>> GetCommoditySecurity()
        {
            if (_initTask != null && !_initTask.IsCompleted)
            {
                await _initTask;
            }
            // One Security in Markets.CommodityIndex per mapping key, in dictionary order; the
            // result is empty if the index request failed or returned nothing.
            List<Security> result = new List<Security>();
            foreach (var item in _dicCommodityIndex.Keys)
            {
                Security se = new Security(Markets.CommodityIndex, new Code(item));
                result.Add(se);
            }
            return result;
        }

        /// <summary>
        /// 根据给定的代码获取对应的钮扣指数合同列表。
        /// </summary>
        /// <param name="code">代码</param>
        /// <returns>对应的钮扣指数合同列表</returns>
        public async Task<List<Security>> GetKindIndexSecurity(string code)
        {
            if (_initTask != null && !_initTask.IsCompleted)
            {
                await _initTask;
            }
            List<Security> result = new List<Security>();
            List<string> listCommodityIndex;
            // An unknown code yields an empty list. Type strings are looked up with the
            // dictionary's default case-sensitive comparison, and _dicKindSecurities keys are
            // upper-case, so a type string in another case finds nothing.
            if (_dicCommodityIndex.TryGetValue(code, out listCommodityIndex))
            {
                foreach (var item in listCommodityIndex)
                {
                    List<Security> listSecurity;
                    if (_dicKindSecurities.TryGetValue(item, out listSecurity) && listSecurity.Count > 0)
                    {
                        // Keeps only securities that SecurityHelper.IsFuturesDIYIndex accepts;
                        // Distinct removes repeats within one type only, so a security reached
                        // through two type strings is added twice.
                        List<Security> listIfByCodeIndex = listSecurity.Where(p => SecurityHelper.IsFuturesDIYIndex(p)).Distinct().ToList();
                        if (listIfByCodeIndex.Count > 0)
                        {
                            result.AddRange(listIfByCodeIndex);
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// 初始化钮扣指数
        /// </summary>
        /// <returns></returns>
        private async Task InitCommodityIndex()
        {
            string resStr = string.Empty;
            // Fetches only while the dictionary is empty, so a call after a successful load makes
            // no request and leaves resStr empty.
            if (_dicCommodityIndex.Count < 1)
            {
                resStr = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.UrlCommodityIndexVariety), "application/x-www-form-urlencoded", 4000, null, null, null);
            }
            // An empty response, or no request at all, leaves _dicCommodityIndex unchanged.
            if (!string.IsNullOrEmpty(resStr))
            {
                Newtonsoft.Json.Linq.JObject jObject = JsonHelper.GetJObjectByString(resStr);
                JToken codeToken = jObject["code"];
                // Any code other than "0" is logged with its message, and the existing dictionary
                // is kept.
                if (codeToken.ToString() != "0")
                {
                    LogHelper.Quote.LogError(string.Format("Request CommodityIndex error,code：{0},msg：{1}", codeToken, jObject["msg"]));
                    return;
                }
                // The data field is read as a string and parsed again as a map from code to a list
                // of type strings, replacing the dictionary as a whole.
                _dicCommodityIndex = JsonHelper.DeserializeObjectByString<Dictionary<string, List<string>>>(jObject["data"].ValueAsString(), false);
            }
        }

        /// <summary>
        /// 初始化_dicKindSecurities
        /// </summary>
        private void InitKindSecurityDictionary()
        {
            // Appends to _dicKindSecurities without clearing it; InitData calls it once, after the
            // list is filled, and running it again would add every security a second time.
            foreach (Security item in _hyflSecurityList)
            {
                // Securities whose GetTypeStr result is empty are skipped; upper-casing puts type
                // strings that differ only in case under one key, e.g. "cu" and "CU" both land
                // under "CU".
                string code = StringHelperClass.GetTypeStr(item.Code.ToString());
                if (!string.IsNullOrEmpty(code))
                {
                    string upperCode = code.ToUpper();
                    List<Security> listVal;
                    // The first security of a type creates its list, and later ones are appended,
                    // keeping the order of _hyflSecurityList.
                    if (_dicKindSecurities.TryGetValue(upperCode, out listVal))
                    {
                        listVal.Add(item);
                    }
                    else
                    {
                        _dicKindSecurities[upperCode] = new List<Security>
                        {
                            item
                        };
                    }
                }
            }
        }

        /// <summary>
        /// 获取所有证券列表的异步方法
        /// </summary>
        /// <param name="ifRefresh">指示是否刷新_hyflSecurityList的标志 默认为false</param>
        /// <returns>包含所有证券信息的列表</returns>
        public async Task<List<Security>> GetAllSecurities(bool ifRefresh = false)
        {
            if (_initTask != null && !_initTask.IsCompleted)
            {
                await _initTask;
            }
            // A refresh re-requests every market and block and refills the shared list, but
            // _dicKindSecurities keeps the grouping from the initial load.
            if (ifRefresh)
            {
                await ReqeustMarketAndReturnSecurityList();
            }
            return _hyflSecurityList;
        }

        /// <summary>
        /// Filters the same list with SecurityHelper.IsFuturesDIYIndex into a new list on each
        /// call; ifRefresh is passed straight through.
        /// </summary>
        public async Task<List<Security>> GetAllIndexSecurities(bool ifRefresh = false)
        {
            return (await GetAllSecurities(ifRefresh)).Where(p => SecurityHelper.IsFuturesDIYIndex(p)).ToList();
        }
        /// <summary>
        /// 请求市场数据并填充证券列表的异步方法
        /// </summary>
        /// <returns>异步任务</returns>
        private async Task ReqeustMarketAndReturnSecurityList()
        {
            // The six requests are awaited one after another; each exchange list is sorted
            // ascending by security_name.
            var dataResponse = await NewProtocol.DataCenter.RequestMarketSecurityListV2(Markets.ShangHaiFutures, 0, 0, (Field) QuoteFields.security_name, SortOrder.Ascend);
            MarketListReplyData reply = new MarketListReplyData(dataResponse);

            var dataResponseDaLian = await NewProtocol.DataCenter.RequestMarketSecurityListV2(Markets.DaLianFutures, 0, 0, (Field) QuoteFields.security_name, SortOrder.Ascend);
            MarketListReplyData replyDaLian = new MarketListReplyData(dataResponseDaLian);

            var dataResponseZhengZhou = await NewProtocol.DataCenter.RequestMarketSecurityListV2(Markets.ZhengZhouFutures, 0, 0, (Field) QuoteFields.security_name, SortOrder.Ascend);
            MarketListReplyData replyZhengZhou = new MarketListReplyData(dataResponseZhengZhou);


            var dataResponse_guangzhou = await NewProtocol.DataCenter.RequestMarketSecurityListV2(Markets.GuangZhouFutures, 0, 0, (Field) QuoteFields.security_name, SortOrder.Ascend);
            MarketListReplyData reply_guangzhou = new MarketListReplyData(dataResponse_guangzhou);

            SortArgs args = new SortArgs(0, 0, SortOrder.Ascend, (Field) QuoteFields.security_name);
            // The index-futures and treasury-futures blocks come through the sorted-collection
            // request, with the same ascending security_name sort as the exchange lists.
            var dataResponse1 = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.index_futures.id, args);
            SortedCollectionReplyData replyIndexFuture = new SortedCollectionReplyData(dataResponse1, args);

            //请求国债期货指数
            SortArgs argsGuoZhai = new SortArgs(0, 0, SortOrder.Ascend, (Field) QuoteFields.security_name);
            var dataResponseGuoZhai = await NewProtocol.DataCenter.RequestSortedCollectionV2(Blocks.country_futures.id, argsGuoZhai);
            SortedCollectionReplyData replyGuoZhaiFuture = new SortedCollectionReplyData(dataResponseGuoZhai, argsGuoZhai);

            // The list is emptied only once every reply is in. Index and treasury-futures blocks
            // are appended first, then the exchanges; any reply without securities is skipped.
            _hyflSecurityList.Clear();
            if (replyIndexFuture.securities != null)
            {
                _hyflSecurityList.AddRange(replyIndexFuture.securities);
            }
            if (replyGuoZhaiFuture.securities != null)
            {
                _hyflSecurityList.AddRange(replyGuoZhaiFuture.securities);
            }
            if (reply.securities != null)
            {
                _hyflSecurityList.AddRange(reply.securities);
            }
            if (replyDaLian.securities != null)
            {
                _hyflSecurityList.AddRange(replyDaLian.securities);
            }
            if (replyZhengZhou.securities != null)
            {
                _hyflSecurityList.AddRange(replyZhengZhou.securities);
            }
            if (reply_guangzhou.securities != null)
            {
                _hyflSecurityList.AddRange(reply_guangzhou.securities);
            }
        }

        /// <summary>
        /// 初始化市场合同列表和钮扣指数
        /// </summary>
        /// <returns>无返回值的异步方法</returns>
        private async Task InitData()
        {
            // Order matters: the grouping step reads the list filled first. If a step throws, the
            // later steps do not run and _initTask ends faulted.
            await ReqeustMarketAndReturnSecurityList();
            await InitCommodityIndex();
            InitKindSecurityDictionary();
        }
    }
}
