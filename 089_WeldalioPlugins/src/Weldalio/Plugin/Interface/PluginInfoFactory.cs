using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// A registered plug-in kind, as the plug-in library lists it.
    /// </summary>
    public interface IPluginInfo
    {
        PluginDirectorBase Director { get; }
    }

    internal class PluginInfo : IPluginInfo
    {
        public PluginInfo(PluginDirectorBase director)
        {
            Director = director;
        }

        public PluginDirectorBase Director { get; }
    }

    /// <summary>
    /// The registry of plug-in directors by plug-in id. The program registers the directors it
    /// finds at start; pages and the plug-in library then create plug-ins by id. Each created
    /// plug-in joins PluginsManagerCenter, so it takes part in message casting.
    /// </summary>
    public static class PluginInfoFactory
    {
        private static readonly object SyncRoot = new object();
        private static readonly Dictionary<string, IPluginInfo> Plugins = new Dictionary<string, IPluginInfo>();

        /// <summary>
        /// Registers the directors; a later director with an id already registered replaces the
        /// earlier one.
        /// </summary>
        public static void RegistPluguin(IEnumerable<PluginDirectorBase> directors)
        {
            if (directors == null)
            {
                return;
            }
            lock (SyncRoot)
            {
                foreach (var director in directors.Where(d => d != null && !string.IsNullOrEmpty(d.PluginID)))
                {
                    Plugins[director.PluginID] = new PluginInfo(director);
                }
            }
        }

        /// <summary>
        /// The registered plug-in of this id, or null.
        /// </summary>
        public static IPluginInfo GetPlugin(string pluginID)
        {
            if (string.IsNullOrEmpty(pluginID))
            {
                return null;
            }
            lock (SyncRoot)
            {
                return Plugins.TryGetValue(pluginID, out var info) ? info : null;
            }
        }

        /// <summary>
        /// A new instance sharing the plug-in's global settings; null for an unknown id.
        /// </summary>
        public static IPluginBusiness CreatePlugin(string pluginID)
        {
            var director = GetPlugin(pluginID)?.Director;
            return Join(director?.CreatePlugin(director));
        }

        /// <summary>
        /// A new instance with its own settings under the guid (the global ones when the guid is
        /// empty); null for an unknown id.
        /// </summary>
        public static IPluginBusiness CreatePlugin(string pluginID, string pluginGuid)
        {
            var director = GetPlugin(pluginID)?.Director;
            return Join(director?.CreatePlugin(director, pluginGuid));
        }

        private static IPluginBusiness Join(IPluginBusiness business)
        {
            PluginsManagerCenter.AddIPluginBusiness(business);
            return business;
        }
    }
}
