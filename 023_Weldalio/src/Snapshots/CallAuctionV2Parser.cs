/*
 * Turns a DataResponseV2 into a call auction reply and handles two payload shapes. Parse filters
 * out bad, mistyped and timed-out responses, sends HX file payloads to ParseHX and sends string
 * payloads to ParseJson. A response that is neither leaves the reply untouched. ParseHX fills or
 * creates the reply from the field rows, while ParseJson always replaces the reply with the one
 * AsListDictionary builds from the JSON text.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Text;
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
    internal class CallAuctionV2Parser : ICallAuctionParser
    {
        public ICallAuctionReplyData CreateReplyData(Security security)
            => new BusinessReplyData(security);

        public void Parse(IResponse response, ref ICallAuctionReplyData data)
        {
            if (response.IsBad) return;
            if (response is not DataResponseV2 dataResponse) return;
            if (dataResponse.IsTimeOutResponse)
            {
                data = CreateReplyData(Security.BadSecurity);
                data.ErrorCode = BussinessResponseCode.ResponseTimeout;
            }
            else if (dataResponse.IsHxFile)
            {
                ParseHX(dataResponse, ref data);
            }
            else if (dataResponse.IsString)
            {
                ParseJson(dataResponse, ref data);
            }
        }

        private void ParseJson(DataResponseV2 dataResponse, ref ICallAuctionReplyData data)
        {
            var result = AsListDictionary(dataResponse.AsString());
            if (result == null)
            {
                data = CreateReplyData(Security.BadSecurity);
                data.ErrorCode = BussinessResponseCode.ResponseSourceFormatError;
            }
            else
            {
                // The parsed reply replaces whatever the caller passed in, so on the JSON path an
                // existing reply is never reused, unlike in ParseHX.
                data = result;
                data.ErrorCode = BussinessResponseCode.Ok;
            }
        }

        private void ParseHX(DataResponseV2 dataResponse, ref ICallAuctionReplyData data)
        {
            var listDictionary = QuoteResponseExtensions.AsFieldDictionaries(dataResponse);
            var dictDataFields = dataResponse.GetExtraDic();
            // full_code comes from the response's extra dictionary, not from the first row. The
            // rest of the flow matches the DataResponseV1 parser: an existing reply keeps its
            // security and receives the new rows, a null reply is built from a string code, and
            // anything else becomes a format error.
            if (dictDataFields.TryGetValue(QuoteFields.full_code, out var securityCode))
            {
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


        ICallAuctionReplyData AsListDictionary(string data)
        {
            ICallAuctionReplyData ReplyData = null;
            // Malformed JSON is logged here and yields no reply, like a body without either key.
            try
            {
                using (var jsonObj = JsonDocument.Parse(data))
                {
                    // The first of the two property names that is present wins. If neither exists,
                    // the method returns null and ParseJson reports a format error.
                    if (jsonObj.RootElement.TryGetProperty(StringTable.Text125(), out var jsonElement) ||
                        jsonObj.RootElement.TryGetProperty(StringTable.Text126(), out jsonElement))
                    {
                        // EnumerateArray throws if the property is not an array. That happens
                        // before the reply is created, so the catch below returns null.
                        var dataArrays = jsonElement.EnumerateArray();

                        ReplyData = CreateReplyData(Security.FromString(StringTable.Text127()));

                        foreach (var value in dataArrays)
                        {
                            // Each array element becomes one row of four fields. Each field is
                            // read through JsonElement.ToString, which gives a JSON string's value
                            // or a number's raw text, and is then converted by ValueAsInt32 or
                            // ValueAsDouble.
                            var dictionary = new Dictionary<Field, dynamic>();
                            dictionary[QuoteFields.date_time] =
                                value.GetProperty(StringTable.Text128()).ToString().ValueAsInt32();
                            dictionary[QuoteFields.latest] = value.GetProperty(StringTable.Text129()).ToString().ValueAsDouble();
                            dictionary[QuoteFields.latest_transaction_volume] =
                                value.GetProperty(StringTable.Text130()).ToString().ValueAsDouble();
                            dictionary[QuoteFields.lead_index] =
                                value.GetProperty(StringTable.Text131()).ToString().ValueAsDouble();
                            ReplyData.ListDictionary.Add(dictionary);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(StringTable.Text132() + e.Message, true);
                // An exception after the reply exists, such as a row missing one of the four
                // properties, returns the rows added so far, and ParseJson then marks that partial
                // reply Ok.
                return ReplyData;
            }

            return ReplyData;
        }
    }
}
