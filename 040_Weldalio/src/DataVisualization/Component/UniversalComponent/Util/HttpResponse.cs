/*
 * Holds the result of one HTTP call: the fully read body bytes together with the status, headers
 * and HttpWebResponse they came from. Text decoding defaults to UTF-8, and disposing the object
 * disposes the wrapped response.
 */
using System;
using System.Net;
using System.Text;

namespace Weldalio.DataVisualization.Component.UniversalComponent.Util
{
    public class HttpResponse : IDisposable
    {
        /// <summary>
        /// 获取响应状态代码
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; }

        /// <summary>
        /// 获取响应状态描述
        /// </summary>
        public string StatusDescription { get; private set; }

        /// <summary>
        /// 获取响应内容编码
        /// </summary>
        public Encoding ContentEncoding { get; private set; }

        /// <summary>
        /// Header collection taken from the response. It stays null with the byte-only constructor,
        /// so GetHeader needs the response-based constructor.
        /// </summary>
        private WebHeaderCollection _headers;

        /// <summary>
        /// 获取http响应
        /// </summary>
        public HttpWebResponse httpWebResponse { get; private set; }

        
        /// <summary>
        /// 初始化响应
        /// </summary>
        /// <param name="response">http响应</param>
        /// <param name="responseData">响应数据</param>
        public HttpResponse(HttpWebResponse response, byte[] responseData)
        {
            this.StatusCode = response.StatusCode;
            this.StatusDescription = response.StatusDescription;
            // ContentEncoding is always UTF-8 here; it is not read from the response headers.
            this.ContentEncoding = Encoding.UTF8;
            this._headers = response.Headers;
            this._responseData = responseData;
            this.httpWebResponse = response;
        }

        private byte[] _responseData;

        /// <summary>
        /// 获取响应数据
        /// </summary>
        /// <returns></returns>
        public byte[] GetData()
        {
            return _responseData;
        }
        /// <summary>
        /// 获取响应内容字符串
        /// </summary>
        /// <param name="encoding">字符串编码方式</param>
        /// <returns>响应内容字符串</returns>
        public string GetString(Encoding encoding = null)
        {
            // Null data gives an empty string rather than null, and a null encoding falls back to
            // ContentEncoding.
            if (_responseData == null)
            {
                return "";
            }

            if (encoding == null)
                encoding = this.ContentEncoding;

            return encoding.GetString(_responseData);
        }

        /// <summary>
        /// Http Response
        /// </summary>
        /// <param name="responseData"></param>
        public HttpResponse(byte[] responseData)
        {
            // Only the body and encoding are set here: the status keeps its default value, and the
            // headers and httpWebResponse stay null.
            this.ContentEncoding = Encoding.UTF8;
            
            this._responseData = responseData;
        }

        public string GetHeader(string name)
        {
            return _headers.Get(name);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases the wrapped HttpWebResponse only on an explicit Dispose. With the byte-only
        /// constructor there is nothing to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                httpWebResponse?.Dispose();
            }
        }
    }
}
