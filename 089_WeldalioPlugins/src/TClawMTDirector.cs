using System;
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 插件的管理类
    /// </summary>
    public class TClawMTDirector : PluginDirectorBase
    {
        #region field
        private IEnvironment _environment = null;
        #endregion

        #region propertys
        public override IEnvironment Environment
        {
            get
            {
                // The environment is created on first access and reused on later reads.
                // FriendlyName reads through this getter.
                if (_environment == null)
                {
                    _environment = new TClawMTEnvironment();
                }
                return _environment;
            }
        }
        //插件在商店的Icon
        public override object DisplayIcon
        {
            // A new icon object is built on each read.
            get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.BlockIntroductionMT"); }
        }
        //插件的默认大小
        public override PluginSize DefaultSize
        {
            get { return new PluginSize(660, 400); }
        }
        //插件的友好名称，也是插件持久化和反持久化的关键
        public override string FriendlyName
        {
            get { return Environment[TClawMTEnvironment.PluginName]; }
        }

        public override string PluginID
        {
            get
            {
                // A fixed ID that does not depend on the environment or its localised name.
                return "TClawMT";
            }
        }

        //插件的版权
        public override string CopyrightText
        {
            get { return PluginHelps.CopyrightText; }
        }
        #endregion

        #region Construction
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new TClawMTPlugin(director);
        }

        /// <summary>
        /// This overload passes an existing GUID through, while the other falls back to the plugin
        /// constructor's default of "".
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new TClawMTPlugin(director, pluginGuid);
        }
        #endregion
    }
}
