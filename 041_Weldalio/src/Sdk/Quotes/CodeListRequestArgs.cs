using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks the quote server's code list for the securities whose code, name or short spelling
    /// matches a key, within the markets given (all markets when none); the reply is a
    /// CodeListReplyData. user_data travels with the request for the reply's handler.
    /// </summary>
    public class CodeListRequestArgs : RequestArgs
    {
        public CodeListRequestArgs(string query_key, string markets)
        {
            this.query_key = query_key;
            this.markets = markets;
            content = query_key;
        }

        // The key the keyboard elf last looked up (its cache hits set it too); it starts as the query.
        public string content { get; set; }

        public string query_key { get; }

        public string markets { get; }

        public object user_data { get; set; }

        public override bool IsBad
        {
            get { return string.IsNullOrEmpty(query_key); }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new CodeListRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>
    /// The securities a CodeListRequestArgs request found, in the server's order.
    /// </summary>
    public class CodeListReplyData : ReplyData
    {
        public CodeListReplyData(List<CodeListItem> data)
        {
            this.data = data;
        }

        public List<CodeListItem> data { get; }
    }

    /// <summary>
    /// The code-list query of a CodeListRequestArgs through the running DataCenter; a bad response
    /// is the failure.
    /// </summary>
    internal class CodeListRequest : DataCenterRequest<DataResponseV2>
    {
        private readonly CodeListRequestArgs _args;

        public CodeListRequest(CodeListRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _args = args;
        }

        protected override Task<DataResponseV2> Fetch()
        {
            return string.IsNullOrEmpty(_args.markets)
                ? NewProtocol.DataCenter.RequestQuerySecuritiesV2(_args.query_key)
                : NewProtocol.DataCenter.RequestQuerySecuritiesWithMarketV2(_args.query_key, _args.markets);
        }

        protected override ReplyData MakeReply(DataResponseV2 response)
        {
            return new CodeListReplyData(new Weldalio.Core.CodeListReplyData(response).data);
        }

        protected override string Failure(DataResponseV2 response)
        {
            return response == null || response.IsBad ? "code list query failed: " + _args.query_key : null;
        }
    }
}
