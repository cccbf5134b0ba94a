namespace Weldalio.Plugins
{
    using Weldalio.Plugin.Interface;
    using Weldalio.UI.Controls;

    /// <summary>
    /// Registers the auction-monitor plugin; the environment is created lazily and reused.
    /// </summary>
    public class AuctionMonitorMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null)
                {
                    _environment = new AuctionMonitorMTEnvironment();
                }
                return _environment;
            }
        }

        public override string PluginID
        {
            // Identifier the host uses for this plugin type; changing it would disconnect saved
            // layouts.
            get { return "AuctionMonitorMTPluginMT"; }
        }

        public override string FriendlyName
        {
            // The display name is read using the environment's own key.
            get { return Environment["AuctionMonitorMTEnvironment"]; }
        }

        public override object DisplayIcon
        {
            get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.AuctionMonitor");}
        }

        public override PluginSize DefaultSize
        {
            get { return new PluginSize(800, 500); }
        }
        
        public override string CopyrightText
        {
            get { return PluginHelps.CopyrightText; }
        }

        /// <summary>
        /// 创建普通插件
        /// </summary>
        /// <param name="director"></param>
        /// <returns></returns>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            // An empty GUID marks a new instance rather than a restored one.
            return new AuctionMonitorMTPlugin(director, "");
        }

        /// <summary>
        /// 根据GUID创建插件
        /// </summary>
        /// <param name="director"></param>
        /// <param name="pluginGuid"></param>
        /// <returns></returns>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new AuctionMonitorMTPlugin(director, pluginGuid);
        }
    }

}
