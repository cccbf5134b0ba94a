/*
 * Fills a sort reply from V4 JSON. ParseSortV4Data records the sorted securities in server order
 * plus each one's sort-field value. ParseAppdendsV4Data adds appended field values per trade class
 * and pushes them into ParseDataPool. Both write into replyData.Data, creating the per-trade-class
 * and per-security dictionaries on first use, and do nothing when the element is not an array.
 */
using System.Text.Json;
using Weldalio.Core;
using System.Transactions;
using System.Data.SqlTypes;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Api.Quotes.Protocols.DataModel;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using System.Linq;
using Weldalio.Core.Interfaces.Interface.Reponse;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper;
internal static class SortRules
{
    /// <summary>
    /// securities is replaced rather than appended to, so a second call drops the earlier list. The
    /// sort field id is parsed again for each element; if it is not a uint, only the security list
    /// is filled.
    /// </summary>
    internal static void ParseSortV4Data(JsonElement jsonELement, JsonElement sortFieldELement, string tradeClass, ISortMarketReplyData replyData)
    {
        if (jsonELement.ValueKind == JsonValueKind.Array)
        {
            int cap = jsonELement.GetArrayLength() + 2;
            replyData.securities = new List<Security>(cap);
            foreach (JsonElement element in jsonELement.EnumerateArray())
            {
                Security sec = element.GetSecurity();
                replyData.securities.Add(sec);
                if (uint.TryParse(sortFieldELement.ToString(), out uint fieldId))
                {
                    // The value is stored under a new QuoteField built from the id alone, typed
                    // Float and Intraday. It is kept as the raw object, unlike the FieldValue
                    // wrapping in ParseAppdendsV4Data.
                    QuoteField quoteField = new QuoteField(fieldId, string.Empty, FieldDataType.Float, TradeClass.Intraday);
                    if (!replyData.Data.TryGetValue(tradeClass, out SecurityDataDic dataDic))
                    {
                        dataDic = new SecurityDataDic(cap);
                        replyData.Data[tradeClass] = dataDic;
                    }
                    if (!dataDic.TryGetValue(sec, out Dictionary<Field, object> fieldValueDic))
                    {
                        fieldValueDic = dataDic[sec] = new Dictionary<Field, object>();
                    }
                    fieldValueDic[quoteField] = element.GetProperty(ResponseDefinition.Value).GetObject();
                }
            }
        }
    }
    internal static void ParseAppdendsV4Data(JsonElement jsonELement, ISortMarketReplyData replyData)
    {
        if (jsonELement.ValueKind == JsonValueKind.Array)
        {
            foreach (JsonElement e in jsonELement.EnumerateArray())
            {
                // Groups missing either Describe or Value are skipped without any log.
                if (e.TryGetProperty(ResponseDefinition.Describe, out JsonElement jsonELement2) && e.TryGetProperty(ResponseDefinition.Value, out JsonElement jsonELement3))
                {
                    List<QuoteField> listField = jsonELement2.GetFields(TradeClass.Intraday).ToList();
                    string tradeClass2 = jsonELement2.GetStringValue(ResponseDefinition.TradeClass);
                    int cap2 = jsonELement.GetArrayLength() + 2;
                    if (!replyData.Data.TryGetValue(tradeClass2, out SecurityDataDic dataDic2))
                    {
                        dataDic2 = new SecurityDataDic(cap2);
                        replyData.Data[tradeClass2] = dataDic2;
                    }
                    JsonElement.ArrayEnumerator enumerator2 = jsonELement3.EnumerateArray();
                    foreach (JsonElement k in enumerator2)
                    {
                        Security sec2 = k.GetSecurity();
                        // j4 restarts for each security because the values are positional: the
                        // i-th value belongs to the i-th described field. So Describe fields [A,
                        // B] and values [1.2, 3] give A=1.2 and B=3. A security with more values
                        // than described fields would index past listField and throw.
                        int j4 = 0;
                        if (!dataDic2.TryGetValue(sec2, out Dictionary<Field, object> values))
                        {
                            values = dataDic2[sec2] = new Dictionary<Field, object>();
                        }
                        if (k.TryGetProperty(ResponseDefinition.Value, out JsonElement jsonELementFiledValues) && jsonELementFiledValues.ValueKind == JsonValueKind.Array)
                        {
                            foreach (JsonElement item in jsonELementFiledValues.EnumerateArray())
                            {
                                QuoteField field = listField[j4++];
                                values[field] = new FieldValue(item.GetObject());
                            }
                            // 把获得追加指标的值加载缓存中
                            ParseDataPool.MergeDataTable(Weldalio.Core.TradeClassHelper.GetTradeClassFromKey(tradeClass2), sec2, values);
                        }
                    }
                }
            }
        }
    }

}
