namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The kind of an imported indicator file (063's IndicatorFileInfo.Type), which decides the
    /// main-chart indicator group it is listed under: an ordinary indicator, a strategy compass
    /// (策略指南针) or a pattern compass (形态指南针), as that field's comment names them.
    /// </summary>
    public enum IndicatorType
    {
        Normal,
        Strategy,
        Pattern,
    }
}
