/*
 * Splits requested securities against the server's into ones to subscribe and ones to cancel; with
 * no server list, all requested securities are added and none cancelled.
 */
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Api.Quotes.Protocols.Api.Rules
{
    internal static class SecuritiesRules
    {
        public static (IEnumerable<Core.Security> SubSecurities, IEnumerable<Core.Security> CancelSecurities) GetSubscribeSecurities(IEnumerable<Core.Security> subSecurities,
            IEnumerable<Core.Security> serverSecurities)
        {
            IEnumerable<Core.Security> addSubSecurities = null;
            IEnumerable<Core.Security> cancelSecurities = new List<Core.Security>();
            if (serverSecurities != null)
            {
                // Except yields distinct items lazily; e.g. requested {A,B} and server {B,C} give
                // add {A} and cancel {C}.
                addSubSecurities = subSecurities.Except(serverSecurities);
                cancelSecurities = serverSecurities.Except(subSecurities);
            }
            if (addSubSecurities == null)
            {
                addSubSecurities = subSecurities;
            }
            return (addSubSecurities, cancelSecurities);
        }
    }
}
