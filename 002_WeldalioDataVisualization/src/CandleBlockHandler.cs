/*
 * Converts a range-query response of candle rows into per-timestamp field maps and merges them
 * into a sorted cache the caller passes in. Column names are resolved to quote fields once, then
 * each row is read by position against that list, keyed by its local time and given the previous
 * row's close.
 */
using Weldalio.Util;
using System;
using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.Sdk.DataApi;
using Weldalio.Core;

namespace Weldalio.DataVisualization
{
    public class CandleBlockHandler : Singleton<CandleBlockHandler>
    {
        //对于标准K线，缓存当前系统打开的全部K线
        public static void Cache(RangeResponseModel model, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> fieldValueCacheDic)
        {
            List<string> calItemList = model.Data.CalResult.CalItemList;
            List<object[]> dataList = model.Data.CalResult.DataList;
            double prevClose = double.NaN;

            #region 验证、格式化列头
            List<QuoteField> quoteFieldList = new List<QuoteField>();
            // Column i of each row maps to quoteFieldList[i]; names that do not resolve to a
            // QuoteField all share the separator key, so the last such column wins in each row.
            for (int i = 0; i < calItemList.Count; i++)
            {
                string fieldString = calItemList[i];
                QuoteField key = null;
                if (CalculatorApi.FromRequestField(fieldString) is QuoteField quoteField)
                {
                    key = quoteField;
                }

                if (key == null)
                {
                    key = QuoteFields.separator;
                }

                quoteFieldList.Add(key);
            }
            #endregion

            #region 格式化所有数据并缓存
            foreach (object[] data in dataList)
            {
                #region 格式化为指定数据

                var tempDic = new Dictionary<QuoteField, FieldValue>();
                // Reads one value per resolved column by index, so each row must hold at least as
                // many values as there are column names.
                for (int dataIndex = 0; dataIndex < quoteFieldList.Count; dataIndex++)
                {
                    var field = quoteFieldList[dataIndex];
                    var fieldValue = new FieldValue(data[dataIndex]);
                    tempDic[field] = fieldValue;
                }
                var date_timeEpoch = tempDic[QuoteFields.date_time].ValueAsInt64();
                // date_time is Unix epoch milliseconds, converted to the machine's local time,
                // which becomes the cache key.
                var date_time =DateTimeOffset.FromUnixTimeMilliseconds(date_timeEpoch).LocalDateTime;
                // prev_close comes from the previous row in dataList order, so the first row keeps
                // whatever prev_close the response gave; closes 10.0 then 10.5 give the second row
                // prev_close 10.0.
                if (!double.IsNaN(prevClose))
                {
                    tempDic[QuoteFields.prev_close] = new FieldValue(prevClose);
                }
                prevClose =tempDic[QuoteFields.close].ValueAsDouble();

                #endregion

                #region 添加到缓存容器中

                //初始化该时间戳
                if (!fieldValueCacheDic.ContainsKey(date_time))
                {
                    fieldValueCacheDic.Add(date_time, new Dictionary<Field, FieldValue>());
                }
                // Merges field by field, so a repeated timestamp overwrites matching fields and
                // keeps the others.
                foreach (var item in tempDic)
                {
                    if (fieldValueCacheDic.TryGetValue(date_time, out var dictionary))
                    {
                        fieldValueCacheDic[date_time][item.Key] = item.Value;
                    }
                    else
                    {
                        dictionary = new Dictionary<Field, FieldValue>
                        {
                            [item.Key] = item.Value
                        };
                        fieldValueCacheDic[date_time] = dictionary;
                    }

                }

                #endregion
            }
            #endregion
        }
    }
}
