/*
 * Fetches code-status data one security at a time. GetDataAsync calls RequestTodayTimeInfoV2 for
 * each security in turn, stamps the returned DataResponseV2 with that security and wraps it in its
 * own ResponseMessage. The default parser, CodeStatusParser, later copies that stamped security
 * into each record, so the stamp and the parser depend on each other. The remaining members are
 * plain settable fields: enable flag, parser, owner id and display name.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using App.Text;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Parsing
{
    /// <summary>
    /// 代码状态协议数据请求分发(C20)
    /// </summary>
    internal class CodeStatusRequestDispatcher : ICodeStatusRequestDispatcher
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool isEnable = true;
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable { get => isEnable; set => isEnable = value; }

        /// <summary>
        /// The default parser expects DataResponseV2 replies with requestSecurity set, which is
        /// what GetDataAsync produces.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICodeStatusParser parserOperation = new CodeStatusParser();
        /// <summary>
        /// 数据解析器
        /// </summary>
        public ICodeStatusParser ParserOperation { get => parserOperation; set => parserOperation = value; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Guid ownerUId = ApiGuids.CodeStatus;

        public Guid OwenerUId { get => ownerUId; set => ownerUId = value; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string name = UiStrings.Text03;

        public string Name { get => name; set => name = value; }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="dataModelList"></param>
        /// <returns></returns>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, ICodeParameters dataModelList)
        {
            // The result has one message per security, in input order. An empty Securities list
            // returns an empty list.
            var responseMessages = new List<IResponseMessage>();
            foreach (var security in dataModelList.Securities)
            {
                var responseMessage = new ResponseMessage();
                // dataCenter must be the concrete Weldalio.Core.DataCenter, because the as-cast
                // result is used directly. Each request is awaited before the next one starts, so
                // the requests run strictly one after another.
                var dataResponseV2 = await (dataCenter as Weldalio.Core.DataCenter).RequestTodayTimeInfoV2(security, StringTable.Text64(), null);
                // Without this stamp, CodeStatusParser could not tell which security a reply
                // belongs to.
                dataResponseV2.requestSecurity = security;
                // Each message carries exactly one response.
                responseMessage.Body.DataResponses.Add(dataResponseV2);
                responseMessages.Add(responseMessage);
            }
            return responseMessages;
        }
    }
}
