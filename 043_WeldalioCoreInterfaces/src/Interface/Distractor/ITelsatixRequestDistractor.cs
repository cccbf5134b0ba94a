using System.Net;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Distractor;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
namespace Weldalio.Core.Interfaces.Interface.Distractor
{
    /// <summary>
    /// Contract for a data fetcher that requests through an IDataCenter using an
    /// ITelsatixRequestModel and hands back an IResponseMessage.
    /// </summary>
    public interface ITelsatixRequestDistractor : IDataDistractor
    {
        bool IsEnable { get; set; }

        Task<IResponseMessage> GetDataAsync(IDataCenter dataCenter, ITelsatixRequestModel requestData);

        /// <summary>
        /// Variant that takes a caller-supplied CookieContainer, so cookies set on earlier requests
        /// can travel with this one.
        /// </summary>
        Task<IResponseMessage> GetDataAsyncWithCookie(IDataCenter dataCenter, ITelsatixRequestModel requestData, CookieContainer cookie);

        ITelsatixParser ParserOperation { get; set; }
    }
}
