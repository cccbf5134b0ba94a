/*
 * Wraps HTTP calls to the auth centre. Protocol helpers build an HttpRequestMessage and pass it to
 * Process, which sends it through the shared HttpClient, times it, and hands a TrackInfo to the
 * trace callback whether the send succeeds or throws. Initial must run before the protocol-based
 * methods. It stores the IAppInfo and IAuthProtocolAbility that the helpers read back, and
 * registers this instance with AuthProtoColManager.Current, which the static GetAuthInfoAsync uses
 * to find a handler. Most public methods delegate to static protocol classes and pass this service
 * along, so those classes can reach Process, ProtocolAbility, AppInfo and SymmetricKey.
 */
using Microsoft.Extensions.Logging;
using Syleren.Identity.Client.Application.Contracts;
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Request;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using Syleren.Identity.Client.Application.Contracts.Request.Protocol;
using Syleren.Identity.Client.Application.Contracts.Response;
using Syleren.Identity.Client.Domain.Shared.Enum;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Syleren.Identity.Client.Application.Auth.V1;

public class AuthCenterService
{
    private readonly HttpClient httpClient;
    private readonly CommonOptions options;
    private readonly ILogger<AuthCenterService> Logger;

    public Action<string> ErrorLog { get; set; }
    /// <summary>
    /// Awaited by Track after every Process call; when it is null, no trace is sent.
    /// </summary>
    private Func<TrackInfo, Task> TraceHandler { get; set; }
    /// <summary>
    /// Set only by Initial and null until then; the salt protocol calls it for hashing, signing,
    /// encryption and key decryption.
    /// </summary>
    internal IAuthProtocolAbility ProtocolAbility { get; set; }
    /// <summary>
    /// Set only by Initial; AuthSaltProtocol.GetKey reads Appid, EncryptedKey and InitialValue from
    /// it.
    /// </summary>
    internal IAppInfo AppInfo { get; set; }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="info"></param>
    /// <param name="ability"></param>
    public void Initial(IAppInfo info, IAuthProtocolAbility ability)
    {
        ProtocolAbility = ability;
        AppInfo = info;
        // GetAuthInfoAsync is static and finds its handler only through this manager, so it
        // depends on this call having run.
        AuthProtoColManager.Current.Initial(this, ability);
    }

    /// <summary>
    /// For AuthRequestType.Salt, GetKey uses this value as the AES key, with AppInfo.InitialValue
    /// as the IV, to decrypt AppInfo.EncryptedKey.
    /// </summary>
    internal readonly string SymmetricKey = "<symmetric-key>";
    public AuthCenterService(HttpClient httpClient, CommonOptions options, Func<TrackInfo, Task> traceHandler, ILogger<AuthCenterService> logger = null)
    {
        this.httpClient = httpClient;
        this.options = options;
        this.Logger = logger;
        // LoggerHandler is static, so each new service replaces the logger AuthSaltProtocol writes
        // to; a null logger silences it.
        AuthSaltProtocol.LoggerHandler = logger;
        TraceHandler = traceHandler;
    }
    /// <summary>
    /// Runs once per process. It makes code-page encodings such as GBK available, which the salt
    /// protocol needs for its request bodies.
    /// </summary>
    static AuthCenterService()
    {
        //注册ANSI编码
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
    }
    /// <summary>
    ///http请求
    /// </summary>
    /// <typeparam name="TRes"></typeparam>
    /// <param name="reqMsg"></param>
    /// <param name="reqBase"></param>
    /// <param name="methodName"></param>
    /// <returns></returns>
    internal async Task<Response<TRes>> Process<TRes>(HttpRequestMessage reqMsg, AuthRequestBase reqBase, string methodName)
    {
        // The response is returned unread inside Response.Res, and a non-2xx status is not treated
        // as an error here.
        var watch = new Stopwatch();
        HttpResponseMessage resMsg = null;
        System.Exception err = default;
        try
        {
            watch.Start();
            resMsg = await httpClient.SendAsync(reqMsg).ConfigureAwait(false);
            Response<TRes> res = new()
            {
                Res = resMsg
            };
            return res;
        }
        catch (Exception ex)
        {
            err = ex;
            // err is captured before the rethrow, so the tracking in finally records the exception
            // and the caller still receives it.
            throw;
        }
        finally
        {
            watch.Stop();
            // Track catches and logs its own failures, so tracking cannot replace the send's
            // result or exception.
            await Track(err, reqMsg, resMsg, reqBase, watch.ElapsedMilliseconds, methodName).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// 获得状态码
    /// </summary>
    /// <param name="resMsg"></param>
    /// <returns></returns>
    private static string GetStatusCode(HttpResponseMessage resMsg)
    {
        // Gives the numeric form, e.g. HttpStatusCode.NotFound becomes "404"; a missing response
        // gives an empty string.
        if (resMsg is not null)
            return ((int)resMsg.StatusCode).ToString();
        return string.Empty;
    }

    /// <summary>
    /// 统计记录
    /// </summary>
    /// <param name="err"></param>
    /// <param name="reqMsg"></param>
    /// <param name="resMsg"></param>
    /// <param name="reqBase"></param>
    /// <param name="ElapsedMilliseconds"></param>
    /// <param name="methodName"></param>
    /// <returns></returns>
    private async Task Track(System.Exception err, HttpRequestMessage reqMsg, HttpResponseMessage resMsg, AuthRequestBase reqBase, long ElapsedMilliseconds, string methodName)
    {
        try
        {
            // For the five method names Parse accepts, Code and Message come from the ret element
            // of a successful response; otherwise both are empty.
            var (errCode, errMsg) = await Parse(resMsg, methodName).ConfigureAwait(false);
            var track = new TrackInfo()
            {
                ElapsedMilliseconds = ElapsedMilliseconds,
                Code = errCode,
                Message = errMsg,
                Auth = AuthType.AuthCenter,
                Name = methodName,
                ClientId = options.ClientId,
                Version = options.Version,
                Imei = options.Imei,
                SdkVersion = options.SdkVersion
            };
            track.Url = reqMsg?.RequestUri.ToString();
            track.Path = reqMsg?.RequestUri.AbsolutePath;
            track.Method = reqMsg?.Method.ToString();
            track.StatusCode = resMsg?.StatusCode.ToString();
            track.ErrorMessage = err is null ? string.Empty : $"Type:{err.GetType()}; Msg:{err.Message}; StackTrace:{err.StackTrace}";

            // A thrown exception with no server code is recorded as Code "-1", with the
            // exception's message.
            if (!string.IsNullOrEmpty(track.ErrorMessage) && string.IsNullOrEmpty(track.Code))
            {
                track.Code = "-1";
                track.Message = err?.Message;
            }

            // An empty code otherwise falls back to the numeric HTTP status. A 500 reply with no
            // parsed code gets Code "500", while StatusCode keeps the enum name
            // "InternalServerError".
            if (string.IsNullOrEmpty(track.Code) && !string.IsNullOrEmpty(track.StatusCode))
            {
                track.Code = GetStatusCode(resMsg);
            }
            // A null handler yields a null task, which is skipped instead of awaited.
            var traceTask = TraceHandler?.Invoke(track);
            if (traceTask != null)
                await traceTask;
        }
        catch (Exception ex)
        {
            // Includes reqBase.SecurityHost so the failed trace can be tied to a host.
            Logger?.LogError($"{reqBase.SecurityHost} Type:{ex.GetType()}; Msg:{ex.Message}; StackTrace:{ex.StackTrace}");
        }
    }

    /// <summary>
    /// 解析返回结果
    /// </summary>
    /// <param name="res"></param>
    /// <param name="methodName"></param>
    /// <returns></returns>
    private async Task<(string errorCode, string errorMessage)> Parse(HttpResponseMessage res, string methodName)
    {
        // Only these method names are parsed. Other calls, including GetSaltDataAsync and the
        // verify-code requests, are tracked with an empty code and message.
        if (methodName is not ("GetAuthPublicKeyAsync" or "GetAuthInfoAsync" or "GetAuthPassportAsync" or "SaltAuthSecondLoginAsync" or "DoSaltAuthAsync"))
        {
            return (string.Empty, string.Empty);
        }

        // Failed or empty responses leave the code to Track's fallback to the HTTP status.
        if (res is null || res.Content is null || !res.IsSuccessStatusCode)
            return (string.Empty, string.Empty);

        var resStr = res?.Content is null ? null : await res.Content.ReadAsStringAsync().ConfigureAwait(false);
        // Expects a root with a ret child that has msg and code attributes. Non-XML or a missing
        // element throws; Track catches it and logs it, so no trace is sent for that call.
        var root_element = XElement.Parse(resStr);
        var ret_element = root_element.Element("ret");
        var errMsg = ret_element.Attribute("msg").Value;
        var errCode = ret_element.Attribute("code").Value;
        return (errCode, errMsg);
    }

    /// <summary>
    /// 获得安全主机公钥
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<Response<AuthPublicKeyInfo>> GetAuthPublicKeyAsync(AuthPublicKeyResquest request)
    {
        return await AuthPublicKeyRequestProtocol.GetAuthPublicKeyAsync(this, request, ProtocolAbility).ConfigureAwait(false);
    }

    /// <summary>
    /// 获得验证码初识化信息
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<Response<AuthVerifyCodeImgPreInfo>> GetVerifyCodeImgPreHandle(AuthVerifyCodeImgPreRequest request)
    {
        return await AuthVerifyCodeRequestProtocol.GetVerifyCodeImgPreHandle(this, request, ProtocolAbility).ConfigureAwait(false);
    }

    /// <summary>
    /// 获得登录票据
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public static async Task<Response<AuthSessionInfo>> GetAuthInfoAsync(AuthInfoRequest request)
    {
        Helpers.Validate(request);

        // A request type with no registered handler ends in NotImplementedException.
        var protocolRequest = AuthProtoColManager.Current.GetProtocolRequest(request.AuthRequestType);
        if (protocolRequest != null)
        {
            return await protocolRequest.HandleRequest(request).ConfigureAwait(false);
        }
        throw new NotImplementedException("GetAuthInfoAsync missing new type process");
    }

    /// <summary>
    /// 获取验证码图片
    /// </summary>
    /// <param name="req"></param>
    /// <returns></returns>
    public async Task<Response<AuthVerifyCodeImgInfo>> GetVerifyCodeImg(AuthVerifyCodeImgRequest req)
    {
        return await AuthVerifyCodeRequestProtocol.GetVerifyCodeImg(this, req, ProtocolAbility).ConfigureAwait(false);
    }

    /// <summary>
    /// 验证图片验证码
    /// </summary>
    /// <param name="req"></param>
    /// <returns></returns>
    public async Task<Response<bool>> CheckVerifyCodeImg(AuthVerifyCodeImgCheckRequest req)
    {
        return await AuthVerifyCodeRequestProtocol.CheckVerifyCodeImg(this, req, ProtocolAbility).ConfigureAwait(false);
    }

    /// <summary>
    /// 发送邮件或短信验证码
    /// </summary>
    /// <param name="req"></param>
    /// <returns></returns>
    public async Task<Response<AuthVerifyCodeInfo>> SendVerifyCode(AuthVerifyCodeRequest req)
    {
        return await AuthVerifyCodeRequestProtocol.SendVerifyCode(this, req, ProtocolAbility).ConfigureAwait(false);
    }

    /// <summary>
    /// 验证邮件或者短信验证码
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<Response<bool>> CheckVerifyCode(AuthVerifyCodeCheckRequest request)
    {
        return await AuthVerifyCodeRequestProtocol.CheckVerifyCode(this, request, ProtocolAbility).ConfigureAwait(false);
    }

    /// <summary>
    /// 使用ticket获得登录信息
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public async Task<Response<AuthPassportInfo>> GetAuthPassportAsync(AuthPassportRequest request)
    {
        // Unlike the other wrappers, this one also passes AppInfo to the protocol.
        return await AuthPassportRequestProtocol.GetAuthPassportAsync(this, request, AppInfo, ProtocolAbility).ConfigureAwait(false);
    }
}
