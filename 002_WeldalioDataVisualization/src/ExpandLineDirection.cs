namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Which end of a formula's line is extended to the plot area's edge: a series' Expand value
    /// (FormulaVisualFactory's comment: 1 the left, 2 the right; 3 extends both).
    /// </summary>
    public enum ExpandLineDirection
    {
        LEFT_DIRECTION = 1,
        RIGHT_DIRECTION = 2,
    }
}
