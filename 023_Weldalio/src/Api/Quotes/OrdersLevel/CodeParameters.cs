/*
 * Carries a list of securities that the attribute ties to the "code_list" key.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization.Property;

namespace Api.Quotes.OrdersLevel
{
    internal class CodeParameters : ICodeParameters
    {
        [ProtocolCodeListV4("code_list")]
        public IReadOnlyCollection<Security> Securities { get; set; }
    }
}
