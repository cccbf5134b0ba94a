/*
 * Creates per-security instances of a plugin through the ComponentLibraryMT plugin and keeps weak
 * references to the live ones for each plugin id, so a second request for the same id and security
 * is ignored. CreateCustomPlugin first looks up or creates the id's list in the static dictionary.
 * It returns early on a null or bad security or a live duplicate. Otherwise it builds the
 * instance, gives it the security when it accepts one, records it and, for WPF elements, parents
 * its window to the main window.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Plugins
{
    public sealed class ComponentLibraryServer : IPluginService
    {
        /// <summary>
        /// Static, so it is shared across server instances; weak references keep this map from
        /// holding closed plugin instances alive.
        /// </summary>
        public static readonly ConcurrentDictionary<string, List<WeakReference<IPluginBusiness>>> floatPlugins = new();

        public ComponentLibraryMTPlugin Plugin { get; private set; }

        public ComponentLibraryServer()
        {
            Plugin = PluginInfoFactory.CreatePlugin("ComponentLibraryMT") as ComponentLibraryMTPlugin;
        }

        public void CreateCustomPlugin(string pluginId, object security)
        {
            Security hkSecurity = security as Security;

            // The list is stored before the security check, so even a rejected call leaves an
            // empty list for the id.
            if (!floatPlugins.TryGetValue(pluginId, out List<WeakReference<IPluginBusiness>> Business))
            {
                Business = new List<WeakReference<IPluginBusiness>>();
                floatPlugins[pluginId] = Business;
            }

            if (Security.IsNullOrBad(hkSecurity) || HasExisfloatPluginWithSecurity(Business, hkSecurity))
                return;

            IPluginInfo floatPluginInfo = PluginInfoFactory.GetPlugin(pluginId);
            var floatPlugin = Plugin.CreateCustomPlugin(floatPluginInfo);

            var floatSecuritySettable = floatPlugin as Weldalio.Sdk.ModuleModel.ISecuritySettable;

            if (floatSecuritySettable != null)
                floatSecuritySettable.Security = hkSecurity;

            if (floatPlugin != null)
            {
                Business.Add(new WeakReference<IPluginBusiness>(floatPlugin));

                if (floatPlugin is FrameworkElement frameworkElement)
                {
                    var window = Window.GetWindow(frameworkElement);
                    if (window != null)
                    {
                        window.Owner = Application.Current.MainWindow;
                    }

                    // Unloading the element removes its own entry together with any references
                    // whose targets were already collected.
                    frameworkElement.Unloaded += (s, e) => Business.RemoveAll(wr => !wr.TryGetTarget(out IPluginBusiness p) || p == floatPlugin);
                }
            }
        }

        private bool HasExisfloatPluginWithSecurity(List<WeakReference<IPluginBusiness>> plugins, Security security)
        {
            plugins.RemoveAll(wr => !wr.TryGetTarget(out IPluginBusiness p));
            return plugins.Any(wr =>
            {
                if (!wr.TryGetTarget(out IPluginBusiness p))
                    return false;

                Security s = (p as Weldalio.Sdk.ModuleModel.ISecuritySettable)?.Security;
                return s == security;
            });
        }
    }
}
