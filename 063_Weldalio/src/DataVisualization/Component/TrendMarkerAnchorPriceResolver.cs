using System;

namespace Weldalio.DataVisualization.Component
{
    internal static class TrendMarkerAnchorPriceResolver
    {
        public static double Resolve(double tradePrice, Func<double> fallbackPriceProvider = null)
        {
            if (IsValidPrice(tradePrice))
            {
                return tradePrice;
            }

            if (fallbackPriceProvider != null)
            {
                return Normalize(fallbackPriceProvider());
            }

            return double.NaN;
        }

        private static double Normalize(double price)
        {
            return IsValidPrice(price) ? price : double.NaN;
        }

        private static bool IsValidPrice(double price)
        {
            return !double.IsNaN(price) && !double.IsInfinity(price) && price > 0;
        }
    }
}
