using Weldalio.Plugin.Interface;
using Microsoft.Win32;
using System;

namespace Weldalio.Plugins
{
    public class TransactionDetailsMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                // Created lazily on first access and reused afterwards.
                if (_environment == null)
                    _environment = new TransactionDetailsMTEnvironment();
                return _environment;
            }
        }

        public override string PluginID => "TradingDetailsMT";

        /// <summary>
        /// Reading the name goes through Environment, so it creates the environment if needed.
        /// </summary>
        public override string FriendlyName => Environment["PluginName"];

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.TradeDetail");

        public override PluginSize DefaultSize => new PluginSize(268,460);

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new TransactionDetailsMTPlugin(director);
        }
    }
}
