using Product.Voyager.Trade.TradeProtocol;
using Product.Voyager.Trade.TradeProtocol.HandleCopyHqDataXml;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The trading client's XML records: the XML read past the message head, and the V1 field ids the
    /// quote handlers ask for and answer with.
    /// </summary>
    public class VoyagerTradeXmlTests
    {
        [Fact]
        public void TheRecordsXmlIsReadPastItsHeadAndABrokenOneGivesNone()
        {
            // the head's flag and sizes come first, as the order client writes them (IpcXmlHead)
            var record = "\0\0\0\0\0\0\0\0\u0014\0\0\0\u00c8\0\0\0\u0001\0\0\0<?xml version=\"1.0\" encoding=\"GB2312\"?><message><cmd>xd_exit</cmd></message>\0";

            var document = HqDataXmlParser.GetXmlDocument(record);

            Assert.Equal("message", document.DocumentElement.Name);
            Assert.StartsWith("<?xml", HqDataXmlParser.GetXmlContent(record));
            Assert.Null(HqDataXmlParser.GetXmlDocument("\u0014\0\0\0<message><cmd>"));
            Assert.Null(HqDataXmlParser.GetXmlDocument("no xml"));
        }

        [Fact]
        public void AFieldIsAskedByItsNumberAndAnsweredWithItsV1Type()
        {
            // "new" (20490) is the latest price as a double, "DATETIME" (12289) the time as a long
            Assert.True(FieldTree.fields_map.TryGetValue("NEW", out var latest));
            Assert.Equal(QuoteFields.latest.FieldID, latest.FieldID & 0xFFFF8FFF);
            Assert.True(FieldTree.ids_map.TryGetValue(new QuoteField(1, "", FieldDataType.FLOAT64, TradeClass.Simple), out var timeType));
            Assert.Equal(12289u, 1u | timeType);
            // a field whose V1 id has no type bits (snew) is answered under the id it was asked by
            Assert.True(FieldTree.fields_map.TryGetValue("snew", out var snew));
            Assert.True(FieldTree.ids_map.TryGetValue(snew, out var snewType));
            Assert.Equal(snew.FieldID, snew.FieldID | snewType);
            Assert.False(FieldTree.ids_map.ContainsKey(QuoteFields.prev_close));
        }
    }
}
