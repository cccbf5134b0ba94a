using System;

namespace Weldalio.Table
{
    /// <summary>
    /// A table's historical mode: when enabled with a date, the table sorts by the values its
    /// securities had on that day, which the snapshot source gives.
    /// </summary>
    public class HistoricalDataProvider
    {
        public bool IsEnabled { get; set; }

        public DateTime? SelectedDate { get; set; }

        /// <summary>
        /// The history snapshot source the values are asked of.
        /// </summary>
        public string SourceId { get; set; }
    }
}
