using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Net.Cache;
using System.Net.Configuration;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Weldalio.Sdk.Misc
{
    /// <summary>
    /// 负责发送HTTP请求
    /// </summary>
    public class http_request
    {
        /// <summary>
        /// Reads cookies from the WinINet store, which is shared with the system browser
        /// components.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("wininet.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool InternetGetCookie(string url, string name, StringBuilder data, ref int dataSize);

        private enum method { GET, POST, PATCH }
        private Dictionary<string, string> _headers = new Dictionary<string, string>();
        private Dictionary<string, string> _cookies = new Dictionary<string, string>();
        /// <summary>
        /// Static: set by get_cookie and shared by every instance.
        /// </summary>
        private static string current_cookies = "";

        private string str_user_agent = "";

        public http_request()
        {
            SetAllowUnsafeHeaderParsing20(true);
        }

        /// <summary>
        /// Uses reflection to set the private useUnsafeHeaderParsing flag in System.Net's internal
        /// settings, process-wide. Returns false if any internal member is not found, for example
        /// on a different framework build.
        /// </summary>
        public static bool SetAllowUnsafeHeaderParsing20(bool useUnsafe)
        {
            Assembly assembly = Assembly.GetAssembly(typeof(SettingsSection));
            if (assembly != null)
            {
                Type settingsSectionType = assembly.GetType("System.Net.Configuration.SettingsSectionInternal");
                if (settingsSectionType != null)
                {
                    object instance = settingsSectionType.InvokeMember("Section",
                        BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.NonPublic, null, null, new object[] { });
                    if (instance != null)
                    {
                        FieldInfo fi = settingsSectionType.GetField("useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (fi != null)
                        {
                            fi.SetValue(instance, useUnsafe);
                            return true;
                        }

                    }
                }

            }
            return false;
        }
        /// <summary>
        /// 发送GET请求
        /// </summary>
        /// <param name="url">URL</param>
        /// <returns></returns>
        public http_response get(string url)
        {
            return request(method.GET, url, null);
        }

        /// <summary>
        /// 发送POST请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postData"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public http_response post(string url, string postData, Encoding encoding = null)
        {
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }
            // A null encoding means UTF-8.
            return post(url, encoding.GetBytes(postData));
        }

        /// <summary>
        /// 发送PATCH请求
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public http_response patch(string url)
        {
            return request(method.PATCH, url, null);
        }

        public http_response post(string url, Dictionary<string, string> postData, Encoding encoding = null)
        {
            var sb_datas = new StringBuilder();
            foreach (var kvp in postData)
            {
                // Pairs are joined as key=value; with ";" as the separator, not "&", even though
                // the request is sent as form-urlencoded. Keys and values are not escaped.
                sb_datas.Append(kvp.Key).Append("=").Append(kvp.Value).Append(";");
            }
            return post(url, sb_datas.ToString(), encoding);
        }

        public http_response post(string url, byte[] postData)
        {
            return request(method.POST, url, postData);
        }

        /// <summary>
        /// 发送数据请求
        /// </summary>
        /// <param name="method"></param>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private http_response request(method method, string url, byte[] data)
        {
            try
            {

                // A URL with no scheme is sent as plain http.
                if (url.StartsWith("http://") == false && url.StartsWith("https://") == false)
                {
                    url = "http://" + url;
                }
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.ContentType = "application/x-www-form-urlencoded";
                var noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;
                // 设置UserAgent
                if (!string.IsNullOrEmpty(str_user_agent))
                {
                    request.UserAgent = str_user_agent;
                }

                request.Method = method.ToString();
                // Timeout 缺省值10S
                request.Timeout = 10000;

                // Cookies are copied into _headers["Cookie"] before headers are applied, so a
                // Cookie set with set_header is overwritten whenever any cookie exists. The value
                // stays in _headers for later requests.
                if (_cookies.Count > 0)
                {
                    StringBuilder sb_cookie = new StringBuilder();
                    foreach (KeyValuePair<string, string> cookieLine in _cookies)
                    {
                        sb_cookie.Append(cookieLine.Key).Append("=").Append(cookieLine.Value).Append("; ");
                    }
                    _headers["Cookie"] = sb_cookie.ToString();
                }

                foreach (KeyValuePair<string, string> item in _headers)
                {
                    request.Headers[item.Key] = item.Value;
                }


                // POST with no body sends Content-Length 0. A body on GET or PATCH is ignored.
                if (method == method.POST)
                {
                    if (data != null)
                    {
                        using (var reqStream = request.GetRequestStream()
)
                        {
                            reqStream.Write(data, 0, data.Length);
                        }
                    }
                    else
                    {
                        request.ContentLength = 0;
                    }
                }

                HttpWebResponse response = null;

                try
                {
                    response = request.GetResponse() as HttpWebResponse;
                }
                catch (WebException we)
                {
                    // response is always null inside this catch, so any WebException, including
                    // HTTP error statuses, simply returns null.
                    if (we.Status == WebExceptionStatus.Timeout && response != null)
                    {
                        response.Close();
                        response = null;
                    }
                    return null;
                }

                Stream stream;
                if (response.ContentEncoding != null &&
                    response.ContentEncoding.Equals("gzip", StringComparison.InvariantCultureIgnoreCase))
                {
                    stream = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);
                }
                else
                {
                    stream = response.GetResponseStream();
                }

                BinaryReader rs = new BinaryReader(stream);
                byte[] responseBytes = new byte[0];
                byte[] buffer;
                // Reads in 4096-byte blocks and stops at the first short block, growing the array
                // each time. A stream that returns a short read mid-body would be cut off there.
                do
                {
                    buffer = rs.ReadBytes(4096);
                    if (buffer == null || buffer.Length == 0) break;
                    int bytesSize = responseBytes.Length;
                    Array.Resize(ref responseBytes, bytesSize + buffer.Length);
                    buffer.CopyTo(responseBytes, bytesSize);
                }
                while (buffer.Length >= 4096);

                rs.Close();
                stream.Close();

                // Cookies learned from the response are stored on this instance and sent with
                // every later request it makes.
                if (response.Cookies != null)
                {
                    for (int i = 0; i < response.Cookies.Count; i++)
                    {
                        _cookies[response.Cookies[i].Name] = response.Cookies[i].Value;
                    }
                }

                string setCookie = response.Headers["Set-Cookie"];
                if (setCookie != null)
                {
                    // The raw Set-Cookie header is split on commas, so a comma inside an Expires
                    // date splits one cookie in two. A fragment is kept only when it has "=" after
                    // its first character.
                    string[] cookieArr = setCookie.Split(new char[] { ',' });
                    foreach (string cookieLine in cookieArr)
                    {
                        string[] cookies = cookieLine.Split(new char[] { ';' });
                        if (cookies.Length == 0)
                        {
                            continue;
                        }
                        int pos = cookies[0].IndexOf("=");
                        if (pos > 0)
                        {
                            _cookies[cookies[0].Substring(0, pos)] = cookies[0].Substring(pos + 1);
                        }
                    }
                }

                return new http_response(response, responseBytes);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 设置COOKIE信息
        /// </summary>
        /// <param name="name">键</param>
        /// <param name="value">值</param>
        /// <returns></returns>
        public http_request set_cookie(string name, string value)
        {
            _cookies[name] = value;
            return this;
        }
        /// <summary>
        /// 设置COOKIE
        /// </summary>
        /// <param name="cookies"></param>
        /// <returns></returns>
        public http_request set_cookie(string cookies)
        {
            // Parses "a=1; b=2". Only the text between the first and second "=" is kept as the
            // value, so a value that contains "=" is cut short.
            string[] cookieArr = cookies.Split(new char[] { ';' });
            foreach (string cookieLine in cookieArr)
            {
                string[] cookieInfo = cookieLine.Split(new char[] { '=' });
                if (cookieInfo.Length < 2)
                {
                    continue;
                }
                set_cookie(cookieInfo[0].Trim(), cookieInfo[1].Trim());
            }
            return this;
        }

        public static string get_cookie()
        {
            // A 2048-character buffer. If the cookie data is longer, the call fails and the cached
            // cookie string is cleared.
            var data = new StringBuilder(new string(' ', 2048));
            int dataLen = data.Length;
            if (InternetGetCookie("http://www.market-portal.example/", null, data, ref dataLen))
            {
                return current_cookies = data.ToString();
            }
            else
            {
                current_cookies = "";
                return "";
            }
        }

        public static string get_current_cookie()
        {
            return current_cookies;
        }

        public http_request set_user_agent(string value)
        {
            str_user_agent = value;
            return this;
        }
        /// <summary>
        /// 设置请求头
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public http_request set_header(string name, string value)
        {
            _headers[name] = value;
            return this;
        }
        /// <summary>
        /// 获取COOKIE信息
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string get_cookie(string name)
        {
            if (_cookies.ContainsKey(name) == false)
            {
                return "";
            }
            return _cookies[name];
        }
        /// <summary>
        /// 获取所有COOKIE信息
        /// </summary>
        /// <returns></returns>
        public string get_cookie_string()
        {
            if (_cookies.Count == 0)
            {
                return "";
            }
            var result = new StringBuilder();
            foreach (var kvp in _cookies)
            {
                result.Append(kvp.Key).Append("=").Append(kvp.Value).Append("; ");
            }
            return result.ToString();
        }
        /// <summary>
        /// 删除COOKIE
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public http_request remove_cookie(string name)
        {
            _cookies.Remove(name);
            return this;
        }
    }
}
