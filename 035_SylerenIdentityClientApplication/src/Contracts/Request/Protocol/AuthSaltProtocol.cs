/*
 * Performs salt-based password login with form-encoded GBK POSTs. GetSaltDataAsync sends the
 * encrypted account to /verify3/gs and deserializes the salt reply. DoSaltAuthAsync then posts the
 * salted password and dsk to /verify3/pwd_login, and on code -10002 retries through
 * SaltAuthSecondLoginAsync at /verify3/pwd_login_again with the server's dsk and dsv. Every
 * request is signed by GetSaltRequestMsg with a key chosen by AuthRequestType, and is sent and
 * tracked by AuthCenterService.Process. Protocol, LoggerHandler and Crnd are static and shared
 * across services; Protocol must be set before GetSaltDataAsync runs.
 */
using Microsoft.Extensions.Logging;
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Request;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Request.Response;
using Syleren.Identity.Client.Application.Contracts.Response;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Syleren.Identity.Client.Application.Contracts.Request.Protocol;

internal static class AuthSaltProtocol
{
    /// <summary>
    /// Set by the SaltAuthRequestProtocol constructor; GetSaltDataAsync uses it instead of
    /// service.ProtocolAbility.
    /// </summary>
    public static IAuthProtocolAbility Protocol { get; set; }
    public static ILogger<AuthCenterService> LoggerHandler { get; set; }
    /// <summary>
    /// Sent as the encoding field of each form body, matching the GBK bytes GetSaltRequestMsg
    /// writes.
    /// </summary>
    private static readonly string _encoding = "gbk";
    private static readonly string _responseType = "json";
    /// <summary>
    /// Sent in the X-Auth-SignV header and also written into the signed message, so both must stay
    /// equal.
    /// </summary>
    private static readonly string _signVertion = "3";
    private static readonly string _getSaltParam = "/verify3/gs";
    private static readonly string _getSaltLoginParam = "/verify3/pwd_login";
    private static readonly string _getSaltSecondLoginParam = "/verify3/pwd_login_again";

    /// <summary>
    /// With host H and port P this gives "H:P/verify3/gs"; with no port it gives "H/verify3/gs".
    /// </summary>
    private static string GetSaltUrl(this AuthInfoRequest request, string param)
    {
        if (string.IsNullOrEmpty(request.AuthCenterPort))
        {
            return request.AuthCenterHost + param;
        }
        else
        {
            return request.AuthCenterHost + ":" + request.AuthCenterPort + param;
        }
    }

    /// <summary>
    /// 获取随机数Salt等信息
    /// </summary>
    /// <param name="service"></param>
    /// <param name="request"></param>
    /// <param name="encodingAccount"></param>
    /// <returns></returns>
    internal static async Task<AuthSaltResponse> GetSaltDataAsync(this AuthCenterService service, AuthInfoRequest request, string encodingAccount)
    {
        try
        {
            // rsa_version tells the server which public key version encrypted the account.
            var kvs = new Dictionary<string, string>()
                  {
                      {"account",encodingAccount},
                      {"encoding",_encoding},
                      {"rsa_version",request.PublicKeyInfo.Version},
                      {"resp",_responseType}
                  };
            string bodyStr = Protocol.MakeQueryString(kvs);
            var reqMsg = GetSaltRequestMsg(service, request, bodyStr, request.GetSaltUrl(_getSaltParam));
            // The HTTP status is not checked; any body returned is deserialized as salt data.
            Response<AuthSaltResponse> response = await service.Process<AuthSaltResponse>(reqMsg, request, "GetSaltDataAsync").ConfigureAwait(false);
            // A response without content passes null to the deserializer.
            var responseString = response.Res.Content is null ? null : await response.Res.Content.ReadAsStringAsync();
            var salt = Protocol.DeserializeObjectByString<AuthSaltResponse>(responseString);
            return salt;
        }
        catch (Exception ex)
        {
            LoggerHandler?.LogError($"Type:{ex.GetType()}; Msg:{ex.Message}; StackTrace:{ex.StackTrace}", Array.Empty<object>());
            throw;
        }
    }

    /// <summary>
    /// 获得key
    /// </summary>
    /// <param name="service"></param>
    /// <param name="request"></param>
    /// <returns></returns>
    private static string GetKey(this AuthCenterService service, AuthInfoRequest request)
    {
        // The signing key depends on the request type: Salt decrypts AppInfo.EncryptedKey and then
        // Base64-decodes it as UTF-8, SaltTest uses the Appid, and SaltDebug uses EncryptedKey as
        // it is.
        var key = string.Empty;
        if (request.AuthRequestType == AuthRequestType.Salt)
        {
            var dencryptKey = service.ProtocolAbility.AESDecrypt(service.SymmetricKey, service.AppInfo.EncryptedKey, service.AppInfo.InitialValue);
            key = Encoding.UTF8.GetString(Convert.FromBase64String(dencryptKey));
        }
        else if (request.AuthRequestType == AuthRequestType.SaltTest)
        {
            key = service.AppInfo.Appid;
        }
        else if (request.AuthRequestType == AuthRequestType.SaltDebug)
        {
            key = service.AppInfo.EncryptedKey;
        }
        else
        {
            // Any other type is only logged, and the request is still signed with string.Empty as
            // the key.
            LoggerHandler?.LogError($"the handle for this type:{request.AuthRequestType} is missing", Array.Empty<object>());
        }

        return key;
    }

    /// <summary>
    /// 获取随机数相关的请求体
    /// </summary>
    /// <param name="service"></param>
    /// <param name="request"></param>
    /// <param name="bodyStr"></param>
    /// <param name="saltUrl"></param>
    /// <returns></returns>
    public static HttpRequestMessage GetSaltRequestMsg(this AuthCenterService service, AuthInfoRequest request, string bodyStr, string saltUrl)
    {
        // The body is sent as GBK bytes, but the signature below hashes the string bodyStr through
        // SHA256Encrypt.
        var bodyData = service.ProtocolAbility.ToGBKBytes(bodyStr);
        var byteContent = new ByteArrayContent(bodyData);
        byteContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
        var reqMsg = new HttpRequestMessage(HttpMethod.Post, saltUrl) { Content = byteContent };

        var appid = request.AppId;
        var key = GetKey(service, request);

        var bodySha256Value = service.ProtocolAbility.SHA256Encrypt(bodyStr).ToUpper();
        var tss = Helpers.DateTimeToUnixTimeStamp(DateTime.Now);
        // For a timestamp of 123 and a body hash "AB", the message is
        // "X-Auth-SignV3X-Auth-Time123AB", and its uppercased HMAC becomes X-Auth-Sign.
        var message = $"X-Auth-SignV{_signVertion}X-Auth-Time{tss}{bodySha256Value}";
        var signHmacsha256Value = service.ProtocolAbility.HmacSHA256(message, key).ToUpper();

        reqMsg.Headers.Add("X-Auth-AppId", appid);
        reqMsg.Headers.Add("X-Auth-Sign", signHmacsha256Value);
        reqMsg.Headers.Add("X-Auth-SignV", _signVertion);
        // The Time header must carry the same tss that went into the signed message.
        reqMsg.Headers.Add("X-Auth-Time", tss.ToString());
        // Crnd is fixed for the process, so both headers carry the same value on every request.
        reqMsg.Headers.Add("X-Auth-Crnd", Crnd);
        reqMsg.Headers.Add("X-Auth-Ext", Crnd);


        return reqMsg;
    }

    /// <summary>
    /// 二次登录
    /// </summary>
    /// <param name="service"></param>
    /// <param name="request"></param>
    /// <param name="encryptAccount"></param>
    /// <param name="data"></param>
    /// <param name="publicKey"></param>
    /// <returns></returns>
    internal static async Task<Response<AuthSessionInfo>> SaltAuthSecondLoginAsync(this AuthCenterService service, AuthInfoRequest request, string encryptAccount, SaltData data, AuthPublicKeyInfo publicKey)
    {
        try
        {
            // Dsk is sent back as it is, while Dsv feeds the password re-encryption.
            string rspDsk = data.Dsk;
            string rspDsv = data.Dsv;
            var encryptPassword = service.ProtocolAbility.SecondEncryptPasswordWidthSalt(request.Password, rspDsv, publicKey);
            var authBody = new Dictionary<string, string>()
            {
                {"account",encryptAccount},
                {"passwd",encryptPassword},
                {"dsk",rspDsk},
                {"encoding",_encoding},
                {"rsa_version",publicKey.Version}
            };
            var authStr = service.ProtocolAbility.MakeQueryString(authBody);

            var reqMsg = GetSaltRequestMsg(service, request, authStr, request.GetSaltUrl(_getSaltSecondLoginParam));
            // Returns the response without parsing it; the caller, or Track through its method
            // name, reads the result code.
            return await service.Process<AuthSessionInfo>(reqMsg, request, "SaltAuthSecondLoginAsync").ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            LoggerHandler?.LogError("the SaltAuthSecondLogin error:" + ex.Message, Array.Empty<object>());
            throw;
        }
    }

    /// <summary>
    /// 使用随机数做de用户名密码登录
    /// </summary>
    /// <param name="service"></param>
    /// <param name="request"></param>
    /// <param name="encryptAccount"></param>
    /// <param name="encrptPassword"></param>
    /// <param name="dsk"></param>
    /// <returns></returns>
    internal static async Task<Response<AuthSessionInfo>> DoSaltAuthAsync(this AuthCenterService service, AuthInfoRequest request, string encryptAccount, string encrptPassword, string dsk, AuthPublicKeyInfo publicKey)
    {
        try
        {
            var authBody = new Dictionary<string, string>()
            {
                {"account",encryptAccount},
                {"passwd",encrptPassword},
                {"dsk",dsk},
                {"encoding",_encoding},
                {"rsa_version",publicKey.Version}
            };
            var authStr = service.ProtocolAbility.MakeQueryString(authBody);
            var reqMsg = GetSaltRequestMsg(service, request, authStr, request.GetSaltUrl(_getSaltLoginParam));
            var response = await service.Process<AuthSessionInfo>(reqMsg, request, "DoSaltAuthAsync").ConfigureAwait(false);
            var responseString = response.Res.Content is null ? null : await response.Res.Content.ReadAsStringAsync().ConfigureAwait(false);

            // An empty body returns null instead of a Response, so callers must handle null.
            if (string.IsNullOrEmpty(responseString))
            {
                return null;
            }

            // Non-XML throws XmlException, and a missing ret element or code attribute throws too;
            // both are logged and rethrown below.
            var xe = XElement.Parse(responseString);
            var rte = xe.Element("ret");
            var code = rte.Attribute("code").Value;

            // Code "0" means the login succeeded; the response is returned with its body already
            // read.
            if (code == "0")
            {
                return response;
            }
            else if (code == "-10002")
            {
                var item = xe.Element("item");
                var saltData = new SaltData
                {
                    Dsk = item.Attribute("dsk").Value,
                    Dsv = item.Attribute("dsv").Value
                };
                return await service.SaltAuthSecondLoginAsync(request, encryptAccount, saltData, publicKey).ConfigureAwait(false);
            }
            else
            {
                // Any other server code is returned unchanged for the caller to inspect.
                return response;
            }
        }
        catch (Exception ex)
        {
            LoggerHandler?.LogError("the SaltAuth error:" + ex.Message, Array.Empty<object>());
            throw;
        }
    }

    /// <summary>
    /// Generated once when the class is first used and shared by all requests.
    /// SaltAuthRequestProtocol also passes it into the password encryption.
    /// </summary>
    internal static string Crnd { get; set; } = Helpers.GetCord();
}
