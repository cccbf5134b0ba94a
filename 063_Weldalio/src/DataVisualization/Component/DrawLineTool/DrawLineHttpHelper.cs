/*
 * Wraps HttpHelper for the draw-line tool. Byte downloads pass straight through. Common requests
 * attach the site cookie, resolve the URL from a key, and then dispatch on the HTTP method.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.DataVisualization.Component.DrawLineTool
{
    class DrawLineHttpHelper: IDrawLineHttpHelper
    {
        public async Task<byte[]> HttpGetByteArrayAsync(string url, int timeout)
        {
            // Sends with a form-encoded content type and no extra headers, passing the caller's
            // timeout unchanged.
            return await  HttpHelper.HttpByteArrayAsync(url, null,"application/x-www-form-urlencoded",timeout);
        }

        public async Task<string> DrawlineHttpCommonRequestAsync(IDrawLineHttpHelper.HttpMethod method, string urlKey, string contentType, int timeOut, string data, Dictionary<string, string> headers, string parameters)
        {
            try
            {
                // The cached site cookie is tried first, and a forced fetch is awaited only when
                // it is null or empty.
                string Header = CookieManager.GetOfficialSiteCookie();
                if (string.IsNullOrEmpty(Header))
                    Header = await CookieManager.ForceGetCookie();
                string strUriRequest = DrawLineToolHelper.GetDrawLineReplaceUrl(urlKey, parameters);
                // A key that does not resolve ends the request early with an empty string, so no
                // HTTP call is made.
                if (string.IsNullOrEmpty(strUriRequest))
                    return string.Empty;
                string httpString = string.Empty;
                // A method outside the four cases leaves httpString empty, so the method returns
                // an empty string.
                switch (method)
                {
                    case IDrawLineHttpHelper.HttpMethod.GET:
                        httpString = await HttpHelper.HttpGetStringAsync(strUriRequest, contentType, timeOut, null, null, Header, headers);
                        break;
                    case IDrawLineHttpHelper.HttpMethod.POST:
                        httpString = await HttpHelper.HttpPostStringAsync(strUriRequest, data, contentType, timeOut, null, null, Header, headers);
                        break;
                    case IDrawLineHttpHelper.HttpMethod.PUT:
                        httpString = await HttpHelper.HttpPutStringAsync(strUriRequest, data, contentType, timeOut, null, null, Header, headers);
                        break;
                    case IDrawLineHttpHelper.HttpMethod.DELETE:
                        httpString = await HttpHelper.HttpDeleteStringAsync(strUriRequest, data, contentType, timeOut, null, null, Header, headers);
                        break;
                }
                // Callers never get null from here: a null or empty reply becomes string.Empty,
                // while exceptions from the request reach the caller.
                if(!string.IsNullOrEmpty(httpString))
                {
                    return httpString;
                }

                return string.Empty;
            }catch
            {
                throw;
            }
            
            
        }
    }
}
