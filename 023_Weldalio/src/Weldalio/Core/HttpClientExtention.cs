/*
 * Extension helpers that send HTTP GET and POST requests and, when a request fails, retry it
 * against backup hosts supplied by DnsTestManager. Before a first attempt, the HttpClient helpers
 * and the auth helper rewrite the target host through DnsTestManager.Instance.DnsMainIp. The
 * backup helpers then take one candidate at a time from a list and recurse on failure. They write
 * the first host that works back into DnsMainIp, so later calls go straight to it. The
 * NetworkManager overloads either speak HTTP over a raw TcpClient when IsTcp is set, or delegate
 * to an HttpClient, and pack the outcome into an HttpResponsePack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using App.Text;
using Weldalio.Core.Common;
using Weldalio.Core.Proxy;
using Syleren.Identity.Client.Application.Contracts.Response;
using Syleren.Identity.Client.Application.Contracts.Request;
using Syleren.Identity.Client.Application.Contracts;

namespace Weldalio.Core
{
    /// <summary>
    /// Shared state lives in DnsTestManager.Instance: DnsMainIp maps a main host to its
    /// replacement, and GetHostbackups supplies the candidate list that the backup methods shorten
    /// as they go.
    /// </summary>
    public static class HttpClientExtention
    {
        /// <summary>
        /// String
        /// </summary>
        /// <param name="httpclient">HttpClient</param>
        /// <param name="requestUri">URL</param>
        /// <returns>Task<string></returns>
        public static async Task<string> GetStringAsync(this HttpClient httpclient, string MainHost,string requestUri)
        {
            string result = string.Empty;
            try
            {
                if (DnsTestManager.Instance.DnsMainIp.ContainsKey(MainHost))
                {
                    result = await httpclient.GetStringAsyncWithLog(requestUri.Replace(MainHost,DnsTestManager.Instance.DnsMainIp[MainHost]));
                }
                else
                {
                    result = await httpclient.GetStringAsyncWithLog(requestUri);
                }
                return result;
            }
            catch (Exception)
            {
                List<string> dnslist = DnsTestManager.Instance.GetHostbackups(MainHost);            //备用域名列表
                // Any exception from either attempt, including one from a mapped host, leads here;
                // with no backups the original exception is rethrown with its stack intact.
                if (dnslist.Count > 0)
                {
                    result = await HttpClientExtention.GetStringWithBackupAsync(httpclient, MainHost, requestUri, dnslist);
                }
                else throw;
            }
            // Reached only after the backup path succeeds, since a backup failure rethrows out of
            // the catch.
            return result;
        }

        /// <summary>
        /// Precondition: backups is non-empty, which callers check first. The list is mutated, so
        /// each attempt shortens it and the recursion ends when it is empty. Example: with backups
        /// [a, b], if a throws the list becomes [b] and the recursive call tries b. If b succeeds,
        /// DnsMainIp[host] becomes b; if b also throws, the exception propagates to the caller.
        /// </summary>
        static async Task<string> GetStringWithBackupAsync(HttpClient client, string host, string url, List<string> backups)
        {
            string result;
            try
            {
                string backup = backups[0];
                // The entry just read is removed before the attempt, so a failure never retries
                // it.
                backups.Remove(backup);

                result = await client.GetStringAsyncWithLog(url.Replace(host, backup));     //必须从URL中去掉域名，防止域名转换失败时DNS无法发送
                // Recorded only after a successful read, so GetStringAsync takes the mapped branch
                // for this host next time.
                DnsTestManager.Instance.DnsMainIp[host] = backup;
                return result;
            }
            catch (Exception)
            {
                if (backups.Count > 0)
                {
                    result = await GetStringWithBackupAsync(client, host, url, backups);
                }
                else throw;
            }
            return result;
        }



        /// <summary>
        /// Post JSON String
        /// </summary>
        /// <param name="httpclient">HttpClient</param>
        /// <param name="requestUri">URL</param>
        /// <param name="gbk_query_string">MAC.authenticate()</param>
        /// <returns></returns>
        public static async Task<HttpResponseMessage> PostAsync(this HttpClient httpclient, string MainHost, string requestUri, byte[] gbk_query_string)
        {
            HttpResponseMessage httpResponse;
            try
            {
                // The body is sent as the raw bytes given; the content type comes from the string
                // table and is set on the content headers.
                HttpContent httpcontent = new ByteArrayContent(gbk_query_string);
                httpcontent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(StringTable.GetString739());

                httpResponse = null;

                // With a mapping, the response is returned whatever its status; only an exception
                // sends this path to the backups.
                if (DnsTestManager.Instance.DnsMainIp.ContainsKey(MainHost))
                {
                    var X = httpclient.PostAsyncWithLog(requestUri.Replace(MainHost, DnsTestManager.Instance.DnsMainIp[MainHost]), httpcontent);
                    httpResponse = await X;
                    return httpResponse;
                }
                else
                {
                    httpResponse = await httpclient.PostAsyncWithLog(requestUri, httpcontent);
                    // Without a mapping, a non-OK status is treated like a failure when backups
                    // exist, and the response is disposed before retrying so it is not left open.
                    // With no backups, the non-OK response goes back to the caller.
                    if (httpResponse.StatusCode != HttpStatusCode.OK)
                    {
                        List<string> dnslist = DnsTestManager.Instance.GetHostbackups(MainHost);
                        if (dnslist.Count > 0)
                        {
                            httpResponse.Dispose();
                            Task<HttpResponseMessage> X = HttpClientExtention.PostWithBackupAsync(httpclient, MainHost, requestUri, gbk_query_string, dnslist);
                            return await X;
                        }
                        else return httpResponse;
                    }
                    return httpResponse;
                }
            }
            catch (Exception)
            {
                // Exceptions from either branch, including ones from the mapped host, fall back to
                // the backup list or are rethrown.
                List<string> dnslist = DnsTestManager.Instance.GetHostbackups(MainHost);
                if (dnslist.Count > 0)
                {
                    Task<HttpResponseMessage> X = HttpClientExtention.PostWithBackupAsync(httpclient, MainHost, requestUri, gbk_query_string, dnslist);
                    return await X;
                }
                else throw;
            }
        }

        /// <summary>
        /// Each attempt builds fresh ByteArrayContent from the same payload rather than reusing
        /// content already sent. An OK status records the backup in DnsMainIp and returns. A non-OK
        /// status with candidates left disposes and recurses, while a non-OK status on the last
        /// candidate returns that response without throwing. An exception recurses, or rethrows on
        /// the last candidate.
        /// </summary>
        static async Task<HttpResponseMessage> PostWithBackupAsync(HttpClient client, string host, string url, byte[] payload, List<string> backups)
        {
            HttpResponseMessage response;
            try
            {
                string backup = backups[0];
                backups.Remove(backup);
                var content = new ByteArrayContent(payload);
                content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(StringTable.GetString739());
                var X = client.PostAsyncWithLog(url.Replace(host, backup), content);
                response = await X;
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    if (backups.Count > 0)
                    {
                        response.Dispose();
                        X = HttpClientExtention.PostWithBackupAsync(client, host, url, payload, backups);
                        response = await X;
                    }
                }
                else
                {
                    DnsTestManager.Instance.DnsMainIp[host] = backup;
                }
            }
            catch (Exception)
            {
                if (backups.Count > 0)
                {
                    response = await HttpClientExtention.PostWithBackupAsync(client, host, url, payload, backups);
                }
                else throw;
            }

            return response;
        }

        public static async Task<Response<TResponse>> GetAuthResponseAsync<T, TResponse>(string mainhost, T request, Func<T, Task<Response<TResponse>>> op, List<string> backuphost) where T : AuthRequestBase
        {
            // Read before the try because the catch switches HTTPS off, and the retry list depends
            // on whether it had been on.
            var isHttpsEnabled = HttpsManager.IsHttpsEnabled();//http请求失败且https开启进行备用域名尝试的时候才判断
            try
            {
                // The host is a string-table prefix followed by the main host or its DnsMainIp
                // replacement, then passed through HttpsManager.ConvertUrl. The backup path sets
                // only the prefix and host, without ConvertUrl.
                var host = StringTable.CachedString924() + mainhost;
                if (DnsTestManager.Instance.DnsMainIp.ContainsKey(mainhost))
                {
                    host = StringTable.CachedString924() + DnsTestManager.Instance.DnsMainIp[mainhost];
                }

                host = HttpsManager.ConvertUrl(host);
                request.AuthCenterHost = host;
                var response = await op(request);
                var result = response as Response<TResponse>;
                // A non-success status is turned into an exception so the same catch handles both
                // transport errors and bad statuses.
                if (!result.Res.IsSuccessStatusCode)
                {
                    throw new HttpRequestException(string.Format(StringTable.CachedString925(), (object)result.Res.StatusCode));
                }
                return result;
            }
            catch (Exception)
            {
                // HTTPS is switched off on every failure, before any retry runs.
                HttpsManager.SetHttpsEnabled(HttpsSwitch.Off, async: false);

                var hosts = DnsTestManager.Instance.GetHostbackups(mainhost);           //备用域名列表
                if (isHttpsEnabled)
                {
                    // If HTTPS had been on, the main host itself goes first, so it is retried with
                    // just the prefix before any backup. Example: backups [b1, b2] become
                    // [mainhost, b1, b2].
                    hosts.Insert(0, mainhost);
                }
                // With HTTPS off and no backups, the original exception is rethrown.
                if (hosts.Count > 0)
                { 
                        return await GetAuthResponseWithBackUpAsync(op, request, mainhost, hosts);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Follows the same take-and-recurse scheme as the other backup methods. The first entry is
        /// removed and tried, and a non-success status becomes an HttpRequestException. Success
        /// stores the working host in DnsMainIp as the replacement for mainhost. An exception
        /// retries with the rest, or rethrows once the list is empty. Precondition: backuphost is
        /// non-empty.
        /// </summary>
        public static async Task<Response<TResponse>> GetAuthResponseWithBackUpAsync<T, TResponse>(Func<T, Task<Response<TResponse>>> op, T request, string mainhost, List<string> backuphost) where T : AuthRequestBase
        {
            try
            {
                var backup = backuphost[0];
                backuphost.Remove(backup);
                request.AuthCenterHost = StringTable.CachedString924() + backup;
                var result = await op(request);
                if (!result.Res.IsSuccessStatusCode)
                {
                    throw new HttpRequestException(string.Format(StringTable.CachedString925(), (object)result.Res.StatusCode));
                }
                DnsTestManager.Instance.DnsMainIp[mainhost] = backup;
                return result;
            }
            catch (Exception)
            {
                if (backuphost.Count > 0)
                {
                    return await GetAuthResponseWithBackUpAsync(op, request, mainhost, backuphost);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// With IsTcp set, the request is written by hand over a TcpClient, and only a response
        /// with a success status is returned; otherwise the result is HttpResponsePack.Bad. Without
        /// IsTcp, the HttpClient result is copied into the pack whatever its status.
        /// </summary>
        public static async Task<HttpResponsePack> GetBytesAsync(this NetworkManager manager, string requestUri, HttpClient httpclient = null, Dictionary<string, string> headers = null, int responseSegementSize = 1024)
        {
            HttpResponsePack httpResponsePack = HttpResponsePack.Bad;

            if (manager.IsTcp)
            {
                var uri = new Uri(requestUri);

                using (var client = new TcpClient())
                {
                    await client.ConnectAsync(uri.Host, uri.Port);

                    // Headers are copied into a new case-insensitive dictionary, so the caller's
                    // dictionary is not changed. Caller keys that differ only in letter case make
                    // this copy throw ArgumentException.
                    if (headers == null)
                        headers = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                    else
                        headers = new Dictionary<string, string>(headers, StringComparer.InvariantCultureIgnoreCase);

                    // Set after the copy, this entry carries uri.Host and replaces any caller
                    // value under the same key in any letter case.
                    headers[StringTable.CachedString926()] = uri.Host;

                    var request = new HttpRequestPack()
                    {
                        HttpVersion = StringTable.CachedString927(),
                        Method = StringTable.CachedString928(),
                        Url = uri,
                        Headers = headers,
                    };

                    using (var stream = client.GetStream())
                    {
                        // The request line and headers are serialized by HttpRequestPack and sent
                        // before any read.
                        var headerRawBytes = request.GetHeaderRawBytes();
                        await stream.WriteAsync(headerRawBytes, 0, headerRawBytes.Length);

                        using (var ms = new MemoryStream())
                        {
                            // Bytes are gathered in segments of responseSegementSize until a read
                            // leaves nothing further buffered on the socket. Example: with a size
                            // of 1024 and 2500 bytes already arrived, the reads return 1024, 1024
                            // and 452. DataAvailable is then false and parsing starts.
                            while (true)
                            {
                                var buffer = new byte[responseSegementSize];

                                var bytes = await stream.ReadAsync(buffer, 0, responseSegementSize);	// memory cost
                                {
                                    await ms.WriteAsync(buffer, 0, bytes);
                                }
                                buffer = null;

                                if (!stream.DataAvailable)
                                {
                                    // Rewound so the parser reads the whole response from its
                                    // first byte.
                                    ms.Seek(0, SeekOrigin.Begin);

                                    var httpPack = HttpContentResolve.ResolveHttpResponse(ms);
                                    // A parsed response with a failing status is dropped, and the
                                    // method returns HttpResponsePack.Bad.
                                    if (httpPack.IsSuccessStatusCode())
                                    {
                                        httpResponsePack = httpPack;
                                    }

                                    break;
                                }
                            }
                        }
                    }
                }

                return httpResponsePack;
            }
            else
            {
                // Without a client, the shared Globals.global_client is used; both branches fill
                // the pack the same way. StatusCode holds the HttpStatusCode enum name, such as OK
                // for 200, not the number.
                if (httpclient == null)
                {
                    var message = await Globals.global_client.GetAsyncWithLog(requestUri);
                    httpResponsePack.StatusCode = message.StatusCode.ToString();
                    httpResponsePack.Version = message.Version.ToString();
                    httpResponsePack.StatusDescription = message.ReasonPhrase;
                    httpResponsePack.Body = await message.Content.ReadAsByteArrayAsync();
                    message?.Dispose();
                    return httpResponsePack;

                }
                else
                {
                    var message = await httpclient.GetAsyncWithLog(requestUri);
                    httpResponsePack.StatusCode = message.StatusCode.ToString();
                    httpResponsePack.Version = message.Version.ToString();
                    httpResponsePack.StatusDescription = message.ReasonPhrase;
                    httpResponsePack.Body = await message.Content.ReadAsByteArrayAsync();
                    message?.Dispose();
                    return httpResponsePack;

                }
            }
        }

        /// <summary>
        /// Headers are copied once up front, as in GetBytesAsync, and feed both branches.
        /// </summary>
        public static async Task<HttpResponsePack> PostAsync(this NetworkManager manager, string requestUri, byte[] requestBody ,HttpClient httpclient = null, Dictionary<string, string> headers = null, int responseSegementSize = 1024)
        {

            HttpResponsePack httpResponsePack = HttpResponsePack.Bad;
            var uri = new Uri(requestUri);
            if (headers == null)
                headers = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            else
                headers = new Dictionary<string, string>(headers, StringComparer.InvariantCultureIgnoreCase);
            if (manager.IsTcp)
            {                 
                headers[StringTable.CachedString926()] = uri.Host;
                // The TCP branch adds the host entry and a second string-table entry holding the
                // body length in decimal, e.g. "512" for a 512-byte body. It then writes the
                // header bytes followed by the body on the same stream.
                headers[StringTable.CachedString929()] = requestBody.Length.ToString();
                using (var client = new TcpClient())
                {
                    await client.ConnectAsync(uri.Host, uri.Port);                    
                    var request = new HttpRequestPack()
                    {
                        HttpVersion = StringTable.CachedString927(),
                        Method = StringTable.CachedString930(),
                        Url = uri,
                        Headers = headers,
                    };

                    using (var stream = client.GetStream())
                    {
                        var headerRawBytes = request.GetHeaderRawBytes();

                        await stream.WriteAsync(headerRawBytes, 0, headerRawBytes.Length);

						//添加body
						await stream.WriteAsync(requestBody, 0, requestBody.Length);

                        // The response is read, parsed and filtered by status exactly as in
                        // GetBytesAsync.
                        using (var ms = new MemoryStream())
                        {
                            while (true)
                            {
                                var buffer = new byte[responseSegementSize];

                                var bytes = await stream.ReadAsync(buffer, 0, responseSegementSize);	// memory cost
                                {
                                    await ms.WriteAsync(buffer, 0, bytes);
                                }
                                buffer = null;

                                if (!stream.DataAvailable)
                                {
                                    ms.Seek(0, SeekOrigin.Begin);

                                    var httpPack = HttpContentResolve.ResolveHttpResponse(ms);
                                    if (httpPack.IsSuccessStatusCode())
                                    {
                                        httpResponsePack = httpPack;
                                    }

                                    break;
                                }
                            }
                        }
                    }
                }

                return httpResponsePack;
            }
            else
            {
                var content = new ByteArrayContent(requestBody);
                // Every header goes onto the content headers, so entries must be names
                // HttpContentHeaders accepts; Add throws for request-only header names.
                foreach (var item in headers)
                {
                    content.Headers.Add(item.Key,item.Value);
                }
                HttpResponseMessage message;

                if (httpclient == null)
                {
                    message = await Globals.HttpPostAsync(requestUri, content,false);

                }
                else
                {
                    message = await httpclient.PostAsyncWithLog(requestUri, content);
                }
                // Unlike the TCP branch, the status is not checked here, and the pack carries
                // whatever the server answered.
                httpResponsePack.StatusCode = message.StatusCode.ToString();
                httpResponsePack.Version = message.Version.ToString();
                httpResponsePack.StatusDescription = message.ReasonPhrase;
                httpResponsePack.Body = await message.Content.ReadAsByteArrayAsync();
                message?.Dispose();
                content = null;
                message = null;
                return httpResponsePack;
            }
        }
    }
}
