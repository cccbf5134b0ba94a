using System;
using System.Threading.Tasks;
using Flight.Base;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The account-analysis service's permission calls (016's AccountAnalyzeAgreementWindow): the
    /// gray-scale switch, the user's permission, and signing or withdrawing the service agreement,
    /// each posted to its address in WeldalioHttpReplaceUrl. The service answers
    /// {"code":0,"msg":...,"data":...} as the other account-analysis calls (BSMarkHelper) read it;
    /// no answer, or any other code, counts as a refusal.
    /// </summary>
    public static class AccountAnalyzeWebHelper
    {
        /// <summary>
        /// True when the switch need not be asked, or the gray-scale switch answers on for the account.
        /// </summary>
        public static async Task<bool> HandleAccountAnalyzeSwitch(BrokerAccount account, bool needSwitch)
        {
            if (!needSwitch)
            {
                return true;
            }
            var data = await PostAsync(UrlType.AccountAnalyzeGraySwitch, new { accountid = account?.AccountID });
            return data != null && data.Type != JTokenType.Null && (data.Type == JTokenType.Boolean ? (bool)data : data.ToString() == "1");
        }

        /// <summary>The user's permission for the account; null when the service gives none.</summary>
        public static async Task<AccountAuth> GetUserAuth(string userid, string accountid, string companyid, string counterid)
        {
            var data = await PostAsync(UrlType.AccountAnalyzeAuth, new { userid, accountid, companyid, counterid });
            return data is JObject ? data.ToObject<AccountAuth>() : null;
        }

        /// <summary>Signs the service agreement; true when the service accepts it.</summary>
        public static async Task<bool> AccountAnalyzeSign(string userid, string accountid, string companyid, string counterid)
        {
            return await PostAsync(UrlType.AccountAnalyzeSign, new { userid, accountid, companyid, counterid }) != null;
        }

        /// <summary>Withdraws the service agreement; true when the service accepts it.</summary>
        public static async Task<bool> AccountAnalyzeUnSign(string userid, string accountid, string companyid, string counterid)
        {
            return await PostAsync(UrlType.AccountAnalyzeUnSign, new { userid, accountid, companyid, counterid }) != null;
        }

        /// <summary>The answer's data (an empty object when it has none) when its code is 0, else null.</summary>
        private static async Task<JToken> PostAsync(UrlType urlType, object body)
        {
            try
            {
                string url = HttpManager.GetReplaceUrl(urlType);
                if (string.IsNullOrEmpty(url))
                {
                    return null;
                }
                string answer = await HttpHelper.HttpPostStringAsync(url, JsonConvert.SerializeObject(body), "application/json");
                if (string.IsNullOrEmpty(answer))
                {
                    return null;
                }
                var jobj = JObject.Parse(answer);
                if (jobj["code"]?.ToString() != "0")
                {
                    LogHelper.Trade.LogError("AccountAnalyzeWebHelper " + urlType + " error:" + jobj["msg"]);
                    return null;
                }
                return jobj["data"] ?? new JObject();
            }
            catch (Exception e)
            {
                LogHelper.Trade.LogError("AccountAnalyzeWebHelper " + urlType + " exception:" + e.Message);
                return null;
            }
        }
    }
}
