using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Newtonsoft.Json.Linq;
using Weldalio.Util;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The futures and option varieties (price step, trade unit, night trading) by variety code,
    /// read from the market server's variety list (UrlType.VarietyInfoUrl, its reply in the
    /// server's code/msg/data form, data a list of VarietyInfo). The list is asked for once; a
    /// failed or empty reply leaves it empty, so the next call asks again.
    /// </summary>
    public static class VarietyManager
    {
        public static Dictionary<string, VarietyInfo> VarietyInfos { get; private set; } = new Dictionary<string, VarietyInfo>();

        /// <summary>
        /// Loads the list unless it is held; reload asks again even then, logFailure logs a reply
        /// that carries no list.
        /// </summary>
        public static async Task InitVariety(bool reload = false, bool logFailure = false)
        {
            if (VarietyInfos.Count > 0 && !reload)
            {
                return;
            }

            string reply = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.VarietyInfoUrl));
            var varieties = ReadVarieties(reply);
            if (varieties.Count > 0)
            {
                VarietyInfos = varieties;
            }
            else if (logFailure)
            {
                LogHelper.Quote.LogError($"VarietyManager.InitVariety: no variety list in the reply: {reply}");
            }
        }

        /// <summary>The trade unit (quantity a lot) of the contract's variety; 1 for a variety not held.</summary>
        public static double GetTradeUnit(Code_F code)
        {
            return VarietyInfos.TryGetValue(code.GetVarietyCode(), out var variety) && variety.TradeUnit > 0 ? variety.TradeUnit : 1;
        }

        /// <summary>
        /// The varieties of a reply by their code (the first of a code that stands twice); empty
        /// for an empty reply, one whose code is not 0, or one without a data list.
        /// </summary>
        private static Dictionary<string, VarietyInfo> ReadVarieties(string reply)
        {
            var result = new Dictionary<string, VarietyInfo>();
            if (string.IsNullOrEmpty(reply))
            {
                return result;
            }

            JObject root;
            try
            {
                root = JObject.Parse(reply);
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return result;
            }

            if (root["code"]?.ToString() != "0" || !(root["data"] is JArray data))
            {
                return result;
            }

            foreach (var variety in data.ToObject<List<VarietyInfo>>().Where(v => v != null && !string.IsNullOrEmpty(v.VarietyCode)))
            {
                if (!result.ContainsKey(variety.VarietyCode))
                {
                    result.Add(variety.VarietyCode, variety);
                }
            }
            return result;
        }
    }
}
