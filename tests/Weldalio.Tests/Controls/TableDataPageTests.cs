using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.Widgets;
using Weldalio.Widgets.WeldalioTable;
using Xunit;

namespace Weldalio.Tests.Controls
{
    /// <summary>
    /// The quote table's shown page (108 WeldalioTableData): pushed values fill its columns for the
    /// listed securities and then update their cells.
    /// </summary>
    [Collection("TableServiceProvider")]
    public class TableDataPageTests
    {
        private static readonly Security Pf = Security.FromString("USHA600000");
        private static readonly Security Ms = Security.FromString("USHA600036");
        public TableDataPageTests()
        {
            var text = new Answering<ITextConvert>(new Dictionary<string, Func<object[], object>>
            {
                ["Convert"] = args => ((IDictionary<Field, object>)args[2])[(Field)args[1]].ToString(),
                ["IsChangeBackGroud"] = _ => null,
            });
            var color = new Answering<IColorKeyConvert>(new Dictionary<string, Func<object[], object>>
            {
                ["GetBrushKey"] = _ => "Brush.DataRise",
            });
            TableServiceProvider.Instance.InitConvert(color.Object, text.Object, null, null, null);
            TableServiceProvider.Instance.RequestService = new Answering<IRequestInterface>(new Dictionary<string, Func<object[], object>>
            {
                ["IsDoubleFieldCellData"] = _ => false,
            }).Object;
        }

        private static IDDtos Header(QuoteField field, string name) => new IDDtos { Type = IDDtosTypes.hq, ID = (int)field.FieldID, FieldName = name };

        private static Dictionary<Security, Dictionary<Field, object>> Push(Security security, params (Field, object)[] values) =>
            new Dictionary<Security, Dictionary<Field, object>> { [security] = values.ToDictionary(it => it.Item1, it => it.Item2) };

        [Fact]
        public void PushesFillTheShownColumnsAndUpdateTheirCellsInPlace()
        {
            var mediator = new TableMediator();
            mediator.SetListSecurities(new List<Security> { Ms, Pf });
            mediator.CurDrawData = new List<DisplayColumnData>
            {
                new DisplayColumnData { FieldIdData = new FieldIdData { Field = QuoteFields.security_name, FieldID = QuoteFields.security_name.FieldID } },
                new DisplayColumnData { FieldIdData = new FieldIdData { Field = QuoteFields.rise_percentage, FieldID = QuoteFields.rise_percentage.FieldID } },
            };
            var headers = new HeadSchemeManager();
            headers.DicFieldIDToIDDtos[QuoteFields.security_name] = Header(QuoteFields.security_name, "名称");
            headers.DicFieldIDToIDDtos[QuoteFields.rise_percentage] = Header(QuoteFields.rise_percentage, "涨幅");
            var data = new WeldalioTableData(mediator) { RequestService = new RequestService() };

            data.UpdatePartData(Push(Pf, (QuoteFields.security_name, "浦发银行"), (QuoteFields.rise_percentage, 10.5)),
                new List<Field> { QuoteFields.security_name, QuoteFields.rise_percentage }, headers);
            var change = mediator.CurDrawData[1].ListCellDataBase.Single();
            // a later push of one field: the same cell shows the new value, the name column keeps its cell
            data.UpdatePartData(Push(Pf, (QuoteFields.rise_percentage, 10.6)), new List<Field> { QuoteFields.rise_percentage }, headers);

            Assert.Equal("浦发银行", mediator.CurDrawData[0].ListCellDataBase.Single().ShowText);
            Assert.Same(change, mediator.CurDrawData[1].ListCellDataBase.Single());
            Assert.Equal(("10.6", Pf), (change.ShowText, change.Security));
            // both pushed fields wait for their columns to be redrawn
            Assert.True(mediator.ConcurrentPushDic.ContainsKey(QuoteFields.rise_percentage) && mediator.ConcurrentPushDic.ContainsKey(QuoteFields.security_name));
        }
    }
}
