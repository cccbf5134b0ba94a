using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Api.Quotes.Protocols.Api.Helper
{
    internal static class SecuritiesRules
    {
        /// <summary>
        /// Get added and try re added securities.
        /// </summary>
        /// <param name="subSecurities">local sub securities.</param>
        /// <param name="serverSecurities">the server security.</param>
        /// <returns>(added Securities, try reAdded securities).</returns>
        public static (IEnumerable<Security>, IEnumerable<Security>) GetSubscribeSecurities(IEnumerable<Security>  subSecurities,IEnumerable<Security> serverSecurities)
        {
            IEnumerable<Security> added=null;
            IEnumerable<Security> tryReAdded=new List<Security>();
            // With no server list nothing is re-added and every local security counts as added.
            if (serverSecurities != null)
            {
                added = subSecurities.Except(serverSecurities);
                tryReAdded = serverSecurities.Except(subSecurities);

            }

            if (added == null)
            {
                added = subSecurities;
            }
            return (added, tryReAdded);
        }

    }
}
