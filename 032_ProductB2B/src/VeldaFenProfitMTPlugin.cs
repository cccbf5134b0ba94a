using Weldalio.Plugin.Interface;

namespace Product.B2B
{
    /// <summary>The trade profit panel: the holdings' and today's profit and loss (<see cref="ProfitAndLossControl"/>).</summary>
    internal class VeldaFenProfitMTPlugin : VeldaFenPanelMTPlugin<VeldaFenProfitMTOptions, VeldaFenProfitMTGeneralSettings, VeldaFenProfitMTSecureSettings>
    {
        public VeldaFenProfitMTPlugin(PluginDirectorBase director) : base(director, new ProfitAndLossControl())
        {
        }
    }
}
