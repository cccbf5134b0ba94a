/*
 * Answers a code-status query over the V2 path by asking the data center for today's time
 * information, one security at a time. Each reply is tagged with the security it was for and
 * wrapped in its own response message. The result therefore has one message per security, in input
 * order.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.DataModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.CodeStatus
{
    class CodeStatusRequestDispatcherV2 : ICodeStatusRequestDispatcher
    {
        #region BoundInterfaceMembers

        // 映射接口的属性
        public bool IsEnable { get; set; } = true;
        public ICodeStatusParser ParserOperation { get; set; } = new CodeStatusParserOperationV2();
        public Guid OwenerUId { get; set; } = ApiGuids.CodeStatus;
        public string Name { get; set; } = DispatcherDefine.MarketV2;

        // 映射接口的方法
        // reference to the :ICodeStatusRequestDispatcher
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, ICodeParameters dataModelList)
        {
            var result = new List<IResponseMessage>();

            // Requests are awaited one after another, so total time grows with the number of
            // securities; an empty list yields an empty result.
            foreach(var security in dataModelList.Securities)
            {
                ResponseMessage message = new ResponseMessage();

                // dataCenter must be the concrete DataCenter; the as-cast gives null for any other
                // implementation.
                var dm = await (dataCenter as DataCenter).RequestTodayTimeInfoV2(security);
                dm.requestSecurity = security;
                message.Body.DataResponses.Add(dm);
                result.Add(message);
            }
            return result;
        }


        #endregion
    }
}
