namespace Weldalio.Widgets
{
    /// <summary>
    /// The auction-area drawing types (auction_series.type) that the panes name (VolumeRatioPack
    /// sets it): auction_series draws price lines for 0, columns for 1 and only the area's frame
    /// for any other value; the volume-ratio pane draws the frame, as the other indicator panes' 2.
    /// </summary>
    public static class JHType
    {
        public const int VolRatio = 2;
    }
}
