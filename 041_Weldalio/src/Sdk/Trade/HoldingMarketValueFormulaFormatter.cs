/*
 * Builds the "price * quantity" text and the value for a net holding from buy and sell averages
 * and amounts. Format and Calculate choose the price the same way: the buy average when more was
 * bought, otherwise the sell average, applied to the absolute net amount.
 */
using System;

namespace Weldalio.Sdk.Trade
{
    internal static class HoldingMarketValueFormulaFormatter
    {
        public static bool ShouldShow(double buyAverage, double buyAmount, double sellAverage, double sellAmount)
        {
            // True only when both sides traded and their amounts differ by more than 1e-6. The
            // averages do not affect the result.
            return buyAmount > 0 && sellAmount > 0 && Math.Abs(buyAmount - sellAmount) > 1e-6;
        }

        public static string Format(double buyAverage, double buyAmount, double sellAverage, double sellAmount, int decimalDigits)
        {
            // When one side has no amount, the other side's own average and amount are shown
            // instead of a net.
            if (buyAmount <= 0)
            {
                return FormatPrice(sellAverage, decimalDigits) + " * " + FormatAmount(sellAmount);
            }

            if (sellAmount <= 0)
            {
                return FormatPrice(buyAverage, decimalDigits) + " * " + FormatAmount(buyAmount);
            }

            // Example: buying 300 at 10.5 and selling 100 at 11 with two digits gives "10.50 *
            // 200".
            double price = buyAmount > sellAmount ? buyAverage : sellAverage;
            double amount = Math.Abs(buyAmount - sellAmount);
            return FormatPrice(price, decimalDigits) + " * " + FormatAmount(amount);
        }

        public static double Calculate(double buyAverage, double buyAmount, double sellAverage, double sellAmount)
        {
            // Equal amounts give a net of zero, so the result is 0.
            double price = buyAmount > sellAmount ? buyAverage : sellAverage;
            double amount = Math.Abs(buyAmount - sellAmount);
            return price * amount;
        }

        private static string FormatPrice(double value, int decimalDigits)
        {
            return value.ToString("F" + decimalDigits);
        }

        private static string FormatAmount(double value)
        {
            // Amounts are truncated toward zero, so 199.9 shows as 199.
            return ((int)value).ToString();
        }
    }
}
