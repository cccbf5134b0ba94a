/*
 * Serves a custom-scheme request by passing its URL, the browser id and the first post-data
 * element to a supplied callback. The post-data element is decoded as UTF-8. The callback's string
 * is returned as a text/html response. Open runs the callback and stores the result in _data.
 * GetResponseHeaders then reports that string's UTF-8 byte count and resets _offset, after which
 * Read copies the bytes out in chunks, advancing _offset until all are sent.
 */
using CefSharp;
using CefSharp.Callback;
using System;
using System.Linq;
using System.Text;

namespace Weldalio.Sdk.WebIntegration
{
    class CustomSchemeHandler : IResourceHandler, IDisposable
    {
        /// <summary>
        /// Counts the UTF-8 bytes of _data that Read has already written; GetResponseHeaders sets
        /// it back to zero.
        /// </summary>
        private ulong _offset ;
        private int _browser_id;
        private Func<string,int,string, string> _callBack;
        /// <summary>
        /// Holds the callback result from Open and stays empty until Open runs, so headers sent
        /// before that report a length of zero.
        /// </summary>
        private string _data = string.Empty;
        public CustomSchemeHandler(Func<string, int, string,string> callback, int browserID)
        {
            _offset = 0;
            _browser_id = browserID;
            _callBack = callback;
     
        }

        public bool ProcessRequest(IRequest request, ICallback callback)
        {
            return true;
        }

        public bool Read(System.IO.Stream dataOut, out int bytesRead, IResourceReadCallback callback)
        {
            // The string is re-encoded on each call, and _offset indexes into these bytes rather
            // than into characters.
            byte[] bytes = Encoding.UTF8.GetBytes(_data); 
            ulong len = (ulong)bytes.Length;
            if (_offset < len)
            {
                int toCopy1 = dataOut.CanWrite ? (int)dataOut.Length : 0;
                int toCopy2 = bytes.Length - (int)_offset;
                // Copies the smaller of the stream's length and the remaining bytes; for example,
                // 10 bytes left and a 4-byte stream gives 4, leaving 6 for the next call.
                bytesRead = Math.Min(toCopy1, toCopy2);
                dataOut.Write(bytes, (int)_offset, bytesRead);
                _offset += (ulong)bytesRead;
                callback.Continue(bytesRead);
                return true;
            }

            // Once _offset reaches the byte count, returning false with zero bytes ends the
            // response.
            bytesRead = 0;
            return false;

        }

        public bool ReadResponse(System.IO.Stream dataOut, out int bytesRead, ICallback callback)
        {
            bytesRead = 0;
            return false;
        }
     

     
        public void Cancel()
        {
            
        }


        public bool Open(IRequest request, out bool handleRequest, ICallback callback)
        {
            string postDate = string.Empty;
            var req = request.PostData;
            if (req != null && req.Elements.Count > 0)
            {
                IPostDataElement postDataElement = req.Elements[0];
                postDate = Encoding.UTF8.GetString(postDataElement.Bytes);
            }
            var url = request.Url;
            var result = _callBack.Invoke(url, _browser_id, postDate);
            _data = result;
            handleRequest = true;
            // With post data present the callback is continued and true is returned; without it
            // the callback is cancelled and the result's length decides, so a result of one
            // character or none returns false.
            if (req!= null &&  req.Elements.Count() > 0)
            {
                callback.Continue();
                return true;
            }

            callback.Cancel();
            if (result.Length > 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool Skip(long bytesToSkip, out long bytesSkipped, IResourceSkipCallback callback)
        {
            bytesSkipped = 0;
            callback.Continue(bytesSkipped);
            return true;
        }

        public void Dispose()
        {
           
        }

        public void GetResponseHeaders(IResponse response, out long responseLength, out string redirectUrl)
        {
            response.MimeType = "text/html";
            response.Headers.Add("Access-Control-Allow-Origin", "*");
            // GetResponse是同步调用的
            responseLength = Encoding.UTF8.GetByteCount(_data);
            // Resetting here makes Read start from the first byte of the stored result.
            _offset = 0;
            redirectUrl = null;
            response.StatusCode = 200;
        }



       
    }
}
