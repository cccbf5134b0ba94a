/*
 * Wraps the HTTP calls of a cloud alert service so the client can create, read, update and delete
 * price and anomaly alerts, and list indicator alerts, for futures and option contracts. Each
 * public call builds a URL from HttpManager, fetches a fresh cookie, sends the shared header
 * dictionary and reads a JSON envelope whose "status_code" must be the string "0". Every failure
 * path returns error code -1 with a message rather than throwing, and caught exceptions are also
 * logged. Add, batch add and update first call GetPushInfo and embed its result in the request
 * body. The two Parse methods turn response arrays into WarnDataModel objects, and the two Convert
 * methods map between local condition types and server condition ids.
 */
using System.Text.Json.Nodes;
using System.Web;
using end_handler;
using Flight.API;
using Flight.Base;
using Weldalio.Client;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.GlobalContext;
using Weldalio.Helper;
using Weldalio.Util;
using System.Collections.Concurrent;
using static Weldalio.Core.TradeCodeHelper;
using Jalsavan.Sdk;
using Weldalio.Api.QuoteService;
using Flight.HeConServer;

namespace Weldalio.Sdk.Warn
{
    /// <summary>
    /// 推送助手工具类
    /// </summary>
    public class WarnHelper
    {
        /// <summary>
        /// Sent with every request except the push info lookup. Client-Version is read once, when
        /// the type is initialized, so it stays fixed for the life of the process.
        /// </summary>
        private static Dictionary<string, string> _headerDictionary = new Dictionary<string, string>
        {
            { "X-Source", "futures-pc" },
            { "Client-Version", ApplicationHelper.GetExeVersion() }
        };

        /// <summary>
        /// A new GUID is made once per process, in the 36-character hyphenated "D" format. It is
        /// sent as device_id when adding, batch adding, updating and deleting, so after a restart
        /// the server sees a different device id.
        /// </summary>
        public static readonly string DeviceId = Guid.NewGuid().ToString("D");

        /// <summary>
        /// CHANNEL goes into every request body and into the push info query. APPNAME is sent only
        /// by the add, batch add and update calls.
        /// </summary>
        private const string CHANNEL = "JALSAVAN_MOBILE";
        private const string APPNAME = "QHT";

        public const string FRONT_PRICE_WARN = "anomaly"; //异动
        public const string FRONT_INDICATOR_WARN = "indicator"; //指标预警

        /// <summary>
        /// 存储是否为云端市场，来做缓存，防止运行时动态改变市场范围
        /// </summary>
        private static System.Collections.Concurrent.ConcurrentDictionary<Market, bool> _dicIsCloudMarket = new System.Collections.Concurrent.ConcurrentDictionary<Market, bool>();

        /// <summary>
        /// 市场过滤
        /// </summary>
        /// <param name="market"></param>
        /// <returns></returns>
        public static bool IsCloudMarket(Market market)
        {
            // The answer is worked out once per market and then cached, so later calls return the
            // first answer for the rest of the process even if the market checks would now answer
            // differently.
            bool result = false;

            // Two threads can miss the cache at once. Each then computes a result, and the indexer
            // write below lets the last writer win instead of throwing on a duplicate key.
            if (!_dicIsCloudMarket.TryGetValue(market, out result))
            {
                // A market counts as cloud-backed when it is China futures only, or when it is one
                // of the five option markets listed here. Every other market, including any other
                // option market, gets false.
                if (market.IsOnlyChinaFutures() || market.IsOneOf(Markets.DLOption, Markets.SHOption, Markets.ZZOption, Markets.IndexOption, Markets.GZOption))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }

                _dicIsCloudMarket[market] = result;
            }

            return result;
        }

        /// <summary>
        /// 获取所有云端异动预警
        /// </summary>
        /// <returns></returns>
        public static async Task<ResultInfo<List<WarnDataModel>>> GetAllAnomalyWarnList()
        {
            try
            {
                // The URL comes from the URL table with no parameters. The GET below carries a
                // form content type but no body.
                var url = HttpManager.GetReplaceUrl(UrlType.GetAllAnomalyWarnList);
                var param = string.Empty;

                // A cookie is forced on every call rather than reused, so each request carries the
                // current login session.
                var cookie = await CookieManager.ForceGetCookie();

                string jsonresult = await HttpHelper.HttpGetStringAsync(url, "application/x-www-form-urlencoded", 4000, null, cookie, _headerDictionary);

                JsonObject jResult = JsonHelper.GetJObjectByString(jsonresult);

                // A null here means the body was not a valid JSON object, for example an empty or
                // HTML reply.
                if (jResult == null)
                {
                    return new ResultInfo<List<WarnDataModel>>(-1, "GetAllAnomalyWarnList response is not valid json", null);
                }

                // The status is compared as a string. A missing status, or any value other than
                // "0", is treated as a server error and its status_msg (or "") is passed back.
                var statusCode = jResult["status_code"]?.ToString();
                if (string.IsNullOrEmpty(statusCode) || statusCode != "0")
                {
                    return new ResultInfo<List<WarnDataModel>>(-1, jResult["status_msg"]?.ToString() ?? "", null);
                }
                else
                {
                    // If "data" is missing or is not an array, the as-cast yields null and the
                    // parser returns an empty list, so the caller still gets code 0 with no
                    // alerts.
                    var warnData = ParseAllAnomalyWarnData(jResult["data"] as JsonArray);
                    return new ResultInfo<List<WarnDataModel>>(0, "ok", warnData);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged under this method's tag, and its message becomes the
                // error text of the -1 result.
                APMLogger.AddQuoteExceptionAndLocal(ex, "WarnHelper.GetAllAnomalyWarnList", "");
                return new ResultInfo<List<WarnDataModel>>(-1, ex.Message, null);
            }
        }

        /// <summary>
        /// 获取所有指标预警，传入securityCode获取单股指标预警创建预警数量
        /// </summary>
        /// <param name="securityCode">6位代码</param>
        /// <returns></returns>
        public static async Task<ResultInfo<List<WarnDataModel>>> GetIndicatorWarnList(string securityCode = null)
        {
            try
            {
                var url = HttpManager.GetReplaceUrl(UrlType.GetIndicatorWarnList);

                // The security code is formatted into the URL template only when it is given.
                // Otherwise the template is used unchanged, which asks for the alerts of all
                // securities.
                if (!string.IsNullOrEmpty(securityCode))
                {
                    url = string.Format(url, securityCode);
                }

                var param = string.Empty;

                var cookie = await CookieManager.ForceGetCookie();

                string jsonresult = await HttpHelper.HttpGetStringAsync(url, "application/x-www-form-urlencoded", 4000, null, cookie, _headerDictionary);

                JsonObject jResult = JsonHelper.GetJObjectByString(jsonresult);

                if (jResult == null)
                {
                    return new ResultInfo<List<WarnDataModel>>(-1, "GetAllIndicatorWarnList response is not valid json", null);
                }

                var statusCode = jResult["status_code"]?.ToString();
                if (string.IsNullOrEmpty(statusCode) || statusCode != "0")
                {
                    return new ResultInfo<List<WarnDataModel>>(-1, jResult["status_msg"]?.ToString() ?? "", null);
                }
                else
                {
                    // Indicator entries that lack a market, code or name are dropped by the
                    // parser, so the returned count can be lower than the server's array length.
                    var warnData = ParseAllIndicatorWarnData(jResult["data"] as JsonArray);
                    return new ResultInfo<List<WarnDataModel>>(0, "ok", warnData);
                }
            }
            catch (Exception ex)
            {
                // The log tag is "GetAllIndicatorWarnList", not this method's name, so search the
                // logs with that string.
                APMLogger.AddQuoteExceptionAndLocal(ex, "WarnHelper.GetAllIndicatorWarnList", "");
                return new ResultInfo<List<WarnDataModel>>(-1, ex.Message, null);
            }
        }

        /// <summary>
        /// 获取云端异动预警信息
        /// </summary>
        /// <param name="warnId"></param>
        /// <returns></returns>
        public static async Task<ResultInfo<WarnDataModel>> GetAnomalyWarn(string warnId)
        {
            try
            {
                // The warn id is placed into the URL template as it is, with no encoding.
                string url = string.Format(HttpManager.GetReplaceUrl(UrlType.GetSingleAnomalyWarn), warnId);
                string param = string.Empty;

                string cookie = await CookieManager.ForceGetCookie();

                string jsonresult = await HttpHelper.HttpGetStringAsync(url, "application/x-www-form-urlencoded", 4000, null, cookie, _headerDictionary);

                JsonObject jResult = JsonHelper.GetJObjectByString(jsonresult);

                if (jResult == null)
                {
                    return new ResultInfo<WarnDataModel>(-1, "addwarn response is not valid json", null);
                }

                string statusCode = jResult["status_code"]?.ToString();
                if (string.IsNullOrEmpty(statusCode) || statusCode != "0")
                {
                    return new ResultInfo<WarnDataModel>(-1, jResult["status_msg"]?.ToString() ?? "", null);
                }
                else
                {
                    // A "data" value that is not an object, or that has no parsable condition,
                    // gives a null model. The result is still code 0 in that case, so callers must
                    // check Data for null.
                    var singleWarnData = ParseSingleWarnData(jResult["data"] as JsonObject);
                    return new ResultInfo<WarnDataModel>(0, "ok", singleWarnData);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "WarnHelper.GetWarn", "");
                return new ResultInfo<WarnDataModel>(-1, ex.Message, null);
            }
        }

        /// <summary>
        /// 添加价格预警
        /// </summary>
        /// <param name="warnData"></param>
        /// <returns></returns>
        public static async Task<ResultInfo<string>> AddPriceWarn(WarnDataModel warnData)
        {
            try
            {
                if (warnData == null)
                {
                    return new ResultInfo<string>(-1, "argument can not be null", null);
                }

                // Only the two price conditions, rising to and falling to a price, may be created
                // here. The other anomaly types are refused before any network call.
                if (warnData.warn_type != WarnCondType.GJSZ && warnData.warn_type != WarnCondType.GJXD)
                {
                    return new ResultInfo<string>(-1, $"PriceWarn not support unprice warn {warnData.warn_type}", null);
                }

                Security security = warnData.security;

                // Uses the cached market check, so only China futures and the five listed option
                // markets get through.
                if (!IsCloudMarket(security.Market))
                {
                    return new ResultInfo<string>(-1, $"PriceWarn not support market: {security.Market}", null);
                }

                var pushInfoRes = await GetPushInfo();
                if (pushInfoRes.IsError)
                {
                    // The push info failure is returned unchanged, because it already has this
                    // method's ResultInfo<string> type.
                    return pushInfoRes;
                }

                // The push info string must parse as a JSON array. It is parsed only to check its
                // shape and is then serialized again below.
                var JobjpushInfo = JsonHelper.DeserializeObjectByString<JsonArray>(pushInfoRes.Data);

                if (JobjpushInfo == null)
                {
                    return new ResultInfo<string>(-1, "PushInfo is not valid jsonarray," + pushInfoRes.Data, null);
                }

                // The order code is resolved only so that Code_F can supply the contract's Chinese
                // name for security_name.
                string cntionSign = await FutureHelper.GetQuamevikOrderCode(security);
                Code_F match_future = new Code_F(cntionSign);

                var url = HttpManager.GetReplaceUrl(UrlType.AddPriceWarn);

                var js_index = new JsonObject();
                // The condition is sent as the decimal string of the enum value, and its futures
                // or option variant is chosen from the market. For example, GJSZ on a China
                // futures market becomes PRICE_RISE_FUTURES.
                js_index["condId"] = ((int)ConvertWarnTypeToCondId(warnData.warn_type, warnData.security.Market)).ToString();
                js_index["indexValue"] = warnData.value;

                var js_array = new JsonArray();
                js_array.Add(js_index);

                // warn_indexes and push_info are serialized to strings, so the server receives
                // JSON text inside string fields, not nested arrays.
                var warn_index = JsonParser.Instanse.Serialize(js_array);
                var pushinfo = JsonParser.Instanse.Serialize(JobjpushInfo);

                var js_warn = new JsonObject();
                js_warn["market"] = security.Market.ToString();
                js_warn["security_code"] = (security.Code).ToString();
                js_warn["security_name"] = match_future.GetChineseName();
                js_warn["warn_type"] = "0";
                // A single add always sends frequency "0". Batch add sends "1" or "2" from the
                // alert mode, and update sends the model's own Frequency.
                js_warn["frequency"] = (0).ToString();
                js_warn["push_info"] = pushinfo;
                js_warn["warn_indexes"] = warn_index;
                js_warn["channel"] = CHANNEL;
                js_warn["app_name"] = APPNAME;
                js_warn["device_id"] = DeviceId;

                var data = js_warn.ToJsonString();

                var cookie = await CookieManager.ForceGetCookie();

                // The request is a JSON POST with the shared headers and a fresh cookie.
                var jsonresult = await HttpHelper.HttpPostStringAsync(url, data, "application/json", 4000, null, cookie, _headerDictionary);

                var warnInfoJson = JsonHelper.GetJObjectByString(jsonresult);
                if (warnInfoJson == null)
                {
                    return new ResultInfo<string>(-1, "addwarn response is not valid json," + jsonresult, null);
                }

                var statusCode = warnInfoJson["status_code"]?.ToString();
                if (string.IsNullOrEmpty(statusCode) || statusCode != "0")
                {
                    return new ResultInfo<string>(-1, warnInfoJson["status_msg"]?.ToString() ?? "", null);
                }
                else
                {
                    // On success "data" holds the new cloud alert id as plain text. A missing or
                    // empty id is reported as a failure even though the status was "0".
                    string warnID = warnInfoJson["data"]?.ToString();

                    if (string.IsNullOrEmpty(warnID))
                    {
                        return new ResultInfo<string>(-1, "data in response is error", null);
                    }

                    return new ResultInfo<string>(0, "ok", warnID);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "WarnHelper.AddPriceWarn", "");
                return new ResultInfo<string>(-1, ex.Message, null);
            }
        }

        /// <summary>
        /// 批量添加价格预警,限制10条
        /// </summary>
        /// <returns>returns成功的预警信息</returns>
        public static async Task<ResultInfo<List<AddWarnResult>>> BatchAddPriceWarnLimit(List<WarnDataModel> warnDataList)
        {
            // Inputs are sent in pages of ten. For 23 alerts the loop posts three batches of 10,
            // 10 and 3 items, at offsets 0, 10 and 20.
            int batchSize = 10;
            int startIndex = 0;

            List<AddWarnResult> resultList = new List<AddWarnResult>();
            // The result list is filled with every input before any request is made, so an early
            // failure can still return all inputs. Only the batches already accepted have a
            // CloudWarnId. There is no try/catch in this method, so a null list throws instead of
            // returning -1. An empty list skips the loop and returns code 0 with an empty result.
            foreach (var warnData in warnDataList)
            {
                resultList.Add(new AddWarnResult()
                {
                    WarnData = warnData,
                });
            }

            while (startIndex < warnDataList.Count)
            {
                var pageList = warnDataList.Skip(startIndex).Take(batchSize).ToList();

                var batchRes = await BatchAddPriceWarn(pageList);
                // The first failed batch stops the loop, so later batches are never sent. Its
                // error code and message are returned along with the partly filled list.
                if (batchRes.IsError)
                {
                    return new ResultInfo<List<AddWarnResult>>(batchRes.ErrorNo, batchRes.ErrorMsg, resultList);
                }

                //成功的结果保存起来
                foreach (var successData in batchRes.Data)
                {
                    // Batch results are matched back by local WarnId. If two inputs share an id,
                    // only the first one found is updated. An item that got no id from the server
                    // copies over a null CloudWarnId.
                    var find = resultList.Find(r => r.WarnData.WarnId == successData.WarnData.WarnId);
                    if (find != null)
                    {
                        find.CloudWarnId = successData.CloudWarnId;
                    }
                }

                startIndex += batchSize;
            }

            return new ResultInfo<List<AddWarnResult>>(0, "ok", resultList);
        }

        /// <summary>
        /// 批量添加价格预警
        /// </summary>
        /// <param name="warnDataList"></param>
        /// <returns>returns云端预警ID:失败时为null</returns>
        public static async Task<ResultInfo<List<AddWarnResult>>> BatchAddPriceWarn(List<WarnDataModel> warnDataList)
        {
            try
            {
                // A null or empty list is refused here. The paged caller never passes an empty
                // page.
                if (warnDataList == null || warnDataList.Count <= 0)
                {
                    return new ResultInfo<List<AddWarnResult>>(-1, "argument can not be null", null);
                }

                var pushInfoRes = await GetPushInfo();
                if (pushInfoRes.IsError)
                {
                    // The push info error is rewrapped because this method returns a different
                    // result type than GetPushInfo.
                    return new ResultInfo<List<AddWarnResult>>(-1, pushInfoRes.ErrorMsg, null);
                }

                var pushInfo = JsonHelper.DeserializeObjectByString<JsonArray>(pushInfoRes.Data);

                if (pushInfo == null)
                {
                    return new ResultInfo<List<AddWarnResult>>(-1, "PushInfo is not valid jsonarray", null);
                }

                //本次提交的预警数据,索引和预警本地ID一一对应，用于从请求返回的索引转化为预警本地ID
                var jsonArrayWarn = new JsonArray();
                var uplodWarnList = new List<WarnDataModel>();

                // The push info is serialized once and the same string is shared by every item in
                // the batch.
                var pushInfoStr = JsonParser.Instanse.Serialize(pushInfo);

                var resultList = new List<AddWarnResult>();

                foreach (var warnData in warnDataList)
                {
                    Security security = warnData.security;
                    // Each item's order code is awaited in turn, so the batch is built one
                    // contract lookup at a time.
                    var match_future = new Code_F(await FutureHelper.GetQuamevikOrderCode(security));

                    var js_index = new JsonObject();
                    // Unlike the single add, nothing here checks the condition type or the market.
                    // Any type not handled by the converter is sent as PRICE_RISE_FUTURES.
                    js_index["condId"] = ((int)ConvertWarnTypeToCondId(warnData.warn_type, warnData.security.Market)).ToString();
                    js_index["indexValue"] = warnData.value;

                    var js_array = new JsonArray();
                    js_array.Add(js_index);
                    var warnIndex = JsonParser.Instanse.Serialize(js_array);

                    var js_warnItem = new JsonObject();
                    js_warnItem["market"] = security.Market.ToString();
                    js_warnItem["security_code"] = (security.Code).ToString();
                    js_warnItem["security_name"] = match_future.GetChineseName();
                    js_warnItem["warn_type"] = "0";
                    // The dictionary indexer throws if the Always mode key is missing. The outer
                    // catch then fails the whole batch with -1. "2" is sent when Always is set,
                    // otherwise "1".
                    js_warnItem["frequency"] = warnData.WarnModedic[WarnMode.Always] ? (2).ToString() : (1).ToString();
                    js_warnItem["push_info"] = pushInfoStr;
                    js_warnItem["warn_indexes"] = warnIndex;

                    jsonArrayWarn.Add(js_warnItem);

                    uplodWarnList.Add(warnData);
                    // resultList is built in the same order as warn_infos, so a position in the
                    // server reply maps straight to a result entry.
                    resultList.Add(new AddWarnResult()
                    {
                        WarnData = warnData,
                    });
                }

                if (jsonArrayWarn.Count <= 0)
                {
                    return new ResultInfo<List<AddWarnResult>>(-1, "addbatchwarn count <= 0", null);
                }

                var js_warn = new JsonObject();
                // warn_infos is sent as a real nested array, while each item's push_info and
                // warn_indexes fields are still JSON strings.
                js_warn["warn_infos"] = jsonArrayWarn;
                js_warn["channel"] = CHANNEL;
                js_warn["app_name"] = APPNAME;
                js_warn["device_id"] = DeviceId;

                var data = js_warn.ToJsonString();

                var cookie = await CookieManager.ForceGetCookie();

                var url = HttpManager.GetReplaceUrl(UrlType.BatchAddPriceWarn);

                string jsonresult = await HttpHelper.HttpPostStringAsync(url, data, "application/json", 4000, null, cookie, _headerDictionary);

                JsonObject obj = JsonHelper.GetJObjectByString(jsonresult);

                if (obj == null)
                {
                    return new ResultInfo<List<AddWarnResult>>(-1, "addwarn response is not valid json", null);
                }

                string statusCode = obj["status_code"]?.ToString();
                if (string.IsNullOrEmpty(statusCode) || statusCode != "0")
                {
                    return new ResultInfo<List<AddWarnResult>>(-1, obj["status_msg"]?.ToString() ?? "", null);
                }

                // The reply must be a non-empty array of index and id pairs. An empty array counts
                // as a failure, even with status "0".
                var listID = obj["data"] as JsonArray;

                if (listID == null || listID.Count <= 0)
                {
                    return new ResultInfo<List<AddWarnResult>>(-1, "data in response is error", null);
                }

                //保存创建成功的云端预警ID
                foreach (var item in listID)
                {
                    // index_id is the item's position in warn_infos. For example, an entry with
                    // index_id "2" and config_id "C9" sets resultList[2].CloudWarnId to "C9".
                    // Entries with an empty id, an index that will not parse, or an index out of
                    // range are skipped, and those alerts keep a null CloudWarnId while the call
                    // still returns 0.
                    string index = item["index_id"]?.ToString();
                    string cloudWarnId = item["config_id"]?.ToString();

                    int localIndex;
                    if (!string.IsNullOrEmpty(cloudWarnId) && int.TryParse(index, out localIndex) && (localIndex >= 0 && localIndex < resultList.Count))
                    {
                        resultList[localIndex].CloudWarnId = cloudWarnId;
                    }
                }

                return new ResultInfo<List<AddWarnResult>>(0, "ok", resultList);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "WarnHelper.AddBatchPriceWarn", "");
                return new ResultInfo<List<AddWarnResult>>(-1, ex.Message, null);
            }
        }

        /// <summary>
        /// 修改价格预警
        /// </summary>
        /// <param name="warnData"></param>
        /// <returns></returns>
        public static async Task<ResultInfo<string>> UpdatePriceWarn(WarnDataModel warnData)
        {
            try
            {
                if (warnData == null)
                {
                    return new ResultInfo<string>(-1, "argument can not be null", null);
                }

                if (warnData.warn_type != WarnCondType.GJSZ && warnData.warn_type != WarnCondType.GJXD)
                {
                    return new ResultInfo<string>(-1, $"PriceWarn not support unprice warn {warnData.warn_type}", null);
                }

                Security security = warnData.security;

                // This check calls the market methods directly instead of using the cached
                // IsCloudMarket, so the set of markets allowed here is decided by IsOption and not
                // by the five listed option markets.
                if (!security.Market.IsOnlyChinaFutures() && !security.Market.IsOption())
                {
                    return new ResultInfo<string>(-1, $"PriceWarn not support market: {security.Market}", null);
                }

                var pushInfoRes = await GetPushInfo();
                if (pushInfoRes.IsError)
                {
                    return pushInfoRes;
                }

                var JobjpushInfo = JsonHelper.DeserializeObjectByString<JsonArray>(pushInfoRes.Data);

                if (JobjpushInfo == null)
                {
                    return new ResultInfo<string>(-1, "PushInfo is not valid jsonarray," + pushInfoRes.Data, null);
                }

                string cntionSign = await FutureHelper.GetQuamevikOrderCode(security);
                Code_F match_future = new Code_F(cntionSign);

                var url = HttpManager.GetReplaceUrl(UrlType.UpdatePriceWarn);

                var js_index = new JsonObject();
                js_index["condId"] = ((int)ConvertWarnTypeToCondId(warnData.warn_type, warnData.security.Market)).ToString();
                js_index["indexValue"] = warnData.value;

                var js_array = new JsonArray();
                js_array.Add(js_index);

                var warn_index = JsonParser.Instanse.Serialize(js_array);
                var pushinfo = JsonParser.Instanse.Serialize(JobjpushInfo);

                var js_warn = new JsonObject();
                // The model's WarnId is sent as the server-side id. Models built by the Parse
                // methods take WarnId from the server's "id" field.
                js_warn["id"] = warnData.WarnId;
                js_warn["market"] = security.Market.ToString();
                js_warn["security_code"] = (security.Code).ToString();
                js_warn["security_name"] = match_future.GetChineseName();
                js_warn["warn_type"] = ("0");
                // The frequency is the numeric value of the model's Frequency enum, sent as a
                // string.
                js_warn["frequency"] = ((int)warnData.Frequency).ToString();
                js_warn["push_info"] = pushinfo;
                js_warn["warn_indexes"] = warn_index;
                js_warn["channel"] = CHANNEL;
                js_warn["app_name"] = APPNAME;
                js_warn["device_id"] = DeviceId;

                var data = js_warn.ToJsonString();

                var cookie = await CookieManager.ForceGetCookie();

                var jsonresult = await HttpHelper.HttpPostStringAsync(url, data, "application/json", 4000, null, cookie, _headerDictionary);

                var warnInfoJson = JsonHelper.GetJObjectByString(jsonresult);
                if (warnInfoJson == null)
                {
                    return new ResultInfo<string>(-1, "updatewarn response is not valid json," + jsonresult, null);
                }

                var statusCode = warnInfoJson["status_code"]?.ToString();
                if (string.IsNullOrEmpty(statusCode) || statusCode != "0")
                {
                    return new ResultInfo<string>(-1, warnInfoJson["status_msg"]?.ToString() ?? "", null);
                }
                else
                {
                    // Success carries no data, so Data is null whether the update succeeded or
                    // failed.
                    return new ResultInfo<string>(0, "ok", null);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "WarnHelper.UpdatePriceWarn", "");
                return new ResultInfo<string>(-1, ex.Message, null);
            }
        }

        /// <summary>
        /// 删除价格预警
        /// </summary>
        /// <param name="warnIds"></param>
        /// <returns></returns>
        public static async Task<ResultInfo<string>> DeletePriceWarn(string[] warnIds)
        {
            try
            {
                var url = HttpManager.GetReplaceUrl(UrlType.DeletePriceWarn);

                var js_warn = new JsonObject();

                JsonArray jarr = new JsonArray();
                // A null array throws here, and the catch turns that into -1. An empty array still
                // sends a request, with an empty "ids" list.
                foreach (var id in warnIds)
                {
                    jarr.Add(id);
                }

                js_warn["ids"] = jarr;
                // The delete body has channel and device_id but no app_name, unlike the add and
                // update bodies.
                js_warn["channel"] = CHANNEL;
                js_warn["device_id"] = DeviceId;

                var data = js_warn.ToJsonString();

                var cookie = await CookieManager.ForceGetCookie();

                var jsonresult = await HttpHelper.HttpPostStringAsync(url, data, "application/json", 4000, null, cookie, _headerDictionary);

                var warnInfoJson = JsonHelper.GetJObjectByString(jsonresult);

                if (warnInfoJson == null)
                {
                    return new ResultInfo<string>(-1, "deletewarn response is not valid json," + jsonresult, null);
                }

                var statusCode = warnInfoJson["status_code"]?.ToString();
                if (string.IsNullOrEmpty(statusCode) || statusCode != "0")
                {
                    return new ResultInfo<string>(-1, warnInfoJson["status_msg"]?.ToString() ?? "", null);
                }
                else
                {
                    return new ResultInfo<string>(0, "ok", null);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "WarnHelper.DeletePriceWarn", "");
                return new ResultInfo<string>(-1, ex.Message, null);
            }
        }


        /// <summary>
        /// 获取推送信息
        /// </summary>
        /// <returns></returns>
        private static async Task<ResultInfo<string>> GetPushInfo()
        {
            try
            {
                string data = string.Empty;

                var url = HttpManager.GetReplaceUrl(UrlType.GetPushInfo);

                // The current user's id comes from the logged-in token. If no user is logged in,
                // the exception is caught below and returned as -1.
                var parameters = new Dictionary<string, string>
                {
                    { "userId", NewProtocol.CurrentToken.UserId },
                    { "channel", CHANNEL }
                };

                string param = parameters.MakeQueryString();

                // This call sends no cookie and no shared headers. The user is identified only by
                // the userId form field.
                data = await HttpHelper.HttpPostStringAsync
                (
                    url,
                    param,
                    "application/x-www-form-urlencoded", 4000,
                    null, null, null
                );

                if (string.IsNullOrEmpty(data))
                {
                    return new ResultInfo<string>(-1, "pushinfo response is empty", null);
                }

                var pushInfoJson = JsonHelper.GetJObjectByString(data);

                if (pushInfoJson == null)
                {
                    return new ResultInfo<string>(-1, "pushinfo response is not valid json", null);
                }

                var statusCode = pushInfoJson["status_code"]?.ToString();
                if (string.IsNullOrEmpty(statusCode) || statusCode != "0")
                {
                    return new ResultInfo<string>(-1, pushInfoJson["status_msg"]?.ToString() ?? "", null);
                }
                else
                {
                    // The value is read from data.pushInfo. ToString gives the raw text for a JSON
                    // string node and the JSON text for an array node, and callers then parse
                    // either one as a JsonArray.
                    var jsonPushInfo = pushInfoJson["data"]?["pushInfo"]?.ToString();

                    if (string.IsNullOrEmpty(jsonPushInfo))
                    {
                        return new ResultInfo<string>(-1, "pushinfo response if empty", null);
                    }

                    return new ResultInfo<string>(0, "ok", jsonPushInfo);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "WarnHelper.GetPushInfo", "");
                return new ResultInfo<string>(-1, ex.Message, null);
            }
        }

        /// <summary>
        /// 解析所有异动rep成WarnDataModel
        /// </summary>
        /// <param name="jData"></param>
        /// <returns></returns>
        public static List<WarnDataModel> ParseAllAnomalyWarnData(JsonArray jData)
        {
            List<WarnDataModel> ret = new List<WarnDataModel>();

            // A null array gives an empty list, never null.
            if (jData == null)
            {
                return ret;
            }

            // Each element is one security holding a nested warn_infos array, and one model is
            // made per warn info. A null element is not skipped here: indexing it throws, and the
            // calling fetch method's catch turns that into a -1 result.
            foreach (var item in jData)
            {
                var market = item["market"]?.ToString();
                var code = item["security_code"]?.ToString();
                var name = item["security_name"]?.ToString();

                // The Security is built from the raw strings even when market or code is missing.
                Security security = new Security(market, code);

                var warn_infos = item["warn_infos"] as JsonArray;

                if (warn_infos != null)
                {
                    foreach (var warnInfoItem in warn_infos)
                    {
                        var warnId = warnInfoItem["id"]?.ToString();
                        var warnStatusStr = warnInfoItem["warn_status"]?.ToString();

                        WarnFrequency warnFrequency;
                        // If frequency is missing or will not parse, warnFrequency keeps the
                        // enum's default value. Enum.TryParse also accepts any numeric string,
                        // including numbers with no named member.
                        Enum.TryParse(warnInfoItem["frequency"]?.ToString(), out warnFrequency);

                        var warn_indexes = warnInfoItem["warn_indexes"] as JsonArray;

                        // Only the first index entry is read. Warn infos with no indexes, or with
                        // a cond_id that will not parse, are dropped without notice.
                        if (warn_indexes != null && warn_indexes.Count > 0)
                        {
                            CondIdType condIdType;

                            if (Enum.TryParse(warn_indexes[0]["cond_id"]?.ToString(), out condIdType))
                            {
                                WarnCondType modeType = ConvertCondIdToWarnCondType(condIdType);

                                var strPriceChgPer = warn_indexes[0]["index_value"]?.ToString() ?? "";

                                // The current global mode map is attached to every parsed model. A
                                // warn_status of "1" maps to WarnStatus.None, and any other value,
                                // including a missing one, maps to Invalid.
                                var newWarnData = new WarnDataModel(security, name, modeType, strPriceChgPer, WarnManager.Last_WarnModeMap, warnId)
                                {
                                    WarnStatus = warnStatusStr == "1" ? WarnStatus.None : WarnStatus.Invalid,
                                    Frequency = warnFrequency,
                                };

                                ret.Add(newWarnData);
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Parses one alert object the same way as a single warn info in the list parser, but with
        /// market, code and name on the same object. It returns null when the object is null, has
        /// no indexes, or has a cond_id that cannot be parsed. A missing index_value stays null
        /// here, where the list parser uses "".
        /// </summary>
        private static WarnDataModel? ParseSingleWarnData(JsonObject jData)
        {
            if (jData == null)
            {
                return null;
            }

            var market = jData["market"]?.ToString();
            var code = jData["security_code"]?.ToString();
            var name = jData["security_name"]?.ToString();

            Security security = new Security(market, code);

            var warnId = jData["id"]?.ToString();
            var warnStatusStr = jData["warn_status"]?.ToString();

            WarnFrequency warnFrequency;
            Enum.TryParse(jData["frequency"]?.ToString(), out warnFrequency);

            var warn_indexes = jData["warn_indexes"] as JsonArray;

            if (warn_indexes != null && warn_indexes.Count > 0)
            {
                CondIdType condIdType;

                if (Enum.TryParse(warn_indexes[0]["cond_id"]?.ToString(), out condIdType))
                {
                    var strPriceChgPer = warn_indexes[0]["index_value"]?.ToString();

                    WarnCondType modeType = ConvertCondIdToWarnCondType(condIdType);

                    var newWarnData = new WarnDataModel(security, name, modeType, strPriceChgPer, WarnManager.Last_WarnModeMap, warnId)
                    {
                        WarnStatus = warnStatusStr == "1" ? WarnStatus.None : WarnStatus.Invalid,
                        Frequency = warnFrequency,
                    };

                    return newWarnData;
                }
            }

            return null;
        }

        /// <summary>
        /// 解析所有指标预警数据
        /// </summary>
        /// <param name="jData"></param>
        /// <returns></returns>
        public static List<WarnDataModel> ParseAllIndicatorWarnData(JsonArray jData)
        {
            List<WarnDataModel> ret = new List<WarnDataModel>();

            if (jData == null)
            {
                return ret;
            }

            foreach (var item in jData)
            {
                // Null elements are skipped here, unlike in the anomaly parser.
                if (item != null)
                {
                    var market = item["security"]?["market"]?.ToString();    // 市场
                    var code = item["security"]?["code"]?.ToString();        // 合约代码
                    var name = item["security"]?["name"]?.ToString();        // 合约名称

                    // Entries missing any of market, code or name are skipped, which is why this
                    // parser can return fewer items than the server sent.
                    if (!string.IsNullOrEmpty(market) && !string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(name))
                    {
                        Security security = new Security(market, code);

                        var warnId = item["id"]?.ToString();  // 云端预警id
                        // The running-state rule is the reverse of the anomaly one: "0" means
                        // active (None) and any other value, including a missing one, means
                        // Invalid.
                        var warnStatusStr = item["running_state"]?.ToString();

                        // Indicator alerts carry no threshold value, so the value is "" and the
                        // type is fixed to Indicator. Frequency is left at its default.
                        var newWarnData = new WarnDataModel(security, name, WarnCondType.Indicator, "", WarnManager.Last_WarnModeMap, warnId)
                        {
                            WarnStatus = warnStatusStr == "0" ? WarnStatus.None : WarnStatus.Invalid,
                        };

                        ret.Add(newWarnData);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Each supported condition has a futures and an option id, and the branch is picked by
        /// IsOnlyChinaFutures, so any market that is not China futures only gets the option id. For
        /// example, GJXD on SHOption gives PRICE_FALL_OPTION. Types with no case here, such as
        /// Indicator, fall through to PRICE_RISE_FUTURES.
        /// </summary>
        private static CondIdType ConvertWarnTypeToCondId(WarnCondType warnCondType, Market market)
        {
            CondIdType ret = CondIdType.PRICE_RISE_FUTURES;
            switch (warnCondType)
            {
                case WarnCondType.GJSZ:
                    ret = market.IsOnlyChinaFutures() ? CondIdType.PRICE_RISE_FUTURES : CondIdType.PRICE_RISE_OPTION;
                    break;
                case WarnCondType.GJXD:
                    ret = market.IsOnlyChinaFutures() ? CondIdType.PRICE_FALL_FUTURES : CondIdType.PRICE_FALL_OPTION;
                    break;
                case WarnCondType.RZF:
                    ret = market.IsOnlyChinaFutures() ? CondIdType.DAY_RISE_FUTURES : CondIdType.DAY_RISE_OPTION;
                    break;
                case WarnCondType.RDF:
                    ret = market.IsOnlyChinaFutures() ? CondIdType.DAY_FALL_FUTURES : CondIdType.DAY_FALL_OPTION;
                    break;
                case WarnCondType.KSZF:
                    ret = market.IsOnlyChinaFutures() ? CondIdType.FIVE_MUNITES_RISE_FUTURES : CondIdType.FIVE_MUNITES_RISE_OPTION;
                    break;
                case WarnCondType.KSDF:
                    ret = market.IsOnlyChinaFutures() ? CondIdType.FIVE_MUNITES_FALL_FUTURES : CondIdType.FIVE_MUNITES_FALL_OPTION;
                    break;
                default:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Both the futures and option ids of a pair fold into one local type, so the market is
        /// lost here and must come from the parsed security. For example, PRICE_RISE_OPTION becomes
        /// GJSZ. Ids with no case here become UnNormal.
        /// </summary>
        private static WarnCondType ConvertCondIdToWarnCondType(CondIdType condIdType)
        {
            WarnCondType ret = WarnCondType.UnNormal;
            switch (condIdType)
            {
                case CondIdType.PRICE_RISE_FUTURES:
                case CondIdType.PRICE_RISE_OPTION:
                    ret = WarnCondType.GJSZ;
                    break;
                case CondIdType.PRICE_FALL_FUTURES:
                case CondIdType.PRICE_FALL_OPTION:
                    ret = WarnCondType.GJXD;
                    break;
                case CondIdType.DAY_RISE_FUTURES:
                case CondIdType.DAY_RISE_OPTION:
                    ret = WarnCondType.RZF;
                    break;
                case CondIdType.DAY_FALL_FUTURES:
                case CondIdType.DAY_FALL_OPTION:
                    ret = WarnCondType.RDF;
                    break;
                case CondIdType.FIVE_MUNITES_RISE_FUTURES:
                case CondIdType.FIVE_MUNITES_RISE_OPTION:
                    ret = WarnCondType.KSZF;
                    break;
                case CondIdType.FIVE_MUNITES_FALL_FUTURES:
                case CondIdType.FIVE_MUNITES_FALL_OPTION:
                    ret = WarnCondType.KSDF;
                    break;
                default:
                    break;
            }
            return ret;
        }
    }
}
