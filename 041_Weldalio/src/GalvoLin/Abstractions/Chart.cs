using System.Windows.Controls;

namespace GalvoLin.Abstractions
{
    /// <summary>
    /// A chart control: its components, and the data feed its owner starts and stops.
    /// </summary>
    public abstract class Chart : UserControl
    {
        public abstract IChartComponentizable Components { get; }

        /// <summary>
        /// Whether the chart belongs to a logic-sealed group (its security set by the group).
        /// </summary>
        public abstract bool isLogicSealMember { get; set; }

        public abstract void StartDataFeed();

        public abstract void StopDataFeed();

        /// <summary>
        /// Told when a market's state changes (a market opens, the day turns).
        /// </summary>
        public abstract void MarketChanged(string market);
    }
}
