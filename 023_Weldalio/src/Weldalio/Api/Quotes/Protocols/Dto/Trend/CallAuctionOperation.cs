/*
 * Parses call-auction replies from V2 data responses, choosing a path by the response kind.
 * Timeouts produce a reply for Security.BadSecurity marked with the timeout code. Hx-file
 * responses are read as a list of field dictionaries plus an extra dictionary that must carry the
 * full code. String responses are parsed as JSON holding an Auction or CloseAuction array. Failure
 * in either parsing path replaces data with a BadSecurity reply marked FormatError, while success
 * sets the Ok code.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Text.Json;
using Weldalio.Api.Quotes.Protocols.V2;
using Weldalio.Core.Helpers;

namespace Weldalio.Api.Quotes.Protocols.Dto.Trend
{
    class CallAuctionOperation : ICallAuctionParser
    {
        public ICallAuctionReplyData CreateReplyData(Security security)
        {
            return new CallAuctionReplyData(security);
        }

        public void Parse(Core.Interfaces.Response.IResponse response, ref ICallAuctionReplyData data)
        {
            // Bad responses and non-V2 responses leave data unchanged, as does a V2 response of
            // none of the three kinds.
            if (!response.IsBad && response is DataResponseV2 dataResponse)
            {
                if (dataResponse.IsTimeOutResponse)
                {
                    data = CreateReplyData(Security.BadSecurity);
                    data.ErrorCode = BussinessResponseCode.ResponseTimeout;
                }
                else if (dataResponse.IsHxFile)
                {
                    ParseHxFile(dataResponse, ref data);
                }
                else if (dataResponse.IsString)
                {
                    ParseString(dataResponse, ref data);
                }
            }
        }

        private void ParseString(DataResponseV2 dataResponse, ref ICallAuctionReplyData data)
        {
            var replydata = ConvertJsonResponseToReplyData(dataResponse.AsString());
            if(replydata == null)
            {
                data = CreateReplyData(Security.BadSecurity);
                data.ErrorCode = BussinessResponseCode.FormatError;
                return;
            }
            data = replydata;
            data.ErrorCode = BussinessResponseCode.Ok;
        }

        private void ParseHxFile(DataResponseV2 dataResponse, ref ICallAuctionReplyData data)
        {
            var list = dataResponse.ToListDictionary();

            var extra = dataResponse.GetExtraDic();
            if (extra.TryGetValue(QuoteFields.full_code, out var v))
            {
                // An existing data object is reused and keeps its own security; a new one is
                // created from the full code only when data is null and the value reads as a
                // string.
                if (data == null && v.TryValueAsString(out var s))
                {
                    var s1 = Security.FromString(s);
                    data = CreateReplyData(s1);
                }
                // If data was null and the value is not a string, data stays null and control
                // falls through to the FormatError reply below.
                if (data != null)
                {
                    data.ListDictionary = list;
                    // The raw full-code value is copied into DataEx alongside the list.
                    data.DataEx[QuoteFields.full_code] = extra[QuoteFields.full_code];
                    data.ErrorCode = BussinessResponseCode.Ok;
                    return;
                }
            }
            // Reached when the extra dictionary lacks the full code or no reply object could be
            // made; any previous data is replaced.
            data = CreateReplyData(Security.BadSecurity);
            data.ErrorCode = BussinessResponseCode.FormatError;
        }

        /// <summary>
        /// 转换竞价数据
        /// </summary>
        private ICallAuctionReplyData ConvertJsonResponseToReplyData(string response)
        {
            ICallAuctionReplyData data = null;

            try
            {
                using JsonDocument doc = JsonDocument.Parse(response);
                // Auction is tried first; CloseAuction is read only when Auction is absent.
                if (doc.RootElement.TryGetProperty("Auction", out JsonElement AuctionElement) || doc.RootElement.TryGetProperty("CloseAuction", out AuctionElement))
                {
                    // EnumerateArray throws if the member is not an array, which the catch below
                    // turns into a null result.
                    var count = AuctionElement.EnumerateArray();
                    // Every JSON reply is tagged with this fixed security code rather than one
                    // read from the payload.
                    data = CreateReplyData(Security.FromString("USHI1A0001"));
                    foreach(var jsonData in  count)
                    {
                        
                            // Each element must have markettime, newprice, volume and leadprice;
                            // GetProperty throws on a missing one, and each value is read as text
                            // and then converted.
                            var map = new Dictionary<Field, object>
                            {
                                [QuoteFields.date_time] = jsonData.GetProperty("markettime").ToString().ValueAsInt32(),
                                [QuoteFields.latest] = jsonData.GetProperty("newprice").ToString().ValueAsDouble(),
                                [QuoteFields.latest_transaction_volume] = jsonData.GetProperty("volume").ToString().ValueAsDouble(),
                                [QuoteFields.lead_index] = jsonData.GetProperty("leadprice").ToString().ValueAsDouble()
                            };

                            data.ListDictionary.Add(map);
                    }
                   
                }
            }
            catch(Exception e)
            {
                // An exception after the reply was created returns it with the rows added so far,
                // which ParseString marks Ok; an exception before that returns null.
                Logger.Error($"ICallAuctionReplyData ConvertJsonResponseToReplyData error: {e.Message}" , true);
            }
            // Null also results when neither member exists, which ParseString maps to FormatError.
            return data;
        }
    }
}
