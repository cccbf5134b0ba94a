using System;

namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// What a plug-in casts to its group. A plug-in that casts securities names its dock header
    /// itself.
    /// </summary>
    [Flags]
    public enum PluginCastCapabilitys
    {
        None = 0,
        CastPluginSettings = 1,
        CastSecurity = 2,
    }
}
