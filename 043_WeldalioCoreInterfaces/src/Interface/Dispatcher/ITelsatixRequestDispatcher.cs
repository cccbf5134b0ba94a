/*
 * Dispatcher for Telsatix requests: each call sends one ITelsatixRequestModel to an IDataCenter
 * and returns one response message, either plain or with a caller-supplied cookie container. It
 * holds a settable ITelsatixParser and an IsEnable flag.
 */
using System.Net;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Dispatcher
{
    public interface ITelsatixRequestDispatcher : IDataDispatcher
    {
        /// <summary>
        /// 是否可用
        /// </summary>
        bool IsEnable { get; set; }

        Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter,
            ITelsatixRequestModel requestData);

        /// <summary>
        /// Takes a System.Net CookieContainer from the caller, so cookie state can be kept across
        /// calls by passing the same container again.
        /// </summary>
        Task<IResponseMessage> GetDataAsyncWithCookie(IDataCenter dataCenter,
            ITelsatixRequestModel requestData, CookieContainer cookie);

        ITelsatixParser ParserOperation { get; set; }
    }
}
