/*
 * Exports, via MEF as a ViewableModule, a module whose key is InternalKeys.PartPrice and whose
 * CreateWidget returns a new PartPriceWidget bound to this module.
 */
using System.ComponentModel.Composition;
using Weldalio.Sdk.ModuleModel;

namespace Module.PartPrice
{
    [Export(typeof(ViewableModule))]
    public class PartPriceModule : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.PartPrice; }
        }

        public PartPriceModule()
        {

        }

        public override Widget CreateWidget()
        {
            return new PartPriceWidget(this);
        }
    }
}
