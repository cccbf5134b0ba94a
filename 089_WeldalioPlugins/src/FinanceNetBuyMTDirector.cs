/*
 * Registers the financing net-buy plugin with the host. It supplies the ID FinanceNetBuyMT, an
 * icon, a default size of 404 by 300 and a display name read from the environment's PluginName
 * entry. The environment is created on first access and then reused, and CreatePlugin returns a
 * new FinanceNetBuyMTPlugin on each call.
 */
using System;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.Plugins
{
    public class FinanceNetBuyMTDirector : PluginDirectorBase
	{
		private IEnvironment _environment;

		public override IEnvironment Environment
		{
			get
			{
				if (_environment == null)
				{
					_environment = new FinanceNetBuyMTEnvironment();
				}
				return _environment;
			}
		}

		public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.RongZiMaiRuJinEModule");

		public override PluginSize DefaultSize => new PluginSize(404d, 300d);

		public override string FriendlyName => Environment["PluginName"];

		public override string PluginID => "FinanceNetBuyMT";

		public override string CopyrightText => PluginHelps.CopyrightText;

		public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
		{
			return new FinanceNetBuyMTPlugin(director);
		}
	}
}
