namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// What changed on an indicator in the indicator tree: its name, or whether it plots on the
    /// main or a deputy chart.
    /// </summary>
    public enum PropertyChangeType
    {
        NameChanged,
        MainVicePlotPosition
    }
}
