using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PrefabComponent;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Plugins
{
    [PluginDirector()]
    public class GgtNetBuyMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment = null;
        public override IEnvironment Environment
        {
            get
            {
                // Created only on the first read; every later read returns this instance.
                if (_environment == null)
                {
                    _environment = new GgtNetBuyMTEnvironment();
                }
                return _environment;
            }
        }

        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.GgtNetBuy");
            }
        }

        public override PluginSize DefaultSize => new PluginSize(500, 500);

        public override string FriendlyName
        {
            get
            {
                // The text key goes through Languages.GetCurrentLanguageText on every read.
                return Languages.GetCurrentLanguageText("港股通净买入");
            }
        }

        public override string PluginID => "GgtNetBuyMT";

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            //创建一个空的插件，稍后可以为插件添加屏蔽组、通道等信息
            return new GgtNetBuyMTPlugin(director);
        }

        /// <summary>
        /// Uses the caller's GUID; the other overload relies on the constructor default of an empty
        /// string.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new GgtNetBuyMTPlugin(director, pluginGuid);
        }
    }
}
