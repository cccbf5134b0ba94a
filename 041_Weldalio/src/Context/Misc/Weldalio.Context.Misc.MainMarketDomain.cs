/*
 * Treats SH and SZ as the main markets. IsMainMarket is an exact, case-sensitive match against
 * that fixed list, and a null name returns false.
 */
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Context.Misc
{
    [WeldalioInterface(typeof(IMainMarketDomain))]
    class MainMarketDomain : Singleton<MainMarketDomain>, IMainMarketDomain
    {
        public IEnumerable<string> MainMarkets { get; } = new List<string> { "SH", "SZ" };
        public bool IsMainMarket(string marketName)
        {
            return MainMarkets.Contains(marketName);
        }
     
    }
}
