/*
 * Numbers two HTTP request methods: GET as 0 and POST as 1.
 */
namespace Weldalio.Core
{ 
    public enum HttpRequestMethod
    {
        HttpRequestMetnodGet = 0,
        HttpRequestMetnodPost = 1,
    }
}
