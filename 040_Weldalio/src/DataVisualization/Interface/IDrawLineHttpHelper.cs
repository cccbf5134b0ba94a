/*
 * Declares the HTTP calls the drawing code needs: a GET yielding bytes within a timeout, and a
 * general request taking verb, URL, content type, timeout, body, headers and parameters and
 * yielding a string. The nested enum lists the verbs.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Weldalio.DataVisualization.Interface
{
    public interface IDrawLineHttpHelper
    {
        Task<byte[]> HttpGetByteArrayAsync(string url, int timeout);

        /// <summary>
        /// Http Request
        /// </summary>
        Task<string> DrawlineHttpCommonRequestAsync(HttpMethod method, string url, string contentType, int timeOut, string data, Dictionary<string, string> headers, string parameters);

        public enum HttpMethod
        {
            [Description("GET")]
            GET,
            [Description("POST")]
            POST,
            [Description("PATCH")]
            PATCH,
            [Description("PUT")]
            PUT,
            [Description("DELETE")]
            DELETE
        }
    } 
}
