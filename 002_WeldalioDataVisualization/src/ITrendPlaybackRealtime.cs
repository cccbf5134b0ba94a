using System;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// A trend pane that follows the intraday playback: while IsTrendPlayback is set it shows the
    /// day of PlaybackCurTime instead of the latest one (TrendYesterdayVolumeHandler).
    /// </summary>
    public interface ITrendPlaybackRealtime
    {
        bool IsTrendPlayback { get; set; }

        DateTime PlaybackCurTime { get; set; }
    }
}
