namespace Weldalio.DataVisualization
{
    /// <summary>
    /// A mini chart whose trend indicators the intraday playback adds and removes
    /// (MiniChartGroup).
    /// </summary>
    public interface ITrendPlaybackIndicator
    {
        void AddMiniTrendIndicator(string PackKey, string PackName, bool isMain);

        void RemoveMiniTrendIndicator(string PackKey, string PackName, bool isMain);
    }
}
