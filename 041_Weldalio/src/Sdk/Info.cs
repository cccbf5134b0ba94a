namespace Weldalio.Sdk
{
    /// <summary>
    /// A navigation page of the analytics path: an Id with two names, both starting empty rather
    /// than null, and whether the page ends the path.
    /// </summary>
    public class Info
    {
        public bool IsEndNodePage { get; set; }
        public int Id { get; set; }
        public string DisplayName { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }
}
