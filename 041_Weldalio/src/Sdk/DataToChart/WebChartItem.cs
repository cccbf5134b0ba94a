using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Weldalio.Sdk.DataToChart
{
    /// <summary>
    /// One chart of a grid header field, as DataToChartConfig builds it and the chart page reads it (in the
    /// "list" of a ChartList). Names in the snake case of its siblings (Ruling 3).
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
