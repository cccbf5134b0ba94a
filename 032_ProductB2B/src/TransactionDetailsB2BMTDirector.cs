/*
 * Describes the B2B trading details plugin (ID, name from TransactionDetailsMTEnvironment, icon
 * and a 268 by 460 default size) and creates TransactionDetailsB2BMTPlugin instances.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
using Weldalio.UI.Controls;

namespace Product.B2B
{
    internal class TransactionDetailsB2BMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        /// <summary>
        /// Created lazily and kept for later FriendlyName lookups.
        /// </summary>
        public override IEnvironment Environment => this._environment = this._environment ?? new TransactionDetailsMTEnvironment();

        public override string PluginID => "TradingDetailsMT";

        public override string FriendlyName => Environment["PluginName"];

        public override object DisplayIcon
        {
            get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.TradeDetail"); }
        }


        public override PluginSize DefaultSize => new PluginSize(268, 460);

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director) => new TransactionDetailsB2BMTPlugin(director);
    }
}
