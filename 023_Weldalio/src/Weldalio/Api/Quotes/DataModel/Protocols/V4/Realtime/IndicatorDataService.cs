/*
 * Defines the JSON shapes for an indicator snapshot query and its reply, and posts one such query
 * over HTTP. GetDataAsync turns an IndicatorSnapshotRequest into JSON, posts it with the current
 * cookie to a fixed URL, and maps the reply onto IndicatorResponse. That reply nests IndicatorInfo
 * entries, per-symbol SymbolData rows of IndicatorValue points, and a Page total.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Newtonsoft.Json;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime
{
    public class IndicatorSnapshotRequest
    {
        [JsonProperty("symbol")]
        public List<SymbolItem> Symbol { get; set; }

        [JsonProperty("indicator")]
        public List<IndicatorItem> Indicator { get; set; }

        [JsonProperty("sort")]
        public List<SortItem> Sort { get; set; }

        [JsonProperty("page")]
        public PageInfo Page { get; set; }

    }


    public class IndicatorResponse
    {

        /// <summary>
        /// GetDataAsync does not inspect this code, so a non-success status still comes back as an
        /// ordinary result.
        /// </summary>
        [JsonProperty("status_code")]
        public int StatusCode { get; set; }

        [JsonProperty("status_msg")]
        public string StatusMsg { get; set; }

        [JsonProperty("data")]
        public IndicatorData Data { get; set; }

    }

    public class IndicatorData
    {
        [JsonProperty("indicator")]
        public List<IndicatorInfo> Indicator { get; set; }

        [JsonProperty("symbol_type")]
        public string SymbolType { get; set; }

        [JsonProperty("data")]
        public List<SymbolData> Data { get; set; }

        /// <summary>
        /// Reply paging uses Page, which carries only total, while the request side uses PageInfo.
        /// </summary>
        [JsonProperty("page")]
        public Page Page { get; set; }

    }

    /// <summary>
    /// 指标信息
    /// </summary>
    public class IndicatorInfo
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("req_unique_id")]
        public string ReqUniqueId { get; set; }
    }


    /// <summary>
    /// 个股指标取值信息
    /// </summary>
    public class SymbolData
    {
        /// <summary>
        /// 当前股票代码&股票类型
        /// <para>
        /// 港股 / 188.00700.HK
        /// </para>
        /// <para>
        /// 美股 / 105.BABA
        /// </para>
        /// <para>
        /// A 股 / 1.600031
        /// </para>
        /// <para>
        /// 上证指数 / 1.000001
        /// </para>
        /// <para>
        /// 深证指数 / 0.399001
        /// </para>
        /// <para>
        /// 行业指数 / 90.BK1049
        /// </para>
        /// </summary>
        [JsonProperty("symbol_code")]
        public string SymbolCode { get; set; }


        /// <summary>
        /// T is nullable, so a missing t stays null; V is object, so Json.NET fills it with a
        /// primitive or a JToken depending on the JSON.
        /// </summary>
        [JsonProperty("value")]
        public List<IndicatorValue> Value { get; set; }

    }


    /// <summary>
    /// 指标取值信息
    /// </summary>
    public class IndicatorValue
    {
        /// <summary>
        /// 数据时间戳
        /// </summary>
        [JsonProperty("t")]
        public long? T { get; set; }

        /// <summary>
        /// 指标取值
        /// </summary>
        [JsonProperty("v")]
        public object V { get; set; }

    }


    public class Page
    {
        [JsonProperty("total")]
        public int Total { get; set; }
    }

    public class IndicatorDataService
    {
        /// <summary>
        /// Resolved once, when the type is first used, and shared by every call.
        /// </summary>
        private static readonly string _url = StringTable.Text55();


        /// <summary>
        /// 获取市场快照类行情异步方法
        /// </summary>
        /// <param name="param">查询条件</param>
        /// <returns>实体数据</returns>
        public static async Task<IndicatorResponse> GetDataAsync(
            IndicatorSnapshotRequest param)
        {
            // Remains null if any step below throws, so callers get null without knowing which
            // step failed.
            IndicatorResponse result = null;
            // Exceptions from serialization, the post or deserialization are all swallowed by the
            // empty catch.
            try
            {
                string quertStock = JsonConvert.SerializeObject(param);
                StringContent stringContent = new StringContent(quertStock, Encoding.UTF8, StringTable.GetString742());
                // ConfigureAwait(false) lets the continuation run on any thread instead of the
                // captured context.
                var responseBody = await DataCenterService.Current.DataAccessor.DataProviders.HttpProvider.HttpPostStringAsync(_url,
                    stringContent, DataCenterService.Current.DataAccessor.ContextProvider.Cookie, null).ConfigureAwait(false);
                result = JsonConvert.DeserializeObject<IndicatorResponse>(responseBody);
            }
            catch
            {
                // ignored
            }

            return result;
        }
    }
}
