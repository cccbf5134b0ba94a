/*
 * Expands market INI data into securities. The static constructor sets InternalDirectoryPath to
 * users\internal under the application base directory. It also subscribes to market-change events,
 * which restart market INI initialization on a background task. ReplyCombineSecurity collects the
 * code lists of the matching INI entries, expands code ranges through ContiditionSpecialCode, and
 * pairs the codes that pass a prefix filter with the parsed market. RequestMarketDailyInfo fetches
 * a market's INI text and parses it.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Sdk.XmlManager;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Security = Weldalio.Core.Security;

namespace Weldalio.Sdk.StockDataCorrelation
{
    /// <summary>
    /// 股票组合类的相关逻辑  ：
    /// 1：在此类中集中初始化   获取组合类标的    组合类标的  等操作 
    /// 2：其他文件夹添加对修改的标的类别 并记录标的location
    /// </summary>
    public static class StockCommonClass
    {
        /// <summary>
        /// Runs once, before the class is first used. The event subscription made here is never
        /// removed in this class.
        /// </summary>
        static StockCommonClass()
        {
            InternalDirectoryPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"users\internal");
            Jalsavan.Sdk.DataService.MarketChanged += OnMarketChanged;
        }
        public static string InternalDirectoryPath { get; internal set; } = string.Empty;

        private static void OnMarketChanged(object sender, MarketChangedEventArgs e)
        {
            // Changes with an empty market name are ignored.
            if (!string.IsNullOrEmpty(e.market))
            {
                try
                {
                    // The reload is fire-and-forget; this catch sees only failures to start the
                    // task, and errors inside it are logged by the task itself.
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        try
                        {
                            await MarketIniManager.StartInitMarketIni(false);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Quote.LogError(ex.ToString());
                        }
                    });
                }
                catch (Exception ee)
                {
                    LogHelper.Quote.LogError(ee.ToString());
                }
            }
        }


        /// <summary>
        /// Only INI values whose key contains "CodeList" are read, from every entry in codeLists.
        /// findCode works as a prefix filter. For example, codes 012000 and 013000 with findCode
        /// "012" keep only 012000, and an empty findCode keeps every code.
        /// </summary>
        public static KeyValuePair<Market, List<Security>> ReplyCombineSecurity(string marketCode, List<KeyValuePair<string, IniSection>> codeLists, string findCode)
        {
            var searchCodeList = new List<string>();
            var securityList = new List<Security>();
            Market market = Market.Parse(marketCode);
            var marketMatchSecurityDictionary = new KeyValuePair<Market, List<Security>>(market, new List<Security>());
            foreach (var codeList in codeLists)
            {
                var sectionList = from q in codeList.Value where q.Key.Contains(StaticString.CodeList) select q;
                if (sectionList.Count() != 0)
                {
                    foreach (var sectionKVList in sectionList)
                    {
                        searchCodeList.AddRange(ContiditionSpecialCode(sectionKVList.Value));
                    }
                }
            }
            //存储时转变  //StaticString.NotContainsStar 类型查找完整代码会出现特殊操作..
            searchCodeList = searchCodeList.Where(q => q.StartsWith(findCode)).ToList();
            foreach (var code in searchCodeList)
            {
                var security = new Security(market, new Code(code));
                securityList.Add(security);
            }
            //因已经对比了市场 直接添加
            marketMatchSecurityDictionary.Value.AddRange(securityList);
            return marketMatchSecurityDictionary;
        }

        /// <summary>
        /// Comma-separated entries without '-' are kept as they are, and this includes empty ones.
        /// A range such as "658000;-658199;i;" splits on '-' and ';' into ["658000","658199","i"].
        /// Only the first two pieces are used, which gives the 200 codes from 658000 to 658199.
        /// </summary>
        public static List<string> ContiditionSpecialCode(string totalCodeString)
        {
            var securitieStringResults = new List<string>();
            var codeStringList = totalCodeString.Split(',').ToList();
            foreach (var codeString in codeStringList)
            {
                //遍历将：658000;-658199;i; 类型的处理
                if (!codeString.Contains("-"))
                {
                    securitieStringResults.Add(codeString);
                }
                else
                {
                    Match match;
                    var splitCodes = codeString.Split(new[] { '-', ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                    var restringResult = new List<string>();
                    var regex = new Regex("[a-zA-Z]+");
                    Match firstMatch = regex.Match("");
                    foreach (var str in splitCodes)
                    {
                        firstMatch = regex.Match(str);
                        // Cuts each piece after its first run of letters. For "ab010" the result
                        // is "010". A piece without letters matches an empty value at index 0, so
                        // the whole piece is kept.
                        restringResult.Add(str.Substring(str.IndexOf(firstMatch.Value) + firstMatch.Value.Length));
                    }
                    firstMatch = regex.Match(splitCodes[0]);

                    // Either end can be the larger one. The loop always counts upward from the
                    // smaller number, and pads to the length of the larger end's text. Remainders
                    // that are not numeric or do not fit in an int make Convert.ToInt32 throw.
                    if (Convert.ToInt32(restringResult[0]) > Convert.ToInt32(restringResult[1]))
                    {
                        match = firstMatch;

                        var maxNumber = Convert.ToInt32(restringResult[0]);
                        var minNumber = Convert.ToInt32(restringResult[1]);
                        var placeNumber = restringResult[0].Length;
                        //组建解析
                        for (int i = minNumber; i <= maxNumber; i++)
                        {
                            // The letter prefix found in the first end is reattached before
                            // each generated number.
                            securitieStringResults.Add(splitCodes[0].Substring(0, splitCodes[0].IndexOf(match.Value) + match.Value.Length) + i.ToString().PadLeft(placeNumber, '0'));
                        }

                    }
                    else
                    {
                        match = firstMatch;

                        var maxNumber = Convert.ToInt32(restringResult[1]);
                        var minNumber = Convert.ToInt32(restringResult[0]);
                        var placeNumber = restringResult[1].Length;
                        for (int i = minNumber; i <= maxNumber; i++)
                        {
                            // With "ab010-ab012", the prefix "ab" is taken from the first end and
                            // each number is padded to three digits, giving ab010, ab011 and
                            // ab012.
                            securitieStringResults.Add(splitCodes[0].Substring(0, splitCodes[0].IndexOf(match.Value) + match.Value.Length) + i.ToString().PadLeft(placeNumber, '0'));
                        }
                    }
                }
            }
            return securitieStringResults;
        }

        /// <summary>
        /// Request Market Daily Info
        /// </summary>
        /// <param name="market"></param>
        /// <returns></returns>
        public async static Task<MarketDailyInfo> RequestMarketDailyInfo(Market market)
        {
            // The reply is turned into a string and parsed by MarketDailyInfo.LoadFromIniString.
            // ReqMarketIniByMarket later reads its StringData.
            return MarketDailyInfo.LoadFromIniString((await NewProtocol.DataCenter.RequestMarketIniFileV2(market, 0)).AsString());
        }
    }
}
