namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Configuration for the related-securities view.
    /// </summary>
    public interface IBelongsConfigurable
    {

        /// <summary>
        /// Whether the related securities are connected.
        /// </summary>
        bool IsConnected { get; set; }

        /// <summary>
        /// Whether the related securities are exposed in the view.
        /// </summary>
        bool IsExposed { get; set; }

        /// <summary>
        /// Name of the security whose related items are shown.
        /// </summary>
        string securityName { get; set; }
    }
}
