/*
 * Registers the notification center with MEF as an exported ViewableModule, identifies it by the
 * NotificationCenter internal key, and builds a new NotificationCenterWidget bound to this module
 * on each CreateWidget call.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;

namespace Module.NotificationCenter
{
    [Export(typeof(ViewableModule))]
    public class NotificationCenterModule: ViewableModule
    {
        public NotificationCenterModule()
        {
            
        }

        public override ModuleKey key
        {
            get
            {
                return InternalKeys.NotificationCenter;
            }
        }

        public override Widget CreateWidget()
        {
            return new NotificationCenterWidget(this);
        }
    }
}
