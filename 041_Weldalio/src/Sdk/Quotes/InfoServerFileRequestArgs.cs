using System;
using System.Threading;
using System.Threading.Tasks;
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
    internal class InfoServerFileRequest : DataCenterRequest<DataResponseV2>
    {
        private readonly InfoServerFileRequestArgs _args;

        public InfoServerFileRequest(InfoServerFileRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _args = args;
        }

        protected override Task<DataResponseV2> Fetch()
        {
            return NewProtocol.DataCenter.RequestInfoServerFileV2(_args.path);
        }

        protected override ReplyData MakeReply(DataResponseV2 response)
        {
            return new InfoServerFileReplyData(new Weldalio.Core.InfoServerFileReplyData(response).data);
        }
    }
}
