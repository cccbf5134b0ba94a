/*
 * Counterpart of the V2 protocol for V3 requests: it matches the V3 prefix, wraps requests and
 * response packs in V3 objects, and maps a request to a server tag.
 */
using a;
using Weldalio.Core.Data;
using SessionResolvers;

namespace Weldalio.Core.Protocols
{
    public sealed class DataProtocolV3 : ProtocolBase
    {
        public bool IsLegalRequestString(string requestString)
        {
            return requestString.StartsWith(ConfigKeys.V3Prefix());
        }

        public DataRequest CreateRequest(string requestString)
        {
            DataRequestV3 request = new()
            {
                RequestString = requestString
            };
            return request;
        }

        public DataResponse CreateResponse(BinaryPack responsePack)
        {
            DataResponseV3 response = new();
            response.FromBinaryPack(responsePack);
            return response;
        }

        public string GetRequestServiceTag(string requestString)
        {
            // V3 request text is split by newlines. The request key's value is looked up directly
            // in the V3 type table, with no per-market routing. Empty when the key or the type is
            // missing.
            var Items = WeldalioHelper.SplitAsDic(requestString, true, '\n');
            if (Items.TryGetValue(ConfigKeys.RequestKey(), out var _request))
            {
                if (Constants.RequestTypeV3Dictionary.TryGetValue(new RequestTypeV3(_request), out var value))
                {
                    return value.ServerTag;
                }
            }
            return string.Empty;
        }
    }
}
