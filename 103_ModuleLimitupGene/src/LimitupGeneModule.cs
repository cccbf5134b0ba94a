/*
 * Exported through MEF as a ViewableModule whose key is InternalKeys.LimitupGene; each
 * CreateWidget call returns a new LimitupGeneWidget bound to this module instance.
 */
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.LimitupGene
{
    [Export(typeof(ViewableModule))]
    public class LimitupGeneModule : ViewableModule
    {
        public LimitupGeneModule() : base()
        {

        }

        public override ModuleKey key
        {
            get
            {
                return InternalKeys.LimitupGene;
            }
        }

        public override Widget CreateWidget() {
            return new LimitupGeneWidget(this);
        }
    }
}
