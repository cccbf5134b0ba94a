/*
 * Adds GET and POST extension methods on NetworkManager that fetch an HTTP response either over a
 * raw TcpClient connection or through HttpHelper, chosen by manager.IsTcp. On the TCP path each
 * method copies the caller's headers, sets Host and one more header, serializes the request head
 * with HttpRequestPack, writes it, buffers the reply in a MemoryStream and parses it with
 * HttpContentResolve. The parsed response replaces the HttpResponsePack.Bad default only when its
 * status is a success. Otherwise HttpHelper returns a string that is GBK-encoded into the Body of
 * the returned pack.
 */
using Weldalio.Core.Protocols;
using Weldalio.Core.Proxy;
using Weldalio.Util;
using iq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Weldalio.Core
{
    public static class HttpClientExtention
    {
        /// <summary>
        /// responseSegementSize is the buffer size handed to CopyToAsync; it limits each read, not
        /// the total response length.
        /// </summary>
        public static async Task<HttpResponsePack> GetBytesAsync(this NetworkManager manager, string requestUri, Dictionary<string, string> headers = null, int responseSegementSize = 1024)
        {
            var re = HttpResponsePack.Bad;
            if (manager.IsTcp)
            {
                var uri = new Uri(requestUri);
                using (TcpClient tcpClient = new TcpClient())
                {
                    await tcpClient.ConnectAsync(uri.Host, uri.Port);
                    if (headers == null)
                    {
                        // A new case-insensitive dictionary is built in both branches, so the
                        // caller's dictionary is never modified, and a caller's "host" key is
                        // overwritten below rather than sitting beside a second Host entry.
                        headers = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                    }
                    else
                    {
                        headers = new Dictionary<string, string>(headers, StringComparer.InvariantCultureIgnoreCase);
                    }
                    headers[_HttpHeaderConstant.HOST] = uri.Host;
                    // CopyToAsync below finishes only when the server closes the stream, so asking
                    // the server to close after responding is what lets the read end.
                    headers["Connection"] = "close";
                    HttpRequestPack requestMessage = new HttpRequestPack
                    {
                        HttpVersion = _HttpConstant.HTTP_3,
                        Method = _HttpConstant.GET,
                        Url = uri,
                        Headers = headers,
                    };

                    using (var stream = tcpClient.GetStream())
                    {
                        var bs = requestMessage.GetHeaderRawBytes();
                        await stream.WriteAsync(bs, 0, bs.Length);
                        using (var ms = new MemoryStream())
                        {
                            // Reads until the server closes the connection, in segments of
                            // responseSegementSize bytes.
                            await stream.CopyToAsync(ms, responseSegementSize);

                            // The copy leaves the position at the end; rewinding lets the parser
                            // read from the first byte.
                            ms.Seek(0, SeekOrigin.Begin);
                            var responseMessage = HttpContentResolve.ResolveHttpResponse(ms);
                            if (responseMessage.IsSuccessStatusCode())
                            {
                                re = responseMessage;
                            }
                        }
                    }
                }
            }
            else
            {
                // The string result is re-encoded with the same GBK encoding to fill Body, so Body
                // holds bytes rather than text.
                var body = await HttpHelper.HttpGetStringAsync(requestUri, _HttpConstant.GET, 4000, WeldalioHelper.GbkEncoding);
                re.StatusCode = jm.HL();
                re.Body = WeldalioHelper.GbkEncoding.GetBytes(body);
            }
            return re;
        }

        public static async Task<HttpResponsePack> PostAsync(this NetworkManager manager, string requestUri, byte[] requestBody, Dictionary<string, string> headers = null, int responseSegementSize = 1024)
        {
            var re = HttpResponsePack.Bad;
            var uri = new Uri(requestUri);
            if (headers == null)
            {
                headers = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            }
            else
            {
                headers = new Dictionary<string, string>(headers, StringComparer.InvariantCultureIgnoreCase);
            }
            if (manager.IsTcp)
            {
                headers[_HttpHeaderConstant.HOST] = uri.Host;
                // The header value is the body's byte count, e.g. a 300-byte requestBody gives
                // "300"; it must match the bytes written after the head.
                headers[_HttpHeaderConstant.CONTENT_LENGTH] = requestBody.Length.ToString();
                using (TcpClient tcpClient = new TcpClient())
                {
                    await tcpClient.ConnectAsync(uri.Host, uri.Port);
                    HttpRequestPack requestMessage = new HttpRequestPack
                    {
                        HttpVersion = _HttpConstant.HTTP_3,
                        Method = _HttpConstant.POST,
                        Url = uri,
                        Headers = headers,
                    };

                    using (var stream = tcpClient.GetStream())
                    {
                        var bs = requestMessage.GetHeaderRawBytes();
                        await stream.WriteAsync(bs, 0, bs.Length);
                        // The body is written only after the full header block, since the server
                        // reads the head first to learn Content-Length.
                        await stream.WriteAsync(requestBody, 0, requestBody.Length);
                        using (var ms = new MemoryStream())
                        {
                            // The loop always reads at least once, which waits for the first
                            // bytes, then continues only while DataAvailable reports bytes already
                            // buffered on the socket; a read returning 0 writes nothing to ms.
                            do
                            {
                                // A fresh buffer of responseSegementSize bytes is allocated each
                                // pass; only the first count bytes are copied into ms.
                                var header = new byte[responseSegementSize];
                                var count = await stream.ReadAsync(header, 0, responseSegementSize);
                                await ms.WriteAsync(header, 0, count);
                            } while (stream.DataAvailable);

                            ms.Seek(0, SeekOrigin.Begin);
                            var responseMessage = HttpContentResolve.ResolveHttpResponse(ms);
                            // A non-success status leaves re as HttpResponsePack.Bad, so callers
                            // see the default rather than the parsed error response.
                            if (responseMessage.IsSuccessStatusCode())
                            {
                                re = responseMessage;
                            }
                        }
                    }
                }
            }
            else
            {
                var body = await HttpHelper.HttpPostByteAsync(requestUri, requestBody, _HttpConstant.POST, 4000, null, WeldalioHelper.GbkEncoding);
                re.StatusCode = jm.HL();
                re.Body = WeldalioHelper.GbkEncoding.GetBytes(body);
            }
            return re;
        }
    }
}
