/*
 * Supplies the push key for slot subscriptions. Only ISubscribeV4 subscriptions yield a key,
 * carrying their SharedKey; any other subscription returns null.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Serialization;
using System.Xml.Serialization;

namespace Weldalio.Core.Protocols.Slot
{
    public class DataSubscriptionSlot : DataSubscription
    {
        public override DataPushKey PushKey
        {
            get
            {
                if (Subscribe is ISubscribeV4 requestV4SubR)
                {
                    // A new key object is built on every read, so callers get separate instances
                    // for the same subscription.
                    return new DataPushKey { SharedKey = requestV4SubR.SharedKey };
                }

                return null;
            }
        }

        /// <summary>
        /// Not in use.
        /// </summary>
        /// <returns>Always null.</returns>
        public override BinaryPack ToBinaryPack()
        {
            return default(BinaryPack);
        }
    }
}
