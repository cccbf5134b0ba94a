/*
 * Exposes the capital flow module to MEF composition as a ViewableModule, supplying its key and
 * widget.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.CapitalFlow
{
    [Export(typeof(ViewableModule))]
    public class CapitalFlowModule : ViewableModule
    {
        public override ModuleKey key { get { return InternalKeys.CapitalFlow; } }

        public override Widget CreateWidget()
        {
            // Each call builds a new widget bound to this module.
            return new CapitalFlowWidget(this);
        }
    }
}
