using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    /// <summary>
    /// Director of the favourites panel (自选股) in the B2B editions. Its plugin id matches the library's
    /// favourites panel, so saved layouts find it; it makes the library's <see cref="FavoriteBlockMTPlugin"/>.
    /// </summary>
    internal class FavoriteBlockB2BMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        public override IEnvironment Environment => this._environment = this._environment ?? new FavoriteBlockMTEnvironment();

        public override string PluginID => "FavoriteBlockMT";

        public override string FriendlyName => Environment[FavoriteBlockMTEnvironment.PluginName];

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.FavoriteBlockMT");

        public override PluginSize DefaultSize => new PluginSize(800, 400);

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director) => new FavoriteBlockMTPlugin(director);
    }
}
