/*
 * Turns a DataResponseV1 into a call auction reply. Parse filters out bad, mistyped and timed-out
 * responses, then ParseHX reads the field rows and uses the first row's full_code to fill or
 * create the reply. The reply is passed by ref, so a caller can reuse one object across responses.
 * Timeouts and format errors replace it with a new reply for Security.BadSecurity.
 */
using System.Linq;
using System.Text.Json;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Snapshots
{
    internal class CallAuctionV1Parser : ICallAuctionParser
    {
        public ICallAuctionReplyData CreateReplyData(Security security)
           => new BusinessReplyData(security);

        public void Parse(IResponse response, ref ICallAuctionReplyData data)
        {
            // A bad response, or one of another type, leaves data exactly as the caller passed it.
            if (response.IsBad) return;
            if (response is not DataResponseV1 dataResponse) return;
            if (dataResponse.IsTimeOutResponse)
            {
                data = CreateReplyData(Security.BadSecurity);
                data.ErrorCode = BussinessResponseCode.ResponseTimeout;
            }
            else if (!dataResponse.IsBad)
            {
                ParseHX(dataResponse, ref data);
            }
        }

        private void ParseHX(DataResponseV1 dataResponse, ref ICallAuctionReplyData data)
        {
            var listDictionary = QuoteResponseExtensions.AsFieldDictionaries(dataResponse);
            var dictDataFields = listDictionary.FirstOrDefault();
            // Only the first row is checked, so a response with no rows, or whose first row lacks
            // full_code, is a format error that replaces the caller's reply.
            if (dictDataFields != null && dictDataFields.TryGetValue(QuoteFields.full_code, out var securityCode))
            {
                // An existing reply keeps its own security. Only a null reply is built from the
                // code, and if that code is not a string the method falls through to the format
                // error below.
                if (data == null && securityCode.TryValueAsString(out var fullCode))
                {
                    var security = Security.FromString(fullCode);
                    data = CreateReplyData(security);
                }

                if (data != null)
                {
                    data.ListDictionary = listDictionary;
                    data.DataEx[QuoteFields.full_code] = dictDataFields[QuoteFields.full_code];

                    data.ErrorCode = BussinessResponseCode.Ok;
                    return;
                }
            }

            data = CreateReplyData(Security.BadSecurity);
            data.ErrorCode = BussinessResponseCode.ResponseSourceFormatError;
        }
    }
}
