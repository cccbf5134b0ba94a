/*
 * Decides whether a trade point belongs to a security by comparing code and market, and filters
 * sequences with that test.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk.Trade
{
    internal static class TradePointSecurityMatcher
    {
        public static bool IsMatch(
            bool isHongKongSecurity,
            string securityCode,
            uint securityMarket,
            string tradePointCode,
            uint tradePointMarket)
        {
            // An empty or null code on either side never matches.
            if (string.IsNullOrEmpty(securityCode) || string.IsNullOrEmpty(tradePointCode))
            {
                return false;
            }

            if (securityCode != tradePointCode)
            {
                return false;
            }

            // Codes must be equal by ordinal comparison. Hong Kong securities then match on code
            // alone; for example code "00700" matches under market 1 or 2. Other securities also
            // need equal markets.
            return isHongKongSecurity || securityMarket == tradePointMarket;
        }

        public static IEnumerable<T> FilterMatches<T>(
            IEnumerable<T> items,
            bool isHongKongSecurity,
            string securityCode,
            uint securityMarket,
            Func<T, string> codeSelector,
            Func<T, uint> marketSelector)
            where T : class
        {
            if (items == null)
            {
                return Enumerable.Empty<T>();
            }

            // Filtering is lazy, so the selectors run on each enumeration. Null items are skipped.
            return items.Where(item => item != null && IsMatch(
                isHongKongSecurity,
                securityCode,
                securityMarket,
                codeSelector(item),
                marketSelector(item)));
        }
    }
}
