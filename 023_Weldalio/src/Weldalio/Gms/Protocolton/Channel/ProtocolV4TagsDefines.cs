/*
 * V4 channel tag strings as public constants; const values compile into callers, so changing a
 * value means rebuilding those callers.
 */
namespace Weldalio.Gms.Protocolton.Channel
{
    public static class ProtocolV4TagsDefines
    {
        public const string Personalize = "Personalize";
        public const string HqBase = "HqBase";
        public const string HqSubscribe = "HqSub";
        public const string HqExt = "HqExt";
        public const string StockWatch = "StockWatch";
        public const string UnifiedGateway = "unified_gateway";
    }
}
