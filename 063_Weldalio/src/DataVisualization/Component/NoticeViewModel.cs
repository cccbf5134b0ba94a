namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// One notice function of a formula as the editor's notice list shows it: its place in the list, its
    /// id, name and formula, and the (1-based) line of the script that calls it.
    /// </summary>
    public class NoticeViewModel
    {
        public int Index { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Formula { get; set; }

        public int LineNumber { get; set; }
    }
}
