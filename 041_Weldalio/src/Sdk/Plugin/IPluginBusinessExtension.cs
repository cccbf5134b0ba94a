/*
 * Adds extension methods to IPluginBusiness. Two of them cast the plugin with "as", so they return
 * null rather than throwing when it is not a UIElement or Widget. The others set the plugin's
 * guid, or pass a chart bar type to it before returning it as a Widget.
 */
using System.Windows;

using Weldalio.Plugin.Interface;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Sdk.Plugin
{
    public static class IPluginBusinessExtension
    {
        public static UIElement AsUIElement(this IPluginBusiness pluginBusines)
        {
            return pluginBusines as UIElement;
        }

        public static Widget AsWidget(this IPluginBusiness pluginBusines)
        {
            return pluginBusines as Widget;
        }

        public static void SetPluginGuid(this IPluginBusiness pluginBusines,string guid)
        {
             // The value is assigned as given, so a null guid is stored unchanged, and calling
             // this on a null plugin throws NullReferenceException.
             pluginBusines.PluginGuid = guid;
        }

        /// <summary>
        /// Only plugins that implement IChangeTrendCanldeSettable receive the bar type; others are
        /// returned untouched. The result is null whenever the plugin is not also a Widget, even if
        /// the value was set.
        /// </summary>
        public static Widget SetMiniChartGroupMTPluginChartGroupBarTypes(this IPluginBusiness pluginBusines, ChartGroupBarTypes chartGroupBarTypes)
        {
            if (pluginBusines is IChangeTrendCanldeSettable changeTrendCanldeSettable)
            {
                changeTrendCanldeSettable.CurrentChartTypes = chartGroupBarTypes;
            }

            return pluginBusines.AsWidget();
        }
    }
}
