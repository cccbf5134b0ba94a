using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks the quote server for a security's candles of one period: count bars up to end_time ("0" for the
    /// latest), adjusted as rights says, with the fields asked for each bar; the reply is a CandleReplyData.
    /// The last flag keeps the volume out of the adjustment (the core's RightArgs.IsVolumeExclude, the one
    /// flag a candle request carries). user_data travels with the request for the reply's handler.
    /// </summary>
    public class CandleRequestArgs : RequestArgs
    {
        public CandleRequestArgs(Security security, Period period, string end_time, long count, RightArgs rights, IEnumerable<Field> fields, bool is_volume_exclude = false)
        {
            this.security = security;
            this.period = period;
            this.end_time = end_time;
            this.count = count;
            this.rights = new RightArgs { Status = rights?.Status ?? RightStatus.Exclude, IsVolumeExclude = is_volume_exclude };
            this.fields = fields?.ToList() ?? new List<Field>();
        }

        public Security security { get; }

        public Period period { get; }

        public string end_time { get; }

        public long count { get; }

        public RightArgs rights { get; }

        public List<Field> fields { get; }

        public object user_data { get; set; }

        public override bool IsBad
        {
            get { return Security.IsNullOrBad(security) || period == null || fields.Count == 0; }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new CandleRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>
    /// The candle request of a CandleRequestArgs through the running DataCenter. Only quote fields go to the
    /// server; the reply's rows are the bars in the order the server sent them.
    /// </summary>
    internal class CandleRequest : DataCenterRequest<IEnumerable<DataResponseV2>>
    {
        private readonly CandleRequestArgs _args;
        private readonly List<QuoteField> _fields;

        public CandleRequest(CandleRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _args = args;
            _fields = args.fields.OfType<QuoteField>().ToList();
        }

        protected override Task<IEnumerable<DataResponseV2>> Fetch()
        {
            return NewProtocol.DataCenter.RequestCandleV2(_args.security, _args.period, _args.count, _args.end_time, _fields, _args.rights);
        }

        protected override ReplyData MakeReply(IEnumerable<DataResponseV2> response)
        {
            var reply = new CandleReplyData(_args.security, _args.period);
            reply.data.AddRange(new CandleReplyDataV2(response, _args.period).data);
            return reply;
        }
    }
}
