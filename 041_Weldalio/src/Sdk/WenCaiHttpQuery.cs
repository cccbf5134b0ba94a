using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Asks the iwencai stock query service a question in words and reads the securities it
    /// answers, in the form the security grid asks it (…/i/index/index/app/19/?num=&amp;query=
    /// &amp;stock_suffix=number): a JSON reply whose result.data lists "code.market" items, with
    /// errorcode 0 on success. The service's address is the setting "WencaiQueryUrl" of the
    /// function switches (WeldalioFunctionManager), else the one the grid uses.
    /// </summary>
    public class WenCaiHttpQuery : IWencaiHttpQuery
    {
        private const string DefaultUrl = "http://zx.stockquery.example/i/index/index/app/19/";

        public static WenCaiHttpQuery GetInstance()
        {
            return Singleton<WenCaiHttpQuery>.GetInstance();
        }

        /// <summary>
        /// The reply text of a question, at most maxLen securities. isOffice is taken by the
        /// callers' form; the service has one address.
        /// </summary>
        public Task<string> GetQueryReplyAsync(string queryStr, int maxLen = 3000, bool isOffice = true)
        {
            var url = WeldalioFunctionManager.instance.GetValue("WencaiQueryUrl");
            if (url == personal_center.bad_value)
            {
                url = DefaultUrl;
            }
            return Globals.HttpGetStringAsync(url + "?num=" + maxLen + "&query=" + Uri.EscapeDataString(queryStr ?? "") + "&stock_suffix=number");
        }

        public async Task<List<Security>> GetQuerySecuritiesAsync(string queryStr, int maxLen = 3000, bool isOffice = true)
        {
            if (string.IsNullOrEmpty(queryStr))
            {
                return new List<Security>();
            }
            try
            {
                return ParseSecurities(await GetQueryReplyAsync(queryStr, maxLen, isOffice));
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("WenCaiHttpQuery: " + queryStr + ": " + ex.Message);
                return new List<Security>();
            }
        }

        /// <summary>The stocks listed within the last days, asked in the words the stock pools use.</summary>
        public async Task<IEnumerable<Security>> GetNewStocks(int days)
        {
            return await GetQuerySecuritiesAsync("上市天数小于等于" + days + "天");
        }

        /// <summary>
        /// The securities of a reply: none when errorcode is not 0; items without a market suffix
        /// are skipped.
        /// </summary>
        public static List<Security> ParseSecurities(string reply)
        {
            var json = JObject.Parse(reply);
            if (json["errorcode"]?.ToString() != "0")
            {
                return new List<Security>();
            }
            return (json["result"]?["data"]?.Children() ?? Enumerable.Empty<JToken>())
                .Select(item => item.ToString().Split('.'))
                .Where(parts => parts.Length >= 2)
                .Select(parts => new Security(Market.ParseFromOldID(parts[1]).ToString(), parts[0]))
                .ToList();
        }
    }
}
