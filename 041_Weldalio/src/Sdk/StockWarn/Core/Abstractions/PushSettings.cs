/*
 * Pairs a delivery channel with a push frequency held as a plain int.
 */
namespace Weldalio.Sdk.StockWarn.Core.Abstractions
{
    public sealed class PushSettings
    {
        public WarnPushSetting Channel { get; set; }
        public int Frequency { get; set; }
    }
}
