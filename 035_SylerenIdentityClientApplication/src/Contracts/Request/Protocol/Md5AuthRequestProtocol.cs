/*
 * Login handler for the MD5 and Pwd request types. Given an AuthInfoRequest, it encrypts account
 * and password separately with the request's public key through EncryptString and posts them, with
 * the key version and an optional app id, as a GBK form to /verify2 with reqtype unified_login. It
 * is registered after the salt handler, so it is chosen only for types that handler does not
 * match.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Response;
using Syleren.Identity.Client.Application.Contracts.Dto;

namespace Syleren.Identity.Client.Application.Contracts.Request.Protocol
{
    internal class Md5AuthRequestProtocol : IAuthProtocolRequest
    {
        /// <summary>
        /// Both are set once in the constructor and checked for null on each HandleRequest call.
        /// </summary>
        private readonly AuthCenterService _service;
        private readonly IAuthProtocolAbility _ability;

        public Md5AuthRequestProtocol(AuthCenterService service,IAuthProtocolAbility ability)
        {
            _service = service;
            _ability = ability;
        }
        /// <summary>
        /// 获取用户Auth信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private async Task<Response<AuthSessionInfo>> GetAuthInfoAsync(AuthInfoRequest request)
        {
            // 访问地址
            var url = request.AuthCenterHost + "/verify2";
            // 公钥
            var publick_key = request.PublicKeyInfo.Parameters;
            // 账号加密处理
            var encrypt_base64_encrypted_gbk_account = _ability.EncryptString(request.Account, publick_key);
            // 密码加密处理
            var encrypt_base64_encrypted_gbk_password = _ability.EncryptString(request.Password, publick_key);

            // Null encryption results become empty strings, so each field is still sent.
            var kvs = new System.Collections.Generic.SortedDictionary<string, string>()
            {
                { "reqtype", "unified_login"},
                { "account", encrypt_base64_encrypted_gbk_account??""},
                { "passwd", encrypt_base64_encrypted_gbk_password??""},
                { "rsa_version", request.PublicKeyInfo.Version??""},
            };
            // ta_appid is added only for a non-blank AppId; Add cannot collide, as no other entry
            // uses that key.
            if (!string.IsNullOrWhiteSpace(request.AppId))
            {
                kvs.Add("ta_appid", request.AppId);
            }
            var query_string = _ability.MakeQueryString(kvs);
            // 取字符串的GBK编码byte[]
            var gbk_query_string = _ability.ToGBKBytes(query_string);

            // Request Message
            var post_content = new ByteArrayContent(gbk_query_string);
            post_content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");

            HttpRequestMessage reqMsg = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = post_content
            };
            return await _service.Process<AuthSessionInfo>(reqMsg, request, nameof(GetAuthInfoAsync));
        }

        /// <summary>
        /// Two request types map here; by registration order the salt handler is asked first for
        /// each.
        /// </summary>
        public bool IsMatch(AuthRequestType type) => type == AuthRequestType.MD5 || type == AuthRequestType.Pwd;

        public async Task<Response<AuthSessionInfo>> HandleRequest(AuthRequestBase request)
        {
            // Throws ArgumentNullException when either injected object is null.
            Helpers.Validate(_ability);
            Helpers.Validate(_service);
            if (request is AuthInfoRequest authRequest)
            {
                return await GetAuthInfoAsync(authRequest);
            }
            // Any other request type, or null, ends here.
            throw new ArgumentNullException(nameof(request));
        }
    }
}
