using System;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;
using Weldalio.Common;

namespace Weldalio.Plugins
{
    public class LimitupGeneMTDirectory : PluginDirectorBase
    {
        private IEnvironment _environment;

        public override IEnvironment Environment
        {
            get
            {
                // Created on first access and reused afterwards.
                if (_environment == null)
                    _environment = new LimitupGeneMTEnvironment();
                return _environment;
            }
        }

        public override string PluginID { get { return "LimitupGeneMT"; } }

        public override string FriendlyName { get { return Environment["PluginName"]; } }

        public override object DisplayIcon { get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.GuXingModule"); } }

        public override PluginSize DefaultSize { get { return new PluginSize(252, 229); } }

        public override string CopyrightText { get { return PluginHelps.CopyrightText; } }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new LimitupGeneMTPlugin(director);
        }
    }
}
