using Domain.Shared;
using Domain.Shared.Const;
using Infrastructure.Http.Extensions;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Infrastructure.Http
{
    public class HttpRepository : IHttpRepository, ISingletonService
    {
        /// <summary>
        /// One client is shared by every call; UseCookies is off so the cookie header added per
        /// request is sent as written and no cookie container takes over.
        /// </summary>
        private static readonly HttpClient _HttpClient = new HttpClient(new HttpClientHandler { UseCookies = false });

        /// <summary>
        /// Get请求
        /// </summary>
        /// <typeparam name="TRequest"></typeparam>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="request"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public async Task<TResponse> Get<TRequest, TResponse>(TRequest request, string url)
        {
            // A null request sends the URL unchanged; otherwise the fields with a Description
            // attribute are added as a query string.
            var requestUri = request != null ? request.GetUri(url) : new Uri(url);

            var message = new HttpRequestMessage(HttpMethod.Get, requestUri);

            // Every GET carries the same cookie from Configs, so all calls share one session
            // identity.
            message.Headers.Add(Configs.HttpCookieKey, Configs.WarnCookie);

            return await _HttpClient.RequestAsync<TResponse>(message);
        }

        /// <summary>
        /// Post请求
        /// </summary>
        /// <typeparam name="TQuery"></typeparam>
        /// <typeparam name="TBody"></typeparam>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="query"></param>
        /// <param name="body"></param>
        /// <param name="url"></param>
        /// <param name="contentProcess"></param>
        /// <returns></returns>
        private Task<TResponse> Post<TQuery, TBody, TResponse>(TQuery query, TBody body, string url, Func<TBody, HttpContent> contentProcess = null)
        {
            // A null query leaves the URL as given, so a POST can carry a body without a query
            // string.
            var requestUri = query != null ? query.GetUri(url) : new Uri(url);

            var message = new HttpRequestMessage(HttpMethod.Post, requestUri)
            {
                Content = contentProcess != null ? contentProcess.Invoke(body) : null
            };
            // POST sends the same fixed cookie header as GET.
            message.Headers.Add(Configs.HttpCookieKey, Configs.WarnCookie);

            return _HttpClient.RequestAsync<TResponse>(message);
        }

        /// <summary>
        /// 请求表单
        /// </summary>
        /// <typeparam name="TQuery"></typeparam>
        /// <typeparam name="TBody"></typeparam>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="query"></param>
        /// <param name="body"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public Task<TResponse> PostUrlEncoded<TQuery, TBody, TResponse>(TQuery query, TBody body, string url)
        {
            // Only fields with a Description attribute and a non-null value go into the form,
            // keyed by that description.
            return Post<TQuery, TBody, TResponse>(query, body, url, req => new FormUrlEncodedContent(req.ToDictionary()));
        }

        /// <summary>
        /// 请求json
        /// </summary>
        /// <typeparam name="TQuery"></typeparam>
        /// <typeparam name="TBody"></typeparam>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="query"></param>
        /// <param name="body"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public Task<TResponse> PostJson<TQuery, TBody, TResponse>(TQuery query, TBody body, string url)
        {
            // The body is serialised with Newtonsoft defaults, and StringContent is built as UTF-8
            // with the application/json media type.
            return Post<TQuery, TBody, TResponse>(query, body, url, req => new StringContent(JsonConvert.SerializeObject(req), System.Text.Encoding.UTF8, "application/json"));
        }
    }
}
