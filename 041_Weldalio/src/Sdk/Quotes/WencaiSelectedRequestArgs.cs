using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks the stock-screening (wencai) service for the securities a query text selects; the reply is a
    /// WencaiSelectedSecuritiesReplyData.
    /// </summary>
    public class WencaiSelectedRequestArgs : RequestArgs
    {
        public WencaiSelectedRequestArgs(string query)
        {
            this.query = query;
        }

        public string query { get; }

        public override bool IsBad
        {
            get { return string.IsNullOrEmpty(query); }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new WencaiSelectedRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>
    /// The securities a WencaiSelectedRequestArgs query selected, with the service's error code ("1" while it
    /// is still computing) and the query's condition chunks.
    /// </summary>
    public class WencaiSelectedSecuritiesReplyData : ReplyData
    {
        public WencaiSelectedSecuritiesReplyData(List<Security> data, string errorcode, List<string> chunks_info)
        {
            this.data = data;
            this.errorcode = errorcode;
            this.chunks_info = chunks_info;
        }

        public List<Security> data { get; }

        public string errorcode { get; }

        public List<string> chunks_info { get; }
    }

    /// <summary>
    /// The wencai query of a WencaiSelectedRequestArgs through the running DataCenter; a request that throws
    /// is the failure.
    /// </summary>
    internal class WencaiSelectedRequest : DataCenterRequest<DataResponseV2>
    {
        private readonly WencaiSelectedRequestArgs _args;

        public WencaiSelectedRequest(WencaiSelectedRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _args = args;
        }

        protected override Task<DataResponseV2> Fetch()
        {
            return NewProtocol.DataCenter.RequestWencaiStocksV2(_args.query);
        }

        protected override ReplyData MakeReply(DataResponseV2 response)
        {
            var reply = new Weldalio.Core.WencaiSelectedSecuritiesReplyData(response);
            return new WencaiSelectedSecuritiesReplyData(reply.data, reply.errorcode, reply.chunks_info);
        }
    }
}
