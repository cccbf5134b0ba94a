using App.Text;
using Syleren.Identity.Client.Application.Contracts.Dto;

namespace Weldalio.Core.Auth.V1
{
    /// <summary>
    /// PC 應用程式驗證資訊
    /// </summary>
    public class AuthAppInfo : IAppInfo
    {
        /// <summary>
        /// 應用程式代碼
        /// </summary>
        public string Appid { get; set; }

        /// <summary>
        /// 應用程式內碼
        /// </summary>
        public string EncryptedKey { get; set; }

        /// <summary>
        /// 應用程式初始值
        /// </summary>
        public string InitialValue { get; set; } = StringTable.GetString509();

        /// <summary>
        /// 應用程式名稱
        /// </summary>
        public string ProductName { get; set; } = StringTable.Text310();

        /// <summary>
        /// 應用程式的屬性
        /// </summary>
        public string AppFlag { get; set; } = StringTable.Text104();
    }
}
