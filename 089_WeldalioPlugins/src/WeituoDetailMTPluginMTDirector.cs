using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using static Weldalio.UI.Theme;
using System;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 插件选择框内显示的插件头信息
    /// </summary>

   public class WeituoDetailMTPluginMTDirector : PluginDirectorBase
    {
        /// <summary>
        /// 需要使用的语种范围
        /// </summary>
        private IEnvironment _environment = null;
        /// <summary>
        /// The environment is created on first read and then reused, so every later call, including
        /// FriendlyName, sees the same instance.
        /// </summary>
        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null)
                {
                    _environment = new WeituoDetailMTEnvironment();
                }
                return _environment;
            }
        }
        /// <summary>
        /// This property is used to specify the default plugin icon to display
        /// in the selection dialog box.
        /// </summary>
        /// <remarks>Implements <see cref="PluginDirectorBase.DisplayIcon"/>.</remarks>
        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.WeituoDetailMTPlugin");
            }
        }

        public override PluginSize DefaultSize
        {
            get
            {
                // Default window size in width and height, 840 by 500.
                return new PluginSize(840, 500);
            }
        }

        /// <summary>
        /// This property is used to get the friendly name of the plugin to
        /// display in the selection dialog box.
        /// </summary>
        /// <remarks>Overrides normal base class get/set operation.</remarks>
        public override string FriendlyName
        {
            get
            {
                // The display name is looked up under the "PluginName" key of that environment
                // rather than fixed here.
                return Environment["PluginName"];
            }
        }

        /// <summary>
        /// This required property is used to designate a DLL file as a plugin.
        /// </summary>
        /// <remarks>Overrides normal base class get/set operation.</remarks>
        public override string PluginID
        {
            get
            {
                // This identifier names the plugin to the host; changing it makes the host treat
                // it as a different plugin.
                return "WeituoDetailMTPluginMT";
            }
        }

        public override string CopyrightText
        {
            get { return PluginHelps.CopyrightText; }
        }

        /// <summary>
        /// Creates an instance of the plugin.
        /// </summary>
        /// <param name="director">The director that creates the plugin.</param>
        /// <returns>The function returns an instance of the plugin.</returns>
        /// <remarks>Implements <see cref="PluginDirectorBase.CreatePlugin"/>.</remarks>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, String pluginGuid)
        {
            return new WeiTuoDetailMTPlugin(director, pluginGuid);
        }
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            // Without a supplied GUID the plugin is created with an empty string as its GUID.
            return new WeiTuoDetailMTPlugin(director, "");
        }
    }

  
}
