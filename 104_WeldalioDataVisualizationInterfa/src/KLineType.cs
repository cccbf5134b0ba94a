namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// How the candles of a K-line chart are drawn.
    /// </summary>
    public enum KLineType
    {
        NormalKLine,
        AverageKLine,
        SolidKLine,
        AmericanLine,
        BaseLineMap,
        LinearMap,
        AreaMap,
        Daily,
        // The tower (宝塔线) style 016's chart settings panel names.
        Tower,
    }
}
