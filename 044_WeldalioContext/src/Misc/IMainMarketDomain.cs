/*
 * Lets callers test one market name against the main markets, or list all of them.
 */
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    public interface IMainMarketDomain : IWeldalioInterface
    {
        bool IsMainMarket(string marketName);

        IEnumerable<string> MainMarkets { get; }
    }
}
