/*
 * Exports a viewable module through MEF under the HkExtra internal key; CreateWidget hands out a
 * new HkExtraWidget bound to this module.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace module
{
    [Export(typeof(ViewableModule))]
    public class HKExtraModule : ViewableModule
    {

        public override ModuleKey key
        {
            get
            {
                return InternalKeys.HkExtra;
            }
        }

        public override Widget CreateWidget()
        {
            return new HkExtraWidget(this);
        }
    }
}
