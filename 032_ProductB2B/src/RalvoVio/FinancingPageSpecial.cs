/*
 * Overrides the financing page's web address. It is read once from the "FinancialMarket" server
 * info in the current auth passport, with a built-in default used when that info or its WebURL
 * entry is missing or blank.
 */
using Weldalio.Sdk;
using static Weldalio.Sdk.NewProtocol;
using Newtonsoft.Json.Linq;

namespace Product.B2B.RalvoVio
{
    /// <summary>  
    /// 金融超市 - 1.0.28 - 通用首页 H5  
    /// </summary>  
    public class FinancingPageSpecial: FinancingPage
    {
        private string webUrl;
        public override string FinancingCefWinformUrl
        {
            get {
                if (webUrl == null)
                {
                    string url = "https://mall-test.example:7997/mall_spa_pc/#/home";
                    JToken serverInfo = Utility.Instance.ParseServerInfo(CurrentToken.AuthPassport, "FinancialMarket");
                    if (serverInfo != null && serverInfo.HasValues)
                    {
                        string webUrlTmp = serverInfo["WebURL"]?.ToString();
                        if (!string.IsNullOrWhiteSpace(webUrlTmp))
                        {
                            url = webUrlTmp;
                        }
                    }
                    // The result is cached, so later reads never consult the server info again.
                    webUrl = url;
                }
                return webUrl;
            }
        }
    }
}
