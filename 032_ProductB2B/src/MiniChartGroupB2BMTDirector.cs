/*
 * Describes the B2B mini chart group plugin (ID, name from MiniChartGroupMTEnvironment, icon and a
 * 400 by 229 default size) and creates MiniChartGroupB2BMTPlugin instances.
 */
namespace Product.B2B
{
    using Weldalio.Plugins;
    using Weldalio.Plugin.Interface;
    using Weldalio.UI.Controls;

    internal class MiniChartGroupB2BMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        /// <summary>
        /// Created on first access and cached in _environment.
        /// </summary>
        public override IEnvironment Environment => this._environment = this._environment ?? new MiniChartGroupMTEnvironment();

        public override string PluginID => "MiniChartGroupMT";

        public override string FriendlyName => Environment["PluginName"];

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.FenXiTuModule");

        public override PluginSize DefaultSize => new PluginSize(400, 229);

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director) => new MiniChartGroupB2BMTPlugin(director);
    }
}
