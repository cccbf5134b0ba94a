using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    /// <summary>
    /// Director of the trade board (the first pane of the B2B right side bar, <c>VeldaFenBoardMT</c>), which tells the
    /// signed-in account's new issues of the day and opens their subscription.
    /// </summary>
    internal class VeldaFenBoardMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        public override IEnvironment Environment => this._environment = this._environment ?? new VeldaFenBoardMTEnvironment();

        public override string PluginID => "VeldaFenBoardMT";

        public override string FriendlyName => Environment[VeldaFenBoardMTEnvironment.PluginName];

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.VeldaFenBoardMT");

        /// <summary>The trade grids' width; the height of the side bar's board pane.</summary>
        public override PluginSize DefaultSize => new PluginSize(300, 286);

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director) => new VeldaFenBoardMTPlugin(director);
    }
}
