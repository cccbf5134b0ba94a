/*
 * Describes the favorites grid plugin to the plugin host (ID, default size, icon and localized
 * name) and creates an IntradeFavoriteGridMTPlugin when asked.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;

namespace Product.B2B
{
    internal class IntradeFavoriteGridMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        /// <summary>
        /// Created on first access and then reused; FriendlyName reads its text through this
        /// environment.
        /// </summary>
        public override IEnvironment Environment => this._environment = this._environment ?? new IntradeGridMTEnvironment();

        public override object DisplayIcon
        {
            get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.TradeDetail"); }
        }


        /// <summary>
        /// Same 300 by 270 default size as the position grid director.
        /// </summary>
        public override PluginSize DefaultSize => new PluginSize(300, 270);

        public override string FriendlyName => Environment["IntradeFavoriteGridMTPluginName"];

        public override string PluginID => "IntradeFavoriteGridMT";

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director) => new IntradeFavoriteGridMTPlugin(director);
    }
}
