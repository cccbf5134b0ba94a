using Weldalio.Plugin.Interface;

namespace Product.B2B
{
    /// <summary>The trade board: the account's new issues of the day with their subscription (<see cref="TodayNewStockControl"/>).</summary>
    internal class VeldaFenBoardMTPlugin : VeldaFenPanelMTPlugin<VeldaFenBoardMTOptions, VeldaFenBoardMTGeneralSettings, VeldaFenBoardMTSecureSettings>
    {
        public VeldaFenBoardMTPlugin(PluginDirectorBase director) : base(director, new TodayNewStockControl())
        {
        }
    }
}
