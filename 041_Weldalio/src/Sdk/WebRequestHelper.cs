using System.IO;
using System.Net;
using System.Text;

namespace Weldalio.Sdk
{
    public static class WebRequestHelper
    {
        /// <summary>
        /// One static field is shared by all calls, so concurrent calls overwrite each other's
        /// request reference.
        /// </summary>
        private static HttpWebRequest _webRequest;

        public static string Get(string url)
        {
            _webRequest = (HttpWebRequest)WebRequest.Create(url);
            _webRequest.Method = "GET";
            // This overload always decodes the body as GBK; use the overload that takes an
            // Encoding for other charsets.
            using (var reader = new StreamReader(_webRequest.GetResponse().GetResponseStream(), Encoding.GetEncoding("GBK")))
            {
                return reader.ReadToEnd();
            }
        }

        public static string Get(string url, Encoding encoding)
        {
            _webRequest = (HttpWebRequest)WebRequest.Create(url);
            _webRequest.Method = "GET";
            using (var reader = new StreamReader(_webRequest.GetResponse().GetResponseStream(), encoding))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
