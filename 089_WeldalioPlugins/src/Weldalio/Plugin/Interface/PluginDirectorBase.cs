namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// Describes one kind of plug-in and creates its instances. The program finds the directors
    /// when it starts (PluginHelps.RegistPluguins) and registers them with PluginInfoFactory.
    /// </summary>
    public abstract class PluginDirectorBase : IPluginDirectorCommon
    {
        public abstract string PluginID { get; }

        public abstract string FriendlyName { get; }

        public abstract IEnvironment Environment { get; }

        public abstract object DisplayIcon { get; }

        public abstract PluginSize DefaultSize { get; }

        public abstract string CopyrightText { get; }

        /// <summary>
        /// Creates an instance that shares the plug-in's global settings.
        /// </summary>
        public abstract IPluginBusiness CreatePlugin(PluginDirectorBase director);

        /// <summary>
        /// Creates an instance with its own settings, kept under its guid. Directors whose
        /// plug-ins take the guid in their constructor override this.
        /// </summary>
        public virtual IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            var plugin = CreatePlugin(director);
            if (plugin != null && !string.IsNullOrEmpty(pluginGuid))
            {
                plugin.PluginGuid = pluginGuid;
            }
            return plugin;
        }
    }
}
