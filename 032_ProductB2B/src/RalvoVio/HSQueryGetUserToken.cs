/*
 * Performs a blocking login against a remote gateway to obtain an access token.
 * GetLoginTokenString drives the flow: GetPublicKey fetches a key from the gateway's common/init
 * endpoint, and GetEncryptionLoginInfo encrypts the account and password with it. PostJsonAsync
 * then posts the result with device headers to trade/user/login. The gateway base address and app
 * id are resolved lazily from the "FinancialMarket" server info and shared as static state across
 * all instances. Every HTTP response passes through AnalysisResponseMessage, and failures are
 * reported as HSQueryDataException.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Product.B2B;
using static Weldalio.Sdk.NewProtocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Product.B2B.VirtualTest;

namespace Product.B2B.RalvoVio
{
    public class HSQueryGetUserToken
    {
        private static string appid;

        private static string httpServerAddress;

        public static string AppId {
            get
            {
                // Only an empty cache triggers lookup; the placeholder default is stored first, so
                // if server info yields no AppId on first access the placeholder is kept for the
                // life of the process.
                if (string.IsNullOrEmpty(appid))
                {
                    appid = "YOUR_APP_ID";
                    JToken serverInfo = Utility.Instance.ParseServerInfo(CurrentToken.AuthPassport, "FinancialMarket");
                    if (serverInfo != null && serverInfo.HasValues)
                    {
                        string appidTmp = serverInfo["AppId"]?.ToString();
                        if (!string.IsNullOrWhiteSpace(appidTmp))
                        {
                            appid = appidTmp;
                        }
                    }
                }
                return appid;
            }
        }

        public static string HTTPServerAddress
        {
            get
            {
                if (string.IsNullOrEmpty(httpServerAddress))
                {
                    // Paths are appended directly to this base, so a LoginURL from server info
                    // must end with a slash; for example a base ending in "gw/" yields
                    // "gw/common/init".
                    httpServerAddress = "https://mall-test.example:7997/mall-gw/";
                    JToken serverInfo = Utility.Instance.ParseServerInfo(CurrentToken.AuthPassport, "FinancialMarket");
                    if (serverInfo != null && serverInfo.HasValues)
                    {
                        string hostTmp = serverInfo["LoginURL"]?.ToString();
                        if (!string.IsNullOrWhiteSpace(hostTmp))
                        {
                            httpServerAddress = hostTmp;
                        }
                    }
                }
                return httpServerAddress;
            }
            
        }

        /// <summary>  
        /// 获取登录公钥地址  
        /// </summary> 
        private static string HttpGetPubKeyUrl
        {
            get
            {
                return string.Format("{0}common/init",HTTPServerAddress);
            }
        }

        private static string HttpPostTokenUrl
        {
            get
            {
                return string.Format("{0}trade/user/login", HTTPServerAddress);
            }
        }

        /// <summary>  
        /// 获取公钥  
        /// </summary>  
        /// <returns>公钥</returns>  
        /// <exception cref="HSQueryDataException">定义异常无请求结果时返回null</exception>  
        public string GetPublicKey()
        {
            try
            {
                using (var httpClient = new HttpClient() { Timeout = TimeSpan.FromMilliseconds(5000)})
                {
                    // app_id is appended without URL encoding, so the app id must contain only
                    // URL-safe characters.
                    string url = string.Format("{0}?app_id={1}", HttpGetPubKeyUrl, AppId);

                    // Blocking on Result wraps any task fault, including a timeout after 5
                    // seconds, in AggregateException, which the handler below reports as a
                    // timeout.
                    var result = httpClient.GetAsync(url).Result;

                    // A non-success status makes this throw HSQueryDataException, which neither
                    // catch block here handles, so it reaches the caller unchanged.
                    var responseString = this.AnalysisResponseMessage(result);

                    if (!string.IsNullOrEmpty(responseString))
                    {
                        // The response is read for its "pub_key" field; a success flag with a
                        // blank value is treated as a failure below.
                        HSQueryResponseData rspdata = new HSQueryResponseData(responseString, "pub_key");
                        if (rspdata.isSuccess && !string.IsNullOrWhiteSpace(rspdata.data))
                        {
                            // The bare key text is wrapped in PEM header and footer lines, the
                            // form later passed to EncryptPEM.
                            return string.Format("-----BEGIN PUBLIC KEY-----\n{0}\n-----END PUBLIC KEY-----", rspdata.data);
                        }
                        else if (!rspdata.isSuccess)
                        {
                            throw new HSQueryDataException(string.Format("{0} {1}", "GetPublicKey", rspdata.msg));
                        }
                        else
                        {
                            throw new HSQueryDataException(string.Format("{0} 公钥获取异常", "GetPublicKey"));
                        }
                    }
                }
            }
            catch (HttpRequestException httpRequestException)
            {
                throw new HSQueryDataException(string.Format("{0} 请求异常", "GetPublicKey"), httpRequestException);
            }
            catch (AggregateException aggregateException)
            {
                throw new HSQueryDataException(string.Format("{0} 获取公钥超时", "GetPublicKey"), aggregateException);
            }
            // Reached only when the response body is empty; GetLoginTokenString then returns null
            // without sending a login request.
            return null;
        }

        /// <summary>  
        /// 使用公钥加密登录信息  
        /// </summary>  
        /// <returns>Base64加密后的登录信息</returns>  
        /// <param name="pubkey">公钥</param>  
        /// <param name="account">登录账户</param>  
        /// <param name="password">登录密码</param> 
        /// <exception cref="HSQueryDataException">定义异常加密失败时返回null</exception>  
        public string GetEncryptionLoginInfo(string pubkey, string account, string password)
        {
            try
            {
                // SortedDictionary orders the keys, so the JSON always lists lg_account before
                // lg_tradepwd.
                SortedDictionary<string, string> loginInfo = new SortedDictionary<string, string>()
                {
                    {"lg_account",account},
                    {"lg_tradepwd",password}
                };

                var jsonData = JsonConvert.SerializeObject(loginInfo);
                // ASCII encoding replaces any character outside the ASCII range with '?' before
                // encryption, and the encrypted bytes are returned as Base64.
                return Convert.ToBase64String(Utility.Instance.EncryptPEM(System.Text.Encoding.ASCII.GetBytes(jsonData), pubkey, false));
            }
            catch (Exception encryptException)
            {
                // Every failure, including a malformed key, is rethrown as HSQueryDataException
                // with the original kept in its exception field.
                throw new HSQueryDataException(string.Format("{0} 使用公钥加密失败", "GetEncryptionLoginInfo"), encryptException);
            }
        }

        /// <summary>
        /// Builds a new header set on each call; macaddr and uuid both carry the same MAC address
        /// value, and mobile is sent empty.
        /// </summary>
        public static Dictionary<string, string> GetRequestHead()
        {
            Dictionary<string, string> headers = new Dictionary<string, string>()
                {
                    {"mobile",""},
                    {"useragent","Mozilla/3.0"},
                    {"macaddr",Utility.Instance.GetMacAddress("-")},
                    {"uuid",Utility.Instance.GetMacAddress("-")},
                    {"appversion",Helpers.GetExeVersion()},
                    {"appname","THSPC"}
                };
            return headers;
        }

        /// <summary>  
        /// 获取登录Token  
        /// </summary>  
        /// <param name="account">账户</param>  
        /// <param name="password">密码</param>
        /// <returns>登录Token</returns>  
        /// <exception cref="HSQueryDataException">定义异常请求失败时返回null</exception>  
        public string GetLoginTokenString(string account, string password)
        {
            var pub_key = string.Empty;
            pub_key = this.GetPublicKey();
            if (string.IsNullOrEmpty(pub_key))
            {
                return null;
            }

            //加密请求信息
            var encryptResult = this.GetEncryptionLoginInfo(pub_key, account, password);
            //构造Http头信息
            var headers = GetRequestHead();
            //构造登录请求信息，其中login_info是account和password通过公钥加密后的结果             
            SortedDictionary<string, string> RequestBody = new SortedDictionary<string, string>()
            {
                {"appid", AppId},
                {"login_info",encryptResult}
            };

            // With sorted keys the body serializes as {"appid":...,"login_info":...} and is then
            // encoded as GBK bytes for PostJsonAsync.
            var jsonData = JsonConvert.SerializeObject(RequestBody);
            var requestBodybyte = WeldalioHelper.GbkEncoding.GetBytes(jsonData);
            // need_cookie is true here, which only adds a User-Agent request header in
            // PostJsonAsync.
            var responseString = this.PostJsonAsync(HttpPostTokenUrl, requestBodybyte, headers, true);

            if (!string.IsNullOrEmpty(responseString))
            {
                HSQueryResponseData rspdata = new HSQueryResponseData(responseString, "access_token");
                // On success the access_token value is returned as parsed and is not checked for
                // blank, unlike the public key.
                if (rspdata.isSuccess)
                {
                    return rspdata.data;
                }
                else
                {
                    throw new HSQueryDataException(string.Format("{0} {1}", "GetLoginTokenString", rspdata.msg));
                }
            }

            // Null here means the login response body was empty.
            return null;
        }

        /// <summary>  
        /// 请求获取token,异步  
        /// </summary>  
        /// <param name="requestUri">请求token的地址uri</param>  
        /// <param name="requestBody">登录信息json字符串</param>  
        /// <param name="headers">Http的头部信息</param>  
        /// <returns>json字符串</returns>  
        /// <exception cref="HttpRequestException">定义异常请求失败时返回null</exception>  
        public string PostJsonAsync(string requestUri, byte[] requestBody, Dictionary<string, string> headers, bool need_cookie = false)
        {
            // Copying into a case-insensitive dictionary leaves the caller's dictionary untouched,
            // but keys that differ only in case throw ArgumentException here, outside the try
            // block.
            headers = new Dictionary<string, string>(headers, StringComparer.InvariantCultureIgnoreCase);

            //构造httpcontent
            var httpContent = new StringContent(Encoding.Default.GetString(requestBody));
            //httpcontent加载Headers
            foreach (var item in headers)
            {
                // Headers go on the content, not the request, and a header name that content
                // headers reject throws here, outside the try block.
                httpContent.Headers.Add(item.Key, item.Value);
            }

            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            try
            {
                using (var httpClient = new HttpClient() { Timeout = TimeSpan.FromMilliseconds(5000) })
                {
                    if (need_cookie)
                    {
                        httpClient.DefaultRequestHeaders.Add("User-Agent", "Cookie Session");
                    }
                    var result = httpClient.PostAsync(requestUri, httpContent).Result;
                    return this.AnalysisResponseMessage(result);
                }
            }
            catch (HttpRequestException httpRequestException)
            {
                throw new HSQueryDataException(string.Format("{0} 请求异常", "PostJsonAsync"), httpRequestException);
            }
            catch (AggregateException aggregateException)
            {
                throw new HSQueryDataException(string.Format("{0} 获取token超时", "PostJsonAsync"), aggregateException);
            }
        }

        /// <summary>  
        /// 解析请求任务数据  
        /// </summary>  
        /// <param name="response">http请求结果</param>  
        /// <returns>json字符串</returns>  
        /// <exception cref="HSQueryDataException">定义异常请求失败时返回null</exception>  
        private string AnalysisResponseMessage(HttpResponseMessage response)
        {
            try
            {
                // A non-success status throws here. The response is disposed in either case.
                response.EnsureSuccessStatusCode();
                // Content is read before the finally block disposes the response; a read failure
                // arrives as AggregateException and is not caught here.
                var responseData = response.Content.ReadAsStringAsync().Result;
                return responseData;
            }
            catch (HttpRequestException ex)
            {
                throw new HSQueryDataException(string.Format("{0} 请求异常", "AnalysisResponseMessage"), ex);
            }
            finally
            {
                response.Dispose();
            }
        }
    }

    /// <summary>
    /// Wraps every failure of the login flow; the inner exception is kept in the public exception
    /// field rather than passed to the base, so InnerException stays null.
    /// </summary>
    public class HSQueryDataException : Exception
    {
        public Exception exception;
        public HSQueryDataException(string message, Exception e = null) : base(message)
        {
            this.exception = e;
        }
    }
}
