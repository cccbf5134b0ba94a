/*
 * Returns, as a span, the first length characters of the market's string form, or the whole string
 * when it is shorter.
 */
using System;
using Weldalio.Core;

namespace Weldalio.Serialization.MarketExtention
{
    internal static class MarketExtention
    {
        public static ReadOnlySpan<char> AsMainMarketSpan(this Market market, int length)
        {
            ReadOnlySpan<char> marketSpan = market.ToString().AsSpan();
            return marketSpan.Length >= length ? marketSpan.Slice(0, length) : marketSpan;
        }
    }
}
