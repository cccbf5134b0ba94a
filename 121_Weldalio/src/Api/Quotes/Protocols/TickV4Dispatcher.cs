/*
 * Queries tick data for a single security over V4. GetRequestModel rebuilds the request as a new
 * TParameter holding only the source's securities and time range, wrapped in a one-entry table.
 * GetDataAsync sends a parameter to the curve data query service under the base quote tag and
 * returns only the first response message, or null when none come back.
 */
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Api.Quotes.Protocols.Api.Helper;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using System;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces;

namespace Weldalio.Api.Quotes.Protocols
{
    /// <summary>
    /// 查询tick数据的请求分发器
    /// </summary>
    /// <typeparam name="TParameter"></typeparam>
    class TickV4Dispatcher<TParameter> : ITickMarketRequestDispatcher
        where TParameter : class, new()
    {
        /// <summary>
        /// 请求数据
        /// </summary>
        /// <param name="dataCenter">数据中心对象</param>
        /// <param name="parameter">请求参数</param>
        /// <returns></returns>
        public async Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITickQuoteParameter parameter)
        {
#pragma warning disable CS0612 // 类型或成员已过时
            // FirstOrDefault keeps just the first response; any further messages are discarded,
            // and an empty result yields null.
            return (await CommonParseHelper.QueryDataV4Async(
                dataCenter,
                ServiceTypeV4.CurveDataQueryService,
                ProtocolV4TagsDefines.HqBase,
                parameter)).FirstOrDefault();
        }

        private static ITickQuoteParameter CreateSingleModel(ITickQuoteParameter source)
        {
            // Two or more securities throw ArgumentException; zero or one security passes through.
            if (source.Securities.Count > 1)
            {
                throw new ArgumentException("Tick not surpported muilti codes!");
            }
            // TParameter must implement ITickQuoteParameter for this cast to yield an object to
            // fill.
            ITickQuoteParameter result = new TParameter() as ITickQuoteParameter;
            result.Securities = source.Securities;
            result.TimeRange = source.TimeRange;
            return result;
        }
#pragma warning restore CS0612 // 类型或成员已过时

        public IParamsTable<ITickQuoteParameter> GetRequestModel(ITickQuoteParameter dataModel)
        {
            return new DivideParamsTable<ITickQuoteParameter>()
            {
                RequstModels = { CreateSingleModel(dataModel) }
            };
        }
    }
}
