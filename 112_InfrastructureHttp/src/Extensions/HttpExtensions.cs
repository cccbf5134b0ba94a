/*
 * Sends a prepared request, turns a non-success status or a zero-length body into exceptions, and
 * otherwise deserializes the JSON text into the caller's type.
 */
using Domain.Shared.Exceptions;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;

namespace Infrastructure.Http.Extensions
{
    public static class HttpExtensions
    {
        /// <summary>
        /// 请求异步
        /// </summary>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="client"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static async Task<TResponse> RequestAsync<TResponse>(this HttpClient client, HttpRequestMessage message)
        {
            var response = await client.SendAsync(message);
            // Any status outside 200–299 throws before the body is read, so error payloads are
            // never parsed.
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException("http请求失败");
            }
            var content = await response
                .Content
                .ReadAsStringAsync()
                .ConfigureAwait(false);

            // Only a zero-length body is stopped here; whitespace-only text still goes on to the
            // deserializer.
            if (string.IsNullOrEmpty(content))
            {
                throw new HttpReturnNullOrEmptyException("接口返回内容为空", null);
            }

            // Null and empty replies are caught by the check above.
            return JsonConvert.DeserializeObject<TResponse>(content);
        }
    }
}
