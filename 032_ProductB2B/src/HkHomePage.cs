using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Widgets;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.ModuleModel;
using Weldalio.NanoApps.LegacyPages;

namespace Product.B2B
{
    public class HkHomePage : Weldalio.NanoApps.LegacyPages.HkHomePage
    {
        public HkHomePage()
            : base()
        {
        }
        /// <summary>
        /// Left empty so the business-client overview shows no ad label in its bar. (The overview it
        /// now derives from, laid out from its docking template, has no ad label bar: nothing calls it.)
        /// </summary>
        protected virtual void MakeAdLabel(DockPanel bar)
        {
        }
    }
}
