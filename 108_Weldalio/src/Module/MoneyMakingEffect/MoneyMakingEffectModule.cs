/*
 * Registers through MEF as a ViewableModule under the MoneyMakingEffect key, and each CreateWidget
 * call builds a new MoneyMakingEffectWidget with this module as its parent.
 */
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;

namespace Module.MoneyMakingEffect
{
    [Export(typeof(ViewableModule))]
    public class MoneyMakingEffectModule : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.MoneyMakingEffect; }
        }

        public override Widget CreateWidget()
        {
            return new MoneyMakingEffectWidget(this);
        }
    }
}
