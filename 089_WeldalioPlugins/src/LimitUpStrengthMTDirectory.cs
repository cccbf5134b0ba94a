using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class LimitUpStrengthMTDirectory : PluginDirectorBase
    {
        private IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                // Created lazily on first access and reused afterwards.
                if (_environment == null)
                {
                    _environment = new LimitupStrengthMTEnvironment();
                }
                return _environment;
            }
        }

        public override string PluginID
        {
            get { return "LimitupStrengthMT"; }
        }
        public override string FriendlyName
        {
            get { return Environment["PluginName"]; }
        }
        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.LimitUpStrengthMT");
            }
        }
        public override PluginSize DefaultSize
        {
            get
            {
                return new PluginSize(405, 220);
            }
        }
        public override string CopyrightText
        {
            get { return PluginHelps.CopyrightText; }
        }
        /// <summary>
        /// Each call returns a new LimitUpStrengthMTPlugin bound to the given director.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new LimitUpStrengthMTPlugin(director);
        }
    }
}
