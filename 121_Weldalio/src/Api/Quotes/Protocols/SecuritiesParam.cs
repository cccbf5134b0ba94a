/*
 * Holds two mutable lists that split securities into supported and unsupported groups.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols
{
    class SecuritiesParam
    {
        public List<Security> SupportedSecurities = new List<Security>();
        public List<Security> UnSupportedSecurities = new List<Security>();
    }
}
