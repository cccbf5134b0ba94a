/*
 * Adds nothing to CodeStatusParameter except the V4 protocol attributes that name the request
 * code_status.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Request.CodeStatus;

[Weldalio.Serialization.ProtocolAttribute("V4")]
[ProtocolJsonGMSReqAttribute("code_status")]
internal class CodeStatusParameterV4 : CodeStatusParameter
{
}
