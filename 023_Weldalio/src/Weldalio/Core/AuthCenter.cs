/*
 * Runs the client side of a login against an authentication center and builds an AuthTokenV1 from
 * three results. It first fetches the server's RSA public key, then trades the account credentials
 * for a session, then trades the session for a passport. NetworkManager.Current.IsTcp picks one of
 * two transports for each login. The socket path builds GBK-encoded, key-sorted form queries
 * itself and posts them through NetworkManager. The HttpClient path passes typed requests to a
 * lazily created AuthCenterService. Helpers for image captcha and SMS codes encrypt the phone
 * number and code with the same public key. All state is static, and most failures are logged or
 * appended to the shared ErrorMessage list, then returned as null or an empty string instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using App.Text;
using Battlefield.Core;
using Weldalio.Api.Quotes.Trace;
using Weldalio.Core;
using Weldalio.Core.Auth.Protocal;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Common;
using Weldalio.Core.Common.Extensions;
using Weldalio.Core.DataModel;
using Weldalio.Core.Helpers;
using Weldalio.Core.Operations;
using Weldalio.Core.Protocols;
using Weldalio.Core.Proxy;
using Weldalio.Infrastructure.HttpClients;
using Newtonsoft.Json;
using Syleren.Identity.Client.Application.Auth.V1;
using Syleren.Identity.Client.Application.Contracts.Dto;
using Syleren.Identity.Client.Application.Contracts.Request;
using Syleren.Identity.Client.Application.Contracts.Response;

namespace Weldalio.Core
{
    public static class AuthCenter
    {
        #region Fields

        /// <summary>
        /// SendVerifyCode sends its encrypted query to the first endpoint with a GET.
        /// CheckVerifyCode posts its GBK-encoded body to the second.
        /// </summary>
        private const string RequestSmsRequestUrl = "http://sms.example/smslogin/sendSms";
        private const string VerifySmsRequestUrl = "http://sms.example/smslogin/checkSms";

        /// <summary>
        /// Ends in "?", so GetVerifyCodeImgPreHandle appends its query string directly with no
        /// separator.
        /// </summary>
        private const string ImgPreHandleUrl = "http://captcha.example/captcha/v2/getprehandle?";

        /// <summary>
        /// {0} receives the caller's urlParam unchanged and {1} receives the query string that
        /// holds pic_uid, joined with "&amp;".
        /// </summary>
        private const string ImgPlatform = "http://captcha.example/getImg?{0}&{1}";
        /// <summary>
        /// {0} receives urlParam. CheckVerifyCodeImg then appends an ampersand and its own query
        /// string after the formatted URL.
        /// </summary>
        private const string Ticket = "http://captcha.example/getTicket?{0}";

        /// <summary>
        /// Sent as AuthCenterPort in the HttpClient GetAuthInfoAsync request. It stays null until a
        /// caller sets it.
        /// </summary>
        public static string AuthPort { get; set; }

        /// <summary>
        /// Set through JoinDownShiftFlag. Both passport requests call it with the session's
        /// account, and only a non-empty result is added to the request.
        /// </summary>
        private static Func<string, string> _joinDownShiftFlagFunc;

        /// <summary>
        /// Replaced by Initial. Its Appid goes into every HttpClient-path request (public key, auth
        /// info, passport).
        /// </summary>
        private static AuthAppInfo _authAppInfo = new AuthAppInfo();

        /// <summary>
        /// Default login routine exposed through AuthAsync. A caller can swap in another delegate
        /// without changing the code that calls AuthAsync.
        /// </summary>
        private static AuthAsyncDelegate _authAsync = AuthB2CAsync;

        /// <summary>
        ///     此应用的名称
        /// </summary>
        private static string _productName = "未初始化";

        /// <summary>
        ///     使用Socket或HttpClient的标识
        /// </summary>
        private static string _appFlag = "HttpClient";

        private static DateTime PassportFailedTime = DateTime.Now;

        /// <summary>
        ///     失败的账户
        /// </summary>
        private static string _currentLoginAccount = string.Empty;

        /// <summary>
        /// Read when CurrentAuthService is first created, to choose the failure callback. It is
        /// also read each time LogLoginErrorToApm runs.
        /// </summary>
        private static ILoginPostLogToApmService _apmService = null;

        /// <summary>
        /// Shared by every call and never cleared here. Steps append progress notes, encoded
        /// request queries and raw response text, so entries from earlier logins stay in the list.
        /// </summary>
        private static readonly List<string> _errorMessage = new();

        /// <summary>
        /// Target of both socket-path POSTs. The HttpClient path goes through AuthCenterService
        /// instead.
        /// </summary>
        private static string _authCenterUrl = "https://auth.example/AuthCenter/GetAuthPassport.ashx";

        /// <summary>
        /// Static initializers run in declaration order, so this reads _authCenterUrl's initial
        /// value when the type is set up. A later assignment to AuthCenterUrl does not change the
        /// public-key URL.
        /// </summary>
        private static readonly string _authCenterPublicKeyUrl =
            $"{AuthCenterUrl}?FuncID=GetAuthPublicKey&Environment=0";

        #endregion

        #region Public Members

        /// <summary>
        /// The socket-path POSTs read this on every call, so a new value takes effect on the next
        /// request.
        /// </summary>
        public static string AuthCenterUrl
        {
            get => _authCenterUrl;
            set => _authCenterUrl = value;
        }

        public static string AuthCenterPublicKeyUrl => _authCenterPublicKeyUrl;

        /// <summary>
        /// Holds the login routine. It defaults to AuthB2CAsync and takes an AuthLoginTokenV1,
        /// returning a token or null.
        /// </summary>
        public static AuthAsyncDelegate AuthAsync
        {
            get => _authAsync;
            set => _authAsync = value;
        }

        public static string ProductName
        {
            get => _productName;
            set => _productName = value;
        }

        /// <summary>
        /// Initial overwrites this only when AuthAppInfo.AppFlag is non-empty. Otherwise the
        /// earlier value, "HttpClient" at first, stays.
        /// </summary>
        public static string AppFlag
        {
            get => _appFlag;
            set => _appFlag = value;
        }

        /// <summary>
        /// Called only from the lazy initializer of CurrentAuthService. The version and the
        /// GetImeiForAuth value are therefore captured once, when the service is created.
        /// </summary>
        private static CommonOptions GetAppInfoForAuth()
        {
            return new CommonOptions
            {
                ClientId = StringTable.Text302(),
                Version = HealthReport.GetExeVersion(),
                SdkVersion = StringTable.Text303(),
                Imei = GetImeiForAuth()
            };
        }

        /// <summary>
        /// Builds one list of server groups that covers every distinct ServerTag in
        /// RequestTypeV3Dictionary. Each tag is first looked up in the passport's ServerGroupsV2
        /// and then in fallbackGroups. Example: for tags A, B and C, with passport group G1{A,B}
        /// and fallback G2{C}, tag A takes G1, B is skipped because G1 already covers it, and C
        /// takes G2. The result is [G1, G2]. A tag found in neither list is left out.
        /// </summary>
        private static List<DataServerGroup> SelectServerGroups(AuthPassportV1 authPassport,
            List<DataServerGroup> fallbackGroups)
        {
            var selectedGroups = new List<DataServerGroup>();
            // Distinct, so a tag shared by several request types is looked up only once.
            var serviceTags = Weldalio.Core.Data.Constants.RequestTypeV3Dictionary.Values
                .Select(info => info.ServerTag)
                .Distinct()
                .ToList();

            foreach (var serviceTag in serviceTags)
            {
                // A group picked for an earlier tag may also carry this tag. Skipping keeps the
                // same group from being added twice.
                if (selectedGroups.FirstOrDefault(g => g.ServiceTags.Contains(serviceTag)) != null)
                {
                    continue;
                }

                var serverGroup = authPassport.ServerGroupsV2.FirstOrDefault(g => g.ServiceTags.Contains(serviceTag));
                if (serverGroup != null)
                {
                    // Removing the group changes the passport's own ServerGroupsV2 list. Fallback
                    // groups are not removed, so a fallback group can be returned for more than
                    // one call.
                    authPassport.ServerGroupsV2.Remove(serverGroup);
                    selectedGroups.Add(serverGroup);
                }
                else
                {
                    // Used only when the passport has no group left that carries this tag.
                    serverGroup = fallbackGroups.FirstOrDefault(g => g.ServiceTags.Contains(serviceTag));
                    if (serverGroup != null)
                    {
                        selectedGroups.Add(serverGroup);
                    }
                }
            }

            return selectedGroups;
        }

        /// <summary>
        /// Builds a token entirely from values an external platform has already supplied, with no
        /// request to the auth center. AuthPublicKey is left unset. If parsing returns null, a
        /// message is appended and logged and null is returned. Exceptions are logged with the
        /// caption text and also give null.
        /// </summary>
        public static AuthTokenV1 PlatformAuth(string userID, string account, string sessionID, string expires,
            string thridSign, string passportContent)
        {
            try
            {
                var authSession = AuthSessionV1.LoadFromPlatformAuth(userID, account, sessionID, expires, thridSign);
                if (authSession == null)
                {
                    ErrorMessage.Add(LocalizationStrings.NetErrorAuthData);
                    Logger.Error(ErrorMessage.LastOrDefault(), true);
                    return null;
                }

                var authPassport = AuthPassportV1.LoadFromPlatformResponse(passportContent);
                if (authPassport == null)
                {
                    ErrorMessage.Add(LocalizationStrings.NetErrorPassport);
                    Logger.Error(ErrorMessage.LastOrDefault(), true);
                    return null;
                }

                var authToken = new AuthTokenV1
                {
                    Info = authSession, AuthPassport = authPassport
                };
                return authToken;
            }
            catch (Exception ex)
            {
                Logger.Error(LocalizationStrings.MessageBoxCaption + ex.Message, true);
                return null;
            }
        }

        /// <summary>
        /// Stores the APM service, product name and app info, then initializes CurrentAuthService.
        /// Reading CurrentAuthService here creates the lazy service if it does not exist yet, so
        /// the logging callback is chosen from the apmService passed now. Always returns true.
        /// </summary>
        public static bool Initial(string AppName, AuthAppInfo info, ILoginPostLogToApmService apmService = null)
        {
            _apmService = apmService;
            ProductName = AppName;
            _authAppInfo = info;

            // An empty AppFlag keeps the current value instead of clearing it.
            if (!string.IsNullOrEmpty(info.AppFlag))
            {
                AppFlag = info.AppFlag;
            }

            // The same AuthAppInfo is given to the service and stored in _authAppInfo, so both
            // hold the same Appid source.
            CurrentAuthService.Initial(info, new AuthProtocolAbility());
            return true;
        }

        /// <summary>
        /// A later call replaces the hook set by an earlier one, and passing null turns the
        /// down-shift field off.
        /// </summary>
        public static void JoinDownShiftFlag(Func<string, string> func)
        {
            _joinDownShiftFlagFunc = func;
        }

        /// <summary>
        /// Runs the full login: public key, then session, then passport. Each step stops the flow
        /// with null if it returns null. The transport is chosen by NetworkManager.Current.IsTcp.
        /// Any exception is swallowed and returns null without a log entry, so a caller sees only
        /// ErrorMessage and the earlier step logs.
        /// </summary>
        public static async Task<AuthTokenV1> AuthB2CAsync(AuthLoginTokenV1 loginToken)
        {
            var account = loginToken.Account;
            var accountToken = loginToken.AccountToken;

            // Stored before the first request so that the Track and APM callbacks attach this
            // account to any failure reported during the login.
            _currentLoginAccount = account;
            try
            {
                // Socket path. All three requests go through NetworkManager, and the login mode is
                // not sent.
                if (NetworkManager.Current.IsTcp) // Socket链接方式
                {
                    Logger.Info("通过APP-Socket请求认证中心登录 >>>>", true);

                    var auth_public_key = await GetAuthPublicKeyBySocketAsync();
                    if (auth_public_key == null)
                    {
                        Logger.Error("通过APP-Socket获取公钥失败", true);
                        return null;
                    }

                    // 认证中心加密修改: 认证活动
                    // RSA公钥参数加密&RSA公钥参数版本判断
                    var authSession = await GetAuthInfoBySocketAsync(account, accountToken, auth_public_key);
                    if (authSession == null)
                    {
                        ErrorMessage.Add(LocalizationStrings.NetErrorAuthData);
                        Logger.Error(ErrorMessage.LastOrDefault(), true);
                        return null;
                    }

                    // A session whose IsBad is set comes back from the passport step as
                    // AuthPassportV1.BadValue, not null. The token is then still built with that
                    // value.
                    var authPassport = await GetAuthPassportBySocketAsync(authSession);
                    if (authPassport == null)
                    {
                        ErrorMessage.Add(LocalizationStrings.NetErrorPassport);
                        Logger.Error(ErrorMessage.LastOrDefault(), true);
                        return null;
                    }

                    var authToken = new AuthTokenV1
                    {
                        AuthPublicKey = auth_public_key,
                        Info = authSession,
                        AuthPassport = authPassport
                    };

                    return authToken;
                }

                // HttpClient链接方式
                Logger.Info("通过APP-HttpClient请求认证中心登录 >>>>", true);

                // HttpClient path. Requests go through CurrentAuthService, and the login mode is
                // forwarded to GetAuthInfoAsync.
                var publicKeyV2 = await GetAuthPublicKeyAsync();
                if (publicKeyV2 == null)
                {
                    Logger.Error("通过APP-HttpClient获取公钥失败", true);
                    return null;
                }

                var authInfo = await GetAuthInfoAsync(account, accountToken, loginToken.LoginMode, publicKeyV2);
                // One retry with AuthRequestType.Common, only for General, SmsVerificationCode and
                // TwoStepAuthentication. For example, a failed SmsVerificationCode login is tried
                // once more as Common, and any other mode fails at once.
                if (authInfo == null && IsTryAgainLoginMode(loginToken))
                {
                    authInfo = await GetAuthInfoAsync(account, accountToken, AuthRequestType.Common, publicKeyV2);
                }

                if (authInfo == null)
                {
                    ErrorMessage.Add(LocalizationStrings.NetErrorAuthData);
                    Logger.Error(ErrorMessage.LastOrDefault(), true);
                    return null;
                }

                // As on the socket path, a session with IsBad set yields BadValue here, which
                // passes the null check.
                var authPassportV2 = await GetAuthPassportAsync(authInfo);
                if (authPassportV2 == null)
                {
                    ErrorMessage.Add(LocalizationStrings.NetErrorPassport);
                    Logger.Error(ErrorMessage.LastOrDefault(), true);
                    return null;
                }

                var authTokenV2 = new AuthTokenV1
                {
                    AuthPublicKey = publicKeyV2,
                    Info = authInfo,
                    AuthPassport = authPassportV2
                };

                return authTokenV2;
            }
            catch (Exception)
            {
                // The exception is not logged here. Failures inside the steps have already been
                // recorded by their own catch blocks.
                return null;
            }
        }

        /// <summary>
        /// Lists the login modes that AuthB2CAsync retries as Common. A null token gives false.
        /// </summary>
        private static bool IsTryAgainLoginMode(AuthLoginTokenV1 loginToken)
        {
            if (loginToken == null)
                return false;

            return loginToken.LoginMode is AuthRequestType.General or AuthRequestType.SmsVerificationCode ||
                   loginToken.LoginMode == AuthRequestType.TwoStepAuthentication;
        }

        /// <summary>
        /// Exposes the shared list itself, not a copy, so callers can read or clear the accumulated
        /// messages.
        /// </summary>
        public static List<string> ErrorMessage => _errorMessage;

        /// <summary>
        /// 的发送获取公钥的请求
        /// </summary>
        public static async Task<AuthPublicKeyV1> GetAuthPublicKeyAsync()
        {
            try
            {
                // The function ID comes from the string table. The request carries only the app ID
                // and is carried out by CurrentAuthService.GetAuthPublicKeyAsync.
                var funcID = StringTable.GetString832();

                var response =
                    await HttpClientExtention.GetAuthResponseAsync(funcID,
                        new AuthPublicKeyResquest
                        {
                            AppId = _authAppInfo.Appid
                        },
                        CurrentAuthService.GetAuthPublicKeyAsync, null);
                // Read as a string using the response's declared encoding, unlike the session and
                // passport replies, which are decoded as GBK.
                var responseString = await response.Res.Content.ReadAsStringAsync();
                var authPublicKey = AuthPublicKeyV1.LoadFromAuthCenterResponse(responseString);
                return authPublicKey;
            }
            catch (Exception ex)
            {
                Logger.Error(LocalizationStrings.MessageBoxCaption + ex.Message + LocalizationStrings.LeftStackTrace +
                             ex.StackTrace,
                    true);
                return null;
            }
        }

        /// <summary>
        /// 获取图形验证码预处理请求
        /// </summary>
        /// <returns></returns>
        public static async Task<string> GetVerifyCodeImgPreHandle()
        {
            try
            {
                // A SortedDictionary enumerates its entries in key order, so the query string is
                // built in a fixed order no matter how the entries are listed.
                var requestMessage = new SortedDictionary<string, string>
                {
                    {"sso_response_type", 4.ToString()},
                    {EnumDictionaryKeys.captcha_appid, EnumCaptchaAppid.pc_yhb.ToString()}
                };
                var param = WeldalioHelper.MakeQueryString(requestMessage);

                // The response is disposed when the method returns, after the body has been read
                // in full.
                using var response = await HttpClient.GetAsyncWithLog(ImgPreHandleUrl + param);
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                Logger.Info(LocalizationStrings.NetErrorRequest + ex.Message, true);
                // Request failures are logged at Info level and return an empty string, so callers
                // cannot tell a failure from an empty reply.
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取验证码请求图片
        /// </summary>
        /// <returns></returns>
        public static async Task<HttpResponseMessage> GetVerifyCodeImg(string imgUID, string urlParam)
        {
            try
            {
                // Sends the caller's urlParam followed by the pic_uid query and returns the raw
                // response so the caller can read the image bytes.
                var requestMessage = new SortedDictionary<string, string>
                {
                    {EnumDictionaryKeys.pic_uid, imgUID}
                };
                var param = WeldalioHelper.MakeQueryString(requestMessage);

                var response =
                    await HttpClient.GetAsyncWithLog(
                        string.Format(ImgPlatform, urlParam, param));
                // Only a 404 is turned into null, after disposing the response. Other error
                // statuses are returned as they are, so the caller must check the status and
                // dispose the response.
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    response.Dispose();
                    return null;
                }

                return response;
            }
            catch (Exception ex)
            {
                Logger.Info(LocalizationStrings.NetErrorRequest + ex.Message, true);
                return null;
            }
        }

        /// <summary>
        /// 校验图片验证码
        /// </summary>
        /// <param name="urlParam"></param>
        /// <param name="phrase"></param>
        /// <returns></returns>
        public static async Task<string> CheckVerifyCodeImg(string urlParam, string phrase)
        {
            try
            {
                // The user's captcha answer is sent under the cvs_len key. The reply body is
                // returned as text for the caller to parse.
                var requestMessage = new SortedDictionary<string, string>
                {
                    {EnumDictionaryKeys.cvs_len, phrase}
                };
                var param = WeldalioHelper.MakeQueryString(requestMessage);
                var requestUrl = string.Format(Ticket, urlParam);

                // The formatted ticket URL already holds urlParam, so an ampersand joins the
                // second query string to it.
                using var response = await HttpClient.GetAsyncWithLog(requestUrl + EnumUrlNotation.Ampersand + param);
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                Logger.Info(LocalizationStrings.NetErrorRequest + ex.Message, true);
                return string.Empty;
            }
        }


        /// <summary>
        /// 发送短信验证请求
        /// </summary>
        /// <param name="countryCode"></param>
        /// <param name="phoneNumber"></param>
        /// <param name="public_key"></param>
        /// <param name="phrase"></param>
        /// <param name="ticket"></param>
        /// <param name="signature"></param>
        /// <returns></returns>
        public static async Task<string> SendVerifyCode(string countryCode, string phoneNumber, AuthPublicKeyV1 public_key,
            string phrase, string ticket, string signature)
        {
            // Countries or numbers that are empty, and keys marked bad, return an empty string
            // without a request. This check is outside the try, so a null public_key throws to the
            // caller instead of returning empty.
            if (string.IsNullOrEmpty(countryCode) || string.IsNullOrEmpty(phoneNumber) || public_key.IsBad)
            {
                return string.Empty;
            }

            try
            {
                // 获取 RSA 算法的公钥和私钥
                var rsaPublicKey = new RSACryptoServiceProvider();
                var rsaPublicKeyParams = rsaPublicKey.ExportParameters(false);

                // The phone number is encoded as GBK bytes, RSA-encrypted with the server's key,
                // Base64-encoded, then URL-encoded. Only that encoded form leaves the client.
                byte[] phoneNumberGbk = WeldalioHelper.GbkEncoding.GetBytes(phoneNumber);

                // 使用RSA加密包含密码的数据并Base64编码
                var phoneNumber_Rsa_Encrypt_Data =
                    WeldalioHelper.Encrypt(phoneNumberGbk, public_key.ExportRSAParameters(), false).ToBase64String();


                // 对加密后的数据使用Url编码
                var encodingPhoneNumber = WeldalioHelper.EncodeUrl(phoneNumber_Rsa_Encrypt_Data);

                // The ticket, phrase and signature come from the captcha step and go in unchanged.
                // rsa_version tells the server which key encrypted the number.
                var requestMessage = new SortedDictionary<string, string>
                {
                    {"country_code", countryCode},

                    // 使用url编码后的加密字符串
                    {"phone_number", encodingPhoneNumber ?? LocalizationStrings.EmptyString},

                    // 公钥的版本号
                    {"rsa_version", public_key.RsaVersion ?? LocalizationStrings.EmptyString},

                    {EnumDictionaryKeys.captcha_appid, EnumCaptchaAppid.pc_yhb.ToString()},

                    // 滑动验证码存在的话 状态为0表示成功或者"",一般为字符串
                    {EnumDictionaryKeys.verifier_ret, EnumVerifierRet.Success},

                    // 页面的客户端状态，目前页面都是4
                    {"state_code", 4.ToString()},

                    // 页面的票据 resultinfo.result.info
                    {"phrase", phrase},

                    // 页面的票据 resultinfo.result.ticket
                    {EnumDictionaryKeys.ticket, ticket},

                    // 页面的票据 resultinfo.result.signature
                    {EnumDictionaryKeys.signature, signature}
                };

                var param = WeldalioHelper.MakeQueryString(requestMessage);

                var byteParam = WeldalioHelper.GbkEncoding.GetBytes(param);

                // Sent as a GET with the encrypted number in the query string. The reply is
                // returned as text, and any exception gives an empty string.
                using var response = await HttpClient.GetAsyncWithLog(RequestSmsRequestUrl + "?" + param);
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                Logger.Info(LocalizationStrings.NetErrorRequest + ex.Message, true);
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取短信验证码
        /// </summary>
        /// <param name="countryCode"></param>
        /// <param name="signCode"></param>
        /// <param name="phoneNumber"></param>
        /// <param name="public_key"></param>
        /// <param name="phrase"></param>
        /// <param name="ticket"></param>
        /// <param name="signature"></param>
        /// <returns></returns>
        public static async Task<string> CheckVerifyCode(string countryCode, string signCode, string phoneNumber, AuthPublicKeyV1 public_key,
            string phrase, string ticket, string signature)
        {
            // The guard checks the SMS code, the phone number and the key's IsBad flag, but not
            // the country code. As in SendVerifyCode, a null public_key throws before the try.
            if (string.IsNullOrEmpty(signCode) || string.IsNullOrEmpty(phoneNumber) || public_key.IsBad)
            {
                return string.Empty;
            }

            try
            {
                // 获取 RSA 算法的公钥和私钥
                var rsaPublicKey = new RSACryptoServiceProvider();
                var rsaPublicKeyParams = rsaPublicKey.ExportParameters(false);

                // The phone number and the SMS code are each encrypted on their own with the same
                // public key, each giving its own Base64 and URL-encoded value.
                var phoneNumberGbk = WeldalioHelper.GbkEncoding.GetBytes(phoneNumber);
                var signCodeGbk = WeldalioHelper.GbkEncoding.GetBytes(signCode);

                // 加密数据操作
                ErrorMessage.Add(LocalizationStrings.EncryptionOperation);
                // 使用RSA加密包含密码的数据并Base64编码
                var phoneNumber_Rsa_Encrypt_Data =
                    WeldalioHelper.Encrypt(phoneNumberGbk, public_key.ExportRSAParameters(), false).ToBase64String();
                var signCode_Rsa_Encrypt_Data =
                    WeldalioHelper.Encrypt(signCodeGbk, public_key.ExportRSAParameters(), false).ToBase64String();


                // 对加密后的数据使用Url编码
                var encodingPhoneNumber = WeldalioHelper.EncodeUrl(phoneNumber_Rsa_Encrypt_Data);
                var encodingSignCode = WeldalioHelper.EncodeUrl(signCode_Rsa_Encrypt_Data);

                // Holds the same captcha fields as SendVerifyCode, plus the encrypted sms_code and
                // one extra key and value from the string table.
                var requestMessage = new SortedDictionary<string, string>
                {
                    {"country_code", countryCode},

                    // 使用url编码后的加密字符串
                    {"phone_number", encodingPhoneNumber ?? LocalizationStrings.EmptyString},

                    // 公钥的版本号
                    {"rsa_version", public_key.RsaVersion ?? LocalizationStrings.EmptyString},

                    // 短信验证码
                    {"sms_code", encodingSignCode ?? LocalizationStrings.EmptyString},

                    {EnumDictionaryKeys.captcha_appid, EnumCaptchaAppid.pc_yhb.ToString()},

                    // 滑动验证码存在的话 状态为0表示成功或者"",一般为字符串
                    {EnumDictionaryKeys.verifier_ret, EnumVerifierRet.Success},

                    {StringTable.GetString821(), StringTable.Text133()},

                    // 页面的客户端状态，目前页面都是4
                    {"state_code", 4.ToString()},

                    // 页面的票据 resultinfo.result.info
                    {"phrase", phrase},

                    // 页面的票据 resultinfo.result.ticket
                    {EnumDictionaryKeys.ticket, ticket},

                    // 页面的票据 resultinfo.result.signature
                    {EnumDictionaryKeys.signature, signature}
                };

                var param = WeldalioHelper.MakeQueryString(requestMessage);

                // The verification request is sent as a POST body of GBK bytes, not as a query
                // string. The URL's host is passed along with the full URL.
                var byteParam = WeldalioHelper.GbkEncoding.GetBytes(param);

                using var response =
                    await HttpClientExtention.PostAsync(HttpClient, new Uri(VerifySmsRequestUrl).Host, VerifySmsRequestUrl, byteParam);
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                Logger.Info(LocalizationStrings.NetErrorRequest + ex.Message, true);
                return string.Empty;
            }
        }

        /// <summary>
        ///     获取验证会话
        /// </summary>
        public static async Task<AuthSessionV1> GetAuthInfoAsync(string account, string password,
            AuthRequestType requestType,
            AuthPublicKeyV1 public_key)
        {
            // The HttpClient-path session request. The plain password and the public key
            // parameters go into an AuthInfoRequest, and the request is carried out by
            // AuthCenterService.GetAuthInfoAsync, not by a CurrentAuthService member.
            try
            {
                _currentLoginAccount = account;
                const string funcID = "GetAuthInfo";
                var result = await HttpClientExtention.GetAuthResponseAsync(funcID,
                    new AuthInfoRequest
                    {
                        AppId = _authAppInfo.Appid, Account = account, Password = password,
                        AuthCenterPort = AuthPort,
                        AuthRequestType = requestType,
                        PublicKeyInfo = new AuthPublicKeyInfo
                        {
                            Parameters = public_key.ExportRSAParameters(),
                            Version = public_key.RsaVersion,
                            IsBad = public_key.IsBad
                        }
                    },
                    AuthCenterService.GetAuthInfoAsync, null);
                var responseContent = await result.Res.Content.ReadAsByteArrayAsync();
                // The reply is decoded as GBK and the raw text is appended to ErrorMessage before
                // parsing, so the server's answer is kept even if parsing fails.
                var responseString = WeldalioHelper.GbkEncoding.GetString(responseContent);
                ErrorMessage.Add(responseString);
                var authSession = AuthSessionV1.LoadFromAuthCenterResponse(responseString);
                // The account, password and request type used are stored on the session, so later
                // steps can tell which credentials and mode produced it.
                authSession.InputPassword = password;
                authSession.InputUserName = account;
                authSession.AuthRequestType = requestType;
                return authSession;
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown while filling in the parsed session, is
                // logged with its stack trace and returns null. AuthB2CAsync may then retry with
                // Common.
                Logger.Error(LocalizationStrings.InterfaceGetAuthInfoException + ex.Message +
                             LocalizationStrings.LeftStackTrace + ex.StackTrace, true);
                return null;
            }
        }

        private static string _imei = string.Empty;

        /// <summary>
        /// Hashes the MAC address joined with a fixed string using MD5 and caches the hash in _imei
        /// for later calls.
        /// </summary>
        public static string GetImeiForAuth()
        {
            if (string.IsNullOrEmpty(_imei))
            {
                // The MAC address is read again on each call until a hash has been cached.
                var imei = Globals.GetMacAddress();
                try
                {
                    var fullString = imei + LocalizationStrings.SchemadeGroup;
                    _imei = Battlefield.Core.Helpers.GetMD5String(fullString);
                }
                catch (Exception)
                {
                    // If hashing throws, the MAC address is returned with its dashes removed plus
                    // a fixed suffix, and nothing is cached. For example, "AA-BB-CC" becomes
                    // "AABBCC" plus the suffix, and the next call tries hashing again.
                    var fullString1 = string.Join(string.Empty, imei.Split('-'));
                    return fullString1 + LocalizationStrings.AuthUserID;
                }
            }

            return _imei;
        }

        /// <summary>
        ///     获取验证通行证
        /// </summary>
        /// <returns></returns>
        public static async Task<AuthPassportV1> GetAuthPassportAsync(AuthSessionV1 auth_login_info)
        {
            // Declared outside the try so that the catch block can add whatever reply text was
            // already decoded to its error message.
            var responseString = string.Empty;
            try
            {
                // A session marked bad returns the BadValue sentinel without a request, so callers
                // get a non-null passport they must check.
                if (auth_login_info.IsBad)
                {
                    ErrorMessage.Add(LocalizationStrings.PassportContextError);
                    return AuthPassportV1.BadValue;
                }

                _currentLoginAccount = auth_login_info.Account;
                const string funcID = "GetAuthPassport";

                // The passport request sends the session IDs together with the client version,
                // Qsid.Current and the GetImeiForAuth value.
                var request = new AuthPassportRequest
                {
                    AppId = _authAppInfo.Appid,
                    QsId = Qsid.Current,
                    Version = HealthReport.GetExeVersion(),
                    Imei = GetImeiForAuth(),
                    SessionInfo = new AuthSessionInfo
                    {
                        IsBad = auth_login_info.IsBad,
                        UserID = auth_login_info.UserID,
                        SessionID = auth_login_info.SessionID,
                    }
                };
                // The down-shift hook is called with the session's account. An empty or null
                // result leaves MarketDownGrade unset.
                if (_joinDownShiftFlagFunc != null)
                {
                    var _downShift = _joinDownShiftFlagFunc(auth_login_info.Account);
                    if (!String.IsNullOrEmpty(_downShift))
                    {
                        request.MarketDownGrade = _downShift;
                    }

                    _downShift = null;
                }

                var result = await HttpClientExtention.GetAuthResponseAsync(funcID, request,
                    CurrentAuthService.GetAuthPassportAsync, null);

                var responseContent = await result.Res.Content.ReadAsByteArrayAsync();
                responseString = WeldalioHelper.GbkEncoding.GetString(responseContent);
                // The reply is decoded as GBK before parsing, matching the encoding of the session
                // reply.
                var authPassport = AuthPassportV1.LoadFromAuthCenterResponse(responseString);
                return authPassport;
            }
            catch (Exception ex)
            {
                // Failures are only appended to ErrorMessage, not logged, and return null. The
                // text includes any decoded reply.
                ErrorMessage.Add(LocalizationStrings.MessageBoxCaption + ex.Message + "\r\n" + ex.StackTrace +
                                 "\r\n响应报文:" +
                                 responseString);
                return null;
            }
        }

        /// <summary>
        /// Sends the failure record to the ELK logger on a background task and does not wait for
        /// it. The account attached is whatever _currentLoginAccount holds when the task runs.
        /// </summary>
        private static void Track(TrackInfo info)
        {
            Task.Run(async () => { await ElkLoggerService.SendLoggerToElk(info.Code, LocalizationStrings.BusinessLogin, info.Name, info.Message, new List<string>(), _currentLoginAccount); });
        }

        /// <summary>
        /// Wraps Track so that it fits the Task-returning callback AuthCenterService expects. It
        /// returns once the background task has been queued.
        /// </summary>
        private static async Task LogTrackInfoAsync(TrackInfo info)
        {
            Track(info);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Used as the callback only when an APM service existed at creation. The null-conditional
        /// call makes it do nothing if _apmService is later set to null.
        /// </summary>
        private static async Task LogLoginErrorToApm(TrackInfo info)
        {
            _apmService?.LoginErrorPostLogToApm(info, _currentLoginAccount);
            await Task.CompletedTask;
        }

        /// <summary>
        ///     认证用的新服务端
        /// </summary>
        public static AuthCenterService CurrentAuthService => _authCenterService.Value;

        /// <summary>
        /// Created on the first read of CurrentAuthService. The choice between ELK tracking and APM
        /// reporting is fixed then and does not change if Initial later passes a different
        /// apmService. _HttpClient0 is already initialized by that time because all static field
        /// initializers run before any static member is used.
        /// </summary>
        private static readonly Lazy<AuthCenterService> _authCenterService = new(() => _apmService == null
            ? new AuthCenterService(_HttpClient0, GetAppInfoForAuth(), LogTrackInfoAsync, null)
            : new AuthCenterService(_HttpClient0, GetAppInfoForAuth(), LogLoginErrorToApm, null)
        );


        /// <summary>
        /// Used for the captcha and SMS requests, kept apart from _HttpClient0, the client given to
        /// AuthCenterService.
        /// </summary>
        private static readonly HttpClient HttpClient = InitHttpClient();

        private static readonly HttpClient _HttpClient0 = InitHttpClient();

        private static readonly HttpClient _HttpClient1 = InitHttpClient();

        /// <summary>
        /// 初始化 HttpClient(Socket只是作为一层代理,最后也是HttpClient)
        /// </summary>
        private static HttpClient InitHttpClient()
        {
            // Uses the shared factory when GlobalFunctionHelper enables it and a plain HttpClient
            // otherwise. If the factory throws, the exception is logged and a plain HttpClient is
            // returned, so the static fields are never left null.
            try
            {
                if (!GlobalFunctionHelper.IsEnableHttpClientFactory)
                {
                    return new HttpClient();
                }
                else
                {
                    return HttpClientFactory.Instance.Create();
                }
            }
            catch (Exception ex)
            {
                var message = string.Format(LocalizationStrings.InitHttpClientWithFactoryException, ex.GetType(),
                    ex.Message, ex.StackTrace);
                Logger.Error(message, true);
                return new HttpClient();
            }
        }

        /// <summary>
        ///     向认证服务器的协议(使用Socket发送)
        /// </summary>
        /// <param name="remainRetries">剩余的重试次数</param>
        /// <returns>成功时返回公钥，否则为空</returns>
        public static async Task<AuthPublicKeyV1> GetAuthPublicKeyBySocketAsync(int remainRetries = 1)
        {
            // A reply that is not a success status is turned into an exception so that it takes
            // the same retry path as a network error.
            try
            {
                var response =
                    await NetworkManager.Current.GetBytesAsync(AuthCenterPublicKeyUrl, null, null);
                if (response.IsSuccessStatusCode())
                {
                    var responseString = WeldalioHelper.GbkEncoding.GetString(response.Body);
                    var authPublicKey = AuthPublicKeyV1.LoadFromAuthCenterResponse(responseString);
                    return authPublicKey;
                }
                else
                {
                    throw new Exception(LocalizationStrings.GetPublicKeyFailedException + AuthCenterPublicKeyUrl +
                                        LocalizationStrings.GetPublicKeyFailedExceptionStatusCode +
                                        response.StatusCode + LocalizationStrings.BackLineStatusDescription +
                                        response.StatusDescription);
                }
            }
            catch (Exception ex)
            {
                var isHttpsEnabled = HttpsManager.IsHttpsEnabled();
                
                // Retries only when HTTPS is enabled and retries remain, by calling itself with
                // one fewer. With the default of 1, the first failure logs that 0 remain and tries
                // again, and a second failure logs and returns null, so there are at most two
                // attempts. A value of zero or less means no retry.
                if (isHttpsEnabled && remainRetries > 0)
                {
                    Logger.Error(
                        string.Format(LocalizationStrings.GetAuthPublicKeyBySocketTryAgain, remainRetries - 1,
                            ex.Message, ex.StackTrace), true);
                    return await GetAuthPublicKeyBySocketAsync(remainRetries - 1);
                }
                else
                {
                    Logger.Error(LocalizationStrings.MessageBoxCaption + ex.Message + LocalizationStrings.LeftStackTrace + ex.StackTrace, true);
                    return null;
                }
            }
        }

        /// <summary>
        ///     获取验证会话(使用Socket发送)
        /// </summary>
        /// <param name="account"></param>
        /// <param name="password"></param>
        /// <param name="public_key"></param>
        /// <returns></returns>
        public static async Task<AuthSessionV1> GetAuthInfoBySocketAsync(string account, string password,
            AuthPublicKeyV1 public_key)
        {
            // Unlike the HttpClient path, this builds the form itself. The account and the
            // password are each GBK-encoded, RSA-encrypted with the server key, Base64-encoded and
            // URL-encoded before being placed in the query.
            try
            {
                var rsaCryptoServiceProvider = new RSACryptoServiceProvider();
                var rsaParameters = rsaCryptoServiceProvider.ExportParameters(false);

                // 将账户和密码打包成查询字符串
                var accountGbk = WeldalioHelper.GbkEncoding.GetBytes(account);
                var passwordGbk = WeldalioHelper.GbkEncoding.GetBytes(password);
                
                // 加密数据操作
                ErrorMessage.Add(LocalizationStrings.EncryptionOperation);
                // 使用RSA加密包含密码的数据并Base64编码
                var account_Rsa_Encrypt_Data =
                    WeldalioHelper.Encrypt(accountGbk, public_key.ExportRSAParameters(), false).ToBase64String();
                var password_Rsa_Encrypt_Data =
                    WeldalioHelper.Encrypt(passwordGbk, public_key.ExportRSAParameters(), false).ToBase64String();

                // 对加密后的数据使用Url编码
                var encodingAccount = WeldalioHelper.EncodeUrl(account_Rsa_Encrypt_Data);
                var encodingPassword = WeldalioHelper.EncodeUrl(password_Rsa_Encrypt_Data);

                // FuncID picks the auth center operation. The sorted dictionary fixes the field
                // order in the posted body.
                var requestMessage = new SortedDictionary<string, string>
                {
                    {EnumDictionaryKeys.FuncID, "GetAuthInfo"},

                    {EnumDictionaryKeys.account, encodingAccount ?? LocalizationStrings.EmptyString},

                    // 使用url编码后的加密字符串
                    {EnumDictionaryKeys.password, encodingPassword ?? LocalizationStrings.EmptyString},

                    // 公钥的版本号
                    {EnumDictionaryKeys.rsa_version, public_key.RsaVersion ?? LocalizationStrings.EmptyString}
                };
                // The note and the encoded query, which holds only encrypted credentials, are
                // appended to ErrorMessage before sending.
                ErrorMessage.Add(LocalizationStrings.EncryptSuccessAndZipContext);
                var requestParam = WeldalioHelper.MakeQueryString(requestMessage);
                ErrorMessage.Add(LocalizationStrings.ZipContext + requestParam);
                var content = WeldalioHelper.GbkEncoding.GetBytes(requestParam);
                var uri = new Uri(AuthCenterUrl);

                // Posted through NetworkManager with the form content type. Here the account and
                // password are encrypted into the form, whereas the HttpClient path gives the
                // plain password to AuthCenterService.
                var responseResult = await HttpClientExtention.PostAsync(NetworkManager.Current, AuthCenterUrl,
                    content, null, new Dictionary<string, string>
                    {
                        {LocalizationStrings.ContentType, LocalizationStrings.AuthFormContextType}
                    });
                // On success the GBK reply is kept in ErrorMessage and parsed, and the plain
                // account and password are stored on the session. The request type is not set on
                // this path.
                if (responseResult.IsSuccessStatusCode())
                {
                    var responseString = WeldalioHelper.GbkEncoding.GetString(responseResult.Body);
                    ErrorMessage.Add(responseString);
                    var authSession = AuthSessionV1.LoadFromAuthCenterResponse(responseString);
                    authSession.InputPassword = password;
                    authSession.InputUserName = account;
                    return authSession;
                }
                else
                {
                    // A status that is not a success is thrown so that the catch below logs it
                    // with the URL, status code and description, then returns null.
                    throw new Exception(LocalizationStrings.InterfaceGetAuthInfoException + AuthCenterUrl +
                                        LocalizationStrings.GetPublicKeyFailedExceptionStatusCode +
                                        responseResult.StatusCode + LocalizationStrings.BackLineStatusDescription +
                                        responseResult.StatusDescription);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(LocalizationStrings.InterfaceGetAuthInfoException + ex.Message +
                             LocalizationStrings.LeftStackTrace + ex.StackTrace, true);
                return null;
            }
        }

        /// <summary>
        /// Socket form of GetAuthPassportAsync. A bad session returns BadValue, other failures are
        /// appended to ErrorMessage and return null, and success returns the parsed GBK reply.
        /// </summary>
        public static async Task<AuthPassportV1> GetAuthPassportBySocketAsync(AuthSessionV1 auth_login_info)
        {
            try
            {
                if (auth_login_info.IsBad)
                {
                    ErrorMessage.Add(LocalizationStrings.PassportContextError);
                    return AuthPassportV1.BadValue;
                }

                string responseString;
                // Besides the session IDs, the form carries the product name set by Initial, the
                // GetImeiForAuth value, Qsid.Current, the client version and two fixed numeric
                // codes taken from enums.
                var requestMessage = new SortedDictionary<string, string>
                {
                    {EnumDictionaryKeys.FuncID, "GetAuthPassport"},
                    {EnumDictionaryKeys.MSDKAppId, ((int)EnumClientProductNumber.WindowsProduct).ToString()},
                    {EnumDictionaryKeys.Imei, GetImeiForAuth()},
                    {EnumDictionaryKeys.SessionId, auth_login_info.SessionID},
                    {EnumDictionaryKeys.UserID, auth_login_info.UserID},
                    {EnumDictionaryKeys.QsId, Qsid.Current},
                    {EnumDictionaryKeys.Version, HealthReport.GetExeVersion()},
                    {EnumDictionaryKeys.ImeiQsId, LocalizationStrings.EmptyString},
                    {EnumDictionaryKeys.Product, ProductName},
                    {EnumDictionaryKeys.MSDKServiceTag, ((int)EnumLogReportTag.ProduceAuthPassport).ToString()}
                };
                if (_joinDownShiftFlagFunc != null)
                {
                    var _downShift = _joinDownShiftFlagFunc(auth_login_info.Account);
                    if (!String.IsNullOrEmpty(_downShift))
                    {
                        // Written through the indexer, so a non-empty flag from the hook is added
                        // to the form. An empty one adds nothing.
                        requestMessage[EnumDictionaryKeys.DownShiftFlag] = _downShift;
                    }
                    _downShift = null;
                }
                var requestParam = WeldalioHelper.MakeQueryString(requestMessage);
                ErrorMessage.Add(LocalizationStrings.ZipContext + requestParam);
                var content = WeldalioHelper.GbkEncoding.GetBytes(requestParam);
                var uri = new Uri(AuthCenterUrl);

                var responseResult = await HttpClientExtention.PostAsync(NetworkManager.Current, AuthCenterUrl,
                    content, null, new Dictionary<string, string>
                    {
                        {LocalizationStrings.ContentType, LocalizationStrings.AuthFormContextType}
                    });
                // A status that is not a success is thrown, and the catch appends it to
                // ErrorMessage and returns null without logging it.
                if (responseResult.IsSuccessStatusCode())
                {
                    responseString = WeldalioHelper.GbkEncoding.GetString(responseResult.Body);
                    var authPassport = AuthPassportV1.LoadFromAuthCenterResponse(responseString);
                    return authPassport;
                }
                else
                {
                    throw new Exception(LocalizationStrings.PasspContextException + AuthCenterUrl +
                                        LocalizationStrings.GetPublicKeyFailedExceptionStatusCode +
                                        responseResult.StatusCode + LocalizationStrings.BackLineStatusDescription +
                                        responseResult.StatusDescription);
                }
            }
            catch (Exception ex)
            {
                ErrorMessage.Add(LocalizationStrings.MessageBoxCaption + ex.Message + LocalizationStrings.LeftStackTrace +
                                 ex.StackTrace + LocalizationStrings.BackLineResponseBody + "");
                return null;
            }
        }

        #endregion
    }
}
