using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Sdk;

namespace Weldalio.Plugins
{
    public partial class CloudData
    {
        /// <summary>
        /// Asks the cloud map's tree (sectors, sub-industries, stocks and the indicators their
        /// values follow) in the form 056's cloud map provider posts it: an empty JSON body with the
        /// signed-in user's cookie, the reply read as <see cref="CloudMapResponse"/>. The masked
        /// (<paramref name="isMock"/>) map asks the same; its caller loads it once.
        /// </summary>
        public static async Task<CloudMapResponse> PostToCloudAsync(bool isMock)
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent("{}")
            };
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var cookie = WeldalioContextHelper.DataAccessor?.ContextProvider?.Cookie;
            if (!string.IsNullOrEmpty(cookie))
            {
                request.Headers.TryAddWithoutValidation("Cookie", cookie);
            }

            using var response = await CloudHttpClient.SendAsync(request).ConfigureAwait(false);
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return JsonSerializer.Deserialize<CloudMapResponse>(text);
        }
    }
}
