/*
 * Handles V2 requests: it recognizes them by prefix and wraps request text and response packs in
 * V2 request and response objects. It also picks the server tag a request is routed to, from the
 * request's type and, for dynamically routed types, its market.
 */
using a;
using SessionResolvers;
using System;

namespace Weldalio.Core.Protocols
{
    public sealed class DataProtocolV2 : ProtocolBase
    {
        public bool IsLegalRequestString(string requestString)
        {
            return requestString.StartsWith(ConfigKeys.V2Prefix());
        }

        public DataRequest CreateRequest(string requestString)
        {
            DataRequestV2 request = new()
            {
                RequestString = requestString
            };
            return request;
        }

        public DataResponse CreateResponse(BinaryPack responsePack)
        {
            DataResponseV2 response = new();
            response.FromBinaryPack(responsePack);
            return response;
        }

        public string GetRequestServiceTag(string requestString)
        {
            // The request is split on '&' into key/value pairs. The type value is converted to
            // UInt32 and looked up in the V2 request type table; a value Convert cannot turn into
            // UInt32 makes it throw.
            var Items = WeldalioHelper.SplitAsDic(requestString, true, '&');
            if (Items.TryGetValue(ConfigKeys.TypeKey(), out var type))
            {
                RequestTypeV2 key = new(Convert.ToUInt32(type));
                if (Data.Constants.RequestTypeV2Dictionary.TryGetValue(key, out RequestTypeV2Info value))
                {
                    // For types whose tag equals the dynamic marker, the tag is the market's OldID
                    // as text, so one request type can go to a different server per market.
                    if (value.ServerTag == ConfigKeys.DynamicServerTag())
                    {
                        Items.TryGetValue(ConfigKeys.MarketKey(), out var _market);
                        return Market.Parse(_market).Info.OldID.ToString();
                    }
                    else
                    {
                        return value.ServerTag;
                    }
                }
            }
            // Empty when the type key is absent or the type is not in the table.
            return string.Empty;
        }
    }
}
