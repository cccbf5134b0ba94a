/*
 * Rebuilds cached security lists for several block ids from block tree XML data. The public
 * refresh checks that at least one of two XML files exists, then refreshes the first group of
 * blocks and then the ST-related blocks. Each block's securities are grouped into per-market code
 * lists, and the result is cached under the block id.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Util;
using System.Collections.Generic;
using System.IO;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 缓存管理
    /// </summary>
    public static class CacheManager
    {
        /// <summary>
        /// 刷新板块
        /// </summary>
        public static void RefreshBlockCache()
        {
            // Refresh is abandoned only when both files are missing; if either exists, both groups
            // are refreshed.
            if (!File.Exists(InitTransXml.BlockTreeXmlFilePath) && !File.Exists(InitTransXml.InboxBlockTreeXmlFilePath))
            {
                Weldalio.Core.Protocols.Logger.Error("[" + InitTransXml.BlockTreeXmlFilePath + "]和[" + InitTransXml.InboxBlockTreeXmlFilePath + "]文件不存在,刷新板块缓存失败", true);
                return;
            }
            // Each refresh only returns from itself on failure, so the second one still runs after
            // the first fails.
            RefreshClassificationMarkCache();
            RefreshStBlockCache();
        }

        private static void RefreshStBlockCache()
        {
            List<Security> sz_T = InitTransXml.GetSecuritiesByBlockId(Blocks.sz_t);
            List<Security> sT_Blocks = InitTransXml.GetSecuritiesByBlockId(Blocks.st_block);
            // Both writes are skipped only when both lists are empty; a single empty list is still
            // cached as an empty dictionary.
            if (sz_T.Count == 0 && sT_Blocks.Count == 0)
            {
                Weldalio.Core.Protocols.Logger.Error("退市整理和ST代码获取失败", true);
                return;
            }
            CacheHelper.SetCache(Blocks.sz_t, Populate(sz_T));
            CacheHelper.SetCache(Blocks.st_block, Populate(sT_Blocks));
        }
        private static void RefreshClassificationMarkCache()
        {
            List<Security> HK = InitTransXml.GetSecuritiesByBlockId(Blocks.lgt);
            List<Security> MarginTradingShort = InitTransXml.GetSecuritiesByBlockId(Blocks.rzrq);
            List<Security> MarginTradingYielding = InitTransXml.GetSecuritiesByBlockId(Blocks.rzrq_fund);
            // Here any one empty list cancels all three writes, so those keys are left untouched.
            if (MarginTradingShort.Count == 0 || HK.Count == 0 || MarginTradingYielding.Count == 0)
            {
                Weldalio.Core.Protocols.Logger.Error("融资融券和陆股通代码获取失败", true);
                return;
            }
            CacheHelper.SetCache(Blocks.lgt, Populate(HK));
            CacheHelper.SetCache(Blocks.rzrq, Populate(MarginTradingShort));
            CacheHelper.SetCache(Blocks.rzrq_fund, Populate(MarginTradingYielding));
        }
        private static Dictionary<Market, List<Code>> Populate(List<Security> securities)
        {
            // Groups codes by market in first-seen order and drops repeats, e.g.
            // [(A,1),(A,1),(B,2)] gives {A:[1], B:[2]}.
            Dictionary<Market, List<Code>> dict = new();
            foreach (var security in securities)
            {
                if (!dict.ContainsKey(security.Market))
                {
                    dict.Add(security.Market, new List<Code>() { security.Code });
                }
                else
                {
                    // The key was just confirmed present, so this lookup always succeeds.
                    if (dict.TryGetValue(security.Market, out var list))
                    {
                        if (!list.Contains(security.Code))
                        {
                            list.Add(security.Code);
                        }
                    }
                }
            }
            return dict;
        }
    }
}
