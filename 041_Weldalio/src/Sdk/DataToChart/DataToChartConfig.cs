/*
 * Maps grid header fields to the chart descriptions a web chart pop-up needs. A lazily created
 * singleton loads an XML file that groups field ids under a chart type. It then caches one
 * WebChartItem per field, filled either from an HTTP fetch of index details or built from the XML
 * grouping alone. RequestHeaderIndexInfoAsync records each field's IDDtos and fills the cache for
 * ids not yet in it, while GetPopDataToChart and GetWebChartItem read the cache and fall back to
 * the XML grouping, caching what they build. The cache and the XML id lists are matched against
 * the id from GetFieldRealId, whereas the HTTP request and response use the prefixed id from
 * GetRequestIndexId.
 */
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.DataToChart.Cef;
using Weldalio.Sdk.Datas.Telsatix;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UGC.Service;
using Weldalio.Table.BaseModel;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Weldalio.Sdk.DataToChart
{
    // The columns' format (IDDtos.Format), which Weldalio.Sdk's FieldValueFormat would hide here.
    using FieldValueFormat = Weldalio.Table.BaseModel.FieldValueFormat;

    /// <summary>
    /// Holds three per-process tables: the XML grouping of field ids by chart type, the chart cache
    /// by real id, and the latest IDDtos seen for each field. Only the creation of the instance is
    /// locked; the dictionaries are read and written without a lock.
    /// </summary>
    public class DataToChartConfig
    {
        //header 对应的图表id
        private Dictionary<string, List<string>> _dicHeaderIDList = new Dictionary<string, List<string>>();
        /// <summary>
        /// Chart cache keyed by GetFieldRealId, where each key equals the ID of its WebChartItem.
        /// Entries are only ever added or replaced, never removed, so later header requests skip an
        /// id once it is here.
        /// </summary>
        private Dictionary<string, WebChartItem> _dicHeaderIndexWebChart = new Dictionary<string, WebChartItem>();
        /// <summary>
        /// IDDtos per Field, overwritten by each RequestHeaderIndexInfoAsync call that has fields
        /// to fetch; SetHeaderChartUnit(chart, Field) reads it to pick a unit and conversion.
        /// </summary>
        private Dictionary<Field, IDDtos> _dicHeaderIDDtos = new Dictionary<Field, IDDtos>();
        public Dictionary<string, List<string>> DicHeaderIDList => _dicHeaderIDList;
        /// <summary>
        /// Formats whose charts get Convert set from ConvertType.ExceptVolUnit in
        /// SetConvertByFormat.
        /// </summary>
        private static List<FieldValueFormat> _listHandConvert { get; } = new List<FieldValueFormat> { FieldValueFormat.STOCK_VERUNIT, FieldValueFormat.EXPAND_A, FieldValueFormat.UNIT_WITH_SINGLE_DPPOINT, FieldValueFormat.MARKET_CAP_SPECIAL, FieldValueFormat.MARKET_CAP_SPECIAL_PERSEC };
        /// <summary>
        /// Formats that give a chart the unit "%". None of them is in _listHandConvert, so a format
        /// from this list never also triggers that conversion.
        /// </summary>
        private static List<FieldValueFormat> _listPercentConvert { get; } = new List<FieldValueFormat> { FieldValueFormat.PERCENT_WITH_SIGN, FieldValueFormat.PERCENT, FieldValueFormat.PERCENT_BEFORE, FieldValueFormat.PERCENT_BEFORE_WITH_DPPOINT1, FieldValueFormat.PERCENT_BEFORE_WITH_DPPOINT2, FieldValueFormat.PERCENT_BEFORE_WITH_DPPOINT3, FieldValueFormat.DPPOINT_3_WITH_PERCENT };
        /// <summary>
        /// Guards only the first creation of the singleton.
        /// </summary>
        private static readonly object SyncLock = new Object();

        public static DataToChartConfig Instance
        {
            get
            {
                // The outer test skips the lock once the instance exists; the inner test stops two
                // threads that both saw null from building two instances.
                if (_instance is null)
                {
                    lock (SyncLock)
                    {
                        if (_instance is null)
                            _instance = new DataToChartConfig();
                    }
                }
                return _instance;
            }
        }

        private static DataToChartConfig _instance;

        private DataToChartConfig()
        {
            // Shape of this XML is HeaderChartConfigModel below; the path is relative to the
            // application base directory.
            HeaderChartConfigModel headerChartConfig = XmlHelper.XmlDeserialize<HeaderChartConfigModel>(AppDomain.CurrentDomain.BaseDirectory, $@"modules\grid_config\datatochart.xml");
            if (headerChartConfig is null)
            {
                // Without the file the grouping stays empty, so only fields already in the chart
                // cache count as chartable.
                return;
            }
            foreach (HeadersType type in headerChartConfig.HeaderConfig)
            {
                // A later entry with the same type replaces the earlier list instead of merging
                // with it.
                _dicHeaderIDList[type.Type] = type.FieldIDs;
            }
        }

        /// <summary>
        /// 通过字段来判断是否能进行画图
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public bool IsSupportChartByField(Field field)
        {
            //这个字段直接不需要展现
            if (QuoteFields.ZHANGDIFU_20D.Equals(field))
                return false;

            // Both lookups below use the real id, so an iwencai field matches on its key and a
            // Telsatix field on its DataId.
            string fieldId = GetFieldRealId(field);
            // The XML grouping is checked first, then the chart cache, so a field charted from the
            // server counts even if the XML never lists it.
            foreach (var kvp in _dicHeaderIDList)
            {
                if (kvp.Value.Exists(t => t.Equals(fieldId)))
                    return true;
            }

            if (_dicHeaderIndexWebChart is null)
                return false;

            foreach (var kvp in _dicHeaderIndexWebChart)
            {
                if (kvp.Key.Equals(fieldId))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Each field's request id is followed by a comma, so the result ends in one: an iwencai
        /// field with index_name a and a quote field with FieldID 5 give "iwc_a,hq_5,", and an
        /// empty list gives an empty string.
        /// </summary>
        public string GetParamsByFieldIds(List<Field> fields)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (Field field in fields)
            {
                stringBuilder.Append(GetRequestIndexId(field) + ",");
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// 获取参数
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public string GetRequestIndexId(Field field)
        {
            // iwencai
            if (field is IwencaiField iwencaiField)
            {
                // Iwencai and Telsatix indexes share the "iwc_" prefix. Only plain quote fields use
                // "hq_".
                return $"iwc_{iwencaiField.index_name}";
            }
            //扶摇
            if (field is TelsatixField telsatixField)
            {
                // Requests use IndexName here, while the cache key from GetFieldRealId uses
                // DataId.
                return $"iwc_{telsatixField.IndexName}";
            }
            // Any other field is treated as a quote field, e.g. FieldID 5 gives hq_5.
            return $"hq_{field.FieldID}";
        }



        /// <summary>
        /// 用户请求所有Header index详情的接口
        /// </summary>
        /// <param name="dicFieldToIDDtos">key:字段，value:字段对应的IDDtos</param>
        public async void RequestHeaderIndexInfoAsync(Dictionary<Field, IDDtos> dicFieldToIDDtos)
        {
            // Being async void, callers cannot await this or see its errors, so every failure is
            // caught below and the cache fills whenever the response arrives.
            try
            {
                List<Field> fields = new List<Field>();
                foreach (KeyValuePair<Field, IDDtos> keyValuePair in dicFieldToIDDtos)
                {
                    string fieldId = GetFieldRealId(keyValuePair.Key);
                    //已向字段添加，则不用再请求
                    if (_dicHeaderIndexWebChart.ContainsKey(fieldId))
                        continue;
                    // Only new fields go into the request, but SetHeaderIDDtos then records the
                    // IDDtos of every entry, cached ones included.
                    fields.Add(keyValuePair.Key);
                }
                //不需要请求，说明所有的字段已请求过
                if (0 == fields.Count)
                    return;
                //设置iddtos信息
                SetHeaderIDDtos(dicFieldToIDDtos);

                //需要请求
                string indexIdParams = GetParamsByFieldIds(fields);
                //获取header数据
                string url = $@"https://data.example/fetch-data-server/index/v1/detail?index_ids={indexIdParams}";
                // The body is an empty multipart container with its content type replaced by
                // form-urlencoded; the index ids travel in the query string, and a Source-Id
                // header of PC is sent.
                MultipartFormDataContent fileContent = new MultipartFormDataContent();
                fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
                fileContent.Headers.Add("Source-Id", "PC");
                // Anything thrown from here to the end of the try, such as a JSON parse error,
                // lands in the catch below.
                var responseMessage = await Globals.HttpPostAsync(url, fileContent);

                string jsonResult = await responseMessage?.Content?.ReadAsStringAsync();

                if (string.IsNullOrEmpty(jsonResult))
                    return;

                // A missing or empty Data.IndexInfos list leaves the cache unchanged.
                GridHeaderIndexModel gridHeaderIndexModel = JsonSerializer.Deserialize<GridHeaderIndexModel>(jsonResult);
                if (gridHeaderIndexModel?.Data?.IndexInfos?.Count > 0)
                {
                    // The server answers by prefixed request id, so this maps each request id back
                    // to its IDDtos, built from all entries rather than only the requested ones.
                    Dictionary<string, IDDtos> dicIndexIdToFieldId = new Dictionary<string, IDDtos>();
                    foreach (var keyValuePair in dicFieldToIDDtos)
                    {
                        dicIndexIdToFieldId[GetRequestIndexId(keyValuePair.Key)] = keyValuePair.Value;
                    }
                    foreach (var indexInfo in gridHeaderIndexModel.Data.IndexInfos)
                    {
                        WebChartItem chart = ConvertTypeFormIndexInfo(indexInfo, dicIndexIdToFieldId);
                        //赋值图表信息
                        foreach (KeyValuePair<string, List<string>> kv in _dicHeaderIDList)
                        {
                            // A chart whose id is in an XML group takes that group's value type,
                            // refresh time and period in place of the server's; only the first
                            // matching group applies.
                            if (kv.Value.Find(e => e == chart.ID) == null)
                                continue;
                            SetChartConfig(chart, kv.Key);
                            break;
                        }
                        // Cached under its real id, the key IsSupportChartByField,
                        // GetPopDataToChart and GetWebChartItem look up.
                        _dicHeaderIndexWebChart[chart.ID] = chart;
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures are reported to APM and logged; charts added before the failure stay
                // cached.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "DataToChartConfig", Business = "RequestHeaderIndexInfoAsync" }, ex);
                Weldalio.Core.Protocols.Logger.Error("RequestSummaryData RequestFiledsData 问财接口返回股票处理存在问题！", true);
            }
        }

        private void SetHeaderIDDtos(Dictionary<Field, IDDtos> dicFieldToIDDtos)
        {
            foreach (var keyVaule in dicFieldToIDDtos)
            {
                _dicHeaderIDDtos[keyVaule.Key] = keyVaule.Value;
            }
        }
        /// <summary>
        /// Period and value type are copied as is. UpdateTime is set only when the text parses as
        /// an int, so "60" gives 60 and "1m" leaves it unchanged.
        /// </summary>
        private WebChartItem ConvertTypeFormIndexInfo(IndexInfo indexInfo, Dictionary<string, IDDtos> dicIndexIdToFieldId)
        {
            WebChartItem chart = new WebChartItem();
            chart.Period = indexInfo.Period;
            chart.ValueType = indexInfo.ValueType;
            if (int.TryParse(indexInfo.UpdateTime, out int timeSpan))
                chart.UpdateTime = timeSpan;

            // The IndexID is matched against the prefixed request ids, giving the field whose real
            // id becomes the chart ID and whose IDDtos are stored as Newtonsoft JSON.
            if (dicIndexIdToFieldId.TryGetValue(indexInfo.IndexID, out IDDtos iddtos))
            {
                Field field = iddtos.ParseField();
                chart.ID = GetFieldRealId(field);
                chart.FieldIDDtos = Newtonsoft.Json.JsonConvert.SerializeObject(iddtos);
                chart.Name = field.GetCommonDisplayName();
                chart.Type = iddtos.Type.ToString();
            }
            // A server-supplied Extra gives the unit directly, and only the conversion comes from
            // the format; otherwise both come from the IDDtos.
            if (indexInfo.Extra != null)
            {
                chart.Unit = indexInfo.Extra.Unit;
                SetConvertByFormat(chart, iddtos.Format);
            }
            else
            {
                //从header配置中读取图表的单位
                SetHeaderChartUnit(chart, iddtos);
            }


            return chart;
        }
        /// <summary>
        /// 获取字段id
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static string GetFieldRealId(Field field)
        {
            if (field is TelsatixField telsatixField)
            {
                // Telsatix fields are keyed by DataId, iwencai fields by key, and quote fields by
                // FieldID.
                return telsatixField.DataId.ToString();
            }
            if (field is IwencaiField IwencaiField)
            {
                return IwencaiField.key;
            }
            return field.FieldID.ToString();
        }
        /// <summary>
        /// Returns the IDDtosTypes name for the field's kind, testing Telsatix, then iwencai, then
        /// quote in the same order as GetFieldRealId.
        /// </summary>
        public string GetFieldType(Field field)
        {
            if (field is TelsatixField telsatixField)
            {
                return IDDtosTypes.TELSATIX.ToString();
            }
            if (field is IwencaiField IwencaiField)
            {
                return IDDtosTypes.IWENCAI.ToString();
            }
            return IDDtosTypes.HQ.ToString();
        }

        /// <summary>
        /// Builds the page JSON for ChartCefManager's ClickField: one ChartList holding the cached
        /// chart, or else one built from the XML grouping with ChartCefManager's CurrentIDDtos.
        /// </summary>
        public string GetPopDataToChart()
        {
            ChartConfig chartPageConfig = new ChartConfig();
            chartPageConfig.Chart = new List<ChartList>();
            string fieldId = GetFieldRealId(ChartCefManager.Instance.ClickField);


            if (_dicHeaderIndexWebChart.TryGetValue(fieldId, out WebChartItem chart))
            {
                ChartList chartList = new ChartList();
                // The cached chart's value type doubles as its list's chart type.
                chartList.ChartType = chart.ValueType;
                chartList.WebCharts = new List<WebChartItem>();
                chartList.WebCharts.Add(chart);
                chartPageConfig.Chart.Add(chartList);
            }
            else
            {
                SetWebConfigFromHeaderConfig(chartPageConfig, fieldId, ChartCefManager.Instance.CurrentIDDtos);
            }
            // Uses the JsonPropertyName names such as page_id and chart. PageID is never set, so
            // it is written as null, and if neither path added a list, chart is written as an
            // empty array.
            return JsonSerializer.Serialize(chartPageConfig);
        }



        /// <summary>
        /// Works out the unit and conversion for a chart built from a Field alone. A field in
        /// FieldTextConverter.ListPercentField gets "%", and the IDDtos recorded for the field, if
        /// any, can give "%" by format or else a conversion.
        /// </summary>
        private void SetHeaderChartUnit(WebChartItem chart, Field field)
        {
            if (field == null || chart == null)
                return;

            if (FieldTextConverter.ListPercentField.Contains(field))
            {
                chart.Unit = "%";
            }

            if (_dicHeaderIDDtos.TryGetValue(field, out IDDtos iddtos))
            {
                if (_listPercentConvert.Contains(iddtos.Format))
                {
                    chart.Unit = "%";
                    // Returning here skips SetConvertByFormat, which would change nothing for a
                    // percent format anyway.
                    return;
                }
                SetConvertByFormat(chart, iddtos.Format);
            }
        }

        /// <summary>
        /// Follows the same rules as the Field overload but uses the given IDDtos, which need not
        /// have been recorded; the conversion check runs even after "%" is set.
        /// </summary>
        private void SetHeaderChartUnit(WebChartItem chart, IDDtos iddtos)
        {
            if (iddtos == null || chart == null) return;

            if (FieldTextConverter.ListPercentField.Contains(iddtos.ParseField()) ||
                _listPercentConvert.Contains(iddtos.Format))
            {
                chart.Unit = "%";
            }

            SetConvertByFormat(chart, iddtos.Format);
        }
        /// <summary>
        /// 处理图表的转换规则
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="format"></param>
        private void SetConvertByFormat(WebChartItem chart, FieldValueFormat format)
        {
            // A format outside _listHandConvert leaves Convert as it was.
            if (_listHandConvert.Contains(format))
            {
                chart.Convert = ConvertType.ExceptVolUnit.GetDescription();
            }
        }

        /// <summary>
        /// 从header配置中获取值
        /// </summary>
        /// <param name="chartConfig"></param>
        /// <param name="fieldId"></param>
        /// <param name="iddtos"></param>
        private void SetWebConfigFromHeaderConfig(ChartConfig chartConfig, string fieldId, IDDtos iddtos)
        {
            // Only the first XML group that lists fieldId is used; if none lists it, chartConfig
            // is left untouched.
            ChartList chartList = new ChartList();

            foreach (KeyValuePair<string, List<string>> kv in _dicHeaderIDList)
            {
                string webChartId = kv.Value.Find(e => e == fieldId);
                if (webChartId == null)
                    continue;

                WebChartItem webChart = new WebChartItem();
                // Type is the literal hq for every chart built from the XML, whatever kind of
                // field it is.
                webChart.Type = "hq";
                webChart.ID = webChartId;
                webChart.FieldIDDtos = Newtonsoft.Json.JsonConvert.SerializeObject(iddtos);
                webChart.Name = ChartCefManager.Instance.ClickField.GetCommonDisplayName();
                SetChartConfig(webChart, kv.Key);
                SetHeaderChartUnit(webChart, iddtos);


                // Caching here sends the next GetPopDataToChart for this field down the cached
                // path.
                _dicHeaderIndexWebChart[webChartId] = webChart;

                // Unlike the cached path, this list's chart type is empty.
                chartList.ChartType = "";
                chartList.WebCharts = new List<WebChartItem>();
                chartList.WebCharts.Add(webChart);
                chartConfig.Chart.Add(chartList);
                break;
            }
        }

        /// <summary>
        /// 根据字段名字来获取这个webChart
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public WebChartItem GetWebChartItem(Field field)
        {
            // Returns the cached chart, else builds and caches one from the first XML group
            // listing the field, else null.
            string fieldId = GetFieldRealId(field);
            if (_dicHeaderIndexWebChart.TryGetValue(fieldId, out WebChartItem chart))
                return chart;

            foreach (KeyValuePair<string, List<string>> kv in _dicHeaderIDList)
            {
                if (kv.Value.Find(e => e == fieldId) == null)
                    continue;

                // No FieldIDDtos is set on this chart; its unit comes from the IDDtos recorded for
                // this Field object.
                chart = new WebChartItem();
                chart.Type = "hq";
                chart.ID = fieldId;
                chart.Name = field.GetCommonDisplayName();
                SetChartConfig(chart, kv.Key);
                SetHeaderChartUnit(chart, field);
                _dicHeaderIndexWebChart[fieldId] = chart;
                break;
            }

            return chart;
        }

        /// <summary>
        /// 读取Chart Config
        /// </summary>
        /// <param name="webChart"></param>
        /// <param name="type"></param>
        private void SetChartConfig(WebChartItem webChart, string type)
        {
            // Each known group type sets the value type, refresh time and period; for example, a
            // field under day_double gets DECIMAL, 86400 and TRADE_DAILY. Any other type leaves
            // the chart unchanged.
            if (type.Equals("real_double"))
            {
                webChart.ValueType = "DECIMAL";
                webChart.UpdateTime = 30;
                webChart.Period = "NOW";
                return;
            }
            if (type.Equals("day_double"))
            {
                webChart.ValueType = "DECIMAL";
                webChart.UpdateTime = 86400;
                webChart.Period = "TRADE_DAILY";
                return;
            }
            if (type.Equals("string"))
            {
                webChart.ValueType = "STRING";
                webChart.UpdateTime = 86400;
                webChart.Period = "TRADE_DAILY";
                return;
            }
        }

        /// <summary>
        /// Its Description text is what SetConvertByFormat writes into WebChartItem.Convert.
        /// </summary>
        private enum ConvertType
        {
            [Description("except_vol_unit")]
            ExceptVolUnit,
        }
    }

    #region 获取图表所需的参数结构
    /// <summary>
    /// With XmlElement on a list, each ChartConfig becomes a repeated page element under the
    /// weldalio root, with no wrapper element.
    /// </summary>
    [XmlType(TypeName = "weldalio")]
    public class FixedChartPageConfig
    {
        [JsonPropertyName("page"), XmlElement(ElementName = "page")]
        public List<ChartConfig> ChartConfig
        { get; set; }
    }


    /// <summary>
    /// This is the shape GetPopDataToChart serializes: page_id plus a list of chart groups.
    /// </summary>
    [XmlType(TypeName = "page")]
    public class ChartConfig
    {
        [JsonPropertyName("page_id"), XmlElement(ElementName = "page_id")]
        public string PageID
        {
            get; set;
        }

        [JsonPropertyName("chart"), XmlElement(ElementName = "chart")]
        public List<ChartList> Chart
        { get; set; }
    }

    /// <summary>
    /// One chart group: a chart type and the WebChartItems drawn under it.
    /// </summary>
    [XmlType(TypeName = "chart")]
    public class ChartList
    {
        [JsonPropertyName("chart_type"), XmlElement(ElementName = "chart_type")]
        public string ChartType
        { get; set; }

        [JsonPropertyName("list"), XmlElement(ElementName = "list")]
        public List<WebChartItem> WebCharts
        { get; set; }
    }
    #endregion

    #region 请求header接口参数
    //请求headerIndex详情的
    public class GridHeaderIndex
    {
        /// <summary>
        /// Reads an index_info array into IndexInfo items, the item type the header fetch turns
        /// into charts.
        /// </summary>
        [JsonPropertyName("index_info")]
        public List<IndexInfo> IndexInfos { get; set; }
    }
    #endregion

    #region 订阅header图表的配置类
    //Header图表配置类
    [XmlType(TypeName = "weldalio")]
    public class HeaderChartConfigModel
    {
        /// <summary>
        /// Shape of datatochart.xml read by the constructor: a weldalio root with repeated
        /// header_config elements, each holding one type and repeated field_id elements.
        /// </summary>
        [JsonPropertyName("header_config"), XmlElement(ElementName = "header_config")]
        public List<HeadersType> HeaderConfig
        { get; set; }
    }
    public class HeadersType
    {
        [JsonPropertyName("type"), XmlElement(ElementName = "type")]
        public string Type { get; set; }


        /// <summary>
        /// Compared as text with GetFieldRealId, so these hold quote FieldIDs, iwencai keys or
        /// Telsatix DataIds.
        /// </summary>
        [JsonPropertyName("field_id"), XmlElement(ElementName = "field_id")]
        public List<string> FieldIDs { get; set; }

    }

    #endregion

    #region 请求参数结构
    /// <summary>
    /// Request body pairing a code selector with one index to fetch over a time range.
    /// </summary>
    public class RequestIndexModel
    {
        [JsonPropertyName("code_selector")]
        public CodeSelector Codes { get; set; }
        [JsonPropertyName("index_info")]
        public IndexInfoDataModel IndexInfo { get; set; }
    }

    public class IndexInfoDataModel
    {
        [JsonPropertyName("index_id")]
        public string IndexID { get; set; }
        [JsonPropertyName("attribute")]
        public AttributeInfo Attribute { get; set; }
        [JsonPropertyName("time_range")]
        public TimeRangeInfo TimeRange { get; set; }
    }

    public class AttributeInfo
    {
        [JsonPropertyName("adjust_type")]
        public string AdjustType { get; set; } //复权方法 ""，"forward(前复权)","back(后复权)"
        [JsonPropertyName("metric_cycle")]
        public string MetricCycle { get; set; }//指标周期 OFFSET_DAY ，OFFSET_WEEK，OFFSET_MONTH
    }

    public class TimeRangeInfo
    {
        [JsonPropertyName("time_type")]
        public string TimeType { get; set; }//时间段类型 DAY, WEEK, MONTH, TFNUM, DATA_KIND（时间是否小于昨天）, adjtype（该接口暂不支持复权时间格式）
        [JsonPropertyName("start")]
        public long StartTime { get; set; }
        [JsonPropertyName("end")]
        public long EndTime { get; set; }
        [JsonPropertyName("offset")]
        public int Offset { get; set; }

    }
    #endregion

    #region 响应参数结构
    /// <summary>
    /// meta_data describes each index, and meta_value carries the values for each market code.
    /// </summary>
    public class ResponseIntervalData
    {
        [JsonPropertyName("meta_data")]
        public List<IntervalMetaData> MetaDatas { get; set; }
        [JsonPropertyName("meta_value")]
        public List<IntervalMetaValue> MetaValues { get; set; }
    }

    public class IntervalMetaData
    {
        [JsonPropertyName("index_id")]
        public string IndexID { get; set; }
        [JsonPropertyName("value_type")]
        public string ValueType { get; set; }
        [JsonPropertyName("expire_time")]
        public int? ExpireTime { get; set; }
        /// <summary>
        /// Extra is left out of JSON output when it is null.
        /// </summary>
        [JsonPropertyName("extra"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public ExtraData Extra { get; set; }
        [JsonPropertyName("time_range")]
        public List<string> TimeRange { get; set; }
        [JsonPropertyName("show_time_range")]
        public List<string> ShowTimeRange { get; set; }
    }

    public class IntervalMetaValue
    {
        [JsonPropertyName("code_obj")]
        public MarketCode CodeObj { get; set; }
        [JsonPropertyName("value_list")]
        public List<IntervalValue> ValueList { get; set; }
    }
    public class IntervalValue
    {
        [JsonPropertyName("index_id")]
        public string IndexID { get; set; }
        /// <summary>
        /// The values are untyped, so System.Text.Json reads each one as a JsonElement that callers
        /// must convert.
        /// </summary>
        [JsonPropertyName("value")]
        public List<object> Value { get; set; }
        [JsonPropertyName("timestamp")]
        public List<string> TimeStamp { get; set; }
    }
    #endregion

}
