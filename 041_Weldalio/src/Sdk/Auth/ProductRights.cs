/*
 * Fetches the user's product entitlements from a rights service using the official-site cookie and
 * keeps the parsed reply in a static field. Each lookup then reads the remaining days for one
 * product id from that cached reply. The lookups return null until Update has completed, and each
 * Update replaces what they see.
 */
using System.Threading.Tasks;
using Weldalio.Core.Helpers;

namespace Weldalio.Sdk.Auth
{
    public static class ProductRights
    {
        private class Response
        {
            public int errorCode { get; set; }
            public string errorMsg { get; set; } = string.Empty;
            public ResponseData data { get; set; }
        }

        private class ResponseData
        {
            public ProductsData products { get; set; }
        }

        private class ProductsData
        {
            public ProductItemData[] valid { get; set; }
        }

        private class ProductItemData
        {
            public string id { get; set; } = string.Empty;
            public long endAt { get; set; }
            public long remainDays { get; set; }
        }

        private static Response _response;

        public static async Task Update()
        {
            var cookie = CookieManager.GetOfficialSiteCookie();
            // With no stored cookie, a forced cookie fetch is awaited before the request.
            if (string.IsNullOrEmpty(cookie))
            {
                cookie = await CookieManager.ForceGetCookie();
            }

            // A null result from deserializing leaves every lookup returning null until the next
            // successful Update.
            _response = JsonHelper.NewDeserializeObjectByString<Response>(
                await Core.Globals.HttpGetStringAsync(
                    $"https://vaservice.rights.example/strategy/public/api.php?con=home&act=index", cookie));
        }

        public static int? GetMainCapitalRemainDays()
        {
            // Returns the remainDays of the first valid item whose id matches, cast to int, or
            // null when the list is missing or has no match.
            if (_response?.data?.products?.valid != null)
            {
                foreach (var pid in _response.data.products.valid)
                {
                    if (pid.id == "main_force_decode")
                    {
                        return (int) pid.remainDays;
                    }
                }
            }

            return null;
        }

        public static int? GetMagicWaveRemainDays()
        {
            if (_response?.data?.products?.valid != null)
            {
                foreach (var pid in _response.data.products.valid)
                {
                    if (pid.id == "magicwave")
                    {
                        return (int) pid.remainDays;
                    }
                }
            }

            return null;
        }
    }
}
