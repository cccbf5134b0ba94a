/*
 * Gathers chart data for a web chart window from a request that lists field ids, each with a
 * history count. RequestSecurityData splits the ids into real-time quote fields (history count 0)
 * and history fields. It then starts two independent async void requests: one through
 * RealTimeDataRequest for the latest quotes of the header filter's source securities, and one HTTP
 * post to an interval-data service for up to ten grid securities. Each reply is turned into a
 * ChartDataModel of ID infos plus per-security rows and pushed to the window through
 * ChartCefManager. When there are no source securities, an empty model listing every requested id
 * is sent instead.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Biz.Request;
using Weldalio.Sdk.DataToChart;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Table.BaseModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace Weldalio.Widgets.DataToChart
{
    /// <summary>
    /// 数据采集
    /// </summary>
    public sealed partial class RequestChartData : IRequestChartData
    {
        /// <summary>
        /// Expects dic to carry a "data" array whose items have "id" and "history_num". Null items
        /// are skipped. A repeated id keeps the last history count in the map but is added to a
        /// field list once per occurrence.
        /// </summary>
        public void RequestSecurityData(string windowId, dynamic dic)
        {
            dynamic allData = cefWebCenter.instance.getArrayProperty(dic, "data");
            if (allData == null || allData.Count == 0)
            {
                return;
            }

            // The header group's definitions are preferred, and the board type's definitions are
            // used only when the group lookup returns null.
            List<IDDtos> gridHeader = list_head_scheme_manager.instance.GetItemsDefs(CurrentGridBoardType.HeadGroupUniqueID.ToString()); //重新获取最新表头
            if (gridHeader == null)
            {
                gridHeader = list_head_scheme_manager.instance.GetItemsDefs(CurrentGridBoardType.BoardType.ToString());
            }
            List<Field> quoteFields = new List<Field>();
            List<Field> historyFields = new List<Field>();
            // Keyed by the raw id string from the request. Later lookups use GetFieldRealId of a
            // field, so the two must match for a history count to be found.
            Dictionary<string, int> idToHistoryNum = new Dictionary<string, int>();
            foreach (var data in allData)
            {// id 与 字段对应
                if (data == null)
                {
                    continue;
                }
                int historyNum = cefWebCenter.instance.getProperty<int>(data, "history_num");
                string key = cefWebCenter.instance.getProperty<string>(data, "id");
                idToHistoryNum[key] = historyNum;
                // ParseField turns the resolved header entry into the Field that both request
                // paths use and that results are mapped back from.
                var field = list_head_scheme_manager.ParseField(GetIDDtosByID(gridHeader, key, windowId));
                // A history_num of 0 asks only for the current value, while for example
                // history_num 5 becomes an interval request reaching back 5 periods.
                if (historyNum == 0)
                {
                    quoteFields.Add(field);
                }
                else
                {
                    historyFields.Add(field);
                }
            }
            List<Security> securitys = _headerFilterManager.GetSourceSecuritys();
            if (securitys == null || securitys.Count == 0)
            {
                // With nothing to query, all fields are merged so the chart still receives every
                // column with its history count, but no data rows.
                quoteFields.AddRange(historyFields);
                ChartCefManager.Instance.NotifyUpdateCefChartChanged(windowId, GetEmptyCefChartData(quoteFields, idToHistoryNum));
                return;
            }

            // 请求系统行情字段
            RequestRealDataFields(quoteFields, windowId);
            // 请求问财数据
            RequestIWCHistoryFields(historyFields, idToHistoryNum, windowId);
        }



        /// <summary>
        /// Builds only the IDList and leaves DataList unset. An id absent from idToHistoryNum gets
        /// history count 0 from TryGetValue, and ValueType is null when the field has no web chart
        /// item.
        /// </summary>
        public ChartDataModel GetEmptyCefChartData(List<Field> fields, Dictionary<string, int> idToHistoryNum)
        {
            var chartDataModel = new ChartDataModel();
            chartDataModel.IDList = new List<IDInfo>();
            foreach (var iter in fields)
            {
                var idInfo = new IDInfo();
                idInfo.ID = DataToChartConfig.GetFieldRealId(iter);
                idToHistoryNum.TryGetValue(idInfo.ID, out var historyNum);
                idInfo.HistoryNum = historyNum;
                var webchartItem = DataToChartConfig.Instance.GetWebChartItem(iter);
                idInfo.ValueType = webchartItem?.ValueType;
                chartDataModel.IDList.Add(idInfo);
            }

            return chartDataModel;
        }

        /// <summary>
        /// Runs as async void, so RequestSecurityData returns before the reply arrives and the
        /// chart update is pushed from here later.
        /// </summary>
        public async void RequestRealDataFields(List<Field> fields, string windowId)
        {
            if (fields == null || fields.Count == 0)
            {
                return;
            }
            List<Security> securitys = _headerFilterManager.GetSourceSecuritys();
            if (securitys == null || securitys.Count <= 0)
            {
                return;
            }
            // newFields keeps the requested columns before security_name is appended to the
            // request list. The name is therefore fetched for each row's Name but is not emitted
            // as a data column unless it was already requested.
            List<Field> newFields = new List<Field>();
            newFields.AddRange(fields);
            fields.Add(QuoteFields.security_name);
            var dicData = await RealTimeDataRequest.RequestRealTimeDataAsync(_requestServices, securitys, fields);
            if (dicData != null)
            {
                var chartData = ParseRequestQuoteRealtime(newFields, dicData);
                ChartCefManager.Instance.NotifyUpdateCefChartChanged(windowId, chartData);
            }
        }

        /// <summary>
        /// Each early return leaves the chart without a history update. A failure anywhere in the
        /// request, deserialization or parsing is reported to APM and logged instead of
        /// propagating.
        /// </summary>
        public async void RequestIWCHistoryFields(List<Field> historyFields, Dictionary<string, int> idToHistoryNum, string windowId)
        {
            if (historyFields == null || historyFields.Count == 0)
            {
                return;
            }
            try
            {
                string reply = await RequestIWCHistoryDataAsync(historyFields, idToHistoryNum);
                if(string.IsNullOrEmpty(reply))
                {
                    return;
                }
                var respData = System.Text.Json.JsonSerializer.Deserialize<ResponseIndexModel>(reply);
                if(respData?.Data == null)
                {
                    return;
                }
                var chartData = ParseIWCHistoryData(respData, historyFields, idToHistoryNum);
                if(chartData == null)
                {
                    return;
                }
                ChartCefManager.Instance.NotifyUpdateCefChartChanged(windowId, chartData);
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "DataToChartConfig",
                    Business = "RequestIWCHistoryFields"
                }, ex);
                Weldalio.Core.Protocols.Logger.Error("RequestSummaryData RequestIWCHistoryFields 问财接口返回股票处理存在问题！", true);
                return;
            }
        }

        /// <summary>
        /// Resolution order is: the current grid header (matched by RealID, TelsaTix DataId or Key),
        /// then the header JSON stored with this window's chart config, then a bare RealTimeK
        /// entry. The last step requires fieldId to be an integer string, or int.Parse throws.
        /// </summary>
        public IDDtos GetIDDtosByID(List<IDDtos> gridHeader, string fieldId, string windowId)
        {
            // An entry matches when any of its three identifiers equals fieldId as a string, and
            // the first match in list order wins.
            IDDtos idDtos = gridHeader?.Find(iter => iter.RealID.ToString() == fieldId || iter.TelsaTixData?.DataId == fieldId || iter.Key == fieldId);
            if (idDtos != null)
            {
                return idDtos;
            }
            // 如果从本地表头找不到，尝试找到之前储存的动态表头
            ChartConfig chartConfig = ChartCefManager.Instance.GetWindowChart(windowId);
            if (chartConfig != null)
            {
                // Searches each chart list in turn and stops at the first web chart whose ID
                // matches. It then restores the header entry from the JSON stored in FieldIDDtos.
                foreach (ChartList iter in chartConfig.Chart)
                {
                    var findIdDtos = iter.WebCharts.Find(f => f.ID == fieldId);
                    if (findIdDtos != null)
                    {
                        idDtos = JsonConvert.DeserializeObject<IDDtos>(findIdDtos.FieldIDDtos);
                        break;
                    }
                }
            }
            if (idDtos == null)
            {
                idDtos = new IDDtos();
                idDtos.ID = int.Parse(fieldId);
                idDtos.Type = IDDtosTypes.RealTimeK;
            }
            return idDtos;
        }

        /// <summary>
        /// IDList is built only while handling the first security, so the columns are described by
        /// the order of that security's reply. Later securities add rows without new ID infos. All
        /// real-time columns get HistoryNum 0.
        /// </summary>
        public ChartDataModel ParseRequestQuoteRealtime(List<Field> fields, Dictionary<Security, Dictionary<Field, object>> dicReply)
        {
            var chartDataModel = new ChartDataModel();
            chartDataModel.IDList = new List<IDInfo>();
            chartDataModel.DataList = new List<ChartRealData>();
            bool flag = true;
            foreach (KeyValuePair<Security, Dictionary<Field, object>> keyValue in dicReply)
            {
                var dataModel = new ChartRealData();
                // The market is written with OldIdOrNewMarket, the same form used when building
                // codes for the interval request.
                dataModel.Market = keyValue.Key.Market.OldIdOrNewMarket.ToString();
                dataModel.Code = keyValue.Key.Code.ToString();
                if (keyValue.Value.TryGetValue(QuoteFields.security_name, out object secNameValue))
                {
                    dataModel.Name = secNameValue?.ToString();
                }
                dataModel.VolUnit = GetVolumeUnit(keyValue.Key);
                List<string> data = new List<string>();
                foreach (KeyValuePair<Field, object> fieldVal in keyValue.Value)
                {
                    // Skips reply fields that are not in the requested list, which drops
                    // security_name unless it was requested as a column.
                    if (fields.Contains(fieldVal.Key) == false)
                    {
                        continue;
                    }
                    if (flag)
                    {
                        IDInfo idInfo = new IDInfo();
                        idInfo.HistoryNum = 0;
                        idInfo.ID = DataToChartConfig.GetFieldRealId(fieldVal.Key);
                        WebChartItem webchartItem = DataToChartConfig.Instance.GetWebChartItem(fieldVal.Key);
                        idInfo.ValueType = webchartItem?.ValueType;
                        chartDataModel.IDList.Add(idInfo);
                    }
                    data.Add(ParseReponseByField(fieldVal.Key, fieldVal.Value));
                }
                flag = false;
                dataModel.Data = data;
                chartDataModel.DataList.Add(dataModel);
            }
            return chartDataModel;
        }

        public string ParseReponseByField(Field field, object value)
        {
            // Null and NaN become empty strings, so missing values still occupy their column
            // position.
            string data = value == null || value.Equals(double.NaN) ? "" : value.ToString();
            if (field.Equals(QuoteFields.JLR_NEW))
            {
                // For JLR_NEW only the text before the first "|" is kept, so "12.5|3" becomes
                // "12.5".
                int index = data.IndexOf("|");
                if (index > -1)
                {
                    data = data.Substring(0, index);
                }
            }
            return data;
        }

        /// <summary>
        /// Codes come from the grid's securities, capped at ten, each written as market, a colon
        /// and code.
        /// </summary>
        public async Task<string> RequestIWCHistoryDataAsync(List<Field> wcFields, Dictionary<string, int> idToHistoryNum)
        {
            //构造 Codes
            var codeSelector = new CodeSelector();
            codeSelector.Type = "stock_code";
            List<Security> securityList = _gridSecurities.Securities.ToList();
            List<string> codeValues = new List<string>();
            foreach (Security iter in securityList)
            {
                String code = iter.Market.OldIdOrNewMarket + ":" + iter.Code.ToString();
                codeValues.Add(code);
                if (codeValues.Count >= 10)
                {
                    // 限制下最多只能请求 10 个标的
                    break;
                }
            }
            codeSelector.Values = codeValues;
            //构造 IntervalRequest
            var intervalRequest = new RequestIndexModel();
            intervalRequest.Codes = codeSelector;
            //构造 IndexInfo
            foreach (var wcField in wcFields)
            {
                var indexInfo = new IndexInfoDataModel();
                // Each field is described by its request index id, the web chart item's period
                // (used as both time type and metric cycle) and forward adjustment.
                indexInfo.IndexID = DataToChartConfig.Instance.GetRequestIndexId(wcField);
                WebChartItem webchartItem = DataToChartConfig.Instance.GetWebChartItem(wcField);
                TimeRangeInfo timeRangeInfo = new TimeRangeInfo();
                timeRangeInfo.TimeType = webchartItem?.Period;
                timeRangeInfo.EndTime = WeldalioHelper.DateTimeToLocalUnixTimeStamp(DataCenter.Current.ServerTimeV2);
                // The range ends at the server's current time and reaches back through a negative
                // offset, so history_num 5 gives Offset -5.
                timeRangeInfo.Offset = -idToHistoryNum[webchartItem.ID];
                indexInfo.TimeRange = timeRangeInfo;
                var attribute = new AttributeInfo();
                attribute.AdjustType = "forward";
                attribute.MetricCycle = webchartItem?.Period;
                indexInfo.Attribute = attribute;
                intervalRequest.IndexInfo = indexInfo;
            }
            return await RequestIntervalDataAsync(intervalRequest);
        }

        /// <summary>
        /// Posts the body as JSON with a Source-Id header and returns the reply text. Any exception
        /// is reported to APM, logged and turned into null, which RequestIWCHistoryFields treats as
        /// no data.
        /// </summary>
        public async Task<string> RequestIntervalDataAsync(RequestIndexModel requestBody)
        {
            try
            {
                var url = "https://data.quotes.example/fetch-data-server/data/v1/fetch_interval_data";
                using (var httpContent = new StringContent(System.Text.Json.JsonSerializer.Serialize(requestBody)))
                {
                    httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    httpContent.Headers.Add("Source-Id", "PC");
                    using (var reply = await Globals.HttpPostAsync(url, httpContent, false))
                    {
                        return await reply?.Content?.ReadAsStringAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = "DataToChartConfig",
                    Business = "RequestIntervalDataAsync"
                }, ex);
                Weldalio.Core.Protocols.Logger.Error("RequestSummaryData RequestIntervalDataAsync 问财接口返回股票处理存在问题！", true);
                return null;
            }
        }

        public ChartDataModel ParseIWCHistoryData(ResponseIndexModel respData,
            List<Field> wcFields,
            Dictionary<string, int> idToHistoryNum)
        {
            // Maps each request index id back to its Field so reply series can be tied to chart
            // ids. Two fields sharing a request index id make ToDictionary throw.
            Dictionary<string, Field> reqFieldDic = wcFields.ToDictionary(iter => DataToChartConfig.Instance.GetRequestIndexId(iter), iter => iter);
            ChartDataModel chartDataModel = new ChartDataModel();
            chartDataModel.IDList = new List<IDInfo>();
            chartDataModel.DataList = new List<ChartRealData>();
            GetSecurityName();
            bool first = true;
            // Each MetaValues item becomes one row for a security. The row is named and given a
            // volume unit from _dicSecurityName when an entry with the same market and code
            // exists.
            foreach (var item in respData.Data.MetaValues)
            {
                ChartRealData realDataItem = new ChartRealData();
                realDataItem.Market = item.CodeObj.Market;
                realDataItem.Code = item.CodeObj.Code;
                // When no match is found, findVal.Key is null, the name is left unset and the
                // volume unit takes its default.
                var findVal = _dicSecurityName.FirstOrDefault(iter => iter.Key.Market.OldIdOrNewMarket == item.CodeObj.Market && iter.Key.Code.ToString() == item.CodeObj.Code);
                if (findVal.Key != null && _dicSecurityName.TryGetValue(findVal.Key, out string name))
                {
                    realDataItem.Name = name;
                }
                realDataItem.VolUnit = GetVolumeUnit(findVal.Key);
                realDataItem.Data = new List<string>();
                // 处理时间区间数据
                foreach (var val in item.ValueList)
                {
                    // An index id not in reqFieldDic leaves iter null. A series whose real id is
                    // not in idToHistoryNum is skipped entirely.
                    reqFieldDic.TryGetValue(val.IndexID, out Field iter);
                    var realId = DataToChartConfig.GetFieldRealId(iter);
                    if (!idToHistoryNum.TryGetValue(realId, out int historyNum))
                    {
                        continue;
                    }
                    if (first)
                    {// 第一次存储IDList，供前段转置参考
                        IDInfo idInfo = new IDInfo();
                        idInfo.ID = realId;
                        idInfo.HistoryNum = historyNum;
                        idInfo.TimeRange = new List<string>();
                        WebChartItem webchartItem = DataToChartConfig.Instance.GetWebChartItem(iter);
                        idInfo.ValueType = webchartItem?.ValueType;
                        idInfo.TimeRange.AddRange(val.TimeStamp);
                        chartDataModel.IDList.Add(idInfo);
                        first = false;
                    }
                    // Values of every kept series are appended to one flat list per row in reply
                    // order, and null values stay null rather than becoming empty strings.
                    realDataItem.Data.AddRange(((List<object>)val.Value).ConvertAll(f => f?.ToString()));
                }
                chartDataModel.DataList.Add(realDataItem);
            }
            return chartDataModel;
        }
        /// <summary>
        /// Replaces the security name cache with names from a cached real-time request for the
        /// grid's securities. Securities whose reply lacks security_name are left out.
        /// </summary>
        public async void GetSecurityName()
        {
            List<QuoteField> hqFields = new List<QuoteField>()
            {
                QuoteFields.security_name
            };
            List<Security> securities = _gridSecurities.Securities.ToList();
            RealtimeReplyDataWithCache dicData = new RealtimeReplyDataWithCache(
                        await Weldalio.Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(securities, hqFields),
                        hqFields);
            _dicSecurityName.Clear();
            foreach (var keyValue in dicData.Data)
            {
                if (keyValue.Value.TryGetValue(QuoteFields.security_name, out object secNameValue))
                {
                    _dicSecurityName[keyValue.Key] = secNameValue.ToString();
                }
            }
        }
    }
}
