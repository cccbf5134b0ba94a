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
    /// Asks the quote server for the realtime values of some fields of some securities; the reply
    /// is a RealtimeReplyData. user_data travels with the request for the reply's handler.
    /// </summary>
    public class RealtimeRequestArgs : RequestArgs
    {
        public RealtimeRequestArgs(IEnumerable<Security> securities, IEnumerable<Field> fields)
        {
            this.securities = securities?.ToList() ?? new List<Security>();
            this.fields = fields?.ToList() ?? new List<Field>();
        }

        public RealtimeRequestArgs(Security security, IEnumerable<Field> fields)
            : this(new[] { security }, fields)
        {
        }

        public RealtimeRequestArgs(Security security, params Field[] fields)
            : this(new[] { security }, fields)
        {
        }

        public List<Security> securities { get; }

        public List<Field> fields { get; }

        public object user_data { get; set; }

        public override bool IsBad
        {
            get { return securities.Count == 0 || fields.Count == 0 || securities.Any(Security.IsNullOrBad); }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new RealtimeRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>
    /// The values a RealtimeRequestArgs request got: one row per security asked, each holding every
    /// field asked (a field the server did not give is a bad value, and is listed in
    /// notReplyedFields).
    /// </summary>
    public class RealtimeReplyData : ReplyData
    {
        public RealtimeReplyData(Weldalio.Core.RealtimeReplyData reply)
        {
            foreach (var row in reply.data)
            {
                data[row.Key] = row.Value.ToDictionary(it => it.Key, it => it.Value == null ? FieldValue.bad_value : new FieldValue(it.Value));
            }
            notReplyedFields = reply.notReplyedFields;
        }

        public RealtimeReplyData(Dictionary<Security, Dictionary<Field, FieldValue>> data)
        {
            this.data = data;
            notReplyedFields = new List<Field>();
        }

        public Dictionary<Security, Dictionary<Field, FieldValue>> data { get; } = new Dictionary<Security, Dictionary<Field, FieldValue>>();

        /// <summary>
        /// The core's reply that the grids' pool data takes (ISetStockPoolDataSettable): the same rows,
        /// each value unwrapped.
        /// </summary>
        public static implicit operator Weldalio.Core.RealtimeReplyData(RealtimeReplyData reply)
        {
            return new Weldalio.Core.RealtimeReplyData(reply.data.ToDictionary(row => row.Key, row => row.Value.ToDictionary(it => it.Key, it => it.Value.value)));
        }

        public List<Field> notReplyedFields { get; }
    }

    /// <summary>
    /// The realtime request of a RealtimeRequestArgs through the running DataCenter. Only quote
    /// fields go to the server; a request that throws is the failure.
    /// </summary>
    internal class RealtimeRequest : DataCenterRequest<IEnumerable<DataResponseV2>>
    {
        private readonly RealtimeRequestArgs _args;
        private readonly List<QuoteField> _fields;

        public RealtimeRequest(RealtimeRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _args = args;
            _fields = args.fields.OfType<QuoteField>().ToList();
        }

        protected override Task<IEnumerable<DataResponseV2>> Fetch()
        {
            return NewProtocol.DataCenter.RequestRealtimeV2(_args.securities, _fields);
        }

        protected override ReplyData MakeReply(IEnumerable<DataResponseV2> response)
        {
            return new RealtimeReplyData(new Weldalio.Core.RealtimeReplyData(response, _args.securities, _fields));
        }
    }
}
