/*
 * Selects a request range by explicit securities, with RangeType fixed to the Codes enum name.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;

[ProtocolJsonTelsatixReqAttribute]
public class CodesTelsatixRequestRangeInfo : ITelsatixRequestRangeInfo
{
    /// <summary>
    /// Codes has no initializer, so it stays null until assigned.
    /// </summary>
    [Weldalio.Serialization.Property.ProtocolTelsatixSecuritiesAttribute("codes")]
    public IEnumerable<Security> Codes { get; set; }

    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("type")]
    public string RangeType => TelsatixRangeType.Codes.ToString();
}
