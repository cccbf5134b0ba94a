/*
 * Wraps a call's outcome: the raw HttpResponseMessage, the typed Data, and a Type that defaults to
 * AuthType.AuthCenter.
 */
using Syleren.Identity.Client.Domain.Shared.Enum;
using System.Net.Http;

namespace Syleren.Identity.Client.Application.Contracts.Response
{
    public class Response<T>
    {
        public HttpResponseMessage Res { get; set; }
        public T Data { get; set; }
        public AuthType Type { get; set; } = AuthType.AuthCenter;
    }
}
