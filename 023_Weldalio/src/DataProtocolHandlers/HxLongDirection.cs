using Weldalio.Core.Protocols;
using Weldalio.New.Internals;

namespace DataProtocolHandlers
{
    /// <summary>
    /// An HxLong read in the direction of its reply: Ascending is a push, Descending a response
    /// (the marks of <see cref="HxLong.ToDouble(HxLongConversion)"/>).
    /// </summary>
    internal static class HxLongDirection
    {
        internal static double Apply(this HxLong value, Direction direction) =>
            value.ToDouble(direction == Direction.Ascending ? HxLongConversion.AsPush : HxLongConversion.AsResponse);
    }
}
