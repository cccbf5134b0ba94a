/*
 * Binds or unbinds a phone number on the watch-list account service, sends the SMS code, fetches
 * the captcha image and reads the current binding. Every account call first logs in again through
 * HasLatestTokenAsync, so the headers from GetAppIdAndTokenDictionary carry the token just
 * returned. The captcha image and the SMS request share state: GetGraphCodeImageStreamAsync stores
 * the cookies that come with the image in GraphyCookies, and InvokeSmsCodeSendAsync sends them
 * back. The image must therefore be fetched before the SMS code is requested. Failures come back
 * as a CommonRespond with IsSucceed false, or as null, not as exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Product.B2B
{
    internal class AccountBindPhoneV3 : ProtocolV3, IBindPhone
    {
        /// <summary>
        /// Cookies received with the last captcha image; null until GetGraphCodeImageStreamAsync
        /// has succeeded once.
        /// </summary>
        private CookieCollection GraphyCookies { get; set; }

        public async Task<CommonRespond> BindPhoneAsync(string phone, string verifyCode)
        {
            return await PostBindOrUnBindAsync(phone, verifyCode, ProtocolV3Urls.BindPhone);
        }

        public async Task<CommonRespond> UnBindPhoneAsync(string phone, string verifyCode)
        {
            return await PostBindOrUnBindAsync(phone, verifyCode, ProtocolV3Urls.UnBind);
        }

        /// <summary>
        /// Shared body of bind and unbind; the url picks both the endpoint and the success message
        /// that is returned.
        /// </summary>
        private async Task<CommonRespond> PostBindOrUnBindAsync(string phone, string verifyCode, string url)
        {
            // Starts as a failure, so every early return reports failure with this default
            // message.
            var result = new CommonRespond() { IsSucceed = false, Message = "失败, 请重试" };

            if (!await HasLatestTokenAsync())
                return result;

            // Read after the login, so the token header holds the value the server just returned.
            var headers = GetAppIdAndTokenDictionary();
            // Only the phone is RSA-encrypted; PostRequestAsync adds the signature and encodes
            // these entries before posting.
            var queryParams = new SortedDictionary<string, string>()
            {
                { "phone", ProtocolV3Helper.RSAEncrypt(phone) },
                { "verifyCode", verifyCode }
            };
            var json = await PostRequestAsync(url, headers, queryParams);

            if (!IsRespondAllRight(json))
            {
                try
                {
                    // On failure the server's msg replaces the default message; if the body is not
                    // JSON or has no msg, the default stays and the error is logged.
                    result.Message = JsonDocument.Parse(json).RootElement.GetProperty("msg").ToString();
                }
                catch
                {
                    Logger.Error("PostBindOrUnBindAsync,解析失败", true);
                    //not handled
                }
                return result;
            }

            result.IsSucceed = true;
            // Compared against a freshly built BindPhone url; any other url counts as unbind.
            result.Message = url == ProtocolV3Urls.BindPhone ? "绑定成功" : "解绑成功";
            return result;
        }

        /// <summary>
        /// Posts a GBK-encoded form with the captcha cookies and a five-second timeout.
        /// </summary>
        public async Task<CommonRespond> InvokeSmsCodeSendAsync(string phone, string graphyCode, string type)
        {
            var ret = new CommonRespond() { IsSucceed = false, Message = "短信发送失败" };

            if (!await HasLatestTokenAsync())
                return ret;

            var headers = GetAppIdAndTokenDictionary();
            var queryParams = new SortedDictionary<string, string>()
            {
                { "phone", ProtocolV3Helper.RSAEncrypt(phone) },
                { "graphyCode", graphyCode },
                { "type", type }
            };
            // Signed and encoded in place here, because this method posts directly instead of
            // going through PostRequestAsync.
            ProtocolV3Helper.AddSignAndUrlEncodeRsaParameters(queryParams);

            try
            {
                using (var handler = new HttpClientHandler() { UseCookies = true })
                {
                    // If no image was fetched, GraphyCookies is null, Add throws, and the outer
                    // catch returns the failure result.
                    handler.CookieContainer.Add(GraphyCookies);

                    using (var httpClient = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(5) })
                    {
                        foreach (var pair in headers)
                            httpClient.DefaultRequestHeaders.Add(pair.Key, pair.Value);

                        string body = Utility.Instance.MakeQueryString(queryParams);
                        var httpContent = new ByteArrayContent(WeldalioHelper.GbkEncoding.GetBytes(body));
                        httpContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");

                        var response = await httpClient.PostAsync(ProtocolV3Urls.SmsCode, httpContent);
                        var result = await response.Content.ReadAsStringAsync();

                        try
                        {
                            // The server msg replaces the default even on success, so a successful
                            // result carries the server's text.
                            ret.Message = JsonDocument.Parse(result).RootElement.GetProperty("msg").ToString();
                        }
                        catch
                        {
                            //not handled
                        }

                        if (!IsRespondAllRight(result))
                            return ret;

                        ret.IsSucceed = true;
                        return ret;
                    }
                }
            }
            catch
            {
                //not handled
            }

            return ret;
        }

        /// <summary>
        /// Returns the image body as a stream, or null on any exception.
        /// </summary>
        public async Task<Stream> GetGraphCodeImageStreamAsync()
        {
            try
            {
                using (var handler = new HttpClientHandler())
                using (var httpClient = new HttpClient(handler))
                {  
                    //此处要求Cookie跟Bitmap的源Url一致
                    var response = await httpClient.GetAsync(ProtocolV3Urls.GraphCode);
                    // Cookies are read for the captcha url itself, so they match the domain and
                    // path the server set along with the image.
                    GraphyCookies = handler.CookieContainer.GetCookies(new Uri(ProtocolV3Urls.GraphCode));
                    return await response.Content.ReadAsStreamAsync();
                }
            }
            catch { }
            return null;
        }

        public async Task<BindedInfo> IsBindedAsync()
        {
            if (!await HasLatestTokenAsync())
                return null;

            var headers = GetAppIdAndTokenDictionary();
            // An empty dictionary is still non-null, so PostRequestAsync takes the signed JSON
            // branch and does not throw.
            var queryParams = new SortedDictionary<string, string>() { };

            var json = await PostRequestAsync(ProtocolV3Urls.GetBindInfo, headers, queryParams);
            var result = new BindedInfo();

            try
            {
                var doc = JsonDocument.Parse(json);
                // JsonElement.ToString gives "True" for a JSON true, and the case-insensitive
                // compare also accepts the string "true"; any other value, such as false or "1",
                // means not bound.
                result.IsBinded = doc.RootElement.GetProperty("data").GetProperty("bind").ToString()
                    .Equals(bool.TrueString, StringComparison.CurrentCultureIgnoreCase);
                // The phone is read only when bound; missing data or keys lead to null from the
                // catch below.
                if (result.IsBinded)
                    result.Phone = doc.RootElement.GetProperty("data").GetProperty("phone").ToString();
            }
            catch
            {
                return null;
            }
            return result;
        }
    }
}
