/*
 * Selects a request range by market names; RangeType is always the Markets enum name.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;

[ProtocolJsonTelsatixReqAttribute]
public class MarketsTelsatixRequestRangeInfo : ITelsatixRequestRangeInfo
{
    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("type")]
    public string RangeType => TelsatixRangeType.Markets.ToString();

    /// <summary>
    /// Markets starts as an empty list, so names can be added directly.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolStringArrayAttribute("markets")]
    public List<string> Markets { get; set; }=new();
}
