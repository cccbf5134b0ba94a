namespace Weldalio.Sdk
{
    /// <summary>
    /// How the K-line chart moves when dragged: the chart settings (KLineMode 0 or 1) right-align
    /// the newest bar, any other mode drags continuously. The settings panel and the config loader
    /// name the same two modes differently (RightAlign/Continuous, Origin/Magnify), under the same
    /// KLineMode test, so each pair is one value.
    /// </summary>
    public enum CandleDragMode
    {
        RightAlign,
        Continuous,
        Origin = RightAlign,
        Magnify = Continuous,
    }
}
