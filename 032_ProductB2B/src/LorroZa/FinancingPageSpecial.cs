/*
 * Declares the financing web page, with its browser name, the current parser's financial-market
 * passport config and a fixed NormalWebUrl. It also declares two property bags. zcmData wraps any
 * payload, with code "0" and msg "ok" as defaults. zcmLoginInfo holds account, trade password,
 * current tab and an extra field.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.WebIntegration;

namespace Product.B2B.LorroZa
{
    public class FinancingPageSpecial : BaseWebPage
    {
        protected override string WebName => WebBrowserName.FinancingPage;

        protected override IPassportWebConfig WebConfig => PassportParser.Current.FinancialMarket;

        public FinancingPageSpecial()
        {
        
        }

        protected override string NormalWebUrl => "http://finance.broker.example:8888/PCSC/#/";
    }

    public class zcmData
    {
        public string code { get; set; } = "0";
        public string msg { get; set; } = "ok";
        public object data { get; set; }
        /// <summary>
        /// Only data is assigned here, so code and msg keep their defaults of "0" and "ok".
        /// </summary>
        public zcmData(object data)
        {
            this.data = data;
        }
        public zcmData() { }
    }

    public class zcmLoginInfo
    {
        /// <summary>
        /// Defaults to an empty string, and neither constructor changes it.
        /// </summary>
        public string lg_extend { get; set; } = "";
        public zcmLoginInfo(string account, string password, string curtab)
        {
            lg_account = account;
            lg_tradepwd = password;
            // A null curtab becomes "", so lg_curtab is never null after this constructor. Account
            // and password are stored exactly as given.
            lg_curtab = curtab ?? "";
        }
        public string lg_account { get; set; }
        public string lg_tradepwd { get; set; }
        public string lg_curtab { get; set; }
    }
}
