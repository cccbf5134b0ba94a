using System;
using System.Collections.Generic;
using System.Threading;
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
        }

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
    internal class CodeListRequest : BaseRequest
    {
        private readonly CodeListRequestArgs _args;
        private CancellationTokenSource _cancel;

        public CodeListRequest(CodeListRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _args = args;
        }

        protected override void DetachHandler()
        {
            ReplyHandler = null;
            FailHandler = null;
        }

        public override async void SendAsync(CancellationToken cancel_token)
        {
            _cancel = CancellationTokenSource.CreateLinkedTokenSource(cancel_token);
            var token = _cancel.Token;
            DataResponseV2 response;
            try
            {
                response = string.IsNullOrEmpty(_args.markets)
                    ? await NewProtocol.DataCenter.RequestQuerySecuritiesV2(_args.query_key)
                    : await NewProtocol.DataCenter.RequestQuerySecuritiesWithMarketV2(_args.query_key, _args.markets);
            }
            catch (Exception ex)
            {
                if (!token.IsCancellationRequested)
                {
                    FailHandler?.Invoke(new FailData(ex.Message));
                }
                return;
            }
            if (token.IsCancellationRequested)
            {
                return;
            }
            if (response == null || response.IsBad)
            {
                FailHandler?.Invoke(new FailData("code list query failed: " + _args.query_key));
                return;
            }
            ReplyHandler?.Invoke(new CodeListReplyData(new Weldalio.Core.CodeListReplyData(response).data));
        }

        public override void Cancel()
        {
            DetachHandler();
            _cancel?.Cancel();
        }
    }
}
