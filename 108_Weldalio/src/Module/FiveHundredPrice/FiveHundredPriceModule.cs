/*
 * Exported through MEF as a ViewableModule keyed by InternalKeys.FiveHundredPrice, and each
 * CreateWidget call returns a new FiveHundredPriceWidget that receives this module.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.TradeController;
using System.ComponentModel.Composition;

namespace Module.FiveHundredPrice
{
    [Export(typeof(ViewableModule))]
    public class FiveHundredPriceModule: ViewableModule
    {
        public FiveHundredPriceModule()
        {
        }

        public override ModuleKey key
        {
            get { return InternalKeys.FiveHundredPrice; }
        }
        public override Widget CreateWidget()
        {
            return new FiveHundredPriceWidget(this);
        }
    }
}
