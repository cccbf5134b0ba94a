/*
 * Exports the module through MEF so hosts that import ViewableModule can find it, identify it by
 * key and have it build its widget.
 */
using System.ComponentModel.Composition;
using Weldalio.Sdk.ModuleModel;

namespace Module.LimitUpperGrid
{
    [Export(typeof(ViewableModule))]
    public class LimitUpperGridModule : ViewableModule
    {
        public LimitUpperGridModule()
        {
        }
        public override ModuleKey key
        {
            get { return InternalKeys.LimitUpperGrid; }
        }
        public override Widget CreateWidget()
        {
            // Each call builds a new widget and hands it this module instance.
            return new LimitUpperGridWidget(this);
        }
    }
}
