using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.UI.Presentation;

/// <summary>Pure quote-derived display formatting for the create/edit condition header:
/// the limit price line and the live distance hint.</summary>
public static class QuotePresenter
{
    /// <summary>
    /// Returns "--" when the snapshot, field or value is missing or bad, when the value is NaN, and
    /// always for Hong Kong securities.
    /// </summary>
    public static string LimitPrice(QuoteSnapshot snapshot, bool isUpper, int priceDecimals, bool isHongKong)
    {
        var field = isUpper ? QuoteFields.upperlim : QuoteFields.lowerlim;
        if (snapshot == null || !snapshot.TryGet(field, out var raw) || raw.IsBad())
        {
            return "--";
        }

        double value = raw.ValueAsDouble();
        if (double.IsNaN(value) || isHongKong)
        {
            return "--";
        }

        var text = value.ToString("F" + priceDecimals);
        // A zero limit shows as "--".
        return value == 0 ? "--" : text;
    }

    /// <summary>Live distance hint: for a/b the percent distance between the user's input and
    /// the latest price; for c/d the price reached by moving the previous close by the input
    /// percentage; <c>"--"</c> when the quote cannot anchor the computation or the key is
    /// not one of these.</summary>
    public static string DistanceHint(QuoteSnapshot snapshot, string conditionKey, double inputValue)
    {
        double latest = ReadDouble(snapshot, QuoteFields.latest);
        double prevClose = ReadDouble(snapshot, QuoteFields.prev_close);

        switch (conditionKey)
        {
            case "a":
                // Example: latest 10.00 and input 10.50 give "5.00"; an input below latest gives
                // "--". b mirrors this for inputs below latest.
                return (double.IsNaN(latest) || inputValue < latest) ? "--" : ((inputValue - latest) / latest * 100).ToString("F2");
            case "b":
                return (double.IsNaN(latest) || inputValue > latest) ? "--" : ((latest - inputValue) / latest * 100).ToString("F2");
            case "c":
                // Example: previous close 20 and input 5 give "21.00"; with d the same input gives
                // "19.00".
                return double.IsNaN(prevClose) ? "--" : (prevClose * (1 + inputValue / 100)).ToString("F2");
            case "d":
                return double.IsNaN(prevClose) ? "--" : (prevClose * (1 - inputValue / 100)).ToString("F2");
            default:
                return "--";
        }
    }

    private static double ReadDouble(QuoteSnapshot snapshot, Weldalio.Core.Field field)
    {
        // NaN marks an unavailable value, so each case needs only one check.
        return (snapshot != null && snapshot.TryGet(field, out var raw) && !raw.IsBad()) ? raw.ValueAsDouble() : double.NaN;
    }
}
