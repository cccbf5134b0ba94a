namespace Weldalio.Plugins
{
    /// <summary>
    /// The scale of a gradient colour palette: percentages or amounts in millions.
    /// </summary>
    public enum GradientColorType
    {
        Percentage,
        Million
    }
}
