using Syleren.Identity.Client.Application.Contracts.Dto;

namespace Weldalio.Core.Auth.V1
{
    /// <summary>
    /// 應用程式登入驗證物件V1
    /// </summary>
    public class AuthLoginTokenV1
    {
        /// <summary>
        /// 用戶帳號
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// 用戶token
        /// </summary>
        public string AccountToken { get; set; }

        /// <summary>
        /// 驗證方式
        /// </summary>
        public AuthRequestType LoginMode { get; set; } = AuthRequestType.None;
    }
}
