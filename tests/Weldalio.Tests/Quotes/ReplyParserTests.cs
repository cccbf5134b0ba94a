using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    /// <summary>
    /// The app area's parsers (internal, so taken by name) over V2 replies that the test makes:
    /// a response-info block, then HD file segments.
    /// </summary>
    public class ReplyParserTests
    {
        private const ushort Text = 0x2000, Long = 0x3000;
        private static readonly System.Reflection.Assembly Library = typeof(DataResponseV2).Assembly;

        private static T Create<T>(string typeName, params object[] args) =>
            (T)Activator.CreateInstance(Library.GetType(typeName, true), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, args, null);

        // Instance id 0 marks a push; the format flag 2 says HD files.
        private static DataResponseV2 Reply(int instanceId, params byte[][] segments)
        {
            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            w.Write(instanceId); w.Write(0u); w.Write(2); w.Write(segments.Length); w.Write(segments.Sum(s => s.Length));
            foreach (var segment in segments)
            {
                w.Write(segment);
            }
            var pack = new BinaryPack();
            pack.FillBody(body.ToArray());
            var reply = new DataResponseV2();
            reply.FromBinaryPack(pack);
            return reply;
        }

        private static readonly (uint, ushort, ushort)[] CodeTimePrice = { (5u, Text, (ushort)16), (0u, Long, (ushort)4), (10u, Long, (ushort)4) };

        private static byte[] Row(string code, int time, int price)
        {
            var bytes = new byte[24];
            Encoding.ASCII.GetBytes(code).CopyTo(bytes, 0);
            BitConverter.GetBytes(time).CopyTo(bytes, 16);
            BitConverter.GetBytes(price).CopyTo(bytes, 20);
            return bytes;
        }

        private static byte[] File(uint timeField, params byte[][] rows)
        {
            var fields = CodeTimePrice.Select((f, i) => i == 1 ? (timeField, f.Item2, f.Item3) : f).ToArray();
            return ReplyFileTests.HdSegment("hd1.0", fields, new byte[0], 24, rows);
        }

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void TickRepliesTakeTheirSecurityFromTheFirstRowAndTradeTimesAsDates()
        {
            var parser = Create<ITickParser>("App.Dispatchers.TickParser");
            var reply = Reply(7, File(56, Row("USHA600000", 1700000000, 1234), Row("USHA600000", 1700000060, 1240)));
            ITickMarketReplyData data = null;

            parser.Parse(null, Create<IResponse>("Snapshots.SecurityResponse", Security.BadSecurity, reply), ref data);

            Assert.Equal(new Security("USHA600000"), data.DataEx[QuoteFields.full_code]);
            Assert.Equal(2, data.Data.Count);
            Assert.Equal(Epoch.AddSeconds(1700000060).ToLocalTime(), data.Data[1][QuoteFields.trade_time]);
            Assert.Equal(1240.0, data.Data[1][QuoteFields.latest]);
        }

        [Fact]
        public void CandleRepliesAreIndexedByTimeAndALaterReplyOverwritesOnlyKnownTimes()
        {
            var parser = Create<ICandleParser>("App.Parsing.CandleParserV2");
            ICandleReplyData data = null;

            parser.Parse(Reply(3, File(1, Row("USZA000001", 1000, 10), Row("USZA000001", 2000, 20))), null, ref data);
            parser.Parse(Reply(4, File(1, Row("USZA000001", 2000, 25), Row("USZA000001", 3000, 30))), null, ref data);

            Assert.Equal(2, data.Data.Count);
            var second = data.TimeToDictionary[Epoch.AddSeconds(2000).ToLocalTime()];
            Assert.Equal(25.0, second[QuoteFields.latest]);
            Assert.False(data.TimeToDictionary.ContainsKey(Epoch.AddSeconds(3000).ToLocalTime()));
            Assert.Equal("USZA000001", data.DataEx[QuoteFields.full_code]);
        }

        [Fact]
        public void SegmentsOfOneReplyMergeRowsOfTheSameCode()
        {
            var reply = Reply(3, File(1, Row("USZA000001", 1000, 10)), File(1, Row("USZA000001", 1000, 10)));

            Assert.Single(reply.GetListDictionary());
        }

        [Fact]
        public void MergingTheSegmentsOfAReplyLeavesItsDataSetAsParsed()
        {
            var reply = Reply(3, File(1, Row("USZA000001", 1000, 10)), File(1, Row("USZA000002", 1000, 20)));

            Assert.Equal(2, reply.AsMergedSingleDataTable().Rows.Count);
            Assert.Single(reply.AsOriginalDataSet().Tables[0].Rows.Cast<System.Data.DataRow>());
        }

        [Fact]
        public void BadRepliesLeaveTheCandleDataAlone()
        {
            var parser = Create<ICandleParser>("App.Parsing.CandleParserV2");
            ICandleReplyData data = null;

            parser.Parse(Reply(3), null, ref data);

            Assert.Null(data);
        }

        [Fact]
        public void TickPushRowsWithoutAVolumeClassAreKept()
        {
            // Built without its constructor, whose names and id come from the string table.
            var dispatcher = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(Library.GetType("Dispatching.TickTraderDetailDispatcher", true));
            var security = new Security("USHA600000");
            var reply = Reply(0, File(56, Row("USHA600000", 1700000000, 1234)));

            var data = (Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData)dispatcher.GetType().GetMethod("BuildQuoteSubscribeData").Invoke(dispatcher, new object[] { reply, security });

            Assert.Equal(1234.0, Assert.Single(data.Data[security])[QuoteFields.latest]);
        }

        [Fact]
        public void ACallAuctionStringReplyThatIsNotJsonGivesNoReplyDataRatherThanAnException()
        {
            // The parser turns a missing reply into the format-error reply data.
            var parser = Create<ICallAuctionParser>("Weldalio.Api.Quotes.Protocols.Dto.Trend.CallAuctionOperation");
            var convert = parser.GetType().GetMethod("ConvertJsonResponseToReplyData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            Assert.Null(convert.Invoke(parser, new object[] { "no auction data" }));
            Assert.Null(convert.Invoke(parser, new object[] { "" }));
        }
    }
}
