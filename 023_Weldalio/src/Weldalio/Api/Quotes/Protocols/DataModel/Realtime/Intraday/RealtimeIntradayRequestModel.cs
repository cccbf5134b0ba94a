/*
 * Three data-only classes describe intraday snapshot requests and hold no logic. Their attributes
 * give each class a request name and an intraday trade_class pair, and give each property a key
 * such as code_list or data_fields. The classes differ in the name and in what they add:
 * last_snapshot adds need_order_book and lang, multi_snapshot adds only lang, and
 * last_ext_snapshot adds neither.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Realtime.Intraday
{
    [Protocol(Weldalio.Gms.Protocolton.Common.ProtocolVersion.V4)]
    [ProtocolJsonGMSReq("last_snapshot")]
    [ProtocolAdditionAttirbute("trade_class", "intraday", ProtocolItemType.ValueReq)]
    class RealtimeIntradayRequestModelV4 : IRealtimeMarketModel, INeedOrderBook
    {
        [ProtocolCodeListV4("code_list")]
        public IEnumerable<Security> Securities { get; set; }

        [ProtocolFieldsV4("data_fields")]
        public IEnumerable<QuoteField> Fields { get; set; }

        /// <summary>
        /// Starts false through default, the same value passed as the attribute's third argument,
        /// so an unset flag and the declared default agree.
        /// </summary>
        [ProtocolNormalBoolV4("need_order_book", ProtocolItemType.ValueReq, false)]
        public bool NeedOrderBook { get; set; } = default;

        /// <summary>
        /// Copied from WeldalioSerialization.Language when the object is built.
        /// </summary>
        [ProtocolNormalV4("lang", ProtocolItemType.ValueReq)]
        public string Language { get; set; } = WeldalioSerialization.Language;
    }

    [Protocol(Weldalio.Gms.Protocolton.Common.ProtocolVersion.V4)]
    [ProtocolJsonGMSReq("multi_snapshot")]
    [ProtocolAdditionAttirbute("trade_class", "intraday", ProtocolItemType.ValueReq)]
    class RealtimeIntradayMultiCodesRequestModelV4 : IRealtimeMarketModel
    {
        [ProtocolCodeListV4("code_list")]
        public IEnumerable<Security> Securities { get; set; }

        [ProtocolFieldsV4("data_fields")]
        public IEnumerable<QuoteField> Fields { get; set; }

        /// <summary>
        /// Takes the shared language when the object is built, as the single-code class does.
        /// </summary>
        [ProtocolNormalV4("lang", ProtocolItemType.ValueReq)]
        public string Language { get; set; } = WeldalioSerialization.Language;
    }

    /// <summary>
    /// Has no Language property, so unlike the other two no lang key is declared on it.
    /// </summary>
    [Protocol(Weldalio.Gms.Protocolton.Common.ProtocolVersion.V4)]
    [ProtocolJsonGMSReq("last_ext_snapshot")]
    [ProtocolAdditionAttirbute("trade_class", "intraday", ProtocolItemType.ValueReq)]
    class RealtimeExtIntradayRequestModelV4 : IRealtimeMarketModel
    {
        [ProtocolCodeListV4("code_list")]
        public IEnumerable<Security> Securities { get; set; }

        [ProtocolFieldsV4("data_fields")]
        public IEnumerable<QuoteField> Fields { get; set; }
    }
}
