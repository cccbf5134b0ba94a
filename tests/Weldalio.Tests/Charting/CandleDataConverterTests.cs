using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>A K-line row's cell text and colour (CandleDataConverter), as the candle tables and bars show it.</summary>
    public class CandleDataConverterTests
    {
        [Fact]
        public void CandleRowCellsTakeTheirColumnColourAndShowDashesWhenMissing()
        {
            var security = new Security(Markets.ShanghaiStockA, "600000");
            var row = new Dictionary<Field, object>();

            var open = CandleDataConverter.GetDisplayTextAndForegroundKey(security, QuoteFields.open, row);
            var close = CandleDataConverter.GetDisplayTextAndForegroundKey(security, QuoteFields.close, row);
            var amount = CandleDataConverter.GetDisplayTextAndForegroundKey(security, QuoteFields.transaction_amount, row);

            Assert.Equal("--", open.Key);
            Assert.Equal(BrushKeys.DataFall, open.Value);
            Assert.Equal(BrushKeys.DataRise, close.Value);
            Assert.Equal("--", amount.Key);
            Assert.Equal(BrushKeys.DataUnchanged, amount.Value);
        }
    }
}
