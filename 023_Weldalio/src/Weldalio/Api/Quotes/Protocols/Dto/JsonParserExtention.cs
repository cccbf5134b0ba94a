/*
 * Extension helpers that read quote responses parsed with System.Text.Json into maps keyed by
 * QuoteField ids. Small readers for strings, numbers, arrays and scalars feed the bid/ask and
 * snapshot parsers, which turn property names or key arrays into field ids. ParseBaseQuotePush
 * sorts pushed elements into per-class containers. These containers live in a caller-owned
 * dictionary under data-class:trade-class keys, and the method reports the keys it newly created.
 * ParseRealtimeData builds one field map per security from parallel field and value arrays. The
 * small readers fall back to an empty string, an empty collection or 0 when the element they are
 * given is of an unexpected kind.
 */
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Weldalio.Api.Quotes.Protocols.Dto
{
    public static class JsonParserExtention
    {
        /// <summary>
        /// True only when the status property exists, is not JSON null and prints as 0. A number 0
        /// or a string "0" passes. A number written 0.0 prints as 0.0 and fails, and a missing
        /// status also fails.
        /// </summary>
        public static bool IsResponseOK(this JsonDocument doc)
        {
            if (doc.RootElement.TryGetProperty(ResponseDefinition.StatusCode,out JsonElement node)
                && node.ValueKind != JsonValueKind.Null && node.ToString() == "0")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the data-class string of an element; the result is empty when the property is
        /// absent or is not a string.
        /// </summary>
        public static string GetDataClass(this JsonElement element)
        {
            return GetStringValue(element, DataClassDefinition.DataClass);
        }

        /// <summary>
        /// Returns the property's text only when the property exists and is a JSON string; a
        /// number, a null or a missing property gives an empty string. The element itself must be
        /// an object, because TryGetProperty throws on other kinds.
        /// </summary>
        public static string GetStringValue(this JsonElement element,string key)
        {
            if (element.TryGetProperty(key, out JsonElement jsonElement) 
                && jsonElement.ValueKind == JsonValueKind.String)
                    return jsonElement.GetString();
            return string.Empty;
        }


        /// <summary>
        /// Collects the items of an array as strings, and a non-array gives an empty list. Each
        /// item must be a JSON string or null, because GetString throws on numbers and other kinds.
        /// </summary>
        public static List<string> GetArrayString(this JsonElement element)
        {
            var fields = new List<string>();
            if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (var field in element.EnumerateArray())
                {
                    fields.Add(field.GetString());
                }
            }
            return fields;
        }

        /// <summary>
        /// Maps a scalar to a CLR value: a string to string, any number to double, and true or
        /// false to bool. Null, objects and arrays all become an empty string, so callers cannot
        /// tell them apart from an empty JSON string.
        /// </summary>
        public static object GetObject(this JsonElement element)
        {
            if (element.ValueKind == JsonValueKind.String)
            {
                return element.GetString();
            }
            else if (element.ValueKind == JsonValueKind.Number)
            {
                // Integers also come out as double: 12 is stored as 12.0, so consumers should not
                // expect int or long values.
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
        /// Applies GetObject to each array item and keeps their order; a non-array gives an empty
        /// list.
        /// </summary>
        public static List<object> GetArrayObject(this JsonElement element)
        {
            var fields = new List<object>();
            if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (var field in element.EnumerateArray())
                {
                    fields.Add(field.GetObject());
                }
            }
            return fields;
        }

        /// <summary>
        /// Fills result from rows of values whose field ids come from a separate flat key array;
        /// valuesElement must be an array of arrays.
        /// </summary>
        public static void ParseBidAskData(Dictionary<Field, object> result,
                   JsonElement keyJsonElement, 
                   JsonElement valuesElement)
        {
            // One index runs across all rows, so keys are taken in row-major order. With rows
            // [a,b] and [c,d], keys 0 and 1 go to a and b, and keys 2 and 3 go to c and d. The key
            // array needs at least as many entries as there are values in total.
            var index = 0;
            foreach (var row in valuesElement.EnumerateArray())
            {
                foreach (var value in row.EnumerateArray())
                {
                    var idStr = keyJsonElement[index++].GetString();
                    // A key that does not parse as an unsigned id is skipped but still uses up its
                    // index position, so the values after it stay aligned with their keys.
                    if (uint.TryParse(idStr, out uint fieldId))
                    {
                        Field field = new QuoteField(fieldId);
                        // If the key array repeats an id, the later value overwrites the earlier
                        // one in result.
                        result[field] = value.GetObject();
                    }
                }
            }
        }

        /// <summary>
        /// Variant for rows that carry their own ids: each row is an object whose property names
        /// are field ids, so {"10": 5.2} stores 5.2 under field 10. Non-numeric names are skipped,
        /// and a repeated id keeps the last value.
        /// </summary>
        public static void ParseBidAskData(Dictionary<Field, object> result,
            JsonElement valuesJsonElement)
        {
            foreach (var row in valuesJsonElement.EnumerateArray())
            {
                foreach (var value in row.EnumerateObject())
                {
                    var idStr = value.Name;
                    if (uint.TryParse(idStr, out uint fieldId))
                    {
                        Field field = new QuoteField(fieldId);
                        result[field] = value.Value.GetObject();
                    }
                }
            }
        }

        /// <summary>
        /// 获取共享的数据的PUSHKEY
        /// </summary>
        public static DataPushKey GetPushMsgKey(this JsonElement element)
        {
            // Splits the key on '#'. "A#B" gives SharedKey A and one sub-share key B, and "A"
            // gives only SharedKey A. Any parts after the second are ignored. A missing key is
            // logged, and an empty DataPushKey is returned.
            DataPushKey dataPushKey = new DataPushKey();
            if (element.TryGetProperty(ResponseDefinition.Key,out JsonElement keyElement))
            {
                // ToString yields the text of a JSON string and the raw text of a number, so
                // numeric keys are split the same way.
                var keyStrs = keyElement.ToString().Split('#');
                dataPushKey.SharedKey = keyStrs[0];
                if(keyStrs.Length > 1)
                {
                    dataPushKey.SubShareKey.Add(keyStrs[1]);
                }
            }
            else
            {
                Logger.Error("loss the key element!the context is :"+ element.GetRawText(),true);
            }
            return dataPushKey;
        }

        /// <summary>
        /// Sorts each element of the data array into a container in pushDatas, keyed by data class
        /// and trade class joined with a colon. For example, an element with data class candle and
        /// trade class intraday lands under candle:intraday. Only keys that had no container yet go
        /// into the returned ShareKeys, so calls that share one dictionary report a key once while
        /// its entry stays. Elements of any other data class are skipped. A missing or non-array
        /// data node is logged and yields an empty result.
        /// </summary>
        public static DataPushKey ParseBaseQuotePush(this JsonElement element,
            Dictionary<string, ISubscribeDataBase> pushDatas)
        {
            DataPushKey dataPushKey = new DataPushKey();
            if (element.TryGetProperty(ResponseDefinition.Data, out JsonElement dataElement)
                && dataElement.ValueKind == JsonValueKind.Array)
            {
                // Sets the starting size of new per-security lists to two more than the number of
                // pushed elements, so a push of 3 elements gives capacity 5.
                var capacity = dataElement.GetArrayLength() + 2;
                foreach (var securityDataElement in dataElement.EnumerateArray())
                {
                    var dataclaz = securityDataElement.GetDataClass();
                    var tradeclass = securityDataElement.GetStringValue(ResponseDefinition.TradeClass);
                    // The branches compare with string Equals, so matching is ordinal and
                    // case-sensitive.
                    if (dataclaz.Equals(DataClassDefinition.Snapshot))
                    {
                        var sharedkey = dataclaz +":"+tradeclass;

                        // A new container is created and registered here. An existing entry under
                        // this key is expected to be of the snapshot container type, because the
                        // as-cast below gives null otherwise.
                        if (!pushDatas.TryGetValue(sharedkey,out ISubscribeDataBase subscribeDataBase))
                        {
                            dataPushKey.ShareKeys.Add(sharedkey);
                            subscribeDataBase = new RealtimeSubscribeData();
                            pushDatas[sharedkey] = subscribeDataBase;
                        }

                        var realSubscribeData = subscribeDataBase as RealtimeSubscribeData;
                        Security security = securityDataElement.GetSecurity();
                        // The snapshot is merged into the shared data pool for the element's trade
                        // class, and it is also kept in the push container.
                        var pushdata = securityDataElement.ParseSubscribeSanpshotData();
                        DataPool.GetDataPool(tradeclass).MergeDataTable(security, pushdata, false);
                        // Only the latest snapshot per security is kept, so a second element for
                        // the same security replaces the first.
                        realSubscribeData.Data[security] = pushdata;
                    }
                    else if (dataclaz.Equals(DataClassDefinition.Tick))
                    {
                        var sharedkey = dataclaz +":"+ tradeclass;

                        if (!pushDatas.TryGetValue(sharedkey, out ISubscribeDataBase subscribeDataBase))
                        {
                            dataPushKey.ShareKeys.Add(sharedkey);
                            subscribeDataBase = new TickSubScribeData();
                            pushDatas[sharedkey] = subscribeDataBase;
                        }

                        var tickSubscribeData = subscribeDataBase as TickSubScribeData;
                        Security security = securityDataElement.GetSecurity();
                        TickSecuritySubscribeData securitySubscribeData;
                        // Tick, trend and candle data keep every element. Each security gets a
                        // list the first time it is seen, and each element appends one field map,
                        // so two ticks for one security give a list of two maps.
                        if (!tickSubscribeData.Data.TryGetValue(security,out securitySubscribeData))
                        {
                            securitySubscribeData = new TickSecuritySubscribeData(capacity);
                            tickSubscribeData.Data[security] = securitySubscribeData;
                        }

                        // The whole element is parsed the same way as a snapshot, including any
                        // bid and ask objects.
                        securitySubscribeData.Add(securityDataElement.ParseSubscribeSanpshotData());
                    }
                    else if (dataclaz.Equals(DataClassDefinition.Trend))
                    {
                        var sharedkey = dataclaz + ":" + tradeclass;
                        if (!pushDatas.TryGetValue(sharedkey, out ISubscribeDataBase subscribeDataBase))
                        {
                            dataPushKey.ShareKeys.Add(sharedkey);
                            subscribeDataBase = new TrendSubScribeData();
                            pushDatas[sharedkey] = subscribeDataBase;
                        }

                        var tickSubscribeData = subscribeDataBase as TrendSubScribeData;
                        Security security = securityDataElement.GetSecurity();
                        TrendSecuritySubscribeData securitySubscribeData;
                        if (!tickSubscribeData.Data.TryGetValue(security, out securitySubscribeData))
                        {
                            securitySubscribeData = new TrendSecuritySubscribeData(capacity);
                            tickSubscribeData.Data[security] = securitySubscribeData;
                        }

                        securitySubscribeData.Add(securityDataElement.ParseSubscribeSanpshotData());
                    }
                    else if (dataclaz.Equals(DataClassDefinition.Candle))
                    {
                        var sharedkey = dataclaz + ":" + tradeclass;
                        if (!pushDatas.TryGetValue(sharedkey, out ISubscribeDataBase subscribeDataBase))
                        {
                            dataPushKey.ShareKeys.Add(sharedkey);
                            subscribeDataBase = new CandleSubScribeData();
                            pushDatas[sharedkey] = subscribeDataBase;
                        }

                        var tickSubscribeData = subscribeDataBase as CandleSubScribeData;
                        Security security = securityDataElement.GetSecurity();
                        CandleSecuritySubscribeData securitySubscribeData;
                        if (!tickSubscribeData.Data.TryGetValue(security, out securitySubscribeData))
                        {
                            securitySubscribeData = new CandleSecuritySubscribeData(capacity);
                            tickSubscribeData.Data[security] = securitySubscribeData;
                        }

                        securitySubscribeData.Add(securityDataElement.ParseSubscribeSanpshotData());
                    }
                }
            }
            else
                Logger.Error("ParseBaseQuotePush:Data Element", true);
            return dataPushKey;
        }

        /// <summary>
        /// Lists snapshot share keys without parsing any values or touching a container dictionary.
        /// Unlike ParseBaseQuotePush, it adds a key for every snapshot element, whether or not a
        /// container already exists.
        /// </summary>
        public static DataPushKey GetBaseQuotePushKey(this JsonElement element)
        {
            DataPushKey dataPushKey = new DataPushKey();
            // GetProperty throws KeyNotFoundException when the data node is missing, unlike the
            // TryGetProperty check in ParseBaseQuotePush.
            var dataElement = element.GetProperty(ResponseDefinition.Data);
            if (dataElement.ValueKind == JsonValueKind.Array)
            {
                foreach (var securityDataElement in dataElement.EnumerateArray())
                {
                    var dataclaz = securityDataElement.GetDataClass();
                    // Tick, trend and candle elements add no key here.
                    if (dataclaz.Equals(DataClassDefinition.Snapshot))
                    {
                        var tradeclass = securityDataElement.GetStringValue(ResponseDefinition.TradeClass);
                        var sharedkey = dataclaz + ":"+ tradeclass;
                        dataPushKey.ShareKeys.Add(sharedkey);
                    }
                }
            }
            return dataPushKey;
        }

        /// <summary>
        /// Builds a Security from the element's market and code strings; a missing or non-string
        /// value becomes an empty string.
        /// </summary>
        public static Weldalio.Core.Security GetSecurity(this JsonElement securityDataElement)
        {
            var code = securityDataElement.GetStringValue(GmsJsonDefine.CodeNode);
            var market = securityDataElement.GetStringValue(GmsJsonDefine.MarketNode);
            return new Security(market, code);
        }

        /// <summary>
        /// Reads an unsigned number either from the element itself or from a child property. The
        /// child is used when the element is an object and subNodeName is given. Anything else
        /// gives 0, including an object with no subNodeName and a missing child.
        /// </summary>
        public static uint GetUInt32Value(this JsonElement securityDataElement, string subNodeName = "")
        {
            if (securityDataElement.ValueKind == JsonValueKind.Object
               && !string.IsNullOrEmpty(subNodeName))
            {
                if(securityDataElement.TryGetProperty(subNodeName,out JsonElement jsonElement))
                {
                    return GetUInt32Value(jsonElement);
                }
            }
            else if (securityDataElement.ValueKind == JsonValueKind.Number)
            {
                // GetUInt32 throws FormatException for values that do not fit, such as -1 or 2.5.
                return securityDataElement.GetUInt32();
            }
            return 0;
        }

        /// <summary>
        /// Signed counterpart of GetUInt32Value, with the same lookup and the same 0 fallback; -1
        /// reads as -1, while 2.5 throws.
        /// </summary>
        public static int GetInt32Value(this JsonElement securityDataElement, string subNodeName = "")
        {
            if (securityDataElement.ValueKind == JsonValueKind.Object
                && !string.IsNullOrEmpty(subNodeName))
            {
                if (securityDataElement.TryGetProperty(subNodeName, out JsonElement jsonElement))
                {
                    return GetInt32Value(jsonElement);
                }
            }
            else if (securityDataElement.ValueKind == JsonValueKind.Number)
            {
                return securityDataElement.GetInt32();
            }
            return 0;
        }

        public static int GetInt64Value(this JsonElement securityDataElement, string subNodeName = "")
        {
            if (securityDataElement.ValueKind == JsonValueKind.Object
                && !string.IsNullOrEmpty(subNodeName))
            {
                if (securityDataElement.TryGetProperty(subNodeName, out JsonElement jsonElement))
                {
                    return GetInt32Value(jsonElement);
                }
            }
            else if (securityDataElement.ValueKind == JsonValueKind.Number)
            {
                return securityDataElement.GetInt32();
            }
            return 0;
        }

        /// <summary>
        /// Turns the element's field list into QuoteField ids. The list is read when the method is
        /// called, but the ids are built lazily on each enumeration. The fields node must exist,
        /// because GetProperty throws otherwise.
        /// </summary>
        public static IEnumerable<QuoteField> GetFields(this JsonElement securityDataElement)
        {
            var fields = securityDataElement.GetProperty(GmsJsonDefine.DataFieldsNode).GetArrayString();
            return fields.Select(field =>
            {
                // A name that is not an unsigned number leaves fieldId at 0, so "abc" yields
                // QuoteField(0) and is not skipped.
                uint.TryParse(field, out uint fieldId);
                return new QuoteField(fieldId);
            });
        }

        /// <summary>
        /// Builds one field map per security from an array of elements that each list field names
        /// and value rows, and only the first value row is read. For example, fields ["1","2"] with
        /// values [[10.5,"x"]] give field 1 = 10.5 and field 2 = "x". A non-array gives an empty
        /// dictionary.
        /// </summary>
        public static IDictionary<Security, IDictionary<Field, object>> ParseRealtimeData(this JsonElement dataElement)
        {
            Dictionary<Security, IDictionary<Field, object>> result = new Dictionary<Security, IDictionary<Field, object>>();
            if (dataElement.ValueKind == JsonValueKind.Array)
            {
                foreach (var securityElement in dataElement.EnumerateArray())
                {
                    Security security = securityElement.GetSecurity();

                    var fieldDataModel = new Dictionary<Field, object>();
                    // The map is registered before it is filled. A second element for the same
                    // security replaces the earlier map instead of merging into it.
                    result[security] = fieldDataModel;

                    var fields = securityElement.GetProperty(GmsJsonDefine.DataFieldsNode).GetArrayString();

                    // The value node must exist and hold at least one row, because GetProperty and
                    // the [0] indexer throw otherwise.
                    var values = securityElement.GetProperty(GmsJsonDefine.ValueNode)[0];

                    var index = 0;
                    // Values pair with fields by position, so the value row must not be longer
                    // than the fields list.
                    foreach (var valueData in values.EnumerateArray())
                    {
                        var fieldKey = fields[index++];
                        // An asks column takes its keys from the asks key node and a bids column
                        // from the bids key node.
                        if (fieldKey == GmsJsonDefine.AsksFieldKey)
                        {
                            var keyEle = securityElement.GetProperty(GmsJsonDefine.AsksFieldNode);
                            JsonParserExtention.ParseBidAskData(fieldDataModel, keyEle, valueData);
                            continue;
                        }
                        else if (fieldKey == GmsJsonDefine.BidsFieldKey)
                        {
                            var keyEle = securityElement.GetProperty(GmsJsonDefine.BidsFieldNode);
                            JsonParserExtention.ParseBidAskData(fieldDataModel, keyEle, valueData);
                            continue;
                        }

                        // Names that are neither bid/ask keys nor unsigned numbers are dropped.
                        if (uint.TryParse(fieldKey,out uint fieldId))
                        {
                            Field field = new QuoteField(fieldId);
                            fieldDataModel[field] = valueData.GetObject();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads one pushed element, whose property names are field ids, into a single map; a
        /// non-object gives an empty map.
        /// </summary>
        public static Dictionary<Field,object> ParseSubscribeSanpshotData(this JsonElement dataElement)
        {
            Dictionary<Field, object> snapshotData = new Dictionary<Field, object>();
            if (dataElement.ValueKind == JsonValueKind.Object)
            {
                foreach (var fieldItem in dataElement.EnumerateObject())
                {
                    var fieldDataModel = snapshotData;
                    var fieldKey = fieldItem.Name;

                    // Bid and ask values here carry their ids as property names, so the object-row
                    // ParseBidAskData is used with no separate key node. Both write into the same
                    // map as the plain fields.
                    if (fieldKey == GmsJsonDefine.AsksFieldKey)
                    {
                        ParseBidAskData(fieldDataModel, fieldItem.Value);
                        continue;
                    }
                    else if (fieldKey == GmsJsonDefine.BidsFieldKey)
                    {
                        ParseBidAskData(fieldDataModel, fieldItem.Value);
                        continue;
                    }

                    // Property names that are not unsigned numbers are left out of the map.
                    if (uint.TryParse(fieldKey, out uint fieldId))
                    {
                        Field field = new QuoteField(fieldId);
                        fieldDataModel[field] = fieldItem.Value.GetObject();
                    }
                }
            }
            return snapshotData;
        }
    }
}
