/*
 * Login input; AuthRequestType picks the handler through AuthProtoColManager.GetProtocolRequest,
 * and PublicKeyInfo encrypts Account and Password before they are sent.
 */
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Response;


namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthInfoRequest : AuthRequestBase
    {
        // 账号
        public string Account { get; set; }
        // 密码
        public string Password { get; set; }

        public AuthRequestType AuthRequestType { get; set; }

        // 公钥
        public AuthPublicKeyInfo PublicKeyInfo { get; set; }
    }
}
