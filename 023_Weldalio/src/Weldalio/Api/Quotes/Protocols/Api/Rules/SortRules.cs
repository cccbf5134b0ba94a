/*
 * Fills an ISortMarketReplyData from a V4 sort reply. ParseSortV4Data records the securities in
 * the order the server ranked them and stores each one's sort value in a per-trade-class table in
 * replyData.Data. ParseAppdendsV4Data adds the field values described by each appended block to
 * the same tables, and also merges each security's values into the DataPool for that block's trade
 * class.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json;

namespace Weldalio.Api.Quotes.Protocols.Api.Rules
{
    internal static class SortRules
    {

        internal static void ParseSortV4Data(JsonElement jsonELement, JsonElement sortFieldELement, string tradeClass,ISortMarketReplyData replyData)
        {
            if (jsonELement.ValueKind == JsonValueKind.Array)
            {
                //自己动态设置数量，以利于降低内存分配问题
                var listsize = jsonELement.GetArrayLength() + 2;

                // The securities list is replaced, not appended to, so each call keeps only this
                // reply's order; its capacity is the element count plus two.
                replyData.securities = new List<Security>(listsize);
                foreach (var jsonItem in jsonELement.EnumerateArray())
                {
                    var secu = jsonItem.GetSecurity();
                    replyData.securities.Add(secu);

                    #region "ParseSortData"
                    // The sort field id is parsed again for each item; if it is not an unsigned
                    // integer, securities are still listed but no sort values are stored, and the
                    // field is keyed only by that id, with an empty name and String type.
                    if (uint.TryParse(sortFieldELement.ToString(), out var result))
                    {
                        var quoteField = new QuoteField(result, "", FieldDataType.String);
                        if (!replyData.Data.TryGetValue(tradeClass, out var sortRawDat))
                        {
                            sortRawDat = new SecurityDataDic(listsize);
                            replyData.Data[tradeClass] = sortRawDat;
                        }
                        if (!sortRawDat.TryGetValue(secu, out var dataDic))
                        {
                            dataDic = new Dictionary<Field, object>();
                            sortRawDat[secu] = dataDic;
                        }
                        // Sort values are stored raw from GetObject, while appended values below
                        // are wrapped in FieldValue.
                        dataDic[quoteField] = jsonItem.GetProperty(ResponseDefinition.Value).GetObject();
                    }
                    #endregion
                }

            }

        }

        internal static void ParseAppdendsV4Data(JsonElement jsonELement,  ISortMarketReplyData replyData)
        {
            if (jsonELement.ValueKind == JsonValueKind.Array)
            {
                foreach (var jsonItem in jsonELement.EnumerateArray())
                {
                    // Blocks lacking either Describe or Value are skipped whole.
                    if (!jsonItem.TryGetProperty(ResponseDefinition.Describe, out var describeElement)
                        || !jsonItem.TryGetProperty(ResponseDefinition.Value, out var resultElement))
                    {
                        continue;
                    }



                    // The field order in Describe defines the column order that each security's
                    // Value array follows.
                    var fields = describeElement.GetFields().ToList();

                    var tradeClass = describeElement.GetStringValue(ResponseDefinition.TradeClass);

                    //自己动态设置数量，以利于降低内存分配问题
                    var listsize = jsonELement.GetArrayLength() + 2;
                    // The capacity hint is the outer block count plus two, and it is used only
                    // when this trade class has no table yet.
                    if (!replyData.Data.TryGetValue(tradeClass, out var sortRawDat))
                    {
                        sortRawDat = new SecurityDataDic(listsize);
                        replyData.Data[tradeClass] = sortRawDat;
                    }

                    //循环股票板块，填充数据
                    foreach (var secElement in resultElement.EnumerateArray())
                    {
                        var sec = secElement.GetSecurity();
                        int indx = 0;
                        // The security's dictionary is created before its Value array is checked,
                        // so a security without one still gets an empty entry but is neither
                        // filled nor merged into the pool.
                        if (!sortRawDat.TryGetValue(sec, out var dataDic))
                        {
                            dataDic = new Dictionary<Field, object>();
                            sortRawDat[sec] = dataDic;
                        }
                        if (!secElement.TryGetProperty(ResponseDefinition.Value, out var vaElement) || vaElement.ValueKind != JsonValueKind.Array)
                        {
                            continue;
                        }
                        // Values map to fields by position: the first goes to fields[0], the
                        // second to fields[1], and so on.
                        foreach (var item in vaElement.EnumerateArray())
                        {
                            var quoteFieldItem = fields[indx++];
                            dataDic[quoteFieldItem] = new FieldValue(item.GetObject());
                        }


                        // Each security's dictionary, including any values already stored for it
                        // under this trade class, is merged into that trade class's pool.
                        DataPool.GetDataPool(tradeClass).MergeDataTable(sec, dataDic);
                    }
                }
            }

        }
    }
}
