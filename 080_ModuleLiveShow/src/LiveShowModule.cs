/*
 * Exported through MEF as a ViewableModule under InternalKeys.LiveShow; each CreateWidget call
 * returns a new LiveShowWidget bound to this module.
 */
using System.ComponentModel.Composition;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;

namespace Module.LiveShow
{
    [Export(typeof(ViewableModule))]
    public class LiveShowModule : ViewableModule
    {
        public LiveShowModule() { }

        public override ModuleKey key   
        {
            get { return InternalKeys.LiveShow; }
        }

        public override Widget CreateWidget()
        {
            return new LiveShowWidget(this);
        }
    }
}
