using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Weldalio.Indicator;

/// <summary>
/// Whether a Pine Script declares an indicator or a strategy.
/// </summary>
public enum PineScriptType
{
    Unknown,
    Indicator,
    Strategy,
}

/// <summary>
/// The kind of an input, from its input.xxx() call (plain input() is a source).
/// </summary>
public enum PineInputType
{
    Unknown,
    Int,
    Float,
    Bool,
    String,
    Color,
    Timeframe,
    Symbol,
    Source,
    Session,
    Time,
}

/// <summary>
/// One input() declaration of a Pine Script: its variable, type, title and the text of its
/// default and limits as written in the script.
/// </summary>
public class PineScriptInput
{
    private static readonly HashSet<string> SourceNames = new HashSet<string>
    {
        "open", "high", "low", "close", "volume", "hl2", "hlc3", "ohlc4", "hlcc4",
    };

    public string VarName { get; set; }

    public PineInputType InputType { get; set; }

    public string Title { get; set; }

    public string DefaultValue { get; set; }

    public string MinValue { get; set; }

    public string MaxValue { get; set; }

    public string Step { get; set; }

    public List<string> Options { get; set; } = new List<string>();

    public string Tooltip { get; set; }

    public string Group { get; set; }

    /// <summary>
    /// A plain input() takes the kind of its default: true/false is a bool, a whole number an
    /// int, another number a float, a series name (close, hl2, ...) a source, anything else a
    /// string. Typed inputs keep their type.
    /// </summary>
    public void InferInputMode()
    {
        if (InputType != PineInputType.Source && InputType != PineInputType.Unknown)
        {
            return;
        }
        var value = DefaultValue?.Trim() ?? string.Empty;
        if (value == "true" || value == "false")
        {
            InputType = PineInputType.Bool;
        }
        else if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
        {
            InputType = PineInputType.Int;
        }
        else if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
        {
            InputType = PineInputType.Float;
        }
        else if (Regex.IsMatch(value, @"^(#[0-9a-fA-F]{6}([0-9a-fA-F]{2})?|color\.\w+)$"))
        {
            InputType = PineInputType.Color;
        }
        else if (SourceNames.Contains(value))
        {
            InputType = PineInputType.Source;
        }
        else if (value.Length > 0)
        {
            InputType = PineInputType.String;
        }
    }

    /// <summary>
    /// The default as a value of the input's type (int, double, bool or the text); null when
    /// there is no default or it does not read as that type.
    /// </summary>
    public object GetTypedDefaultValue()
    {
        if (string.IsNullOrEmpty(DefaultValue))
        {
            return null;
        }
        switch (InputType)
        {
            case PineInputType.Int:
                return int.TryParse(DefaultValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var whole) ? whole : (object)null;
            case PineInputType.Float:
                return double.TryParse(DefaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : (object)null;
            case PineInputType.Bool:
                return bool.TryParse(DefaultValue, out var flag) ? flag : (object)null;
            default:
                return DefaultValue;
        }
    }
}
