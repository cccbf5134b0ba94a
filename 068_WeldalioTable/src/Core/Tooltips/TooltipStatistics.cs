namespace Weldalio.Table.Core.Tooltips
{
    /// <summary>
    /// Statistics about the tooltip service.
    /// </summary>
    public class TooltipStatistics
    {
        /// <summary>
        /// Gets or sets the number of cached tooltip entries.
        /// </summary>
        public int CachedTooltipCount { get; set; }

        /// <summary>
        /// Gets or sets the text measurement service statistics.
        /// </summary>
        public TextMeasurementStatistics TextMeasurementStats { get; set; } = null!;

        /// <summary>
        /// Gets or sets whether a tooltip is currently visible.
        /// </summary>
        public bool IsCurrentlyVisible { get; set; }

        /// <summary>
        /// Gets or sets the current cell information.
        /// </summary>
        public Weldalio.Table.Core.Common.CellInfo? CurrentCell { get; set; }
    }
}
