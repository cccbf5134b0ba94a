namespace Weldalio.Sdk.Models
{
    /// <summary>
    /// Published on the event aggregator after the grid-line settings
    /// (SystemConfig.ListOperation.DataGridLineSetting) change, so that the grids draw their lines
    /// again; the settings themselves are read from SystemConfig.
    /// </summary>
    public class DataGridPlotEvent
    {
    }
}
