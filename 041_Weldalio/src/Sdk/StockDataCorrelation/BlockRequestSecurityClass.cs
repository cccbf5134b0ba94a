/*
 * Turns block definitions from an XML block tree into lists of securities. GetListSecurities reads
 * the comma-separated codes of every security node under a block node and sorts each entry into
 * one of three formats. It expands the parenthesised and bare-market formats against the market
 * INI dictionary. Markets that the dictionary lacks are requested once, and only the entries for
 * those markets are expanded a second time. InitTHSZSBlocks runs this for three index blocks and
 * appends named results to Blocks.jalsavan_zs. GetListSecuritiesByMarket applies the same
 * request-and-retry step to a plain market list.
 */
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk.StockDataCorrelation.Enum;
using Weldalio.Sdk.XmlManager;
using Weldalio.Util;
using Jalsavan.Sdk;
using static Weldalio.DataModel.Business.Blocks;
using Block = Weldalio.Core.Block;

namespace Weldalio.Sdk.StockDataCorrelation
{
    public static class BlockRequestSecurityClass
    {
        //将数据加载到TH指数中
        private static async Task RequestSecurityForTHSZSBlock(List<Security> data)
        {
            // Drops null or bad securities and asks the data center only for security_name. It
            // keeps pairs whose name is not "--" and appends them to the shared list. Any error is
            // logged and swallowed, so a failed block adds nothing while the next block still
            // loads.
            try
            {
                var QuotesFields = new List<QuoteField>() { QuoteFields.security_name };

                var StockWithName = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(data.Where(it =>
                        !Security.IsNullOrBad(it))
                    .ToList(), QuotesFields))
                    .data.Select(it => new StockWithName()
                    {
                        security = it.Key,
                        name = it.Value[QuoteFields.security_name].ValueAsString()
                    }).Where(it => !Security.IsNullOrBad(it.security) && !it.name.Equals("--")).ToList();

                if (StockWithName.Count > 0)
                    Blocks.jalsavan_zs.AddRange(StockWithName);
            }
            catch (Exception e5)
            {
                LogHelper.Quote.LogError(e5.ToString());
            }
        }

        /// <summary>
        /// 根据标的（market+code）的字符串列表获取标的List
        /// </summary>
        /// <param name="marketString"></param>
        /// <param name="securityType">用于区分Normal NotContainesStar NotContainesAll</param>
        /// <param name="noContainsMarket"></param>
        /// <returns></returns>
        private static List<Security> GetSecuritiesByLongString(List<string> marketString, string securityType, ref List<string> noContainsMarket)
        {
            // All three modes add to one result list. The two INI-backed modes append the market
            // keys they could not find to the caller's noContainsMarket list instead of replacing
            // it.
            var normalSecurity = new List<Security>();
            // Each non-blank entry has the form market:code, for example "SH:600000", which
            // becomes market SH with code 600000.
            if (securityType == StaticString.Normal)
            {
                for (int i = 0; i < marketString.Count; i++)
                {
                    if (!string.IsNullOrEmpty(marketString[i].Trim()))
                    {
                        var codes = marketString[i].Split(':');
                        var security = new Security(codes[0], new Code(codes[1]));
                        normalSecurity.Add(security);
                    }
                }
                return normalSecurity;
            }
            //StaticString.NotContainsStar情况
            if (securityType == StaticString.NotContainsStar)
            {
                var noContainsMarketTemp = new List<string>();
                for (int i = 0; i < marketString.Count; i++)
                {
                    if (!string.IsNullOrEmpty(marketString[i].Trim()))
                    {
                        //将( ) :符号拆分出来
                        var secondStringList = marketString[i].Split('(', ')', ':');
                        // Splitting "A(S):012*" on '(', ')' and ':' gives ["A","S","","012*"].
                        // Index 1 ("S") is matched against INI dictionary keys ending in "_S".
                        var containMarketDictionary = MarketIniManager.MarketIniDictionary.Where(p => p.Key.EndsWith("_" + secondStringList[1])).ToList();

                        if (containMarketDictionary.Count == 0)
                        {
                            // Missing markets are de-duplicated only within this mode's call.
                            if (!noContainsMarketTemp.Contains(secondStringList[1]))
                            {
                                noContainsMarketTemp.Add(secondStringList[1]);
                            }
                        }
                        else
                        {
                            // The prefix before the first "*" in the entry becomes the code
                            // filter, for example "A(S):012*" keeps only codes starting with
                            // "012"; an entry with no "*" uses its listed code as the filter.
                            normalSecurity.AddRange(StockCommonClass.ReplyCombineSecurity(secondStringList[1],
                                containMarketDictionary,
                                (secondStringList.FirstOrDefault(q => q.Contains("*")) ?? secondStringList.Last()).Split('*')[0]).Value);
                        }
                    }
                }
                // An entry whose market is missing produces no securities in this pass.
                noContainsMarket.AddRange(noContainsMarketTemp);
                return normalSecurity;
            }

            //StaticString.NotContainsAll情况
            var noContainedMarket = new List<string>();
            for (int i = 0; i < marketString.Count; i++)
            {
                if (!string.IsNullOrEmpty(marketString[i].Trim()))
                {
                    // The whole entry is the market key. An empty code filter is passed, and every
                    // code starts with "", so all codes of the market are kept.
                    var containMarketDictionary = MarketIniManager.MarketIniDictionary.Where(p => p.Key.EndsWith("_" + marketString[i])).ToList();

                    if (containMarketDictionary.Count == 0)
                    {
                        // This branch does not de-duplicate, so the same market can be added more
                        // than once. The caller removes duplicates with Distinct.
                        noContainedMarket.Add(marketString[i]);
                    }
                    else
                    {
                        normalSecurity.AddRange(
                            StockCommonClass.ReplyCombineSecurity(marketString[i],
                                containMarketDictionary, "").Value);
                    }
                }
            }
            noContainsMarket.AddRange(noContainedMarket);
            return normalSecurity;
        }

        #region TH指数股票构造逻辑

        /// <summary>
        /// 初始化TH指数版块
        /// </summary>
        public static async Task InitTHSZSBlocks()
        {
            // The list is replaced before loading, so re-running the initialization does not stack
            // on old results. The blocks are then appended in the order gn, hy, dy.
            Blocks.jalsavan_zs = new List<StockWithName>();

            // The blocks are loaded one after another; each call appends to jalsavan_zs in this
            // order.
            await RequestSecurityForTHSZSBlock(await BlockRequestSecurityClass.GetSecurity(new SecurityRequestModel(Blocks.gn_index_bk, RequestTypeEnum.ByBlockId)));
            await RequestSecurityForTHSZSBlock(await BlockRequestSecurityClass.GetSecurity(new SecurityRequestModel(Blocks.hy_index_bk, RequestTypeEnum.ByBlockId)));
            await RequestSecurityForTHSZSBlock(await BlockRequestSecurityClass.GetSecurity(new SecurityRequestModel(Blocks.dy_index_bk, RequestTypeEnum.ByBlockId)));
        }

        /// <summary>
        /// 根据版块获得标的列表
        /// </summary>
        /// <param name="requestModel"></param>
        /// <returns></returns>
        public static async Task<List<Security>> GetSecurity(SecurityRequestModel requestModel)
        {
            try
            {
                // Any exception during lookup or expansion gives an empty list instead of an
                // error.
                return await GetListSecurities(BlockTreeXmlManager.GetXmlNodeFromTempBlockTree(requestModel._block, requestModel._requestType, requestModel._blockNameOrBlockId));
            }
            catch
            {
                return new List<Security>();
            }
        }
        /// <summary>
        /// 根据Xmlnode获取里面包含的所有标的列表
        /// </summary>
        /// <param name="findXmlNode"></param>
        /// <returns></returns>
        public static async Task<List<Security>> GetListSecurities(XmlNode findXmlNode)
        {
            //最终添加完整标的后不包含的市场代码
            var noContainsMarkets = new List<string>();

            //首先获取版块内所有的标的字符串
            List<string> totalSecurityCode = new List<string>();
            List<string> longStringList = new List<string>();
            //做最后拼接用的list
            var normalSecurity = new List<Security>();

            if (findXmlNode == null)
                return new List<Security>();
            //标的字符串
            var noContainsStarSecurityList = new List<string>();
            //标的版块
            var noContainsAllSecurityList = new List<string>();
            //获取所有标的节点的Xmlnode列表
            var findXmlNodeList = new List<XmlNode>();
            // Fills findXmlNodeList through the ref argument. The loop below reads the
            // SecuritieCodes attribute of each node it collects.
            BlockTreeXmlManager.GetAllSecurityNodes(findXmlNode, ref findXmlNodeList);
            //去增加该版块包含的所有标的字符串
            foreach (var findXmlNodeChildProper in findXmlNodeList)
            {
                totalSecurityCode.AddRange(findXmlNodeChildProper.Attributes[StaticString.SecuritieCodes].InnerText.ToString().Split(','));
            }

            //将字符串标的类型分开
            //长字符串 不包含()的 Market:600000+600000+........
            longStringList = totalSecurityCode.Where(q => q.Contains(":") && !(q.Contains("(") && q.Contains(")"))).ToList();
            //NotContainsStar类型字符串 ：Market(A):0,深成指，i
            noContainsStarSecurityList = totalSecurityCode.Where(q => q.Contains("(") || q.Contains(")")).ToList();
            //NotContainsAll类型字符串 ：上证180，上证50，沪股通，深股通，沪深300
            noContainsAllSecurityList = totalSecurityCode.Where(q => !q.Contains(":")).ToList();

            // All three passes share noContainsMarkets, which collects every market key the INI
            // dictionary did not have.
            normalSecurity.AddRange(GetSecuritiesByLongString(longStringList, StaticString.Normal, ref noContainsMarkets));
            normalSecurity.AddRange(GetSecuritiesByLongString(noContainsStarSecurityList, StaticString.NotContainsStar, ref noContainsMarkets));
            normalSecurity.AddRange(GetSecuritiesByLongString(noContainsAllSecurityList, StaticString.NotContainsAll, ref noContainsMarkets));


            // Duplicates can come from the bare-market pass or from different passes. Removing
            // them means each missing market is requested only once.
            noContainsMarkets = noContainsMarkets.Distinct().ToList();

            //将未添加的Market对应的Ini重新发送获取  之后再添加标的
            foreach (var noContMarket in noContainsMarkets)
            {
                // The requests run one after another, and all of them finish before the second
                // expansion pass below.
                await MarketIniManager.ReqMarketIni(Market.Parse(noContMarket));
            }

            var noContainsStarListTemp = new List<string>();
            var noContainsAllListTemp = new List<string>();
            //将未添加的部分添加
            //1:NotContainsStar类型进入此处
            /*市场足够  A(S):012000,.... */
            foreach (var noContainsStarSecurity in totalSecurityCode.Where(q => !q.Contains(":") || (q.Contains("(") && q.Contains(")"))).ToList())
            {
                if (noContainsStarSecurity.Contains("("))
                {
                    var codes = noContainsStarSecurity.Split('(', ')', ':');
                    if (noContainsMarkets.Contains(codes[1]))
                    {
                        noContainsStarListTemp.Add(noContainsStarSecurity);
                    }
                }
                else
                {
                    //2:NotContainsAll类型进入此处
                    if (noContainsMarkets.Contains(noContainsStarSecurity))
                    {
                        noContainsAllListTemp.Add(noContainsStarSecurity);
                    }
                }
            }
            //取出涉及到的市场  并且进入循环
            normalSecurity.AddRange(GetSecuritiesByLongString(noContainsStarListTemp, StaticString.NotContainsStar, ref noContainsStarListTemp));
            normalSecurity.AddRange(GetSecuritiesByLongString(noContainsAllListTemp, StaticString.NotContainsAll, ref noContainsStarListTemp));

            // Results from the first and second passes are concatenated in that order.
            return normalSecurity;
        }
        /// <summary>
        /// 根据市场的list返回对应的标的列表，标的形如：Market：600000
        /// </summary>
        /// <param name="searchMarketList">要搜索的市场列表</param>
        /// <returns>搜索到的标的的List</returns>
        public static async Task<List<KeyValuePair<Market, List<Security>>>> GetListSecuritiesByMarket(List<Market> searchMarketList)
        {
            //首先将原版块市场映射到ini
            var normalMarketSecurity = new List<KeyValuePair<Market, List<Security>>>();

            //市场足够的添加  否则对不满足市场发送请求  并且在点击回调后触发添加。
            var noContainsMarkets = new List<string>();
            //市场代码
            var searchMarkets = new List<string>();

            foreach (var securitieMarket in searchMarketList)
            {
                if (!Market.IsNullOrBad(securitieMarket))
                {
                    // The lookup key is OldID as text when OldID is non-zero, and the market's own
                    // string form when it is zero. ReqMarketIniByMarket applies the same rule.
                    if (securitieMarket.Info.OldID == 0)
                    {
                        searchMarkets.Add(securitieMarket + "");
                    }
                    else
                    {
                        searchMarkets.Add(securitieMarket.Info.OldID + "");
                    }
                }
            }
            // Fills noContainsMarkets through the ref argument with keys that
            // GetSecuritiesByMarket could not resolve.
            normalMarketSecurity.AddRange(
                        MarketIniManager.GetSecuritiesByMarket(searchMarkets, ref noContainsMarkets)
                    );

            noContainsMarkets = noContainsMarkets.Distinct().ToList();

            // Each missing market is fetched and expanded on its own, and its results are appended
            // after the ones already found.
            foreach (var noContMarket in noContainsMarkets)
            {
                normalMarketSecurity.AddRange(
                            await BlockRequestSecurityClass.ReqMarketIniByMarket(Market.Parse(noContMarket)));
            }
            return normalMarketSecurity;
        }
        /// <summary>
        /// 发送指定市场的请求同时更新本地ini
        /// </summary>
        /// <param name="market">市场代码</param>
        /// <returns>添加的标的</returns>
        public static async Task<List<KeyValuePair<Market, List<Security>>>> ReqMarketIniByMarket(Market market)
        {
            // The request sits outside the try block, so a failed request propagates to the
            // caller. Only failures while reading or writing the INI text are logged and turned
            // into an empty list.
            var marketRequest = await StockCommonClass.RequestMarketDailyInfo(market);
            try
            {
                var marketIni = marketRequest.StringData;
                var normalMarketSecurity = new List<KeyValuePair<Market, List<Security>>>();
                var noContainsMarkets = new List<string>();
                // An empty INI reply returns an empty list without writing anything.
                if (string.IsNullOrEmpty(marketIni.ToString()))
                {
                    return normalMarketSecurity;
                }
                MarketIniManager.WriteTempMarketAndInit(marketIni, false);

                // Markets still missing after the write end up in a local list that is discarded.
                return MarketIniManager.GetSecuritiesByMarket(new List<string>() { market.Info.OldID == 0 ? market + "" : market.Info.OldID + "" }, ref noContainsMarkets);
            }
            catch (Exception e4)
            {
                LogHelper.Quote.LogError(e4.ToString());
                return new List<KeyValuePair<Market, List<Security>>>();
            }
        }

        #endregion
    }

    /// <summary>
    /// Holds the inputs for GetSecurity, which reads _block, _requestType and _blockNameOrBlockId.
    /// Each constructor sets only some fields, and the rest keep their initial values. _iniNodes is
    /// never set here.
    /// </summary>
    public class SecurityRequestModel
    {
        internal RequestTypeEnum _requestType;
        internal Block _block = new Block(-100, "");
        internal List<Market> _markets = new List<Market>();
        internal List<string> _iniNodes = new List<string>();
        internal string _blockNameOrBlockId = string.Empty;
        //通过Market返回标的
        public SecurityRequestModel(List<Market> markets, RequestTypeEnum requestType)
        {
            _requestType = requestType;
            _markets = markets;
        }
        //通过版块返回标的
        public SecurityRequestModel(Block block, RequestTypeEnum requestType)
        {
            _requestType = requestType;
            _block = block;
        }
        public SecurityRequestModel(Block block, string blockNameOrBlockId, RequestTypeEnum requestType)
        {
            _requestType = requestType;
            _block = block;
            _blockNameOrBlockId = blockNameOrBlockId;
        }
    }
}
