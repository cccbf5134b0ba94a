/*
 * Slot subscription that identifies pushes by the SharedKey of an ISubscribeV4 subscription.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.Protocols.Base;

namespace Weldalio.Core.Protocols.Slot
{
    public class DataSubscriptionSlot : DataSubscription
    {
        public override DataPushKey PushKey
        {
            get {
                // Any other subscription kind yields a null push key.
                var sub = Subscribe as ISubscribeV4;
                if (sub != null)
                {
                    return new DataPushKey { SharedKey = sub.SharedKey };
                }

                return null;
               
            }

            
        }

        //XApi 表格订阅不支持
        public override IBinaryPack ToBinaryPack()
        {
            return null;
        }

    }
}
