/*
 * Adapts IHttpProvider to the static Globals HTTP helpers. GET calls are forwarded as they are,
 * and POST replies are turned into a body string.
 */
using Weldalio.Api.Quotes.Protocols.Common;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.DataAccess;

class WeldalioHttpProvider : IHttpProvider
{
    public Task<string> HttpGetStringAsync(string url, Dictionary<string, string> head)
    {
        return Globals.HttpGetStringAsync(url, head);
    }

    public Task<string> HttpGetStringAsync(string url, string cookie, Dictionary<string, string> head = null)
    {
        // This overload always passes 0d to Globals as the third argument.
        return Globals.HttpGetStringAsync(url, cookie, 0d, head);
    }

    public async Task<string> HttpPostStringAsync(string url, HttpContent http_content, string cookie, Dictionary<string, string> head = null)
    {
        // The reply is disposed when the method exits, after its body has been read.
        using var reply = await Globals.HttpPostStringAsync(
            url: url,
            http_content: http_content,
            cookie: cookie,
            head: head
            );

        // A null reply or any status other than 200 OK gives null rather than an exception, so
        // callers must check for null.
        if (reply != null && reply.StatusCode == HttpStatusCode.OK)
        {
            return await ProtocolCommon.GetHttpResponseString(reply);
        }

        return null;
    }
}
