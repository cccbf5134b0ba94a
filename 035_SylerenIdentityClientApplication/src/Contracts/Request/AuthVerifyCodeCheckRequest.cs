/*
 * Adds the SignCode from the SendVerifyCode reply, which CheckVerifyCode encrypts and posts.
 */
using Syleren.Identity.Client.Application.Contracts.Response;

namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthVerifyCodeCheckRequest : AuthVerifyCodeRequest
    {
        public AuthVerifyCodeInfo Code { get; set; }
    }
}
