/*
 * Fetches one ratio over HTTP and caches it as a string in a single, eagerly created instance.
 * Repeat calls to RequestEarningRatio return the cached value.
 */
using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    public class EarningRatioManager
    {
        private static EarningRatioManager _instance = new EarningRatioManager();
        private bool _isLoaded;
        private string EarningRatio = "1.0";
        private EarningRatioManager()
        {

        }
        public static EarningRatioManager Getinstance()
        {
            return _instance;
        }
        public async Task<string> RequestEarningRatio()
        {
            // The flag is set after the first attempt even if it failed, so no retry happens and
            // "1.0" is returned until restart.
            if (_isLoaded)
            {
                return EarningRatio;
            }
            try
            {
                var content = await HttpHelper.HttpGetStringAsync(Weldalio.Util.HttpManager.GetReplaceUrl(Weldalio.Util.UrlType.EarningRatio));
                var earningratioMode = JsonNode.Parse(content);
                // The value is read from data.data[0].gcny1_earning_ratio. GetValue<string> needs
                // a JSON string there; a JSON number throws and is caught below.
                var earningratio = earningratioMode?["data"]?["data"]?[0]?["gcny1_earning_ratio"];
                double eVlue;
                if (earningratio != null && double.TryParse(earningratio.GetValue<string>(), out eVlue))
                {
                    // Rounded to four places, so 0.123456 becomes "0.1235". ToString uses the
                    // current culture.
                    double round = Math.Round(eVlue, 4);
                    EarningRatio = round.ToString();
                }
            }
            catch (Exception ex)
            {
                Weldalio.Util.LogHelper.Quote.LogError("Http Earning Ratio request error, UrlType.EarningRatio " + ex.ToString());
            }
            _isLoaded = true;
            return EarningRatio;

        }
    }
}
