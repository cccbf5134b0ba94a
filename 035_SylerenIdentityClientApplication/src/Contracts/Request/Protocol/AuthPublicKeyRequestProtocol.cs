/*
 * Fetches the server's RSA public key by GET to /verify2 with fixed query values, returning it as
 * AuthPublicKeyInfo, the type the login and verify-code requests take as PublicKeyInfo.
 */
using System;
using System.Threading.Tasks;
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Request;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Response;
using System.Net.Http;

namespace Syleren.Identity.Client.Application.Contracts.Request.Protocol
{
    static class AuthPublicKeyRequestProtocol
    {
        // 请求票据
        public static async Task<Response<AuthPublicKeyInfo>> GetAuthPublicKeyAsync(this AuthCenterService service, AuthPublicKeyResquest request,
            IAuthProtocolAbility ability)
        {
            // Throws on a null request or an empty AuthCenterHost, so the null-conditional below
            // never sees null; ability only gets a null check.
            Helpers.Validate(request);
            Helpers.Validate(ability);
            var url = request?.AuthCenterHost + "/verify2?reqtype=do_rsa&type=get_pubkey";
            HttpRequestMessage reqMsg = new HttpRequestMessage(HttpMethod.Get, url);

            return await service.Process<AuthPublicKeyInfo>(reqMsg, request, nameof(GetAuthPublicKeyAsync));
        }
    }
}
