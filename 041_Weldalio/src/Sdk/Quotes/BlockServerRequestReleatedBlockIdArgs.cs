using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// The block server's functions that a BlockServerRequestReleatedBlockIdArgs calls: each value is
    /// the function id (funcid) the block server (request id 102) reads, as the core's requests send
    /// them, except the market-time members, whose value is the core's time-info request id (209).
    /// </summary>
    public enum BlockServerFuncType
    {
        /// <summary>The futures linked to the securities (the core's RequestFutureLinkedSecuritiesV2).</summary>
        aggzx = 15,
        /// <summary>The blocks a security belongs to, "id,name,index code,count;..." (RequestSecurityBlockNamesV2).</summary>
        get_sercurity_belongs_block = 18,
        BlockBelongReq = 18,
        /// <summary>A block-server function on a block name (102's select-stock button).</summary>
        ActiveFetchInitOptional = 23,
        /// <summary>The header of a block by its name (070's test tool).</summary>
        Get_Current_Block_Hender = 24,
        /// <summary>A market's session, trade date and time zone (RequestTodayTimeInfoV2), which time_zone_market_info_service keeps.</summary>
        BLOCK_TIME_INFO = BlockServerRequestReleatedBlockIdArgs.TimeInfoRequestId,
        REF_RATIO = BlockServerRequestReleatedBlockIdArgs.TimeInfoRequestId,
        GetHkRelateMk = BlockServerRequestReleatedBlockIdArgs.TimeInfoRequestId,
    }

    /// <summary>
    /// Calls one block-server function on one security, on a list of securities or on a block name;
    /// the reply is a BlockServerIndustyReplyData holding the server's text. user data travels with the
    /// request for the reply's handler.
    /// </summary>
    public class BlockServerRequestReleatedBlockIdArgs : RequestArgs
    {
        internal const int BlockServerRequestId = 102;
        internal const int TimeInfoRequestId = 209;

        public BlockServerRequestReleatedBlockIdArgs(Security security, BlockServerFuncType func)
            : this(new List<Security> { security }, func)
        {
            _one_security = true;
        }

        public BlockServerRequestReleatedBlockIdArgs(List<Security> securities, BlockServerFuncType func)
        {
            this.securities = securities ?? new List<Security>();
            this.func = func;
        }

        public BlockServerRequestReleatedBlockIdArgs(string block_name, BlockServerFuncType func)
        {
            this.block_name = block_name;
            this.securities = new List<Security>();
            this.func = func;
        }

        private readonly bool _one_security;

        public BlockServerFuncType func { get; }

        public List<Security> securities { get; }

        /// <summary>The first security asked about (the one of the one-security form).</summary>
        public Security security
        {
            get { return securities.FirstOrDefault(); }
        }

        public string block_name { get; }

        public object User_data { get; set; }

        public override bool IsBad
        {
            get { return block_name == null ? !securities.Any(s => !Security.IsNullOrBad(s)) : block_name.Length == 0; }
        }

        /// <summary>
        /// The request as the server reads it: the time info asks for the market and code of the security;
        /// a block-server function on a name sends the block name, on one security its market and code, on
        /// a list the code list grouped by market ("USHA(600000,600004);USZA(000001)"), as the core's
        /// block-server requests send them.
        /// </summary>
        internal string RequestString()
        {
            var valid = securities.Where(s => !Security.IsNullOrBad(s)).ToList();
            if ((int)func == TimeInfoRequestId)
            {
                return DataCenterExtension.JoinKeyValuesV2("id=" + TimeInfoRequestId, "market=" + security.Market, "code=" + security.Code);
            }
            var head = new[] { "id=" + BlockServerRequestId, "funcid=" + (int)func };
            if (block_name != null)
            {
                return DataCenterExtension.JoinKeyValuesV2(head.Concat(new[] { "blockname=" + block_name }).ToArray());
            }
            if (_one_security)
            {
                return DataCenterExtension.JoinKeyValuesV2(head.Concat(new[] { "market=" + security.Market, "code=" + security.Code }).ToArray());
            }
            var codelist = string.Join(";", valid.GroupBy(s => s.Market).Select(g => string.Format("{0}({1})", g.Key, string.Join(",", g.Select(s => s.Code.ToString())))));
            return DataCenterExtension.JoinKeyValuesV2(head.Concat(new[] { "codelist=" + codelist }).ToArray());
        }

        internal override BaseRequest MakeRequest(InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
        {
            return new BlockServerRequest(this, reply_handler, fail_handler);
        }
    }

    /// <summary>The block server's reply text to a BlockServerRequestReleatedBlockIdArgs.</summary>
    public class BlockServerIndustyReplyData : ReplyData
    {
        public BlockServerIndustyReplyData(string data)
        {
            _data = data ?? string.Empty;
        }

        public string _data { get; }
    }

    /// <summary>A block-server function call through the running DataCenter; a bad response is the failure.</summary>
    internal class BlockServerRequest : DataCenterRequest<DataResponseV2>
    {
        private readonly BlockServerRequestReleatedBlockIdArgs _args;

        public BlockServerRequest(BlockServerRequestReleatedBlockIdArgs args, InternalReplyHandler reply_handler, InternalFailHandler fail_handler)
            : base(reply_handler, fail_handler)
        {
            _args = args;
        }

        protected override Task<DataResponseV2> Fetch()
        {
            string request = _args.RequestString();
            return NewProtocol.DataCenter.RequestDataV2Async(request, DataCenterExtension.AddRequestLog(request, "", null));
        }

        protected override ReplyData MakeReply(DataResponseV2 response)
        {
            return new BlockServerIndustyReplyData(response.AsString());
        }

        protected override string Failure(DataResponseV2 response)
        {
            return response == null || response.IsBad ? "block server function " + _args.func + " failed" : null;
        }
    }
}
