using System;
using System.IO;
using Flight.Base;
using Flight.Util;
using Xunit;

namespace Weldalio.Tests.Trading
{
    public class FlightUtilTests
    {
        [Fact]
        public void Xml_settings_are_written_and_read_back_and_a_missing_file_reads_as_null()
        {
            string dir = Path.Combine(Path.GetTempPath(), "flight-xml-" + Guid.NewGuid().ToString("N"));
            var cfg = new TradeAdapterCfg { Address = "tcp://127.0.0.1:0", BrokerAccount = "880001", IsInnerUser = true };

            XmlHelper.WriteXml(dir, "adapter", XmlHelper.XmlSerialize(cfg));
            var read = XmlHelper.XmlDeserialize<TradeAdapterCfg>(dir, "adapter.xml");

            Assert.Equal("880001", read.BrokerAccount);
            Assert.True(read.IsInnerUser);
            Assert.Null(XmlHelper.XmlDeserialize<TradeAdapterCfg>(dir, "missing"));
            Directory.Delete(dir, true);
        }
    }
}
