/*
 * Exports the module through MEF as a ViewableModule under the FiveHundredPrice key, and builds a
 * new FiveHundredPriceWidget bound to itself on each CreateWidget call.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;

namespace Module.FiveHundredPrice
{
    [Export(typeof(ViewableModule))]
    public class FiveHundredPriceModule : ViewableModule
    {
        public FiveHundredPriceModule()
        {
        }

        public override ModuleKey key => InternalKeys.FiveHundredPrice;


        public override Widget CreateWidget()
        {
            return new FiveHundredPriceWidget(this);
        }
    }
}
