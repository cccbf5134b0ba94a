/*
 * Fetches a historical snapshot of quote fields for a set of securities on one date.
 * QueryHistorySnapshotAsync checks its input, maps each requested QuoteField to a DataApiField
 * through DataApiFieldMapper, and splits the fields into mappable and unmappable ones. The
 * mappable fields go to QueryTelsatixDataAsync. That method builds the request in
 * BuildTelsatixParameters, calls the data accessor with a Source-Id header, copies the error code
 * onto the reply, and passes the response to ParseTelsatixResponse. Parsing matches each response
 * index position back to a DataApiField by IndexId and attributes, using ParseAttributes and
 * AttributesMatch, and converts the raw text with ConvertTelsatixValue. The reply holds the merged
 * values per security, plus null for each unmappable field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.HistorySnapshot
{
    /// <summary>
    /// 历史快照请求扩展方法
    /// </summary>
    internal static class HistorySnapshotExtenstion
    {
        /// <summary>
        /// This is read again on every access, so each call uses whatever accessor
        /// DataCenterService.Current holds at that moment.
        /// </summary>
        private static IDataAccessor _dataAccessor => DataCenterService.Current.DataAccessor;

        /// <summary>
        /// 查询历史快照
        /// 1. 将QuoteField字段映射到DataApiField
        /// 2. 调用Fuyao API获取特定日期的扩展特性数据
        /// 3. 将响应数据转换为MarketReplyData
        /// </summary>
        internal static async Task<IHistorySnapshotReplyData> QueryHistorySnapshotAsync(IHistorySnapshotParameters parameters)
        {
            // Null and empty lists are rejected before any work is done, so callers get an
            // ArgumentException rather than an empty reply.
            if (parameters.Securities == null || !parameters.Securities.Any())
            {
                throw new ArgumentException("证券列表不能为空", nameof(parameters.Securities));
            }

            if (parameters.Fields == null || !parameters.Fields.Any())
            {
                throw new ArgumentException("字段列表不能为空", nameof(parameters.Fields));
            }

            // 1. 将QuoteField映射到DataApiField
            List<QuoteField> mappableQuoteFields = new List<QuoteField>();
            List<QuoteField> unmappableQuoteFields = new List<QuoteField>();
            Dictionary<QuoteField, DataApiField> quoteToDataApiMap = new Dictionary<QuoteField, DataApiField>();

            // A null from MapToDataApiField marks a field the service cannot serve. Such fields
            // are left out of the request and get null values at the end. A field listed twice is
            // added to mappableQuoteFields twice but keeps a single map entry.
            foreach (QuoteField quoteField in parameters.Fields)
            {
                DataApiField dataApiField = DataApiFieldMapper.MapToDataApiField(quoteField);
                if (dataApiField != null)
                {
                    mappableQuoteFields.Add(quoteField);
                    quoteToDataApiMap[quoteField] = dataApiField;
                }
                else
                {
                    unmappableQuoteFields.Add(quoteField);
                }
            }

            // 2. 准备结果数据结构
            Dictionary<Security, IDictionary<QuoteField, object>> result = new Dictionary<Security, IDictionary<QuoteField, object>>();
            
            // 初始化所有证券的字段字典
            foreach (Security security in parameters.Securities)
            {
                // Every requested security gets an entry up front. It then appears in the reply
                // even when the service returns nothing for it, and the merge and the null-filling
                // below can index result[security] directly.
                result[security] = new Dictionary<QuoteField, object>();
            }

            // The reply object is built before the call because QueryTelsatixDataAsync writes its
            // ErrorCode onto it.
            HistorySnapshotReplyData replyData = new HistorySnapshotReplyData(result);

            // 如果有可映射的字段，调用Fuyao API
            if (mappableQuoteFields.Any())
            {
                // 3. 构建Fuyao API请求参数
                List<DataApiField> dataApiFields = quoteToDataApiMap.Values.Distinct().ToList();
                
                // 4. 调用Fuyao API查询数据
                IDictionary<Security, IDictionary<QuoteField, object>> telsatixData = await QueryTelsatixDataAsync(
                    parameters.Securities.ToList(),
                    dataApiFields,
                    mappableQuoteFields,
                    parameters.SnapshotDate,
                    parameters.SourceId,
                    replyData);

                // Null means the accessor call itself failed, and ErrorCode has already been set
                // to InvokedException. Returning here also skips the null-filling of unmappable
                // fields, so each security keeps an empty dictionary.
                if (telsatixData == null)
                {
                    return replyData;
                }

                // 5. 将Fuyao数据合并到结果中
                foreach (KeyValuePair<Security, IDictionary<QuoteField, object>> securityData in telsatixData)
                {
                    Security security = securityData.Key;
                    IDictionary<QuoteField, object> quoteFieldValues = securityData.Value;

                    // The entries hold both the requested QuoteFields and the DataApiField keys
                    // that ParseTelsatixResponse also stores. The reply can therefore carry more
                    // keys than were asked for.
                    foreach (KeyValuePair<QuoteField, object> kvp in quoteFieldValues)
                    {
                        result[security][kvp.Key] = kvp.Value;
                    }
                }
            }

            // 6. 为不可映射的字段设置null值
            foreach (Security security in parameters.Securities)
            {
                foreach (QuoteField unmappableField in unmappableQuoteFields)
                {
                    // A key is added only when it is not already there. Each security ends up with
                    // one entry per unmappable field, whose value is null.
                    if (!result[security].ContainsKey(unmappableField))
                    {
                        result[security][unmappableField] = null;
                    }
                }
            }

            return replyData;
        }

        /// <summary>
        /// 调用Fuyao API查询特定日期的扩展特性数据
        /// </summary>
        private static async Task<IDictionary<Security, IDictionary<QuoteField, object>>> QueryTelsatixDataAsync(
            IList<Security> securities,
            IList<DataApiField> dataApiFields,
            IList<QuoteField> requestedQuoteFields,
            DateTime snapshotDate,
            string sourceId,
            IBusinessResponse response)
        {
            // 构建Fuyao参数
            IQueryTelsatixSpecificParameters parameters = BuildTelsatixParameters(securities, dataApiFields, snapshotDate);
            // The source id travels as a "Source-Id" header entry passed to the accessor, not as
            // part of the query parameters.
            Dictionary<string, string> sourceIdDic = new Dictionary<string, string> { { "Source-Id", sourceId } };
            // 调用API
            IResult<ITelsatixSpecificDataResponse> telsatixResponse = await _dataAccessor.QueryTelsatixSpecificDataAsync(parameters, null, sourceIdDic);

            // InvokeCode only reports whether the call went through at all. The service's business
            // result is checked separately, in ParseTelsatixResponse.
            if (telsatixResponse.InvokeCode != ResultCode.OK)
            {
                response.ErrorCode = BussinessResponseCode.InvokedException;
                return null;
            }

            // The service's own error code is copied through even when it is not Successful;
            // ParseTelsatixResponse then returns empty dictionaries for each security.
            response.ErrorCode = telsatixResponse.Value.ErrorCode;
            
            // 解析响应数据
            return ParseTelsatixResponse(telsatixResponse.Value, securities, dataApiFields, requestedQuoteFields);
        }

        /// <summary>
        /// 构建Fuyao API请求参数
        /// </summary>
        private static IQueryTelsatixSpecificParameters BuildTelsatixParameters(
            IList<Security> securities,
            IList<DataApiField> dataApiFields,
            DateTime snapshotDate)
        {
            IDataParameterFactory parameterFactory = _dataAccessor.ParameterFactory;
            ITelsatixParameterFactory telsatixBuilders = parameterFactory.TelsatixBuilders;

            // 构建证券代码选择器
            SpecificCodeSelectors codeSelectors = parameterFactory.Builders.CreateSpecificCodeSelectors()
                .IncludeCodes(securities.ToList())
                .Build();

            // 构建特定指标列表
            // 需要为每个DataApiField创建一个SpecificIndexes，并添加日期属性
            List<SpecificIndexes> indexesList = new List<SpecificIndexes>();
            
            // One SpecificIndexes is built per distinct DataApiField. Each is tagged with the
            // DAY_1 time type and the snapshot date as a Unix timestamp string, so every index
            // asks for the same single day.
            foreach (DataApiField dataApiField in dataApiFields)
            {
                // 为每个指标创建SpecificIndexes，添加日期属性
                ISpecificIndexesBuilder indexBuilder = parameterFactory.Builders
                    .CreateSpecificIndexes()
                    .TimeType("DAY_1")
                    .TimeStamp(WeldalioHelper.DateTimeToUnixTimeStamp(snapshotDate).ToString());
                // Default attributes go into the request as strings. The response later has to
                // carry them back so ParseTelsatixResponse can tell apart indexes that share an
                // IndexId.
                if (dataApiField.DefaultAttributes != null && dataApiField.DefaultAttributes.Any())
                {
                    // The string values are copied into a Dictionary<string, object> because the
                    // builder's Attributes call takes object values. The values themselves stay
                    // strings.
                    Dictionary<string, object> dynamicAttributes = new Dictionary<string, object>();
                    foreach (KeyValuePair<string, string> attr in dataApiField.DefaultAttributes)
                    {
                        dynamicAttributes[attr.Key] = attr.Value;
                    }

                    indexBuilder.Attributes(dynamicAttributes);
                }

                // The IndexId is supplied at Build time. The response later echoes it in
                // data.Indexes, where it is used for matching.
                indexesList.Add(indexBuilder.Build(indexId: dataApiField.IndexId));
            }

            // The securities go in as a code selector and the indexes as a list, forming one
            // request for all securities and all fields.
            return new RequestSpecificDataModel
            {
                CodeSelectors = codeSelectors,
                Indexes = indexesList
            };
        }

        /// <summary>
        /// 解析Fuyao响应数据
        /// </summary>
        private static IDictionary<Security, IDictionary<QuoteField, object>> ParseTelsatixResponse(
            ITelsatixSpecificDataResponse response,
            IList<Security> securities,
            IList<DataApiField> dataApiFields,
            IList<QuoteField> requestedQuoteFields)
        {
            Dictionary<Security, IDictionary<QuoteField, object>> result = new Dictionary<Security, IDictionary<QuoteField, object>>();
            
            // 初始化所有证券的字典
            foreach (Security security in securities)
            {
                // As in the caller, an empty dictionary is pre-created for each requested
                // security, so every early return below still yields one entry each.
                result[security] = new Dictionary<QuoteField, object>();
            }

            if (response == null || response.ErrorCode != BussinessResponseCode.Successful)
            {
                return result;
            }
            
            ResponseSpecificData data = response.Data;
            
            // If there are no data rows, or no index metadata to resolve row positions against,
            // every security stays empty.
            if (data == null || !data.Data.Any())
            {
                return result;
            }

            if (!data.Indexes.Any())
            {
                return result;
            }

            // 创建索引位置到DataApiField的映射
            // 需要同时匹配indexId和attributes，只匹配在indexingDefinitions中找到的属性
            Dictionary<int, DataApiField> indexIdToDataApiField = new Dictionary<int, DataApiField>();
            // The map is keyed by position in data.Indexes, not by IndexId, because the same
            // IndexId can appear several times with different attributes. For example, Indexes
            // [{IndexId 7, attr {a:1}}, {IndexId 7, attr {a:2}}] map positions 0 and 1 to the
            // DataApiFields whose DefaultAttributes are {a:1} and {a:2}.
            for (int indexIndex = 0; indexIndex < data.Indexes.Count; indexIndex++)
            {
                ResponseSpecificMetaIndex metaIndex = data.Indexes[indexIndex];
                
                // 查找匹配的DataApiField（需要匹配indexId和attributes）
                // 因为相同indexId不同attribute的都是相同dataApiField，不存在可以匹配到null的情况
                DataApiField matchingDataApiField = null;
                foreach (DataApiField dataApiField in dataApiFields)
                {
                    // 首先检查indexId是否匹配
                    if (dataApiField.IndexId != metaIndex.IndexId)
                    {
                        continue;
                    }

                    // 如果DataApiField没有默认属性，只匹配indexId
                    Dictionary<string, string> responseAttributes = ParseAttributes(metaIndex.Attribute);
                    
                    // A field with default attributes matches only when all of them are present in
                    // the response with equal values. A field without default attributes matches
                    // only a response index that has no attributes. The first matching field in
                    // dataApiFields wins.
                    if (dataApiField.DefaultAttributes != null && dataApiField.DefaultAttributes.Any())
                    {
                        // 需要匹配属性
                        if (AttributesMatch(dataApiField.DefaultAttributes, responseAttributes))
                        {
                            matchingDataApiField = dataApiField;
                            break;
                        }
                    }
                    else
                    {
                        // 只匹配indexId（属性应该为空或者null）
                        if (responseAttributes == null || responseAttributes.Count == 0)
                        {
                            matchingDataApiField = dataApiField;
                            break;
                        }
                    }
                }
                
                // Positions without a match are left out of the map, so any values that point at
                // them are dropped in the loop below.
                if (matchingDataApiField != null)
                {
                    indexIdToDataApiField[indexIndex] = matchingDataApiField;
                }
                // 如果找不到匹配，不添加到映射中，该索引的值将被跳过
            }

            // 解析每个品种的数据
            // data.idx即为indexes数组中的位置
            foreach (ResponseSpecificMataData dataItem in data.Data)
            {
                string code = dataItem.Code;
                if (string.IsNullOrEmpty(code))
                {
                    continue;
                }
                
                // The row's code string is turned into a Security, which keys the result. Rows
                // whose code is null or empty were already skipped above.
                Security security = Security.FromString(code);

                // 没有data值时跳过
                if (dataItem.Data == null)
                {
                    continue;
                }

                foreach (ResponseSpecificValueData valueData in dataItem.Data)
                {
                    // Idx is a position in data.Indexes and is resolved through the map built
                    // above. The same position is then used on data.Indexes to read the value
                    // type.
                    if (!indexIdToDataApiField.TryGetValue(valueData.Idx, out DataApiField dataApiField))
                    {
                        // 找不到对应的DataApiField，跳过
                        continue;
                    }

                    // 获取对应的ResponseSpecificMetaIndex
                    ResponseSpecificMetaIndex metaIndex = data.Indexes[valueData.Idx];

                    // 根据value类型进行类型转换
                    object convertedValue = ConvertTelsatixValue(valueData.Value, metaIndex);

                    // 映射DataApiField到QuoteField（可能返回null）
                    QuoteField quoteField = DataApiFieldMapper.MapToQuoteField(dataApiField);
                    
                    // 如果有对应的QuoteField且在请求的字段列表中，则存储
                    if (quoteField != null && requestedQuoteFields.Contains(quoteField))
                    {
                        // This is reached only when the reverse mapping of the DataApiField yields
                        // a QuoteField the caller asked for. The DataApiField itself is stored as
                        // a key in every case.
                        result[security][quoteField] = convertedValue;
                    }
                    // 同时也存储DataApiField
                    result[security][dataApiField] = convertedValue;
                }
            }

            return result;
        }

        /// <summary>
        /// 解析特性对象（可以是Dictionary、JsonElement或null）
        /// </summary>
        private static Dictionary<string, string> ParseAttributes(object attributeObj)
        {
            // A non-null dictionary is always returned. Null or unrecognised input types give an
            // empty one, which the matching code treats as having no attributes.
            Dictionary<string, string> attributes = new Dictionary<string, string>();

            if (attributeObj == null)
            {
                return attributes;
            }

            // 如果是JsonElement，转换为Dictionary
            if (attributeObj is JsonElement jsonElement)
            {
                // Only JSON objects yield entries; arrays, strings and other kinds give an empty
                // dictionary. property.Value.ToString() gives a string's value or a number's raw
                // text, so {"a":"1"} and {"a":1} both become a = "1".
                if (jsonElement.ValueKind == JsonValueKind.Object)
                {
                    foreach (JsonProperty property in jsonElement.EnumerateObject())
                    {
                        attributes[property.Name] = property.Value.ToString();
                    }
                }
                return attributes;
            }

            // 如果是Dictionary<string, object>，直接转换
            if (attributeObj is Dictionary<string, object> dict)
            {
                foreach (KeyValuePair<string, object> kvp in dict)
                {
                    // Null values become "", so AttributesMatch always compares against a string.
                    attributes[kvp.Key] = kvp.Value?.ToString() ?? "";
                }
                return attributes;
            }

            // 如果是Dictionary<string, string>，直接返回
            if (attributeObj is Dictionary<string, string> directDict)
            {
                // The input dictionary is returned as it is, not copied.
                return directDict;
            }

            return attributes;
        }

        /// <summary>
        /// 检查响应的attributes是否包含所有期望的attributes（只匹配在indexingDefinitions中找到的属性）
        /// 即：响应的attributes中所有在indexingDefinitions中存在的属性，都必须与期望的attributes匹配
        /// </summary>
        private static bool AttributesMatch(Dictionary<string, string> expected, Dictionary<string, string> actual)
        {
            // With no expectations, only an empty or null actual set counts as a match.
            if (expected == null || expected.Count == 0)
            {
                return actual == null || actual.Count == 0;
            }

            if (actual == null)
            {
                return false;
            }

            // 检查期望的每个属性是否都在实际的attributes中，且值相同
            // 注意：只检查期望的attributes，不要求actual中必须存在所有属性（因为actual可能包含不在indexingDefinitions中的属性）
            foreach (KeyValuePair<string, string> expectedAttr in expected)
            {
                // This is a subset check: every expected key must exist in actual with an exactly
                // equal string value, and extra keys in actual are ignored. For example, with
                // expected {a:1}, actual {a:1, b:2} gives true, while {a:2} or {b:2} gives false.
                if (!actual.TryGetValue(expectedAttr.Key, out string actualValue) || actualValue != expectedAttr.Value)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 转换Fuyao响应值
        /// </summary>
        private static object ConvertTelsatixValue(string value, ResponseSpecificMetaIndex metaIndex)
        {
            // Null or empty text yields null whatever the ValueType, so a missing value is stored
            // as null rather than as NaN or zero.
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // 根据ValueType进行类型转换
            switch (metaIndex.ValueType)
            {
                // For example, "1,234.5" parses to 1234.5 because AllowThousands is set.
                case "BIG_DECIMAL":
                    // TryParse uses the invariant culture, so the decimal separator is always a
                    // dot. Text that cannot be parsed becomes NaN instead of throwing.
                    if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double doubleValue))
                    {
                        return doubleValue;
                    }
                    return double.NaN;
                case "BIG_INT":
                    // This int.TryParse uses the default styles and the current culture. "42"
                    // comes back as a boxed int, so callers can receive an int or a long for the
                    // same field depending on magnitude.
                    if (int.TryParse(value, out int intValue))
                    {
                        return intValue;
                    }
                    // Values outside the int range are returned as long.
                    if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long longValue))
                    {
                        return longValue;
                    }
                    // This runs only after both TryParse calls have failed, so it always throws:
                    // FormatException for non-numeric text, OverflowException for values outside
                    // the long range.
                    return int.Parse(value);
                // Any other ValueType, including an unrecognised one, leaves the text unchanged as
                // a string.
                default:
                    // 默认返回字符串
                    return value;
            }
        }
    }
}
