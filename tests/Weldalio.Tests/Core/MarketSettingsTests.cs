using System;
using System.IO;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.DataModel.XmlModel.MarketStruc;
using Xunit;

namespace Weldalio.Tests.Core
{
    /// <summary>The market settings file that DataCenter.Initialize loads into the market table.</summary>
    public class MarketSettingsTests
    {
        [Fact]
        public void MarketsTakeTheirOldIdAndDigitsFromTheSettingsFile()
        {
            var shipped = WeldalioMarketInfoStruc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DataCenter.MarketSettingsFileName));
            Assert.Equal(17, shipped.MarketInfos.Single(m => m.Id == "USHA").ToMarketInfo().OldID);
            Assert.Equal(0, shipped.MarketInfos.Single(m => m.Id == "USHB").ToMarketInfo().OldID);

            var file = Path.GetTempFileName();
            var market = Market.Parse("UTQA");
            try
            {
                File.WriteAllText(file, "<Weldalio><Market id=\"UTQA\" old_id=\"29440\" ShareCountPerUnit=\"10\" DecimalDigits=\"2\" " +
                    "DefaultAxisYType=\"Percent\" TradeTime=\"09:30:00.000,11:30:00.000\"><Name zh-cn=\"试\" /></Market></Weldalio>");
                DataModelConstants.LoadMarketDictionary(file);
                Assert.Equal(market, Market.ParseFromOldID((short)29440));
                Assert.Equal(2u, market.Info.DecimalDigits);
                Assert.Equal(10u, market.Info.ShareCountPerUnit);
                Assert.Equal(AxisYType.Percent, market.Info.DefaultAxisYType);
                Assert.Equal("试", market.Info.Name.Zh_Cn);
                Assert.Equal(new TimeSpan(11, 30, 0), market.Info.TradeTime.Single().stop.TimeOfDay);
            }
            finally
            {
                DataModelConstants.MarketDictionary.TryRemove(market, out _);
                File.Delete(file);
            }
        }
    }
}
