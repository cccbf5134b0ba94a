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
}
