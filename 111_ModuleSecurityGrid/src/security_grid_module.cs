/*
 * Exports the security grid to the host through MEF as a ViewableModule identified by
 * InternalKeys.SecurityGrid, and creates a new SecurityGridWidget bound to this module for each
 * widget the host requests.
 */
using System.Windows;
using System.Timers;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Module.SecurityGrid
{
    [Export(typeof(ViewableModule))]
    public class security_grid_module : ViewableModule
    {
        public override ModuleKey key
        {
            get
            {
                return InternalKeys.SecurityGrid;
            }
        }
		
        public override Widget CreateWidget()
        {
            return new SecurityGridWidget(this);
        }
    }
}
