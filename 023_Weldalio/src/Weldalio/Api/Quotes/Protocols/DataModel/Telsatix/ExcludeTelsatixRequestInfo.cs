/*
 * Describes what a request leaves out, combining securities, market names and block names in one
 * object. Unlike the include range types, its type string is settable, and Markets and Blocks are
 * getter-only lists created empty, so callers add to them instead of replacing them.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix
{
    [ProtocolJsonTelsatixReq]
    public class ExcludeTelsatixRequestInfo : ITelsatixRequestRangeInfo
    {
        [ProtocolNormalV4("type")]
        public string RangeType { get; set; }

        [ProtocolTelsatixSecurities("codes")]
        public IEnumerable<Security> Codes { get; set; }

        [ProtocolStringArray("markets")]
        public List<string> Markets { get; } = new List<string>();

        [ProtocolStringArray("blocks")]
        public List<string> Blocks { get; } = new List<string>();
    }
}
