/*
 * Exports the security grid to MEF as a ViewableModule. It reports the SecurityGrid key and
 * creates a new SecurityGridWidget, bound to this module, on each CreateWidget call.
 */
using System.ComponentModel.Composition;

using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;


namespace Module.SecurityGrid
    {
    [Export(typeof(ViewableModule))]
    public class security_grid_module : ViewableModule
        {
        public security_grid_module(): base()
            {
            }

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
