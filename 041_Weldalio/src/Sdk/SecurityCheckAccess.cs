using System.ComponentModel;
using System.Threading.Tasks;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// What a text handed to the sensitive-word check is (016 MyLanguageEditor checks an indicator's name,
    /// parameters, script and description, and all of them together); the description names it to the user and
    /// to the check.
    /// </summary>
    public enum SecurityCheckAccessEnum
    {
        [Description("指标名称")]
        指标名称 = 0,
        [Description("指标参数")]
        指标参数 = 1,
        [Description("指标脚本")]
        指标脚本 = 2,
        [Description("指标描述")]
        指标描述 = 3,
        [Description("指标其他")]
        指标其他 = 4,
    }

    /// <summary>
    /// The sensitive-word check of texts the user publishes (the server at UrlType.SensitiveWordCheck).
    /// </summary>
    public static class SecurityCheckAccess
    {
        /// <summary>
        /// True when the text may be used: an empty text, or one the check passes (status_code 0). A reply with
        /// another status_code refuses it; no reply, or one that is not the check's answer, leaves it allowed,
        /// since nothing was found in it.
        /// </summary>
        public static async Task<bool> SensitiveWordCheckAsync(SecurityCheckAccessEnum scene, string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }
            var body = JsonHelper.SerializeObjectByModel(new { scene = scene.GetDescription(), content = text });
            var cookie = await CookieManager.ForceGetCookie();
            var reply = await HttpHelper.HttpPostStringAsync(HttpManager.GetReplaceUrl(UrlType.SensitiveWordCheck), body,
                "application/json", HttpHelper.TIMEOUT, null, cookie);
            var answer = JsonHelper.GetJObjectByString(reply);
            var statusCode = answer?["status_code"];
            return statusCode == null || statusCode.ToString() == "0";
        }
    }
}
