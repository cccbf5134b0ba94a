/*
 * Serves the same code-status role as CodeStatusRequestDispatcher but goes through the shared V4
 * query helper. GetDataAsync sends all requested securities as one TickCodeInfoParameters batch to
 * CommonParseHelper.QueryDataV4Async, with service type Code. Its default parser is
 * CodeStatusV4ParserOperation rather than CodeStatusParser. The owner id matches the other
 * dispatcher, and the default Name differs.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Model;
using App.Text;
using CodeStatus;
using Snapshots;

namespace App.Parsing
{
    /// <summary>
    /// 代码状态C20协议数据请求分发
    /// </summary>
    internal class CodeStatusV4RequestDispatcher : ICodeStatusRequestDispatcher
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool isEnable = true;
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable { get => isEnable; set => isEnable = value; }

        /// <summary>
        /// The default parser comes from the V4 protocol namespace, matching the V4 query in
        /// GetDataAsync. Change the parser and the query together.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ICodeStatusParser parserOperation = new Weldalio.Api.Quotes.Protocols.Dto.CodeStatus.CodeStatusV4ParserOperation();
        /// <summary>
        /// 数据解析器
        /// </summary>
        public ICodeStatusParser ParserOperation { get => parserOperation; set => parserOperation = value; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Guid ownerUId = Weldalio.Api.Quotes.Protocols.Api.Define.ApiGuids.CodeStatus;
        public Guid OwenerUId { get => ownerUId; set => ownerUId = value; }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string name = UiStrings.Text01;

        public string Name { get => name; set => name = value; }

        /// <inheritdoc/>
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, ICodeParameters dataModel)
        {
            // The V2 dispatcher issues one request per security. Here a single call carries the
            // whole Securities collection, and the helper's message list is returned as is.
            return await Weldalio.Api.Quotes.Protocols.Api.Helper.CommonParseHelper.QueryDataV4Async(dataCenter, Weldalio.Core.Interfaces.ServiceTypeV4.Code, StringTable.Text161(), new TickCodeInfoParameters() { Securities = dataModel.Securities });
        }
    }
}
