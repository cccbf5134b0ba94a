/*
 * Exported with MEF as a ViewableModule, it identifies itself by InternalKeys.WatchAssist and
 * builds a new WatchAssistWidget bound to itself on each CreateWidget call.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.WatchAssist
{
        [Export(typeof(ViewableModule))]
        public class WatchAssistModule : ViewableModule
        {
            public WatchAssistModule()
            {
            }

            public override ModuleKey key
            {
                get
                {
                    return InternalKeys.WatchAssist;
                }
            }

            public override Widget CreateWidget()
            {
                return new WatchAssistWidget(this);
            }

        }
}
