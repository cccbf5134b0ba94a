/*
 * Describes the position grid plugin to the plugin host (ID, icon, a 300 by 270 default size and
 * localized name) and creates an IntradePositionGridMTPlugin for it.
 */
namespace Product.B2B
{
    using Weldalio.Plugin.Interface;
    using Weldalio.Plugins;
    using Weldalio.UI.Controls;


    internal class IntradePositionGridMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        /// <summary>
        /// Created lazily and cached. It uses the same IntradeGridMTEnvironment type as the
        /// favorites director.
        /// </summary>
        public override IEnvironment Environment => this._environment = this._environment ?? new IntradeGridMTEnvironment();

        public override object DisplayIcon
        {
            get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.IntradePositionGridMT"); }
        }

        public override PluginSize DefaultSize => new PluginSize(300, 270);

        public override string FriendlyName => Environment["IntradePositionGridMTPluginName"];

        public override string PluginID => "IntradePositionGridMT";

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director) => new IntradePositionGridMTPlugin(director);
    }
}
