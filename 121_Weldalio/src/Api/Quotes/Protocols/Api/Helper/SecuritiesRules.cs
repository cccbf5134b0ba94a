/*
 * Works out a subscription change as a pair: securities wanted but not yet on the server, and
 * server securities no longer wanted. With no server list, every wanted security is added and none
 * removed; otherwise both are lazy, duplicate-free Except queries.
 */
using System.Collections;
using Weldalio.Core;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Interfaces;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper;
internal static class SecuritiesRules
{
    public static (IEnumerable<Security>, IEnumerable<Security>) GetSubscribeSecurities(IEnumerable<Security> subSecurities, IEnumerable<Security> serverSecurities)
    {
        IEnumerable<Security> allSubscriptions = null;
        IEnumerable<Security> removeSecurities = new List<Security>();
        if (serverSecurities != null)
        {
            allSubscriptions = subSecurities.Except(serverSecurities);
            removeSecurities = serverSecurities.Except(subSecurities);
        }

        if (allSubscriptions == null)
        {
            allSubscriptions = subSecurities;
        }

        return (allSubscriptions, removeSecurities);
    }
}
