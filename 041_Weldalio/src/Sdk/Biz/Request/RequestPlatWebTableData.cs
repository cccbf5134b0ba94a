/*
 * Fetches numeric columns per security from a web table service. Requested fields are expanded
 * with their paired companion fields, translated to the service's column names and posted as JSON,
 * with optional sort and paging values. The reply's value lists are then mapped back onto the
 * expanded field list by position. A parse failure, a -1 or -500 status, or any exception during
 * conversion gives a table of NaN for every requested code and field. The two readonly
 * dictionaries decide which fields can be requested and which ones come in pairs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Util;

namespace Weldalio.Sdk.Biz.Request
{
    /// <summary>
    /// 大盘相关
    /// </summary>
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once ClassNeverInstantiated.Global
    public class RequestPlatWebTableData
    {
        /// <summary>
        /// 是否为需要处理多值的字段
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsDoubleFieldCellData(int id)
        {
            // Checks only the primary keys of the pairing table, scanning them one by one, so a
            // companion such as MaxChangeDeviateDays returns false.
            return _webFieldsCombinesConfig.Any(it => it.Key.FieldID == id);
        }


        /// <summary>
        /// 返回所有关联的字段
        /// </summary>
        /// <param name="field"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public bool FindFieldByPrimaryKey(Field field, out List<QuoteField> fields)
        {
            // Returns false with a null list for any field that has no companions.
            return _webFieldsCombinesConfig.TryGetValue(field, out fields);
        }

        /// <summary>
        /// 获取页面字段数据
        /// </summary>
        /// <returns></returns>
        public async Task<Dictionary<Security, Dictionary<Field, object>>> GetFieldData(IEnumerable<Security> Codes, List<Field> fields)
        {
            // The same expanded list sets the header order here and the value order in DoRequest,
            // so both must come from it for values to land on the right fields.
            var combineFields = CombineFields(fields);
            var requestFields = ConvertRequestFields(combineFields);
            // No sort or paging values are set, so those properties keep their defaults.
            var content = JsonContent.Create(ContentData.MakeContentDataByCodeList(Codes.ToList(), requestFields));
            return await DoRequest(Codes.ToList(), combineFields, content);
        }

        /// <summary>
        /// 获取排序字段
        /// </summary>
        /// <param name="Codes"></param>
        /// <param name="fields"></param>
        /// <param name="sortField"></param>
        /// <param name="sortOrder"></param>
        /// <param name="sortCount"></param>
        /// <param name="sortBegin"></param>
        /// <returns></returns>
        public async Task<Dictionary<Security, Dictionary<Field, object>>> GetFieldDataBySorted(IEnumerable<Security> Codes, List<Field> fields, Field sortField, SortOrder sortOrder, int sortCount, int sortBegin)
        {
            // The sort field is appended to the caller's list when missing so that its column is
            // requested too, which changes the caller's list in place.
            if (fields.Any(it => it.FieldID == sortField.FieldID) == false)
            {
                fields.Add(sortField);
            }
            var combineFields = CombineFields(fields);
            var requestFields = ConvertRequestFields(combineFields);
            // The sort field is sent by its service column name. A field missing from the mapping
            // throws KeyNotFoundException here, as does any requested field in
            // ConvertRequestFields.
            var content = JsonContent.Create(ContentData.MakeContentData(Codes.ToList(), requestFields, _fieldToWebFieldConfig[sortField], sortBegin, sortCount, sortOrder));
            return await DoRequest(Codes.ToList(), combineFields, content);
        }

        /// <summary>
        /// Posts the prepared body, reads the reply text and deserializes it. A null parse result
        /// and the two error statuses return MakeFailedData for the codes and expanded fields.
        /// </summary>
        private async Task<Dictionary<Security, Dictionary<Field, object>>> DoRequest(List<Security> Codes, List<Field> fields, JsonContent jsonContent)
        {
            using HttpResponseMessage? strData = await Globals.HttpPostAsync(_webTableHeaderUri, jsonContent);
            var str = string.Empty;

            // Without a response the body stays empty and is passed on to deserialization as an
            // empty string.
            if (strData != null)
            {
                str = await strData?.Content?.ReadAsStringAsync() ?? string.Empty;
            }
            var data = JsonHelper.DeserializeObjectByString<ReplyData>(str);
            if (data == null)
            {
                string reqData = JsonHelper.SerializeObjectByModel(jsonContent);

                Logger.Error($"RequestPlatWebTableData:DoRequest Parse failed！！！param is：{reqData}");
                return MakeFailedData(Codes, fields);
            }

            // Statuses -1 and -500 are the only ones treated as errors, and both log the
            // serialized request and return the NaN table. Any other status goes on to conversion.
            if (data.StatusCode == -1)
            {
                string reqData = JsonHelper.SerializeObjectByModel(jsonContent);

                Logger.Error($"RequestPlatWebTableData:DoRequest Paramters Error！！！param is：{reqData}");
                return MakeFailedData(Codes, fields);
            }
            if (data.StatusCode == -500)
            {
                string reqData = JsonHelper.SerializeObjectByModel(jsonContent);

                Logger.Error($"RequestPlatWebTableData:DoRequest Server Error！！！param is：{reqData}");
                return MakeFailedData(Codes, fields);
            }

            return ConvertData(Codes, fields, data);
        }

        /// <summary>
        /// Every code gets every field set to NaN, so two codes and three fields give two entries
        /// of three NaN values each. A repeated code keeps a single entry.
        /// </summary>
        private Dictionary<Security, Dictionary<Field, object>> MakeFailedData(List<Security> Codes, List<Field> fields)
        {
            var dict = new Dictionary<Security, Dictionary<Field, object>>();
            foreach (var code in Codes)
            {
                var stockData = new Dictionary<Field, object>();
                dict[code] = stockData;
                for (int i = 0; i < fields.Count; i++)
                {
                    stockData[fields[i]] = double.NaN;
                }
            }
            return dict;
        }

        /// <summary>
        /// 请问contentData的header字段，联合字段拆分
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        private List<Field> CombineFields(List<Field> fields)
        {
            // Each field is followed at once by its companions, so [TenDaysDeviateValue,
            // TodayDeviateValue] becomes [TenDaysDeviateValue, MaxTenDaysDeviateDays,
            // TodayDeviateValue]. Duplicates are kept, so passing a primary field and its
            // companion lists the companion twice.
            var returnFields = new List<Field>();
            foreach (var field in fields)
            {
                returnFields.Add(field);
                if (_webFieldsCombinesConfig.TryGetValue(field, out var list))
                {
                    returnFields.AddRange(list);
                }
            }

            return returnFields;
        }

        /// <summary>
        /// 转换请求字段内容
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        private List<string> ConvertRequestFields(List<Field> fields)
        {
            // The order is kept, so header position i names field i. Any field not in the mapping
            // throws KeyNotFoundException.
            return fields.Select(it => _fieldToWebFieldConfig[it]).ToList();
        }

        /// <summary>
        /// 处理数据转化逻辑
        /// </summary>
        /// <param name="fieldList"></param>
        /// <param name="replyData"></param>
        /// <returns></returns>
        private Dictionary<Security, Dictionary<Field, object>> ConvertData(List<Security> Codes, List<Field> fieldList, ReplyData replyData)
        {
            var dataDict = new Dictionary<Security, Dictionary<Field, object>>();
            try
            {
                // A missing Data or DataList throws here, and the catch below turns that into the
                // NaN table.
                foreach (var item in replyData.Data.DataList)
                {
                    var fieldDict = new Dictionary<Field, object>();
                    // Code is split on colons: the first part becomes the market and the second
                    // the code. Any later parts are dropped, and a code with no colon throws and
                    // fails the whole table.
                    var codes = item.Code.Split(':');
                    var mainMarket = codes[0];
                    var code = codes[1];
                    var security = new Security(mainMarket, code);
                    // Entries are keyed by the parsed reply codes, so a requested code missing
                    // from the reply gets no entry at all rather than NaN.
                    dataDict[security] = fieldDict;
                    // Values are matched to fields by index. More values than fields throws and
                    // fails the whole table, while fewer values leave the trailing fields unset.
                    for (int i = 0; i < item.ValueList.Count; i++)
                    {
                        // A value that is a JSON number becomes a double. A JSON null, a string,
                        // any other kind, or a value not held as a JsonElement becomes NaN.
                        fieldDict[fieldList[i]] = item.ValueList[i] is JsonElement jsonElement ? jsonElement.ValueKind == JsonValueKind.Number ? jsonElement.GetDouble() : double.NaN : double.NaN;
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Any exception discards the partly built table, is logged and is reported to the
                // monitoring center with this class and method name. The method then returns the
                // NaN table for all requested codes.
                Logger.Error($"RequestPlatWebTableData:ConvertData Error");
                Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new Apm.WidgetStatisticInfo(nameof(RequestPlatWebTableData), nameof(ConvertData), ex.Message), ex);
                return MakeFailedData(Codes, fieldList);
            }
            return dataDict;
        }


        /// <summary>
        /// 被转化字段=>请求接口字段 映射
        /// </summary>
        private readonly Dictionary<Field, string> _fieldToWebFieldConfig
            = new()
            {
                {QuoteFields.TodayDeviateValue, "diff_value_1d"},
                {QuoteFields.ChangeDeviateValue, "diff_value_3d"},
                {QuoteFields.MaxChangeDeviateDays, "max_diff_days_3d"},
                {QuoteFields.TenDaysDeviateValue, "diff_value_10d"},
                {QuoteFields.MaxTenDaysDeviateDays, "max_diff_days_10d"},
                {QuoteFields.ThirtyDaysDeviateValue, "diff_value_30d"},
                {QuoteFields.MaxThirtyDaysDeviateDays, "max_diff_days_30d"},
                {QuoteFields.TenDaysChangeTimes, "up_change_count_10d"},
                {QuoteFields.FirstUpChangeDays, "up_first_change_days_10d"},
                {QuoteFields.TenDaysDownChangeTimes, "down_change_count_10d"},
                {QuoteFields.FirstDownChangeDays, "down_first_change_days_10d"}
            };

        /// <summary>
        /// 联合数据集合配置
        /// </summary>
        private readonly Dictionary<Field, List<QuoteField>> _webFieldsCombinesConfig
            = new()
            {
                {QuoteFields.ChangeDeviateValue, new List<QuoteField> {QuoteFields.MaxChangeDeviateDays}},
                {QuoteFields.TenDaysDeviateValue, new List<QuoteField> {QuoteFields.MaxTenDaysDeviateDays}},
                {QuoteFields.ThirtyDaysDeviateValue, new List<QuoteField> {QuoteFields.MaxThirtyDaysDeviateDays}},
                {QuoteFields.TenDaysChangeTimes, new List<QuoteField> {QuoteFields.FirstUpChangeDays}},
                {QuoteFields.TenDaysDownChangeTimes, new List<QuoteField> {QuoteFields.FirstDownChangeDays}},

            };

        /// <summary>
        /// Both the plain and the sorted request post to this one endpoint.
        /// </summary>
        private string _webTableHeaderUri = "https://dq.webtable.example/telsatix/header/babel/v1/get";

        /// <summary>
        /// 应答结构
        /// </summary>
        [System.Serializable]
        class ReplyData
        {
            [JsonPropertyName("status_code")]
            public int StatusCode { get; set; }
            [JsonPropertyName("status_msg")]
            public string StatusMsg { get; set; }

            [JsonPropertyName("data")]
            public Data Data { get; set; }


        }

        /// <summary>
        /// 应答结构
        /// </summary>
        [System.Serializable]
        class Data
        {
            [JsonPropertyName("data_list")]
            public List<DataItem> DataList { get; set; }
        }

        /// <summary>
        /// One reply row, where Code holds the market and code joined by a colon and ValueList
        /// follows the order of the requested header list.
        /// </summary>
        class DataItem
        {
            /// <summary>
            /// 市场标识+股票代码
            /// </summary>
            [JsonPropertyName("code")]
            public string Code { get; set; }

            /// <summary>
            /// data_list 所返回的数据，对应指定字段数，载入时需注意
            /// </summary>
            [JsonPropertyName("value_list")]
            public List<object> ValueList { get; set; }

        }

        /// <summary>
        /// 请求结构
        /// </summary>
        [System.Serializable]
        class ContentData
        {
            /// <summary>
            /// 可请求一个或多个，不能为空或全为* 此外，长度不能超过1024,超过需要分段
            /// </summary>
            [JsonPropertyName("code_list")]
            public List<string> CodeList { get; set; }


            /// <summary>
            /// 所需要的字段（此处指通视栏所需请求指定的字段因子），也就是控制通栏变量显示数量的控制；请注意，排序` 历史涨跌停次数` 两个字段需要配合请求 优先级分配字段。
            /// </summary>
            [JsonPropertyName("header_list")]
            public List<string> HeaderList { get; set; }

            /// <summary>
            /// 所需市场数组，默认值为 ["48"]
            /// </summary>
            [JsonPropertyName("market_list")]
            public List<string> MarketList { get; set; }

            /// <summary>
            /// 无视的股票数组，默认值为 ["*BJ*", "*HK*", "*US*"]
            /// </summary>
            [JsonPropertyName("exclude_list")]
            public List<string> ExcludeList { get; set; }

            /// <summary>
            /// 待用字段（需要排序的值，对应返回字段）
            /// </summary>
            [JsonPropertyName("sort_by")]
            public string SortBy { get; set; }

            /// <summary>
            /// 排序页起始
            /// </summary>
            [JsonPropertyName("page_begin")]
            public int SortBegin { get; set; }
            /// <summary>
            /// 排序方式 numberof
            /// </summary>
            [JsonPropertyName("sort_order")]
            public SortOrder SortOrder { get; set; }

            /// <summary>
            /// 排序数量
            /// </summary>
            [JsonPropertyName("page_count")]
            public int SortCount { get; set; }

            /// <summary>
            /// Each code goes out as the market's OldID and the code joined by a colon, the form
            /// that ConvertData splits back apart.
            /// </summary>
            public static ContentData MakeContentDataByCodeList(List<Security> Codes, List<string> fields)
            {
                return new ContentData
                {
                    CodeList = Codes.Select(it => $"{it.Market.Info.OldID}:{it.Code}").ToList(),
                    HeaderList = fields
                };
            }

            /// <summary>
            /// sortField must already be a service column name. Begin, count and order pass through
            /// unchanged as page_begin, page_count and sort_order.
            /// </summary>
            public static ContentData MakeContentData(List<Security> codes, List<string> fields, string sortField, int sortBegin, int sortCount, SortOrder sortOrder)
            {
                return new ContentData
                {
                    CodeList = codes.Select(it => $"{it.Market.Info.OldID}:{it.Code}").ToList(),
                    HeaderList = fields,
                    SortBy = sortField,
                    SortBegin = sortBegin,
                    SortCount = sortCount,
                    SortOrder = sortOrder
                };
            }
        }
    }
}
