using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Xunit;

namespace Weldalio.Tests.Quotes
{
    /// <summary>HD reply files read through their readers (HxFile, HdFile).</summary>
    public class ReplyFileTests
    {
        private const ushort Text = 0x2000, Long = 0x3000, PackedLong = 0x7000;
        // 12345 with three decimals moved (exponent 2, divide): 123.45.
        private const uint PackedPrice = 12345u | (2u << 28) | (1u << 31);

        // One data segment: its length, then the HD file (flag, descriptors, index, records).
        internal static byte[] HdSegment(string version, (uint id, ushort type, ushort width)[] fields, byte[] index, int recordLength, params byte[][] records)
        {
            var file = new MemoryStream();
            var w = new BinaryWriter(file);
            int headSize = 16 + fields.Length * 8 + index.Length;
            w.Write(Encoding.ASCII.GetBytes(version.PadRight(5, '\0')));
            w.Write((byte)(headSize >> 18));
            w.Write((byte)records.Length); w.Write((byte)0); w.Write((byte)0);
            w.Write((byte)0);
            w.Write((ushort)headSize);
            w.Write((ushort)recordLength);
            w.Write((ushort)(fields.Length | ((headSize >> 16) & 3) << 14));
            foreach (var f in fields)
            {
                w.Write(f.id); w.Write(f.type); w.Write(f.width);
            }
            w.Write(index);
            foreach (var record in records)
            {
                w.Write(record);
            }
            return BitConverter.GetBytes((int)file.Length).Concat(file.ToArray()).ToArray();
        }

        private static byte[] Quote(string code, uint price, int volume)
        {
            var bytes = new byte[24];
            Encoding.ASCII.GetBytes(code).CopyTo(bytes, 0);
            BitConverter.GetBytes(price).CopyTo(bytes, 16);
            BitConverter.GetBytes(volume).CopyTo(bytes, 20);
            return bytes;
        }

        private static readonly (uint, ushort, ushort)[] QuoteFieldsOfFile = { (5u, Text, (ushort)16), (10u, PackedLong, (ushort)4), (13u, Long, (ushort)4) };

        private static Dictionary<Security, Dictionary<Field, object>> BySecurity(HxFile file)
        {
            var data = new Dictionary<Security, Dictionary<Field, object>>();
            file.RecordToDic(data);
            return data;
        }

        [Fact]
        public void QuoteRecordsOfAFileReadBySecurityAndTable()
        {
            var file = new HxFile(HdSegment("hd1.0", QuoteFieldsOfFile, new byte[0], 24,
                Quote("USHA600000", PackedPrice, 300), Quote("USZA000001", 0x08000001u, -5)), 0, HxLongConversion.AsResponse);

            var bySecurity = BySecurity(file);
            Assert.Equal(2, bySecurity.Count);
            var first = bySecurity[new Security("USHA600000")];
            Assert.Equal(123.45, (double)first[QuoteFields.latest], 6);
            Assert.Equal(300.0, first[QuoteFields.transaction_volume]);
            // Sign bit (27) set, exponent 0, multiply: -1.
            Assert.Equal(-1.0, (double)bySecurity[new Security("USZA000001")][QuoteFields.latest]);

            var table = file.AsDataTable();
            Assert.Equal(new[] { "Field_5", "Field_10", "Field_13" }, table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("USZA000001", table.Rows[1]["Field_5"]);
        }

        [Fact]
        public void MarkedValuesReadAsThePushOrTheResponseMarksThem()
        {
            byte[] segment = HdSegment("hd1.0", QuoteFieldsOfFile, new byte[0], 24,
                Quote("USHA600000", 0xFFFFFFFFu, unchecked((int)0x80000000u)));

            var pushed = BySecurity(new HxFile(segment, 0, HxLongConversion.AsPush))[new Security("USHA600000")];
            Assert.Equal(double.MinValue, pushed[QuoteFields.latest]);
            Assert.True(double.IsNaN((double)pushed[QuoteFields.transaction_volume]));

            var answered = BySecurity(new HxFile(segment, 0, HxLongConversion.AsResponse))[new Security("USHA600000")];
            Assert.True(double.IsNaN((double)answered[QuoteFields.latest]));
            Assert.True(double.IsNaN((double)answered[QuoteFields.transaction_volume]));
        }

        [Fact]
        public void ShortAndOverlongFilesAreBad()
        {
            // Two records announced, one held.
            byte[] twoRecords = HdSegment("hd1.0", QuoteFieldsOfFile, new byte[0], 24, Quote("USZA000002", PackedPrice, 1), Quote("USZA000003", PackedPrice, 1));
            byte[] shortFile = twoRecords.Take(twoRecords.Length - 24).ToArray();
            BitConverter.GetBytes(shortFile.Length - 4).CopyTo(shortFile, 0);
            // Fields wider than the record.
            byte[] overlong = HdSegment("hd1.0", QuoteFieldsOfFile, new byte[0], 20, new byte[20]);

            Assert.True(new HxFile(shortFile, 0, HxLongConversion.AsResponse).IsBad);
            Assert.True(new HxFile(overlong, 0, HxLongConversion.AsResponse).IsBad);
            Assert.Null(new HxFile(overlong, 0, HxLongConversion.AsResponse).AsDataTable());
        }

        [Fact]
        public void OrderQueuesReadWithTheSecurityOfTheirIndex()
        {
            // Index: one run of two records for market 17, code 600000.
            var index = new MemoryStream();
            var w = new BinaryWriter(index);
            w.Write(1);
            w.Write((byte)17); w.Write(Encoding.ASCII.GetBytes("600000".PadRight(15, '\0'))); w.Write(0); w.Write(2);
            byte[] Order(int time, params int[] volumes)
            {
                var rank = new[] { time, unchecked((int)PackedPrice), 9, 1, 2, volumes.Length }.SelectMany(BitConverter.GetBytes);
                return rank.Concat(volumes.SelectMany(BitConverter.GetBytes)).Concat(new byte[4 * (3 - volumes.Length)]).ToArray();
            }

            var orders = new HdFile(HdSegment("hd1.0", new[] { (10u, PackedLong, (ushort)4) }, index.ToArray(), 36, Order(930, 100, 200), Order(931, 5, 6, 7)), 0)
                .AsStockOrderDataList();

            Assert.Equal(2, orders.Count);
            Assert.All(orders, order => Assert.Equal(("600000", (byte)17), (order.code, order.Market)));
            Assert.Equal(new[] { 100, 200 }, orders[0].volumes);
            Assert.Equal(new[] { 5, 6, 7 }, orders[1].volumes);
            Assert.Equal(931, orders[1].info.m_lTime);
        }
    }
}
