/*
 * Records which plugin was used and at what time.
 */
using System;

namespace Weldalio.NanoApps.LegacyPages
{
    public class PluginUsage
    {
        public string PluginId { get; set; }
        public DateTime UseTime { get; set; }
    }
}
