using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Xunit;

namespace Weldalio.Tests.Controls
{
    /// <summary>
    /// A quote table's row made from a reply's fields by the table's cell factory: the name cell takes
    /// the self-stock brush when the colour rule gives none and carries the alert bell while the alert
    /// service watches the security; other fields get their own cell kinds or the plain cell.
    /// </summary>
    [Collection("TableServiceProvider")]
    public class TableRowCellsTests
    {
        private static readonly Security Watched = Security.FromString("USHA600000");
        private static readonly Security Plain = Security.FromString("USZA000001");

        public TableRowCellsTests()
        {
            var text = new Answering<ITextConvert>(new Dictionary<string, Func<object[], object>>
            {
                ["Convert"] = args => ((IDictionary<Field, object>)args[2])[(Field)args[1]].ToString(),
                ["IsChangeBackGroud"] = _ => null,
            });
            // no colour rule for the name column; the others rise
            var color = new Answering<IColorKeyConvert>(new Dictionary<string, Func<object[], object>>
            {
                ["GetBrushKey"] = args => (Field)args[1] == QuoteFields.security_name ? null : "Brush.DataRise",
            });
            var selfStock = new Answering<ISelfStockInterface>(new Dictionary<string, Func<object[], object>>
            {
                ["IsSelfStock"] = args => Watched.Equals(args[0]),
            });
            var warn = new Answering<IStockWarnInterface>(new Dictionary<string, Func<object[], object>>
            {
                ["Contains"] = args => Watched.Equals(args[0]),
                ["GetBellType"] = _ => ImageType.DisAble,
            });
            TableServiceProvider.Instance.InitConvert(color.Object, text.Object, null, selfStock.Object, warn.Object);
        }

        // the quote server: no field takes a second value
        private static readonly IRequestInterface Server = new Answering<IRequestInterface>(new Dictionary<string, Func<object[], object>>
        {
            ["IsDoubleFieldCellData"] = _ => false,
        }).Object;

        private static CellDataBase Cell(Security security, Field field, Dictionary<Field, object> reply) =>
            WeldalioTableCellDataFactory.CreateSingleCellData(security, field, reply, new IDDtos(), Server, new CellDataStyle { FontSize = 12 }, null);

        [Fact]
        public void ARowIsFilledFromTheReplysFields()
        {
            var reply = new Dictionary<Field, object> { [QuoteFields.security_name] = "浦发银行", [QuoteFields.rise_percentage] = "1.25" };

            var name = Assert.IsType<SecurityNameCellData>(Cell(Watched, QuoteFields.security_name, reply));
            var change = Cell(Watched, QuoteFields.rise_percentage, reply);

            Assert.Equal(("浦发银行", "Brush.SelfSecurityName", ImageType.DisAble), (name.ShowText, name.ForegroundKey, name.BellType));
            Assert.Equal(new[] { "DrawingGroup.AlertDisAble" }, name.ImageKey);
            Assert.Equal((typeof(CellDataBase), "1.25", "Brush.DataRise"), (change.GetType(), change.ShowText, change.ForegroundKey));
        }

        [Fact]
        public void ASecurityNobodyWatchesHasNoBellAndThePlainNameBrush()
        {
            var reply = new Dictionary<Field, object> { [QuoteFields.security_name] = "平安银行" };

            var name = (SecurityNameCellData)Cell(Plain, QuoteFields.security_name, reply);

            Assert.Equal(("Brush.SecurityName", ImageType.None), (name.ForegroundKey, name.BellType));
            Assert.Empty(name.ImageKey);
        }
    }
}
