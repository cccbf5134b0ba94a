/*
 * Creates floating plugin widgets from keys resolved by PluginInfoFactory.
 */
using Weldalio.Context;
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.Context
{
    internal class PluginCommand : Singleton<PluginCommand>, IPluginCommand
    {
        public void CreatePlugin(string pluginKey)
        {
            var plugin = PluginInfoFactory.GetPlugin(pluginKey);
            PluginHelps.CreateFloatCustomWidget(plugin, true);
        }

        public void CreateStockSelectorPlugin(string query)
        {
            var customWidget = PluginHelps.CreateFloatCustomWidget(PluginInfoFactory.GetPlugin("AIGCStockSelectorMT"), true);

            StockSelectorMTPlugin stockSelectorMTPlugin;
            // The widget is created even when query is empty. The query text is applied only when
            // it is non-empty and the created widget is a StockSelectorMTPlugin; otherwise the
            // method returns quietly.
            if (string.IsNullOrEmpty(query) || (stockSelectorMTPlugin =  customWidget as StockSelectorMTPlugin) == null)
                return;
            stockSelectorMTPlugin.QueryText = query;
        }
    }
}
