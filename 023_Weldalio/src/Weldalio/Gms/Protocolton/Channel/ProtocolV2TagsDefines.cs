/*
 * Holds the tag string kept as MainHq for the V2 protocol.
 */
namespace Weldalio.Gms.Protocolton.Channel
{
    public static class ProtocolV2TagsDefines
    {
        public static readonly string MainHq = "GmsProtocolV2";
    }
}
