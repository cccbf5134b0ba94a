using System;
using System.Threading;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks the information server for the text of one of its files by its path; the reply is an
    /// InfoServerFileReplyData.
    /// </summary>
    public class InfoServerFileRequestArgs : RequestArgs
    {
        public InfoServerFileRequestArgs(string path)
        {
            this.path = path;
        }

        public string path { get; }

        public override bool IsBad
        {
            get { return string.IsNullOrEmpty(path); }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new InfoServerFileRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>
    /// The text of the file an InfoServerFileRequestArgs request asked for.
    /// </summary>
    public class InfoServerFileReplyData : ReplyData
    {
        public InfoServerFileReplyData(string data)
        {
            this.data = data;
        }

        public string data { get; }
    }

    /// <summary>
    /// The file request of an InfoServerFileRequestArgs through the running DataCenter; a request
    /// that throws is the failure.
    /// </summary>
    internal class InfoServerFileRequest : BaseRequest
    {
        private readonly InfoServerFileRequestArgs _args;
        private CancellationTokenSource _cancel;

        public InfoServerFileRequest(InfoServerFileRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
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
                response = await NewProtocol.DataCenter.RequestInfoServerFileV2(_args.path);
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
            ReplyHandler?.Invoke(new InfoServerFileReplyData(new Weldalio.Core.InfoServerFileReplyData(response).data));
        }

        public override void Cancel()
        {
            DetachHandler();
            _cancel?.Cancel();
        }
    }
}
