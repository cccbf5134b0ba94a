/*
 * Request parameters for the V4 indicator candle request, tagged with its request name and an
 * intraday trade class. It adds calculated fields and a calculate-only flag to the inherited
 * candle parameters.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.DataAccess;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Candle;

[Protocol("V4")]
[ProtocolJsonGMSReq("indicator_kline")]
[ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
internal class CandleIndicatorRequestParametersV4 : BaseCandleRequestQuoteParametersV4, ICandleIndicatorQuoteParameters
{
    [ProtocolCalcFields("calc_fields", "req")]
    public List<CalcFieldsClass> CalcFields { get; set; }
    [ProtocolNormalNumberV4("only_calculate", "req")]
    public bool OnlyCalcData { get; set; }
}
