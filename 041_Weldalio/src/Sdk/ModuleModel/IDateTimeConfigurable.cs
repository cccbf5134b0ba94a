using System;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Settings for showing a history trend.
    /// </summary>
    public interface IDateTimeConfigurable
    {
        /// <summary>
        /// Write-only: the date of the history trend to show.
        /// </summary>
        DateTime history_trend_date { set; }

        /// <summary>
        /// Whether the view shows a history trend.
        /// </summary>
        bool is_history_trend { get; set; }

        /// <summary>
        /// Whether the history trend is for the latest day.
        /// </summary>
        bool is_history_lastest_day { get; set; }
    }
}
