using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// Asks the information server for a security's list of one kind of information (news,
    /// notices, research reports); the reply is an InfoReplyData.
    /// </summary>
    public class InfoRequestArgs : RequestArgs
    {
        public InfoRequestArgs(Security security, InfoType info_type)
        {
            this.security = security;
            this.info_type = info_type;
        }

        public Security security { get; }

        public InfoType info_type { get; }

        public override bool IsBad
        {
            get { return Security.IsNullOrBad(security) || info_type == InfoType.bad; }
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new InfoRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>
    /// The items an InfoRequestArgs request got, in the server's order.
    /// </summary>
    public class InfoReplyData : ReplyData
    {
        public InfoReplyData(List<InfoReplyDataItem> data)
        {
            this.data = data;
        }

        public List<InfoReplyDataItem> data { get; }
    }

    /// <summary>
    /// The information-list request of an InfoRequestArgs through the running DataCenter; a request
    /// that throws is the failure.
    /// </summary>
    internal class InfoRequest : DataCenterRequest<DataResponseV2>
    {
        private readonly InfoRequestArgs _args;

        public InfoRequest(InfoRequestArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _args = args;
        }

        protected override Task<DataResponseV2> Fetch()
        {
            return NewProtocol.DataCenter.RequestSecurityInfoListV2(_args.security, _args.info_type);
        }

        protected override ReplyData MakeReply(DataResponseV2 response)
        {
            return new InfoReplyData(new Weldalio.Core.InfoReplyData(response).data);
        }
    }
}
