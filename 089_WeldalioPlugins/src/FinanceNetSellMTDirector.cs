/*
 * Registers the securities-lending net-sell plugin under the ID FinanceNetSellMT, with its own
 * icon and lazily created environment. It creates the same FinanceNetBuyMTPlugin class as the
 * net-buy director and reconfigures it through its view model.
 */
using System;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.Plugins
{
    public class FinanceNetSellMTDirector : PluginDirectorBase
	{
		private IEnvironment _environment;

		public override IEnvironment Environment
		{
			get
			{
				if (_environment == null)
				{
					_environment = new FinanceNetSellMTEnvironment();
				}
				return _environment;
			}
		}

		public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.RongQuanMaiChuJinEModule");

		public override PluginSize DefaultSize => new PluginSize(404d, 300d);

		public override string FriendlyName => Environment["PluginName"];

		public override string PluginID => "FinanceNetSellMT";

		public override string CopyrightText => PluginHelps.CopyrightText;

		public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
		{
			// The nested initializer sets members on the existing ViewModel instance, changing its
			// index id and tracker title after the plugin constructor has bound it to the chart.
			return new FinanceNetBuyMTPlugin(director)
			{
				ViewModel = 
				{
					RZRQ_INDEXID = "rzrq_sec_lending_sell_amount_net", 
					TrackerTitle = Theme.Strings["FinanceNetSold.Amount"]
				}
			};
		}
	}
}
