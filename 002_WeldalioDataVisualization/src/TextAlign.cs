namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Where a formula text sits horizontally against its anchor point (stored as its number).
    /// </summary>
    public enum HorizonalTextAlign
    {
        LEFT,
        CENTER,
        RIGHT,
    }

    /// <summary>
    /// Where a formula text sits vertically against its anchor point (stored as its number).
    /// </summary>
    public enum VerticalTextAlign
    {
        TOP,
        CENTER,
        BOTTOM,
    }
}
