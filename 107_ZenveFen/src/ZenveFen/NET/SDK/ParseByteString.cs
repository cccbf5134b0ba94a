/*
 * These helpers decode the RequestData bytes of a quotation request into plain values for one
 * request type each. Every method first sets its outputs to null, parses the protobuf message and
 * returns false when a required part is empty. Parser.ParseFrom throws on malformed bytes, and
 * that exception is not caught here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace ZenveFen.NET.SDK
{
    internal static class ParseByteString
    {
        /// <summary>
        /// When this returns false the outputs are not to be used. The sequences are lazy, so they are
        /// evaluated again each time they are enumerated.
        /// </summary>
        public static bool ParseRealtimeRequest(Google.Protobuf.ByteString byteString, out IEnumerable<Security> securities,
            out IEnumerable<QuoteField> fields)
        {
            securities = null;
            fields = null;

            Quotation.RealtimeRequest req = Quotation.RealtimeRequest.Parser.ParseFrom(byteString);
            // If this check fails, the outputs stay null.
            if (req?.Securities == null)
            {
                Logger.Error("RealTiem 请求Security为null", true);
                return false;
            }

            // Each request security becomes a Security built from its market and code. A request
            // with an empty security list is rejected.
            securities = req.Securities.Select(item => new Security(item.Market, item.Code));
            if (!securities.Any())
            {
                Logger.Error("RealTiem 请求Security个数为0", true);
                return false;
            }

            // Every field ID becomes a QuoteField with an empty name, VALUE data type and EQ trade
            // class, whatever the security.
            fields = req.Fields.Select(item => new QuoteField(item, "", FieldDataType.VALUE, TradeClass.EQ));
            if (!fields.Any())
            {
                Logger.Error("RealTiem 请求Field个数为0", true);
                return false;
            }
            return true;
        }


        public static bool ParseKeyboardElfRequest(Google.Protobuf.ByteString byteString, out string code, out IEnumerable<string> markets) 
        {
            code = null;
            markets = null;

            Quotation.KeyboardElfRequest req = Quotation.KeyboardElfRequest.Parser.ParseFrom(byteString);
            // Only a null code is rejected; an empty code passes.
            if (req.Code == null)
                return false;

            code = req.Code;
            // The market list is passed through as it is and may be empty.
            markets = req.Markets;
            return true;
        }

        public static bool ParseFuzzySecuritiesRequest(Google.Protobuf.ByteString byteString, out IEnumerable<string> codes) 
        {
            codes = null;

            var req = Quotation.FuzzySecuritiesRequest.Parser.ParseFrom(byteString);
            // Rejects a request that has no codes.
            if (req.Codes == null || !req.Codes.Any())
                return false;

            codes = req.Codes;
            return true;
        }

        public static bool ParseFilterSecuritiesRequest(Google.Protobuf.ByteString byteString,
            out IEnumerable<Base.Security> quotationSecurities, out IEnumerable<Int32> blocks, out IEnumerable<string> markets) 
        {
            quotationSecurities = null;
            blocks = null;
            markets = null;

            var req = Quotation.FilterSecuritiesRequest.Parser.ParseFrom(byteString);
            // Only the security list is required; blocks and markets may be empty.
            if (req.Securities == null || !req.Securities.Any())
                return false;

            quotationSecurities = req.Securities;
            blocks = req.Blocks;
            markets = req.Markets;
            return true;
        }

        /// <summary>
        /// The security is not checked; the method fails only when no fields were requested.
        /// </summary>
        public static bool ParseTrendDataRequest(Google.Protobuf.ByteString byteString, out Security security, out IEnumerable<QuoteField> fields) 
        {
            var req = Quotation.TrendDataRequest.Parser.ParseFrom(byteString);
            security = null;
            fields = null;

            security = new Security(req.Security.Market, req.Security.Code);
            fields = req.Fields.Select(item => new QuoteField(item, "", FieldDataType.VALUE, TradeClass.EQ));
            if (!fields.Any())
            {
                Logger.Error("TrendData 请求Field个数为0", true);
                return false;
            }
            return true;
        }
    }
}
