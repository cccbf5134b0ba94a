/*
 * Subclasses the mini chart group plugin to use the B2B chart view.
 */
namespace Product.B2B
{
    using Weldalio.Plugin.Interface;
    using Weldalio.Plugins;

    internal class MiniChartGroupB2BMTPlugin : MiniChartGroupMTPlugin
    {
        public MiniChartGroupB2BMTPlugin(PluginDirectorBase director) : base(director, "")
        {
        }

        /// <summary>
        /// The title bar gets its menu and title before it is passed to the new view, which then
        /// becomes the plugin's child.
        /// </summary>
        public override void InitLayout()
        {
            MTPluginTitleBar.SetContextMenu(MTPluginContextMenu);
            MTPluginTitleBar.SetTitle(Director.FriendlyName);

            MiniChart = new MiniChartGroupViewB2B(MTPluginTitleBar);
            Child = MiniChart;
        }
    }
}
