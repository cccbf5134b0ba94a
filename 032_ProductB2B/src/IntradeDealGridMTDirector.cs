using Weldalio.Plugin.Interface;
using Weldalio.Plugins;
namespace Product.B2B
{
    internal class IntradeDealGridMTDirector : PluginDirectorBase
    {
        private IEnvironment _environment;

        public override IEnvironment Environment
        {
            get
            {
                // Creates the environment on first access and reuses that one instance for every
                // later read.
                if (_environment == null)
                {
                    _environment = new IntradeGridMTEnvironment();
                }
                return _environment;
            }
        }

        public override object DisplayIcon
        {
            get
            {
                return PluginHelps.CreatePluginDisplayIcon("DrawingGroup.IntradeDealGridMT");
            }
        }

        public override PluginSize DefaultSize
        {
            get
            {
                return new PluginSize(300, 270);
            }
        }

        public override string FriendlyName
        {
            get
            {
                // Looks up the name by key in the environment, which creates it first if needed.
                return Environment["IntradeDealGridMTPluginName"];
            }
        }

        public override string PluginID
        {
            get
            {
                return "IntradeDealGridMT";
            }
        }

        public override string CopyrightText
        {
            get
            {
                return PluginHelps.CopyrightText;
            }
        }

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            // Each call builds a new deal grid plugin bound to the director passed in.
            return new IntradeDealGridMTPlugin(director);
        }
    }
}
