using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The US pre-market and after-hours trend pane of <see cref="USABeforeAndAfterChartGroup"/>:
    /// the intraday pane (<see cref="TrendPack"/>, whose data handler the volume
    /// pane shares) under the name of 108's older pre/after-hours pack, holding the session that the
    /// group sets (<see cref="IUSATradingStateSettable"/>; the group restarts the feed on a change).
    /// </summary>
    public class USABeforeAndAfterPack : TrendPack, IUSATradingStateSettable
    {
        public USABeforeAndAfterPack(string key) : base(key)
        {
        }

        public override string PackName
        {
            get => "美股盘前后分时图";
            protected set { }
        }

        public USATradingState UsaTradingState { get; set; } = USATradingState.PRE_AFTER_TRADING;
    }
}
