namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A chart group or page that acts on a futures trading shortcut handed on by the main chart
    /// group.
    /// </summary>
    public interface IChartGroupShortCut
    {
        void ShortCutNotify(QuamevikShortCutType shortCut, object paramter = null);
    }
}
