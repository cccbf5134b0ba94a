using Weldalio.Core.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Protocols.Model
{
    /// <summary>
    /// No explicit values, so the order here fixes each member's number; V1 is 2, not 0.
    /// </summary>
    public enum ProtocolType
    {
        V2,
        V3,
        V1,
        Slot,
        V4,
        Common,
        /// <summary>The personal stock-message subscription sent on a slot session (a trace label).</summary>
        Personalmessage,
        /// <summary>The V4 quote subscription sent on a slot session (a trace label).</summary>
        SubscribeWeldalioQuoteV1,
        /// <summary>A slot request whose session keeps its own protocol.</summary>
        Default = 8,
    }
}
