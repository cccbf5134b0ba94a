/*
 * Treats status codes from 200 up to, but not including, 300 (Ambiguous) as success.
 */
using System.Net;
namespace Weldalio.Common
{
    public static class HttpExtension
    {
        public static bool is_good(this HttpStatusCode statusCode)
        {
            return statusCode >= HttpStatusCode.OK && statusCode < HttpStatusCode.Ambiguous;
        }
    }
}
