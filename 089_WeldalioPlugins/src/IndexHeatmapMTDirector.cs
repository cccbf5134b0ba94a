using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 行情指数热力图
    /// </summary>
    [PluginDirector()]
    public class IndexHeatmapMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment = null;
        public override IEnvironment Environment
        {
            get
            {
                // Created only on first access and cached by this director from then on.
                if (_environment == null)
                {
                    _environment = new IndexHeatmapMTEnvironment();
                }
                return _environment;
            }
        }

        public override string PluginID => "IndexHeatmapMT";

        /// <summary>
        /// Looked up by key in the environment on every read, rather than from a fixed language
        /// key.
        /// </summary>
        public override string FriendlyName => Environment["PluginName"];

        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.IndexHeatmapMT");

        public override PluginSize DefaultSize => new PluginSize(450, 300);

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            //创建一个空的插件，稍后可以为插件添加屏蔽组、通道等信息
            return new IndexHeatmapMTPlugin(director);
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new IndexHeatmapMTPlugin(director, pluginGuid);
        }
    }
}
