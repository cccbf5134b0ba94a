namespace Weldalio.Sdk
{
    /// <summary>
    /// 系列标记
    /// </summary>
    public enum SeriesMark
    {
        /// <summary>
        /// Whether a series is marked as rising, falling or fixed.
        /// </summary>
        None, Rise, Fall, Fixed,
        // The names the title bars and packs test a mark by.
        up = Rise, down = Fall, rise = Rise, fall = Fall, flat = Fixed, noset = None
    }
}
