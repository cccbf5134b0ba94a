using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Indicator;

/// <summary>
/// One indicator of a calculation request: its id and title, the script and the input values.
/// </summary>
public class IndicatorV2
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("script")]
    public ScriptV2 Script { get; set; } = new();

    [JsonPropertyName("inputs")]
    public Dictionary<string, object> Inputs { get; set; } = new();
}

/// <summary>
/// The script text of a request and the version of the script format.
/// </summary>
public class ScriptV2
{
    [JsonPropertyName("version")]
    public string Version { get; set; } = string.Empty;

    [JsonPropertyName("text")]
    public string Text { get; set; } = string.Empty;
}

/// <summary>
/// An order a strategy filled during the backtest.
/// </summary>
public class FilledOrder
{
    /// <summary>
    /// Fill time in milliseconds since 1970 (UTC).
    /// </summary>
    [JsonPropertyName("timestamp")]
    public long Timestamp { get; set; }

    [JsonPropertyName("buy")]
    public bool Buy { get; set; }

    [JsonPropertyName("price")]
    public double Price { get; set; }

    [JsonPropertyName("quantity")]
    public double Quantity { get; set; }

    /// <summary>
    /// Whether the order opened (entered) a position rather than closing one.
    /// </summary>
    [JsonPropertyName("hasEntry")]
    public bool HasEntry { get; set; }

    [JsonPropertyName("comment")]
    public string Comment { get; set; } = string.Empty;
}

/// <summary>
/// Where a backtest trade entered or exited: time (milliseconds since 1970), price and signal.
/// </summary>
public class TradePoint
{
    [JsonPropertyName("time")]
    public long Time { get; set; }

    [JsonPropertyName("price")]
    public double Price { get; set; }

    [JsonPropertyName("comment")]
    public string Comment { get; set; } = string.Empty;
}

/// <summary>
/// An amount of a backtest trade with the same amount as a percentage.
/// </summary>
public class ProfitValue
{
    [JsonPropertyName("value")]
    public double Value { get; set; }

    [JsonPropertyName("percent")]
    public double Percent { get; set; }
}
