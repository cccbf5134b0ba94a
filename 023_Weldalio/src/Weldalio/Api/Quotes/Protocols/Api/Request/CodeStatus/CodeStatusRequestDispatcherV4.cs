/*
 * Builds a V4 code-status request for the quote server. The securities from the caller's code
 * parameters are copied into a V4 parameter object. That object is sent through a shared helper as
 * a tick-quote service query under the HqBase tag. The dispatcher also carries the parser that
 * turns the replies into code-status data, an enable flag, and the owner GUID and name that
 * identify it.
 */
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Param;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Web;
using Weldalio.Core.Interfaces.DataAccess.Business;
using System.Text.Json;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.CodeStatus
{
    //交易报价接口
    internal class CodeStatusRequestDispatcherV4 : ICodeStatusRequestDispatcher,IDataDispatcher
    {
        /// <summary>
        /// One parameter object carries every requested security, so the helper's returned list is
        /// passed back as is, unlike the V2 dispatcher, which sends one request per security.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Collections.Generic.IList<IResponseMessage>>
                   GetDataAsync(IDataCenter dataCenter,ICodeParameters dataModel)
        {
            var param = new DataModel.Request.CodeStatus.CodeStatusParameterV4()
            {
                Securities = dataModel.Securities,
            };
            return await Helper.CommonParseHelper.QueryDataV4Async<DataModel.Request.CodeStatus.CodeStatusParameterV4>(dataCenter,
                Core.Interfaces.ServiceTypeV4.TickQuote, 
                    Gms.Protocolton.Channel.ProtocolV4TagsDefines.HqBase,param);
        }
        public bool IsEnable { get; set; } = true;

        public Core.Interfaces.Parser.ICodeStatusParser ParserOperation { get; set; } = new Dto.CodeStatus.CodeStatusV4ParserOperation();

        /// <summary>
        /// Together with Name, marks this as the V4 market dispatcher for the code-status API.
        /// </summary>
        public Guid OwenerUId { get; set; } = Define.ApiGuids.CodeStatus;
        public string Name { get; set; } = Define.DispatcherDefine.MarketV4;
    }


}
