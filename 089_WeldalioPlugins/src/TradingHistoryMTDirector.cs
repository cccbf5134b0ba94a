using Weldalio.Plugin.Interface;
using System;
using System.Windows.Media;
using static Weldalio.UI.Theme;
using Weldalio.Sdk.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class TradingHistoryMTDirector : PluginDirectorBase
    {
        #region 公共属性
        private IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null)
                {
                    _environment = new TradingHistoryMTEnvironment();
                }
                return _environment;
            }
        }

        public override string PluginID
        {
            // This constant string identifies the plugin. Changing it makes the plugin a different
            // one to anything keyed by it.
            get { return "TradingHistoryMT"; }
        }

        public override string FriendlyName
        {
            get
            {
                return Environment["PluginName"];
            }
        }

        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.MingXiModule");
            }
        }

        public override PluginSize DefaultSize
        {
            get
            {
                return new PluginSize(252, 229);
            }
        }

        public override string CopyrightText
        {
            get
            {
                return PluginHelps.CopyrightText;
            }
        }



        #endregion

        #region 重写方法
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new TradingHistoryMTPlugin(director);
        }
        #endregion
    }
}
