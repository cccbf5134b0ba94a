/*
 * Hosts a plugin docking manager as a WPF page, pointing it at the "MarketCloudMapItem" template's
 * configuration under the system custom page folder.
 */
using System.Windows.Controls;
using Weldalio.Plugins;
using Weldalio.LayoutManager;
using Weldalio.DataModel.Business;

namespace Weldalio.NanoApps.LegacyPages
{
    public class MarketCloudMapPage : UserControl
    {
        private PluginDockingManager dockingManager;
        private readonly string ConfigurationPath;

        public MarketCloudMapPage()
        {
            var templateName = "MarketCloudMapItem";
            // Page-specific folder in which the template path below is resolved.
            ConfigurationPath = System.IO.Path.Combine(CustomPageManager.SystemCustomPagePath, "MarketCloudMapPage");
            dockingManager = new PluginDockingManager(templateName);
            dockingManager.SystemConfigPath = CustomPageManager.GetTemplatePath(templateName, ConfigurationPath);
            dockingManager.Init(null);
            // The initialized docking manager becomes the page's only visual content.
            Content = dockingManager;
        }
    }
}
