/*
 * Reuses CodeParameters unchanged, tagged as a V4 request named "code_status".
 */
using Api.Quotes.OrdersLevel;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace CodeStatus
{
    [Protocol("V4")]
    [ProtocolJsonGMSReq("code_status")]
    internal class TickCodeInfoParameters : CodeParameters { }
}
