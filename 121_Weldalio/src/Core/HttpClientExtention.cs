/*
 * Sends HTTP requests that fall back to backup hosts when the main host fails. A request for a
 * host first uses the IP stored for it in DnsTestManager.Instance.DnsMainIp, if there is one. If
 * that request fails, the host's list from GetHostbackups is tried one entry at a time by the
 * private recursive overloads. The first backup that works is stored as the host's main IP, so
 * later calls go to it first. The two NetworkManager extensions instead send one GET or POST,
 * either as hand-built HTTP/1.1 over a raw TCP connection or through an HttpClient, and return an
 * HttpResponsePack.
 */
using Weldalio.Core.Common;
using Weldalio.Core.Common.Extensions;
using Weldalio.Core.Proxy;
using Syleren.Identity.Client.Application.Contracts.Request;
using Syleren.Identity.Client.Application.Contracts.Response;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading.Tasks;
using HTTPHeaders = System.Collections.Generic.Dictionary<string, string>;

namespace Weldalio.Core
{
    public static class HttpClientExtention
    {

        /// <summary>
        /// 做一个数据备份，防止 异步调用之后，主DNS解析IP被偷改。
        /// </summary>
        public static async Task<string> GetStringAsync(this HttpClient httpclient, string MainHost, string requestUri)
        {
            try
            {

                if (DnsTestManager.Instance.DnsMainIp.ContainsKey(MainHost))
                {
                    return await httpclient.GetStringAsyncWithLog(requestUri.Replace(MainHost, DnsTestManager.Instance.DnsMainIp[MainHost]));
                }
                else
                {
                    return await httpclient.GetStringAsyncWithLog(requestUri );
                }
            }
            catch (Exception e)
            {
                // Any exception moves on to the backups, including one from the stored-IP request.
                // With no backups, the bare throw rethrows the original exception unchanged.
                List<string> Backups = DnsTestManager.Instance.GetHostbackups(MainHost);
                if (Backups.Count > 0)
                {
                    // The four-argument overload uses up this list as it goes.
                    return await GetStringAsync(httpclient, MainHost, requestUri, Backups);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// 做一个数据备份，防止 异步调用之后，主DNS解析IP被偷改。
        /// </summary>
        public static async Task<Response<T>> GetAuthResponseAsync<Tin,T>(string mainHost, Tin authRequestBase, Func<Tin, Task< Response<T>> > executAction,List<string> backHosts=null) where Tin : AuthRequestBase
        {
            try
            {
                var authCenterHost = "http://" + mainHost;
                if (DnsTestManager.Instance.DnsMainIp.ContainsKey(mainHost))
                {
                    authCenterHost = "http://" + DnsTestManager.Instance.DnsMainIp[mainHost];
                }
                authCenterHost = HttpsManager.ConvertUrl(authCenterHost);
                // The chosen host is written onto the request object, so the delegate has to read
                // AuthCenterHost from it. The backup path overwrites this same property on the
                // same object.
                authRequestBase.AuthCenterHost = authCenterHost;
                var response = await executAction(authRequestBase);
                // A non-success status is turned into an exception so that it reaches the catch
                // below and follows the same backup path as a network error.
                if (!response.Res.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"Request Error, HttpResponseCode:{response.Res.StatusCode}");
                }
                return response;
            }
            catch (Exception e)
            {
                List<string> Backips = DnsTestManager.Instance.GetHostbackups(mainHost);
                if (Backips.Count > 0)
                {
                    return await GetAuthResponseWithBackUpAsync(executAction, authRequestBase, mainHost, Backips);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Takes the first remaining backup and removes it from the list passed in before sending.
        /// Each recursive call therefore moves one entry further, and once the list is empty the
        /// last exception is rethrown.
        /// </summary>
        public static async Task<Response<T>> GetAuthResponseWithBackUpAsync<Tin, T>(Func<Tin, Task<Response<T>>> executAction, Tin authRequestBase, string mainHost, List<string> backHosts) where Tin : AuthRequestBase
        {
            try
            {
                    var BackupNode = backHosts[0];
                    backHosts.Remove(BackupNode);
                    authRequestBase.AuthCenterHost = HttpsManager.ConvertUrl("http://" + BackupNode);
                    var response = await executAction(authRequestBase);
                    if (!response.Res.IsSuccessStatusCode)
                    {
                        throw new HttpRequestException($"Request Error, HttpResponseCode:{response.Res.StatusCode}");
                    }
                    // Only a successful reply makes this backup the host's remembered main IP.
                    DnsTestManager.Instance.DnsMainIp[mainHost] = BackupNode;
                    return response;
            }
            catch (Exception e)
            {
                if (backHosts.Count > 0)
                {
                    return await GetAuthResponseWithBackUpAsync(executAction, authRequestBase,mainHost, backHosts);
                }
                else
                {
                    throw;
                }
            }
        }


        /// <summary>
        /// Posts form-encoded bytes. When the host has a recorded IP, the reply from that IP is
        /// returned whatever its status, and only an exception reaches the backups. Without a
        /// recorded IP, a non-OK status also moves on to them.
        /// </summary>
        public static async Task<HttpResponseMessage> PostAsync(this HttpClient httpclient, string MainHost, string requestUri, byte[] gbk_query_string)
        {
            try
            {
                var content = new ByteArrayContent(gbk_query_string);
                // The bytes are sent exactly as given under this content type; no charset is
                // added.
                content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
                if (DnsTestManager.Instance.DnsMainIp.ContainsKey(MainHost))
                {
                    return await httpclient.PostAsyncWithLog(requestUri.Replace(MainHost, DnsTestManager.Instance.DnsMainIp[MainHost]), content);
                }
                else
                {
                    HttpResponseMessage Res = await httpclient.PostAsyncWithLog(requestUri, content);
                    if (Res.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        List<string> Backups = DnsTestManager.Instance.GetHostbackups(MainHost);
                        if (Backups.Count > 0)
                        {
                            // The reply that is being dropped is disposed before the next attempt
                            // so its content and connection are released.
                            Res.Dispose();
                            return await PostAsync(httpclient, MainHost, requestUri, gbk_query_string, Backups);
                        }
                        else
                            return Res;
                    }
                    else
                        return Res;
                }
            }catch(Exception e)
            {
                // An exception from either branch, including the post to the stored IP, falls back
                // to the backup list.
                List<string> Backups = DnsTestManager.Instance.GetHostbackups(MainHost);
                if (Backups.Count > 0)
                {
                    return await PostAsync(httpclient, MainHost, requestUri, gbk_query_string, Backups);
                }
                else
                    throw;
            }
          
        }


        /// <summary>
        /// Posts to one backup per call and recurses on failure. A new ByteArrayContent is built
        /// from the same bytes for each attempt.
        /// </summary>
        static async Task<HttpResponseMessage> PostAsync(this HttpClient httpclient, string MainHost, string requestUri, byte[] gbk_query_string,List<string> Backips)
        {

            try
            {
                var Backup = Backips[0];
                Backips.Remove(Backup);
                var content = new ByteArrayContent(gbk_query_string);
                content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");


                HttpResponseMessage Res=  await httpclient.PostAsyncWithLog(requestUri.Replace(MainHost, Backup), content);
                // A non-OK reply with backups left is disposed and the next backup is tried. When
                // none are left, that reply is returned, so the caller can get a failing status
                // rather than an exception.
                if (Res.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    if (Backips.Count > 0)
                    {
                        Res.Dispose();
                        return await PostAsync(httpclient, MainHost, requestUri, gbk_query_string, Backips);
                    }
                    else
                        return Res;
                }
                else
                {
                    // Only an OK reply stores this backup as the host's main IP, so later posts to
                    // the host try it first.
                    DnsTestManager.Instance.DnsMainIp[MainHost] = Backup; 
                    return Res;
                }
                    
            }
            catch (Exception e) {

                // When the list is empty, the exception from the last backup is rethrown.
                if (Backips.Count > 0)
                {
                    return await PostAsync(httpclient,MainHost, requestUri, gbk_query_string, Backips);
                }
                else
                    throw;
            }

           
        } 


        /// <summary>
        /// As in the auth variant, the backup is remembered only after the GET succeeds.
        /// </summary>
        private static async Task<string> GetStringAsync(this HttpClient httpclient, string MainHost, string requestUri, List< string> Backips)
        {

            try
            {
                var Backup = Backips[0];
                Backips.Remove(Backup);
                // A failed GET throws, and that exception is what moves the search on to the next
                // backup.
                var res = await httpclient.GetStringAsyncWithLog(requestUri.Replace(MainHost, Backup));
                DnsTestManager.Instance.DnsMainIp[MainHost] = Backup;
                return res;
            }
            catch (Exception e)
            {

                if (Backips.Count > 0)
                {
                    return await GetStringAsync(httpclient, MainHost, requestUri, Backips);
                }
                else
                    throw;
            }


        }

        /// <summary>
        /// In TCP mode the reply is kept only if it parses to a success status; otherwise
        /// HttpResponsePack.Bad is returned. The HttpClient mode copies whatever status comes back
        /// into the pack.
        /// </summary>
        public static async Task<HttpResponsePack> GetBytesAsync(this NetworkManager manager, string requestUri, HttpClient httpclient = null, HTTPHeaders headers = null, int responseSegementSize = 1024)
        {
            var pack = HttpResponsePack.Bad;
            if (manager.IsTcp)
            {
                // requestUri must be absolute, because its host and port decide where the socket
                // connects.
                var uri = new Uri(requestUri);

                using (var tcpclient = new TcpClient())
                {
                    await tcpclient.ConnectAsync(uri.Host, uri.Port);
                    // The caller's headers are copied into a new case-insensitive dictionary. The
                    // Host and Connection values below then replace an entry of the same name in
                    // any letter case, without touching the caller's dictionary.
                    headers = headers != null ? new(headers, StringComparer.InvariantCultureIgnoreCase) : new(comparer: StringComparer.InvariantCultureIgnoreCase);
                    headers["Host"] = uri.Host;
                    // Connection: close asks the server to end the connection after replying, and
                    // that closing is what ends the read below.
                    headers["Connection"] = "close";
                    var pack1 = new HttpRequestPack()
                    {
                        HttpVersion = "HTTP/1.1",
                        Method = "GET",
                        Url = uri,
                        Headers = headers
                    };
                    using (var stream = tcpclient.GetStream())
                    {
                        // Only the request line and headers are written, since this GET has no
                        // body.
                        var header_buffers = pack1.GetHeaderRawBytes();
                        await stream.WriteAsync(header_buffers, 0, header_buffers.Length);

                        using (var ms = new MemoryStream())
                        {
                            // Reading goes on until the server closes the connection, so a reply
                            // that arrives in several network packets is read whole. The segment
                            // size only sets the chunk length of each read.
                            await stream.CopyToAsync(ms, responseSegementSize);
                            // The buffer is rewound so the parser starts from its first byte.
                            ms.Seek(0, SeekOrigin.Begin);
                            var result = HttpContentResolve.ResolveHttpResponse(ms);
                            // A reply that parses but fails the status check is dropped, leaving
                            // Bad as the result.
                            if (result.IsSuccessStatusCode())
                            {
                                pack= result;
                            }

                        }
                    }
                }
            }
            else
            {
                HttpResponseMessage get;
                // Without a client from the caller, the shared Globals.global_client is used.
                if (httpclient != null)
                {
                    get = await httpclient.GetAsyncWithLog(requestUri);
                }
                else
                {
                    get = await Globals.global_client.GetAsyncWithLog(requestUri);
                }
                // HttpStatusCode.ToString() gives the enum name, such as "OK" or "NotFound", not
                // the number.
                pack.StatusCode = get.StatusCode.ToString();
                pack.Version = get.Version.ToString();
                pack.StatusDescription = get.ReasonPhrase;
                pack.Body = await get.Content.ReadAsByteArrayAsync();
                // The response is disposed only after its body has been read into the pack.
                get?.Dispose();
            }
            return pack;
        }
        public static async Task<HttpResponsePack> PostAsync(this NetworkManager manager, string requestUri, byte[] requestBody, HttpClient httpclient = null, HTTPHeaders headers = null, int responseSegementSize = 1024)
        {
            var pack = HttpResponsePack.Bad;
            var uri = new Uri(requestUri);
            // Headers are copied once here and serve both branches.
            headers = headers != null ? new(headers, StringComparer.InvariantCultureIgnoreCase) : new(StringComparer.InvariantCultureIgnoreCase);
            if (manager.IsTcp)
            {
                headers["Host"] = uri.Host;
                headers["Connection"] = "close";
                // Content-Length is the body's byte count, for example "12" for a 12-byte body.
                // The server needs it because the body follows the headers on the same stream.
                headers["Content-Length"] = requestBody.Length.ToString();
                using (var tcpclient = new TcpClient())
                {
                    await tcpclient.ConnectAsync(uri.Host, uri.Port);
                    var rp = new HttpRequestPack()
                    {
                        HttpVersion = "HTTP/1.1",
                        Method = "POST",
                        Url = uri,
                        Headers = headers
                    };
                    using (var stream = tcpclient.GetStream())
                    {
                        var header_buffers = rp.GetHeaderRawBytes();
                        await stream.WriteAsync(header_buffers, 0, header_buffers.Length);
                        // The body is written straight after the header block, with nothing in
                        // between.
                        await stream.WriteAsync(requestBody, 0, requestBody.Length);

                        using (var ms = new MemoryStream())
                        {
                            await stream.CopyToAsync(ms, responseSegementSize);

                            ms.Seek(0, SeekOrigin.Begin);
                            var result = HttpContentResolve.ResolveHttpResponse(ms);
                            if (result.IsSuccessStatusCode())
                            {
                                pack = result;
                            }

                        }
                    }
                }
            }
            else
            {
                var content = new ByteArrayContent(requestBody);
                // Every caller header is added to the content's headers. Host, Connection and
                // Content-Length are set only in the TCP branch.
                foreach (var header in headers)
                {
                    content.Headers.Add(header.Key, header.Value);
                }
                HttpResponseMessage post;
                if (httpclient != null)
                {
                    post = await httpclient.PostAsyncWithLog(requestUri, content);
                }
                else
                {
                    post = await Globals.HttpPostAsync(requestUri, content);
                }
                // The fields are filled the same way as in the HttpClient branch of GetBytesAsync.
                pack.StatusCode = post.StatusCode.ToString();
                pack.Version = post.Version.ToString();
                pack.StatusDescription = post.ReasonPhrase;
                pack.Body = await post.Content.ReadAsByteArrayAsync();
                post?.Dispose();
            }
            return pack;
        }
    }
}
