/*
 * Result of SendVerifyCode; CheckVerifyCode later encrypts its SignCode and posts it as signcode.
 */
namespace Syleren.Identity.Client.Application.Contracts.Response
{
    public class AuthVerifyCodeInfo
    {
        public string SignCode { get; set; }
    }
}
