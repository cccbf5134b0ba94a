namespace Weldalio.Screenshot.ViewModels
{
    /// <summary>
    /// How a screenshot is taken: only cut out, or cut out and drawn on.
    /// </summary>
    public enum ShootMode
    {
        MouseOneKey,
        CuttingAndDrawing,
    }

    /// <summary>
    /// Where the tool bar is anchored on the cut-out area.
    /// </summary>
    public enum AnchorPosition
    {
        TopLeft,
        TopMid,
    }

    /// <summary>
    /// The settings of the next screenshot, and how many figures were drawn on the last one.
    /// </summary>
    public class ScreenshotConfigModel
    {
        public ShootMode ShootMode { get; set; } = ShootMode.MouseOneKey;

        public long MaxFigureCount { get; set; } = long.MaxValue;

        public AnchorPosition AnchorPos { get; set; } = AnchorPosition.TopMid;

        public bool IsFixed { get; set; }

        public int FigureCount { get; set; }
    }
}
