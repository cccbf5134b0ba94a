using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Misc;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks the block server for a block's securities sorted by one field, from begin, count of them, in
    /// the given order; the reply is a SortedCollectionReplyData.
    /// </summary>
    public class SortedCollectionRequestArgs : RequestArgs
    {
        public SortedCollectionRequestArgs(uint block_id, sort_args<Field> sort_args)
        {
            this.block_id = block_id;
            this.sort_args = sort_args;
        }

        public uint block_id { get; }

        public sort_args<Field> sort_args { get; }

        public override bool IsBad
        {
            get { return sort_args == null || sort_args.IsBad; }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new SortedCollectionRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>
    /// The block's securities in the asked order, and how many the block holds in all (total).
    /// </summary>
    public class SortedCollectionReplyData : ReplyData
    {
        public SortedCollectionReplyData(Weldalio.Core.SortedCollectionReplyData reply)
        {
            securities = reply.securities;
            total = reply.total;
        }

        public List<Security> securities { get; }

        public int total { get; }
    }

    /// <summary>
    /// The sorted-collection request of a SortedCollectionRequestArgs through the running DataCenter.
    /// </summary>
    internal class SortedCollectionRequest : DataCenterRequest<DataResponseV2>
    {
        private readonly int _block_id;
        private readonly SortArgs _sort_args;

        public SortedCollectionRequest(SortedCollectionRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _block_id = (int)args.block_id;
            _sort_args = new SortArgs(args.sort_args.begin, args.sort_args.count, args.sort_args.order, args.sort_args.sort_by);
        }

        protected override Task<DataResponseV2> Fetch()
        {
            return NewProtocol.DataCenter.RequestSortedCollectionV2(_block_id, _sort_args);
        }

        protected override ReplyData MakeReply(DataResponseV2 response)
        {
            return new SortedCollectionReplyData(new Weldalio.Core.SortedCollectionReplyData(response, _sort_args));
        }
    }
}
