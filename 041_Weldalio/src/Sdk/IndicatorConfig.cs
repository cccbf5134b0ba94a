using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The indicator registry, one per program. Only the member that built files read stands here:
    /// IndicatorKeyToPackName, each indicator key with the name of the pack that shows it (empty
    /// until the registry is filled).
    /// </summary>
    public sealed class IndicatorConfig
    {
        public static IndicatorConfig Instance { get; } = new IndicatorConfig();

        private IndicatorConfig()
        {
        }

        public Dictionary<string, string> IndicatorKeyToPackName { get; } = new Dictionary<string, string>();
    }
}
