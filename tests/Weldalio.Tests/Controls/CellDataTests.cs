using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Xunit;

namespace Weldalio.Tests.Controls
{
    /// <summary>
    /// Cells of the quotation table: the latest price flashes a rise or fall background when it
    /// moves and stops when it holds; a two-field cell shows its linked field's value in brackets.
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

        [Fact]
        public void AnAShareAtItsLimitIsUnderlinedUntilItsPriceTurnsToDashes()
        {
            var pool = new Answering<Weldalio.Core.Interfaces.DataAccess.DataFetch.DataProviders.IDataPoolProvider>(new Dictionary<string, Func<object[], object>>
            {
                ["GetDoubleValue"] = args => (QuoteField)args[1] == QuoteFields.upperlim ? 11.0 : 9.0,
            });
            var providers = new Answering<Weldalio.Core.Interfaces.DataAccess.DataProviders.IDataProviders>(new Dictionary<string, Func<object[], object>>
            {
                ["get_DataPoolProvider"] = _ => pool.Object,
            });
            var accessor = new Answering<Weldalio.Core.Interfaces.Interface.DataAccess.IDataAccessor>(new Dictionary<string, Func<object[], object>>
            {
                ["get_DataProviders"] = _ => providers.Object,
            });
            var context = new Answering<Weldalio.Context.IWeldalioContext>(new Dictionary<string, Func<object[], object>>
            {
                ["get_DataAccessor"] = _ => accessor.Object,
            });
            var text = new Answering<ITextConvert>(new Dictionary<string, Func<object[], object>>
            {
                ["Convert"] = args => ((IDictionary<Field, object>)args[2])[(Field)args[1]].ToString(),
                ["IsLimitUpOrLimitDown"] = args => (double)args[1] == (double)args[2] || (double)args[1] == (double)args[3],
            });
            var color = new Answering<IColorKeyConvert>(new Dictionary<string, Func<object[], object>>
            {
                ["GetBrushKey"] = _ => "Gray",
            });
            TableServiceProvider.Instance.InitConvert(color.Object, text.Object, null, null);
            var before = TableServiceProvider.Instance.WeldalioContext;
            TableServiceProvider.Instance.WeldalioContext = context.Object;
            try
            {
                var cell = new LatestCellData(Security.FromString("USHA600000"), QuoteFields.latest, Latest("11.00"), new IDDtos(), new CellDataStyle { FontSize = 12 }, null);
                Assert.True(cell.IsUnderline);

                cell.ResetCellData(QuoteFields.latest, Latest("--"), new IDDtos());

                Assert.False(cell.IsUnderline);
            }
            finally
            {
                TableServiceProvider.Instance.WeldalioContext = before;
            }
        }

        [Fact]
        public void ATwoFieldCellShowsItsLinkedFieldAndNaNAsZero()
        {
            var server = new Answering<IRequestInterface>(new Dictionary<string, Func<object[], object>>
            {
                ["FindFieldByPrimaryKey"] = _ => new List<QuoteField> { QuoteFields.upperlim, QuoteFields.lowerlim },
            });
            var data = new Dictionary<Field, object> { [QuoteFields.latest] = "10.00", [QuoteFields.upperlim] = 11.5 };
            var cell = new DoubleFieldCellData(Security, QuoteFields.latest, data, new IDDtos(), server.Object, new CellDataStyle { FontSize = 12 }, null);
            Assert.Equal(("10.00", "11.5", QuoteFields.upperlim), (cell.ShowText, cell.Extra.ShowText, (QuoteField)cell.Extra.Field));

            data[QuoteFields.upperlim] = double.NaN;
            cell.ResetCellData(QuoteFields.latest, data, new IDDtos());
            Assert.Equal("0", cell.Extra.ShowText);

            // a value that is no number leaves the last one shown
            data[QuoteFields.upperlim] = "--";
            cell.ResetCellData(QuoteFields.latest, data, new IDDtos());
            Assert.Equal("0", cell.Extra.ShowText);
        }
    }
}
