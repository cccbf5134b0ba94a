using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Misc;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks for the securities related to one security (a block's member stocks) sorted by one field, from
    /// begin, count of them, in the given order (the core's related-securities request); the reply is a
    /// SortedRelatedSecuritiesReplyData. Written in the form of SortedCollectionRequestArgs for 070's
    /// big-trade analysis, which asks it for each block.
    /// </summary>
    public class SortedRelatedSecuritiesRequestArgs : RequestArgs
    {
        public SortedRelatedSecuritiesRequestArgs(Security security, sort_args<Field> sort_args)
        {
            this.security = security;
            this.sort_args = sort_args;
        }

        public Security security { get; }

        public sort_args<Field> sort_args { get; }

        public override bool IsBad
        {
            get { return security == null || security.IsBad || sort_args == null || sort_args.IsBad; }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new SortedRelatedSecuritiesRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>
    /// The related securities in the asked order, and how many there are in all (total).
    /// </summary>
    public class SortedRelatedSecuritiesReplyData : SortedCollectionReplyData
    {
        public SortedRelatedSecuritiesReplyData(Weldalio.Core.SortedCollectionReplyData reply) : base(reply)
        {
        }
    }

    internal class SortedRelatedSecuritiesRequest : DataCenterRequest<DataResponseV2>
    {
        private readonly Security _security;
        private readonly SortArgs _sort_args;

        public SortedRelatedSecuritiesRequest(SortedRelatedSecuritiesRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _security = args.security;
            _sort_args = new SortArgs(args.sort_args.begin, args.sort_args.count, args.sort_args.order, args.sort_args.sort_by);
        }

        protected override Task<DataResponseV2> Fetch()
        {
            return NewProtocol.DataCenter.RequestRelatedSecuritiesV2(_security, _sort_args.begin, _sort_args.count, _sort_args.sort_by as QuoteField, _sort_args.order);
        }

        protected override ReplyData MakeReply(DataResponseV2 response)
        {
            return new SortedRelatedSecuritiesReplyData(new Weldalio.Core.SortedCollectionReplyData(response, _sort_args));
        }
    }
}
