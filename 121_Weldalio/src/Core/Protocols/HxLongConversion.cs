namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// How a packed wire long of a reply reads: a push reply and a normal reply mark a value
    /// without a number differently (the marks are in <see cref="DoubleExtension"/>).
    /// </summary>
    public enum HxLongConversion
    {
        AsResponse,
        AsPush,
    }

    public static class HxLongConversionExtension
    {
        /// <summary>
        /// Whether a raw wire long is a mark rather than a number, and what it reads as: in a push,
        /// a bad value reads as NaN and a value that did not update as double.MinValue; in a
        /// normal reply either bad mark reads as NaN.
        /// </summary>
        public static bool TryGetMark(this HxLongConversion conversion, uint raw, out double mark)
        {
            mark = 0;
            if (conversion == HxLongConversion.AsPush)
            {
                if (raw == DoubleExtension.HxLongPushBad)
                {
                    mark = double.NaN;
                    return true;
                }
                if (raw == DoubleExtension.HxLongPushNoUpdate)
                {
                    mark = double.MinValue;
                    return true;
                }
            }
            else if (raw == DoubleExtension.HxLongBadResponse1 || raw == DoubleExtension.HxLongBadResponse2)
            {
                mark = double.NaN;
                return true;
            }
            return false;
        }
    }
}
