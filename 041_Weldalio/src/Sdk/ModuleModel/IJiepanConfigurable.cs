namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Title, text and link for a Jiepan entry.
    /// </summary>
    public interface IJiepanConfigurable
    {
        /// <summary>
        /// The title shown for the entry.
        /// </summary>
        string title { get; set; }

        /// <summary>
        /// The text shown for the entry.
        /// </summary>
        string text_info { get; set; }

        /// <summary>
        /// The link opened for the entry.
        /// </summary>
        string url { get; set; }
    }
}
