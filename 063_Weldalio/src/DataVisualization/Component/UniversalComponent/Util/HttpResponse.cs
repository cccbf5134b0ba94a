/*
 * Wraps a finished HTTP reply as status, headers and the already-read body bytes, and decodes the
 * body to text on request. Request builds it from an HttpWebResponse, while the byte-only
 * constructor carries just the body. Disposing it disposes the wrapped web response, if there is
 * one.
 */
using System;
using System.Net;
using System.Text;

namespace Weldalio.DataVisualization.Component.UniversalComponent.Util
{
    public class HttpResponse : IDisposable
    {
        // Status Code
        public System.Net.HttpStatusCode StatusCode { get; private set; }

        // 如果含有错误信息，是错误信息的描述，否则一般为OK, Fail
        public String StatusDescription { get; private set; }

        // 得到的返回值编码格式
        public System.Text.Encoding ContentEncoding { get; private set; }

        private System.Net.WebHeaderCollection _headers;
        private byte[] _responseData;
        public HttpWebResponse httpWebResponse { get; private set; }

        public HttpResponse(HttpWebResponse response, byte[] responseData)
        {
            this.StatusCode = response.StatusCode;
            this.StatusDescription = response.StatusDescription;
            // Always UTF-8 here; the encoding the server declares is not read.
            this.ContentEncoding = Encoding.UTF8;
            this._headers = response.Headers;
            this._responseData = responseData;
            httpWebResponse = response;
        }

        public byte[] GetData()
        {
            return this._responseData;
        }

        public string GetString(Encoding encoding = null)
        {
            // A null body decodes to an empty string rather than throwing.
            if (this._responseData == null)
                return "";
            if (encoding == null)
            {
                encoding = ContentEncoding;
            }
            return encoding.GetString(this._responseData);
        }

        public String GetHeader(String name)
        {
            // Needs the instance built from an HttpWebResponse; the byte-only constructor leaves
            // _headers null.
            return this._headers.Get(name);
        }

        /// <summary>
        /// 构造网络返回类
        /// </summary>
        public HttpResponse(byte[] responseData)
        {
            this.ContentEncoding = Encoding.UTF8;
            this._responseData = responseData;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (httpWebResponse != null)
                {
                    httpWebResponse.Dispose();
                }
            }
        }
    }
}
