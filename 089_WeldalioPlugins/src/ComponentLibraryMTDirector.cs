using Weldalio.Plugin.Interface;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Plugins
{
    public class ComponentLibraryMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                // Created lazily on first access and reused afterwards, so FriendlyName always
                // reads from the same instance.
                if (_environment == null)
                {
                    _environment = new ComponentLibraryMTEnvironment();
                }
                return _environment;
            }
        }

        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.BlockIntroductionMT");
            }
        }
        public override PluginSize DefaultSize
        {
            get
            {
                return new PluginSize(500, 500);
            }
        }

        public override string FriendlyName
        {
            get { return Environment["PluginName"]; }
        }
        public override string PluginID
        {
            get { return "ComponentLibraryMT"; }
        }
        public override string CopyrightText
        {
            get { return PluginHelps.CopyrightText; }
        }
        /// <summary>
        /// Each call returns a new ComponentLibraryMTPlugin bound to the given director.
        /// </summary>
        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            return new ComponentLibraryMTPlugin(director);
        }
    }
}
