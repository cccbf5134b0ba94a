/*
 * Holds the passport and signature serialized under login_info in the auth JSON; charset defaults
 * to GB2312, the same encoding InitAuth uses for the bytes.
 */
using System.Text.Json.Serialization;

namespace CSharpGMS.Business.Auth;

/// <summary>
/// 登录信息
/// </summary>
public class LoginInfo
{
        [JsonPropertyName("passport")]
        public string Passport { get; set; }

        [JsonPropertyName("signature")]
        public string Signature { get; set; }

        /// <summary>
        /// 字符集编码，该接口默认使用该字段
        /// </summary>
        [JsonPropertyName("charset")]
        public string CharSet { get; set; } = "GB2312";
}
