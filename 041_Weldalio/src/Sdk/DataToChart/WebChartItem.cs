using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Weldalio.Sdk.DataToChart
{
    /// <summary>
    /// One chart of a grid header field, as DataToChartConfig builds it and the chart page reads it (in the
    /// "list" of a ChartList). Names in the snake case of its siblings.
    /// </summary>
    [XmlType(TypeName = "list")]
    public class WebChartItem
    {
        /// <summary>The field's real id (GetFieldRealId), the key the charts are cached by.</summary>
        [JsonPropertyName("id"), XmlElement(ElementName = "id")]
        public string ID { get; set; }

        /// <summary>The field kind ("hq" for quote fields and charts from the header config).</summary>
        [JsonPropertyName("type"), XmlElement(ElementName = "type")]
        public string Type { get; set; }

        [JsonPropertyName("name"), XmlElement(ElementName = "name")]
        public string Name { get; set; }

        /// <summary>NOW or TRADE_DAILY, or the period the index service gives.</summary>
        [JsonPropertyName("period"), XmlElement(ElementName = "period")]
        public string Period { get; set; }

        /// <summary>DECIMAL or STRING, or the value type the index service gives.</summary>
        [JsonPropertyName("value_type"), XmlElement(ElementName = "value_type")]
        public string ValueType { get; set; }

        /// <summary>Seconds between refreshes.</summary>
        [JsonPropertyName("update_time"), XmlElement(ElementName = "update_time")]
        public int UpdateTime { get; set; }

        [JsonPropertyName("unit"), XmlElement(ElementName = "unit")]
        public string Unit { get; set; }

        /// <summary>The convert rule of the values (except_vol_unit), none when not set.</summary>
        [JsonPropertyName("convert"), XmlElement(ElementName = "convert")]
        public string Convert { get; set; }

        /// <summary>The column's IDDtos as JSON, from which the grid parses the field back.</summary>
        [JsonPropertyName("field_iddtos"), XmlElement(ElementName = "field_iddtos")]
        public string FieldIDDtos { get; set; }
    }

    /// <summary>The securities an index request is for: their kind ("stock_code") and "market:code" values.</summary>
    public class CodeSelector
    {
        [JsonPropertyName("type")]
        public string Type { get; set; }

        [JsonPropertyName("values")]
        public List<string> Values { get; set; }
    }

    /// <summary>A security in an index reply: its market id and code as text.</summary>
    public class MarketCode
    {
        [JsonPropertyName("market")]
        public string Market { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }
    }
}

namespace Weldalio.Sdk.DataToChart
{
    /// <summary>
    /// The data the grid sends a chart page (108's RequestChartData): the fields (IDList) and one row of values per
    /// security (DataList). Names in the snake case of the request's own.
    /// </summary>
    public class ChartDataModel
    {
        [JsonPropertyName("id_list")]
        public List<IDInfo> IDList { get; set; }

        [JsonPropertyName("data_list")]
        public List<ChartRealData> DataList { get; set; }
    }

    /// <summary>One field of the chart data: its real id, how many past values it has and their time axis.</summary>
    public class IDInfo
    {
        [JsonPropertyName("id")]
        public string ID { get; set; }

        [JsonPropertyName("history_num")]
        public int HistoryNum { get; set; }

        [JsonPropertyName("value_type")]
        public string ValueType { get; set; }

        [JsonPropertyName("time_range")]
        public List<string> TimeRange { get; set; }
    }

    /// <summary>One security's row of the chart data: the values of the IDList's fields in order, as text.</summary>
    public class ChartRealData
    {
        [JsonPropertyName("market")]
        public string Market { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        /// <summary>Shares per hand of the security.</summary>
        [JsonPropertyName("vol_unit")]
        public int VolUnit { get; set; }

        [JsonPropertyName("data")]
        public List<string> Data { get; set; }
    }

    /// <summary>The index service's reply to a history request: its "data" holds the series by security.</summary>
    public class ResponseIndexModel
    {
        [JsonPropertyName("data")]
        public ResponseIntervalData Data { get; set; }
    }
}
