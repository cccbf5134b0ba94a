using System.Collections.Generic;
using System.Text.Json;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Table.BaseModel;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The data rules under 108's security grid and its stock pick: the A/H comparison's premium sort, a column
    /// definition's field, and the stock pick's iwencai reply.
    /// </summary>
    public class SecurityGridDataTests
    {
        static readonly Security A = new Security("USHA600000");
        static readonly Security B = new Security("USZA000001");
        static readonly Security C = new Security("USHA601318");

        static Dictionary<Field, object> Premium(double value) => new Dictionary<Field, object> { { QuoteFields.ah_premium_rate, value } };

        [Fact]
        public void PremiumSortPutsSecuritiesWithoutPremiumLastEitherWay()
        {
            var data = new Dictionary<Security, Dictionary<Field, object>> { { A, Premium(12.5) }, { B, Premium(-3) } };

            var descending = new List<Security> { C, B, A };
            descending.Sort(new hk_ah_list_comparer(data, true));
            Assert.Equal(new[] { A, B, C }, descending);

            var ascending = new List<Security> { C, A, B };
            ascending.Sort(new hk_ah_list_comparer(data, false));
            Assert.Equal(new[] { B, A, C }, ascending);
        }

        [Fact]
        public void ColumnFieldIsItsIwencaiFieldElseTheQuoteFieldOfItsId()
        {
            var iwencai = IwencaiField.from_ui_text("涨停原因", "涨停原因");
            Assert.Same(iwencai, list_head_scheme_manager.ParseField(new IDDtos { ID = 10, FieldName = "x", RelatedObj = iwencai }));

            var field = list_head_scheme_manager.ParseField(new IDDtos { ID = (int)QuoteFields.latest.FieldID, FieldName = "最新" });
            Assert.Equal(QuoteFields.latest.FieldID, field.FieldID);
            Assert.Null(list_head_scheme_manager.ParseField(null));
        }

        [Fact]
        public void StockPickReplyGivesItsSecuritiesAndCount()
        {
            var json = "{\"code\":0,\"data\":{\"chunks_info\":[\"市盈率<20\"],\"codes\":[{\"market\":\"USHA\",\"code\":\"600000\"},{\"market\":\"USZA\",\"code\":\"000001\"}]}}";

            var reply = JsonSerializer.Deserialize<WencaiResultDataModel>(json);

            Assert.Equal(0, reply.Code);
            Assert.Equal(2, reply.Data.DatasCount);
            Assert.Equal(A, new Security(reply.Data.Datas[0].Market, reply.Data.Datas[0].Code));
            Assert.Equal("市盈率<20", reply.Data.ChunksInfo[0]);
        }
    }
}
