/*
 * One indicator sample bound from JSON: a timestamp, interval, trade class and trade date under
 * numeric string keys, plus its list of plot values.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

public class IndicatorCell
{
    [JsonPropertyName("1")]
    public long Timestamp { get; set; }
    
    [JsonPropertyName("56")]
    public int Interval { get; set; }
    
    [JsonPropertyName("65541")]
    public string TradeClass { get; set; }
    
    [JsonPropertyName("65558")]
    public int TradeDate { get; set; }
    
    [JsonPropertyName("plot_value")]
    public List<IndicatorPlotValue> PlotValues { get; set; }
}
