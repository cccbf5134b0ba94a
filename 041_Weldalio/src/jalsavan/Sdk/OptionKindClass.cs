using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weldalio.Util;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The option varieties that the option pages list, as the option-config service
    /// (UrlType.OptionKindInfoUrl) gives them: {"code":0,"msg":...,"data":[{display_name, is_futures,
    /// market_code, futures_code, link_code, link_name}, ...]}, the envelope of the other futures
    /// gateway replies. Asked for once and kept; ReInitOptionKind asks again.
    /// </summary>
    public class OptionKindClass
    {
        private static readonly OptionKindClass instance = new OptionKindClass();

        private Task<List<OptionKind>> loading;

        private bool refused;

        public static OptionKindClass Getinstance() => instance;

        /// <summary>The kept varieties; empty until a request has succeeded.</summary>
        public List<OptionKind> OptionKinds { get; private set; } = new List<OptionKind>();

        /// <summary>The varieties; the first call (or the first after a failed one) asks for them.</summary>
        public Task<List<OptionKind>> GetOptionKindList()
        {
            if (loading == null || (refused && loading.IsCompleted))
            {
                loading = Request();
            }
            return loading;
        }

        /// <summary>Asks for the varieties again (the pages do so when the trading day changes).</summary>
        public Task ReInitOptionKind()
        {
            loading = Request();
            return loading;
        }

        private async Task<List<OptionKind>> Request()
        {
            string text = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.OptionKindInfoUrl));
            List<OptionKind> kinds = Parse(text);
            refused = kinds == null;
            if (refused)
            {
                return OptionKinds;
            }
            OptionKinds = kinds;
            return kinds;
        }

        /// <summary>The varieties of a reply; null for no reply, a refusing code or a reply that is no such list.</summary>
        internal static List<OptionKind> Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                JObject reply = JObject.Parse(text);
                if (reply["code"]?.ToString() != "0")
                {
                    LogHelper.Quote.LogError($"Request option kinds error, code: {reply["code"]}, msg: {reply["msg"]}");
                    return null;
                }
                return (reply["data"] as JArray)?.ToObject<List<OptionKind>>();
            }
            catch (Newtonsoft.Json.JsonException ex)
            {
                LogHelper.Quote.LogError($"Request option kinds: unreadable reply: {ex.Message}");
                return null;
            }
        }
    }
}
