namespace Weldalio.DataVisualization.Component;

/// <summary>
/// Rescales a trade price to match a price-adjusted chart.
/// </summary>
internal static class CandleTradePriceAdjuster
{
    public static double Adjust(double actualTradePrice, double adjustedOpenPrice,
        double originalOpenPrice, bool isRightAdjusted)
    {
        // Scale the trade price by the ratio of the same-day
        // adjusted open price to the original open price.
        if (!isRightAdjusted ||
            !IsValidPrice(actualTradePrice) ||
            !IsValidPrice(adjustedOpenPrice) ||
            !IsValidPrice(originalOpenPrice))
        {
            // Any non-positive, NaN or infinite input leaves the price unchanged, which also keeps
            // the division from being by zero.
            return actualTradePrice;
        }

        // Example: trade 10, adjusted open 5, original open 8 gives 6.25.
        return actualTradePrice * adjustedOpenPrice / originalOpenPrice;
    }

    private static bool IsValidPrice(double price)
        => !double.IsNaN(price) && !double.IsInfinity(price) && price > 0d;
}
