namespace Weldalio.LayoutManager
{
    /// <summary>
    /// Resource keys of the brushes of the docking views: texts, backgrounds, highlights, lines,
    /// the dock board shown while dragging and the cost bar of a page.
    /// </summary>
    public class DockingBrushKeys
    {
        public string Foreground1 { get; set; }
        public string Foreground2 { get; set; }

        public string Background1 { get; set; }
        public string Background2 { get; set; }
        public string Background3 { get; set; }

        public string HighLight1 { get; set; }
        public string HighLight2 { get; set; }
        public string HighLight3 { get; set; }
        public string HighLight4 { get; set; }

        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Line3 { get; set; }

        public string DockBoardBackground { get; set; }
        public string DockBoardDividingLine { get; set; }
        public string DockBoardCenterCircle { get; set; }
        public string DockBoardArrow { get; set; }
        public string DockBoardArrowHighLight { get; set; }
        public string DockBoardDropTargetHighLightFrom { get; set; }
        public string DockBoardDropTargetHighLightTo { get; set; }

        public string MiddleLine { get; set; }

        public string ProgressUsed { get; set; }
        public string ProgressAddingUsed { get; set; }
        public string ProgressUnUsed { get; set; }
        public string ProgressOverLimit { get; set; }
        public string ProgressText { get; set; }
    }
}
