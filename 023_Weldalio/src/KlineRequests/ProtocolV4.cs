/*
 * Builds the V4 quote request objects for snapshot, extended snapshot, calculation and fund-flow
 * queries. Each class fills the Fields and Securities it inherits from QuoteRequestBase, and some
 * also set a depth flag and a serializer list, while its attributes carry the request name and a
 * trade_class value of intraday, pre_market or post_market. The snapshot constructors first expand
 * calculated fields into their base fields. The intraday ones then replace the list with what
 * ExtractSerializableFields returns, and most snapshot classes finally strip order-book depth
 * fields from Fields and keep only a boolean saying some were asked for. The classes share no
 * state and need no call order beyond construction.
 */
using System.Collections.Generic;
using System.Linq;
using App.Dispatchers;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Core;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using Snapshots;

#pragma warning disable 1591

namespace KlineRequests
{
    #region last_snapshot

    [Protocol("V4")]
    [ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
    [ProtocolJsonGMSReq("last_snapshot")]
    internal class LastSnapshotRequest : QuoteRequestBase
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this list already exists when the
        /// constructor passes Language to ExtractSerializableFields.
        /// </summary>
        private IList<ISerializer> _language = new List<ISerializer>();
        private bool _needOrderBook;

        public LastSnapshotRequest(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            var filtered = FieldSelector.ExpandCalculatedBaseFields(fields);
            filtered = FieldSelector.ExtractSerializableFields(filtered, Language);
            // Depth fields are dropped from what becomes Fields: if 5 fields remain after the
            // serializable filter and 2 of them have IDs in DepthFieldIds, this list holds 3, the
            // counts 5 and 3 differ, and NeedOrderBook becomes true.
            var needOrderBook = filtered.Where(n => !FieldSelector.DepthFieldIds.Contains(n.FieldID)).ToList();
            NeedOrderBook = filtered.Count != needOrderBook.Count;

            // Depth fields never reach Fields, so their request survives only as the NeedOrderBook
            // value; the untouched securities collection is stored as given.
            Fields = needOrderBook;
            Securities = securities;
        }

        [ProtocolSubSerilizers("extend_fields", "req")]
        public IList<ISerializer> Language { get => _language; set => _language = value; }

        /// <summary>
        /// Set by the constructor from the field comparison; the public setter lets a caller change
        /// it after construction.
        /// </summary>
        [ProtocolNormalBoolV4("need_order_book", "req", false)]
        public bool NeedOrderBook { get => _needOrderBook; set => _needOrderBook = value; }
    }

    #endregion last_snapshot

    #region real_fund_flow

    [Protocol("V4")]
    [ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
    [ProtocolJsonGMSReq("real_fund_flow")]
    internal class RealFundFlowRequest : QuoteRequestBase
    {
        /// <summary>
        /// Fields pass through unchanged, with no expansion, serializable filter or depth split as
        /// in the snapshot requests.
        /// </summary>
        public RealFundFlowRequest(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            Fields = fields;
            Securities = securities;
        }
    }

    #endregion real_fund_flow

    #region real_fund_flow pre_market

    /// <summary>
    /// Same request name and constructor as RealFundFlowRequest; only the trade_class value
    /// differs, here pre_market.
    /// </summary>
    [Protocol("V4")]
    [ProtocolAdditionAttirbute("trade_class", "pre_market", "req")]
    [ProtocolJsonGMSReq("real_fund_flow")]
    internal class PreMarketFundFlowRequest : QuoteRequestBase
    {
        public PreMarketFundFlowRequest(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            Fields = fields;
            Securities = securities;
        }
    }

    #endregion real_fund_flow pre_market

    #region real_fund_flow post_market

    /// <summary>
    /// Same as the other fund-flow requests except that trade_class is post_market.
    /// </summary>
    [Protocol("V4")]
    [ProtocolAdditionAttirbute("trade_class", "post_market", "req")]
    [ProtocolJsonGMSReq("real_fund_flow")]
    internal class PostMarketFundFlowRequest : QuoteRequestBase
    {
        public PostMarketFundFlowRequest(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            Fields = fields;
            Securities = securities;
        }
    }

    #endregion real_fund_flow post_market

    #region multi_last_snapshot

    [Protocol("V4")]
    [ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
    [ProtocolJsonGMSReq("multi_last_snapshot")]
    internal class MultiLastSnapshotRequest : QuoteRequestBase
    {
        private IList<ISerializer> _language = new List<ISerializer>();
        private bool _needOrderBook;

        /// <summary>
        /// Same steps as LastSnapshotRequest, so field expansion, filtering and the depth flag
        /// behave identically under the multi_last_snapshot name.
        /// </summary>
        public MultiLastSnapshotRequest(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            var filtered = FieldSelector.ExpandCalculatedBaseFields(fields);
            filtered = FieldSelector.ExtractSerializableFields(filtered, Language);
            var needOrderBook = filtered.Where(n => !FieldSelector.DepthFieldIds.Contains(n.FieldID)).ToList();
            NeedOrderBook = filtered.Count != needOrderBook.Count;
            Fields = needOrderBook;
            Securities = securities;
        }

        [ProtocolSubSerilizers("extend_fields", "req")]
        public IList<ISerializer> Language { get => _language; set => _language = value; }

        [ProtocolNormalBoolV4("need_order_book", "req", false)]
        public bool NeedOrderBook { get => _needOrderBook; set => _needOrderBook = value; }
    }
    #endregion multi_last_snapshot

    #region last_ext_snapshot

    [Protocol("V4")]
    [ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
    [ProtocolJsonGMSReq("last_ext_snapshot")]
    internal class LastExtSnapshotRequest : QuoteRequestBase
    {
        private IList<ISerializer> _language = new List<ISerializer>();

        public LastExtSnapshotRequest(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            // Expands and filters like the other intraday snapshots but keeps depth fields in
            // Fields, because this class has no need_order_book flag to move them into.
            fields = FieldSelector.ExpandCalculatedBaseFields(fields);
            fields = FieldSelector.ExtractSerializableFields(fields, Language);
            Fields = fields;
            Securities = securities;
        }

        [ProtocolSubSerilizers("extend_fields", "req")]
        public IList<ISerializer> Language { get => _language; set => _language = value; }
    }

    #endregion last_ext_snapshot

    #region last_calc

    [Protocol("V4")]
    [ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
    [ProtocolJsonGMSReq("last_calc")]
    internal class LastCalcRequest : QuoteRequestBase
    {
        /// <summary>
        /// Fields are sent exactly as given, without expanding calculated fields.
        /// </summary>
        public LastCalcRequest(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            Fields = fields;
            Securities = securities;
        }
    }

    #endregion last_calc


    #region last_snapshot pre_market

    [Protocol("V4")]
    [ProtocolAdditionAttirbute("trade_class", "pre_market", "req")]
    [ProtocolJsonGMSReq("last_snapshot")]
    internal class PreMarketLastSnapshotRequest : QuoteRequestBase
    {
        private bool _needOrderBook;

        public PreMarketLastSnapshotRequest(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            // The pre-market snapshot skips ExtractSerializableFields and has no extend_fields
            // list, so every expanded field that is not a depth field is sent.
            fields = FieldSelector.ExpandCalculatedBaseFields(fields);
            var needOrderBook = fields.Where(n => !FieldSelector.DepthFieldIds.Contains(n.FieldID)).ToList();
            // The property named Language holds the depth flag here and is the one marked
            // need_order_book.
            Language = fields.Count != needOrderBook.Count;

            Fields = needOrderBook;
            Securities = securities;
        }


        [ProtocolNormalBoolV4("need_order_book", "req", false)]
        public bool Language { get => _needOrderBook; set => _needOrderBook = value; }
    }

    #endregion last_snapshot pre_market


    #region last_snapshot post_market

    [Protocol("V4")]
    [ProtocolAdditionAttirbute("trade_class", "post_market", "req")]
    [ProtocolJsonGMSReq("last_snapshot")]
    internal class PostMarketLastSnapshotRequest : QuoteRequestBase
    {
        private bool _needOrderBook;

        public PostMarketLastSnapshotRequest(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            // Same steps as the pre-market version; only trade_class differs.
            fields = FieldSelector.ExpandCalculatedBaseFields(fields);
            var needOrderBook = fields.Where(n => !FieldSelector.DepthFieldIds.Contains(n.FieldID)).ToList();
            Language = fields.Count != needOrderBook.Count;

            Fields = needOrderBook;
            Securities = securities;
        }


        [ProtocolNormalBoolV4("need_order_book", "req", false)]
        public bool Language { get => _needOrderBook; set => _needOrderBook = value; }
    }

    #endregion last_snapshot post_market

    #region multi_last_snapshot post_market

    [Protocol("V4")]
    [ProtocolAdditionAttirbute("trade_class", "post_market", "req")]
    [ProtocolJsonGMSReq("multi_last_snapshot")]
    internal class PostMarketMultiLastSnapshotRequest : QuoteRequestBase
    {
        /// <summary>
        /// Readonly and exposed through a getter-only Language, so the depth flag is fixed once the
        /// constructor assigns it.
        /// </summary>
        private readonly bool _needOrderBook;

        public PostMarketMultiLastSnapshotRequest(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            fields = FieldSelector.ExpandCalculatedBaseFields(fields);
            var needOrderBook = fields.Where(n => !FieldSelector.DepthFieldIds.Contains(n.FieldID)).ToList();
            _needOrderBook = fields.Count != needOrderBook.Count;

            Fields = needOrderBook;
            Securities = securities;
        }


        [ProtocolNormalBoolV4("need_order_book", "req", false)]
        public bool Language => _needOrderBook;
    }

    #endregion multi_last_snapshot post_market

    #region multi_last_snapshot pre_market

    [Protocol("V4")]
    [ProtocolAdditionAttirbute("trade_class", "pre_market", "req")]
    [ProtocolJsonGMSReq("multi_last_snapshot")]
    internal class PreMarketMultiLastSnapshotRequest : QuoteRequestBase
    {
        private bool _needOrderBook;

        public PreMarketMultiLastSnapshotRequest(IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields)
        {
            // Same depth split as the other pre-market and post-market snapshots, without the
            // serializable filter.
            fields = FieldSelector.ExpandCalculatedBaseFields(fields);
            var needOrderBook = fields.Where(n => !FieldSelector.DepthFieldIds.Contains(n.FieldID)).ToList();
            Language = fields.Count != needOrderBook.Count;

            Fields = needOrderBook;
            Securities = securities;
        }


        [ProtocolNormalBoolV4("need_order_book", "req", false)]
        public bool Language { get => _needOrderBook; set => _needOrderBook = value; }
    }

    #endregion multi_last_snapshot pre_market
}
