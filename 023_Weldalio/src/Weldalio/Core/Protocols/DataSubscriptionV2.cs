/*
 * Produces a subscription's wire forms from ParameterDictionary: RequestStringV2Codec serializes
 * it to the subscription string and to the binary pack, and RequestTypeV2, read from its
 * requesttype entry, builds the push key.
 */
using System;
using DataProtocolHandlers;

namespace Weldalio.Core.Protocols
{

    /// <summary>
    ///     统一包头（<c>BinaryPack</c>）中<c>可变载体</c>只包含<c>SubscriptionString</c>
    /// </summary>
    public class DataSubscriptionV2 : DataSubscription
    {
        public override string SubscriptionString
        {
            get
            {
                return RequestStringV2Codec.Serialize(ParameterDictionary);
            }
            set
            {
                // Parsing replaces the whole dictionary and splits the string on "|".
                ParameterDictionary = RequestStringV2Codec.Parse(value, "|");
            }
        }

        public override IBinaryPack ToBinaryPack()
        {
            BinaryPack pack = RequestStringV2Codec.ToBinaryPack(ParameterDictionary);
            return pack;
        }

        public override DataPushKey PushKey
        {
            get
            {
                Weldalio.Api.Quotes.Protocols.Api.ISubscribeV2 iv = this.Subscribe as Weldalio.Api.Quotes.Protocols.Api.ISubscribeV2;
                // A V2 subscribe object supplies the key only while ParameterDictionary is null;
                // otherwise the request type builds it from the parameters.
                if (iv != null && ParameterDictionary == null)
                {
                    return new DataPushKey() { SharedKey = iv.SharedKey };
                }
                else
                    return this.RequestType.GeneratePushKey(this.ParameterDictionary);
            }
        }


        public RequestTypeV2 RequestType
        {
            get
            {
                return new RequestTypeV2(Convert.ToUInt32(this.ParameterDictionary["requesttype"]));
            }
        }
    }
}
