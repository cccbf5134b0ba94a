/*
 * Three async helpers send code strings through DataCenter.Current.RequestFuzzySecurityV2, wrap
 * the reply in SearchLikeSecurityReplyData and pick matches from its securities list. The filter
 * keeps those input securities that appear in the reply, while both lookups match by the market's
 * ParentOldId and the exact code text.
 */
using Weldalio.Core;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces;
using System.Linq;
using System.Collections.Generic;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes
{
    /// <summary>
    /// 代码过滤一些不支持的突才，比如A,B股
    /// </summary>
    public static class SecuritiesExtention
    {
        public static async Task<List<Security>> FilterUnSupportSecurities(this List<Security> codes, string pageId = "")
        {
            // A null or empty list, or a bad response, falls through to the return below and comes
            // back unfiltered.
            if (codes != null && codes.Count > 0)
            {
                
                DataResponseV2 resp = await DataCenter.Current.RequestFuzzySecurityV2(codes.Select(g => g.Code.ToString()), pageId).ConfigureAwait(false);
                if (!resp.IsBad)
                {
                    var result = new SearchLikeSecurityReplyData(resp);
                    if (result.securities.Count > 0)
                    {
                        // Keeps the caller's order and drops any security absent from the reply.
                        return codes.Where(g => result.securities.Contains(g)).ToList();
                        
                    }
                    else
                    {
                        // A good reply with no securities means none are kept.
                        return new List<Security>();
                    }
                }
            }

            return codes;
        }

        public static async Task<List<Security>> GetSecuritiesByParentMarketID(uint ParentID, List<string> codes, string pageId = "")
        {
            // Returns an empty list without making a request when ListNullCheck reports true.
            if (codes.ListNullCheck()) return new List<Security>();
            long beginTime = BenchMarkManager.Current.stopwatch.ElapsedMilliseconds;

            DataResponseV2 resp = await DataCenter.Current.RequestFuzzySecurityV2(codes, pageId).ConfigureAwait(false);
            long retTime = BenchMarkManager.Current.stopwatch.ElapsedMilliseconds;
            // Logs calls whose round trip takes 500 ms or more, timed on the shared benchmark
            // stopwatch.
            if (retTime - beginTime >= 500)
                Logger.Info($"RequestFuzzySecurityV2 Call Time Overtop. Parent:{ParentID}；Codes:{string.Join(",", codes)}", true);


            var result = new SearchLikeSecurityReplyData(resp);
            List<Security> securities = new List<Security>();

            // Output follows the order of codes: only the first match per code is taken, and it is
            // dropped when IsNullOrBad rejects it.
            for (int i = 0; i < codes.Count; i++)
            {
                Security security = result.securities.FirstOrDefault(g => g.Market.ParentOldId == ParentID && g.Code.ToString() == codes[i]);
                if (!Security.IsNullOrBad(security))
                {
                    securities.Add(security);
                }
            }

            return securities;
        }

        public static async Task<Security> GetSecuritiesByParentMarketID(uint ParentID, string code, string pageId = "")
        {
            DataResponseV2 resp = await DataCenter.Current.RequestFuzzySecurityV2(new List<string> { code }, pageId).ConfigureAwait(false);
            var result = new SearchLikeSecurityReplyData(resp);


            // FirstOrDefault gives the type's default when nothing matches, and no IsNullOrBad
            // check is applied here.
            Security security = result.securities.FirstOrDefault(g => g.Market.ParentOldId == ParentID && g.Code.ToString() == code);


            return security;
        }
    }
}
