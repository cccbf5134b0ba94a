/*
 * SMS code request: SendVerifyCode needs CountryCode, PhoneNumber and a PublicKeyInfo not marked
 * IsBad, encrypts the number with that key, and sends the three captcha fields as captcha_phrase,
 * captcha_ticket and captcha_signature.
 */
using Syleren.Identity.Client.Application.Contracts.Response;

namespace Syleren.Identity.Client.Application.Contracts.Request
{
    public class AuthVerifyCodeRequest : AuthRequestBase
    {
        // 国家码
        public string CountryCode { get; set; }
        // 手机号码
        public string PhoneNumber { get; set; }
        // 公钥
        public AuthPublicKeyInfo PublicKeyInfo { get; set; }
        // 短信图形校验码
        public string Phrase { get; set; }
        // 短信图形验证码校验码
        public string Ticket { get; set; }
        // 短信图形验证码签名
        public string Signature { get; set; }
    }
}
