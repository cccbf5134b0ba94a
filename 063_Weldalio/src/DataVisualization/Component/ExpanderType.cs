namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Kind of an indicator list in the indicator manager and the formula editor: a plain list, a
    /// list whose items go when deleted, or the user's own (DIY) indicators.
    /// </summary>
    public enum ExpanderType
    {
        normal,
        remove_after_delete,
        diy_type
    }
}
