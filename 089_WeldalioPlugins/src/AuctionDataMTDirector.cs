namespace Weldalio.Plugins
{
    using Weldalio.Plugin.Interface;
    using Weldalio.UI.Controls;

    public class AuctionDataMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        public override IEnvironment Environment
        {
            get
            {
                // The first read of Environment builds the instance, and FriendlyName's read
                // counts as one; later reads return the cached object.
                if (_environment == null)
                {
                    _environment = new AuctionDataMTEnvironment();
                }
                return _environment;
            }
        }

        public override string PluginID
        {
            get { return "AuctionDataMTPluginMT"; }
        }

        public override string FriendlyName
        {
            get { return Environment["AuctionDataMTPluginName"]; }
        }

        public override object DisplayIcon
        {
            get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.AuctionData"); }
        }

        public override PluginSize DefaultSize
        {
            get { return new PluginSize(500, 300); }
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
            // This form passes an empty string as the GUID, the same value as the plugin
            // constructor's default; the other overload forwards the caller's GUID.
            return new AuctionDataMTPlugin(director, "");
        }

        /// <summary>
        /// 根据GUID创建插件
        /// </summary>
        /// <param name="director"></param>
        /// <param name="pluginGuid"></param>
        /// <returns></returns>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new AuctionDataMTPlugin(director, pluginGuid);
        }
    }

}
