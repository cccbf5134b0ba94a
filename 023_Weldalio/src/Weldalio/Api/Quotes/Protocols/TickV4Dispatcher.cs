/*
 * Provides the V4 tick dispatcher that concrete tick dispatchers close over a parameter type.
 * GetRequestModel turns an incoming tick request into one TParameter carrying its security and
 * time range. A request with more than one security is rejected. GetDataAsync then sends that
 * parameter through the shared V4 query helper on the HqBase service and returns the first reply
 * message.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;

namespace Weldalio.Api.Quotes.Protocols
{
    class TickV4Dispatcher<TParameter> : ITickMarketRequestDispatcher where TParameter:class, new()
    {
        public bool IsEnable { get; set; } = true;

        /// <summary>
        /// Has no initializer, so it stays Guid.Empty unless a caller assigns it.
        /// </summary>
        public System.Guid OwenerUId { get; set; }

        public string Name { get; set; } = Weldalio.Api.Quotes.Protocols.Api.Define.DispatcherDefine.MarketV4;

        public Weldalio.Core.Interfaces.Parser.ITickParser ParserOperation { get; set; } = new Weldalio.Api.Quotes.Protocols.Dto.Tick.TickV4ParserOperation();

        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {
            var messages = await CommonParseHelper.QueryDataV4Async(dataCenter, ServiceTypeV4.HqBase,
            ProtocolV4TagsDefines.HqBase, parameter);
            // Only the first message is kept; an empty result gives null.
            return messages.FirstOrDefault();
        }

        private static ITickQuoteParameter CreateSingleModel(ITickQuoteParameter source)
        {
            // Two or more securities throw, while zero or one pass through.
            if (source.Securities.Count > 1)
            {
                throw new ArgumentException("Tick not surpported muilti codes!");
            }

            // TParameter must implement ITickQuoteParameter, otherwise the cast yields null and
            // the next assignment throws.
            var single = new TParameter() as ITickQuoteParameter;
            single.Securities = source.Securities;
            // Only securities and time range are carried over; fields on the source are not
            // copied.
            single.TimeRange = source.TimeRange;
            return single;
        }

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            var requestTable = new DivideParamsTable<ITickQuoteParameter>();
            requestTable.RequstModels.Add(CreateSingleModel(dataModel));
            return requestTable;
        }
    }
}
