namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// Selects the upper or lower bound line of the price cage.
    /// </summary>
    public enum PriceCagePenType
    {
        /// <summary>
        /// The two values name the upper and lower pens.
        /// </summary>
        UpperPen = 0,
        LowerPen = 1
    }
}
