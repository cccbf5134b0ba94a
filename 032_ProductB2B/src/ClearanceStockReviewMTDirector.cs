using Weldalio.Plugin.Interface;
using Weldalio.Plugins;

namespace Product.B2B
{
    public class ClearanceStockReviewMTDirector : PluginDirectorBase
    {
        IEnvironment _environment;
        public override IEnvironment Environment
        {
            get
            {
                // The environment is built on first access and then reused.
                if (_environment == null)
                {
                    _environment = new ClearanceStockReviewMTEnvironment();
                }
                return _environment;
            }
        }
        public override object DisplayIcon => PluginHelps.CreatePluginDisplayIcon("DrawingGroup.ClearanceStockReview");

        public override PluginSize DefaultSize => new PluginSize(500, 500);

        /// <summary>
        /// The display name is looked up from the environment under the "PluginName" key.
        /// </summary>
        public override string FriendlyName => Environment["PluginName"];

        public override string PluginID => "ClearanceStockReviewMT";

        public override string CopyrightText => PluginHelps.CopyrightText;

        public override IPluginBusiness CreatePlugin(PluginDirectorBase director)
        {
            // An empty string is passed as the second argument.
            return new ClearanceStockReviewMTPlugin(director, "");
        }
    }
}
