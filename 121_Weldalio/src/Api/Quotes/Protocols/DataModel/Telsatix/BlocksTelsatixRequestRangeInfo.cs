/*
 * Selects a request range by block names. RangeType always returns the Blocks enum name under the
 * type key.
 */
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Weldalio.Serialization.Property;


namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;

[ProtocolJsonTelsatixReqAttribute]
public class BlocksTelsatixRequestRangeInfo : ITelsatixRequestRangeInfo
{
    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("type")]
    public string RangeType => TelsatixRangeType.Blocks.ToString();

    /// <summary>
    /// Blocks starts as an empty list, so names can be added without creating one.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolStringArrayAttribute("blocks")]
    public List<string> Blocks { get; set; }=new();
}
