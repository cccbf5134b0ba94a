using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks the quote server for the last count trades of a security up to an end time (none: up to
    /// the latest; an end of 0 with a count of 0: the whole day); the reply is a
    /// TradeHistoryReplyData.
    /// </summary>
    public class TradeHistoryRequestArgs : RequestArgs
    {
        public TradeHistoryRequestArgs(Security security, int count, IEnumerable<Field> fields)
            : this(security, 0, count, fields)
        {
        }

        public TradeHistoryRequestArgs(Security security, int end, int count, IEnumerable<Field> fields)
        {
            this.security = security;
            this.end = end;
            this.count = count;
            this.fields = fields?.ToList() ?? new List<Field>();
        }

        public TradeHistoryRequestArgs(Security security, DateTime end_time, int count, IEnumerable<Field> fields)
            : this(security, 0, count, fields)
        {
            this.end_time = end_time;
        }

        public Security security { get; }

        public int end { get; }

        public DateTime? end_time { get; }

        public int count { get; }

        public List<Field> fields { get; }

        public override bool IsBad
        {
            get { return Security.IsNullOrBad(security) || fields.Count == 0 || count < 0; }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new TradeHistoryRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>
    /// The trades a TradeHistoryRequestArgs request got, oldest first: each the trade's time and the
    /// values of the fields asked.
    /// </summary>
    public class TradeHistoryReplyData : ReplyData
    {
        public TradeHistoryReplyData(Weldalio.Core.TradeHistoryReplyData reply)
        {
            data = reply.data.Select(it => Tuple.Create(it.date_time, it.values)).ToList();
        }

        public List<Tuple<DateTime, Dictionary<Field, FieldValue>>> data { get; }
    }

    /// <summary>
    /// The trade-history request of a TradeHistoryRequestArgs through the running DataCenter. Only
    /// quote fields go to the server; a request that throws is the failure.
    /// </summary>
    internal class TradeHistoryRequest : DataCenterRequest<DataResponseV2>
    {
        private readonly TradeHistoryRequestArgs _args;
        private readonly List<QuoteField> _fields;

        public TradeHistoryRequest(TradeHistoryRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _args = args;
            _fields = args.fields.OfType<QuoteField>().ToList();
        }

        protected override Task<DataResponseV2> Fetch()
        {
            return _args.end_time.HasValue
                ? NewProtocol.DataCenter.RequestTradeHistoryV2(_args.security, _args.end_time.Value, _args.count, _fields)
                : NewProtocol.DataCenter.RequestTradeHistoryV2(_args.security, _args.end, _args.count, _fields);
        }

        protected override ReplyData MakeReply(DataResponseV2 response)
        {
            return new TradeHistoryReplyData(new Weldalio.Core.TradeHistoryReplyData(response));
        }
    }
}
