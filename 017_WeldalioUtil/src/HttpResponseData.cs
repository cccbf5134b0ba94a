/*
 * Holds an HTTP response's status code, body bytes and headers. IsSuccess is true only for 200 OK,
 * not for other 2xx codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Net;

namespace Weldalio.Util;

public class HttpResponseData
{
    public HttpStatusCode StatusCode { get; set; }
    public byte[] Data { get; set; }
    public Dictionary<string, string> Headers { get; set; }
    public bool IsSuccess => StatusCode == HttpStatusCode.OK;
}
