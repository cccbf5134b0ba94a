/*
 * Turns quote-server JSON replies and push messages into the program's quote structures, using
 * System.Text.Json extension methods. Small readers for strings, doubles, integers, objects and
 * arrays return fallbacks such as an empty string, NaN or 0 when a node is missing or of another
 * kind, and the larger parsers are built on them. The push parsers walk the Data array and file
 * each item under a composed key in the caller's pushDatas dictionary. An entry is created the
 * first time its key is seen, and that key is reported in the returned DataPushKey. Snapshot and
 * realtime parsing also merge each security's fields into the DataPool for its trade class.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.OptionBlockTrade;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Protocols;
using System.Text.Json;

namespace Weldalio.Api.Quotes.Protocols
{
    internal static class JsonParserExtention
    {
        /// <summary>
        /// Success means the status-code property exists, is not null, and its text is exactly "0".
        /// ToString gives a number's raw text, so both 0 and "0" pass, while 0.0 (text "0.0") or a
        /// missing code fail.
        /// </summary>
        public static bool IsResponseOK(this JsonDocument doc)
        {
            if (doc.RootElement.TryGetProperty(ResponseDefinition.StatusCode, out JsonElement element) && element.ValueKind != JsonValueKind.Null)
            {
                if (element.ToString() == "0")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 根据数据类型获取 DataClass值
        /// DataClass: SnapShot,Trend,KLine,Tick...etc.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static string GetDataClass(this JsonElement element)
        {
            // Returns an empty string when DataClass is absent or not a string, so callers
            // comparing it against DataClassDefinition constants simply find no match.
            return element.GetStringValue(DataClassDefinition.DataClass);
        }

        /// <summary>
        /// 按照key 获取string值。
        /// </summary>
        /// <param name="element"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetStringValue(this JsonElement element, string key)
        {
            // A property that exists but holds a number, object or null also falls through to the
            // empty-string result, so "" cannot tell missing from wrong-kind.
            if (element.TryGetProperty(key, out JsonElement dataClassSubElement) && dataClassSubElement.ValueKind == JsonValueKind.String)
            {
                return (string)dataClassSubElement.GetString();
            }

            return string.Empty;
        }

        /// <summary>
        /// 按照 key获取 double值。
        /// </summary>
        /// <param name="element"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static double GetDoubleValue(this JsonElement element, string key)
        {
            // NaN rather than 0 marks a missing or non-numeric value, so a real zero price stays
            // distinguishable; callers storing this value keep the NaN.
            if (element.TryGetProperty(key, out JsonElement dataClassSubElement) && dataClassSubElement.ValueKind == JsonValueKind.Number)
            {
                return dataClassSubElement.GetDouble();
            }

            return double.NaN;
        }

        /// <summary>
        /// 解析返回的数组，保存到List
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static List<string> GetArrayString(this JsonElement element)
        {
            var result = new List<string>();
            // A non-array element yields an empty list rather than an error.
            if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (var field in element.EnumerateArray())
                {
                    result.Add(field.GetString());
                }
            }

            return result;
        }

        /// <summary>
        /// Converts a scalar JSON value to a boxed CLR value. Every number becomes a double (an
        /// integer 5 becomes 5.0); null, objects and arrays all collapse to string.Empty.
        /// </summary>
        public static object GetObject(this JsonElement element)
        {
            if (element.ValueKind == JsonValueKind.String)
            {
                return element.GetString();
            }
            else if (element.ValueKind == JsonValueKind.Number)
            {
                return element.GetDouble();
            }
            else if (element.ValueKind == JsonValueKind.True)
            {
                return true;
            }
            else if (element.ValueKind == JsonValueKind.False)
            {
                return false;
            }

            return string.Empty;
        }

        /// <summary>
        /// Each element goes through GetObject, so nested arrays or objects inside the array appear
        /// as empty strings.
        /// </summary>
        public static List<object> GetArrayObject(this JsonElement element)
        {
            var result = new List<object>();
            if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (var field in element.EnumerateArray())
                {
                    result.Add(field.GetObject());
                }
            }

            return result;
        }

        /// <summary>
        /// Flattens the depth levels of an Asks or Bids array into the same field dictionary as the
        /// other quote fields. Each numeric property name is mapped to a QuoteField for the trade
        /// class. For example, "131202" : 3752.5 becomes field 131202 → 3752.5 (double). Names that
        /// are not unsigned integers are skipped, and a later level with the same id overwrites an
        /// earlier one.
        /// </summary>
        public static void ParseBidAskData(Dictionary<QuoteField, object> result, JsonElement valuesElement, TradeClass tradeClass)
        {
            if (valuesElement.ValueKind != JsonValueKind.Array)
            {
                return;
            }

            /* v4 返回的 Ask数据格式,遵循一下格式
             "Ask:[{
      "131202" : 3752.5,      "132202" : 2.0,          "131201" : 3752.4,     "132201" : 1.0,
      "131204" : 3752.6,       "132204" : 5.0,         "131203" : 3752.5,      "132203" : 2.0,
      "131206" : 3752.7,       "132206" : 9.0,       "131205" : 3752.6,       "132205" : 5.0,
      "131208" : 3752.8,       "132208" : 11.0,       "131207" : 3752.7,       "132207" : 9.0,
      "131210" : 3753.0,       "132210" : 6.0,       "131209" : 3752.8,       "132209" : 11.0 }]"
             */
            foreach (var el in valuesElement.EnumerateArray())
            {
                foreach (var field in el.EnumerateObject())
                {
                    if (uint.TryParse(field.Name, out var fieldNumberKey))
                    {
                        var askBidKey = DataModelConstants.GetQuoteField(fieldNumberKey, tradeClass);
                        result[askBidKey] = field.Value.GetObject();
                    }
                }
            }
        }

        public static void ParseExtendFieldData(Dictionary<QuoteField, object> result, JsonElement valuesElement, TradeClass tradeClass)
        {
            if (valuesElement.ValueKind != JsonValueKind.Array)
            {
                return;
            }

            foreach (var el in valuesElement.EnumerateArray())
            {
                // Builds the lookup key from the field node and period, joined by an underscore; a
                // missing part becomes empty, so a node "X" with no period gives "X_".
                string dataFieldCode = el.GetStringValue(GmsJsonDefine.DataFieldNode) + "_" + el.GetStringValue(GmsJsonDefine.TimePeriod);
                if (RealtimeParseHelper.KeysToExtends.TryGetValue(dataFieldCode, out var targetExtend))
                {
                    // Reverse lookup: a linear scan of ExtendFieldsDic for the entry whose value
                    // equals the matched extend. With no match, FirstOrDefault yields a default
                    // pair whose Key is null, and the value is dropped.
                    var quoteField = RealtimeParseHelper.ExtendFieldsDic.FirstOrDefault(iter => iter.Value.Equals(targetExtend));
                    if (quoteField.Key != null)
                    {
                        // Stored as a double via GetDoubleValue, so a missing or non-numeric value
                        // is stored as NaN.
                        result[quoteField.Key] = el.GetDoubleValue(GmsJsonDefine.ValueNode);
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as the trade-class overload, but each id becomes a new QuoteField with an
        /// empty name, Floating type and the Common trade class, instead of going through
        /// DataModelConstants.
        /// </summary>
        public static void ParseBidAskData(Dictionary<QuoteField, object> result, JsonElement valuesJsonElement)
        {
            if (valuesJsonElement.ValueKind != JsonValueKind.Array)
            {
                return;
            }

            foreach (var el in valuesJsonElement.EnumerateArray())
            {
                foreach (var field in el.EnumerateObject())
                {
                    if (uint.TryParse(field.Name, out var fieldNumberKey))
                    {
                        var askBidKey = new QuoteField(fieldNumberKey, "", FieldDataType.Floating, TradeClass.Common);
                        result[askBidKey] = field.Value.GetObject();
                    }
                }
            }
        }

        /// <summary>
        /// The key text is split on '#': "A#B" gives SharedKey "A" and SubShareKey ["B"]. A key
        /// without '#' gives only SharedKey, and any parts after the second are ignored.
        /// </summary>
        public static DataPushKey GetPushMsgKey(this JsonElement element)
        {
            var dataKey = new DataPushKey();
            if (element.TryGetProperty(ResponseDefinition.Key, out var keyElement))
            {
                var keys = keyElement.ToString().Split('#');

                dataKey.SharedKey = keys[0];
                if (keys.Length > 1)
                {
                    dataKey.SubShareKey.Add(keys[1]);
                }
            }
            else
            {
                //报错,如果不存在,能够正常工作，但是会出现无法移除DataModel的数据的问题
                Logger.Error("loss the key element!the context is :" + element.GetRawText(), true);
            }

            return dataKey;
        }

        /// <summary>
        /// Collects only the StockWatch items from the Data array; items of other data classes are
        /// skipped without logging.
        /// </summary>
        public static DataPushKey ParseStockWatchPush(this JsonElement element, Dictionary<string, ISubscribeDataBase> pushDatas)
        {
            var order = new DataPushKey();
            if (element.TryGetProperty(ResponseDefinition.Data, out var dataElement) && dataElement.ValueKind == JsonValueKind.Array)
            {
                foreach (var dataClassElement in dataElement.EnumerateArray())
                {
                    var dataClassValue = dataClassElement.GetDataClass();
                    if (dataClassValue == DataClassDefinition.StockWatch)
                    {
                        // The data class itself is the dictionary key, so all stock-watch items
                        // share one StockWatchSubScribeData entry and accumulate in its Data list.
                        var sharedKey = dataClassValue ?? "";
                        if (!pushDatas.TryGetValue(sharedKey, out ISubscribeDataBase? result))
                        {
                            // Only keys created by this call are reported back, so the caller can
                            // tell new subscription entries from existing ones.
                            order.ShareKeys.Add(sharedKey);
                            result = pushDatas[sharedKey] = new StockWatchSubScribeData();
                        }

                        var subScribeData = (result as StockWatchSubScribeData)!;
                        var data = dataClassElement.ParseSubscribeStockWatchData();
                        subScribeData.Data.Add(data);
                    }
                }
            }
            else
            {
                Logger.Error("ParseBaseQuotePush:Data Element", true);
            }

            return order;
        }

        /// <summary>
        /// Builds one option-block item. Time is read as Unix milliseconds, so a missing Time node
        /// (0) gives 1970-01-01 UTC, and TradeDate is kept as the raw integer.
        /// </summary>
        public static OptionBlockPushItem ParseSubscribeOptionBlockData(this JsonElement dataElement)
        {
            var result = new OptionBlockPushItem();
            if (dataElement.ValueKind == JsonValueKind.Object)
            {
                var code = dataElement.GetStringValue(GmsJsonDefine.CodeNode);
                var market = dataElement.GetStringValue(GmsJsonDefine.MarketNode);
                result.Security = new Security(market, code);
                result.OrderId = dataElement.GetInt64Value(GmsJsonDefine.DataOrderId);
                result.IndexId = dataElement.GetStringValue(GmsJsonDefine.IndexId);
                var unixTimeStamp = dataElement.GetInt64Value(GmsJsonDefine.Time);
                result.TradeTime = DateTimeOffset.FromUnixTimeMilliseconds(unixTimeStamp);
                result.TradeDate = dataElement.GetInt32Value(GmsJsonDefine.TradeDate);

                // GetProperty expects the value node to exist. When it is an object, the item's
                // properties are walked: nested objects are expanded by ParseOptionBlockValueData,
                // and scalars are stored in Values under their JSON names.
                if (dataElement.GetProperty(GmsJsonDefine.ValueNode).ValueKind == JsonValueKind.Object)
                {
                    foreach (var valueElement in dataElement.EnumerateObject())
                    {
                        if (valueElement.Value.ValueKind == JsonValueKind.Object)
                        {
                            ParseOptionBlockValueData(result, valueElement);
                        }
                        else
                        {
                            result.Values[valueElement.Name] = valueElement.Value.GetObject();
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Looks two object levels deep: for each object-valued child, its properties are copied
        /// into Values by name. The Stock entry is instead read as the linked security through
        /// GetSecurity. A name repeated across children keeps the last value.
        /// </summary>
        private static void ParseOptionBlockValueData(OptionBlockPushItem result, JsonProperty securityDataElement)
        {
            var element = securityDataElement.Value;
            foreach (var field in element.EnumerateObject().Where(
                    subDataElement =>
                    {
                        var jsonProperty = subDataElement;
                        return jsonProperty.Value.ValueKind == JsonValueKind.Object;
                    }))
            {
                foreach (var f in field.Value.EnumerateObject())
                {
                    if (f.Name == GmsJsonDefine.Stock)
                    {
                        result.LinkedSecurity = f.Value.GetSecurity();
                    }
                    else
                    {
                        result.Values[f.Name] = f.Value.GetObject();
                    }
                }
            }
        }

        /// <summary>
        /// Same grouping as ParseStockWatchPush, but for OptionBlock items: they all share one
        /// OptionPushPayload entry keyed by the data class, and each parsed item is appended to
        /// IndexInfos.
        /// </summary>
        public static DataPushKey ParseBlockStockPush(this JsonElement element, Dictionary<string, ISubscribeDataBase> pushDatas)
        {
            var order = new DataPushKey();
            if (element.TryGetProperty(ResponseDefinition.Data, out var dataElement) && dataElement.ValueKind == JsonValueKind.Array)
            {
                foreach (var dataClassElement in dataElement.EnumerateArray())
                {
                    var dataClassValue = dataClassElement.GetDataClass();
                    if (dataClassValue == DataClassDefinition.OptionBlock)
                    {
                        var sharedKey = dataClassValue ?? "";
                        if (!pushDatas.TryGetValue(sharedKey, out ISubscribeDataBase? result))
                        {
                            order.ShareKeys.Add(sharedKey);
                            result = pushDatas[sharedKey] = new global::Snapshots.OptionPushPayload();
                        }

                        var subScribeData = (result as global::Snapshots.OptionPushPayload)!;
                        var data = dataClassElement.ParseSubscribeOptionBlockData();
                        subScribeData.IndexInfos.Add(data);
                    }
                }
            }
            else
            {
                Logger.Error("ParseBaseQuotePush:Data Element", true);
            }

            return order;
        }

        /// <summary>
        /// 解析推送的数据
        /// 改接口兼容v2
        /// </summary>
        /// <param name="element"></param>
        /// <param name="pushDatas"></param>
        /// <returns></returns>
        public static DataPushKey ParseBaseQuotePush(this JsonElement element, Dictionary<string, ISubscribeDataBase> pushDatas)
        {
            var order = new DataPushKey();
            if (element.TryGetProperty(ResponseDefinition.Data, out var dataElement) && dataElement.ValueKind == JsonValueKind.Array)
            {
                // The total item count is later passed as the initial capacity of each new
                // per-security tick or k-line buffer.
                var arrayLength = dataElement.GetArrayLength();
                foreach (var dataClassElement in dataElement.EnumerateArray())
                {
                    var dataClassValue = dataClassElement.GetDataClass();
                    if (dataClassValue == DataClassDefinition.CodeStatus)
                    {
                        ProcessPushCodeStatusData(pushDatas, order, dataClassElement, dataClassValue);
                    }
                    else
                    {
                        var tradeClassKey = dataClassElement.GetStringValue(ResponseDefinition.TradeClass);
                        var tradeClassEnumType = tradeClassKey.GetTradeClassFromKey();

                        if (dataClassValue == DataClassDefinition.Snapshot)//数据连续处理
                        {
                            // BK snapshots are not parsed at all here. All other trade classes
                            // share one snapshot entry because the key uses
                            // TradeClassDefinition.All instead of the item's own trade class.
                            if (tradeClassEnumType != TradeClass.BK)
                            {
                                var pushKey = dataClassValue + ":" + TradeClassDefinition.All;
                                ProcessPushSnapshotData(GetSubscribeData<RealtimeSubscribeData>(pushDatas, order, pushKey), dataClassElement, tradeClassEnumType);
                            }
                        }
                        else if (dataClassValue == DataClassDefinition.Tick)
                        {
                            var pushKey = dataClassValue + ":" + tradeClassKey;
                            ProcessPushTickData(GetSubscribeData<TickSubScribeData>(pushDatas, order, pushKey), arrayLength, dataClassElement, tradeClassEnumType);
                        }
                        else if (dataClassValue == DataClassDefinition.KLine)
                        {
                            var timePeriod = dataClassElement.GetStringValue(GmsJsonDefine.TimePeriod);
                            var adjustType = dataClassElement.GetStringValue(GmsJsonDefine.AdjustType);
                            // For example, a KLine item with period "1", trade class "Stock" and
                            // adjust "0" would be keyed "KLine:1:Stock:0". Each component comes
                            // from GetStringValue, so a missing one leaves an empty segment.
                            var pushKey = dataClassValue + ":" + timePeriod + ":" + tradeClassKey + ":" + adjustType;
                            var candleSubScribeData = GetSubscribeData<CandleSubScribeData>(pushDatas, order, pushKey);
                            ProcessPushKlineData(candleSubScribeData, arrayLength, dataClassElement, tradeClassEnumType);
                            // Only for the trend period with the actual (unadjusted) type, the
                            // Trend entry for the trade class has its Data set to this candle
                            // entry's Data, so trend subscribers read the same per-security bars.
                            if (timePeriod == CandleParseHelper.TrendPeriod && adjustType == CandleParseHelper.ActualType)
                            {
                                var pushTrendKey = DataClassDefinition.Trend + ":" + tradeClassKey;
                                GetSubscribeData<TrendSubScribeData>(pushDatas, order, pushTrendKey).Data = candleSubScribeData.Data;
                            }
                        }
                        else
                        {
                            Logger.Error("please process this type of data:" + dataClassValue, true);
                        }
                    }
                }
            }
            else
            {
                Logger.Error("ParseBaseQuotePush:Data Element", true);
            }

            return order;
        }

        /// <summary>
        /// Gets or creates the security's buffer, sized by the push array length, then appends the
        /// parsed fields. Successive pushes for one security therefore build up a series.
        /// </summary>
        private static void ProcessPushKlineData(CandleSubScribeData result, int capcity, JsonElement subDataElement, TradeClass tradeClassKey)
        {
            var security = subDataElement.GetSecurity();
            if (!result.Data.TryGetValue(security, out var data))
            {
                data = new QuoteSecuritySubscribeData(capcity);
                result.Data[security] = data;
            }

            data.Add(subDataElement.ParseSubscribeSanpshotData(tradeClassKey));
        }

        /// <summary>
        /// Same get-or-create-then-append pattern as the k-line path, applied to tick entries.
        /// </summary>
        private static void ProcessPushTickData(TickSubScribeData result, int capcity, JsonElement subDataElement, TradeClass tradeClassKey)
        {
            var security = subDataElement.GetSecurity();
            if (!result.Data.TryGetValue(security, out var data))
            {
                data = new QuoteSecuritySubscribeData(capcity);
                result.Data[security] = data;
            }

            data.Add(subDataElement.ParseSubscribeSanpshotData(tradeClassKey));
        }

        /// <summary>
        /// Get-or-create for a pushDatas entry. A newly created key is appended to
        /// pushKey.ShareKeys. If the entry already under the key is of another type, the `as` cast
        /// returns null.
        /// </summary>
        private static T GetSubscribeData<T>(Dictionary<string, ISubscribeDataBase> pushDatas, DataPushKey pushKey, string key) where T : class, new()
        {
            if (!pushDatas.TryGetValue(key, out var result))
            {
                pushKey.ShareKeys.Add(key);
                result = pushDatas[key] = new T() as ISubscribeDataBase;
            }

            var data = result as T;
            return data;
        }

        /// <summary>
        /// Unlike ticks and k-lines, a snapshot replaces the security's previous entry rather than
        /// appending. It is first merged into the DataPool of its trade class.
        /// </summary>
        private static void ProcessPushSnapshotData(RealtimeSubscribeData result, JsonElement subDataElement, TradeClass tradeClassKey)
        {
            var security = subDataElement.GetSecurity();
            var rawData = subDataElement.ParseSubscribeSanpshotData(tradeClassKey);

            DataPool.GetDataPool(tradeClassKey).MergeDataTable(security, rawData);
            result.Data[security] = rawData;
        }

        /// <summary>
        /// Keyed by the data class alone, so all code-status items in a push update one
        /// CodeStatusSubScribeData through the v4 parser.
        /// </summary>
        private static void ProcessPushCodeStatusData(Dictionary<string, ISubscribeDataBase> pushDatas, DataPushKey pushKey, JsonElement subDataElement, string dataClassValue)
        {
            var result = GetSubscribeData<CodeStatusSubScribeData>(pushDatas, pushKey, dataClassValue);
            CodeStatusParseHelper.ParseCodeStatusV4Data(result, subDataElement);
        }

        /// <summary>
        /// Only computes the keys a snapshot push would touch, as "Snapshot:" + trade class,
        /// without parsing values. Unlike ParseBaseQuotePush, it uses each item's own trade class
        /// in the key.
        /// </summary>
        public static DataPushKey GetBaseQuotePushKey(this JsonElement element)
        {
            var order = new DataPushKey();
            var dataElement = element.GetProperty(ResponseDefinition.Data);
            if (dataElement.ValueKind == JsonValueKind.Array)
            {
                foreach (var dataClassElement in dataElement.EnumerateArray())
                {
                    var dataClassValue = dataClassElement.GetDataClass();
                    if (dataClassValue == DataClassDefinition.Snapshot)
                    {
                        var tradeClassKey = dataClassElement.GetStringValue(ResponseDefinition.TradeClass);
                        var pushKey = dataClassValue + ":" + tradeClassKey;
                        order.ShareKeys.Add(pushKey);
                    }
                }
            }

            return order;
        }

        public static Security GetSecurity(this JsonElement securityDataElement)
        {
            var code = securityDataElement.GetStringValue(GmsJsonDefine.CodeNode);
            var market = securityDataElement.GetStringValue(GmsJsonDefine.MarketNode);
            // Missing code or market nodes become empty strings in the Security.
            return new Security(market, code);
        }

        /// <summary>
        /// With a sub-node name on an object, it reads that property and recurses with no name, so
        /// the number branch applies. Without a name, the element must itself be a number. A
        /// missing property, non-number or named lookup on a non-object returns 0. A number outside
        /// uint range makes GetUInt32 throw.
        /// </summary>
        public static uint GetUInt32Value(this JsonElement securityDataElement, string subNodeName = "")
        {
            if (securityDataElement.ValueKind == JsonValueKind.Object && !string.IsNullOrEmpty(subNodeName))
            {
                if (securityDataElement.TryGetProperty(subNodeName, out var element))
                {
                    return element.GetUInt32Value();
                }
            }
            else
            {
                if (securityDataElement.ValueKind == JsonValueKind.Number)
                {
                    return securityDataElement.GetUInt32();
                }
            }

            return 0;
        }

        /// <summary>
        /// Same lookup rules as GetUInt32Value with int range: missing or non-numeric gives 0.
        /// </summary>
        public static int GetInt32Value(this JsonElement securityDataElement, string subNodeName = "")
        {
            if (securityDataElement.ValueKind == JsonValueKind.Object && !string.IsNullOrEmpty(subNodeName))
            {
                if (securityDataElement.TryGetProperty(subNodeName, out var element))
                {
                    return element.GetInt32Value();
                }
            }
            else
            {
                if (securityDataElement.ValueKind == JsonValueKind.Number)
                {
                    return securityDataElement.GetInt32();
                }
            }

            return 0;
        }

        /// <summary>
        /// Same lookup rules with long range; the option-block path reads order ids and millisecond
        /// timestamps through it.
        /// </summary>
        public static long GetInt64Value(this JsonElement securityDataElement, string subNodeName = "")
        {
            if (securityDataElement.ValueKind == JsonValueKind.Object && !string.IsNullOrEmpty(subNodeName))
            {
                if (securityDataElement.TryGetProperty(subNodeName, out var element))
                {
                    return element.GetInt64Value();
                }
            }
            else
            {
                if (securityDataElement.ValueKind == JsonValueKind.Number)
                {
                    return securityDataElement.GetInt64();
                }
            }

            return 0;
        }

        /// <summary>
        /// The query is lazy and runs when enumerated. Each string in the field list maps to a
        /// QuoteField, and non-numeric entries become QuoteFields.zero, so positions and count are
        /// kept: ["1","x"] gives [field 1, zero].
        /// </summary>
        public static IEnumerable<QuoteField> GetFields(this JsonElement securityDataElement, TradeClass tradeClass = TradeClass.Common)
        {
            var fieldsElement = securityDataElement.GetProperty(GmsJsonDefine.DataFieldsNode);
            return from fieldString in fieldsElement.GetArrayString() let parsed = uint.TryParse(fieldString, out var fieldStringNumber) ? fieldStringNumber : (uint?)null select parsed == null ? QuoteFields.zero : DataModelConstants.GetQuoteField(parsed.Value, tradeClass);
        }

        public static QuoteField GetField(this JsonElement securityDataElement, string key, TradeClass tradeClass)
        {
            // A missing, non-string or non-numeric value yields QuoteFields.zero instead of
            // failing.
            if (uint.TryParse(securityDataElement.GetStringValue(key), out var fieldStringNumber))
            {
                return DataModelConstants.GetQuoteField(fieldStringNumber, tradeClass);
            }

            return QuoteFields.zero;
        }

        /// <summary>
        /// 解析推送的数据
        /// 改接口兼容v2
        /// </summary>
        /// <param name="dataElement"></param>
        /// <returns></returns>
        public static IDictionary<Security, IDictionary<QuoteField, object>> ParseRealtimeData(this JsonElement dataElement)
        {
            var result = new Dictionary<Security, IDictionary<QuoteField, object>>();
            if (dataElement.ValueKind == JsonValueKind.Array)
            {
                foreach (var dataClassElement in dataElement.EnumerateArray())
                {
                    var tradeClassKey = dataClassElement.GetStringValue(ResponseDefinition.TradeClass);
                    var tradeClassEnumType = tradeClassKey.GetTradeClassFromKey();

                    var security = dataClassElement.GetSecurity();
                    var subResult = new Dictionary<QuoteField, object>();
                    result[security] = subResult;

                    foreach (var valueElement in dataClassElement.EnumerateObject())
                    {
                        // Code and market are already folded into the Security key, so they are
                        // not stored as fields.
                        if (valueElement.Name == GmsJsonDefine.CodeNode || valueElement.Name == GmsJsonDefine.MarketNode)
                        {
                            continue;
                        }

                        if (valueElement.Name == GmsJsonDefine.AsksFieldKey)
                        {
                            ParseBidAskData(subResult, valueElement.Value, tradeClassEnumType);
                        }
                        else if (valueElement.Name == GmsJsonDefine.BidsFieldKey)
                        {
                            ParseBidAskData(subResult, valueElement.Value, tradeClassEnumType);
                        }
                        else if (valueElement.Name == GmsJsonDefine.ExtendValueNode)
                        {
                            ParseExtendFieldData(subResult, valueElement.Value, tradeClassEnumType);
                        }
                        else if (uint.TryParse(valueElement.Name, out var fieldNumberKey))
                        {
                            var objectKey = DataModelConstants.GetQuoteField(fieldNumberKey, tradeClassEnumType);
                            subResult[objectKey] = valueElement.Value.GetObject();
                        }
                    }

                    // The merge into the trade class's DataPool happens before full_code is added;
                    // full_code is then attached so each result dictionary carries its Security.
                    DataPool.GetDataPool(tradeClassEnumType).MergeDataTable(security, subResult);
                    subResult[QuoteFields.full_code] = security;
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the per-security stock-watch record with an initial capacity of 20. Its Security
        /// comes from the stock code and stock market nodes rather than the generic code and market
        /// nodes.
        /// </summary>
        public static StockWatchSecuritySubscribeData ParseSubscribeStockWatchData(this JsonElement dataElement)
        {
            var result = new StockWatchSecuritySubscribeData(20);
            if (dataElement.ValueKind == JsonValueKind.Object)
            {
                var code = dataElement.GetStringValue(GmsJsonDefine.StockCode);
                var market = dataElement.GetStringValue(GmsJsonDefine.StockMarketNode);
                result.Security = new Security(market, code);
                foreach (var valueElement in dataElement.EnumerateObject())
                {
                    // The data-class marker and the identity nodes are skipped; every other
                    // property, numeric-named or not, is stored under its raw JSON name.
                    if (valueElement.Name == DataClassDefinition.StockWatch || valueElement.Name == GmsJsonDefine.StockCode || valueElement.Name == GmsJsonDefine.StockMarketNode)
                    {
                        continue;
                    }

                    result[valueElement.Name] = valueElement.Value.GetObject();
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike ParseRealtimeData, only asks, bids and numeric-named properties are kept. Extend
        /// values and other named nodes are ignored, and no merge into the DataPool happens here.
        /// </summary>
        public static Dictionary<QuoteField, object> ParseSubscribeSanpshotData(this JsonElement dataElement, TradeClass tradeClass = TradeClass.Common)
        {
            var result = new Dictionary<QuoteField, object>();
            if (dataElement.ValueKind == JsonValueKind.Object)
            {
                foreach (var valueElement in dataElement.EnumerateObject())
                {
                    var valName = valueElement.Name;
                    if (valName == GmsJsonDefine.AsksFieldKey)
                    {
                        ParseBidAskData(result, valueElement.Value, tradeClass);
                        continue;
                    }

                    if (valName == GmsJsonDefine.BidsFieldKey)
                    {
                        ParseBidAskData(result, valueElement.Value, tradeClass);
                        continue;
                    }

                    if (uint.TryParse(valName, out var fieldNumberKey))
                    {
                        if (fieldNumberKey == QuoteFields.date_time.FieldID)
                        {
                            var dateTimeKey = DataModelConstants.GetQuoteField(fieldNumberKey, tradeClass);
                            // The date_time field arrives as Unix milliseconds and is stored as a
                            // UTC DateTime rather than a double; for example 1000 becomes
                            // 1970-01-01 00:00:01 UTC. GetUInt64 requires a non-negative integer
                            // value.
                            result[dateTimeKey] = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(valueElement.Value.GetUInt64());
                        }
                        else
                        {
                            var objectKey = DataModelConstants.GetQuoteField(fieldNumberKey, tradeClass);
                            result[objectKey] = valueElement.Value.GetObject();
                        }
                    }
                }
            }

            return result;
        }
    }
}
