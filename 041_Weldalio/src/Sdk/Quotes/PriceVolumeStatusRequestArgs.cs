using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks the quote server for a security's traded volume at each price of the day (the price-volume
    /// distribution), with the fields asked for each price; the reply is a PriceVolumeStatusReplyData.
    /// </summary>
    public class PriceVolumeStatusRequestArgs : RequestArgs
    {
        public PriceVolumeStatusRequestArgs(Security security, IEnumerable<Field> fields)
        {
            this.security = security;
            this.fields = fields?.ToList() ?? new List<Field>();
        }

        public Security security { get; }

        public List<Field> fields { get; }

        public override bool IsBad
        {
            get { return Security.IsNullOrBad(security) || fields.Count == 0; }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new PriceVolumeStatusRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>
    /// One row of field values per price that traded.
    /// </summary>
    public class PriceVolumeStatusReplyData : ReplyData
    {
        public PriceVolumeStatusReplyData(Weldalio.Core.PriceVolumeStatusReplyData reply)
        {
            data = reply.data ?? new List<Dictionary<Field, FieldValue>>();
        }

        public List<Dictionary<Field, FieldValue>> data { get; }
    }

    /// <summary>
    /// The price-volume request of a PriceVolumeStatusRequestArgs through the running DataCenter. Only quote
    /// fields go to the server.
    /// </summary>
    internal class PriceVolumeStatusRequest : DataCenterRequest<DataResponseV2>
    {
        private readonly Security _security;
        private readonly List<QuoteField> _fields;

        public PriceVolumeStatusRequest(PriceVolumeStatusRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _security = args.security;
            _fields = args.fields.OfType<QuoteField>().ToList();
        }

        protected override Task<DataResponseV2> Fetch()
        {
            return NewProtocol.DataCenter.RequestPriceVolumeDistributionV2(_security, _fields);
        }

        protected override ReplyData MakeReply(DataResponseV2 response)
        {
            return new PriceVolumeStatusReplyData(new Weldalio.Core.PriceVolumeStatusReplyData(response));
        }
    }
}
