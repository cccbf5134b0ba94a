using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Google.Protobuf;
using Quotation;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Sdks
{
    /// <summary>
    /// The quotation requests that a ZenveFen page sends as protobuf bytes, read back by the SDK's
    /// ParseByteString (internal to the SDK, so it is reached by name).
    /// </summary>
    public class ZenveFenRequestParsingTests
    {
        /// <summary>Calls ParseByteString.method on the request's bytes; returns its result and its out values.</summary>
        private static bool Parse(string method, IMessage request, out object[] outputs)
        {
            Type parser = typeof(RealtimeRequest).Assembly.GetType("ZenveFen.NET.SDK.ParseByteString", true);
            MethodInfo parse = parser.GetMethod(method, BindingFlags.Public | BindingFlags.Static);
            var args = new object[parse.GetParameters().Length];
            args[0] = request.ToByteString();
            bool ok = (bool)parse.Invoke(null, args);
            outputs = args.Skip(1).ToArray();
            return ok;
        }

        private static Base.Security Sec(string market, string code) => new Base.Security { Market = market, Code = code };

        [Fact]
        public void RealtimeRequestBytesGiveTheSecuritiesAndValueFields()
        {
            var request = new RealtimeRequest { Securities = { Sec("USHA", "600000"), Sec("USZA", "000001") }, Fields = { 10u, 199112u } };

            Assert.True(Parse("ParseRealtimeRequest", request, out object[] result));

            var securities = ((IEnumerable<Security>)result[0]).ToList();
            Assert.Equal(new[] { "600000", "000001" }, securities.Select(s => s.Code.ToString()));
            Assert.Equal(Market.Parse("USZA"), securities[1].Market);
            var fields = ((IEnumerable<QuoteField>)result[1]).ToList();
            Assert.Equal(new uint[] { 10, 199112 }, fields.Select(f => f.FieldID));
            Assert.All(fields, f => Assert.Equal(FieldDataType.VALUE, f.DataType));
            Assert.All(fields, f => Assert.Equal(TradeClass.EQ, f.FieldTradeClass));
        }

        [Fact]
        public void RealtimeRequestWithoutSecuritiesOrFieldsIsRefused()
        {
            Assert.False(Parse("ParseRealtimeRequest", new RealtimeRequest { Fields = { 10u } }, out object[] noSecurities));
            Assert.Null(noSecurities[1]);

            Assert.False(Parse("ParseRealtimeRequest", new RealtimeRequest { Securities = { Sec("USHA", "600000") } }, out _));
        }

        [Fact]
        public void TrendRequestNeedsFieldsAndThrowsWithoutASecurity()
        {
            Assert.True(Parse("ParseTrendDataRequest", new TrendDataRequest { Security = Sec("USZA", "000001"), Fields = { 10u } }, out object[] result));
            Assert.Equal("000001", ((Security)result[0]).Code.ToString());

            Assert.False(Parse("ParseTrendDataRequest", new TrendDataRequest { Security = Sec("USZA", "000001") }, out _));
            var missing = Assert.Throws<TargetInvocationException>(() => Parse("ParseTrendDataRequest", new TrendDataRequest { Fields = { 10u } }, out _));
            Assert.IsType<NullReferenceException>(missing.InnerException);
        }

        [Fact]
        public void SearchRequestsGiveTheirTermsAndRefuseEmptyLists()
        {
            Assert.True(Parse("ParseKeyboardElfRequest", new KeyboardElfRequest { Code = "60", Markets = { "USHA" } }, out object[] elf));
            Assert.Equal("60", elf[0]);
            Assert.Equal(new[] { "USHA" }, (IEnumerable<string>)elf[1]);

            Assert.True(Parse("ParseFuzzySecuritiesRequest", new FuzzySecuritiesRequest { Codes = { "600000" } }, out object[] fuzzy));
            Assert.Equal(new[] { "600000" }, (IEnumerable<string>)fuzzy[0]);
            Assert.False(Parse("ParseFuzzySecuritiesRequest", new FuzzySecuritiesRequest(), out _));

            var filter = new FilterSecuritiesRequest { Securities = { Sec("USHA", "600000") }, Blocks = { 7 }, Markets = { "USHA" } };
            Assert.True(Parse("ParseFilterSecuritiesRequest", filter, out object[] filtered));
            Assert.Equal("600000", ((IEnumerable<Base.Security>)filtered[0]).Single().Code);
            Assert.Equal(new[] { 7 }, (IEnumerable<int>)filtered[1]);
            Assert.False(Parse("ParseFilterSecuritiesRequest", new FilterSecuritiesRequest { Blocks = { 7 } }, out _));
        }
    }
}
