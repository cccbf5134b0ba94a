using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Xunit;

namespace Weldalio.Tests.Controls
{
    /// <summary>
    /// The latest-price cell of the quotation table: it flashes a rise or fall background when the
    /// price moves and stops when it holds.
    /// </summary>
    [Collection("TableServiceProvider")]
    public class CellDataTests
    {
        private static readonly Security Security = Security.FromString("USHB900901");

        public CellDataTests()
        {
            // the host's converters: the value's own text, one colour
            var text = new Answering<ITextConvert>(new Dictionary<string, Func<object[], object>>
            {
                ["Convert"] = args => ((IDictionary<Field, object>)args[2])[(Field)args[1]].ToString(),
            });
            var color = new Answering<IColorKeyConvert>(new Dictionary<string, Func<object[], object>>
            {
                ["GetBrushKey"] = _ => "Gray",
            });
            TableServiceProvider.Instance.InitConvert(color.Object, text.Object, null, null);
        }

        private static Dictionary<Field, object> Latest(string value) => new Dictionary<Field, object> { [QuoteFields.latest] = value };

        private static LatestCellData Cell(string value) =>
            new LatestCellData(Security, QuoteFields.latest, Latest(value), new IDDtos(), new CellDataStyle { FontSize = 12 }, null);

        [Fact]
        public void ThePriceFlashesUpOnARiseDownOnAFallAndStopsWhenItHolds()
        {
            var cell = Cell("10.00");
            Assert.Null(cell.Extra);

            cell.ResetCellData(QuoteFields.latest, Latest("10.50"), new IDDtos());
            Assert.Equal(("10.50", "Gray", "Rise_Brush", 12.0), (cell.ShowText, cell.ForegroundKey, cell.Extra.ForegroundKey, cell.Extra.FontSize));
            // a flashing cell asks to be redrawn even when its text stays
            Assert.True(cell.IsNeedUpdate(Security, QuoteFields.latest, Latest("10.50"), new IDDtos()));

            cell.ResetCellData(QuoteFields.latest, Latest("10.20"), new IDDtos());
            Assert.Equal("fall_Brush", cell.Extra.ForegroundKey);

            cell.ResetCellData(QuoteFields.latest, Latest("10.20"), new IDDtos());
            Assert.Null(cell.Extra);
            Assert.False(cell.IsNeedUpdate(Security, QuoteFields.latest, Latest("10.20"), new IDDtos()));
        }

        [Fact]
        public void TextThatIsNoPriceLeavesTheFlashAsItWas()
        {
            var cell = Cell("10.00");
            cell.ResetCellData(QuoteFields.latest, Latest("9.80"), new IDDtos());

            cell.ResetCellData(QuoteFields.latest, Latest("--"), new IDDtos());

            Assert.Equal(("--", "fall_Brush"), (cell.ShowText, cell.Extra.ForegroundKey));
        }
    }
}
