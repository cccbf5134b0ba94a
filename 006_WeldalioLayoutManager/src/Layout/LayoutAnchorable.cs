namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// A content that stands in a pane as a tab and can float out. AutoHideMinWidth and
    /// AutoHideMinHeight are the smallest size of its floating window.
    /// </summary>
    public class LayoutAnchorable : LayoutContent
    {
        public double AutoHideMinWidth { get; set; }

        public double AutoHideMinHeight { get; set; }
    }
}
