using System;

namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// A message one plug-in casts to others. PluginsManagerCenter sets TargetBusiness for each
    /// receiver in turn and delivers when Condition (if any) accepts.
    /// </summary>
    public class PluginMessageArgs : EventArgs
    {
        public PluginMessageArgs(IPluginBusiness sourceBusiness)
        {
            SourceBusiness = sourceBusiness;
        }

        public IPluginBusiness SourceBusiness { get; }

        public IPluginBusiness TargetBusiness { get; set; }

        public Func<PluginMessageArgs, bool> Condition { get; set; }
    }
}
