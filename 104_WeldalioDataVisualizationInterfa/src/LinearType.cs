namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// How a linear map (line K-line) is drawn.
    /// </summary>
    public enum LinearType
    {
        Normal,
        Marked,
        Trapezoid,
    }
}
