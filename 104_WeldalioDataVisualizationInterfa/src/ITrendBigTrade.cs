namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The intraday big-trade function (the super-trade chart's buy/sell helper) whose running
    /// animation a click on the chart stops.
    /// </summary>
    public interface ITrendBigTrade
    {
        void ClearAnimationMouseDown();
    }
}
