using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks the quote server for the securities that some codes name (the data centre's fuzzy
    /// security query); the reply is a SearchLikeSecurityReplyData.
    /// user_data travels with the request for the reply's handler.
    /// </summary>
    public class SearchLikeSecurityRequestArgs : RequestArgs
    {
        public SearchLikeSecurityRequestArgs(IEnumerable<string> codes)
        {
            this.codes = codes?.ToList() ?? new List<string>();
        }

        public List<string> codes { get; }

        public object user_data { get; set; }

        public override bool IsBad
        {
            get { return codes.Count == 0; }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new SearchLikeSecurityRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>
    /// The securities a SearchLikeSecurityRequestArgs request found, in the server's order.
    /// </summary>
    public class SearchLikeSecurityReplyData : ReplyData
    {
        public SearchLikeSecurityReplyData(List<Security> securities)
        {
            this.securities = securities;
        }

        public List<Security> securities { get; }
    }

    /// <summary>
    /// The fuzzy security query of a SearchLikeSecurityRequestArgs through the running DataCenter;
    /// a bad response is the failure.
    /// </summary>
    internal class SearchLikeSecurityRequest : DataCenterRequest<DataResponseV2>
    {
        private readonly SearchLikeSecurityRequestArgs _args;

        public SearchLikeSecurityRequest(SearchLikeSecurityRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _args = args;
        }

        protected override Task<DataResponseV2> Fetch()
        {
            return NewProtocol.DataCenter.RequestFuzzySecurityV2(_args.codes);
        }

        protected override ReplyData MakeReply(DataResponseV2 response)
        {
            return new SearchLikeSecurityReplyData(new Weldalio.Core.SearchLikeSecurityReplyData(response).securities);
        }

        protected override string Failure(DataResponseV2 response)
        {
            return response == null || response.IsBad ? "security query failed: " + string.Join(",", _args.codes) : null;
        }
    }
}
