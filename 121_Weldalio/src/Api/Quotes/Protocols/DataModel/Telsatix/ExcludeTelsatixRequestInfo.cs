/*
 * Describes a range to exclude, which can combine securities, markets and blocks.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;

[ProtocolJsonTelsatixReqAttribute]
public class ExcludeTelsatixRequestInfo : ITelsatixRequestRangeInfo
{
    /// <summary>
    /// Unlike in the include range types, RangeType is settable, so the caller must choose it.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("type")]
    public string RangeType { get; set; }

    [Weldalio.Serialization.Property.ProtocolTelsatixSecuritiesAttribute("codes")]
    public IEnumerable<Security> Codes { get; set; }

    /// <summary>
    /// Markets and Blocks are get-only and start empty, so they are filled in place.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolStringArrayAttribute("markets")]
    public List<string> Markets { get; } = new();

    [Weldalio.Serialization.Property.ProtocolStringArrayAttribute("blocks")]
    public List<string> Blocks { get; } = new();
}
