namespace Weldalio.LayoutManager
{
    /// <summary>
    /// Resource keys of the fonts of the docking views (sizes, weight, family).
    /// </summary>
    public class DockingFontKeys
    {
        public string Smaller { get; set; }

        public string Small { get; set; }

        public string Normal { get; set; }

        public string FontWeight { get; set; }

        public string FontFamily { get; set; }
    }
}
