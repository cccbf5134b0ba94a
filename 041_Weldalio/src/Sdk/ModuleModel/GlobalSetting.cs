namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Process-wide settings; the string and config defaults keep both non-null when a property is
    /// left unset.
    /// </summary>
    internal class GlobalSetting
    {
        public string PipeName { get; set; } = "";

        public bool IsEnableAutomationPeer { get; set; }

        public bool DisableDnsCRCCheck { get; set; }

        /// <summary>
        /// Initialised so callers can read Port and Enabled without a null check.
        /// </summary>
        public McpServerConfig McpServer { get; set; } = new McpServerConfig();
    }

    /// <summary>
    /// MCP (Model Context Protocol) local server configuration.
    /// </summary>
    public class McpServerConfig
    {
        /// <summary>
        /// Whether the server should be started.
        /// Disabled by default.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Port the server listens on. Default: 8080.
        /// </summary>
        public int Port { get; set; } = 8080;
    }
}
