using Weldalio.Plugin.Interface;
using System;

namespace Weldalio.Plugins
{
    public class MassiveGainOrLossMTDirector : PluginDirectorBase
    {       
        private IEnvironment _environment;

        public override IEnvironment Environment
        {
            get
            {
                if (_environment == null)
                    _environment = new MassiveGainOrLossMTEnvironment();
                return _environment;
            }
        }

        public override object DisplayIcon
        {
            get { return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.MassiveGainOrLoss");}
        }

        public override PluginSize DefaultSize
        {
            get
            {
                return new PluginSize(600, 300);
            }
        }
        
        public override string FriendlyName
        {
            get { return this.Environment["PluginName"]; }
        }

        public override string PluginID
        {
            get{return "MassiveGainOrLossMT";}
        }

        public override string CopyrightText
        {
            get { return PluginHelps.CopyrightText; }
        }

        /// <summary>
        /// Both overloads construct the plugin through its guid-taking constructor; this one passes
        /// an empty string.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new MassiveGainOrLossMTPlugin(director, "");
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director, string pluginGuid)
        {
            return new MassiveGainOrLossMTPlugin(director, pluginGuid);
        }
    }
}
