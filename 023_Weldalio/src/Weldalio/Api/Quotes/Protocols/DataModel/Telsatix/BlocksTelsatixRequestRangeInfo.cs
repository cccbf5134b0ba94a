/*
 * Selects a range by block names. The type string is fixed to the name of the Blocks member, and
 * the list starts empty, so it is not null by default.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix
{
    [ProtocolJsonTelsatixReq]
    public class BlocksTelsatixRequestRangeInfo : ITelsatixRequestRangeInfo
    {
        [ProtocolNormalV4("type")]
        public string RangeType => TelsatixRangeType.Blocks.ToString();

        [ProtocolStringArray("blocks")]
        public List<string> Blocks { get; set; } = new List<string>();
    }
}
