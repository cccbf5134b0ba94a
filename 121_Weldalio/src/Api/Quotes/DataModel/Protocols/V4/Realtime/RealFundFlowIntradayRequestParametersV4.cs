/*
 * Request parameters for the V4 "real_fund_flow" request with trade_class "intraday". The
 * constructor stores the given securities and fields unchanged, with no calc or order-book
 * filtering.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime
{
    /// <summary>
    /// 实时资金流向协议
    /// </summary>
    [Protocol("V4"), ProtocolJsonGMSReq("real_fund_flow"), ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
    internal class RealFundFlowIntradayRequestParametersV4 : BaseRealtimeQuoteParametersV4
    {
        public RealFundFlowIntradayRequestParametersV4(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            Fields = fields;
            Securities = securities;
        }
    }
}
