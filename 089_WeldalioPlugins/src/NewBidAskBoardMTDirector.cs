namespace Weldalio.Plugins
{
	public class NewBidAskBoardMTDirector : Weldalio.Plugin.Interface.PluginDirectorBase
	{
		private Weldalio.Plugin.Interface.IEnvironment _environment;

		public override Weldalio.Plugin.Interface.IEnvironment Environment
		{
			get
			{
				// The environment is created on first read and cached, so FriendlyName and later
				// reads use one instance.
				if (_environment == null)
				{
					_environment = new NewBidAskBoardMTEnvironment();
				}
				return _environment;
			}
		}

		public override string PluginID
		{
			get { return "NewBidAskBoardMT"; }
		}

		public override string FriendlyName
		{
			get { return Environment["PluginName"]; }
		}

		public override object DisplayIcon
		{
			get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.WuDangModule"); }
		}

		public override Weldalio.Plugin.Interface.PluginSize DefaultSize
		{
			get
			{
				// The height depends on the current token's passport: a non-level-2 passport gets
				// a 252 by 252 square, and a level 2 one gets 252 by 515.
				if (!Weldalio.Core.Auth.V1.AuthTokenExtension.IsLevel2(Weldalio.Sdk.NewProtocol.CurrentToken.AuthPassport))
				{
					return new Weldalio.Plugin.Interface.PluginSize(252d, 252d);
				}
				return new Weldalio.Plugin.Interface.PluginSize(252d, 515d);
			}
		}

		public override string CopyrightText
		{
			get { return PluginHelps.CopyrightText; }
		}

		public override Weldalio.Plugin.Interface.IPluginBusiness CreatePlugin(Weldalio.Plugin.Interface.PluginDirectorBase director)
		{
			return new NewBidAskBoardMTPlugin(director, "");
		}

		public override Weldalio.Plugin.Interface.IPluginBusiness CreatePlugin(Weldalio.Plugin.Interface.PluginDirectorBase director, string pluginGuid)
		{
			return new NewBidAskBoardMTPlugin(director, pluginGuid);
		}

		public NewBidAskBoardMTDirector()
		{
		}
	}
}
