/*
 * Selects a range by securities. The type string is fixed to the name of the Codes member, while
 * Codes has no default and stays null until assigned.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix
{
    [ProtocolJsonTelsatixReq]
    public class CodesTelsatixRequestRangeInfo : ITelsatixRequestRangeInfo
    {
        [ProtocolNormalV4("type")]
        public string RangeType => TelsatixRangeType.Codes.ToString();

        [ProtocolTelsatixSecurities("codes")]
        public IEnumerable<Security> Codes { get; set; }
    }
}
