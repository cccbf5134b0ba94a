using System.Net;
using System.Text;

namespace Weldalio.Sdk.Misc
{
    public class http_response
    {
        private WebHeaderCollection _headers;
        private byte[] _responseData;

        public HttpStatusCode StatusCode { get; private set; }
        public string StatusDescription { get; private set; }
        public Encoding ContentEncoding { get; private set; }
        
        /// <summary>
        /// ContentEncoding is always UTF-8 here, whatever charset the response declared.
        /// </summary>
        public http_response(HttpWebResponse response, byte[] responseData)
        {
            this.StatusCode = response.StatusCode;
            this.StatusDescription = response.StatusDescription;
            this.ContentEncoding = Encoding.UTF8;
            this._headers = response.Headers;
            this._responseData = responseData;
        }

        public byte[] get_data()
        {
            return _responseData;
        }

        /// <summary>
        /// A null encoding falls back to ContentEncoding, which is UTF-8.
        /// </summary>
        public string get_string(Encoding encoding = null)
        {
            if (this._responseData == null)
            {
                return "";
            }
            if (encoding == null)
            {
                encoding = this.ContentEncoding;
            }

            return encoding.GetString(_responseData);
        }


        public string get_header(string name)
        {
            return this._headers.Get(name);
        }

    }
}
