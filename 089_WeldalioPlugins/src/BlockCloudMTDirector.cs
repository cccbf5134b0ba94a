using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{
    public class BlockCloudMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        /// <summary>
        /// Created on first read and kept in _environment, so FriendlyName and every later caller
        /// see one shared instance.
        /// </summary>
        public override IEnvironment Environment
        {
            get
            {
                //需要成员变量缓存,解决OnCastMessage方法的PluginSecurityArgs报错的缓冲类型缓存
                return _environment ??= new BlockCloudMTEnvironment();
            }
        }
        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.BlockCloudMT");
        public override PluginSize DefaultSize => new PluginSize(500.0, 320.0);
        public override string FriendlyName => Environment["PluginName"];
        public override string PluginID => "BlockCloudMT";
        // 插件版权
        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new BlockCloudMTPlugin(director);
        }
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new BlockCloudMTPlugin(director, pluginGuid);
        }
    }
}
