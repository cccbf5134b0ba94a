/*
 * Data holders for version-one login: AuthAppInfo implements IAppInfo with fixed defaults for
 * initial value, product name and app flag. AuthLoginTokenV1 pairs an account with its token and
 * the request mode used to log in.
 */
using Syleren.Identity.Client.Application.Contracts.Dto;

namespace Weldalio.Core.Auth.V1
{
    public class AuthAppInfo: IAppInfo
    {
        public string? Appid { get; set; }
        public string? EncryptedKey { get; set; }
        public string InitialValue { get; set; } = "hevoclientpc0000";
        public string ProductName { get; set; } = "示例远航版";
        public string AppFlag { get; set; } = "weldalio";
    }
    public class AuthLoginTokenV1
    {
        public string Account { get; set; }

        public string AccountToken { get; set; }

        public AuthRequestType LoginMode { get; set; }
    }
}
