using System.Net.Http;
using System.Threading.Tasks;

namespace Domain.Shared
{
    /// <summary>
    /// HTTP access abstraction; callers pass the full url and get a deserialized response of the
    /// given type.
    /// </summary>
    public interface IHttpRepository
    {
        /// <summary>
        /// Get请求
        /// </summary>
        /// <typeparam name="TRequest"></typeparam>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="req"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        Task<TResponse> Get<TRequest, TResponse>(TRequest req, string url);

        /// <summary>
        /// POST请求x-www-form-urlencoded
        /// </summary>
        /// <param name="body"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        Task<TResponse> PostUrlEncoded<TQuery, TBody, TResponse>(TQuery query, TBody body, string url);

        /// <summary>
        /// POST请求json
        /// </summary>
        /// <typeparam name="TBody"></typeparam>
        /// <param name="body"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        Task<TResponse> PostJson<TQuery, TBody, TResponse>(TQuery query, TBody body, string url);
    }
}
