namespace Weldalio.Widgets
{
    /// <summary>
    /// Whether the trend playback's timer runs (TrendPlaybackProgressBar).
    /// </summary>
    public enum TrendPlayStatus
    {
        Stop = 0,
        Play = 1,
    }

    /// <summary>
    /// Where the play date's trend details stand: not asked yet, asked to show (NomalRequest) or
    /// to play as soon as they come (PlayRequest), all come, or none for that date.
    /// </summary>
    public enum TrendDataReplyStatus
    {
        NoRequest = 0,
        NomalRequest = 1,
        PlayRequest = 2,
        AllReady = 3,
        NoResult = 4,
    }

    /// <summary>
    /// The progress bar asks its widget for the play date's trend details, with the state the bar
    /// takes while they come.
    /// </summary>
    public delegate void RequestTrendDetailsData(TrendDataReplyStatus status);
}
