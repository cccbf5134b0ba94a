/*
 * Implements IHttpProvider by forwarding HTTP GET and POST calls to Globals. A POST response is
 * read only when it arrives with status 200, and a gzip body is decompressed through
 * QuoteParamsHelper.ReadContentAsync. Any other POST outcome yields null.
 */
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Weldalio.Core;
using System.Collections.Generic;
using System.Net;
using System.Linq;
using Weldalio.Util;

namespace Api.Quotes.OrdersLevel;

internal class HttpProvider2 : IHttpProvider
{
    public Task<string> HttpGetStringAsync(string url, Dictionary<string, string> head)
    {
        return Globals.HttpGetStringAsync(url, head);
    }

    public async Task<string> HttpPostStringAsync(string url, HttpContent http_content, string cookie, Dictionary<string, string> head = null)
    {
        using var response = await Globals.HttpPostStringAsync(url, http_content, cookie, head);
        // A null response or any status other than OK gives null rather than an exception, and the
        // using declaration disposes the response in every case.
        if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK)
        {
            var content = await QuoteParamsHelper.ReadContentAsync(response);
            return content;
        }
        return null;
    }

    public Task<string> HttpGetStringAsync(string url, string cookie, Dictionary<string, string> head = null)
    {
        string appflag = "from";
        // A missing header dictionary is created here. A supplied one is changed in place, and
        // TryAdd keeps any "from" value the caller already set.
        if (head == null)  head = new Dictionary<string, string>();
        head.TryAdd(appflag, AuthCenter.AppFlag);
        return Globals.HttpGetStringAsync(url, cookie, 0d, head);
    }
}
