/*
 * Two IRequestCodec implementations, one per request protocol version. Each recognises its
 * requests by a string-table prefix, wraps the request string in DataRequestV2 or DataRequestV3,
 * builds responses from a BinaryPack, and finds the server tag a request is sent to. V2 requests
 * are '&'-separated key-values holding a numeric request type, while V3 requests are
 * newline-separated with a textual message type. Both return an empty string when no tag is found.
 */
using App.Text;
using DataProtocolHandlers;
using Weldalio.Core.Data;
using Weldalio.Core.Protocols.V3;
using System;

namespace Weldalio.Core.Protocols
{
    public sealed class DataProtocolV2 : IRequestCodec
    {
        public bool IsLegalRequestString(string requestString)
        {
            return requestString.StartsWith(StringTable.GetString460());
        }

        public DataRequest CreateRequest(string requestString)
        {
            var request = new DataRequestV2
            {
                RequestString = requestString
            };
            return request;
        }

        public DataResponse CreateResponse(BinaryPack responsePack)
        {
            var response = new DataResponseV2();
            response.FromBinaryPack(responsePack);
            return response;
        }

        public string GetRequestServiceTag(string requestString)
        {
            var keyValues = WeldalioHelper.ParseKeyValueString(requestString, true, new char[] { '&' });

            if(keyValues.TryGetValue(StringTable.Text276(),out string strReqType))
            {
                // The request type must be a decimal uint, otherwise Convert.ToUInt32 throws
                // FormatException or OverflowException.
                RequestTypeV2 reqType = new RequestTypeV2(Convert.ToUInt32(strReqType));

                RequestTypeV2Info info;

                if(Constants.RequestTypeV2Dictionary.TryGetValue(reqType,out info))
                {
                    // For one particular server tag the target depends on the market: the
                    // request's market value is parsed and its OldID is returned as the tag.
                    if (info.ServerTag == StringTable.GetString714())
                    {
                        keyValues.TryGetValue(StringTable.Text81(), out string strMarket);

                        var mkt = Market.Parse(strMarket);

                        return mkt.Info.OldID.ToString();
                    }
                    else
                    {
                        return info.ServerTag;
                    }
                }
            }
            return string.Empty;
        }
    }

    public sealed class DataProtocolV3 : IRequestCodec
    {
        public bool IsLegalRequestString(string requestString)
        {
            return requestString.StartsWith(StringTable.CachedString1199());
        }

        public DataRequest CreateRequest(string requestString)
        {
            var request = new DataRequestV3
            {
                RequestString = requestString
            };
            return request;
        }

        public DataResponse CreateResponse(BinaryPack responsePack)
        {
            var response = new DataResponseV3();
            response.FromBinaryPack(responsePack);
            return response;
        }

        public string GetRequestServiceTag(string requestString)
        {
            var keyValues = WeldalioHelper.ParseKeyValueString(requestString, true, new char[] { '\n' });
            // The message type is looked up by its key. If the key or its table entry is missing,
            // the empty string is returned.
            if (keyValues.TryGetValue(StringTable.GetString565(), out string strMsgType))
            {
                RequestTypeV3Info info;

                if (Constants.RequestTypeV3Dictionary.TryGetValue(
                        new RequestTypeV3(strMsgType), out info))
                {
                    return info.ServerTag;
                }
            }
            return string.Empty;
        }
    }
}
