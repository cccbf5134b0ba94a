/*
 * Interface for an authentication handler that reports which request types it accepts and
 * asynchronously turns a request into a response carrying session information.
 */
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Response;

namespace Syleren.Identity.Client.Application.Contracts.Request.Interface
{
    public interface IAuthProtocolRequest
    {
        bool IsMatch(AuthRequestType type);

        Task<Response<AuthSessionInfo>> HandleRequest(AuthRequestBase request);
    }
}
