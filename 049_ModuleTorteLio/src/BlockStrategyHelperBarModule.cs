/*
 * Exports the module keyed InternalKeys.BlockStrategyHelperBar, whose BlockStrategyHelperBarWidget
 * is the type the drag behavior casts its constructor argument to.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.TorteLio
{
    [Export(typeof(ViewableModule))]
    public class BlockStrategyHelperBarModule : ViewableModule
    {
        public override ModuleKey key
        {
            get { return InternalKeys.BlockStrategyHelperBar; }

        }


        public override Widget CreateWidget()
        {
            return new BlockStrategyHelperBarWidget(this);
        }

    }


}
