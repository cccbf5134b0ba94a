/*
 * Two data-only classes describe pre-market snapshot requests and match the intraday ones except
 * that their trade_class pair is pre_market. The last_snapshot class carries code_list,
 * data_fields, need_order_book and lang keys; the multi_snapshot class has the same keys without
 * need_order_book.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Realtime.PreMarket
{
    [Protocol(Weldalio.Gms.Protocolton.Common.ProtocolVersion.V4)]
    [ProtocolJsonGMSReq("last_snapshot")]
    [ProtocolAdditionAttirbute("trade_class", "pre_market", ProtocolItemType.ValueReq)]
    class RealtimePreMarketRequestModelV4 : IRealtimeMarketModel, INeedOrderBook
    {
        [ProtocolCodeListV4("code_list")]
        public IEnumerable<Security> Securities { get; set; }

        [ProtocolFieldsV4("data_fields")]
        public IEnumerable<QuoteField> Fields { get; set; }

        /// <summary>
        /// Both the default initialiser and the attribute's third argument give false, so this
        /// stays false unless a caller sets it.
        /// </summary>
        [ProtocolNormalBoolV4("need_order_book", ProtocolItemType.ValueReq, false)]
        public bool NeedOrderBook { get; set; } = default;

        /// <summary>
        /// Copied from WeldalioSerialization.Language when the object is built. A later change to
        /// that setting does not reach requests that already exist.
        /// </summary>
        [ProtocolNormalV4("lang", ProtocolItemType.ValueReq)]
        public string Language { get; set; } = WeldalioSerialization.Language;
    }

    [Protocol(Weldalio.Gms.Protocolton.Common.ProtocolVersion.V4)]
    [ProtocolJsonGMSReq("multi_snapshot")]
    [ProtocolAdditionAttirbute("trade_class", "pre_market", ProtocolItemType.ValueReq)]
    class RealtimePreMarketMultiCodesRequestModelV4 : IRealtimeMarketModel
    {
        [ProtocolCodeListV4("code_list")]
        public IEnumerable<Security> Securities { get; set; }

        [ProtocolFieldsV4("data_fields")]
        public IEnumerable<QuoteField> Fields { get; set; }

        /// <summary>
        /// Also takes the shared language at construction, as the single-code class does.
        /// </summary>
        [ProtocolNormalV4("lang", ProtocolItemType.ValueReq)]
        public string Language { get; set; } = WeldalioSerialization.Language;
    }
}
