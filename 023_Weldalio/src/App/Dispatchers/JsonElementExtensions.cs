/*
 * Converts JSON pushed by the quote service into the app's quote types: scalar values, security
 * keys, field-keyed quote maps and per-subscription push buffers. The small readers (string,
 * double, integer and list getters, ToScalarValue, ToSecurity) are the base that the quote-map
 * builders and the push-key routers call. The routers take a shared dictionary of subscription
 * buffers keyed by a composed string. They create a buffer the first time a key appears and record
 * that key in the returned DataPushKey. Quote snapshots and full quote frames are also merged into
 * the per-trade-class DataPool before the caller receives them.
 */
using Api.Quotes.OrdersLevel;
using App.Parsing;
using App.Text;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Api.Quotes.Protocols.GMS;
using Weldalio.Api.Quotes.Protocols.Infrastructure;
using Weldalio.DataModel.Business;
using Snapshots;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace App.Dispatchers
{
    /// <summary>
    /// Stateless extension methods. Missing or wrongly typed JSON values mostly become empty
    /// strings, NaN, zero or empty collections rather than exceptions; the calls to GetProperty and
    /// the typed getters are the exceptions noted below.
    /// </summary>
    internal static class JsonElementExtensions
    {
        /// <summary>
        /// True only when the root has the checked property, it is not JSON null, and its text form
        /// equals the expected table string; any other case returns false.
        /// </summary>
        public static bool HasMatchingRootValue(this JsonDocument document)
        {
            if (document.RootElement.TryGetProperty(ConfigStrings.Key29, out JsonElement ret_json) && ret_json.ValueKind != JsonValueKind.Null && ret_json.ToString() == StringTable.Text62())
                return true;
            return false;
        }

        /// <summary>
        /// Reads the entry's type-tag property; the routers compare its result against
        /// ResponseLookupKeys to pick a branch.
        /// </summary>
        public static string GetStringOrEmpty(this JsonElement element )
        {
            return GetStringProperty(element, ResponseLookupKeys.KeyNine);
        }

        /// <summary>
        /// Returns the value only when the property exists and is a JSON string; numbers, booleans,
        /// null or an absent property all give an empty string.
        /// </summary>
        public static string GetStringProperty(this JsonElement element, string property)
        {
            if (element.TryGetProperty(property, out JsonElement valueToken) && valueToken.ValueKind == JsonValueKind.String)
                return valueToken.GetString();

            return string.Empty;
        }

        /// <summary>
        /// NaN marks an absent or non-numeric value, so callers must test with double.IsNaN and not
        /// with ==.
        /// </summary>
        public static double GetDoubleProperty(this JsonElement element, string property)
        {
            if (element.TryGetProperty(property, out JsonElement valueToken) && valueToken.ValueKind == JsonValueKind.Number)
                return valueToken.GetDouble();
            return double.NaN;
        }

        /// <summary>
        /// A non-array input gives an empty list.
        /// </summary>
        public static List<string> ToStringList(this JsonElement element)
        {
            var ret = new List<string>();
            if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (var ele in element.EnumerateArray())
                {
                    // GetString returns null for a JSON null item and throws for numbers, objects
                    // or other non-string items.
                    ret.Add(ele.GetString());
                }
            }
            return ret;
        }
        /// <summary>
        /// Strings stay strings, every number becomes a double and true/false become bools, so an
        /// integer field such as 42 is stored as 42.0.
        /// </summary>
        public static object ToScalarValue(this JsonElement element)
        {
            if (element.ValueKind == JsonValueKind.String)
                return element.GetString();

            if (element.ValueKind == JsonValueKind.Number)
                return element.GetDouble();
            if (element.ValueKind == JsonValueKind.True)
                return true;
            if (element.ValueKind == JsonValueKind.False)
                return false;

            // Null, object and array values all collapse to an empty string.
            return string.Empty;
        }
        /// <summary>
        /// Each array item is converted with ToScalarValue, so nested objects or arrays become
        /// empty strings.
        /// </summary>
        public static List<object> ToObjectList (this JsonElement element)
        {
            var ret = new List<object>();
            if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (var ele in element.EnumerateArray())
                {
                    ret.Add(ToScalarValue(ele));
                }
            }
            return ret;
        }

        /// <summary>
        /// Expects an array of objects such as ask or bid levels. Each property whose name parses
        /// as an unsigned integer is mapped to a quote field for the trade class. A repeated index
        /// overwrites the earlier value, so later levels win.
        /// </summary>
        public static void FillQuoteFieldsByNumericKeys(Dictionary<QuoteField, object> outputObject, JsonElement element, TradeClass tradeClass)
        {
            if (element.ValueKind != JsonValueKind.Array)
                return;
            foreach (var ele in element.EnumerateArray())
            {
                foreach (var node in ele.EnumerateObject())
                {
                    // Property names that are not unsigned integers are skipped without notice.
                    if (uint.TryParse(node.Name, out var fieldIndex))
                    {
                        var qfield = DataModelConstants.GetQuoteField(fieldIndex, tradeClass);
                        outputObject[qfield] = ToScalarValue(node.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Each array item names a data field and a time period. They are joined with a table
        /// separator, looked up in the period cache, and the matching periodic field is found by
        /// value. That field receives the item's numeric value.
        /// </summary>
        public static void FillQuoteFieldsByNodeValues(Dictionary<QuoteField, object> outputObject, JsonElement element, TradeClass tradeClass)
        {
            if (element.ValueKind != JsonValueKind.Array)
                return;
            foreach (var ele in element.EnumerateArray())
            {
                // An item missing either property still produces a key, built from the empty
                // string, and normally finds no cache entry.
                string nameField = ele.GetStringProperty(GmsJsonDefine.DataFieldNode) + StringTable.Text63() + ele.GetStringProperty(GmsJsonDefine.TimePeriod);
                if (FieldSelector.PeriodCache.TryGetValue(nameField, out FieldPeriod castSection))
                {
                   // Linear search by value over PeriodicChanges. When nothing matches,
                   // FirstOrDefault returns a default pair whose Key is null, which the next check
                   // filters out.
                   var qfield = FieldSelector.PeriodicChanges.FirstOrDefault((kvp) => kvp.Value.Equals(castSection));
                    if (qfield.Key != null)
                    {
                        // A non-numeric value is stored as NaN, not skipped.
                        outputObject[qfield.Key] = ele.GetDoubleProperty(GmsJsonDefine.ValueNode);
                    }
                }
            }
        }

        /// <summary>
        /// Like FillQuoteFieldsByNumericKeys, but it builds a fresh string-typed QuoteField with
        /// the fixed trade class instead of looking one up, so the stored key does not depend on
        /// the index's known type.
        /// </summary>
        public static void FillQuoteFieldsWithDefaultType(Dictionary<QuoteField, object> outputObject, JsonElement element)
        {
            if (element.ValueKind != JsonValueKind.Array)
                return;
            foreach (var ele in element.EnumerateArray())
            {
                foreach (var node in ele.EnumerateObject())
                {
                    string keyValue = node.Name;
                    if (uint.TryParse(keyValue, out uint fieldIndex))
                    {
                        // Every field created here has the same name, the string data type and
                        // TradeClass.SH_SELL_QUEUE, whatever the index is.
                        var qfield = new QuoteField(fieldIndex, StringTable.Text64(), FieldDataType.String, TradeClass.SH_SELL_QUEUE);
                        outputObject[qfield] = ToScalarValue(node.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Splits the key property on '#': "A#B" sets SharedKey to "A" and adds "B" to SubShareKey.
        /// A value such as "A#B#C" ignores "C". A missing property logs the raw JSON and returns an
        /// empty key.
        /// </summary>
        public static DataPushKey ToSharedKeyPushKey(this JsonElement element)
        {
            DataPushKey dataPushKey = new DataPushKey();
            if (element.TryGetProperty(ConfigStrings.Key28,out var dataElement))
            {
                // The property's ToString form is split, so a non-string value is split on its
                // JSON text.
                string[] codes = dataElement.ToString().Split('#');
                dataPushKey.SharedKey = codes[0];
                if (codes.Length > 1)
                {
                    dataPushKey.SubShareKey.Add(codes[1]);
                }
            }
            else
                Logger.Error(StringTable.Text65() + element.GetRawText(), true);

            return dataPushKey;
        }
        /// <summary>
        /// Only entries tagged as stock-watch data are kept. They all share one buffer under the
        /// tag string; the buffer is created on first use and its key is reported once in
        /// ShareKeys.
        /// </summary>
        public static DataPushKey ToStockWatchPushKey(this JsonElement element, Dictionary<string, ISubscribeDataBase> data)
        {
            var pushKey = new DataPushKey();
            if(element.TryGetProperty(ConfigStrings.Key01,out var dataList) && dataList.ValueKind == JsonValueKind.Array)
            {
                foreach(var ele in dataList.EnumerateArray())
                {
                    var dataType = ele.GetStringOrEmpty();
                    // Entries with any other tag are ignored without logging.
                    if (dataType == ResponseLookupKeys.KeyTwelve)
                    {

                        var key = dataType ?? StringTable.Text64();

                        // ShareKeys gets the key only when the buffer is new to the shared
                        // dictionary, so keys already present from earlier pushes are not reported
                        // again.
                        if (!data.TryGetValue(key, out ISubscribeDataBase subDataBase))
                        {
                            pushKey.ShareKeys.Add(key);
                            subDataBase = new StockWatchSubScribeData();
                            data[key] = subDataBase;
                        }

                        var subData = subDataBase as StockWatchSubScribeData;
                        var pushData = ele.ToStockWatchSecurity();
                        // Each entry is appended, so one push with several stock-watch entries
                        // adds several items to the same buffer.
                        subData.Data.Add(pushData);
                    }
                }
            }
            else
            {
                Logger.Error(StringTable.Text66(), true);
            }

            return pushKey;
        }

        /// <summary>
        /// A non-object input returns an item with every property left at its default. The code and
        /// market come from the top level, the time is read as Unix milliseconds, and the trade
        /// date as an int.
        /// </summary>
        public static OptionBlockPushItem ToOptionBlockPushItem(this JsonElement element)
        {
            OptionBlockPushItem push = new OptionBlockPushItem();

            if (element.ValueKind == JsonValueKind.Object)
            {
                string scode = element.GetStringProperty(GmsJsonDefine.CodeNode);
                // Market.Parse is given an empty string when the market property is absent.
                Market market = Market.Parse(element.GetStringProperty(GmsJsonDefine.MarketNode));
                push.Security = Security.FromString(market, scode);
                push.OrderId = element.GetLongProperty(GmsJsonDefine.DataOrderId);
                push.IndexId = element.GetStringProperty(GmsJsonDefine.IndexId);
                var time = element.GetLongProperty(GmsJsonDefine.Time);
                // A missing time reads as 0, which becomes the Unix epoch.
                push.TradeTime = DateTimeOffset.FromUnixTimeMilliseconds(time);
                push.TradeDate = element.GetIntProperty(GmsJsonDefine.TradeDate);
                // GetProperty throws when the value node is absent, so only objects that carry it
                // get past this test.
                if (element.GetProperty(GmsJsonDefine.ValueNode).ValueKind == JsonValueKind.Object)
                {
                    // Enumerates the properties of the whole item, not of the value node.
                    // Object-valued ones go to ParseSubObject and the rest, code and market
                    // included, are stored in Values by name.
                    foreach (var valNode in element.EnumerateObject())
                    {
                        if (valNode.Value.ValueKind == JsonValueKind.Object)
                        {
                            ParseSubObject(push, valNode);
                            continue;
                        }
                        else
                            push.Values[valNode.Name] = valNode.Value.ToScalarValue();
                    }
                }

            }

            return push;
        }

        /// <summary>
        /// Looks two object levels down from the given property. A nested property named Stock
        /// becomes the linked security and every other leaf is stored in Values, with later names
        /// overwriting earlier ones.
        /// </summary>
        private static void ParseSubObject(OptionBlockPushItem push,JsonProperty valNode)
        {
            var value = valNode.Value;
            // Non-object children at the first level are filtered out here and are not stored.
            foreach (var node in value.EnumerateObject().Where(x => x.Value.ValueKind == JsonValueKind.Object))
            {
                foreach (var subNode in node.Value.EnumerateObject())
                {
                    // Only the name is compared, so a Stock property at this level is read as a
                    // security whatever its shape.
                    if (subNode.Name == GmsJsonDefine.Stock)
                        push.LinkedSecurity = subNode.Value.ToSecurity();
                    else
                        push.Values[subNode.Name] = subNode.Value.ToScalarValue();
                }
            }
        }

        /// <summary>
        /// Same flow as ToStockWatchPushKey, but for option-block entries, which are appended as
        /// OptionBlockPushItem values to one OptionPushPayload.
        /// </summary>
        public static DataPushKey ToOptionBlockPushKey(this JsonElement element, Dictionary<string, ISubscribeDataBase> data)
        {
            var pushKey = new DataPushKey();
            if (element.TryGetProperty(ConfigStrings.Key01, out var dataList) && dataList.ValueKind == JsonValueKind.Array)
            {
                foreach (var ele in dataList.EnumerateArray())
                {
                    var dataType = ele.GetStringOrEmpty();
                    if (dataType == ResponseLookupKeys.KeyThirteen)
                    {
                        var key = dataType ?? StringTable.Text64();
                        if (!data.TryGetValue(key, out ISubscribeDataBase subDataBase))
                        {
                            pushKey.ShareKeys.Add(key);
                            subDataBase = new OptionPushPayload();
                            data[key] = subDataBase;
                        }

                        var subData = subDataBase as OptionPushPayload;
                        var pushData = ele.ToOptionBlockPushItem();
                        subData.IndexInfos.Add(pushData);
                    }
                }
            }
            else
            {
                Logger.Error(StringTable.Text66(), true);
            }


            return pushKey;
        }

        /// <summary>
        /// Routes every entry of the data array by its type tag. Code-status entries go to one
        /// buffer. Quote frames are merged into the data pool. Tick and candle entries are grouped
        /// per security under keys built from the tag, the exchange and, for candles, the period
        /// and adjustment type.
        /// </summary>
        public static DataPushKey ToTradeDataPushKey(this JsonElement element, Dictionary<string, ISubscribeDataBase> data)
        {
            var pushKey = new DataPushKey();
            if (element.TryGetProperty(ConfigStrings.Key01,out var dataList) && dataList.ValueKind == JsonValueKind.Array)
            {
                // The total entry count is passed when a per-security holder is created, and it
                // counts entries of every type in the frame.
                int listLength = dataList.GetArrayLength();
                foreach (var ele in dataList.EnumerateArray())
                {
                    var dataType = ele.GetStringOrEmpty();
                    // The code-status tag is tested before the exchange is read; its buffer key is
                    // the tag alone.
                    if(dataType == ResponseLookupKeys.KeySeven)
                    {
                        PrasePublicQuoteTypePushDataPushKey(data, pushKey, ele, dataType);
                    }
                    else
                    {
                        var exchange = ele.GetStringProperty(ConfigStrings.Key24);
                        var tradeClass = TradeClassHelper.GetTradeClassFromKey(exchange);
                        if (dataType == ResponseLookupKeys.KeyOne)
                        {
                            // Quote frames for the BK trade class are dropped.
                            if (tradeClass == TradeClass.BK)
                                continue;
                            // All quote frames share one key made of the tag and
                            // TradeClassDefinition.All, whatever the exchange.
                            var key = dataType + StringTable.Text44() + TradeClassDefinition.All;
                            var subData = ParseGloableData<QuoteDataStore>(data, pushKey, key);
                            UpdateQuotePollFromFrame(subData, ele, tradeClass);
                        }
                        else if (dataType == ResponseLookupKeys.KeyThree)
                        {
                            var key = dataType + StringTable.Text44() + exchange;
                            var subData = ParseGloableData<TickSubScribeData>(data, pushKey, key);
                            QuoteSecuritySubscribeData(subData, listLength, ele, tradeClass);
                        }
                        else if (dataType == ResponseLookupKeys.KeySix)
                        {

                            // Candle keys combine tag, period, exchange and adjustment, so each
                            // combination gets its own buffer.
                            var period = ele.GetStringProperty(GmsJsonDefine.TimePeriod);
                            var adjust = ele.GetStringProperty(GmsJsonDefine.AdjustType);
                            var key = dataType + StringTable.Text44() + period + StringTable.Text44() + exchange + StringTable.Text44() + adjust;
                            var subData = ParseGloableData<CandleSubScribeData>(data, pushKey, key);
                            QuoteSecuritySubscribeData(subData, listLength, ele, tradeClass);
                            //merge Trend Data
                            if (period == SubscribeHelpers.ExtraText && adjust == SubscribeHelpers.NoRightText)
                            {
                                // For the period and adjustment checked above, a trend buffer
                                // keyed by the trend tag and exchange is created or fetched, and
                                // its Data is pointed at this candle buffer's Data.
                                string temKey = ResponseLookupKeys.KeyFive + StringTable.Text44() + exchange;
                                var trentD = ParseGloableData<TrendSubScribeData>(data, pushKey, temKey);
                                // Runs on each matching candle entry, so the trend buffer tracks
                                // the candle buffer's current Data object.
                                trentD.Data = subData.Data;
                            }

                        }
                        else
                        {
                            Logger.Error(StringTable.Text67() + dataType, true);
                        }
                    }
                   
                }
            }
            else
            {
                Logger.Error(StringTable.Text66(), true);
            }


            return pushKey;
        }

        /// <summary>
        /// Gets or creates the holder for the entry's security, then appends the entry's field map,
        /// so several entries for one security build up in order.
        /// </summary>
        private static void QuoteSecuritySubscribeData
            (CandleSubScribeData data, int listLength, JsonElement element, TradeClass tradeClass)
        {
            var sec = element.ToSecurity();
            if (!data.Data.TryGetValue(sec, out Weldalio.Core.Interfaces.Interface.Models.QuoteSecuritySubscribeData candleSubscribeData))
            {
                candleSubscribeData = new Weldalio.Core.Interfaces.Interface.Models.QuoteSecuritySubscribeData(listLength);
                data.Data[sec] = candleSubscribeData;
            }

            candleSubscribeData.Add(element.ToQuoteFieldValues(tradeClass));
        }
        private static void QuoteSecuritySubscribeData
            (TickSubScribeData data, int listLength, JsonElement element, TradeClass tradeClass)
        {
            var sec = element.ToSecurity();
            if (!data.Data.TryGetValue(sec, out Weldalio.Core.Interfaces.Interface.Models.QuoteSecuritySubscribeData candleSubscribeData))
            {
                candleSubscribeData = new Weldalio.Core.Interfaces.Interface.Models.QuoteSecuritySubscribeData(listLength);
                data.Data[sec] = candleSubscribeData;
            }

            candleSubscribeData.Add(element.ToQuoteFieldValues(tradeClass));
        }
        /// <summary>
        /// Shared get-or-create for buffers. A new T is stored under the key and the key is added
        /// to ShareKeys. A key already present is only cast to T and returned.
        /// </summary>
        private static T ParseGloableData<T>(Dictionary<string, ISubscribeDataBase> data, DataPushKey pushKey, string key) where T : class, new()
        {
            // The same key in a later entry of the same frame hits this lookup, so ShareKeys holds
            // each new key once.
            if (!data.TryGetValue(key, out ISubscribeDataBase subDataBase))
            {
                pushKey.ShareKeys.Add(key);
                subDataBase = new T() as ISubscribeDataBase;
                data[key] = subDataBase;
            }

            // The as-cast yields null if the stored buffer is of another type than T.
            return subDataBase as T;
        }

        /// <summary>
        /// Parses one quote frame and merges it into the trade class's data pool. The buffer then
        /// stores the same field map under the security, replacing any earlier frame for it.
        /// </summary>
        private static void UpdateQuotePollFromFrame(QuoteDataStore data, JsonElement ele, TradeClass tradeClass)
        {
            Security security = ele.ToSecurity();
            Dictionary<QuoteField, object> newData = ele.ToQuoteFieldValues(tradeClassDefined: tradeClass);
            var localPool = DataPool.GetDataPool(tradeClass);
            // The merge runs before the map is stored, so the pool is updated even if later code
            // only reads the buffer.
            localPool.MergeDataTable(security,newData,false);
            data.Data[security] = newData;
        }

        /// <summary>
        /// Code-status entries share one buffer keyed by the tag. The cast expects
        /// CodeStatusSubScribeData to implement ICodeStatusInfosHolder.
        /// </summary>
        private static void PrasePublicQuoteTypePushDataPushKey(Dictionary<string, ISubscribeDataBase> data, DataPushKey pushKey, JsonElement ele, string dataType)
        {
            var subData = ParseGloableData<CodeStatusSubScribeData>(data, pushKey, dataType);
            RequestHelpers.AddCodeStatusInfo((ICodeStatusInfosHolder)subData, ele);
        }

        /// <summary>
        /// Collects keys for quote-frame entries only, without touching any buffer. For example, an
        /// entry tagged with KeyOne and exchange X yields the key tag + separator + X.
        /// </summary>
        public static DataPushKey ToSharedKeys(this JsonElement element)
        {
            var dataPushKey = new DataPushKey();
            // GetProperty throws when the data property is missing, unlike the routers, which log
            // instead.
            var dataList = element.GetProperty(ConfigStrings.Key01);
            if (dataList.ValueKind == JsonValueKind.Array)
            {
                foreach (var ele in dataList.EnumerateArray())
                {
                    var dataType = ele.GetStringOrEmpty();
                    if (dataType == ResponseLookupKeys.KeyOne)
                    {
                        var subCode = ele.GetStringProperty(ConfigStrings.Key24);
                        var key = dataType + StringTable.Text44() + subCode;
                        dataPushKey.ShareKeys.Add(key);
                    }

                }
            }
            return dataPushKey;
        }
        /// <summary>
        /// Absent code or market properties are passed on as empty strings.
        /// </summary>
        public static Security ToSecurity(this JsonElement element)
        {
            string code = element.GetStringProperty(GmsJsonDefine.CodeNode);
            string market = element.GetStringProperty(GmsJsonDefine.MarketNode);
            return Security.FromString(Market.Parse(market), code);
        }

        /// <summary>
        /// With an object and a name, the named child is read recursively; a numeric child is then
        /// returned by the Number branch. An object read with an empty name, a missing name, or any
        /// other kind returns 0.
        /// </summary>
        public static uint GetUIntProperty(this JsonElement element, string nameField = "")
        {
            if (element.ValueKind == JsonValueKind.Object && !string.IsNullOrEmpty(nameField))
            {
                if (element.TryGetProperty(nameField, out JsonElement valueToken))
                {
                    // A numeric child ends the recursion at the Number branch below.
                    return valueToken.GetUIntProperty(StringTable.Text64());
                }
            }
            else if (element.ValueKind == JsonValueKind.Number)
                return element.GetUInt32();

            return 0;
        }

        /// <summary>
        /// Signed 32-bit version of GetUIntProperty; GetInt32 throws if the number is fractional or
        /// out of range.
        /// </summary>
        public static int GetIntProperty(this JsonElement element, string nameField = "")
        {
            if (element.ValueKind == JsonValueKind.Object && !string.IsNullOrEmpty(nameField))
            {
                if (element.TryGetProperty(nameField, out JsonElement valueToken))
                {
                    return valueToken.GetIntProperty(StringTable.Text64());
                }
            }
            else if (element.ValueKind == JsonValueKind.Number)
                return element.GetInt32();

            return 0;
        }

        /// <summary>
        /// 64-bit version, used for the order id and the millisecond timestamps.
        /// </summary>
        public static long GetLongProperty(this JsonElement element, string nameField = "")
        {
            if (element.ValueKind == JsonValueKind.Object && !string.IsNullOrEmpty(nameField))
            {
                if (element.TryGetProperty(nameField, out JsonElement valueToken))
                {
                    return valueToken.GetLongProperty(StringTable.Text64());
                }
            }
            else if (element.ValueKind == JsonValueKind.Number)
                return element.GetInt64();

            return 0;
        }

        /// <summary>
        /// Lazy: the list is read here, but field lookups run only when the result is enumerated.
        /// Names that are not unsigned integers map to QuoteFields.zero. GetProperty throws if the
        /// fields node is missing.
        /// </summary>
        public static IEnumerable<QuoteField> GetQuoteFields(this JsonElement element, TradeClass tradeClassDefined = TradeClass.SH_SELL_QUEUE)
        {
            var rc = element.GetProperty(GmsJsonDefine.DataFieldsNode).ToStringList();
            return rc.Select((integerString) =>
            {
                if (uint.TryParse(integerString, out var integer))
                {
                    return DataModelConstants.GetQuoteField(integer, tradeClassDefined);
                }
                return QuoteFields.zero;
            });
        }

        /// <summary>
        /// Reads a string property that holds a field index. An absent or non-numeric value returns
        /// QuoteFields.zero.
        /// </summary>
        public static QuoteField GetQuoteFieldProperty(this JsonElement element,string nameField,TradeClass tradeClassDefined)
        {
            var strval = element.GetStringProperty(nameField);
            if (uint.TryParse(strval, out var val))
                return DataModelConstants.GetQuoteField(val, tradeClassDefined);
            return QuoteFields.zero;
        }

        /// <summary>
        /// Builds one field map per security from a snapshot array. Code and market are skipped,
        /// ask and bid arrays are flattened by index, the extend node goes through the period
        /// lookup, and other numeric-named properties map directly.
        /// </summary>
        public static IDictionary<Security, IDictionary<QuoteField, object>> ToSecurityQuoteMap(this JsonElement element)
        {            
            Dictionary<Security, IDictionary<QuoteField, object>> snapShotData = new Dictionary<Security, IDictionary<QuoteField, object>>();
            if(element.ValueKind == JsonValueKind.Array )
            {
                foreach(var snapShot in element.EnumerateArray())
                {
                    var exchange = snapShot.GetStringProperty(ConfigStrings.Key24);
                    var tradeClass = TradeClassHelper.GetTradeClassFromKey(exchange);
                    var sec = snapShot.ToSecurity();
                    var oneTypeDatas = new Dictionary<QuoteField, object>();
                    // A repeated security in the array replaces the earlier map, so the last
                    // snapshot for it wins.
                    snapShotData[sec] = oneTypeDatas;
                    foreach (var nodeElement in snapShot.EnumerateObject())
                    {
                        if (nodeElement.Name == GmsJsonDefine.CodeNode || nodeElement.Name == GmsJsonDefine.MarketNode)
                            continue;
                        else if (nodeElement.Name == GmsJsonDefine.AsksFieldKey)
                        {
                            FillQuoteFieldsByNumericKeys(oneTypeDatas, nodeElement.Value, tradeClass);
                        }
                        else if (nodeElement.Name == GmsJsonDefine.BidsFieldKey)
                        {
                            FillQuoteFieldsByNumericKeys(oneTypeDatas, nodeElement.Value, tradeClass);
                        }
                        else if (nodeElement.Name == GmsJsonDefine.ExtendValueNode)
                        {
                            FillQuoteFieldsByNodeValues(oneTypeDatas, nodeElement.Value, tradeClass);
                        }
                        else
                        {
                            if (uint.TryParse(nodeElement.Name, out var fieldIndex))
                            {
                                var qfield = DataModelConstants.GetQuoteField(fieldIndex, tradeClass);
                                oneTypeDatas[qfield] = ToScalarValue(nodeElement.Value);
                            }
                        }
                    }

                    // Each map is merged into its trade class's pool before full_code is added, so
                    // the pool never gets that entry while the returned map does.
                    var localPool = DataPool.GetDataPool(tradeClass);
                    localPool.MergeDataTable(sec, oneTypeDatas,false);
                    oneTypeDatas[QuoteFields.full_code] = sec;
                }
            }
            return snapShotData;
        }

        /// <summary>
        /// Every entry other than the type tag, stock code and stock market is stored by its raw
        /// property name, not as a QuoteField.
        /// </summary>
        public static StockWatchSecuritySubscribeData ToStockWatchSecurity(this JsonElement element)
        {
            // The holder is built with the fixed argument 20.
            StockWatchSecuritySubscribeData data = new StockWatchSecuritySubscribeData(20);

            if (element.ValueKind == JsonValueKind.Object)
            {
                string scode = element.GetStringProperty(GmsJsonDefine.StockCode);
                string smarket = element.GetStringProperty(GmsJsonDefine.StockMarketNode);
                data.Security = Security.FromString(Market.Parse(smarket), scode);
                foreach (var node in element.EnumerateObject())
                {
                    if (node.Name == ResponseLookupKeys.KeyNine || node.Name == GmsJsonDefine.StockCode || node.Name == GmsJsonDefine.StockMarketNode)
                        continue;
                    data[node.Name] = node.Value.ToScalarValue();
                }
            }

            return data;
        }

        /// <summary>
        /// Maps numeric property names to quote fields for the trade class and flattens ask and bid
        /// arrays into the same map. The date_time field is turned into a UTC DateTime and all
        /// other fields go through ToScalarValue.
        /// </summary>
        public static Dictionary<QuoteField, object> ToQuoteFieldValues(this JsonElement element, TradeClass tradeClassDefined = TradeClass.SH_SELL_QUEUE)
        {
            Dictionary<QuoteField, object> ret = new Dictionary<QuoteField, object>();
            if (element.ValueKind == JsonValueKind.Object)
            {
                foreach (var node in element.EnumerateObject())
                {
                    var keyvalue = node.Name;
                    if (keyvalue == GmsJsonDefine.AsksFieldKey)
                    {
                        FillQuoteFieldsByNumericKeys(ret, node.Value, tradeClassDefined);
                        continue;
                    }
                    else if (keyvalue == GmsJsonDefine.BidsFieldKey)
                    {
                        FillQuoteFieldsByNumericKeys(ret, node.Value, tradeClassDefined);
                        continue;
                    }

                    if (uint.TryParse(keyvalue, out var fieldIndex))
                    {
                        // The check compares only the index, so every trade class gets the date
                        // conversion for that index.
                        if(fieldIndex == QuoteFields.date_time.FieldID )
                        {
                            var qfield = DataModelConstants.GetQuoteField(fieldIndex, tradeClassDefined);
                            // The value is read as milliseconds after the Unix epoch in UTC, so
                            // 1500 becomes one and a half seconds past the epoch. GetUInt64 throws
                            // for fractional or negative numbers.
                            ret[qfield] = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(node.Value.GetUInt64());
                        }
                        else
                        {
                            var qfield = DataModelConstants.GetQuoteField(fieldIndex, tradeClassDefined);
                            ret[qfield] = ToScalarValue(node.Value);
                        }
                        
                    }
                }
            }
            return ret;
        }

    }

}
