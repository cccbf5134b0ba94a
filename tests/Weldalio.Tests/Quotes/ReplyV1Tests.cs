using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    /// <summary>
    /// V1 replies that the test makes: after the pack's head, blocks of an UltiDataHead, an
    /// UltiReplyData, the block's text and its data. The layout is internal, so it is taken by name.
    /// </summary>
    public class ReplyV1Tests
    {
        private static readonly System.Reflection.Assembly Library = typeof(UltiReplyData).Assembly;

        internal static byte[] Block(uint id, short subType, string text, byte[] data)
        {
            var head = new UltiDataHead(id, subType, 0);
            var bytes = head.ConvertToByteArray();
            var textBytes = Encoding.ASCII.GetBytes(text);
            var block = new MemoryStream();
            var w = new BinaryWriter(block);
            w.Write(bytes);
            w.Write(textBytes.Length + data.Length); w.Write(textBytes.Length);
            w.Write(textBytes); w.Write(data);
            return block.ToArray();
        }

        internal static object Layout(params byte[][] blocks)
        {
            var pack = new BinaryPack();
            pack.FillBody(blocks.SelectMany(b => b).ToArray());
            return Activator.CreateInstance(Library.GetType("PackLayouts.UltiDataPackLayout", true),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { pack }, null);
        }

        private static object Call(object target, string name) =>
            target.GetType().GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(target, null);

        private static T Get<T>(object target, string name) => (T)target.GetType().GetProperty(name).GetValue(target);

        [Fact]
        public void AReplyIsSplitIntoItsBlocksAndTheLastBlockGivesTheInstanceId()
        {
            var layout = Layout(
                Block(0x00010001, 1, "ret=1,", new byte[] { 1, 2, 3 }),
                Block(0x00010FFF, 1, "ret=2,", new byte[] { 4, 5 }));

            var messages = ((IEnumerable)Call(layout, "ParseMessages")).Cast<object>().ToList();

            Assert.Equal(new[] { "ret=1,", "ret=2," }, messages.Select(m => Get<string>(m, "Text")));
            Assert.Equal(new byte[] { 4, 5 }, Get<byte[]>(messages[1], "Payload"));
            Assert.Equal((short)1, Get<UltiDataHead>(messages[0], "Head").nSubType);
            Assert.Equal(0x00010FFF, (int)Call(layout, "GetInstanceId"));
        }
        private static byte[] Row(string code, int time, int price)
        {
            var row = new byte[24];
            Encoding.ASCII.GetBytes(code).CopyTo(row, 0);
            BitConverter.GetBytes(time).CopyTo(row, 16);
            BitConverter.GetBytes(price).CopyTo(row, 20);
            return row;
        }

        [Fact]
        public void TickRepliesTakeTheSecurityFromTheirRowsAndTimesAsDates()
        {
            var fields = new[] { (5u, (ushort)0x2000, (ushort)16), (1u, (ushort)0x3000, (ushort)4), (10u, (ushort)0x3000, (ushort)4) };
            var file = ReplyFileTests.HdSegment("hd1.0", fields, new byte[0], 24, Row("USHA600000", 1700000000, 1234), Row("USHA600000", 1700000060, 1240)).Skip(4).ToArray();
            var pack = new BinaryPack();
            pack.FillBody(Block(0x00020FFF, 1, "", file));
            var reply = new DataResponseV1();
            reply.FromBinaryPack(pack);
            var parser = (ITickParser)Activator.CreateInstance(Library.GetType("Snapshots.TickParserV1", true), true);
            var response = (IResponse)Activator.CreateInstance(Library.GetType("Snapshots.SecurityResponse", true),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new object[] { Security.BadSecurity, reply }, null);
            ITickMarketReplyData data = null;

            parser.Parse(null, response, ref data);

            Assert.Equal(new Security("USHA600000"), data.DataEx[QuoteFields.full_code]);
            Assert.Equal(2, data.Data.Count);
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(1700000060).ToLocalTime(), data.Data[1][QuoteFields.date_time]);
            Assert.Equal(1240.0, data.Data[1][QuoteFields.latest]);
        }

        [Fact]
        public void CandleRowsAreTimedByTheirPackedMinutesAndALaterReplyRefreshesTheRowOfItsTime()
        {
            var fields = new[] { (5u, (ushort)0x2000, (ushort)16), (1u, (ushort)0x3000, (ushort)4), (10u, (ushort)0x3000, (ushort)4) };
            int minute = (123 << 20) | (11 << 16) | (14 << 11) | (9 << 6) | 31;
            DataResponseV1 Reply(params byte[][] rows)
            {
                var pack = new BinaryPack();
                pack.FillBody(Block(0x00020FFF, 1, "", ReplyFileTests.HdSegment("hd1.0", fields, new byte[0], 24, rows).Skip(4).ToArray()));
                var reply = new DataResponseV1();
                reply.FromBinaryPack(pack);
                return reply;
            }
            var parameters = (ICandleQuoteParameters)Activator.CreateInstance(Library.GetType("Api.Quotes.OrdersLevel.CandleQuoteParameters", true),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, new object[] { new Security("USHA600000"), null, null }, null);
            var parser = (ICandleParser)Activator.CreateInstance(Library.GetType("App.Parsing.CandleParserV1", true), true);
            ICandleReplyData data = null;

            parser.Parse(Reply(Row("USHA600000", minute, 1234), Row("USHA600000", minute + 1, 1240)), parameters, ref data);
            parser.Parse(Reply(Row("USHA600000", minute + 1, 1250)), parameters, ref data);

            Assert.Equal(2, data.Data.Count);
            Assert.Equal(1234.0, data.TimeToDictionary[new DateTime(2023, 11, 14, 9, 31, 0)][QuoteFields.latest]);
            Assert.Equal(1250.0, data.TimeToDictionary[new DateTime(2023, 11, 14, 9, 32, 0)][QuoteFields.latest]);
        }

        [Fact]
        public void AMergedSortReplyGivesItsSecuritiesInOrderAndTheTotalItWasSortedFrom()
        {
            var parser = (ISortParser)Activator.CreateInstance(Library.GetType("App.Parsing.SortMarketParser", true), true);
            var data = parser.CreateReplyData();
            var empty = parser.CreateReplyData();

            parser.Parse(new DataOrderResponseV1 { Securities = new[] { new Security("USZA000001"), new Security("USHA600000") }, Total = 40 }, data);
            parser.Parse(new DataOrderResponseV1 { Total = 3 }, empty);

            Assert.Equal(new[] { new Security("USZA000001"), new Security("USHA600000") }, data.securities);
            Assert.Equal(40u, data.Total);
            Assert.Empty(empty.securities);
        }

        [Fact]
        public void APushWhoseBlockHoldsNoFileGivesAZeroHeadKey()
        {
            var pack = new BinaryPack();
            pack.FillBody(Block(0x00010FFF, 3, "", new byte[0]));
            var reply = new DataResponseV1();
            reply.FromBinaryPack(pack);

            var key = Call(reply, "BuildHeadKey");

            Assert.Equal(Activator.CreateInstance(key.GetType()), key);
        }
    }
}
