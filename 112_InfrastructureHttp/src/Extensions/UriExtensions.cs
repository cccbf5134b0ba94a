/*
 * Builds request URIs by appending an object's described properties to a base url as a query
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Infrastructure.Http.Extensions
{
    public static class UriExtensions
    {
        public static Uri GetUri<T>(this T val, string url)
        {
            return new Uri(val.ToDictionary().EncodeAsQueryUrl(url).ToString());
        }

        public static StringBuilder EncodeAsQueryUrl(this IDictionary<string, string> dict, string url)
        {
            var query = new StringBuilder();
            query.Append(url);
            if (dict == null || !dict.Any())
            { return query; }
            query.Append("?");
            // Values are URL-encoded but keys are not, and every pair ends in '&', so {a:"1",
            // b:"2"} on url "u" yields "u?a=1&b=2&".
            return dict.Aggregate(query, (total, next) => total.Append(next.Key).Append("=").Append(WebUtility.UrlEncode(next.Value)).Append("&"));
        }
    }
}
