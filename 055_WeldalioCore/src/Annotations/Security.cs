/*
 * Turns text keys or market-and-code pairs into Security instances and caches them in two
 * concurrent maps, one keyed by the full text and one keyed by market and then code. A text key
 * goes through the parsers in array order, the colon form first and then the U-prefixed form. A
 * parsed result is stored in both maps, so a later lookup by either route can find it.
 */
using Weldalio.Core;
using System;
using System.Collections.Concurrent;

namespace Annotations
{
    #region Security

    /// <summary>
    /// 提供获取Security的方法。
    /// </summary>
    internal static class SecurityResolver
    {
        #region nonpublic methods

        internal static Security GetSecurity(string key)
        {
            // Keys shorter than five characters are rejected here, which also keeps the parsers'
            // key[0] and Substring(0, 4) in range.
            if (string.IsNullOrEmpty(key) || key.Length < 5)
                return Security.BadSecurity;
            // The factory's result is cached under the key even when it is BadSecurity, so a key
            // that cannot be parsed is not parsed again.
            return SecDict.GetOrAdd(key, (key) =>
            {
                foreach (var analyzer in codeAnalyzers)
                {
                    if (analyzer.TryValidate(key, out var code))
                    {
                        // Also files the parsed security in the per-market map, where TryAdd
                        // leaves any existing entry for that code in place.
                        MarketSecDictDict.GetOrAdd(code.Market, (m) => new ConcurrentDictionary<string, Security>()).TryAdd(code.Code.ToString(), code);
                        return code;
                    }
                }
                return Security.BadSecurity;
            });
        }
        private static readonly ConcurrentDictionary<string, Security> SecDict = new ConcurrentDictionary<string, Security>();
        internal static Security GetSecurity(Market market, String code)
        {
            if (Market.IsNullOrBad(market) || string.IsNullOrEmpty(code))
                return Security.BadSecurity;
            var dict = MarketSecDictDict.GetOrAdd(market, (m) => new ConcurrentDictionary<string, Security>());
            var tSecurity = dict.GetOrAdd(code, (key) =>
            {
                var res = new Security(market, code);
                // Registers the new security under its ToString text as well, so the string
                // overload can find it.
                SecDict.TryAdd(res.ToString(), res);
                return res;
            });

            return tSecurity;
        }
        private static readonly ConcurrentDictionary<Market, ConcurrentDictionary<string, Security>> MarketSecDictDict = //存放基于市场的代码到Security的映射。
            new ConcurrentDictionary<Market, ConcurrentDictionary<string, Security>>();
        #endregion

        private static readonly ISecurityValidator[] codeAnalyzers = new ISecurityValidator[]
        {
            new ColonSecurityParser(),
            new UPrefixedSecurityParser()
        };
    }

    internal class UPrefixedSecurityParser : ISecurityValidator
    {
        public bool TryValidate(string key, out Security code)
        {
            if (key[0] != 'U' && key[0] != 'u')
            {
                code = Security.BadSecurity;
                return false;
            }

            // The first four characters are the market text and the rest is the code: "U123456"
            // gives "U123" and "456".
            code = new Security(key.Substring(0, 4), key.Substring(4));
            return true;
        }
    }
    internal class ColonSecurityParser : ISecurityValidator
    {
        public bool TryValidate(string key, out Security code)
        {
            code = Security.BadSecurity;
            if (key[0] == ':')
                return false;
            var parts = key.Split(':');
            // Only the first two colon-separated parts are used: "AB:123:x" gives market text "AB"
            // and code "123". Because this parser runs first, "U123:45" resolves here and not as a
            // U-prefixed key.
            if (parts.Length >= 2)
            {
                var str_market = parts[0];
                var code_str = parts[1];
                code = Security.FromString(Market.Parse(str_market), code_str);

                return true;
            }
            else
            {
                return false;
            }
        }
    }
    #endregion
}
