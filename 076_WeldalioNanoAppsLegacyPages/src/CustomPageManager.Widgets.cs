using Weldalio.Core;

namespace Weldalio.NanoApps.LegacyPages
{
    public partial class CustomPageManager
    {
        /// <summary>
        /// A widget of the page by its key, made by its plug-in: an old widget key names the plug-in
        /// it became, another key is the plug-in's id less its "MT".
        /// </summary>
        public System.Windows.UIElement CreateCustomWidget(string key, Weldalio.LayoutManager.Layout.LayoutContent layoutContent, Security targetSecurity)
        {
            return Weldalio.Plugins.PluginHelps.CreateCustomWidget(WidgetKeyToPluginID(key), layoutContent, targetSecurity);
        }
    }
}
