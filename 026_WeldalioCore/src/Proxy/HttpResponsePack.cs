using System;
using System.Net;

namespace Weldalio.Core.Proxy
{
    /// <summary>
    /// An HTTP answer as the auth and DNS requests read it. StatusCode holds the code as the
    /// status line gives it ("200") or as HttpClient names it ("OK").
    /// </summary>
    public class HttpResponsePack
    {
        /// <summary>
        /// A fresh answer with no status: the callers fill it or return it as the failure.
        /// </summary>
        public static HttpResponsePack Bad => new HttpResponsePack { StatusCode = string.Empty, Body = new byte[0] };

        public string Version { get; set; }
        public string StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public byte[] Body { get; set; }

        public bool IsSuccessStatusCode()
        {
            return Enum.TryParse(StatusCode, true, out HttpStatusCode code) && (int)code >= 200 && (int)code <= 299;
        }
    }
}
