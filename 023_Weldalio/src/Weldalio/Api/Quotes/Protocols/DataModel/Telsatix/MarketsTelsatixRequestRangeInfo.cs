/*
 * Selects a range by market names. The type string is fixed to the name of the Markets member, and
 * the list starts empty and can be filled in place or replaced through its setter.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix
{
    [ProtocolJsonTelsatixReq]
    public class MarketsTelsatixRequestRangeInfo : ITelsatixRequestRangeInfo
    {
        [ProtocolNormalV4("type")]
        public string RangeType => TelsatixRangeType.Markets.ToString();

        [ProtocolStringArray("markets")]
        public List<string> Markets { get; set; } = new List<string>();
    }
}
