/*
 * Answers a one-shot code-status query over the V4 protocol. It wraps the requested securities in
 * a V4 parameter object and sends a single base-data query through CommonParseHelper, returning
 * the replies as they come. ParserOperation holds the V4 code-status parser bound to this
 * dispatcher.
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
using Weldalio.Serialization;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Api.Quotes.Protocols.DataModel.Request.CodeStatus;
using Weldalio.Api.Quotes.Protocols.Api.Helper;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.CodeStatus
{
    class CodeStatusRequestDispatcherV4 : ICodeStatusRequestDispatcher
    {
        #region BoundInterfaceMembers

        // 映射接口的属性
        public bool IsEnable { get; set; } = true;
        public ICodeStatusParser ParserOperation { get; set; } = new Protocols.Dto.CodeStatus.CodeStatusV4ParserOperation();
        /// <summary>
        /// OwenerUId ties the dispatcher to the code-status API, and Name marks it as the V4 market
        /// variant.
        /// </summary>
        public Guid OwenerUId { get; set; } = ApiGuids.CodeStatus;
        public string Name { get; set; } = DispatcherDefine.MarketV4;

        // 映射接口的方法
        // reference to the :ICodeStatusRequestDispatcher
        public async Task<IList<IResponseMessage>> GetDataAsync(IDataCenter dataCenter, ICodeParameters dataModel)
        {
            var model = new CodeStatusParameterV4
            {
                Securities = dataModel.Securities
            };

            // All securities go in one request, unlike the V2 dispatcher, which asks per security.
            return await CommonParseHelper.QueryDataV4Async(dataCenter, ServiceTypeV4.BaseDataQuery, ProtocolV4TagsDefines.HqBase, model);
        }


        #endregion
    }
}
