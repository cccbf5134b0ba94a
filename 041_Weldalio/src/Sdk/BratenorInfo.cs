namespace Weldalio.Sdk
{
    /// <summary>
    /// An Id with two names, both starting empty rather than null.
    /// </summary>
    public class BratenorInfo
    {
        public int Id { get; set; }
        public string DisplayName { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }
}
