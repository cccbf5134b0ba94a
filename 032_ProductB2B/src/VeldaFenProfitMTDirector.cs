using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    /// <summary>
    /// Director of the trade profit panel (交易收益: the holdings' and today's profit and loss of the signed-in
    /// account), which the B2B right side bar and the trading tools box name <c>VeldaFenProfitMT</c>.
    /// </summary>
    internal class VeldaFenProfitMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        public override IEnvironment Environment => this._environment = this._environment ?? new VeldaFenProfitMTEnvironment();

        public override string PluginID => "VeldaFenProfitMT";

        public override string FriendlyName => Environment[VeldaFenProfitMTEnvironment.PluginName];

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.VeldaFenProfitMT");

        /// <summary>The trade grids' width; the height of the side bar's profit pane.</summary>
        public override PluginSize DefaultSize => new PluginSize(300, 105);

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director) => new VeldaFenProfitMTPlugin(director);
    }
}
