/*
 * Hosts a docking manager keyed by the class name, whose system configuration comes from the
 * template for that key under the "HKHomePage" folder of the system custom pages path. Both
 * initialization and default reloading fall back to an empty panel, so the page shows only what a
 * template provides.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.DataVisualization.Interface;
using Weldalio.LayoutManager.Layout;

namespace Weldalio.NanoApps.LegacyPages
{
    public class HkHomePage : UserControl
    {
        private PluginDockingManager dockingManager;
        private readonly string ConfigurationPath;

        public HkHomePage()
        {
            var moduleGroupKey = nameof(HkHomePage);
            // This folder is passed to GetTemplatePath together with the key to resolve the
            // template location.
            ConfigurationPath = System.IO.Path.Combine(CustomPageManager.SystemCustomPagePath, @"HKHomePage");
            dockingManager = new(moduleGroupKey);
            dockingManager.SystemConfigPath = CustomPageManager.GetTemplatePath(moduleGroupKey, ConfigurationPath);
            dockingManager.Init(EmptyLayout, null);
            Content = dockingManager;
        }

        /// <summary>The page's layout is its template alone: without one the page is empty.</summary>
        private static LayoutPanel EmptyLayout()
        {
            return new LayoutPanel();
        }

        public void CloseAllElement()
        {
            dockingManager.CloseAllElement();
        }

        public void LoadDefault()
        {
            // Reloading the default layout uses the same empty fallback as initialization.
            dockingManager.LoadeDefaultLayouter(EmptyLayout);
        }
    }
}
