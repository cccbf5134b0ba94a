/*
 * Builds the SMS and image captcha calls to the auth center as extension methods on
 * AuthCenterService, each handing an HttpRequestMessage to service.Process. SendVerifyCode
 * encrypts the phone number with the server's RSA key and asks for an SMS by GET; CheckVerifyCode
 * encrypts the phone number and the SignCode from that reply and posts both as GBK form data. The
 * image captcha methods are plain GETs: a pre-handle call with a fixed captcha type and app id, an
 * image fetch and a ticket check, the last two putting the caller's UrlParam into the query.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Domain.Shared.Enum;
using Syleren.Identity.Client.Application.Contracts.Response;

namespace Syleren.Identity.Client.Application.Contracts.Request.Protocol
{
    static class AuthVerifyCodeRequestProtocol
    {
        /// <summary>
        /// request.Code must hold the SendVerifyCode reply, because its SignCode is encrypted and
        /// sent.
        /// </summary>
        public static async Task<Response<bool>> CheckVerifyCode(this AuthCenterService service,
            AuthVerifyCodeCheckRequest request, IAuthProtocolAbility ability)
        {
            // A null request leaves CountryCode null and fails the first test; every failed
            // condition, including a null ability, throws ArgumentNullException naming request.
            if (string.IsNullOrEmpty(request?.CountryCode) || string.IsNullOrEmpty(request.PhoneNumber) || request.PublicKeyInfo is null || request.PublicKeyInfo.IsBad || ability == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            
            // Both values are encrypted with the same key, whose version is sent as rsa_version.
            var encrypt_base64_enGbkPhoneNumber = ability.EncryptString(request.PhoneNumber, request.PublicKeyInfo.Parameters);
            var encrypt_base64_enGbkSignCode = ability.EncryptString(request.Code.SignCode, request.PublicKeyInfo.Parameters);
            
            // Unlike SendVerifyCode this adds signcode and longLogin and passes Version with no
            // empty fallback.
            var kvs = new SortedDictionary<string, string>()
            {
                {"country_code", request.CountryCode},
                {"mobile", encrypt_base64_enGbkPhoneNumber??""},
                {"rsa_version", request.PublicKeyInfo.Version},
                {"signcode", encrypt_base64_enGbkSignCode},
                {"source", EnumCaptchaAppid.pc_yhb.ToString()},
                {"request_type", "login"},
                {"longLogin", "1"},
                { "captcha_type", ((int) EnumCaptchaClient.Web).ToString()},
                { "captcha_phrase", request.Phrase },
                { "captcha_ticket", request.Ticket },
                { "captcha_signature", request.Signature },
            };

           
            // The form body is the query string as GBK bytes, as in the passport and login posts.
            var query_string = ability.MakeQueryString(kvs);
            var gbk_query_string = ability.ToGBKBytes(query_string);
            var url = request.AuthCenterHost + "/smslogin/checkSms";

            var post_content = new ByteArrayContent(gbk_query_string);
            post_content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");

            HttpRequestMessage reqMsg = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = post_content
            };

            return await service.Process<bool>(reqMsg, request,nameof(CheckVerifyCode));
        }

        /// <summary>
        /// Asks the server to send an SMS code; the SignCode in the reply is what CheckVerifyCode
        /// later needs.
        /// </summary>
        public static async Task<Response<AuthVerifyCodeInfo>> SendVerifyCode(this AuthCenterService service, AuthVerifyCodeRequest req,
            IAuthProtocolAbility ability)
        {
            // Same guard as CheckVerifyCode: an empty country code or phone, a missing or bad key,
            // or a null ability throws.
            if (string.IsNullOrEmpty(req?.CountryCode) || string.IsNullOrEmpty(req.PhoneNumber) || req.PublicKeyInfo is null|| req.PublicKeyInfo.IsBad || ability == null)
            {
                throw new ArgumentNullException(nameof(req));
            }
            
            var encrypt_base64_enGbkPhoneNumber = ability.EncryptString(req.PhoneNumber, req.PublicKeyInfo.Parameters);
            // Version falls back to empty here, so rsa_version is always given a string.
            var kvs = new SortedDictionary<string, string>()
            {
                {"country_code", req.CountryCode},
                {"mobile", encrypt_base64_enGbkPhoneNumber??""},
                {"rsa_version", req.PublicKeyInfo.Version??""},
                {"source", EnumCaptchaAppid.pc_yhb.ToString()},
                {"request_type", "login"},
                { "captcha_type", ((int) EnumCaptchaClient.Web).ToString()},
                { "captcha_phrase", req.Phrase },
                { "captcha_ticket", req.Ticket },
                { "captcha_signature", req.Signature },
            };
            // The query string goes straight into the URL, with no GBK conversion, unlike the POST
            // in CheckVerifyCode.
            var query_string = ability.MakeQueryString(kvs);

            // 因支持发送url编码过的短信，故获取短信改用HttpGet
            var url = req.AuthCenterHost + "/smslogin/sendSms?" + query_string;

            HttpRequestMessage reqMsg = new HttpRequestMessage(HttpMethod.Get, url);

            return await service.Process<AuthVerifyCodeInfo>(reqMsg, req,nameof(SendVerifyCode));
        }

        // 检查图形验证码
        public static async Task<Response<bool>> CheckVerifyCodeImg(this AuthCenterService service,
            AuthVerifyCodeImgCheckRequest req, IAuthProtocolAbility ability)
        {
            // Throws on a null request or an empty AuthCenterHost; for ability it is only a null
            // check.
            Helpers.Validate(req);
            Helpers.Validate(ability);
            var kvs = new SortedDictionary<string, string>()
            {
                { "phrase", req.Phrase},
            };
            var strQuery = ability.MakeQueryString(kvs);
            // UrlParam is inserted as given; with UrlParam "a=1" and a query of "phrase=ab", the
            // URL ends "/getTicket?a=1&phrase=ab".
            var url = req.AuthCenterHost + "/getTicket?" + req.UrlParam + "&" + strQuery;

            HttpRequestMessage reqMsg = new HttpRequestMessage(HttpMethod.Get, url);

            return await service.Process<bool>(reqMsg, req,nameof(CheckVerifyCodeImg));
        }

        // 获取图形验证码
        public static async Task<Response<AuthVerifyCodeImgInfo>> GetVerifyCodeImg(this AuthCenterService service,
            AuthVerifyCodeImgRequest req, IAuthProtocolAbility ability)
        {
            Helpers.Validate(req);
            Helpers.Validate(ability);
            var kvs = new SortedDictionary<string, string>()
            {
                { "iuk", req.ImgUID},
            };

            var strQuery = ability.MakeQueryString(kvs);
            // Same layout as the ticket check: UrlParam first, then iuk from ImgUID, joined by &.
            var url = req.AuthCenterHost + "/getImg?" + req.UrlParam + "&" + strQuery;

            HttpRequestMessage reqMsg = new HttpRequestMessage(HttpMethod.Get, url);
            return await service.Process<AuthVerifyCodeImgInfo>(reqMsg, req,nameof(GetVerifyCodeImg));
        }

        //图形验证码预处理
        public static async Task<Response<AuthVerifyCodeImgPreInfo>> GetVerifyCodeImgPreHandle(
            this AuthCenterService service, AuthVerifyCodeImgPreRequest request, IAuthProtocolAbility ability)
        {
            // Only the request is validated; ability must be non-null because it builds the query.
            Helpers.Validate(request);
            // Both values are fixed: the numeric Web captcha client and the pc_yhb name from
            // ToString.
            var kvs = new SortedDictionary<string, string>()
            {
                { "captcha_type", ((int) EnumCaptchaClient.Web).ToString()},
                { "appid", EnumCaptchaAppid.pc_yhb.ToString()},
            };

            var strQuery = ability.MakeQueryString(kvs);
            var url = request.AuthCenterHost + "/captcha/v2/getprehandle?" + strQuery;

            HttpRequestMessage reqMsg = new HttpRequestMessage(HttpMethod.Get, url);

            return await service.Process<AuthVerifyCodeImgPreInfo>(reqMsg, request,nameof(GetVerifyCodeImgPreHandle));
        }
    }
}
