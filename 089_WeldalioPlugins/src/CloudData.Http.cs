/*
 * Gives CloudData one shared HttpClient whose handler keeps no cookie container and transparently
 * decompresses gzip and deflate responses, with each request failing after three seconds.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers; 
namespace Weldalio.Plugins
{
    public partial class CloudData
    {
        private static readonly HttpClientHandler CloudHttpHandler = new HttpClientHandler
        {
            UseCookies = false,
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate 
        };

        private static readonly HttpClient CloudHttpClient = new HttpClient(CloudHttpHandler)
        {
            Timeout = TimeSpan.FromSeconds(3),
        };
    }
}
