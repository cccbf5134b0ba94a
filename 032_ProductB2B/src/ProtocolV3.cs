/*
 * Base class for the watch-list protocol clients. A call first runs HasLatestTokenAsync, which
 * logs in with the RSA-encrypted account from the static UserInfo and stores Token and
 * GroupsVersion. Later requests take their headers from GetAppIdAndTokenDictionary and are signed
 * and sent by PostRequestAsync. IsRespondAllRight decides success by the flag field of the
 * returned JSON. UserInfo is static and shared by every subclass, while Token and GroupsVersion
 * belong to each instance.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Product.B2B
{
    internal abstract class ProtocolV3
    {
        /// <summary>
        /// Account type sent with the login request.
        /// </summary>
        private const string FundAccountType = "2";
        /// <summary>
        /// Must be set before the first login, because GetEncryptAccount reads it.
        /// </summary>
        public static WatchListUserInfo UserInfo { get; set; }

        /// <summary>
        /// Group version returned with the last login, kept as text.
        /// </summary>
        protected string GroupsVersion { get; set; }
        public const int CORRECT_FLAG = 0;

        /// <summary>
        /// Builds a new dictionary on each call, so it picks up the current Token; before any login
        /// the token is empty.
        /// </summary>
        protected Dictionary<string, string> GetAppIdAndTokenDictionary()
        {
            return new Dictionary<string, string>() {
                { "appId", ProtocolV3Constants.Appid },
                { "token", Token}
            };
        }

        /// <summary>
        /// Logs in on every call instead of reusing a stored token. The login headers carry only
        /// the appId, because no token is held yet.
        /// </summary>
        protected async Task<bool> HasLatestTokenAsync()
        {
            var queryParams = new SortedDictionary<string, string>()
                {
                    { "account", GetEncryptAccount() },
                    { "type", FundAccountType }
                };

            var headers = new Dictionary<string, string>()
                {
                    { "appId", ProtocolV3Constants.Appid }
                };

            var json = await PostRequestAsync(ProtocolV3Urls.Login, headers, queryParams);

            if (!IsRespondAllRight(json))
            {
                LogError("HasLatestTokenAsync 失败获取 用户Token");
                return false;
            }

            //获取Token
            try
            {
                using JsonDocument jsonDocument = JsonDocument.Parse(json);

                // Both values come from data in the login reply; a missing key ends this block and
                // is logged, and values already read are kept.
                Token = jsonDocument.RootElement.GetProperty("data").GetProperty("token").ToString();

                GroupsVersion = jsonDocument.RootElement.GetProperty("data").GetProperty("version").ToString();
            }
            catch (Exception e)
            {
                ProtocolV3Helper.LogError($"{nameof(HasLatestTokenAsync)} Token解析json失败, Exception{e}");
            }

            LogInfo("HasLatestTokenAsync 使用用户Token");
            return true;
        }

        /// <summary>
        /// Form pairs take priority over queryParams. Both are signed and encoded in place by
        /// ProtocolV3Helper, so the caller's dictionary is changed. If neither is given, the method
        /// throws InvalidOperationException.
        /// </summary>
        protected async Task<string> PostRequestAsync(string url, Dictionary<string, string> headers, 
            SortedDictionary<string, string> queryParams = null, SortedDictionary<string, string> bodyFromPairs =null,
            bool isZip = false, string bodyJson = "", int timeOutMilliseconds = 5000)
        {
            if (bodyFromPairs != null)
            {
                ProtocolV3Helper.AddSignAndUrlEncodeRsaParameters(bodyFromPairs);
                return await HttpUtilities.HttpPostBodyFormAsync(url, headers, bodyFromPairs, timeOutMilliseconds, isZip);
            }
            else if (queryParams != null)
            {
                ProtocolV3Helper.AddSignAndUrlEncodeRsaParameters(queryParams);
                return await HttpUtilities.HttpPostBodyJsonAsync(url, headers, queryParams, timeOutMilliseconds, bodyJson, isZip);
            }
            else
            {
                throw new InvalidOperationException("未对新请求方式进行适配");
            }
        }

        /// <summary>
        /// True only when the text parses as JSON and flag reads "0". Blank text, bad JSON, a
        /// missing flag or any other value give false; for example, flag 1 is logged together with
        /// msg.
        /// </summary>
        protected bool IsRespondAllRight(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return false;

            try
            {
                using var jsonDocument = JsonDocument.Parse(json);

                if (jsonDocument == null)
                    return false;

                // ToString compares text, so both the number 0 and the string "0" pass.
                if (jsonDocument.RootElement.GetProperty("flag").ToString() != "0")
                {
                    ProtocolV3Helper.LogError($"{nameof(HasLatestTokenAsync)} Failed, Message:{jsonDocument.RootElement.GetProperty("msg")}");
                    return false;
                }
            }
            catch (Exception e)
            {
                ProtocolV3Helper.LogError($"{nameof(IsRespondAllRight)}, expection:{e}");
                return false;
            }

            return true;
        }

        private string GetEncryptAccount()
        {
            return ProtocolV3Helper.RSAEncrypt(UserInfo.Accout);
        }

        /// <summary>
        /// Set only by HasLatestTokenAsync.
        /// </summary>
        protected string Token { get; private set; } = string.Empty;

        private void LogInfo(string logTxt)
        {
            Logger.Info("[自选股-网络传输层]:" + logTxt, true);
        }

        private void LogError(string logTxt)
        {
            Logger.Error("[自选股-网络传输层]:" + logTxt, true);
        }
    }
}
